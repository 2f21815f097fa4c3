using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class ServicesTaskResult : RegistryTaskResult
    {
        public string Name { get; set; }
        public string Path { get; set; }

        public override string Description
        {
            get { return string.Format(ServiceLocator.CultureManager.GetString("ServicesDescription"), Name, Path, Info); }
        }
    }

    /// <summary>
    /// Finds services whose program is gone. Image paths that are not absolute, such as the
    /// drivers' system32\drivers\x.sys, are not judged.
    /// </summary>
    public class ServicesTask : ICustomTask
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";

        public IEnumerable<TaskResult> Analyze(Task task)
        {
            var results = new List<TaskResult>();
            // Services are read in the default view only.
            using (var key = RegistryHelper.OpenSubKey(Registry.LocalMachine, ServicesKey, RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
            {
                if (key == null)
                    return results;
                foreach (var service in key.GetSubKeyNames())
                {
                    // A cancelled scan returns nothing rather than partial results.
                    if (ServiceLocator.TaskExecutor.Cancelled)
                        return new List<TaskResult>();
                    // A failing service is logged and skipped, so the scan goes on.
                    try
                    {
                        using (var serviceKey = RegistryHelper.OpenSubKey(key, service, RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
                        {
                            var path = RegistryPathHelper.FixPath(serviceKey?.GetValue("ImagePath") as string);
                            // Only paths that IsSafePath accepts are tested, and only missing ones
                            // are reported.
                            if (FileHelper.IsSafePath(path) && !FileHelper.Exists(path))
                                results.Add(new ServicesTaskResult { Task = task, Name = serviceKey.GetValue("DisplayName") as string ?? service, Path = path, Info = new RegistryInfo(@"HKLM\" + ServicesKey + @"\" + service) });
                        }
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Log.Info("Cannot check service {0}: {1}.", service, ex);
                    }
                }
            }
            return results;
        }
    }
}
