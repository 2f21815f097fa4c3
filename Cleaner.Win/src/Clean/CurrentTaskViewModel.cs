/*
 * A single shared instance holds the task currently in focus and, when the reference changes,
 * raises both the property change notification and CurrentTaskChanged.
 */
namespace Cleaner.Win.Clean
{
    using Cleaner.Lib.Helper;
    using Cleaner.Lib.Task;
    using System;

    public class CurrentTaskViewModel : NotifyPropertyChanged
    {
        public static CurrentTaskViewModel Instance = new CurrentTaskViewModel();
        private Task _currentTask;

        public event EventHandler CurrentTaskChanged;

        public Task CurrentTask
        {
            get
            {
                return _currentTask;
            }
            set
            {
                // Reference equality decides, so setting the same object again raises no event.
                if (!ReferenceEquals(_currentTask, value))
                {
                    _currentTask = value;
                    OnPropertyChanged(() => CurrentTask);
                    OnCurrentTaskChanged();
                }
            }
        }

        public void OnCurrentTaskChanged()
        {
            if (CurrentTaskChanged != null)
            {
                CurrentTaskChanged(this, EventArgs.Empty);
            }
        }
    }
}
