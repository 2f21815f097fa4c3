/*
 * Common reset, check, analyze and run operations shared by the task, group and area view models.
 */
namespace Cleaner.Win.Clean
{
    public interface ITasksViewModel
    {
        void Reset();
        bool CanCheck(bool check);
        void SetChecked(bool check);
        void Analyze();
        void Run();
    }
}
