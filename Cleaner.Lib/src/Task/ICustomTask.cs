/*
 * Analysis contract: Analyze turns one Task into zero or more TaskResults.
 */
using System.Collections.Generic;

namespace Cleaner.Lib.Task
{
  public interface ICustomTask
  {
    IEnumerable<TaskResult> Analyze(Task task);
  }
}
