using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Cleaner.Win.Controls
{
    public static class ListViewExtensions
    {
        /// <summary>
        /// Mirrors the native HDITEM layout. The field order and types must match, or the header
        /// messages read and write the wrong fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct HDITEM
        {
            public int mask;
            public int cxy;
            public IntPtr pszText;
            public IntPtr hbm;
            public int cchTextMax;
            public int fmt;
            public IntPtr lParam;
            public int iImage;
            public int iOrder;
            public uint type;
            public IntPtr pvFilter;
            public uint state;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, ref HDITEM lParam);

        /// <summary>
        /// The message bases are LVM_FIRST = 0x1000 and HDM_FIRST = 0x1200.
        /// </summary>
        private const uint LVM_GETHEADER = 0x1000 + 31;
        private const uint HDM_GETITEM = 0x1200 + 11;
        private const uint HDM_SETITEM = 0x1200 + 12;
        private const int HDI_FORMAT = 0x4;
        private const int HDF_SORTUP = 0x400;
        private const int HDF_SORTDOWN = 0x200;

        /// <summary>
        /// Shows the sort arrow in the header of the given column, and none in the others.
        /// </summary>
        public static void SetSortIcon(this ListView listView, int column, SortOrder order)
        {
            // The header is a separate child control, so its handle must be fetched from the list
            // view.
            IntPtr header = SendMessage(listView.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
            if (header == IntPtr.Zero)
                return;

            for (int i = 0; i < listView.Columns.Count; i++)
            {
                // Only the format field is fetched and written back, so text and width stay as
                // they are.
                var item = new HDITEM { mask = HDI_FORMAT };
                SendMessage(header, HDM_GETITEM, (IntPtr)i, ref item);
                // Both arrow bits are cleared in every column, so only the chosen column can show
                // an arrow.
                item.fmt &= ~(HDF_SORTUP | HDF_SORTDOWN);
                // SortOrder.None, or a column outside the range, leaves every header without an
                // arrow.
                if (i == column && order == SortOrder.Ascending)
                    item.fmt |= HDF_SORTUP;
                else if (i == column && order == SortOrder.Descending)
                    item.fmt |= HDF_SORTDOWN;
                SendMessage(header, HDM_SETITEM, (IntPtr)i, ref item);
            }
        }
    }
}
