// Stand-in for the Windows shell's thumbnail-cache cleanup handler (the "Thumbnail Cache"
// IEmptyVolumeCache COM class), which does not exist outside Windows. It does the same work on
// the thumbcache_*.db files of %LocalAppData%\Microsoft\Windows\Explorer.
using System;
using System.IO;
using System.Linq;
using Cleaner.Lib.Task;

namespace Cleaner.Lib.Helper
{
    public class ThumbnailCache : IEmptyVolumeCache
    {
        private readonly Glob _files = new Glob(@"%LocalAppData%\Microsoft\Windows\Explorer\thumbcache_*.db");

        public int Initialize(IntPtr hkey, string volume, out string displayName, out string description, ref EmptyVolumeCacheFlags flags)
        {
            displayName = "Thumbnails";
            description = "Thumbnail cache files of the shell.";
            return 0;
        }

        public int GetSpaceUsed(out long spaceUsed, IEmptyVolumeCacheCallBack callback)
        {
            spaceUsed = _files.Expand().OfType<FileInfo>().Sum(f => f.Length);
            callback.ScanProgress(spaceUsed, EmptyVolumeCacheCallBackFlags.LastNotification);
            return 0;
        }

        public int Purge(long spaceUsed, IEmptyVolumeCacheCallBack volumeCacheCallBack)
        {
            long freed = 0;
            foreach (var file in _files.Expand().OfType<FileInfo>())
            {
                freed += file.Length;
                file.Delete();
            }
            volumeCacheCallBack.PurgeProgress(freed, 0, EmptyVolumeCacheCallBackFlags.LastNotification);
            return 0;
        }

        public int ShowProperties(IntPtr hwnd)
        {
            return 1;
        }

        public int Deactivate(out EmptyVolumeCacheFlags flags)
        {
            flags = 0;
            return 0;
        }

        public int InitializeEx(IntPtr hkey, string volume, string keyName, out string displayName, out string description, out string buttonText, ref EmptyVolumeCacheFlags flags)
        {
            buttonText = null;
            return Initialize(hkey, volume, out displayName, out description, ref flags);
        }
    }
}
