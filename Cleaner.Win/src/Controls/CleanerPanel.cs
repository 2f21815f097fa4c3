/*
 * A plain Panel subclass that adds no behavior beyond the base constructor.
 */
using System.Windows.Forms;

namespace Cleaner.Win.Controls
{

    public class CleanerPanel : Panel
    {

        public CleanerPanel()
            : base()
        {
            
        }

    }

}
