/*
 * Finds the current user's most-recently-visited dialog entries recorded for iexplore.exe and
 * offers each one as a registry value to remove. The key is opened inside the iterator, stays open
 * while enumeration runs, and is disposed when enumeration finishes or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Text;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom
{
    public class LastDownloadLocationTask : ICustomTask
    {
        private const string LastVisitedKeyName = @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedPidlMRU";

        public IEnumerable<TaskResult> Analyze(Task task)
        {
            using (RegistryKey key = RegistryHelper.OpenSubKey(Registry.CurrentUser, LastVisitedKeyName, RegistryHelper.RegWow64Options.None, RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions))
            {
                // A null key yields no results.
                if (key != null)
                {
                    foreach (string valueName in key.GetValueNames())
                    {
                        if (key.GetValueKind(valueName) == RegistryValueKind.Binary)
                        {
                            var value = key.GetValue(valueName) as byte[];
                            // Binary values are decoded as UTF-16 text, and only those whose text
                            // starts with iexplore.exe, ignoring case, are kept.
                            if (Encoding.Unicode.GetString(value).StartsWith("iexplore.exe", StringComparison.OrdinalIgnoreCase))
                            {
                                // Each match becomes its own result that targets that single value
                                // name under the HKCU path.
                                var info = new RegistryInfo(@"HKCU\" + LastVisitedKeyName, valueName, RegistryHelper.RegWow64Options.None);
                                yield return new RegistryTaskResult { Description = info.ToString(), Task = task, Info = info, };
                            }
                        }
                    }
                }
            }
        }
    }
}
