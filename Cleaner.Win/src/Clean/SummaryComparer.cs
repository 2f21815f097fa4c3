/*
 * Orders summary rows by column 0 (name, culture-aware and case-insensitive), column 1 (size) or
 * column 2 (item count), then negates the result when the order is not ascending.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cleaner.Lib.Helper;

namespace Cleaner.Win.Clean
{
	public class SummaryComparer : Comparer<SummaryListViewItem>
	{
		#region Constructors
		public SummaryComparer(int column)
		{
			Column = column;
			// Default to Descending for size and item columns.
			if (Column == 1 || Column == 2) Order = SortOrder.Descending;
			else Order = SortOrder.Ascending;
		}
		#endregion

		public SortOrder Order { get; set; }
		public int Column { get; set; }

		public override int Compare(SummaryListViewItem x, SummaryListViewItem y)
		{
			var result = 0;
			// Any other column index leaves result at 0, so all rows compare equal.
			switch (Column)
			{
				case 0: result = String.Compare(x.Model.Name, y.Model.Name, StringComparison.CurrentCultureIgnoreCase); break;
				case 1: result = x.Model.Size.CompareTo(y.Model.Size); break;
				case 2: result = x.Model.Number.CompareTo(y.Model.Number); break;
			}

			if (Order == SortOrder.Ascending)
				return result;
			// Example: sizes 10 and 20 give -1 ascending but 1 descending, so the larger row comes
			// first.
			return -result;
		}
	}
}
