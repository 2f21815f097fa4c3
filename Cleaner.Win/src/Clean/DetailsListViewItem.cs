namespace Cleaner.Win.Clean
{
  using System.Windows.Forms;

  using Cleaner.Lib.Task;
  using Cleaner.Lib.Helper;
  using Cleaner.Win.Controls;

  /// <summary>
  ///   Represents an item for <see cref="DetailsUserControl.DetailsListView"/> item.
  /// </summary>
  public class DetailsListViewItem : ListViewItem
  {
    /// <summary> 
    ///   Initializes a new instance of the <see cref="DetailsListViewItem"/> class.
    /// </summary>
    /// <param name="model">The model.</param>
    public DetailsListViewItem(TaskResult model)
    {
      this.Model = model;

      // A result without a description shows the localized task name, or the raw name when no
      // localized string exists.
      if (this.Model.Description == null)
      {
        this.Text = ServiceLocator.CultureManager.GetString(this.Model.Task.Name) ?? this.Model.Task.Name;
      }
      else
      {
        this.Text = this.Model.Description;
      }

      // IndexOfKey returns -1 for an unknown icon key, which shows no image.
      this.ImageIndex = ImageLists.Icons.Images.IndexOfKey(this.Model.Task.Group.Icon);
      // State image 0 of the error list marks a failed result; -1 shows none.
      this.StateImageIndex = this.Model.Error ? 0 : -1;

      if (this.Model.Error)
      {
        this.ToolTipText = ServiceLocator.CultureManager.GetString(this.Model.ErrorDescription);
      }

      this.SubItems.AddRange(new string[] { Specs.FormatSize((ulong)this.Model.Size) });
    }

    /// <summary>
    ///   Gets the model.
    /// </summary>
    /// <value>The model.</value>
    public TaskResult Model { get; private set; }
  }
}
