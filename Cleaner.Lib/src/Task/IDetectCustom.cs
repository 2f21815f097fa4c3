/*
 * Predicate contract: CanRun says whether the given Task can run.
 */
namespace Cleaner.Lib.Task
{
  public interface IDetectCustom
  {
    bool CanRun(Task task);
  }
}
