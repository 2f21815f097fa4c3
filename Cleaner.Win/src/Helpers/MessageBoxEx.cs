using System.Windows.Forms;

namespace Cleaner.Win.Helpers
{
    /// <summary>
    /// A message box that belongs to its owner window.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
