/*
 * Builds one list row per task result. The row text is bound to the result name, the second column
 * holds the formatted size, and a subitem named "items" is bound to the localized item count.
 * SummaryUserControl calls Unbind on each row before clearing its list.
 */
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Lib.Task;
using Cleaner.Win.Controls;

namespace Cleaner.Win.Clean
{
	public class SummaryListViewItem : ListViewItem
	{
		public TaskResultViewModel Model { get; private set; }

		#region Constructors
		public SummaryListViewItem(TaskResultViewModel model)
		{
			Model = model;

			this.Bind(t => t.Text, () => Model.Name);
			ImageKey = Model.Task.Group.Icon;
			// State image 0 marks a row whose task failed, and -1 shows no state image.
			StateImageIndex = Model.Error ? 0 : -1;

			if (Model.Error)
			{
				this.Bind(t => t.ToolTipText, () => ServiceLocator.CultureManager.GetString(Model.ErrorDescription));
			}

			SubItems.Add(Specs.FormatSize((ulong)Model.Size));

			var itemsSubItem = new ListViewSubItem { Name = "items" };
			itemsSubItem.Bind(i => i.Text, () => string.Format(ServiceLocator.CultureManager.GetString("NumberItems"), Model.Number));
			SubItems.Add(itemsSubItem);
		}

		public void Unbind()
		{
			SubItems["items"].Unbind(i => i.Text);
			this.Unbind(t => t.Text);
			this.Unbind(t => t.ToolTipText);
		}
		#endregion
	}
}
