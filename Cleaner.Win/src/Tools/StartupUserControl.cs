/*
 * Lists the entries that start with the system and lets the user activate, deactivate or delete
 * them. Each time the control becomes visible, FillResults rescans through StartupScanner and
 * rebuilds the rows. Each row is a StartupListViewItem wrapping its StartupItem model. The check
 * boxes, the three buttons and the context menu all act on those models, and each row's
 * ActiveChanged subscription keeps its check box in step with its model. FillResults depends on
 * the image list that the Load handler installs, and the sorter, header bindings and event wiring
 * are set up there too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cleaner.Lib.Startup;
using Cleaner.Win.Controls;
using Cleaner.Win.Helpers;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using System.Drawing;

namespace Cleaner.Win.Tools {
    public partial class StartupUserControl : CleanerUserControl {

        public StartupUserControl() {
            InitializeComponent();
            // Handlers are attached only when ServiceLocator.Running is true; otherwise the
            // control keeps its designer layout and never scans.
            if (ServiceLocator.Running) {
                Load += StartupUserControl_Load;
                VisibleChanged += StartupUserControl_VisibleChanged;
            }
        }

        void StartupUserControl_VisibleChanged(object sender, EventArgs e) {
            // Rescans on every change to visible, so reopening the tab shows the current entries;
            // hiding does nothing.
            if (Visible) {
                FillResults();
            }
        }

        private void FillResults() {
            var items = StartupScanner.Scan().ToArray();
            var imageList = StartupListView.SmallImageList;
            foreach (var i in items) {
                // An icon that IconHelper.AddIcon cannot load is cleared, so the row constructor
                // falls back to the "other.png" image seeded in Load.
                if (!string.IsNullOrEmpty(i.Icon)) {
                    if(!IconHelper.AddIcon(imageList, i.Icon, 0)){
                        i.Icon = null;
                    }
                }
            }
            // Rows are built before the old ones are cleared, so a throw in Scan or in a row
            // constructor leaves the previous list showing.
            var listItems = items.Select(s => new StartupListViewItem(s, StartupListView.SmallImageList)).ToArray();
            StartupListView.Items.Clear();
            StartupListView.Items.AddRange(listItems);
            
            ResizeColumnHeaders();
        }

        void StartupUserControl_Load(object sender, EventArgs e) {
            StartupListView.SetWindowTheme();
            StartupListView.ColumnClick += StartupListView_ColumnClick;

            // A 32-bit image list seeded with "other.png", the fallback key that every row without
            // its own icon looks up.
            var imageList = new ImageList() { ColorDepth = ColorDepth.Depth32Bit };
            imageList.Images.Add("other.png", ImageLists.Icons.Images["other.png"]);
            StartupListView.SmallImageList = imageList;

            StartupListView.SelectedIndexChanged += StartupListView_SelectedIndexChanged;
            StartupListView.ItemCheck += StartupListView_ItemCheck;

            // Each header's Text is bound to a CultureManager lookup instead of keeping the
            // designer text.
            NameColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("DescriptionHeader"));
            PublisherColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("PublisherHeader"));
            CommandColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("CommandHeader"));
            LocationColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("LocationHeader"));

            ActivateButton.Click += (s, ev) => Activate();
            DeactivateButton.Click += (s, ev) => Deactivate();
            DeleteEntryButton.Click += (s, ev) => Delete();

            InitContextMenu();

            // Starts sorted by name ascending; SortByColumn replaces this comparer on header
            // clicks.
            StartupListView.ListViewItemSorter = new StartupComparer(0);
        }

        /// <summary>
        /// ItemCheck is raised before the box changes, so e.NewValue is the requested state. The
        /// Active checks make this a no-op when startupItem_ActiveChanged is only syncing the box
        /// to its model, so a model change is not applied twice.
        /// </summary>
        void StartupListView_ItemCheck(object sender, ItemCheckEventArgs e) {
            var item = (StartupListViewItem)StartupListView.Items[e.Index];
            try {
                if (e.NewValue == CheckState.Checked) {
                    if (!item.Model.Active) {
                        item.Model.Activate();
                    }
                } else {
                    if (item.Model.Active) {
                        item.Model.Deactivate();
                    }
                }
            } catch (Exception ex) {
                ServiceLocator.Log.Error("Error de/activating startup item: {0}.", ex);
                var activate = e.NewValue == CheckState.Checked;
                MessageBoxEx.Show(FindForm(), 
                    ServiceLocator.CultureManager.GetString(activate ? "ErrorActivatingEntry" : "ErrorDeactivatingEntry"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                // Once this check has been applied, the box goes back to the state the entry
                // still has.
                BeginInvoke(new Action(() => item.Checked = item.Model.Active));
                return;
            }
            // After a successful change the buttons are refreshed from the models' new Active
            // values.
            CheckSelected();
        }

        void Delete() {
            try {
                // The question switches to the plural text when more than one row is selected.
                var result = MessageBoxEx.Show(FindForm(),
                    ServiceLocator.CultureManager.GetString(StartupListView.SelectedItems.Count > 1 ? "ConfirmDeleteStartupEntries" : "ConfirmDeleteStartupEntry"),
                    Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question
                );
                if (result == DialogResult.Yes) {
                    // Each entry is deleted through its model before its row is removed; an
                    // exception ends the loop, and entries already handled stay deleted.
                    foreach (StartupListViewItem i in StartupListView.SelectedItems) {
                        i.Model.Delete();
                        StartupListView.Items.Remove(i);
                    }
                    CheckSelected();
                }
            } catch (Exception ex) {
                ServiceLocator.Log.Warn("Error deleting startup items: {0}.", ex);
                MessageBoxEx.Show(FindForm(),
                    ServiceLocator.CultureManager.GetString("ErrorDeletingEntry"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
            }
        }

        void Deactivate() {
            try {
                // Only selected entries that are active are touched; the first failure stops the
                // rest and shows a single error. Rows update through their ActiveChanged handlers
                // when a model raises that event.
                StartupListView.SelectedItems.Cast<StartupListViewItem>()
                    .Where(i => i.Model.Active).Each(i => i.Model.Deactivate());
            } catch (Exception ex) {
                ServiceLocator.Log.Warn("Error deactivating startup items: {0}.", ex);
                MessageBoxEx.Show(FindForm(),
                    ServiceLocator.CultureManager.GetString("ErrorDeactivatingEntry"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
            }
        }

        void Activate() {
            try {
                // Mirrors Deactivate: only inactive selected entries are activated, and the first
                // failure ends the run.
                StartupListView.SelectedItems.Cast<StartupListViewItem>()
                    .Where(i => i.Model.Active == false).Each(i => i.Model.Activate());
            } catch (Exception ex) {
                ServiceLocator.Log.Warn("Error activating startup items: {0}.", ex);
                MessageBoxEx.Show(FindForm(),
                    ServiceLocator.CultureManager.GetString("ErrorActivatingEntry"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
            }
        }

        void ResizeColumnHeaders() {
            // A width of -1 makes the ListView size each column to its longest item text.
            StartupListView.Columns.Cast<ColumnHeader>().Each(h => h.Width = -1);
        }

        void StartupListView_ColumnClick(object sender, ColumnClickEventArgs e) {
            SortByColumn(e.Column);
        }

        void StartupListView_SelectedIndexChanged(object sender, EventArgs e) {
            CheckSelected();
        }

        void CheckSelected() {
            // A mixed selection enables both buttons: with one active and one inactive row
            // selected, Activate and Deactivate are both on. An empty selection disables all
            // three.
            ActivateButton.Enabled = StartupListView.SelectedItems.Cast<StartupListViewItem>()
                .Any(i => i.Model.Active == false);
            DeactivateButton.Enabled = StartupListView.SelectedItems.Cast<StartupListViewItem>()
                .Any(i => i.Model.Active);
            DeleteEntryButton.Enabled = StartupListView.SelectedItems.Count > 0;
        }

        #region ContextMenu

        public MenuItem ActivateMenuItem { get; set; }
        public MenuItem DeactivateMenuItem { get; set; }
        public MenuItem DeleteMenuItem { get; set; }

        /// <summary>
        /// The menu items reuse the button text keys and call the same methods as the buttons, so
        /// both paths behave alike.
        /// </summary>
        void InitContextMenu() {
            ActivateMenuItem = new CleanerMenuItem("ActivateButton", (s, e) => Activate());
            DeactivateMenuItem = new CleanerMenuItem("DeactivateButton", (s, e) => Deactivate());
            DeleteMenuItem = new CleanerMenuItem("DeleteEntryButton", (s, e) => Delete());
            StartupListView.ContextMenu = new ContextMenu(new[] { ActivateMenuItem, DeactivateMenuItem, DeleteMenuItem });
            StartupListView.ContextMenu.Popup += ContextMenu_Popup;
        }

        void ContextMenu_Popup(object sender, EventArgs e) {
            // Items are hidden rather than disabled; with nothing selected the popup shows none of
            // the three.
            ActivateMenuItem.Visible = StartupListView.SelectedItems.Cast<StartupListViewItem>()
                .Any(i => i.Model.Active == false);
            DeactivateMenuItem.Visible = StartupListView.SelectedItems.Cast<StartupListViewItem>()
                .Any(i => i.Model.Active);
            DeleteMenuItem.Visible = StartupListView.SelectedItems.Count > 0;
        }

        #endregion

        #region classes

        /// <summary>
        /// Clicking the current sort column flips its order, and any other column starts ascending.
        /// For example, Command ascending followed by a Command click gives descending, and a Name
        /// click after that gives Name ascending.
        /// </summary>
        void SortByColumn(int col) {
            var sorter = new StartupComparer(col);
            var cmp = StartupListView.ListViewItemSorter as StartupComparer;
            if (cmp != null && cmp.Column == col) {
                sorter.Order = cmp.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            }
            StartupListView.ListViewItemSorter = sorter;
            StartupListView.Sort();

            StartupListView.SetSortIcon(col, sorter.Order);
        }

        /// <summary>
        /// Row for one StartupItem; its subitems follow the column order Name, Publisher, Command,
        /// Location.
        /// </summary>
        public class StartupListViewItem : ListViewItem {

            public StartupListViewItem(StartupItem startupItem, ImageList imageList) {
                Model = startupItem;
                Text = startupItem.Name;
                // A null publisher or command becomes an empty string, so the cell shows blank
                // text.
                SubItems.AddRange(new[] { 
                    startupItem.Publisher ?? "", 
                    startupItem.Command ?? "", 
                    startupItem.Location 
                });
                var icon = !string.IsNullOrEmpty(startupItem.Icon) ? startupItem.Icon.ToLowerInvariant() : "other.png";
                // IndexOfKey returns -1 when the key is missing, which leaves the row without an
                // image.
                this.ImageIndex = imageList.Images.IndexOfKey(icon);
                Checked = startupItem.Active;

                // The subscription keeps the check box matching Active after any model change,
                // including changes made by the buttons and the menu.
                startupItem.ActiveChanged += startupItem_ActiveChanged;
            }

            void startupItem_ActiveChanged(object sender, EventArgs e) {
                Checked = Model.Active;
            }

            public StartupItem Model { get; set; }
        }

        /// <summary>
        /// Deriving from Comparer&lt;T&gt; supplies the non-generic IComparer that
        /// ListViewItemSorter needs, with each object cast to StartupListViewItem.
        /// </summary>
        public class StartupComparer : System.Collections.Generic.Comparer<StartupListViewItem> {
            public SortOrder Order { get; set; }

            public int Column { get; set; }
            
            public StartupComparer(int column) {
                Column = column;
                Order = SortOrder.Ascending;
            }

            public override int Compare(StartupListViewItem itemX, StartupListViewItem itemY) {
                var result = 0;
                var x = itemX.Model;
                var y = itemY.Model;
                // An unknown column index leaves result at 0, so every pair compares equal.
                // Location alone uses ordinal comparison; the other columns follow the current
                // culture.
                switch (Column) {
                    case 0: // Name
                        result = string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                        break;
                    case 1: // Publisher
                        result = string.Compare(x.Publisher, y.Publisher, StringComparison.CurrentCultureIgnoreCase);
                        break;
                    case 2: // Command
                        result = string.Compare(x.Command, y.Command, StringComparison.CurrentCultureIgnoreCase);
                        break;
                    case 3: // Location
                        result = string.Compare(x.Location, y.Location, StringComparison.OrdinalIgnoreCase);
                        break;
                }
                // Descending order negates the result: a Name comparison of -1 becomes 1, which
                // reverses the rows.
                return (Order == SortOrder.Ascending) ? result : -result;
            }
        }

        #endregion
    }
}
