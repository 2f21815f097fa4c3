/*
 * Progress sink that a cleanup handler's GetSpaceUsed and Purge report through, giving bytes
 * counted or freed.
 */
using System.Runtime.InteropServices;

namespace Cleaner.Lib.Helper
{
  [Guid("6E793361-73C6-11D0-8469-00AA00442901")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IEmptyVolumeCacheCallBack
  {
    int ScanProgress(long spaceUsed, EmptyVolumeCacheCallBackFlags flags);
    int PurgeProgress(long spaceUsed, long spaceToFree, EmptyVolumeCacheCallBackFlags flags);
  }
}
