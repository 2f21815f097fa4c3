/*
 * Yields a single AutocompleteTaskResult tied to the given task, without inspecting anything
 * first.
 */
using System.Collections.Generic;

namespace Cleaner.Lib.Task.Custom
{
    public class AutocompleteTask : ICustomTask
    {
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            yield return new AutocompleteTaskResult { Task = task };
        }
    }
}
