/*
 * A form base that defaults to DPI-based scaling, with the designer default set to match, and uses
 * the system message-box font only when ServiceLocator.Running is true.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cleaner.Lib.Helper;

namespace Cleaner.Win.Controls
{
    public class CleanerForm : Form
    {
        [DefaultValue(AutoScaleMode.Dpi)]
        public new AutoScaleMode AutoScaleMode { get => base.AutoScaleMode; set => base.AutoScaleMode = value; }

        public CleanerForm()
        {
            AutoScaleMode = AutoScaleMode.Dpi;
            if (ServiceLocator.Running)
            {
                this.Font = SystemFonts.MessageBoxFont;
            }
        }
    }
}
