/*
 * Offers Windows prefetch files for cleanup once they have gone a month without being accessed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom
{
    public class PrefetchTask : ICustomTask
    {
        private Glob prefetchGlob = new Glob(@"%Windows%\Prefetch\*.pf");

        public IEnumerable<TaskResult> Analyze(Task task)
        {
            // Keeps files last accessed before one month ago; on a run on 31 March, that cutoff
            // falls on 28 or 29 February.
            var results = Task.AnalyzeGlob(prefetchGlob, null, task).Where(f => f.Info.LastAccessTime < DateTime.Now.AddMonths(-1));
            foreach (var result in results)
            {
                yield return result;
            }
        }
    }
}
