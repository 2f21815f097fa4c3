/*
 * A list view that can switch its native control to the Explorer visual style through the uxtheme
 * SetWindowTheme call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Cleaner.Win.Controls
{
    internal class CleanerListView : ListView
    {
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern int SetWindowTheme(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)] string
            pszSubAppName, [MarshalAs(UnmanagedType.LPWStr)] string pszSubIdList);

        public CleanerListView() : base(){
            
        }

        public void SetWindowTheme()
        {
            // Reading Handle creates the window if it does not exist yet; a null sub-id list
            // applies the theme to the whole control.
            SetWindowTheme(Handle, "explorer", null);
        }

    }
}
