/*
 * Wraps one Task for the UI, using Task.Enabled as the checked state and Task.Default as the reset
 * value. A change to Enabled on the task is raised again both as CheckedChanged and as a
 * PropertyChanged for Checked. Group view models and checkboxes listen for those two events.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Task;

namespace Cleaner.Win.Clean
{
    public class TaskViewModel : NotifyPropertyChanged, ITasksViewModel
    {
        public Task Task { get; private set; }

        public TaskViewModel(Task task)
        {
            Task = task;
            task.PropertyChanged += task_PropertyChanged;
        }

        void task_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Enabled")
            {
                OnCheckedChanged();
                OnPropertyChanged(() => Checked);
            }
        }

        public event EventHandler CheckedChanged;
        private void OnCheckedChanged()
        {
            if (CheckedChanged != null)
            {
                CheckedChanged(this, EventArgs.Empty);
            }
        }

        public bool Checked
        {
            get
            {
                return Task.Enabled;
            }
            set
            {
                // Writes only a differing value, which keeps the checkbox-to-model sync from
                // looping.
                if (Task.Enabled != value)
                {
                    Task.Enabled = value;
                }
            }
        }

        public void Reset()
        {
            Checked = Task.Default;
        }

        public bool CanCheck(bool check)
        {
            return Checked != check;
        }

        public void SetChecked(bool check)
        {
            Checked = check;
        }

        public void Analyze()
        {
            Analyze(false);
        }

        public void Analyze(bool force)
        {
            // The parameterless overloads skip an unchecked task. Passing force as true runs it
            // anyway, as the task's own context menu does.
            if (Task.Enabled | force)
            {
                ServiceLocator.TaskExecutor.Analyze(new[] { Task });
            }
        }

        public void Run()
        {
            Run(false);
        }

        public void Run(bool force)
        {
            if (Task.Enabled | force)
            {
                // The executor receives a one-element array holding this task.
                ServiceLocator.TaskExecutor.Run(new[] { Task });
            }
        }
    }
}
