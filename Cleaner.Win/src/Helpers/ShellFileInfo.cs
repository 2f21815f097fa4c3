using System;
using System.Drawing;
using System.Runtime.InteropServices;

using Cleaner.Lib.Helper;

namespace Cleaner.Win.Helpers
{
    /// <summary>
    /// Small shell icon and display name of a path; both stay null when SHGetFileInfo fails.
    /// </summary>
    public class ShellFileInfo
    {
        #region Constructors (1) 

        public ShellFileInfo(string file)
        {
            var info = new SHFILEINFO();
            int cbFileInfo = Marshal.SizeOf(info);
            // UseFileAttributes with attributes 0 lets the shell answer from the name without
            // opening the path.
            var flags = SHGFI.Icon | SHGFI.DisplayName | SHGFI.SmallIcon | SHGFI.UseFileAttributes;

            if (SHGetFileInfo(file, 0, ref info, (uint)cbFileInfo, (uint)flags).ToInt32() != 0)
            {
                Icon iconTemp = null;
                try
                {
                    // An Icon from FromHandle does not own the handle; the clone is kept so the
                    // handle can be destroyed below.
                    iconTemp = Icon.FromHandle(info.hIcon);
                    Icon = (Icon)iconTemp.Clone();
                }
                catch (Exception ex)
                {
                    ServiceLocator.Log.Debug("Cannot get icon for {0}: {1}", file, ex);
                }
                finally
                {
                    if (iconTemp != null)
                        iconTemp.Dispose();

                    // The returned hIcon belongs to the caller and is destroyed even when cloning
                    // failed.
                    DestroyIcon(info.hIcon);
                }

                // The display name is taken even if the icon could not be read.
                DisplayName = info.szDisplayName;
            }
        }

        #endregion Constructors 

        #region Properties (2) 

        public Icon Icon
        {
            get;
            private set;
        }

        public string DisplayName
        {
            get;
            private set;
        }


        #endregion Properties 

        #region Methods (2) 

        // Public Methods (1) 

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(
            string pszPath,
            uint dwFileAttributes,
            ref SHFILEINFO psfi,
            uint cbFileInfo,
            uint uFlags);

        // Private Methods (1) 

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);

        #endregion Methods 

        #region Structs (1) 

        /// <summary>
        /// Layout and buffer sizes must match the native SHFILEINFO; CharSet.Auto matches the
        /// import so both use the same character width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;

            public int iIcon;

            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        #endregion Structs 

        #region Enums (1) 

        [Flags]
        enum SHGFI : uint
        {
            Icon = 0x000000100,     // get icon
            DisplayName = 0x000000200,     // get display name
            TypeName = 0x000000400,     // get type name
            Attributes = 0x000000800,     // get attributes
            IconLocation = 0x000001000,     // get icon location
            ExeType = 0x000002000,     // return exe type
            SysIconIndex = 0x000004000,     // get system icon index
            LinkOverlay = 0x000008000,     // put a link overlay on icon
            Selected = 0x000010000,     // show icon in selected state
            Attr_Specified = 0x000020000,     // get only specified attributes
            LargeIcon = 0x000000000,     // get large icon
            SmallIcon = 0x000000001,     // get small icon
            OpenIcon = 0x000000002,     // get open icon
            ShellIconSize = 0x000000004,     // get shell size icon
            PIDL = 0x000000008,     // pszPath is a pidl
            UseFileAttributes = 0x000000010,     // use passed dwFileAttribute
            AddOverlays = 0x000000020,     // apply the appropriate overlays
            OverlayIndex = 0x000000040,     // Get the index of the overlay
        }

        #endregion Enums 
    }
}
