/*
 * Yields the matches of each configured glob pattern, filtered by that pattern's own age limit in
 * days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom
{
    public class CustomFilesTask : ICustomTask
    {
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            // A value below 1 keeps every match; with 7, a file last written 10 days ago passes
            // because its write time plus 7 days is still before now.
            var results =
                ServiceLocator.Settings.CustomFiles.SelectMany(
                    p => Task.AnalyzeGlob(new Glob(p.Key), null, task).Where(f => p.Value < 1 || f.Info.LastWriteTime.AddDays(p.Value) < DateTime.Now));
            foreach (var result in results)
            {
                yield return result;
            }
        }
    }
}
