/*
 * Hosts the uninstall, startup and restore tools on three tab pages, and on load binds each tab
 * title to a localized string.
 */
using System;
using Cleaner.Win.Controls;
using Cleaner.Win.Helpers;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;

namespace Cleaner.Win.Tools
{
    public partial class ToolsUserControl : CleanerUserControl
    {
        public ToolsUserControl()
        {
            InitializeComponent();
            // Without a running service locator, the designer titles stay as they are.
            if (ServiceLocator.Running) {
                Load += ToolsUserControl_Load;
            }
        }

        void ToolsUserControl_Load(object sender, EventArgs e) {
            UninstallTabPage.Bind(t => t.Text, () => ServiceLocator.CultureManager.GetString("UninstallTab"));
            StartupTabPage.Bind(t => t.Text, () => ServiceLocator.CultureManager.GetString("StartupTab"));
            RestoreTabPage.Bind(t => t.Text, () => ServiceLocator.CultureManager.GetString("RestoreTab"));
        }
    }
}
