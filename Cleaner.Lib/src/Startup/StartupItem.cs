using System;

namespace Cleaner.Lib.Startup
{
    /// <summary>
    /// A program started with Windows, from a run key or a startup folder.
    /// </summary>
    public abstract class StartupItem
    {
        private bool _active;

        public event EventHandler ActiveChanged;

        public string Name { get; set; }
        public string Command { get; set; }
        public string Publisher { get; set; }
        public string Icon { get; set; }
        /// <summary>
        /// Set by the scanner when the command names a local file that does not exist.
        /// </summary>
        public bool CommandNotFound { get; set; }

        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active == value)
                    return;
                _active = value;
                ActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public abstract string Location { get; }

        public abstract void Activate();
        public abstract void Deactivate();
        public abstract void Delete();
    }
}
