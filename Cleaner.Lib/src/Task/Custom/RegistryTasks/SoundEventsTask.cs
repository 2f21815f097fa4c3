/*
 * Walks the per-user sound scheme tree three levels deep: application, event, then scheme. It
 * yields a result for each scheme key whose default value, after RegistryPathHelper.FixPath, names
 * a file that passes the safe-path check and does not exist. Each result points at the scheme key
 * itself rather than at a value. A key that cannot be opened returns null and is skipped at every
 * level.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class SoundEventsTask : ICustomTask
    {
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            var regInfo = new RegistryInfo(@"HKCU\AppEvents\Schemes\Apps", RegistryHelper.RegWow64Options.None);
            // Enumeration needs only ExecuteKey. Keys stay open while the caller holds the lazy
            // iterator between results.
            using(var key = regInfo.Open(RegistryRights.ExecuteKey))
            {
                if (key != null)
                {
                    foreach (var application in key.GetSubKeyNames())
                    {
                        // The plain OpenSubKey overload opens the key read-only, unlike the scheme
                        // keys below.
                        using (var appKey = key.OpenSubKey(application))
                        {
                            if (appKey != null)
                            {
                                foreach (var evt in appKey.GetSubKeyNames())
                                {
                                    using (var evtKey = appKey.OpenSubKey(evt))
                                    {
                                        if (evtKey != null)
                                        {
                                            foreach (var scheme in evtKey.GetSubKeyNames())
                                            {
                                                // Only the scheme key is opened with Delete rights,
                                                // through the helper with no view option.
                                                using (var sndKey = RegistryHelper.OpenSubKey(evtKey, scheme, RegistryHelper.RegWow64Options.None, RegistryRights.ReadKey | RegistryRights.Delete))
                                                {
                                                    if (sndKey != null)
                                                    {
                                                        // The cast turns a missing or non-string default
                                                        // value into null, and that null is passed on to
                                                        // FixPath.
                                                        var soundPath = sndKey.GetValue("") as string;
                                                        soundPath = RegistryPathHelper.FixPath(soundPath);
                                                        
                                                        if (FileHelper.IsSafePath(soundPath) && !FileHelper.Exists(soundPath))
                                                        {
                                                            // The result's registry path is rebuilt from the
                                                            // three subkey names rather than taken from the open
                                                            // key.
                                                            yield return new SoundEventsTaskResult
                                                                             {
                                                                                 Task = task,
                                                                                 Info = new RegistryInfo(string.Format(@"HKCU\AppEvents\Schemes\Apps\{0}\{1}\{2}", application, evt, scheme), RegistryHelper.RegWow64Options.None),
                                                                                 Path = soundPath
                                                                             };
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
