/*
 * Hosts the settings, ignore and custom-files pages as tabs, and binds each tab caption to a
 * localized string when it loads.
 */
using System;
using Cleaner.Lib.Localization;
using Cleaner.Win.Controls;

namespace Cleaner.Win.Options
{
    public partial class OptionsUserControl : CleanerUserControl
    {
        public OptionsUserControl()
        {
            InitializeComponent();
            Load += OptionsUserControl_Load;
        }

        private void OptionsUserControl_Load(object sender, EventArgs e)
        {
            // While the service locator is not running, the tabs keep their designer captions.
            if(!Lib.Helper.ServiceLocator.Running)
                return;
            SettingsTabPage.Bind(t => t.Text, () => Lib.Helper.ServiceLocator.CultureManager.GetString("SettingsTab"));
            IgnoreTabPage.Bind(t => t.Text, () => Lib.Helper.ServiceLocator.CultureManager.GetString("IgnoreTab"));
            CustomFilesTabPage.Bind(t => t.Text, () => Lib.Helper.ServiceLocator.CultureManager.GetString("CustomFilesTab"));
        }
    }
}
