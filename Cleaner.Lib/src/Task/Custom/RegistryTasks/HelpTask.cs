using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class HelpTaskResult : RegistryTaskResult
    {
        public string Path { get; set; }

        public override string Description
        {
            get { return string.Format(ServiceLocator.CultureManager.GetString("HelpDescription"), Path, Info); }
        }
    }

    /// <summary>
    /// Finds help file entries (value name the file, data its folder) whose file is gone.
    /// </summary>
    public class HelpTask : ICustomTask
    {
        /// <summary>
        /// Both keys list help files as values, with the value name being the file and the data its
        /// folder.
        /// </summary>
        private static readonly string[] HelpKeys = { @"SOFTWARE\Microsoft\Windows\Help", @"SOFTWARE\Microsoft\Windows\HTML Help" };

        public IEnumerable<TaskResult> Analyze(Task task)
        {
            var results = new List<TaskResult>();
            foreach (var helpKey in HelpKeys)
            {
                // These keys are read in the default view only.
                using (var key = RegistryHelper.OpenSubKey(Registry.LocalMachine, helpKey, RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
                {
                    if (key == null)
                        continue;
                    foreach (var name in key.GetValueNames())
                    {
                        try
                        {
                            var folder = key.GetValue(name) as string;
                            // The unnamed default value and non-string data are skipped.
                            if (string.IsNullOrEmpty(name) || folder == null)
                                continue;
                            // Known-folder placeholders are expanded before the join. For example,
                            // folder C:\Help and name a.chm give C:\Help\a.chm.
                            var path = Path.Combine(KnownFolder.ExpandKnownFolders(folder), name);
                            if (FileHelper.IsSafePath(path) && !FileHelper.Exists(path))
                                results.Add(new HelpTaskResult { Task = task, Path = path, Info = new RegistryInfo(@"HKLM\" + helpKey, name) });
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.Log.Info("Cannot check help file {0}: {1}.", name, ex);
                        }
                    }
                }
            }
            return results;
        }
    }
}
