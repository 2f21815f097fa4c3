/*
 * A user control base that scales by DPI, with the designer default set to match, and always uses
 * the system message-box font.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cleaner.Win.Controls
{
    public class CleanerUserControl : UserControl
    {
        [DefaultValue(AutoScaleMode.Dpi)]
        public new AutoScaleMode AutoScaleMode { get => base.AutoScaleMode; set => base.AutoScaleMode = value; }

        public CleanerUserControl()
        {
            AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = SystemFonts.MessageBoxFont;
        }
    }
}
