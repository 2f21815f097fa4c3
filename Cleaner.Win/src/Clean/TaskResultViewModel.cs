/*
 * Summarizes one task's results for display: the result count, the total size, whether any result
 * failed, and a localization key describing the failure. Name shows the localized group and task
 * names, unless a fixed name key was set, as on the shared Empty entry.
 */
using System.Collections.Generic;
using System.Linq;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Task;

namespace Cleaner.Win.Clean
{
    public class TaskResultViewModel
    {
        /// <summary>
        /// Built with the private constructor, so only Name is set and the numeric fields stay at
        /// zero.
        /// </summary>
        public static TaskResultViewModel Empty = new TaskResultViewModel() { Name = "AllGroups" };

        private TaskResultViewModel()
        {
        }

        private string _name;

        public TaskResultViewModel(KeyValuePair<Task, IEnumerable<TaskResult>> pair)
        {
            Task = pair.Key;
            GroupName = pair.Key.Group.Name;
            TaskName = pair.Key.Name;
            // For example, results of size 10, 20 and 0 with one error give Number 3, Size 30 and
            // Error true.
            Number = pair.Value.Count();
            Size = pair.Value.Sum(s => s.Size);
            Error = pair.Value.Any(r => r.Error == true);
            if (Error)
            {
                // The key depends on whether the executor is in execute mode.
                ErrorDescription = ServiceLocator.TaskExecutor.ExecuteMode
                                       ? "ErrorsDuringCleaning"
                                       : "FilesOpen";
            }
        }

        public string GroupName { get; private set; }
        public string TaskName { get; private set; }

        public string Name
        {
            get
            {
                if (_name == null)
                {
                    return string.Format("{0} - {1}",
                                         ServiceLocator.CultureManager.GetString(GroupName) ?? GroupName,
                                         ServiceLocator.CultureManager.GetString(TaskName) ?? TaskName);
                }
                // With a fixed name, the result of GetString is returned as is, without the
                // raw-key fallback used above.
                return ServiceLocator.CultureManager.GetString(_name);
            }
            set
            {
                _name = value;
            }
        }

        public long Size { get; set; }

        public int Number { get; set; }

        public Task Task { get; set; }

        public bool Error { get; set; }

        public string ErrorDescription { get; set; }
    }
}
