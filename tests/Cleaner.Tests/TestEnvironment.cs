using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Cleaner.Lib.Config;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Lib.Task;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cleaner.Tests
{
    /// <summary>
    /// The program's services as Program.Init sets them up, on fresh settings; the stand-in
    /// Windows environment (tests/run.sh) gives the known folders and the registry.
    /// </summary>
    public static class TestEnvironment
    {
        public static void Init()
        {
            ServiceLocator.ConfigSerializer = new ConfigSerializer { Parser = new ConfigParser() };
            ServiceLocator.Settings = new Settings();
            ServiceLocator.Log = new TraceLog("Cleaner");
            // The language files are the program's resources.
            typeof(Cleaner.Win.MainForm).ToString();
            ServiceLocator.CultureManager = new CultureManager("Cleaner.Win.Lang");
            ServiceLocator.Binder = new CultureBinder();
            ServiceLocator.TaskExecutor = new TaskExecutor();
            ServiceLocator.EventDispatcher = new EventDispatcher();
        }

        public static string Folder(string knownFolder)
        {
            return Environment.GetEnvironmentVariable(knownFolder);
        }

        /// <summary>
        /// A new empty folder under a known folder.
        /// </summary>
        public static string NewFolder(string knownFolder, string name)
        {
            var path = Path.Combine(Folder(knownFolder), name);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string WriteFile(string path, string content = "data")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Runs the tasks through the executor as the program does, in analyze or clean mode,
        /// with its progress delivered on this thread's message loop, and waits for it to
        /// complete.
        /// </summary>
        public static void Run(bool execute, params Task[] tasks)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            bool done = false;
            EventHandler completed = (s, e) => done = true;
            ServiceLocator.TaskExecutor.Completed += completed;
            ServiceLocator.TaskExecutor.Start(tasks, execute);
            var deadline = DateTime.Now.AddMinutes(2);
            while (!done && DateTime.Now < deadline)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            ServiceLocator.TaskExecutor.Completed -= completed;
            Assert.True(done);
        }

        public static TaskGroup Group(string name = "Group")
        {
            return new TaskGroup { Name = name };
        }

        public static Task CustomTask(ICustomTask customTask, string name = "Task")
        {
            var task = new Task { Name = name, Group = Group(), CustomTask = customTask, Default = true };
            task.Group.Tasks.Add(task);
            return task;
        }
    }
}
