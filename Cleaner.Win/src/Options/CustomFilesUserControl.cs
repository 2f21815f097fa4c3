/*
 * Lists the custom file paths kept in ServiceLocator.Settings.CustomFiles and lets the user add,
 * change or remove them. Load attaches every handler, but only when ServiceLocator.Running is
 * true. Add and Change open AddChangeIgnoreForm; Remove asks for confirmation first. Each of these
 * edits CustomFiles by path and saves. The list is refilled from the settings when they raise
 * Committed. CheckEnabled and ContextMenu_Popup turn Change and Remove on or off from the
 * selection count, and Dispose detaches the Committed handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Win.Controls;
using Cleaner.Win.Helpers;
using MenuItem = System.Windows.Forms.MenuItem;

namespace Cleaner.Win.Options
{
    /// <summary>
    /// Shows Settings.CustomFiles as one row per path with its age in days. The handlers here only
    /// change and save the settings; the rows are rebuilt in Settings_Committed, never edited in
    /// place.
    /// </summary>
    public class CustomFilesUserControl : CleanerUserControl
    {
        private IContainer components;
        private CleanerButton RemoveButton;
        private CleanerButton ChangeButton;
        private CleanerListView CustomFilesListView;
        private ColumnHeader ItemColumnHeader;
        private CleanerButton AddButton;
        private FlowLayoutPanel ButtonBarFlowLayoutPanel;
        private TableLayoutPanel TableLayoutPanel;
        private ColumnHeader DaysColumnHeader;

        public CustomFilesUserControl()
        {
            InitializeComponent();
            // Service-dependent setup waits for Load. If ServiceLocator.Running is false, only the
            // theme is applied and no click, key or settings handler is attached.
            Load += CustomFilesUserControl_Load;
        }

        private void CustomFilesUserControl_Load(object sender, EventArgs e)
        {
            CustomFilesListView.SetWindowTheme();
            if (ServiceLocator.Running)
            {
                // Header captions are looked up by key through the culture manager rather than
                // taken from the designer text.
                ItemColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("NameHeader"));
                DaysColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("DaysHeader"));
                Resize += CustomFilesUserControl_Resize;
                // The first fill happens before the Committed subscription, so later commits
                // refill a list that already exists.
                PopulateCustomFilesList();
                ServiceLocator.Settings.Committed += Settings_Committed;
                CustomFilesListView.SelectedIndexChanged += CustomFilesListView_SelectedIndexChanged;
                CustomFilesListView.KeyDown += CustomFilesListView_KeyDown;
                RemoveButton.Click += RemoveButton_Click;
                AddButton.Click += AddButton_Click;
                ChangeButton.Click += ChangeButton_Click;
                InitContextMenu();
            }
        }

        /// <summary>
        /// Set in InitContextMenu, so this stays null until Load runs with the services running;
        /// ContextMenu_Popup depends on it.
        /// </summary>
        public MenuItem ChangeMenuItem { get; set; }

        public MenuItem RemoveMenuItem { get; set; }

        private void InitContextMenu()
        {
            // Each menu entry uses the same text key and handler as its button, so the menu and
            // the buttons share one code path.
            CleanerMenuItem add = new CleanerMenuItem("AddButton", AddButton_Click);
            ChangeMenuItem = new CleanerMenuItem("ChangeButton", ChangeButton_Click);
            RemoveMenuItem = new CleanerMenuItem("RemoveButton", RemoveButton_Click);
            CustomFilesListView.ContextMenu = new ContextMenu(new[] { add, ChangeMenuItem, RemoveMenuItem });
            CustomFilesListView.ContextMenu.Popup += ContextMenu_Popup;
        }

        private void ContextMenu_Popup(object sender, EventArgs e)
        {
            // Mirrors CheckEnabled for the context menu, which can open whatever state the buttons
            // are in.
            ChangeMenuItem.Enabled = CustomFilesListView.SelectedIndices.Count == 1;
            RemoveMenuItem.Enabled = CustomFilesListView.SelectedIndices.Count > 0;
        }

        private void ChangeButton_Click(object sender, EventArgs e)
        {
            // Needs exactly one selected row. Change is only enabled, on the button and in the
            // menu, when one row is selected.
            CustomFileListViewItem item = (CustomFileListViewItem) CustomFilesListView.SelectedItems[0];
            // Prefills the dialog with the selected row's typed Path and Age, so the user edits
            // the stored values rather than the display text.
            AddChangeIgnoreForm ignoreForm = new AddChangeIgnoreForm {
                Item = item.Path,
                Age = item.Age,
                Text = ServiceLocator.CultureManager.GetString("CustomFilesTitle"),
                ValidateSafePath = true
            };
            // Saves only when the path or age actually changed. An empty path or Cancel leaves the
            // settings untouched.
            if (ignoreForm.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(ignoreForm.Item) && (ignoreForm.Item != item.Path || ignoreForm.Age != item.Age))
            {
                // Removing the old key first lets a change to the age alone reuse the same path as
                // the key; as in Add, a path that is already listed just takes the new age.
                ServiceLocator.Settings.CustomFiles.Remove(item.Path);
                ServiceLocator.Settings.CustomFiles[ignoreForm.Item] = ignoreForm.Age;
                ServiceLocator.Settings.Save();
            }
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // Opens the same dialog as Change, but empty, with the same title and path check.
            AddChangeIgnoreForm ignoreForm = new AddChangeIgnoreForm {
                Text = ServiceLocator.CultureManager.GetString("CustomFilesTitle"),
                ValidateSafePath = true
            };
            if (ignoreForm.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(ignoreForm.Item))
            {
                // Indexer assignment, so adding a path that is already listed just replaces its
                // age.
                ServiceLocator.Settings.CustomFiles[ignoreForm.Item] = ignoreForm.Age;
                ServiceLocator.Settings.Save();
            }
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
            // Answering No leaves the selection and the settings unchanged.
            if (MessageBoxEx.Show(FindForm(), ServiceLocator.CultureManager.GetString("ConfirmDeleteItems"), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) 
            {
                // Row Text holds the stored path (see CustomFileListViewItem), so it serves as the
                // settings key.
                CustomFilesListView.SelectedItems.Cast<ListViewItem>().Select(i => i.Text).Each(i =>
                {
                    ServiceLocator.Settings.CustomFiles.Remove(i);
                });
                // Saves once, after every selected path has been removed, not once per row.
                ServiceLocator.Settings.Save();
            }
        }

        private void CustomFilesListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // PerformClick raises Click only while the button is enabled. So Delete with no
                // selection does nothing, and the confirmation prompt still applies.
                RemoveButton.PerformClick();
                e.Handled = true;
            }
        }

        private void CustomFilesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckEnabled();
        }

        private void CheckEnabled()
        {
            // For example, with two rows selected Change is off and Remove is on; with none
            // selected both are off. Add is never disabled here.
            ChangeButton.Enabled = CustomFilesListView.SelectedItems.Count == 1;
            RemoveButton.Enabled = CustomFilesListView.SelectedItems.Count > 0;
        }

        private void CustomFilesUserControl_Resize(object sender, EventArgs e)
        {
            ResizeColumnHeaderWidths();
        }

        private void Settings_Committed(object sender, EventArgs e)
        {
            PopulateCustomFilesList();
        }

        private void PopulateCustomFilesList()
        {
            // Clearing drops the selection, so CheckEnabled at the end disables Change and Remove.
            CustomFilesListView.Items.Clear();
            // Each key/value pair becomes one row, in the enumeration order of CustomFiles. For
            // example, a path with the value 7 shows 7 in the days column.
            CustomFileListViewItem[] items = ServiceLocator.Settings.CustomFiles.Select(i => new CustomFileListViewItem(i.Key, i.Value)).ToArray();
            CustomFilesListView.Items.AddRange(items);
            ResizeColumnHeaderWidths();
            CheckEnabled();
        }

        private void ResizeColumnHeaderWidths()
        {
            // A width of -1 sizes the path column to its longest entry; the days column fits its
            // header text.
            ItemColumnHeader.Width = -1;
            // HeaderSize keeps the narrow numeric column at least as wide as its localized
            // caption.
            DaysColumnHeader.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer components and then the settings subscription before the base
            // control is disposed.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The settings outlive this page, so it stops listening to them.
            if (disposing && ServiceLocator.Settings != null)
            {
                ServiceLocator.Settings.Committed -= Settings_Committed;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Change and Remove start disabled until CheckEnabled runs. The button
        /// bar flows right to left, so Remove, added first, sits at the right edge, followed by
        /// Change and then Add. The list fills the 100% row and the auto-sized row below holds the
        /// buttons.
        /// </summary>
        private void InitializeComponent()
        {
            RemoveButton = new CleanerButton();
            ChangeButton = new CleanerButton();
            CustomFilesListView = new CleanerListView();
            ItemColumnHeader = new ColumnHeader();
            DaysColumnHeader = new ColumnHeader();
            AddButton = new CleanerButton();
            ButtonBarFlowLayoutPanel = new FlowLayoutPanel();
            TableLayoutPanel = new TableLayoutPanel();
            ButtonBarFlowLayoutPanel.SuspendLayout();
            TableLayoutPanel.SuspendLayout();
            SuspendLayout();

            // RemoveButton
            RemoveButton.AutoSize = true;
            RemoveButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            RemoveButton.Enabled = false;
            RemoveButton.Location = new Point(724, 3);
            RemoveButton.Margin = new Padding(3, 3, 0, 3);
            RemoveButton.MinimumSize = new Size(75, 23);
            RemoveButton.Name = "RemoveButton";
            RemoveButton.Size = new Size(96, 25);
            RemoveButton.TabIndex = 2;
            RemoveButton.Text = "RemoveButton";
            RemoveButton.TextKey = "RemoveButton";
            RemoveButton.UseVisualStyleBackColor = true;

            // ChangeButton
            ChangeButton.AutoSize = true;
            ChangeButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ChangeButton.Enabled = false;
            ChangeButton.Location = new Point(624, 3);
            ChangeButton.MinimumSize = new Size(75, 23);
            ChangeButton.Name = "ChangeButton";
            ChangeButton.Size = new Size(94, 25);
            ChangeButton.TabIndex = 1;
            ChangeButton.Text = "ChangeButton";
            ChangeButton.TextKey = "ChangeButton";
            ChangeButton.UseVisualStyleBackColor = true;

            // CustomFilesListView
            CustomFilesListView.Columns.AddRange(new[] { ItemColumnHeader, DaysColumnHeader });
            CustomFilesListView.Dock = DockStyle.Fill;
            CustomFilesListView.FullRowSelect = true;
            CustomFilesListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            CustomFilesListView.HideSelection = false;
            CustomFilesListView.Location = new Point(3, 3);
            CustomFilesListView.Name = "CustomFilesListView";
            CustomFilesListView.Size = new Size(820, 400);
            CustomFilesListView.TabIndex = 0;
            CustomFilesListView.UseCompatibleStateImageBehavior = false;
            CustomFilesListView.View = View.Details;

            // AddButton
            AddButton.AutoSize = true;
            AddButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AddButton.Location = new Point(543, 3);
            AddButton.MinimumSize = new Size(75, 23);
            AddButton.Name = "AddButton";
            AddButton.Size = new Size(75, 25);
            AddButton.TabIndex = 0;
            AddButton.Text = "AddButton";
            AddButton.TextKey = "AddButton";
            AddButton.UseVisualStyleBackColor = true;

            // ButtonBarFlowLayoutPanel
            ButtonBarFlowLayoutPanel.AutoSize = true;
            ButtonBarFlowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ButtonBarFlowLayoutPanel.Controls.Add(RemoveButton);
            ButtonBarFlowLayoutPanel.Controls.Add(ChangeButton);
            ButtonBarFlowLayoutPanel.Controls.Add(AddButton);
            ButtonBarFlowLayoutPanel.Dock = DockStyle.Fill;
            ButtonBarFlowLayoutPanel.FlowDirection = FlowDirection.RightToLeft;
            ButtonBarFlowLayoutPanel.Location = new Point(3, 409);
            ButtonBarFlowLayoutPanel.Name = "ButtonBarFlowLayoutPanel";
            ButtonBarFlowLayoutPanel.Size = new Size(820, 31);
            ButtonBarFlowLayoutPanel.TabIndex = 1;

            // TableLayoutPanel
            TableLayoutPanel.ColumnCount = 1;
            TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            TableLayoutPanel.Controls.Add(CustomFilesListView, 0, 0);
            TableLayoutPanel.Controls.Add(ButtonBarFlowLayoutPanel, 0, 1);
            TableLayoutPanel.Dock = DockStyle.Fill;
            TableLayoutPanel.Location = new Point(0, 0);
            TableLayoutPanel.Name = "TableLayoutPanel";
            TableLayoutPanel.RowCount = 2;
            TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            TableLayoutPanel.RowStyles.Add(new RowStyle());
            TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            TableLayoutPanel.Size = new Size(826, 443);
            TableLayoutPanel.TabIndex = 2;

            // CustomFilesUserControl
            AutoScaleDimensions = new SizeF(96f, 96f);
            Controls.Add(TableLayoutPanel);
            Name = "CustomFilesUserControl";
            Size = new Size(826, 443);
            ButtonBarFlowLayoutPanel.ResumeLayout(false);
            ButtonBarFlowLayoutPanel.PerformLayout();
            TableLayoutPanel.ResumeLayout(false);
            TableLayoutPanel.PerformLayout();
            ResumeLayout(false);
        }
    }

    /// <summary>
    /// Keeps path and age typed next to the display text. Text duplicates Path because removal
    /// reads Text.
    /// </summary>
    public class CustomFileListViewItem : ListViewItem
    {
        /// <summary>
        /// The stored path, kept exactly as read from CustomFiles so Change can use it as the key
        /// to remove.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The stored age in days, compared with the dialog's Age to decide whether Change needs to
        /// save.
        /// </summary>
        public int Age { get; set; }

        public CustomFileListViewItem(string path, int age)
        {
            Path = path;
            Age = age;
            Text = path;
            // The second column shows the age as text through a subitem, in the order set by the
            // designer's column headers.
            SubItems.Add(age.ToString());
        }
    }
}
