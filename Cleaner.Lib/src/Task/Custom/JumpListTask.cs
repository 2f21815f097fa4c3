/*
 * Estimates jump list size from the recent-destinations files, but cleans by asking the shell
 * helper to clear destinations for all apps rather than by deleting those files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom
{
    public class JumpListTaskResult : TaskResult
    {
        public override void Execute()
        {
            ServiceLocator.Log.Debug("Cleaning jump list.");
            Shell.ClearDestinationsForAllApps(257);
        }
    }

    public class JumpListTask : ICustomTask
    {
        private Glob jumpListGlob = new Glob(@"%AppData%\Microsoft\Windows\Recent\{AutomaticDestinations,CustomDestinations}\*-ms");

        public IEnumerable<TaskResult> Analyze(Task task)
        {
            long size = 0;
            try
            {
                // OfType keeps only file entries for the sum; on any error the size stays 0.
                size = jumpListGlob.Expand().OfType<System.IO.FileInfo>().Sum(f => f.Length);
            }
            catch (Exception e)
            {
                ServiceLocator.Log.Debug("Error analyzing glob {0}: {1}.", jumpListGlob, e);
            }
            // A result is yielded even when measuring failed.
            yield return new JumpListTaskResult { Task = task, Size = size, };
        }
    }
}
