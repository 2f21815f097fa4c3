/*
 * Lists restore entries from RestoreScanner and lets the user delete and sort them. The
 * constructor wires Load and VisibleChanged only when ServiceLocator.Running; the list is
 * rescanned and refilled each time the control becomes visible. The Load handler attaches the list
 * events, binds the header texts and the context menu, and sets a date-descending sorter. The
 * delete button and the context menu item both call Delete. Column clicks replace the sorter with
 * a fresh RestoreComparer whose order flips when the same column is clicked again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.Windows.Forms.VisualStyles;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Lib.Restore;
using Cleaner.Win.Controls;
using Cleaner.Win.Helpers;

namespace Cleaner.Win.Tools
{
    public partial class RestoreUserControl : CleanerUserControl
    {
        #region Constructors

        public RestoreUserControl()
        {
            InitializeComponent();

            // Without ServiceLocator.Running no handlers are attached, so the control only shows
            // its empty designer layout and never scans.
            if (ServiceLocator.Running)
            {
                Load += RestoreUserControl_Load;
                VisibleChanged += RestoreUserControl_VisibleChanged;
            }
        }
        #endregion

        #region Private Methods

        private void RestoreUserControl_VisibleChanged(object sender, EventArgs e)
        {
            // Hiding the control leaves the rows in place; only becoming visible again triggers a
            // new scan.
            if (Visible)
            {
                FillResults();
            }
        }

        private void FillResults()
        {
            // The new rows are built before Clear, so if the scan throws, the previous rows stay
            // listed.
            var items = RestoreScanner.Scan().ToArray().Select(s => new RestoreListViewItem(s)).ToArray();
            RestoreListView.Items.Clear();
            RestoreListView.Items.AddRange(items);
            ResizeColumnHeaders();
        }

        private void RestoreUserControl_Load(object sender, EventArgs e)
        {
            RestoreListView.SetWindowTheme();
            RestoreListView.ColumnClick += RestoreListView_ColumnClick;
            RestoreListView.SelectedIndexChanged += RestoreListView_SelectedIndexChanged;

            DescriptionColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("DescriptionHeader"));
            DateColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("DateHeader"));

            DeleteEntryButton.Click += (s, ev) => Delete();

            InitContextMenu();

            // Column 0 defaults to descending, so the newest entries come first until a header is
            // clicked.
            RestoreListView.ListViewItemSorter = new RestoreComparer(0);

        }

        private void Delete()
        {
            try
            {
                if (MessageBoxEx.Show(FindForm(),
                    ServiceLocator.CultureManager.GetString(RestoreListView.SelectedItems.Count > 1
                        ? "ConfirmDeleteRestoreEntries"
                        : "ConfirmDeleteRestoreEntry"), Application.ProductName, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Each model is deleted before its row is removed, so an entry whose deletion
                    // throws keeps its row; the exception stops the loop and later entries are
                    // left untouched.
                    foreach (var item in RestoreListView.SelectedItems.Cast<RestoreListViewItem>())
                    {
                        item.Model.Delete();
                        RestoreListView.Items.Remove(item);
                    }
                    // Rows removed here change the selection, so the button state is recomputed.
                    CheckSelected();
                }

            }
            catch (Exception ex)
            {
                ServiceLocator.Log.Warn("Error deleting restore items: {0}.", ex);
                MessageBoxEx.Show(FindForm(), ServiceLocator.CultureManager.GetString("ErrorDeletingEntry"),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
        }

        private void ResizeColumnHeaders()
        {
            // A width of -1 makes the ListView size each column to its longest item text.
            RestoreListView.Columns.Cast<ColumnHeader>().Each(h => h.Width = -1);
        }

        private void RestoreListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            SortByColumn(e.Column);
        }

        private void RestoreListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckSelected();
        }

        private void CheckSelected()
        {
            // The designer starts the button disabled; it is enabled only while at least one row
            // is selected.
            DeleteEntryButton.Enabled = RestoreListView.SelectedItems.Count > 0;
        }

        #endregion

        #region ContextMenu

        public MenuItem DeleteMenuItem { get; set; }

        private void InitContextMenu()
        {
            DeleteMenuItem =
                new CleanerMenuItem("DeleteEntryButton", (s, e) => Delete());

            RestoreListView.ContextMenu = new ContextMenu(new[] { DeleteMenuItem });
            RestoreListView.ContextMenu.Popup += ContextMenu_Popup;
        }

        private void ContextMenu_Popup(object sender, EventArgs e)
        {
            // With nothing selected the menu item is hidden rather than disabled.
            DeleteMenuItem.Visible = RestoreListView.SelectedItems.Count > 0;
        }

        #endregion

        private void SortByColumn(int col)
        {
            var restoreComparer = new RestoreComparer(col);
            var comparer = RestoreListView.ListViewItemSorter as RestoreComparer;
            // Clicking the current column flips its order; any other column starts at its default.
            // Example: sorter is column 0 Descending; clicking column 0 gives Ascending; then
            // clicking column 1 gives Ascending; clicking column 1 again gives Descending.
            if (comparer != null && comparer.Column == col)
                restoreComparer.Order = comparer.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            RestoreListView.ListViewItemSorter = restoreComparer;
            RestoreListView.Sort();
            RestoreListView.SetSortIcon(col, restoreComparer.Order);
        }


        public class RestoreComparer : Comparer<RestoreListViewItem>
        {
            public SortOrder Order { get; set; }
            public int Column { get; set; }

            public RestoreComparer(int column)
            {
                Column = column;
                if (Column == 0)
                {
                    Order = SortOrder.Descending;
                }
                else
                {
                    Order = SortOrder.Ascending;
                }
            }


            public override int Compare(RestoreListViewItem itemX, RestoreListViewItem itemY)
            {
                var compare = 0;
                var itemA = itemX.Model;
                var itemB = itemY.Model;
                // Any column other than 0 or 1 leaves compare at 0, so all items are treated as
                // equal.
                switch (Column)
                {
                    case 0:
                        compare = DateTime.Compare(itemA.CreationTime, itemB.CreationTime);
                        break;
                    case 1:
                        compare = String.Compare(itemA.Description, itemB.Description, StringComparison.CurrentCultureIgnoreCase);
                        break;
                }

                // Descending is produced by negating the ascending result.
                return Order == SortOrder.Ascending ? compare : -compare;
            }

        }

        public class RestoreListViewItem : ListViewItem
        {
            public RestoreItem Model { get; set; }

            public RestoreListViewItem(RestoreItem restoreItem)
            {
                Model = restoreItem;
                // The shown text is CreationTime formatted with the current culture's default
                // format; sorting uses the DateTime value itself, not this text.
                Text = restoreItem.CreationTime.ToString();
                SubItems.AddRange(new[] { restoreItem.Description });
            }

        }
    }
}
