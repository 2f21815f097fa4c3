/*
 * Shows the outcome of a run after the executor raises Completed: a status line, the elapsed time,
 * a total size, and a sortable list with one row per task that produced results. Handlers are
 * attached only when ServiceLocator.Running is true. Image lists, header bindings and the context
 * menu are set up in Load. The menu opens details for the selected row, sorts by a column, or
 * cleans the selected task or every listed task. Results is rebuilt from the executor on each
 * read, so every call returns new view models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Lib.Task;
using Cleaner.Win.Controls;

namespace Cleaner.Win.Clean
{
	public class SummaryUserControl : CleanerUserControl
	{
		private System.ComponentModel.IContainer components;
		private CleanerLabel StatusLabel;
		private CleanerLabel SizeLabel;
		private CleanerLabel TimeLabel;
		private System.Windows.Forms.FlowLayoutPanel SummaryFlowLayoutPanel;
		private CleanerListView SummaryListView;
		private System.Windows.Forms.ColumnHeader TitleColumnHeader;
		private System.Windows.Forms.ColumnHeader SizeColumnHeader;
		private System.Windows.Forms.ColumnHeader ItemsColumnHeader;

		#region Constructors
		public SummaryUserControl()
		{
			InitializeComponent();

			// When ServiceLocator.Running is false, no handlers are attached and the labels keep
			// their designer text.
			if (ServiceLocator.Running)
			{
				StatusLabel.Font = new Font(Font.FontFamily, 18F, StatusLabel.Font.Unit);
				ServiceLocator.TaskExecutor.Completed += TaskExecutor_Completed;
				SummaryListView.ColumnClick += SummaryListView_ColumnClick;
				Load += SummaryUserControl_Load;
			}
		}

		private void SummaryUserControl_Load(object sender, EventArgs e)
		{
			SummaryListView.SmallImageList = ImageLists.Icons;
			SummaryListView.StateImageList = ImageLists.Error;
			SummaryListView.SetWindowTheme();
			// Activating a row does the same as the Show Details menu entry.
			SummaryListView.ItemActivate += (s, ea) => OnShowDetails();

			TitleColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("TitleHeader"));
			SizeColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("SizeHeader"));
			ItemsColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("ItemsHeader"));

			InitContextMenu();
		}
		#endregion

		public MenuItem SortMenuItem { get; set; }
		public MenuItem CleanMenuItem { get; set; }

		private void InitContextMenu()
		{
			MenuItem showDetailsMenu = new CleanerMenuItem("ShowDetailsMenu", (s, e) => OnShowDetails());
			SortMenuItem = new CleanerMenuItem("SortByMenu");
			// The submenu order 0, 1, 2 matches the column numbers, which SortByColumn relies on
			// when it checks MenuItems[col].
			SortMenuItem.MenuItems.Add(new CleanerMenuItem("SortTitleMenu", (s, e) => SortByColumn(0)) { RadioCheck = true });
			SortMenuItem.MenuItems.Add(new CleanerMenuItem("SortSizeMenu", (s, e) => SortByColumn(1)) { RadioCheck = true });
			SortMenuItem.MenuItems.Add(new CleanerMenuItem("SortItemsMenu", (s, e) => SortByColumn(2)) { RadioCheck = true });

			CleanMenuItem = new CleanerMenuItem("Clean", Clean);

			SummaryListView.ContextMenu = new ContextMenu(new []
				{
					showDetailsMenu,
					new MenuItem("-"),
					SortMenuItem,
					new MenuItem("-"),
					CleanMenuItem
				});
			SummaryListView.ContextMenu.Popup += ContextMenu_Popup;
		}

		public event EventHandler ShowDetails;
		/// <summary>
		/// With no selection the current task stays unchanged, but ShowDetails is still raised.
		/// </summary>
		private void OnShowDetails()
		{
			if (SummaryListView.SelectedItems.Count > 0)
			{
				var item = (SummaryListViewItem)SummaryListView.SelectedItems[0];
				var task = item.Model.Task;
				CurrentTaskViewModel.Instance.CurrentTask = task;
			}

			if (ShowDetails != null)
				ShowDetails(this, EventArgs.Empty);
		}

		private void ContextMenu_Popup(object sender, EventArgs e)
		{
			// Checked each time the menu opens, so Clean is unavailable while a run is in
			// progress.
			CleanMenuItem.Enabled = !ServiceLocator.TaskExecutor.IsRunning;
		}

		private void Clean(object sender, EventArgs e)
		{
			if (SummaryListView.SelectedItems.Count > 0)
			{
				var item = (SummaryListViewItem)SummaryListView.SelectedItems[0];
				var task = item.Model.Task;
				ServiceLocator.TaskExecutor.Run(new[] {task});
			}
			else
			{
				// With no selection every listed task is run; tasks without results are not in
				// Results, so they are not run.
				ServiceLocator.TaskExecutor.Run(Results.Select(r => r.Task).ToList());
			}
		}

		private void SummaryListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			SortByColumn(e.Column);
		}

		/// <summary>
		/// Clicking the same column again flips the order, while a new column starts at the
		/// SummaryComparer default. Example: clicking Size twice gives descending, then ascending.
		/// </summary>
		private void SortByColumn(int col)
		{
			SummaryComparer comparer = new SummaryComparer(col);
			var existingComparer = SummaryListView.ListViewItemSorter as SummaryComparer;

			if (existingComparer != null && existingComparer.Column == col)
				comparer.Order = existingComparer.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;

			// Assigning ListViewItemSorter makes the ListView sort its rows right away.
			SummaryListView.ListViewItemSorter = comparer;
			SummaryListView.SetSortIcon(col, comparer.Order);

			SortMenuItem.MenuItems.Cast<MenuItem>().Each(m => m.Checked = false);
			SortMenuItem.MenuItems[col].Checked = true;
		}

		private void TaskExecutor_Completed(object sender, EventArgs e)
		{
			TimeLabel.Bind(t => t.Text, () => GetElapsed());
			StatusLabel.Bind(s => s.Text, () => ServiceLocator.CultureManager.GetString(GetStatus()));
			SizeLabel.Bind(s => s.Text, () => GetSizeText());

			// The query is lazy, so rows are built only by ToArray, after the old rows are
			// cleared.
			var items = Results.Select(r => new SummaryListViewItem(r));

			SummaryListView.Items.Cast<SummaryListViewItem>().Each(i => i.Unbind());
			SummaryListView.Items.Clear();

			SummaryListView.Items.AddRange(items.ToArray());
			SummaryListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
		}
		#region Public Methods
		public IList<TaskResultViewModel> Results
		{
			get
			{
				// Keeps only tasks with at least one result and orders them by name.
				return ServiceLocator.TaskExecutor.Results
									 .Where(r => r.Value.Any())
									 .Select(r => new TaskResultViewModel(r))
									 .OrderBy(r => r.Name)
									 .ToList();
			}
		}

		public string GetElapsed()
		{
			// Example: 2340 ms becomes 2.34 seconds and is shown as "2.3s.".
			return string.Format("{0:f1}s.", ServiceLocator.TaskExecutor.Elapsed.TotalMilliseconds/1000.0);
		}

		public string GetSizeText()
		{
			// Adds the sizes of every result across all tasks, skipping failed ones.
			long totalSize = ServiceLocator.TaskExecutor.Results
										   .SelectMany(r => r.Value)
										   .Where(r => !r.Error)
										   .Sum(r => r.Size);
			string key = ServiceLocator.TaskExecutor.ExecuteMode ? "SizeDeleted" : "SizeFound";
			return string.Format(ServiceLocator.CultureManager.GetString(key), Specs.FormatSize((ulong) totalSize));
		}

		public string GetStatus()
		{
			// Returns a resource key rather than text, and the caller looks up the localized
			// string.
			if (ServiceLocator.TaskExecutor.ExecuteMode)
			{
				return ServiceLocator.TaskExecutor.Cancelled ? "ExecutionCancelled" : "ExecutionComplete";
			}
			return ServiceLocator.TaskExecutor.Cancelled ? "AnalysisCancelled" : "AnalysisComplete";
		}
		#endregion

		#region Protected Methods
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region Private Methods
		private void InitializeComponent()
		{
			this.SummaryListView = new Cleaner.Win.Controls.CleanerListView();
			this.TitleColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SizeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.ItemsColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SummaryFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.StatusLabel = new Cleaner.Win.Controls.CleanerLabel();
			this.TimeLabel = new Cleaner.Win.Controls.CleanerLabel();
			this.SizeLabel = new Cleaner.Win.Controls.CleanerLabel();
			this.SummaryFlowLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// SummaryListView
			// 
			this.SummaryListView.AutoArrange = false;
			this.SummaryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.TitleColumnHeader,
            this.SizeColumnHeader,
            this.ItemsColumnHeader});
			this.SummaryListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SummaryListView.FullRowSelect = true;
			this.SummaryListView.HideSelection = false;
			this.SummaryListView.Location = new System.Drawing.Point(0, 57);
			this.SummaryListView.MultiSelect = false;
			this.SummaryListView.Name = "SummaryListView";
			this.SummaryListView.ShowItemToolTips = true;
			this.SummaryListView.Size = new System.Drawing.Size(709, 431);
			this.SummaryListView.TabIndex = 4;
			this.SummaryListView.UseCompatibleStateImageBehavior = false;
			this.SummaryListView.View = System.Windows.Forms.View.Details;
			// 
			// TitleColumnHeader
			// 
			this.TitleColumnHeader.Text = "Title";
			// 
			// SizeColumnHeader
			// 
			this.SizeColumnHeader.Text = "Size";
			// 
			// ItemsColumnHeader
			// 
			this.ItemsColumnHeader.Text = "Items";
			// 
			// SummaryFlowLayoutPanel
			// 
			this.SummaryFlowLayoutPanel.AutoSize = true;
			this.SummaryFlowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.SummaryFlowLayoutPanel.Controls.Add(this.StatusLabel);
			this.SummaryFlowLayoutPanel.Controls.Add(this.TimeLabel);
			this.SummaryFlowLayoutPanel.Controls.Add(this.SizeLabel);
			this.SummaryFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.SummaryFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.SummaryFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.SummaryFlowLayoutPanel.Name = "SummaryFlowLayoutPanel";
			this.SummaryFlowLayoutPanel.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
			this.SummaryFlowLayoutPanel.Size = new System.Drawing.Size(709, 57);
			this.SummaryFlowLayoutPanel.TabIndex = 3;
			this.SummaryFlowLayoutPanel.WrapContents = false;
			// 
			// StatusLabel
			// 
			this.StatusLabel.AutoSize = true;
			this.StatusLabel.Location = new System.Drawing.Point(0, 6);
			this.StatusLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.StatusLabel.Name = "StatusLabel";
			this.StatusLabel.Size = new System.Drawing.Size(103, 15);
			this.StatusLabel.TabIndex = 0;
			this.StatusLabel.Text = "Analysis complete";
			// 
			// TimeLabel
			// 
			this.TimeLabel.AutoSize = true;
			this.TimeLabel.Location = new System.Drawing.Point(3, 21);
			this.TimeLabel.Name = "TimeLabel";
			this.TimeLabel.Size = new System.Drawing.Size(71, 15);
			this.TimeLabel.TabIndex = 2;
			this.TimeLabel.Text = "2.1 seconds.";
			// 
			// SizeLabel
			// 
			this.SizeLabel.AutoSize = true;
			this.SizeLabel.Location = new System.Drawing.Point(3, 36);
			this.SizeLabel.Name = "SizeLabel";
			this.SizeLabel.Size = new System.Drawing.Size(129, 15);
			this.SizeLabel.TabIndex = 1;
			this.SizeLabel.Text = "129 MB to be removed.";
			// 
			// SummaryUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Controls.Add(this.SummaryListView);
			this.Controls.Add(this.SummaryFlowLayoutPanel);
			this.Name = "SummaryUserControl";
			this.Size = new System.Drawing.Size(709, 488);
			this.SummaryFlowLayoutPanel.ResumeLayout(false);
			this.SummaryFlowLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
