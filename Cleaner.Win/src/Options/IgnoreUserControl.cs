/*
 * Shows the ignored-file entries from ServiceLocator.Settings in a one-column list view and lets
 * the user add, change or remove them through the buttons, a context menu and the Delete key. Each
 * edit writes to Settings.IgnoredFiles and calls Save. The list is never edited in place; it is
 * rebuilt from the settings in Settings_Committed. All wiring happens in Load and only while
 * ServiceLocator.Running. Change needs exactly one selected entry, while Remove needs at least
 * one.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Win.Controls;
using Cleaner.Win.Helpers;

namespace Cleaner.Win.Options
{
    public partial class IgnoreUserControl : CleanerUserControl
    {
        /// <summary>
        /// Set to true after each repopulate, and cleared by DetailsUserControl_Resize once it has
        /// resized the column.
        /// </summary>
        private bool _needResize;

        /// <summary>
        /// Created in InitContextMenu, so it stays null until Load has run.
        /// </summary>
        public MenuItem ChangeMenuItem
        {
            get;
            set;
        }

        public MenuItem RemoveMenuItem
        {
            get;
            set;
        }

        public IgnoreUserControl()
        {
            InitializeComponent();
            Load += IgnoreUserControl_Load;
        }

        private void IgnoreUserControl_Load(object sender, EventArgs e)
        {
            IgnoreListView.SetWindowTheme();
            // When the service locator is not running, only the theme is applied and no settings
            // or culture manager are touched.
            if (!ServiceLocator.Running)
                return;
            ItemColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("NameHeader"));
            Resize += IgnoreUserControl_Resize;
            PopulateIgnoreList();
            // This subscription is paired with the unsubscribe in Dispose.
            ServiceLocator.Settings.Committed += Settings_Committed;
            IgnoreListView.SelectedIndexChanged += IgnoreListView_SelectedIndexChanged;
            IgnoreListView.KeyDown += IgnoreListView_KeyDown;
            RemoveButton.Click += RemoveButton_Click;
            AddButton.Click += AddButton_Click;
            ChangeButton.Click += ChangeButton_Click;
            InitContextMenu();
        }

        /// <summary>
        /// The menu items reuse the button click handlers, so the menu and the buttons behave the
        /// same way.
        /// </summary>
        private void InitContextMenu()
        {
            MenuItem addMenuItem = new CleanerMenuItem("AddButton", AddButton_Click);
            ChangeMenuItem = new CleanerMenuItem("ChangeButton", ChangeButton_Click);
            RemoveMenuItem = new CleanerMenuItem("RemoveButton", RemoveButton_Click);
            IgnoreListView.ContextMenu = new ContextMenu(new[]
            {
                addMenuItem, 
                ChangeMenuItem, 
                RemoveMenuItem,
            });
            IgnoreListView.ContextMenu.Popup += ContextMenu_Popup;
        }

        private void ContextMenu_Popup(object sender, EventArgs e)
        {
            // Uses the same rule as CheckEnabled, taken from the selection at the moment the menu
            // opens.
            ChangeMenuItem.Enabled = IgnoreListView.SelectedIndices.Count == 1;
            RemoveMenuItem.Enabled = IgnoreListView.SelectedIndices.Count > 0;
        }

        private void ChangeButton_Click(object sender, EventArgs e)
        {
            // Relies on exactly one selected item, which the enabling rules ensure for both the
            // button and the menu item.
            string selected = IgnoreListView.SelectedItems[0].Text;
            AddChangeIgnoreForm form = new AddChangeIgnoreForm(true)
            {
                Item = selected
            };
            DialogResult result = form.ShowDialog();
            // The edit is stored as a remove of the old text plus an add of the new one. It
            // happens only on OK with a non-empty value that differs from the original, so
            // renaming "a" to "a" saves nothing.
            if (result == DialogResult.OK && !string.IsNullOrEmpty(form.Item) && form.Item != selected)
            {
                ServiceLocator.Settings.IgnoredFiles.Remove(selected);
                ServiceLocator.Settings.IgnoredFiles.Add(form.Item);
                ServiceLocator.Settings.Save();
            }
            form.Dispose();
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            AddChangeIgnoreForm form = new AddChangeIgnoreForm(true);
            DialogResult result = form.ShowDialog();
            // Cancel or an empty entry leaves the settings and the file untouched.
            if (result == DialogResult.OK && !string.IsNullOrEmpty(form.Item))
            {
                ServiceLocator.Settings.IgnoredFiles.Add(form.Item);
                ServiceLocator.Settings.Save();
            }
            form.Dispose();
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
            if (MessageBoxEx.Show
                    (FindForm(), ServiceLocator.CultureManager.GetString("ConfirmDeleteItems"), Application.ProductName, MessageBoxButtons.YesNo, 
                    MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The texts of all selected entries are removed first, and then a single Save
                // covers them all.
                IgnoreListView.SelectedItems.Cast<ListViewItem>().Select(i => i.Text).Each((i) =>
                    ServiceLocator.Settings.IgnoredFiles.Remove(i));
                ServiceLocator.Settings.Save();
            }
        }

        private void IgnoreListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Going through the button keeps the confirmation prompt. PerformClick does
                // nothing while the button is disabled, so Delete with no selection has no effect.
                RemoveButton.PerformClick();
                e.Handled = true;
            }
        }

        private void IgnoreListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckEnabled();
        }

        private void CheckEnabled()
        {
            // For example, two selected entries disable Change and enable Remove, and zero
            // selected entries disable both.
            ChangeButton.Enabled = IgnoreListView.SelectedItems.Count == 1;
            RemoveButton.Enabled = IgnoreListView.SelectedItems.Count > 0;
        }

        private void IgnoreUserControl_Resize(object sender, EventArgs e)
        {
            ResizeColumnHeaderWidths();
        }

        private void Settings_Committed(object sender, EventArgs e)
        {
            PopulateIgnoreList();
        }

        private void PopulateIgnoreList()
        {
            // Clearing the items drops the selection, so CheckEnabled below disables Change and
            // Remove again.
            IgnoreListView.Items.Clear();
            ListViewItem[] lvis = ServiceLocator.Settings.IgnoredFiles.Select(i => new ListViewItem(i)).ToArray();
            IgnoreListView.Items.AddRange(lvis);
            ResizeColumnHeaderWidths();
            CheckEnabled();
            _needResize = true;
        }

        private void DetailsUserControl_Resize(object sender, EventArgs e)
        {
            if (!_needResize)
                return;
            ResizeColumnHeaderWidths();
            _needResize = false;
        }

        private void ResizeColumnHeaderWidths()
        {
            // Makes the single column span the list's whole client width.
            ItemColumnHeader.Width = IgnoreListView.ClientRectangle.Width;
        }
    }
}
