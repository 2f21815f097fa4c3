using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class UnusedFileExtensionsTaskResult : RegistryTaskResult
    {
        public string Extension { get; set; }
        public string ProgId { get; set; }

        public override string Description
        {
            get { return string.Format(ServiceLocator.CultureManager.GetString("UnusedFileExtensionsDescription"), Extension, ProgId, Info); }
        }
    }

    /// <summary>
    /// Finds HKCR file extensions that hold nothing but a file type which is not registered.
    /// </summary>
    public class UnusedFileExtensionsTask : ICustomTask
    {
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            var results = new List<TaskResult>();
            // Only HKCR subkeys starting with a dot are file extensions.
            foreach (var extension in Registry.ClassesRoot.GetSubKeyNames().Where(k => k.StartsWith(".")))
            {
                // A cancelled scan returns nothing rather than partial results.
                if (ServiceLocator.TaskExecutor.Cancelled)
                    return new List<TaskResult>();
                try
                {
                    using (var key = RegistryHelper.OpenSubKey(Registry.ClassesRoot, extension, RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
                    {
                        var progId = key?.GetValue("") as string;
                        // An extension with subkeys or any named value is kept, since it holds
                        // more than its file type.
                        if (string.IsNullOrEmpty(progId) || key.SubKeyCount > 0 || key.GetValueNames().Any(v => v != ""))
                            continue;
                        // The file type is looked up as an HKCR key. The extension is reported
                        // only when that key does not exist.
                        using (var progIdKey = RegistryHelper.OpenSubKey(Registry.ClassesRoot, progId, RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
                            if (progIdKey == null)
                                results.Add(new UnusedFileExtensionsTaskResult { Task = task, Extension = extension, ProgId = progId, Info = new RegistryInfo(@"HKCR\" + extension) });
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.Log.Info("Cannot check file extension {0}: {1}.", extension, ex);
                }
            }
            return results;
        }
    }
}
