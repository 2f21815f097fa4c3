/*
 * Lists the installed software found by SoftwareScanner and lets the user filter it by name, sort
 * it by column, start a product's uninstaller or delete its registry entry. Each time the control
 * turns visible, FillResults scans on a thread-pool thread, loads the icons into the list's image
 * list, and then hands SetFilteredResults and ResizeColumnHeaders to the UI thread.
 * SetFilteredResults rebuilds Products from AllProducts through the search text and Sorter, and
 * the virtual list view reads Products by index. Uninstall starts the uninstaller and registers a
 * RegistryMonitor for the product. When that product's registry key disappears, the product is
 * removed from AllProducts and the view is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Lib.Uninstall;
using Cleaner.Win.Controls;
using Cleaner.Win.Helpers;
using Microsoft.Win32;
using Application = System.Windows.Forms.Application;

namespace Cleaner.Win.Tools
{
    /// <summary>
    /// Shared state: AllProducts is the full scan, Products is the filtered and sorted view that
    /// the list shows, and RegistryMonitors holds the uninstallers being watched.
    /// </summary>
    public class UninstallUserControl : CleanerUserControl
    {
        private System.ComponentModel.IContainer components;
        private CleanerButton UninstallButton;
        private Panel SearchPanel;
        private WatermarkTextBox SearchTextBox;
        private CleanerListView UninstallListView;
        private ColumnHeader NameColumnHeader;
        private ColumnHeader PublisherColumnHeader;
        private TableLayoutPanel TopTableLayoutPanel;
        private CleanerButton DeleteEntryButton;
        private ColumnHeader InstalledColumnHeader;
        private ColumnHeader SizeColumnHeader;
        private ColumnHeader VersionColumnHeader;

        public UninstallUserControl()
        {
            InitializeComponent();

            // When ServiceLocator.Running is false, neither handler is attached, so no scan ever
            // runs and the control stays empty.
            if (ServiceLocator.Running)
            {
                Load += UninstallUserControl_Load;
                VisibleChanged += UninstallUserControl_VisibleChanged;
            }
        }

        /// <summary>
        /// Last Visible value seen by VisibleChanged; it lets only hidden-to-visible transitions
        /// trigger a rescan.
        /// </summary>
        private bool _visible = false;

        /// <summary>
        /// Each monitor maps to the product whose uninstaller was started. An entry leaves on a
        /// monitor error or when the product's key is gone, and all entries are stopped and cleared
        /// at each rescan.
        /// </summary>
        private Dictionary<RegistryMonitor, SoftwareProduct> RegistryMonitors =
            new Dictionary<RegistryMonitor, SoftwareProduct>();

        private void UninstallUserControl_VisibleChanged(object sender, EventArgs e)
        {
            // _visible still holds the value from the previous event. A rescan is queued each time
            // the control turns from hidden to visible, the first showing too.
            if (Visible && !_visible)
                ThreadPool.QueueUserWorkItem(s => FillResults());

            _visible = Visible;
        }

        private void UninstallUserControl_Load(object sender, EventArgs e)
        {
            UninstallListView.SetWindowTheme();
            UninstallListView.ColumnClick += UninstallListView_ColumnClick;

            // Bindings
            NameColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("NameHeader"));
            PublisherColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("PublisherHeader"));
            InstalledColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("InstalledOnHeader"));
            SizeColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("SizeHeader"));
            VersionColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("VersionHeader"));

            // Magnifying glass and X
            var magnify = new CleanerLabel {Text = "", Image = new Bitmap(typeof (Program), "Images.search.png"), Location = new Point(SearchTextBox.Left + 4, SearchTextBox.Top + 3)};
            magnify.Size = magnify.Image.Size;
            var cross = new CleanerLabel { Text = "", Image = new Bitmap(typeof(Program), "Images.cross-small.png"), Location = new Point(SearchTextBox.Right - 4 - 16, SearchTextBox.Top + 3), Anchor = AnchorStyles.Top | AnchorStyles.Left};
            cross.Size = cross.Image.Size;
            cross.Click += (s, ev) => SearchTextBox.Clear();
            SearchPanel.Controls.AddRange(new CleanerLabel[] { magnify, cross });
            magnify.BringToFront();
            cross.BringToFront();

            // Images
            UninstallListView.SmallImageList = new ImageList() {ColorDepth = ColorDepth.Depth32Bit};
            // Fallback icon under the key "other.png", which SoftwareListViewItem uses for
            // products without an icon or whose icon failed to load.
            UninstallListView.SmallImageList.Images.Add("other.png", ImageLists.Icons.Images["other.png"]);

            // In virtual mode the list holds no items of its own; every row is fetched from
            // Products by index through this handler.
            UninstallListView.RetrieveVirtualItem += UninstallListView_RetrieveVirtualItem;
            UninstallListView.SelectedIndexChanged += UninstallListView_SelectedIndexChanged;

            UninstallButton.Click += (s, ev) =>
                {
                    Uninstall();
                };

            DeleteEntryButton.Click += (s, ev) =>
                {
                    Delete();
                };
            
            SearchTextBox.TextChanged += SearchTextBox_TextChanged;

            // Column 0 sorts by name ascending; SetFilteredResults falls back to the same comparer
            // if Sorter is null.
            Sorter = new SoftwareComparer(0);

            InitContextMenu();
        }

        private void UninstallListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckSelected();
        }

        /// <summary>
        /// Called on selection change and after every refilter, so the buttons match the rebuilt
        /// list.
        /// </summary>
        private void CheckSelected()
        {
            var selected = UninstallListView.SelectedIndices.Count > 0;
            DeleteEntryButton.Enabled = selected;
            UninstallButton.Enabled = selected;
        }

        public MenuItem UninstallMenuItem { get; set; }
        public MenuItem DeleteMenuItem { get; set; }

        private void InitContextMenu()
        {
            UninstallMenuItem = new CleanerMenuItem("UninstallButton", (s, e) => Uninstall());
            DeleteMenuItem = new CleanerMenuItem("DeleteEntryButton", (s, e) => Delete());

            UninstallListView.ContextMenu = new ContextMenu(new[]
            {
                UninstallMenuItem,
                DeleteMenuItem,
            });

            UninstallListView.ContextMenu.Popup += ContextMenu_Popup;
        }

        /// <summary>
        /// With no selection, both menu items are hidden rather than disabled.
        /// </summary>
        private void ContextMenu_Popup(object sender, EventArgs e)
        {
            var selected = UninstallListView.SelectedIndices.Count > 0;
            UninstallMenuItem.Visible = selected;
            DeleteMenuItem.Visible = selected;
        }

        /// <summary>
        /// MultiSelect is off, so the first selected index is the only one. It indexes Products,
        /// the filtered and sorted view, not AllProducts. If deleting the key throws, the error is
        /// logged and shown, and the product stays in the list.
        /// </summary>
        private void Delete()
        {
            if (UninstallListView.SelectedIndices.Count > 0)
            {
                var product = Products[UninstallListView.SelectedIndices[0]].Model;

                if (MessageBoxEx.Show(FindForm(),
                                      string.Format(ServiceLocator.CultureManager.GetString("ConfirmDeleteUninstallEntry"), product.Name),
                                      Application.ProductName,
                                      MessageBoxButtons.YesNo,
                                      MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        ServiceLocator.Log.Debug("Deleting registry key {0}.", product.Info);
                        product.Info.Delete();
                        Remove(product);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Log.Debug("Deleting registry key {0} failed: {1}.", product.Info, ex);
                        MessageBoxEx.Show(FindForm(),
                                          ServiceLocator.CultureManager.GetString("ErrorDeletingEntry"),
                                          Application.ProductName,
                                          MessageBoxButtons.OK,
                                          MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Products is always derived from AllProducts. Removing from the source and then
        /// rebuilding keeps the view, VirtualListSize and the buttons consistent.
        /// </summary>
        private void Remove(SoftwareProduct product)
        {
            AllProducts.Remove(product);
            SetFilteredResults();
        }

        /// <summary>
        /// An MSI Guid takes precedence and runs "msiexec.exe /x {guid}". Otherwise UninstallString
        /// is split into program and arguments. If a product has neither, nothing is started.
        /// </summary>
        private void Uninstall()
        {
            if (UninstallListView.SelectedIndices.Count > 0)
            {
                var product = Products[UninstallListView.SelectedIndices[0]].Model;

                ServiceLocator.Log.Debug("Uninstalling product {0}.", product.Name);

                string file = null;
                string args = null;
                if (!string.IsNullOrEmpty(product.Guid))
                {
                    file = "msiexec.exe";
                    args = "/x " + product.Guid;
                }
                else if (!string.IsNullOrEmpty(product.UninstallString))
                {
                    var cmd = SplitCmd(product.UninstallString);
                    file = cmd.Key;
                    args = cmd.Value;
                }

                if (file != null)
                {
                    try
                    {
                        ServiceLocator.Log.Debug("Starting '{0}'.", product.UninstallString);
                        Process.Start(file,
                                      args);

                        // Track the registry changes, to detect when the user uninstalled the product/aborted
                        var registryMonitor = new RegistryMonitor(product.Info.ToString(), product.Info.Option);
                        registryMonitor.RegChanged += registryMonitor_RegChanged;
                        registryMonitor.Error += registryMonitor_Error;
                        RegistryMonitors[registryMonitor] = product;

                        registryMonitor.Start();
                    }
                    catch (Exception e)
                    {
                        ServiceLocator.Log.Debug("Cannot run '{0}': {1}.", product.UninstallString, e);
                    }
                }
            }
        }

        private static KeyValuePair<string, string> SplitCmd(string cmd)
        {
            if (string.IsNullOrEmpty(cmd))
                return new KeyValuePair<string, string>();

            cmd = cmd.Trim();

            string args = "";

            if (cmd.StartsWith("\""))
            {
                // cmd surrounded with quotes.
                // Find the part before the ending quote.
                Match match = Regex.Match(cmd, "^\"([^\"]+)\"\\s*(.*)$");
                if (match.Success)
                {
                    cmd = match.Groups[1].Value;
                    args = match.Groups[2].Value;
                    return new KeyValuePair<string, string>(cmd, args);
                }
                else
                {
                    // Not ending quote present.
                    // Take the part without the starting quote.
                    cmd = cmd.Substring(1);
                }
            }

            // Find the last space and try (going backwards) whether that is a valid command line.
            while (cmd.Contains(" ") && !Regex.IsMatch(cmd, @"\.\w{3}$"))
            {
                // Group 1 is everything up to the last non-space character before the final
                // whitespace run. Group 2 is that whitespace plus the last token, prepended so the
                // arguments keep their order.
                Match m = Regex.Match(cmd, @"(.*[^\s])(\s+[^\s]*)$");
                cmd = m.Groups[1].Value;
                args = m.Groups[2].Value + args;
            }

            return new KeyValuePair<string, string>(cmd, args);
        }

        /// <summary>
        /// A monitor that reports an error is only dropped from the dictionary, so a later removal
        /// of its product is no longer noticed until the next rescan.
        /// </summary>
        private void registryMonitor_Error(object sender, ErrorEventArgs e)
        {
            var r = (RegistryMonitor)sender;
            RegistryMonitors.Remove(r);
        }

        /// <summary>
        /// Opening the product's key with ExecuteKey rights and getting null means the entry is
        /// gone. If the key still exists, as after an aborted uninstall, the monitor keeps running
        /// until the next rescan.
        /// </summary>
        private void registryMonitor_RegChanged(object sender, EventArgs e)
        {
            SoftwareProduct product;

            var r = (RegistryMonitor)sender;
            if (RegistryMonitors.TryGetValue(r, out product))
            {
                using (var key = product.Info.Open(RegistryRights.ExecuteKey))
                {
                    if (key == null)
                    {
                        // Key does not exist => the product has been deleted
                        r.Stop();
                        RegistryMonitors.Remove(r);
                        try
                        {
                            // Remove rebuilds the list view, so it is posted to the list's UI
                            // thread with BeginInvoke rather than run on the thread that raised
                            // the event.
                            UninstallListView.BeginInvoke(new Action(() => Remove(product)));
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.Log.Debug("Error removing product {0}: {1}.", product.Name, ex);
                        }
                    }
                }
            }
            else
            {
                // Should not happen, but just to be sure, remove the monitor
                r.Stop();
                RegistryMonitors.Remove(r);
            }
        }

        /// <summary>
        /// SetFilteredResults keeps VirtualListSize equal to Products.Count, so ItemIndex is always
        /// a valid position in Products.
        /// </summary>
        private void UninstallListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = Products[e.ItemIndex];
        }

        private void SearchTextBox_TextChanged(object sender, EventArgs e)
        {
            SetFilteredResults();
        }

        /// <summary>
        /// Set on the thread-pool thread by FillResults. It is null until the first scan finishes,
        /// which SetFilteredResults checks.
        /// </summary>
        public List<SoftwareProduct> AllProducts { get; set; } 
        public List<SoftwareListViewItem> Products { get; set; }

        public SoftwareComparer Sorter { get; set; }

        /// <summary>
        /// The old monitors are stopped first, because the rescan replaces every product object
        /// they point to. An icon that IconHelper cannot add has its path cleared, so its item
        /// falls back to "other.png".
        /// </summary>
        private void FillResults()
        {
            RegistryMonitors.Keys.Each(r => r.Stop());
            RegistryMonitors.Clear();

            AllProducts = SoftwareScanner.Scan().ToList();

            var imagelist = UninstallListView.SmallImageList;

            foreach (var product in AllProducts)
            {
                if (!string.IsNullOrEmpty(product.Icon) && !IconHelper.AddIcon(imagelist, product.Icon, product.IconIndex))
                    product.Icon = null;
            }

            // The scan runs off the UI thread, so the list is refilled and resized on the
            // control's own thread.
            BeginInvoke(new Action(() =>
                            {
                                SetFilteredResults();
                                ResizeColumnHeaders();
                            }));
        }

        /// <summary>
        /// Keeps only products whose name contains the search text, ignoring case under the current
        /// culture. "ado" matches "Adobe Reader". The rest are ordered with Sorter and wrapped as
        /// list items.
        /// </summary>
        private void SetFilteredResults()
        {
            if (AllProducts != null)
            {
                IEnumerable<SoftwareProduct> products = AllProducts;
                if (!string.IsNullOrEmpty(SearchTextBox.Text))
                {
                    products = products.Where(r => r.Name.Contains(SearchTextBox.Text, StringComparison.CurrentCultureIgnoreCase));
                }

                if (Sorter == null)
                {
                    // Sort alphabetically, as a default
                    Sorter = new SoftwareComparer(0);
                }

                products = products.OrderBy(r => r, Sorter);

                var imagelist = UninstallListView.SmallImageList;
                Products = products.Select(p => new SoftwareListViewItem(p, imagelist)).ToList();

                int oldSize = UninstallListView.VirtualListSize;
                UninstallListView.VirtualListSize = Products.Count;
                // If the count is unchanged, the same indices now hold different products, so
                // Invalidate makes the list request its rows again.
                if (oldSize == Products.Count)
                    UninstallListView.Invalidate();

                CheckSelected();
            }
        }

        private void ResizeColumnHeaders()
        {
            // Outside Mono, a width of -1 makes WinForms size each column to its content.
            if (!RegistryHelper.IsMono)
            {
                UninstallListView.Columns.Cast<ColumnHeader>().Each(h => h.Width = -1);
                return;
            }

            // Mono works out a negative width by enumerating the items, which this virtual list
            // refuses: each column takes the widest of its header and its texts (and the icon).
            foreach (ColumnHeader h in UninstallListView.Columns)
                h.Width = Products.Select(p => p.SubItems[h.Index].Text).Concat(new[] { h.Text })
                    .Max(t => TextRenderer.MeasureText(t ?? "", UninstallListView.Font).Width) + 12 + (h.Index == 0 ? UninstallListView.SmallImageList.ImageSize.Width : 0);
        }

        private void UninstallListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            SortByColumn(e.Column);
        }

        /// <summary>
        /// A new comparer starts with its column's default order, and clicking the same column
        /// again flips the current order. Clicking Size gives descending, a second click ascending,
        /// and then clicking Name gives ascending.
        /// </summary>
        private void SortByColumn(int col)
        {
            var sorter = new SoftwareComparer(col);
            var current = Sorter;
            if (current != null && current.Column == col)
            {
                // Clicking the same column again reverses the order
                sorter.Order = current.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            }

            Sorter = sorter;
            SetFilteredResults();
            UninstallListView.SetSortIcon(col, sorter.Order);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: both buttons start disabled, and the list is a single-select virtual
        /// details view. The list is added before the top panel so that it fills the space left
        /// below the panel. The header texts set here are replaced by the culture bindings in Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.UninstallButton = new CleanerButton();
            this.SearchPanel = new Panel();
            this.SearchTextBox = new WatermarkTextBox();
            this.UninstallListView = new CleanerListView();
            this.NameColumnHeader = new ColumnHeader();
            this.PublisherColumnHeader = new ColumnHeader();
            this.InstalledColumnHeader = new ColumnHeader();
            this.SizeColumnHeader = new ColumnHeader();
            this.VersionColumnHeader = new ColumnHeader();
            this.TopTableLayoutPanel = new TableLayoutPanel();
            this.DeleteEntryButton = new CleanerButton();
            this.SearchPanel.SuspendLayout();
            this.TopTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // UninstallButton
            // 
            this.UninstallButton.AutoSize = true;
            this.UninstallButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.UninstallButton.Enabled = false;
            this.UninstallButton.Location = new Point(0, 0);
            this.UninstallButton.Margin = new Padding(0, 0, 0, 3);
            this.UninstallButton.MinimumSize = new Size(75, 23);
            this.UninstallButton.Name = "UninstallButton";
            this.UninstallButton.Size = new Size(99, 25);
            this.UninstallButton.TabIndex = 0;
            this.UninstallButton.Text = "UninstallButton";
            this.UninstallButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.UninstallButton.TextKey = "UninstallButton";
            this.UninstallButton.UseVisualStyleBackColor = true;
            // 
            // SearchPanel
            // 
            this.SearchPanel.Controls.Add(this.SearchTextBox);
            this.SearchPanel.Dock = DockStyle.Fill;
            this.SearchPanel.Location = new Point(218, 0);
            this.SearchPanel.Margin = new Padding(0, 0, 0, 3);
            this.SearchPanel.MinimumSize = new Size(10, 10);
            this.SearchPanel.Name = "SearchPanel";
            this.SearchPanel.Size = new Size(690, 25);
            this.SearchPanel.TabIndex = 2;
            // 
            // SearchTextBox
            // 
            this.SearchTextBox.Anchor = AnchorStyles.Left;
            this.SearchTextBox.InnerMargin = 22;
            this.SearchTextBox.Location = new Point(0, 1);
            this.SearchTextBox.Margin = new Padding(3, 0, 0, 3);
            this.SearchTextBox.Name = "SearchTextBox";
            this.SearchTextBox.ShowWatermarkWhenFocused = false;
            this.SearchTextBox.Size = new Size(250, 23);
            this.SearchTextBox.TabIndex = 0;
            this.SearchTextBox.Watermark = "SearchWatermark";
            this.SearchTextBox.WatermarkKey = "SearchWatermark";
            // 
            // UninstallListView
            // 
            this.UninstallListView.Columns.AddRange(new ColumnHeader[]
            {
                this.NameColumnHeader,
                this.PublisherColumnHeader,
                this.InstalledColumnHeader,
                this.SizeColumnHeader,
                this.VersionColumnHeader
            });
            this.UninstallListView.Dock = DockStyle.Fill;
            this.UninstallListView.FullRowSelect = true;
            this.UninstallListView.HideSelection = false;
            this.UninstallListView.Location = new Point(0, 28);
            this.UninstallListView.MultiSelect = false;
            this.UninstallListView.Name = "UninstallListView";
            this.UninstallListView.ShowItemToolTips = true;
            this.UninstallListView.Size = new Size(843, 527);
            this.UninstallListView.TabIndex = 0;
            this.UninstallListView.UseCompatibleStateImageBehavior = false;
            this.UninstallListView.View = View.Details;
            this.UninstallListView.VirtualMode = true;
            // 
            // NameColumnHeader
            // 
            this.NameColumnHeader.Text = "Name";
            // 
            // PublisherColumnHeader
            // 
            this.PublisherColumnHeader.Text = "Publisher";
            // 
            // InstalledColumnHeader
            // 
            this.InstalledColumnHeader.Text = "Installed on";
            // 
            // SizeColumnHeader
            // 
            this.SizeColumnHeader.Text = "Size";
            this.SizeColumnHeader.TextAlign = HorizontalAlignment.Right;
            // 
            // VersionColumnHeader
            // 
            this.VersionColumnHeader.Text = "Version";
            // 
            // TopTableLayoutPanel
            // 
            this.TopTableLayoutPanel.AutoSize = true;
            this.TopTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.TopTableLayoutPanel.ColumnCount = 3;
            this.TopTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.TopTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.TopTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.TopTableLayoutPanel.Controls.Add(this.UninstallButton, 0, 0);
            this.TopTableLayoutPanel.Controls.Add(this.SearchPanel, 2, 0);
            this.TopTableLayoutPanel.Controls.Add(this.DeleteEntryButton, 1, 0);
            this.TopTableLayoutPanel.Dock = DockStyle.Top;
            this.TopTableLayoutPanel.Location = new Point(0, 0);
            this.TopTableLayoutPanel.Name = "TopTableLayoutPanel";
            this.TopTableLayoutPanel.RowCount = 1;
            this.TopTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.TopTableLayoutPanel.Size = new Size(843, 28);
            this.TopTableLayoutPanel.TabIndex = 4;
            // 
            // DeleteEntryButton
            // 
            this.DeleteEntryButton.AutoSize = true;
            this.DeleteEntryButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.DeleteEntryButton.Enabled = false;
            this.DeleteEntryButton.Location = new Point(102, 0);
            this.DeleteEntryButton.Margin = new Padding(3, 0, 3, 3);
            this.DeleteEntryButton.MinimumSize = new Size(75, 23);
            this.DeleteEntryButton.Name = "DeleteEntryButton";
            this.DeleteEntryButton.Size = new Size(113, 25);
            this.DeleteEntryButton.TabIndex = 1;
            this.DeleteEntryButton.Text = "DeleteEntryButton";
            this.DeleteEntryButton.TextKey = "DeleteEntryButton";
            this.DeleteEntryButton.UseVisualStyleBackColor = true;
            // 
            // UninstallUserControl
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.Controls.Add(this.UninstallListView);
            this.Controls.Add(this.TopTableLayoutPanel);
            this.Name = "UninstallUserControl";
            this.Size = new Size(843, 555);
            this.SearchPanel.ResumeLayout(false);
            this.SearchPanel.PerformLayout();
            this.TopTableLayoutPanel.ResumeLayout(false);
            this.TopTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Column numbers follow the list columns: 0 name, 1 publisher, 2 install date, 3 size and
        /// 4 version. Any other number makes every pair equal.
        /// </summary>
        public class SoftwareComparer : Comparer<SoftwareProduct>
        {
            public SortOrder Order { get; set; }
            public int Column { get; set; }

            public SoftwareComparer(int column)
            {
                Column = column;

                if (Column == 2 || Column == 3 || Column == 4)
                {
                    // Default sort order for installation date, size and version should be descending
                    Order = SortOrder.Descending;
                }
                else
                {
                    Order = SortOrder.Ascending;
                }
            }

            /// <summary>
            /// The raw result is computed for ascending order and negated for descending.
            /// </summary>
            public override int Compare(SoftwareProduct x, SoftwareProduct y)
            {
                int result = 0;

                switch (Column)
                {
                    case 0:
                        // Name, always sort alphabetically
                        result = string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                        break;
                    case 1:
                        result = string.Compare(x.Publisher, y.Publisher, StringComparison.CurrentCultureIgnoreCase);
                        break;
                    case 2:
                        // Two undated products compare equal. An undated product comes before a
                        // dated one.
                        if (!x.Installed.HasValue)
                            result = y.Installed.HasValue
                                         ? -1
                                         : 0;
                        else if (!y.Installed.HasValue)
                            result = 1;
                        else
                            result = x.Installed.Value.CompareTo(y.Installed.Value);
                        break;
                    case 3:
                        // Size is compared as stored, so products showing an empty size cell (Size
                        // of 0 or less) sort as the smallest.
                        result = x.Size.CompareTo(y.Size);
                        break;
                    case 4:
                        result = CompareVersions(x.Version, y.Version);
                        break;
                }

                // Descending negates every result, including the order of missing dates.
                return Order == SortOrder.Ascending ? result : -result;
            }

            /// <summary>
            /// Compares dot-separated parts in order: digits extracted from a part compare as
            /// numbers, and parts with non-digits are also compared as text. "1.10" beats "1.9"
            /// because 10 &gt; 9, "2.0b" beats "2.0a" on the text "0b" against "0a", and "1.2"
            /// comes before "1.2.1". A null version sorts first.
            /// </summary>
            private int CompareVersions(string v1, string v2)
            {
                if (v1 == v2)
                    return 0;

                if (v1 == null)
                    return -1;
                if (v2 == null)
                    return 1;

                var firstParts = v1.Split('.');
                var secondParts = v2.Split('.');

                for (int i = 0; i < Math.Min(firstParts.Length, secondParts.Length); i++)
                {
                    var first = firstParts[i];
                    var second = secondParts[i];

                    // Try to extract numbers
                    var firstNumeric = Regex.Replace(first, @"\D+", "");
                    var secondNumeric = Regex.Replace(second, @"\D+", "");

                    int firstInt;
                    int secondInt;
                    // A digit run too long for int fails TryParse. A part made only of such digits
                    // is then skipped by both checks and decided by later parts or by the full
                    // string.
                    if (firstNumeric != "" && secondNumeric != ""
                        && int.TryParse(firstNumeric, out firstInt)
                        && int.TryParse(secondNumeric, out secondInt))
                    {
                        // Compare numeric parts numerically
                        int result = firstInt.CompareTo(secondInt);
                        if (result != 0)
                            return result;
                    }

                    if (firstNumeric != first || secondNumeric != second)
                    {
                        int result = string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
                        if (result != 0)
                            return result;
                    }
                }

                if (firstParts.Length != secondParts.Length)
                    return firstParts.Length < secondParts.Length ? -1 : 1;

                // Part by part comparering did not return anything, so compare complete strings.
                // That can happen if e.g. a version part has a leading zero.
                return string.Compare(v1, v2, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Sub-items follow the column order. A Size of 2048 is multiplied by 1024 and formatted
        /// from 2,097,152 bytes, and a Size of 0 or less shows an empty cell.
        /// </summary>
        public class SoftwareListViewItem : ListViewItem
        {
            public SoftwareProduct Model { get; set; }

            public SoftwareListViewItem(SoftwareProduct product, ImageList imageList)
            {
                Model = product;
                Text = product.Name;
                SubItems.AddRange(new[]
                                      {
                                          product.Publisher ?? "",
                                          CanFormatDate(product.Installed) ? product.Installed.Value.ToShortDateString() : "",
                                          product.Size > 0 ? Specs.FormatSize((ulong)(product.Size * 1024)) : "",
                                          product.Version
                                      });

                // IndexOfKey returns -1 when the key is missing, which leaves the row without an
                // image.
                string imgKey = !string.IsNullOrEmpty(product.Icon) ? product.Icon.ToLowerInvariant() : "other.png";

                try
                {
                    ImageIndex = imageList.Images.IndexOfKey(imgKey);
                }
                catch (Exception e)
                {
                    ServiceLocator.Log.Error("Error getting image index for key {0}: {1}", imgKey, e);
                }
            }

            /// <summary>
            /// ToShortDateString uses the current culture's calendar, so dates outside that
            /// calendar's supported range are shown as an empty cell instead of being formatted.
            /// </summary>
            private static bool CanFormatDate(DateTime? d)
            {
                // Avoid exceptions with invalid dates
                var calendar = CultureInfo.CurrentCulture.Calendar;
                return d.HasValue && d.Value.Ticks >= calendar.MinSupportedDateTime.Ticks &&
                       d.Value.Ticks <= calendar.MaxSupportedDateTime.Ticks;
            }
        }
    }
}
