using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom
{
    /// <summary>
    /// Clears the whole clipboard when executed. A failure is recorded on the result rather than
    /// thrown.
    /// </summary>
    public class ClipboardTaskResult : TaskResult
    {
        public override string Description
        {
            get { return ServiceLocator.CultureManager.GetString("ClipboardDescription"); }
        }

        public override void Execute()
        {
            ServiceLocator.Log.Debug("Clearing clipboard.");
            try
            {
                ClipboardTask.OnStaThread(Clipboard.Clear);
            }
            catch (Exception e)
            {
                ServiceLocator.Log.Debug("Error clearing clipboard: {0}.", e);
                Error = true;
                ErrorDescription = "ErrorCleaningItem";
            }
        }
    }

    /// <summary>
    /// Offers to clear the clipboard when it holds anything.
    /// </summary>
    public class ClipboardTask : ICustomTask
    {
        /// <summary>
        /// The clipboard is reached only from an STA thread, as with the shell calls.
        /// </summary>
        internal static void OnStaThread(Action action)
        {
            Exception error = null;
            // An exception is caught on the worker thread and rethrown on the caller's thread. The
            // rethrow resets its stack trace.
            var t = new Thread(() => { try { action(); } catch (Exception e) { error = e; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Blocks the caller until the action ends, so state captured by the lambda is ready
            // afterwards.
            t.Join();
            if (error != null)
                throw error;
        }

        /// <summary>
        /// This is an iterator, so the clipboard is read only when the results are enumerated.
        /// </summary>
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            bool hasData = false;
            try
            {
                // An empty clipboard, or one with no formats, gives no result. A read failure is
                // logged and also gives none.
                OnStaThread(() => { var data = Clipboard.GetDataObject(); hasData = data != null && data.GetFormats().Length > 0; });
            }
            catch (Exception e)
            {
                ServiceLocator.Log.Debug("Error reading clipboard: {0}.", e);
            }
            if (hasData)
                yield return new ClipboardTaskResult { Task = task };
        }
    }
}
