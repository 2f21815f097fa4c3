/*
 * Turns string-named events into typed .NET events: Dispatch recognises only "checkedchanged" and
 * raises CheckedChanged with a name and a flag, ignoring other types.
 */
using System;

namespace Cleaner.Lib.Helper
{
    public class CheckedChangedEventArgs : EventArgs
    {
        public string Name { get; set; }
        public bool Checked { get; set; }
    }

    public class EventDispatcher
    {
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;


        public void Dispatch(string type, params object[] args)
        {
            if (type == "checkedchanged")
            {
                // Needs at least two args and a bool second arg, or it throws; a non-string first
                // arg becomes a null Name.
                OnCheckedChanged(new CheckedChangedEventArgs { Name = args[0] as string, Checked = (bool)args[1] });
            }
        }

        protected virtual void OnCheckedChanged(CheckedChangedEventArgs args)
        {
            // The event is null when nobody has subscribed.
            if (CheckedChanged != null)
            {
                CheckedChanged(this, args);
            }
        }
    }
}
