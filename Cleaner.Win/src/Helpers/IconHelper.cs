/*
 * Loads one small icon from a file into an ImageList, keyed by the lowercased path, and reports
 * whether the list holds it afterwards. The icon comes from shell32's ExtractIconEx, and the
 * native handles are released before returning.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Cleaner.Win.Helpers
{
    class IconHelper
    {
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern uint ExtractIconEx(string szFileName, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool DestroyIcon(IntPtr handle);

        public static bool AddIcon(ImageList imageList, string path, int iconIndex)
        {
            // The key is lowercased, so paths that differ only in letter case share one entry. A
            // key that is already present returns true without extracting anything.
            var key = path.ToLowerInvariant();
            if (!imageList.Images.ContainsKey(key))
            {
                var phiconLarge = new IntPtr[1];
                var phiconSmall = new IntPtr[1];

                ExtractIconEx(path, iconIndex, phiconLarge, phiconSmall, 1);
                // Only the small icon is used, so the large handle is destroyed at once.
                if (phiconLarge[0] != IntPtr.Zero) DestroyIcon(phiconLarge[0]);
                // No small icon was extracted, for example because the index matches no icon in
                // the file.
                if (phiconSmall[0] == IntPtr.Zero) return false;

                var handle = phiconSmall[0];
                Icon icon = null;
                try
                {
                    // The clones are taken so that what goes into the list does not depend on the
                    // native handle, which the finally block destroys.
                    icon = (Icon)Icon.FromHandle(handle).Clone();
                    imageList.Images.Add(key, (Icon)icon.Clone());
                    return true;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (icon != null) icon.Dispose();
                    DestroyIcon(handle);
                }
            }

            return true;
        }
    }
}
