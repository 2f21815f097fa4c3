/*
 * A tri-state checkbox for a task group, synced with TaskGroupViewModel through CheckState in both
 * directions. A user change sets the model's CheckState, and the model's CheckedChanged event
 * pushes the derived state back to the box. The text is bound to the localized group name, falling
 * back to the raw name. The context menu checks, unchecks, analyzes, cleans or resets the whole
 * group, and its items' availability is recalculated at every popup.
 */
using System;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Win.Controls;
using Cleaner.Lib.Localization;

namespace Cleaner.Win.Clean
{
    class TaskGroupCheckBox : CleanerCheckBox
    {
        public TaskGroupViewModel Model { get; private set; }

        public TaskGroupCheckBox(TaskGroupViewModel model)
            : base()
        {
            UseMnemonic = false;
            Model = model;
            Init();
        }

        private void Init()
        {
            // The initial state is copied before the handlers are attached, so it does not trigger
            // a write back to the model.
            CheckState = Model.CheckState;
            this.Bind(t => t.Text, () => ServiceLocator.CultureManager.GetString(Model.TaskGroup.Name) ?? Model.TaskGroup.Name);
            Model.CheckedChanged += Model_CheckedChanged;
            CheckedChanged += TaskGroupCheckBox_CheckedChanged;
            BuildContextMenu();
        }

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
                // Setting the model to true pushes that value down to every task in the group.
                Model.Checked = true;
            });

            UncheckAllMenuItem = new CleanerMenuItem("UncheckAllMenu", (s, e) =>
            {
                Model.Checked = false;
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

            var contextMenu = new ContextMenu(new MenuItem[] { CheckAllMenuItem, UncheckAllMenuItem, 
                new MenuItem("-"),
                AnalyzeMenuItem, 
                CleanMenuItem, 
                new MenuItem("-"), 
                RestoreMenuItem });
            contextMenu.Popup += contextMenu_Popup;
            ContextMenu = contextMenu;
        }

        void contextMenu_Popup(object sender, EventArgs e)
        {
            // A mixed (null) state enables both Check all and Uncheck all. Analyze and Clean
            // follow Uncheck all, so they are disabled only when the whole group is unchecked.
            CheckAllMenuItem.Enabled = !Model.Checked.HasValue || Model.Checked.Value==false;
            var canUncheck = !Model.Checked.HasValue || Model.Checked.Value == true;
            UncheckAllMenuItem.Enabled = canUncheck;
            AnalyzeMenuItem.Enabled = canUncheck;
            CleanMenuItem.Enabled = canUncheck;
        }
        #endregion


        void TaskGroupCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The model ignores an unchanged value in its Checked setter, which keeps this sync
            // from looping back.
            Model.CheckState = CheckState;
        }

        void Model_CheckedChanged(object sender, EventArgs e)
        {
            CheckState = Model.CheckState;
        }

    }
}
