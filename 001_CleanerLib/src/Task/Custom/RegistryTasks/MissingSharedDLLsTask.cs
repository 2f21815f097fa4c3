using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class MissingSharedDLLsTask : ICustomTask
    {
        private const string SharedDLLsKey =
            @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\SharedDLLs";

        /// <summary>
        /// Analyze is lazy and yields a result for every distinct SharedDLLs value name whose file
        /// no longer exists.
        /// </summary>
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            var regInfo = new RegistryInfo(SharedDLLsKey, RegistryHelper.RegWow64Options.None);
            // Starts empty, so if neither branch assigns a value, the loop yields nothing.
            IEnumerable<string> files = new string[0];

            if (OS.Is64BitOperatingSystem)
            {
                var system = KnownFolder.GetKnownFolder("System");
                var systemX86 = KnownFolder.GetKnownFolder("SystemX86");

                // On 64-bit systems the 32-bit view's names are remapped from the System folder to
                // SystemX86 before being merged with the 64-bit view's names, so each view's
                // entries are checked against the folder its programs actually load from.
                files = regInfo.GetValueNames(RegistryHelper.RegWow64Options.KEY_WOW64_32KEY)
                    .Select(v => Path.GetFullPath(v).Replace(system, systemX86, StringComparison.OrdinalIgnoreCase))
                    .Union(regInfo.GetValueNames(RegistryHelper.RegWow64Options.KEY_WOW64_64KEY)).Distinct();
            }
            else
            {
                files = regInfo.GetValueNames(RegistryHelper.RegWow64Options.None).Distinct();
            }

            foreach (var file in files)
            {
                // Checked before each entry, so a cancelled run stops the lazy enumeration midway.
                if (ServiceLocator.TaskExecutor.Cancelled)
                    yield break;

                // Entries whose path fails IsSafePath are skipped, even when the file is missing.
                if (FileHelper.IsSafePath(file) && !FileHelper.Exists(file))
                {
                    yield return new MissingSharedDLLsTaskResult
                                     {
                                         Task = task,
                                         Info =
                                             new RegistryInfo(SharedDLLsKey, file,
                                                              RegistryHelper.RegWow64Options.None),
                                         File = file
                                     };
                }
            }
        }
    }
}
