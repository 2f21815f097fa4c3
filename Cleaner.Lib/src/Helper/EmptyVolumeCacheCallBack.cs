using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// Documentation for the EmptyVolumeCache classes can be found here
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/bb776911%28v=vs.85%29.aspx
    /// </summary>
    public class EmptyVolumeCacheCallBack: IEmptyVolumeCacheCallBack
    {
        /// <summary>
        /// Both callbacks return 0 on every report, so a scan or purge is never cancelled from
        /// here.
        /// </summary>
        public int ScanProgress(long spaceUsed, EmptyVolumeCacheCallBackFlags flags)
        {
            return 0;
        }

        public int PurgeProgress(long spaceUsed, long spaceToFree, EmptyVolumeCacheCallBackFlags flags)
        {
            return 0;
        }
    }
}
