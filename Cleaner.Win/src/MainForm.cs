/*
 * Sets up the main window once it loads. It fills the OS and hardware labels from a pool thread,
 * restores the saved size, position and maximized state, binds the version label and tab titles to
 * culture strings, and hooks the logo and like labels to open web pages. All of this, including
 * the FormClosing handler that writes the window bounds back to settings and saves them, is
 * attached only when ServiceLocator.Running is true.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Cleaner.Lib.Config;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Win.Controls;
using Cleaner.Win.Helpers;

namespace Cleaner.Win
{
    public partial class MainForm : CleanerForm
    {
        public MainForm()
        {
            InitializeComponent();

            // The designer gives these labels the placeholder texts "OS" and "Hardware". Clearing
            // them keeps the labels blank until the background read in SetSpecs fills them in.
            OSLabel.Text = "";
            HardwareLabel.Text = "";

            // Setup waits for Load because it needs the services that Program.Init registers
            // before it constructs this form.
            Load += MainForm_Load;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // When Running is false, the form shows only its designer layout. FormClosing is then
            // never attached, so no window settings are saved.
            if (ServiceLocator.Running)
            {
                // SetSpecs only queues work and returns at once, so reading the specs does not
                // hold up the rest of the setup.
                SetSpecs();
                SetDimensionsFromSettings();

                Text = string.Format("{0} {1}", Application.ProductName, Application.ProductVersion);
                // The culture string for "VersionLabel" is used as a format string, with the
                // product version as {0}.
                BindingExtensions.Bind(VersionLabel, l => l.Text,
                    () => string.Format(ServiceLocator.CultureManager.GetString("VersionLabel"), Application.ProductVersion));

                // This Bitmap overload loads a manifest resource from MainForm's assembly, with
                // the name resolved under MainForm's namespace.
                LogoLabel.Image = new Bitmap(typeof (MainForm), "Images.logo.png");
                LogoLabel.Click += LogoLabel_Click;
                LogoLabel.Cursor = SystemCursors.Hand;

                LikeLabel.Image = new Bitmap(typeof (MainForm), "Images.like.png");
                LikeLabel.Click += LikeLabel_Click;
                LikeLabel.Cursor = SystemCursors.Hand;

                Icon = new Icon(typeof (MainForm), "icon.ico");

                // Each ImageKey set below must be a key in ImageLists.Icons, or that tab shows no
                // icon.
                MainTabControl.ImageList = ImageLists.Icons;

                CleanerTabPage.ImageKey = "cleaner.png";
                BindingExtensions.Bind(CleanerTabPage, t => t.Text, () => ServiceLocator.CultureManager.GetString("CleanerTab"));

                ToolsTabPage.ImageKey = "utilities.png";
                BindingExtensions.Bind(ToolsTabPage, t => t.Text, () => ServiceLocator.CultureManager.GetString("ToolsTab"));

                OptionsTabPage.ImageKey = "options.png";
                BindingExtensions.Bind(OptionsTabPage, t => t.Text, () => ServiceLocator.CultureManager.GetString("OptionsTab"));

                FormClosing += MainForm_FormClosing;
            }
        }

        private void LikeLabel_Click(object sender, EventArgs e)
        {
            ProcessHelper.Open("https://www.vendor.example/redirect/appcleanerlike");
        }

        private void LogoLabel_Click(object sender, EventArgs e)
        {
            ProcessHelper.Open("https://www.vendor.example/");
        }

        private void SetDimensionsFromSettings()
        {
            WindowSettings dimensions = ServiceLocator.Settings.Window;
            // With no stored settings, the form keeps its designer client size of 784x562 and its
            // default position.
            if (dimensions != null)
            {
                Size = new Size(dimensions.Width, dimensions.Height);
                Location = new Point(dimensions.X, dimensions.Y);
                // Maximizing after the size and location are set makes those values the restore
                // bounds, so un-maximizing returns to them.
                if (dimensions.Maximized)
                {
                    WindowState = FormWindowState.Maximized;
                }
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the form is maximized or minimized, Size and Location describe that state.
            // RestoreBounds gives the normal bounds instead, so a window maximized from 800x600
            // saves 800x600 along with Maximized = true.
            Size size = WindowState == FormWindowState.Normal ? Size : RestoreBounds.Size;
            Point location = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;

            WindowSettings dimensions = new WindowSettings
            {
                Maximized = WindowState == FormWindowState.Maximized,
                Width = size.Width,
                Height = size.Height,
                X = location.X,
                Y = location.Y
            };

            ServiceLocator.Log.Debug("Size: {0}x{1}, Location: {2},{3} Maximized: {4}",
                dimensions.Width, dimensions.Height, dimensions.X, dimensions.Y, dimensions.Maximized);

            ServiceLocator.Settings.Window = dimensions;
            ServiceLocator.Settings.Save();
        }

        private void SetSpecs()
        {
            // Specs are read off the UI thread. BeginInvoke then marshals each label update back
            // to the thread that owns that label.
            ThreadPool.QueueUserWorkItem(s =>
            {
                string os = Specs.OS;
                string hw = Specs.Hardware;
                try
                {
                    OSLabel.BeginInvoke(new Action(() => { OSLabel.Text = os; }));
                    HardwareLabel.BeginInvoke(new Action(() => { HardwareLabel.Text = hw; }));
                }
                catch (InvalidOperationException)
                {
                    // The window was closed before the specs were read.
                }
            });
        }
    }
}
