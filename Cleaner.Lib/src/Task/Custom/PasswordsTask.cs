/*
 * Clears Internet Explorer saved passwords. PasswordsTask.Analyze yields exactly one
 * PasswordsTaskResult per task without checking what is stored, and executing that result runs the
 * control panel clearing routine through rundll32. Failures are recorded on the result's Error
 * fields instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom
{
    public class PasswordsTaskResult : TaskResult
    {
        public override void Execute()
        {
            try
            {
                ServiceLocator.Log.Debug("Cleaning IE passwords.");
                // Runs the control panel clear routine with flag 32 and waits, so the result is
                // known before the next item runs.
                using (Process process = Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "rundll32.exe"), "inetcpl.cpl,ClearMyTracksByProcess 32"))
                    process.WaitForExit();
            }
            catch (Exception e)
            {
                ServiceLocator.Log.Debug("Error cleaning IE passwords: {0}.", e);
                // ErrorDescription gets a fixed string, not the exception text, which only reaches
                // the debug log.
                Error = true;
                ErrorDescription = "ErrorCleaningItem";
            }
        }
    }

    public class PasswordsTask : ICustomTask
    {
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            yield return new PasswordsTaskResult { Task = task };
        }
    }
}
