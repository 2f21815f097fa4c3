/*
 * A checkbox for one task, kept in two-way sync with its TaskViewModel. A click writes
 * Model.Checked, and a Checked notification from the model writes back to the box. The loop ends
 * because WinForms raises CheckedChanged only on an actual change, and the model's setter writes
 * only a differing value. The context menu acts on this single task.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Win.Controls;

namespace Cleaner.Win.Clean
{
    class TaskCheckBox : CleanerCheckBox
    {
        public TaskViewModel Model { get; private set; }

        public TaskCheckBox(TaskViewModel model)
            : base()
        {
            UseMnemonic = false;
            Model = model;
            Init();
        }


        private void Init()
        {
            TextKey = Model.Task.Name;
            Checked = Model.Checked;
            Model.PropertyChanged += Model_PropertyChanged;
            CheckedChanged += TaskCheckBox_CheckedChanged;
            BuildContextMenu();
        }


        #region ContextMenu
        public MenuItem AnalyzeMenuItem { get; private set; }
        public MenuItem CleanMenuItem { get; private set; }
        public MenuItem RestoreMenuItem { get; private set; }

        void BuildContextMenu()
        {
            // force is true, so a task can be analyzed or cleaned from its own menu even while it
            // is unchecked.
            AnalyzeMenuItem = new CleanerMenuItem("Analyze", (s, e) =>
            {
                Model.Analyze(true);
            });
            CleanMenuItem = new CleanerMenuItem("Clean", (s, e) =>
            {
                Model.Run(true);
            });

            RestoreMenuItem = new CleanerMenuItem("RestoreDefaultStateMenu", (s, e) =>
            {
                Model.Reset();
            });

            var contextMenu = new ContextMenu(new MenuItem[] { 
                AnalyzeMenuItem, 
                CleanMenuItem, 
                new MenuItem("-"),
                RestoreMenuItem });
            // No Popup handler is attached to this menu, so nothing here updates its items'
            // Enabled state.
            ContextMenu = contextMenu;
        }
        #endregion

        void TaskCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Model.Checked = Checked;
        }

        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Checked")
            {
                Checked = Model.Checked;
            }
        }

    }
}
