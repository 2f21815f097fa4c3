using System.Windows.Forms;

namespace Cleaner.Win.Helpers
{
    public static class SystemCursors
    {
        public static Cursor Hand
        {
            get { return Cursors.Hand; }
        }
    }
}
