using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class ApplicationPathsTaskResult : RegistryTaskResult
    {
        public string Path { get; set; }

        public override string Description
        {
            // Format arguments: {0} is the missing path and {1} the registry location.
            get { return string.Format(ServiceLocator.CultureManager.GetString("ApplicationPathsDescription"), Path, Info); }
        }
    }

    /// <summary>
    /// Finds App Paths entries whose program is gone.
    /// </summary>
    public class ApplicationPathsTask : ICustomTask
    {
        private const string AppPathsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

        public IEnumerable<TaskResult> Analyze(Task task)
        {
            // On 64-bit Windows both registry views are scanned, because 32-bit programs register
            // under their own view.
            RegistryHelper.RegWow64Options[] regs = OS.Is64BitOperatingSystem
                ? new[] { RegistryHelper.RegWow64Options.KEY_WOW64_32KEY, RegistryHelper.RegWow64Options.KEY_WOW64_64KEY }
                : new[] { RegistryHelper.RegWow64Options.None };

            var results = new List<TaskResult>();
            foreach (var reg in regs)
            {
                using (var appPathsKey = RegistryHelper.OpenSubKey(Registry.LocalMachine, AppPathsKey, reg, RegistryRights.ExecuteKey))
                {
                    // A key missing in one view is skipped, and the other view is still scanned.
                    if (appPathsKey == null)
                        continue;
                    foreach (var application in appPathsKey.GetSubKeyNames())
                    {
                        // A failing entry is logged and skipped, so the rest of the scan goes on.
                        try
                        {
                            using (var key = RegistryHelper.OpenSubKey(appPathsKey, application, reg, RegistryRights.ExecuteKey))
                            {
                                var path = RegistryPathHelper.FixPath(key?.GetValue("") as string);
                                // Only paths that IsSafePath accepts are tested, and only missing
                                // ones are reported.
                                if (FileHelper.IsSafePath(path) && !FileHelper.Exists(path))
                                    results.Add(new ApplicationPathsTaskResult { Task = task, Path = path, Info = new RegistryInfo(@"HKLM\" + AppPathsKey + @"\" + application, reg) });
                            }
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.Log.Info("Cannot check application path {0}: {1}.", application, ex);
                        }
                    }
                }
            }
            return results;
        }
    }
}
