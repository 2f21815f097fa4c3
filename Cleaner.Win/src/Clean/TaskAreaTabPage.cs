/*
 * Builds one tab of the cleaning view: for each task group, an icon and a tri-state checkbox, then
 * one indented checkbox per task, plus a warning icon beside tasks that carry a warning. Each
 * checkbox wraps its own group or task view model, so a change made in one place reaches the
 * others through those models' change events. The tab's context menu acts on every group of the
 * page's TaskAreaViewModel at once. Its items are enabled or disabled from the model's current
 * state each time the menu opens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Win.Controls;
using Cleaner.Lib.Localization;

namespace Cleaner.Win.Clean
{
    class TaskAreaTabPage : TabPage
    {
        public TaskAreaTabPage(string text, TaskAreaViewModel model)
        {
            // The tab title is bound to the localized text for the key, falling back to the key
            // itself when the culture manager returns null.
            this.Bind(t => t.Text, () => ServiceLocator.CultureManager.GetString(text) ?? text);
            // The icon key is read only once the page gets a parent, and by then Model has already
            // been assigned.
            ParentChanged += (s, e) => ImageKey = Model.Icon;
            UseVisualStyleBackColor = true;
            Padding = new Padding(LeftMargin, TopMargin, LeftMargin, TopMargin);
            // Model must be set before BuildControls and BuildContextMenu, because both of them
            // read it.
            Model = model;
            BuildControls();
            BuildContextMenu();
            Click += TaskAreaTabPage_Click;
        }

        public TaskAreaViewModel Model { get; private set; }

        #region ContextMenu

        public MenuItem CheckAllMenuItem { get; private set; }
        public MenuItem UncheckAllMenuItem { get; private set; }
        public MenuItem AnalyzeMenuItem { get; private set; }
        public MenuItem CleanMenuItem { get; private set; }
        public MenuItem RestoreMenuItem { get; private set; }

        private void BuildContextMenu()
        {
            CheckAllMenuItem = new CleanerMenuItem("CheckAllMenu", (s, e) =>
                {
                    Model.SetChecked(true);
                });

            UncheckAllMenuItem = new CleanerMenuItem("UncheckAllMenu", (s, e) =>
                {
                    Model.SetChecked(false);
                });
            AnalyzeMenuItem = new CleanerMenuItem("Analyze", (s, e) =>
                {
                    Model.Analyze();
                });
            CleanMenuItem = new CleanerMenuItem("Clean", (s, e) =>
                {
                    Model.Run();
                });

            RestoreMenuItem = new CleanerMenuItem("RestoreDefaultStateMenu", (s, e) =>
                {
                    Model.Reset();
                });

            // Items with the text "-" become separator lines in a WinForms menu.
            var contextMenu = new ContextMenu(new MenuItem[] { CheckAllMenuItem, UncheckAllMenuItem, 
                new MenuItem("-"),
                AnalyzeMenuItem, 
                CleanMenuItem, 
                new MenuItem("-"),
                RestoreMenuItem });
            contextMenu.Popup += contextMenu_Popup;
            ContextMenu = contextMenu;
        }

        /// <summary>
        /// Check all is enabled when any group is not fully checked. The other three items are
        /// enabled when any group is checked or partly checked, so Analyze and Clean are disabled
        /// when nothing is selected.
        /// </summary>
        void contextMenu_Popup(object sender, EventArgs e)
        {
            CheckAllMenuItem.Enabled = Model.CanCheck(true);
            var canUncheck = Model.CanCheck(false);
            UncheckAllMenuItem.Enabled = canUncheck;
            AnalyzeMenuItem.Enabled = canUncheck;
            CleanMenuItem.Enabled = canUncheck;
        }
        #endregion

        void TaskAreaTabPage_Click(object sender, EventArgs e)
        {
            // Clicking empty space on the page moves focus to the page itself.
            Focus();
        }

        private const int TopMargin = 6;
        private const int LeftMargin = 6;

        public ToolTip WarningToolTip { get; set; }

        /// <summary>
        /// Lays controls out from top to bottom, starting at TopMargin. The variable top is the
        /// running y position and grows by each checkbox's preferred height. Task rows are indented
        /// past the group icon: with a 16 pixel icon they start at x = 6 + 16 + 6 = 28. All
        /// controls are added together in one AddRange call at the end.
        /// </summary>
        private void BuildControls()
        {
            AutoScroll = true;
            var top = TopMargin;
            WarningToolTip = new ToolTip();
            var controls = new List<Control>();
            foreach (var group in Model.Groups)
            {
                var image = new Label
                {
                    Text = "",
                    Image = new Bitmap(typeof(MainForm),
                                       "Images.Icons." + group.TaskGroup.Icon),
                    Location = new Point(LeftMargin, top)
                };
                image.Size = image.Image.Size;
                var groupCheckBox = new TaskGroupCheckBox(group);
                groupCheckBox.Location = new Point(LeftMargin + image.Width + LeftMargin, top);

                // Sets the icon one pixel lower than the checkbox row it sits beside.
                image.Location = new Point(LeftMargin, top+1);
                controls.Add(image);
                controls.Add(groupCheckBox);

                top += groupCheckBox.PreferredSize.Height;

                foreach (var task in group.Tasks)
                {
                    var taskCheckBox = new TaskCheckBox(task);
                    taskCheckBox.Location = new Point(LeftMargin + image.Width + LeftMargin, top);
                    controls.Add(taskCheckBox);

                    // Only tasks with a non-empty warning key get the icon, and it starts visible
                    // only if the task is checked.
                    if (!string.IsNullOrEmpty(task.Task.Warning))
                    {
                        var warningImage = new Label
                        {
                            Text = "",
                            Image = new Bitmap(typeof(MainForm), "Images.error.png"),
                            Visible = task.Checked
                        };
                        // rowTop is the row's position in unscrolled page coordinates.
                        // AutoScrollPosition.Y is zero or negative once the page scrolls, so
                        // adding it gives the current on-screen position: a row at 40 with the
                        // page scrolled by 25 gets Top 15.
                        var rowTop = top + 1;
                        // Places the icon just right of the checkbox whenever the checkbox
                        // resizes.
                        taskCheckBox.SizeChanged += (s, e) => warningImage.Location = new Point(taskCheckBox.Right, rowTop + AutoScrollPosition.Y);
                        task.CheckedChanged += (s, e) =>
                                                   {
                                                       // Top is recomputed here because the page may have
                                                       // scrolled since the icon was last placed.
                                                       warningImage.Top = rowTop + AutoScrollPosition.Y;
                                                       warningImage.Visible = ((TaskViewModel)s).Checked;
                                                   };
                        warningImage.Size = warningImage.Image.Size;

                        AddCultureChangedToTooltip(warningImage, task);
                        WarningToolTip.SetToolTip(warningImage, ServiceLocator.CultureManager.GetString(task.Task.Warning));
                        controls.Add(warningImage);
                    }
                    top += taskCheckBox.PreferredSize.Height;
                }
            }
            Controls.AddRange(controls.ToArray());
        }

        /// <summary>
        /// Keeps the tooltip in the current language by looking up the warning key again each time
        /// the culture changes.
        /// </summary>
        private void AddCultureChangedToTooltip(Label warningImage, TaskViewModel task)
        {
            ServiceLocator.CultureManager.CurrentCultureChanged += (s, e) =>
                                                   {
                                                       var newText = ServiceLocator.CultureManager.GetString(task.Task.Warning);
                                                       WarningToolTip.SetToolTip(warningImage, newText);
                                                   };
        }
    }
}
