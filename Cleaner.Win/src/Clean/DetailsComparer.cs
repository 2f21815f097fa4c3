namespace Cleaner.Win.Clean
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Windows.Forms;

  /// <summary>
  /// Represents a comparer for <see cref="DetailsUserControl.DetailsListView"/> list view items.
  /// </summary>
  public class DetailsComparer : Comparer<DetailsListViewItem>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DetailsComparer"/> class.
    /// </summary>
    /// <param name="column">The column index.</param>
    public DetailsComparer(int column)
    {
      // The size column starts descending so the largest items come first. Every other column
      // starts ascending.
      this.Column = column;
      if (this.Column == 1)
      {
        this.Order = SortOrder.Descending;
      }
      else
      {
        this.Order = SortOrder.Ascending;
      }
    }

    /// <summary>
    /// Gets or sets the order.
    /// </summary>
    /// <value>The order.</value>
    public SortOrder Order { get; set; }

    /// <summary>
    /// Gets or sets the column index.
    /// </summary>
    /// <value>The column.</value>
    public int Column { get; set; }

    /// <summary>
    /// Compares the specified x.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <returns></returns>
    public override int Compare(DetailsListViewItem x, DetailsListViewItem y)
    {
      int result = 0;

      // Columns other than 0 and 1 compare as equal, which leaves the current order in place.
      switch (this.Column)
      {
        case 0:
          // Sorts on Description, not on the shown text. String.Compare puts null descriptions
          // before all others.
          result = String.Compare(x.Model.Description, y.Model.Description, StringComparison.CurrentCultureIgnoreCase);
          break;
        case 1:
          // Compares the raw size, not the formatted text, so "2 KB" sorts below "10 MB".
          result = x.Model.Size.CompareTo(y.Model.Size);
          break;
      }

      if (this.Order != SortOrder.Ascending)
      {
        return -result;
      }
      else
      {
        return result;
      }
    }
  }
}
