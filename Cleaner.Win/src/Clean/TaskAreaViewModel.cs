/*
 * Aggregates all task groups on a tab. Reset and SetChecked fan out over Groups. Analyze and Run
 * pass the enabled tasks of every group to the shared task executor in a single call.
 */
using System.Collections.Generic;
using System.Linq;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Task;

namespace Cleaner.Win.Clean
{
    public class TaskAreaViewModel : ITasksViewModel
    {
        public string Icon { get; set; }

        public IList<TaskGroupViewModel> Groups { get; set; }

        public void Reset()
        {
            Groups.Each(t => t.Reset());
        }

        /// <summary>
        /// The comparison is against a nullable group state, so a partly checked group (null)
        /// counts toward both directions.
        /// </summary>
        public bool CanCheck(bool check)
        {
            return Groups.Any(t => t.Checked != check);
        }

        public void SetChecked(bool check)
        {
            using (new Transaction())
            {
                Groups.Each(t => t.Checked = check);
            }
        }

        public void Analyze()
        {
            var tasks = GetTasks();
            ServiceLocator.TaskExecutor.Analyze(tasks);
        }
        public IList<Task> GetTasks()
        {
            // Flattens all groups' tasks and keeps only the enabled ones. For example, two groups
            // with 2 of 3 and 1 of 2 tasks enabled yield 3 tasks.
            return Groups.SelectMany(t => t.Tasks).Select(t => t.Task).Where(t => t.Enabled == true).ToList();
        }

        public void Run()
        {
            var tasks = GetTasks();
            ServiceLocator.TaskExecutor.Run(tasks);
        }
    }
}
