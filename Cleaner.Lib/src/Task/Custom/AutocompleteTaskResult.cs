/*
 * Clears data by running the system rundll32.exe with inetcpl.cpl's ClearMyTracksByProcess and
 * argument 16, blocking until it exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using Cleaner.Lib.Helper;

// ReSharper disable CheckNamespace
namespace Cleaner.Lib.Task.Custom {
    public class AutocompleteTaskResult : TaskResult {
        public override void Execute() {
            try {
                ServiceLocator.Log.Debug("Cleaning IE autocomplete history.");
                // This blocks until rundll32 exits. The argument 16 is passed to
                // ClearMyTracksByProcess as is.
                using (var process = Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "rundll32.exe"), "inetcpl.cpl,ClearMyTracksByProcess 16"))
                    process.WaitForExit();
            }
            catch(Exception e) {
                // Any exception, such as rundll32 failing to start, is logged and turned into
                // Error and an ErrorDescription key instead of being rethrown.
                ServiceLocator.Log.Debug("Error cleaning IE autocomplete: {0}.", e);
                Error = true;
                ErrorDescription = "ErrorCleaningItem";
            }
        }
    }
}
