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
        /// Analyze is lazy and yields a result for every SharedDLLs value, in each view, whose file
        /// no longer exists.
        /// </summary>
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            var regInfo = new RegistryInfo(SharedDLLsKey, RegistryHelper.RegWow64Options.None);
            // Each value name with the path it is checked at and the view it was read from.
            // Starts empty, so if neither branch assigns a value, the loop yields nothing.
            IEnumerable<Tuple<string, string, RegistryHelper.RegWow64Options>> files = new Tuple<string, string, RegistryHelper.RegWow64Options>[0];

            if (OS.Is64BitOperatingSystem)
            {
                var system = KnownFolder.GetKnownFolder("System");
                var systemX86 = KnownFolder.GetKnownFolder("SystemX86");

                // On 64-bit systems the 32-bit view's names are remapped from the System folder to
                // SystemX86 before being merged with the 64-bit view's names, so each view's
                // entries are checked against the folder its programs actually load from.
                files = regInfo.GetValueNames(RegistryHelper.RegWow64Options.KEY_WOW64_32KEY)
                    .Select(v => Tuple.Create(v, Path.GetFullPath(v).Replace(system, systemX86, StringComparison.OrdinalIgnoreCase), RegistryHelper.RegWow64Options.KEY_WOW64_32KEY))
                    .Concat(regInfo.GetValueNames(RegistryHelper.RegWow64Options.KEY_WOW64_64KEY).Select(v => Tuple.Create(v, v, RegistryHelper.RegWow64Options.KEY_WOW64_64KEY)));
            }
            else
            {
                files = regInfo.GetValueNames(RegistryHelper.RegWow64Options.None).Select(v => Tuple.Create(v, v, RegistryHelper.RegWow64Options.None));
            }

            foreach (var entry in files)
            {
                var file = entry.Item2;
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
                                             new RegistryInfo(SharedDLLsKey, entry.Item1,
                                                              entry.Item3),
                                         File = file
                                     };
                }
            }
        }
    }
}
