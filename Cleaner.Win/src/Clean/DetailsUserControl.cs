/*
 * Shows the task executor's results in a virtual list view, narrowed by the shared current task
 * and the search text and ordered by the last clicked column. When the executor completes,
 * FillTasks rebuilds the category combo and FillResults turns every result into a row in
 * AllResults. SetFilteredResults then derives Results from AllResults and sets VirtualListSize,
 * and the list pulls rows from Results by index on demand. The context menu actions and the popup
 * handler map selected indices into Results as well, so Results must always match what the list
 * displays.
 */
namespace Cleaner.Win.Clean
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;

  using Cleaner.Lib.Helper;
  using Cleaner.Lib.Task;
  using Cleaner.Lib.Localization;
  using Cleaner.Win.Controls;
  using Cleaner.Win.Helpers;

  /// <summary>
  ///   Represents a control for details view.
  /// </summary>
  public partial class DetailsUserControl : CleanerUserControl
  {
    /// <summary>
    /// Set by FillResults so that column widths are computed again on the next Resize event, once
    /// only, after being computed right away.
    /// </summary>
    private bool _needResize;

    /// <summary>
    /// The current sort; not the list view's ListViewItemSorter, which Mono applies (and refuses)
    /// in VirtualMode.
    /// </summary>
    private DetailsComparer _sorter;

    /// <summary>
    /// Initializes a new instance of the <see cref="DetailsUserControl"/> class.
    /// </summary>
    public DetailsUserControl()
    {
      this.InitializeComponent();

      ServiceLocator.TaskExecutor.Completed += this.TaskExecutor_Completed;
      ServiceLocator.CultureManager.CurrentCultureChanged += this.CultureManager_CurrentCultureChanged;

      this.DetailsListView.RetrieveVirtualItem += this.DetailsListView_RetrieveVirtualItem;
      this.DetailsListView.ColumnClick += this.DetailsListView_ColumnClick;

      CurrentTaskViewModel.Instance.CurrentTaskChanged += this.Instance_CurrentTaskChanged;

      this.Load += this.DetailsUserControl_Load;
      this.Resize += this.DetailsUserControl_Resize;
    }

    /// <summary>
    /// ResetBindings makes the combo re-read its entries' display text. FillResults rebuilds every
    /// row, because a row without a description takes its text from the culture manager when it is
    /// built.
    /// </summary>
    private void CultureManager_CurrentCultureChanged(object sender, EventArgs e)
    {
      var dataSource = this.TasksComboBox.DataSource as BindingList<TaskResultViewModel>;
      if (dataSource != null)
      {
        dataSource.ResetBindings();
      }

      this.FillResults();
    }

    private void Instance_CurrentTaskChanged(object sender, EventArgs e)
    {
      // FirstOrDefault yields null when no entry holds the current task, which leaves the combo
      // with no selection.
      this.TasksComboBox.SelectedItem = this.TasksComboBox.Items.Cast<TaskResultViewModel>().FirstOrDefault(r => r.Task == CurrentTaskViewModel.Instance.CurrentTask);

      this.SetFilteredResults();
    }

    private void DetailsListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
    {
      // ItemIndex stays below VirtualListSize, which SetFilteredResults sets to Results.Count, so
      // the two must always be updated together.
      e.Item = this.Results[e.ItemIndex];
    }

    private void DetailsUserControl_Resize(object sender, EventArgs e)
    {
      if (this._needResize)
      {
        this.ResizeColumnHeaderWidths();
        this._needResize = false;
      }
    }

    private void ResizeColumnHeaderWidths()
    {
      // The description column fills the width the size column leaves; for example, a client width
      // of 757 and a size column of 60 give 697.
      this.DescriptionColumnHeader.Width = this.DetailsListView.ClientRectangle.Width - this.SizeColumnHeader.Width;
    }

    /// <summary>
    /// Occurs when back button is clicked.
    /// </summary>
    public event EventHandler ShowSummary;

    private void DetailsUserControl_Load(object sender, EventArgs e)
    {
      this.DetailsListView.SetWindowTheme();

      this.BackButton.Click += (s, ea) => this.OnShowSummary();
      this.BackButton.Image = new Bitmap(typeof(Program), "Images.back.png");

      this.TasksComboBox.SelectedIndexChanged += this.TasksComboBox_SelectedIndexChanged;

      this.DescriptionColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("DescriptionHeader"));
      this.SizeColumnHeader.Bind(h => h.Text, () => ServiceLocator.CultureManager.GetString("SizeHeader"));

      this.SearchTextBox.TextChanged += this.SearchTextBox_TextChanged;

      // The search icon sits 4 pixels in from the text box's left edge and 3 pixels down.
      var searchImageLabel = new CleanerLabel
      {
        Text = string.Empty,
        Image = new Bitmap(typeof(Program), "Images.search.png"),
        Location = new Point(this.SearchTextBox.Left + 4, this.SearchTextBox.Top + 3)
      };

      searchImageLabel.Size = searchImageLabel.Image.Size;

      // Anchored to the right, so the clear icon follows the text box's right edge when the panel
      // resizes; clicking it clears the text, which refilters through TextChanged.
      var cancelImageLabel = new CleanerLabel
      {
        Text = string.Empty,
        Image = new Bitmap(typeof(Program), "Images.cross-small.png"),
        Location = new Point(this.SearchTextBox.Right - 4 - 16, this.SearchTextBox.Top + 3),
        Anchor = AnchorStyles.Top | AnchorStyles.Right
      };

      cancelImageLabel.Size = cancelImageLabel.Image.Size;
      cancelImageLabel.Click += (s, ev) => this.SearchTextBox.Clear();
      this.SearchPanel.Controls.AddRange(new CleanerLabel[] { searchImageLabel, cancelImageLabel });
      // Both labels share the panel with the text box and are brought to the front so they draw
      // over it.
      searchImageLabel.BringToFront();
      cancelImageLabel.BringToFront();

      this.InitContextMenu();
    }

    private void SearchTextBox_TextChanged(object sender, EventArgs e)
    {
      // The property is stored first because SetFilteredResults reads SearchText rather than the
      // text box.
      this.SearchText = this.SearchTextBox.Text;

      this.SetFilteredResults();
    }

    /// <summary>
    /// Gets the search text.
    /// </summary>
    /// <value>
    /// The search text.
    /// </value>
    public string SearchText { get; private set; }

    private void TasksComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Picking a category changes the shared current task. CurrentTaskChanged then refilters the
      // list through Instance_CurrentTaskChanged. A current task without results selects no
      // entry, and leaves the current task as it is.
      if (this.TasksComboBox.SelectedItem != null)
      {
        CurrentTaskViewModel.Instance.CurrentTask = ((TaskResultViewModel)this.TasksComboBox.SelectedItem).Task;
      }
    }

    private void OnShowSummary()
    {
      if (this.ShowSummary != null)
      {
        this.ShowSummary(this, EventArgs.Empty);
      }
    }

    /// <summary>
    ///   Gets the ignore menu item.
    /// </summary>
    /// <value>The ignore menu item.</value>
    public CleanerMenuItem IgnoreMenuItem { get; private set; }

    /// <summary>
    ///   Gets the open menu item.
    /// </summary>
    /// <value>The open menu item.</value>
    public CleanerMenuItem OpenMenuItem { get; private set; }

    /// <summary>
    ///   Gets the open registry menu item.
    /// </summary>
    /// <value>The open registry menu item.</value>
    public CleanerMenuItem OpenRegistryMenuItem { get; private set; }

    /// <summary>
    /// The items' Enabled state is set each time the menu opens, in ContextMenu_Popup.
    /// </summary>
    private void InitContextMenu()
    {
      var backMenuItem = new CleanerMenuItem("Back", (s, e) => this.OnShowSummary());

      this.IgnoreMenuItem = new CleanerMenuItem("Ignore", (s, e) => this.Ignore());
      this.OpenMenuItem = new CleanerMenuItem("OpenFileLocation", (s, e) => this.Open());
      this.OpenRegistryMenuItem = new CleanerMenuItem("OpenRegistryLocation", (s, e) => this.OpenRegistry());

      this.DetailsListView.ContextMenu = new ContextMenu(new MenuItem[] { backMenuItem, new MenuItem("-"), this.IgnoreMenuItem, this.OpenMenuItem, this.OpenRegistryMenuItem });
      this.DetailsListView.ContextMenu.Popup += this.ContextMenu_Popup;
    }

    private void OpenRegistry()
    {
      // Only the first selected row is used; the popup enables this item only for exactly one
      // selected registry result, so the cast matches when it is invoked from the menu.
      var registryInfo = ((RegistryTaskResult)this.Results[this.DetailsListView.SelectedIndices[0]].Model).Info;

      try
      {
        // The location is the hive code and key joined by a backslash; a non-empty value name is
        // passed as well so that it can be located too.
        string location = registryInfo.HiveCode + @"\" + registryInfo.Key;

        if (!String.IsNullOrEmpty(registryInfo.Val))
        {
          RegistryLocator.Locate(location, registryInfo.Val);
        }
        else
        {
          RegistryLocator.Locate(location);
        }
      }
      catch (Exception exc)
      {
        ServiceLocator.Log.Warn("Cannot open regedit at {0}: {1}.", registryInfo, exc);
      }
    }

    private void Open()
    {
      var fileInfo = ((FileSystemTaskResult)this.Results[this.DetailsListView.SelectedIndices[0]].Model).Info;

      try
      {
        // The /select switch opens the containing folder with the file highlighted; the quotes
        // keep a path with spaces as one argument.
        Process.Start("explorer.exe", string.Format("/select,\"{0}\"", fileInfo.FullName));
      }
      catch (Exception e)
      {
        ServiceLocator.Log.Warn("Cannot open directory for file {0}: {1}.", fileInfo.FullName, e);
      }
    }

    private void Ignore()
    {
      // Only file system results among the selected rows are taken; their full paths are added to
      // the ignored files, and the settings are saved once afterwards.
      this.DetailsListView.SelectedIndices.Cast<int>().Select(i => this.Results[i]).Select(l => l.Model).OfType<FileSystemTaskResult>().Select(f => f.Info.FullName).Each(f => ServiceLocator.Settings.IgnoredFiles.Add(f));
      ServiceLocator.Settings.Save();
    }

    private void ContextMenu_Popup(object sender, EventArgs e)
    {
      this.OpenMenuItem.Enabled = this.DetailsListView.SelectedIndices.Count == 1 && this.Results[this.DetailsListView.SelectedIndices[0]].Model is FileSystemTaskResult;
      this.OpenRegistryMenuItem.Enabled = this.DetailsListView.SelectedIndices.Count == 1 && this.Results[this.DetailsListView.SelectedIndices[0]].Model is RegistryTaskResult;
      // Ignore is enabled when at least one selected file system result is not yet in the ignored
      // files.
      this.IgnoreMenuItem.Enabled = this.DetailsListView.SelectedIndices.Cast<int>().Select(i => this.Results[i]).Select(l => l.Model).OfType<FileSystemTaskResult>().Any(r => !ServiceLocator.Settings.IgnoredFiles.Contains(r.Info.FullName));
    }

    private void DetailsListView_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      this.SortByColumn(e.Column);
    }

    /// <summary>
    /// Clicking the sorted column again flips its order; a new column starts at the comparer
    /// default. For example, clicking Size gives descending, clicking it again gives ascending, and
    /// clicking Description then gives ascending.
    /// </summary>
    private void SortByColumn(int col)
    {
      var comparer = new DetailsComparer(col);

      var old = this._sorter;
      if (old != null && old.Column == col)
      {
        comparer.Order = old.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
      }

      // The sorter is kept as the current sort state. The rows themselves are ordered in
      // SetFilteredResults.
      this._sorter = comparer;
      this.SetFilteredResults();
      this.DetailsListView.SetSortIcon(col, comparer.Order);
    }

    /// <summary>
    /// Gets all results.
    /// </summary>
    public List<DetailsListViewItem> AllResults { get; private set; }

    /// <summary>
    /// Gets results.
    /// </summary>
    public List<DetailsListViewItem> Results { get; private set; }

    private void TaskExecutor_Completed(object sender, EventArgs e)
    {
      // The image lists are assigned on the first completion only and kept afterwards.
      if (this.DetailsListView.SmallImageList == null)
      {
        this.DetailsListView.SmallImageList = ImageLists.Icons;
      }

      if (this.DetailsListView.StateImageList == null)
      {
        this.DetailsListView.StateImageList = ImageLists.Error;
      }

      this.FillTasks();
      this.FillResults();
    }

    private void FillResults()
    {
      // Results of every task are flattened into rows here; narrowing to the current task and the
      // search text happens in SetFilteredResults.
      this.AllResults = ServiceLocator.TaskExecutor.Results.SelectMany(r => r.Value).Select(r => new DetailsListViewItem(r)).ToList();

      this.SetFilteredResults();

      this.ResizeColumnHeaderWidths();
      this._needResize = true;
    }

    private void SetFilteredResults()
    {
      // A null current task means that rows of all tasks are kept.
      IEnumerable<DetailsListViewItem> results = this.AllResults.Where(r => CurrentTaskViewModel.Instance.CurrentTask == null || r.Model.Task == CurrentTaskViewModel.Instance.CurrentTask);

      if (!string.IsNullOrEmpty(this.SearchText))
      {
        // The search matches anywhere in the description, ignoring case under the current culture.
        results = results.Where(r => r.Model.Description.Contains(this.SearchText, StringComparison.CurrentCultureIgnoreCase));
      }

      if (this._sorter != null)
      {
        // OrderBy is a stable sort, so rows that compare equal, as all rows do for a column other
        // than 0 or 1, keep their order.
        results = results.OrderBy(r => r, this._sorter);
      }

      this.Results = results.ToList();

      try
      {
        // When the count is unchanged, setting VirtualListSize does not change the list's size, so
        // Invalidate makes it repaint and fetch its rows again from the new Results.
        int old = this.DetailsListView.VirtualListSize;

        this.DetailsListView.VirtualListSize = this.Results.Count;

        if (old == this.Results.Count)
        {
          this.DetailsListView.Invalidate();
        }
      }
      catch (Exception e)
      {
        // A failure while resizing the list is logged as a warning and not rethrown.
        ServiceLocator.Log.Warn("Error setting VirtualListSize: {0}", e);
      }
    }

    private void FillTasks()
    {
      var results = new BindingList<TaskResultViewModel>();
      // The empty entry comes first; after it come only tasks with at least one result, ordered by
      // group name and then task name.
      results.Add(TaskResultViewModel.Empty);

      foreach (var result in ServiceLocator.TaskExecutor.Results.Where(t => t.Value.Any()).OrderBy(t => t.Key.Group.Name).ThenBy(t => t.Key.Name))
      {
        results.Add(new TaskResultViewModel(result));
      }

      this.TasksComboBox.DataSource = results;
      this.TasksComboBox.SelectedItem = TaskResultViewModel.Empty;
    }
  }
}
