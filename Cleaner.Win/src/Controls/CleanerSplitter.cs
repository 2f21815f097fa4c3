/*
 * A splitter that always shows the west-east resize cursor over it.
 */
using System.Windows.Forms;

namespace Cleaner.Win.Controls
{
    internal class CleanerSplitter : Splitter
    {
        public CleanerSplitter()
        {
            Cursor = Cursors.SizeWE;
        }
    }
}
