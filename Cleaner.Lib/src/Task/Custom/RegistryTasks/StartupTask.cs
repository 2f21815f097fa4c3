using System;
using System.Collections.Generic;
using System.Linq;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Startup;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class StartupTaskResult : RegistryTaskResult
    {
        /// <summary>
        /// The scanned run-key entry, which also supplies the name and command shown in the
        /// description.
        /// </summary>
        public RegistryStartupItem Item { get; set; }

        public override string Description
        {
            get { return string.Format(ServiceLocator.CultureManager.GetString("StartupDescription"), Item.Name, Item.Command, Info); }
        }

        /// <summary>
        /// Removes the run value and the disabled record both.
        /// </summary>
        public override void Execute()
        {
            try
            {
                // A failure marks this result as errored instead of throwing, so the other results
                // still run.
                Item.Delete();
            }
            catch (Exception e)
            {
                ServiceLocator.Log.Debug("Error deleting startup item {0}: {1}.", Item.Name, e);
                Error = true;
                ErrorDescription = "ErrorDeletingRegistryKey";
            }
        }
    }

    /// <summary>
    /// Finds run-key entries, enabled or disabled, whose command is gone.
    /// </summary>
    public class StartupTask : ICustomTask
    {
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            // Only registry startup items with a missing command become results. ToList runs the
            // scan at once, not when enumerated.
            return StartupScanner.Scan().OfType<RegistryStartupItem>().Where(i => i.CommandNotFound)
                .Select(i => new StartupTaskResult { Task = task, Item = i, Info = i.Key }).ToList();
        }
    }
}
