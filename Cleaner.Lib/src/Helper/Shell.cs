/*
 * Wraps shell32 calls that query and empty the Recycle Bin, plus the ClearDestinationsForAllApps
 * export bound by ordinal. QueryRecycleBin fills a size-prefixed structure and returns it, or null
 * after logging the HRESULT. EmptyRecycleBin runs its call on a dedicated STA thread, waits for it
 * and returns whether it succeeded.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// This class is used for communicating with the OS shell. Empty the recycle bin, for example.
    /// </summary>
    public class Shell
    {
        #region SHQueryRecycleBin, SHEmptyRecycleBin constants and structures
        /// <summary>
        /// Mirrors the native SHQUERYRBINFO with 4-byte packing; i64Size is the total size in bytes
        /// and i64NumItems the item count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct SHQUERYRBINFO
        {
            public IntPtr cbSize;
            [MarshalAs(UnmanagedType.I8)]
            public Int64 i64Size;
            [MarshalAs(UnmanagedType.I8)]
            public Int64 i64NumItems;
        }

        /// <summary>
        /// Combined in EmptyRecycleBin to ask for no confirmation dialog, no progress UI and no
        /// sound.
        /// </summary>
        const int SHERB_NOCONFIRMATION  = 0x00000001;
        const int SHERB_NOPROGRESSUI    = 0x00000002;
        const int SHERB_NOSOUND         = 0x00000004;
        #endregion

        #region api calls
        [DllImport("shell32.dll")]
        private static extern int SHQueryRecycleBin(string pszRootPath, ref SHQUERYRBINFO pSHQueryRBInfo);

        [DllImport("shell32.dll")]
        private static extern int SHEmptyRecycleBin(IntPtr hWnd, string pszRootPath, uint dwFlags);
        #endregion

        #region ClearDestinationsForAllApps
        // http://stackoverflow.com/questions/7159533/pin-unpin-from-taskbar-as-well-as-clear-jump-list-and-recent-places
        // http://www.techieslounge.net/forums/index.php?/topic/19029-how-to-empty-jumplist-in-windows-7-8/#.UzEQ9Sg6s-o
        // http://msdn.microsoft.com/en-us/library/windows/desktop/ee460419(v=vs.85).aspx

        [DllImport("shell32.dll", EntryPoint = "#896")]
        public static extern int ClearDestinationsForAllApps(int flags);
        #endregion

        // http://msdn.microsoft.com/en-us/library/windows/desktop/aa376388%28v=vs.85%29.aspx
        public static SHQUERYRBINFO? QueryRecycleBin(string rootPath)
        {
            var shQurb = new SHQUERYRBINFO();
            // cbSize must hold the structure's marshaled size before the call, or the shell
            // rejects the structure.
            shQurb.cbSize = (IntPtr)Marshal.SizeOf(typeof(SHQUERYRBINFO));
            ServiceLocator.Log.Debug("size of SHQUERYRBINFO is {0}", shQurb.cbSize);

            // get recycle bin size
            var result = SHQueryRecycleBin(rootPath, ref shQurb);
            // The HRESULT is turned into exception text only for the debug log; nothing is thrown.
            if (result != 0)
            {
                var hrEx = Marshal.GetExceptionForHR(result).ToString();
                ServiceLocator.Log.Debug("Error analyzing recycle bin, hresult is 0x{0:x}: {1}", result, hrEx);
            }

            // Any non-zero HRESULT gives null; callers see no error code.
            if (result != 0)
                return null;

            return shQurb;
        }

        // http://stackoverflow.com/questions/18555065/run-your-own-sta-thread-to-pump-messages
        public static bool EmptyRecycleBin(string rootPath)
        {
            // Written by the worker thread and read only after Join, so the final value is seen.
            var res = 0;

            var t = new Thread(() =>
            {
                // Suppress any display -> does not seem to work
                var flags = SHERB_NOPROGRESSUI | SHERB_NOCONFIRMATION | SHERB_NOSOUND;

                // MSDN says SHEmptyRecycleBin may return error codes that correspond to HRESULT_FROM_WIN32 -> hence the HResult usage
                res = SHEmptyRecycleBin(IntPtr.Zero, rootPath, (uint)flags);
            });

            // shell functions are Single-Threaded-Apartment, see http://msdn.microsoft.com/en-us/library/windows/desktop/cc144156(v=vs.85).aspx#fnump_thread_support
            t.SetApartmentState(ApartmentState.STA);

            t.Start();
            // Join blocks until the shell call returns, so the method stays synchronous despite
            // the extra thread.
            t.Join();

            if (res != 0)
            {
                var hrEx = Marshal.GetExceptionForHR(res).ToString();
                ServiceLocator.Log.Debug("Error emptying recycle bin, hresult is 0x{0:x}: {1}", res, hrEx);
            }

            // True only for a zero HRESULT.
            return res == 0;
        }
    }
}
