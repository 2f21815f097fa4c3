/*
 * Tracks one task group's tri-state selection over its active tasks. The state is recomputed from
 * the tasks whenever one of them reports a Checked change. Setting the state pushes a definite
 * value down to every task, and both directions meet in the _checked field. Each change is
 * announced both as a PropertyChanged for Checked and as CheckedChanged, and CheckState maps the
 * same state onto the WinForms enum. Analyze and Run send only this group's enabled tasks to the
 * task executor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Task;
using System.ComponentModel;

namespace Cleaner.Win.Clean
{
    public class TaskGroupViewModel : NotifyPropertyChanged, ITasksViewModel
    {
        public TaskGroupViewModel(TaskGroup taskGroup)
        {
            TaskGroup = taskGroup;
            // Only ActiveTasks are wrapped, and the list is built once here.
            Tasks = taskGroup.ActiveTasks.Select(t => new TaskViewModel(t)).ToList();
            ComputeChecked();
            foreach (var t in Tasks)
            {
                t.PropertyChanged += t_PropertyChanged;
            }
        }

        void t_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Checked")
            {
                ComputeChecked();
            }
        }

        /// <summary>
        /// Derives the state from the checked count: none gives false, all gives true, and anything
        /// else gives null. With 3 tasks and 1 checked the result is null. An empty group has a
        /// count of 0 and is therefore false. Events fire only when the result differs from the
        /// stored value.
        /// </summary>
        private void ComputeChecked()
        {
            var checkedCount = Tasks.Count(t => t.Checked);
            bool? computed;
            if (checkedCount == 0)
            {
                computed = false;
            }
            else if (checkedCount == Tasks.Count)
            {
                computed = true;
            }
            else
            {
                computed = null;
            }
            if (computed != _checked)
            {
                _checked = computed;
                OnPropertyChanged(() => Checked);
                OnCheckedChanged();
            }
        }

        public TaskGroup TaskGroup { get; private set; }

        public IList<TaskViewModel> Tasks { get; private set; }

        private bool? _checked;
        public bool? Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                if (value != _checked)
                {
                    // A null value only records the mixed state and leaves every task unchanged.
                    if (value != null)
                    {
                        using (new Transaction())
                        {
                            // Each task write can re-enter ComputeChecked through
                            // t_PropertyChanged, so intermediate states may be announced before
                            // the final assignment below.
                            foreach (var task in Tasks)
                            {
                                task.Checked = value.Value;
                            }
                        }
                    }
                    _checked = value;
                    OnPropertyChanged(() => Checked);
                    OnCheckedChanged();
                }
            }
        }

        public CheckState CheckState
        {
            get
            {
                if (Checked == null)
                {
                    return CheckState.Indeterminate;
                }
                else if (Checked == false)
                {
                    return CheckState.Unchecked;
                }
                return CheckState.Checked;
            }
            set
            {
                switch (value)
                {
                    case CheckState.Checked:
                        Checked = true;
                        break;
                    case CheckState.Indeterminate:
                        Checked = null;
                        break;
                    case CheckState.Unchecked:
                        Checked = false;
                        break;
                }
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

        public void Reset()
        {
            Tasks.Each(t => t.Reset());
        }

        public bool CanCheck(bool check)
        {
            // True when the state is mixed or the opposite of check. For example, CanCheck(true)
            // is false only for a fully checked group.
            return Checked == null || Checked == !check;
        }

        public void SetChecked(bool check)
        {
            Checked = check;
        }

        public void Analyze()
        {
            var tasks = GetTasks();
            ServiceLocator.TaskExecutor.Analyze(tasks);
        }

        IList<Task> GetTasks()
        {
            return Tasks.Where(t => t.Task.Enabled == true).Select(t => t.Task).ToList();
        }

        public void Run()
        {
            var tasks = GetTasks();
            ServiceLocator.TaskExecutor.Run(tasks);
        }
    }
}
