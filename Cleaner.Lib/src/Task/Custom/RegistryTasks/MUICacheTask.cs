/*
 * Lists entries under two per-user MUICache registry keys whose value names are file paths that no
 * longer exist. It yields one result per such value, naming the key and the value so the value
 * itself can be identified.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class MUICacheTask : ICustomTask
    {
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            string[] keys =
                {
                    @"Software\Microsoft\Windows\ShellNoRoam\MUICache",
                    @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache"
                };

            foreach (var key in keys)
            {
                // The key is opened with SetValue as well as ReadKey. An absent key gives null and
                // is skipped. The key stays open while the caller holds the lazy iterator between
                // items.
                using (var rkey = RegistryHelper.OpenSubKey(Registry.CurrentUser, key, RegistryHelper.RegWow64Options.None,
                                                      RegistryRights.ReadKey | RegistryRights.SetValue))
                {
                    if (rkey != null)
                    {
                        foreach (string value in
                            rkey.GetValueNames().Where(p => FileHelper.IsSafePath(p) && !FileHelper.Exists(p)))
                        {
                            // Name takes the value data only when it is a string; otherwise the
                            // cast leaves it null.
                            yield return new MUICacheTaskResult
                                             {
                                                 Task = task,
                                                 Path = value,
                                                 Name =  rkey.GetValue(value) as string,
                                                 Info =  new RegistryInfo("HKCU\\" + key, value,RegistryHelper.RegWow64Options.None)
                                             };
                        }
                    }
                }
            }
        }
    }
}
