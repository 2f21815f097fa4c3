/*
 * Runs a list of tasks in either analyze or execute mode across a pool of BackgroundWorker
 * instances, collecting each task's results keyed by task. Start fills a shared queue under a
 * lock, resets the counters and starts every worker. Each worker dequeues tasks until the queue is
 * empty or Cancelled is set, sending a starting and a finished progress message per task.
 * ProgressChanged records results, percentage and the current task, and RunWorkerCompleted does
 * cleanup and raises Completed once no worker is busy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task
{
    public class TaskExecutor : NotifyPropertyChanged
    {
        /// <summary>
        /// Created on first use; Start resets and starts it, and the last worker to finish stops
        /// it.
        /// </summary>
        private Stopwatch _stopwatch;
        /// <summary>
        /// Built once, while still null, so the thread count read from settings at that moment
        /// stays fixed for later runs.
        /// </summary>
        private List<BackgroundWorker> _workers;
        private Task _currentTask = null;
        /// <summary>
        /// Guards the Tasks queue, which Start fills and the workers drain.
        /// </summary>
        private readonly object _locker = new object();
        private int _percentComplete;
        private Dictionary<Task, IEnumerable<TaskResult>> _results;
        /// <summary>
        /// Tasks that have sent a starting message but no finished one, in start order; used to
        /// pick CurrentTask after a task finishes.
        /// </summary>
        private List<Task> RunningTasks = new List<Task>();

        public TaskExecutor()
        {
            Tasks = new Queue<Task>();
        }

        public event EventHandler Completed;

        private void OnCompleted()
        {
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        public bool Cancelled { get; set; }

        private Stopwatch Stopwatch
        {
            get
            {
                if (_stopwatch == null)
                {
                    _stopwatch = new Stopwatch();
                }
                return _stopwatch;
            }
        }

        public TimeSpan Elapsed
        {
            get { return Stopwatch.Elapsed; }
        }

        private List<BackgroundWorker> Workers
        {
            get
            {
                if (_workers == null)
                {
                    _workers = new List<BackgroundWorker>();
                    int threads = ServiceLocator.Settings.Threads;
                    // A setting below 1 is raised to 1 so at least one worker exists; a setting of
                    // 0 gives one worker.
                    if (threads < 1)
                    {
                        threads = 1;
                    }
                    for (int i = 0; i < threads; i++)
                    {
                        BackgroundWorker worker = new BackgroundWorker();
                        worker.WorkerReportsProgress = true;
                        worker.WorkerSupportsCancellation = true;
                        // All workers share the same handlers; DoWork uses the sender to know
                        // which worker to report through.
                        worker.DoWork += DoWork;
                        worker.ProgressChanged += ProgressChanged;
                        worker.RunWorkerCompleted += RunWorkerCompleted;
                        _workers.Add(worker);
                    }
                }
                return _workers;
            }
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool anyWorkersBusy = Workers.Any(w => w.IsBusy);
            // Every worker's completion calls this; earlier finishers return here, so cleanup and
            // Completed wait until the whole pool is idle.
            if (anyWorkersBusy)
            {
                return;
            }
            lock (_locker)
            {
                // Drops any tasks still queued after a cancellation.
                Tasks.Clear();
            }
            Stopwatch.Stop();
            RunningTasks.Clear();
            CurrentTask = null;
            // Only a normal finish forces 100; a cancelled run keeps its last percentage.
            if (!Cancelled)
            {
                PercentComplete = 100;
                ServiceLocator.Log.Debug("TaskExecutor completed.");
            }
            else
            {
                ServiceLocator.Log.Debug("TaskExecutor cancelled.");
            }
            // IsRunning has no setter, so its change is announced by hand here and in Start.
            OnPropertyChanged(() => IsRunning);
            OnCompleted();
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState holds either a starting or a finished message; the percentage argument of
            // ReportProgress is not read here.
            FinishedTaskProgress finishedTaskProgress = e.UserState as FinishedTaskProgress;
            if (finishedTaskProgress != null)
            {
                // The indexer overwrites any earlier entry, so a task queued twice keeps only its
                // last results.
                Results[finishedTaskProgress.Task] = finishedTaskProgress.Results;
                NumTasksFinished++;
                PercentComplete = CalculatePercentage(NumTasksFinished);
                RunningTasks.Remove(finishedTaskProgress.Task);
                // The most recently started task still running becomes current, or null when none
                // remains.
                CurrentTask = RunningTasks.LastOrDefault();
            }

            StartingTaskProgress startingTaskProgress = e.UserState as StartingTaskProgress;
            if (startingTaskProgress != null)
            {
                RunningTasks.Add(startingTaskProgress.Task);
                CurrentTask = startingTaskProgress.Task;
            }
        }

        public Task CurrentTask
        {
            get { return _currentTask; }
            set
            {
                if (_currentTask != value)
                {
                    _currentTask = value;
                    OnPropertyChanged(() => CurrentTask);
                }
            }
        }

        public int PercentComplete
        {
            get { return _percentComplete; }
            set
            {
                if (_percentComplete != value)
                {
                    _percentComplete = value;
                    ServiceLocator.Log.Debug("TaskExecutor {0}% complete.", _percentComplete);
                    OnPropertyChanged(() => PercentComplete);
                }
            }
        }

        public Dictionary<Task, IEnumerable<TaskResult>> Results
        {
            get
            {
                if (_results == null)
                {
                    _results = new Dictionary<Task, IEnumerable<TaskResult>>();
                }
                return _results;
            }
        }

        public bool IsRunning
        {
            // Start checks this to refuse a second run while any worker is busy.
            get { return Workers.Any(w => w.IsBusy); }
        }

        public bool ExecuteMode { get; private set; }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            while (true)
            {
                Task task = null;
                int tasksTaken;
                lock (_locker)
                {
                    if (Tasks.Count > 0)
                    {
                        // Number of tasks already taken from the queue before this one, read under
                        // the same lock as the dequeue so two workers never get the same value;
                        // with 10 tasks and 7 left, it is 3.
                        tasksTaken = NumTasks - Tasks.Count;
                        task = Tasks.Dequeue();
                    }
                    else
                    {
                        break;
                    }
                }

                // Checked after dequeuing, so a cancelled worker drops the task it just took;
                // RunWorkerCompleted clears the rest.
                if (Cancelled)
                {
                    e.Cancel = true;
                    return;
                }

                StartingTaskProgress startingTaskProgress = new StartingTaskProgress { Task = task };
                // tasksTaken is passed as the progress percentage, though ProgressChanged ignores
                // it.
                worker.ReportProgress(tasksTaken, startingTaskProgress);

                // ToList forces the whole result sequence to be produced here on the worker,
                // before cancellation is checked again.
                List<TaskResult> taskResults = ExecuteMode ? task.Execute().ToList() : task.Analyze().ToList();

                // A task cancelled mid-run sends no finished message, so its results are discarded
                // and NumTasksFinished stays below NumTasks.
                if (Cancelled)
                {
                    e.Cancel = true;
                    return;
                }

                FinishedTaskProgress finishedTaskProgress = new FinishedTaskProgress { Task = task, Results = taskResults };
                worker.ReportProgress(tasksTaken, finishedTaskProgress);
            }
        }

        private class StartingTaskProgress
        {
            public Task Task { get; set; }
        }

        private class FinishedTaskProgress
        {
            public Task Task { get; set; }
            public IEnumerable<TaskResult> Results { get; set; }
        }

        private int CalculatePercentage(int finished)
        {
            // The fraction is truncated: 2 finished of 3 gives 66.67, stored as 66. With no tasks
            // no finished message arrives, so this is not reached.
            return (int)(((double)finished / NumTasks) * 100);
        }

        public Queue<Task> Tasks { get; private set; }
        public int NumTasks { get; set; }
        public int NumTasksFinished { get; set; }

        public void Run(IList<Task> tasks)
        {
            Start(tasks, true);
        }

        public void Analyze(IList<Task> tasks)
        {
            Start(tasks, false);
        }

        public void Start(IList<Task> tasks, bool execute)
        {
            // A BackgroundWorker that is busy cannot be started again, so a call during a run is
            // only logged and ignored.
            if (IsRunning)
            {
                ServiceLocator.Log.Debug("TaskExecutor cannot start because it is already running.");
                return;
            }
            // Cleared first, or a Cancel from the previous run would stop the new one at once.
            Cancelled = false;
            // Taken from the list before queueing so that the workers count the tasks taken from
            // zero.
            NumTasks = tasks.Count;
            lock (_locker)
            {
                Tasks.Clear();
            }
            // Tasks are queued one at a time under the lock, in list order.
            tasks.Each(t => EnqueueTask(t));
            NumTasksFinished = 0;
            PercentComplete = 0;
            // Set before the workers start, since DoWork reads it for every task.
            ExecuteMode = execute;
            Results.Clear();
            RunningTasks.Clear();
            CurrentTask = null;
            ServiceLocator.Log.Debug("TaskExecutor starting in {0} mode.", execute ? "execute" : "analyze");
            Stopwatch.Reset();
            Stopwatch.Start();
			// Every worker competes for the one queue; with more workers than tasks the extra ones
			// find it empty and finish at once.
			Workers.Each(w => w.RunWorkerAsync());
            OnPropertyChanged(() => IsRunning);
        }

        private void EnqueueTask(Task t)
        {
            lock (_locker)
            {
                Tasks.Enqueue(t);
            }
        }

        public void Cancel()
        {
            // Only sets the flag; a task already inside Analyze or Execute runs to its end before
            // its worker notices.
            Cancelled = true;
        }
    }
}
