/*
 * A combo box that shows placeholder text in its edit box. Setting Watermark asks user32 for the
 * combo's parts through GetComboBoxInfo and sends EM_SETCUEBANNER to the inner edit window
 * hwndItem, so the text shows while the edit is empty.
 */
namespace Cleaner.Win.Controls
{
    using Cleaner.Lib.Helper;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class WatermarkComboBox : ComboBox
    {
        [DllImport("user32.dll")]
        private static extern bool GetComboBoxInfo(IntPtr hwnd, ref COMBOBOXINFO pcbi);
        private static COMBOBOXINFO GetComboBoxInfo(Control control)
        {
            COMBOBOXINFO pcbi = new COMBOBOXINFO();
            // Win32 reads cbSize to know which COMBOBOXINFO layout the caller passes, so it must
            // be set before the call.
            pcbi.cbSize = Marshal.SizeOf(pcbi);
            // Reading Handle creates the window if it does not exist yet, so a setter call before
            // the control is shown still reaches a real edit window.
            GetComboBoxInfo(control.Handle, ref pcbi);
            return pcbi;
        }
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, uint wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hwnd, uint wMsg, int wParam, int lParam);
        /// <summary>
        /// Field order and sizes follow the Win32 COMBOBOXINFO layout, since the struct is
        /// marshaled by reference straight into that call.
        /// </summary>
        private struct COMBOBOXINFO
        {
            public int cbSize;
            public RECT rcItem;
            public RECT rcButton;
            public int stateButton;
            public IntPtr hwndCombo;
            public IntPtr hwndItem;
            public IntPtr hwndList;
        }

        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        private const uint ECM_FIRST = 0x1500;
        private const uint EM_SETCUEBANNER = (ECM_FIRST + 1);
        private const uint EM_SETMARGINS = 0xD3;
        private const int EC_LEFTMARGIN = 0x1;
        private const int EC_RIGHTMARGIN = 0x2;
        private string _watermark;
        public string Watermark
        {
            get
            {
                return _watermark;
            }
            set
            {
                var comboInfo = GetComboBoxInfo(this);
                // A wParam of 0 hides the cue text once the edit has focus.
                SendMessage(comboInfo.hwndItem, EM_SETCUEBANNER, 0, value);
                // The getter returns this stored string; nothing is read back from the control.
                _watermark = value;
            }
        }
    }
}
