using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class UninstallTaskResult : RegistryTaskResult
    {
        public string Name { get; set; }
        public string Path { get; set; }

        public override string Description
        {
            get { return string.Format(ServiceLocator.CultureManager.GetString("UninstallDescription"), Name, Path, Info); }
        }
    }

    /// <summary>
    /// Finds uninstall entries whose uninstaller is gone; Windows Installer entries, which
    /// msiexec removes, are left alone.
    /// </summary>
    public class UninstallTask : ICustomTask
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public IEnumerable<TaskResult> Analyze(Task task)
        {
            // The user key is read in the default view. HKLM is read in both views on 64-bit
            // Windows and in the default view otherwise.
            var keys = new List<RegistryInfo> { new RegistryInfo(@"HKCU\" + UninstallKey) };
            if (OS.Is64BitOperatingSystem)
            {
                keys.Add(new RegistryInfo(@"HKLM\" + UninstallKey, RegistryHelper.RegWow64Options.KEY_WOW64_32KEY));
                keys.Add(new RegistryInfo(@"HKLM\" + UninstallKey, RegistryHelper.RegWow64Options.KEY_WOW64_64KEY));
            }
            else
                keys.Add(new RegistryInfo(@"HKLM\" + UninstallKey));

            var results = new List<TaskResult>();
            foreach (var info in keys)
            {
                using (var key = info.Open(RegistryRights.ExecuteKey))
                {
                    // A key missing in one view is skipped, and the other keys are still scanned.
                    if (key == null)
                        continue;
                    foreach (var product in key.GetSubKeyNames())
                    {
                        // A failing entry is logged and skipped, so the scan goes on.
                        try
                        {
                            using (var productKey = RegistryHelper.OpenSubKey(key, product, info.Option, RegistryRights.ExecuteKey))
                            {
                                // WindowsInstaller counts only when stored as a DWORD equal to 1.
                                // Any other type or value is treated as not set.
                                if (productKey == null || productKey.GetValue("WindowsInstaller") as int? == 1)
                                    continue;
                                var path = RegistryPathHelper.FixPath(productKey.GetValue("UninstallString") as string);
                                // Only paths that IsSafePath accepts are tested, and only missing
                                // ones are reported.
                                if (FileHelper.IsSafePath(path) && !FileHelper.Exists(path))
                                    results.Add(new UninstallTaskResult { Task = task, Name = productKey.GetValue("DisplayName") as string ?? product, Path = path, Info = new RegistryInfo(info.ToString() + @"\" + product, info.Option) });
                            }
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.Log.Info("Cannot check uninstall entry {0}: {1}.", product, ex);
                        }
                    }
                }
            }
            return results;
        }
    }
}
