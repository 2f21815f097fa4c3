/*
 * Drives the settings page for language, file delete method, free-space wipe method and the fixed
 * drives whose free space is wiped. On Load the combo boxes are bound from the culture manager and
 * the Method enum, and the drive list is filled with DriveListViewItem entries that take their
 * initial checks from the saved drive list. Only after that are the change handlers attached; each
 * handler then pushes its value into ServiceLocator.Settings. A culture change rebinds both method
 * lists so their text is retranslated, and each rebind restores the stored method afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Cleaner.Lib.Helper;
using Cleaner.Lib.Helper.SecureDelete;
using Cleaner.Win.Helpers;
using Cleaner.Win.Properties;

namespace Cleaner.Win.Options
{
    /// <summary>
    /// Settings page: every change to a combo box or a drive check is written to
    /// ServiceLocator.Settings and saved at once.
    /// </summary>
    public class SettingsUserControl : Controls.CleanerUserControl
    {
        #region Fields (11) 

        private IContainer components;
        private Controls.CleanerLabel LanguageLabel;
        private Controls.WatermarkComboBox LanguageComboBox;
        private Controls.CleanerPanel SettingsPanel;
        private Controls.CleanerLabel DeleteMethodLabel;
        private Controls.WatermarkComboBox DeleteMethodComboBox;
        private Controls.WatermarkComboBox FreeSpaceMethodComboBox;
        private Controls.CleanerLabel FreeSpaceMethodLabel;
        private Controls.CleanerLabel FreeSpaceDrivesLabel;
        private Controls.CleanerListView FreeSpaceDrivesListView;
        private Controls.CleanerLinkLabel HelpUsLinkLabel;

        #endregion Fields 

        #region Constructors (1) 

        public SettingsUserControl()
        {
            InitializeComponent();

            // Binding and handler wiring wait for Load; the constructor only builds the controls.
            Load += SettingsUserControl_Load;
        }

        #endregion Constructors 

        #region Methods (12) 

        void SettingsUserControl_Load(object sender, EventArgs e)
        {
            // The language source is key/value pairs (culture key, display name), while both
            // method lists hold anonymous objects with Text and Value, so the member names differ
            // between them.
            LanguageComboBox.DisplayMember = "Value";
            LanguageComboBox.ValueMember = "Key";
            DeleteMethodComboBox.DisplayMember = "Text";
            DeleteMethodComboBox.ValueMember = "Value";
            FreeSpaceMethodComboBox.DisplayMember = "Text";
            FreeSpaceMethodComboBox.ValueMember = "Value";

            // When ServiceLocator is not running nothing is bound and the lists stay empty, but
            // the handlers below are still attached.
            if (ServiceLocator.Running)
            {
                // Each culture change rebinds the two method combos so their localized names
                // follow the new language.
                ServiceLocator.CultureManager.CurrentCultureChanged += CultureManager_CurrentCultureChanged;
                // Languages are sorted by display name; SelectedValue then picks the current
                // culture by its key.
                LanguageComboBox.DataSource = ServiceLocator.CultureManager.EnumerateResources().OrderBy(kvp => kvp.Value).ToList();
                LanguageComboBox.SelectedValue = ServiceLocator.CultureManager.CurrentCulture;

                BindDeleteMethodComboBox();
                BindFreeSpaceMethodComboBox();
                BindFreeSpaceDrives();
            }

            // Handlers are attached only after binding, so setting DataSource, SelectedValue and
            // the initial drive checks during load writes and saves nothing.
            LanguageComboBox.SelectedValueChanged += LanguageComboBox_SelectedValueChanged;
            DeleteMethodComboBox.SelectedValueChanged += DeleteMethodComboBox_SelectedValueChanged;
            FreeSpaceMethodComboBox.SelectedValueChanged += FreeSpaceMethodComboBox_SelectedValueChanged;
            FreeSpaceDrivesListView.ItemChecked += FreeSpaceDrivesListView_ItemChecked;
        }

        void FreeSpaceDrivesListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Drive.Name is the root path, e.g. "C:\", and it is what gets stored and matched
            // below.
            var drive = ((DriveListViewItem)e.Item).Drive.Name;

            // A null list means nothing was saved yet, and DriveListViewItem then pre-checks only
            // the system drive; the list starts from the drives checked on screen, this one too.
            if (ServiceLocator.Settings.FreeSpaceDrives == null)
            {
                // ItemChecked runs after the check state has changed, so CheckedItems already
                // reflects this click. A newly checked drive is therefore already in the list, and
                // the add branch below finds a match and adds nothing.
                ServiceLocator.Settings.FreeSpaceDrives = FreeSpaceDrivesListView.CheckedItems.Cast<DriveListViewItem>().Select(i => i.Drive.Name).ToList();
                ServiceLocator.Settings.Save();
            }

            if (e.Item.Checked)
            {
                // Entries match by prefix, ignoring case: a stored "c:" or "C:\" already covers
                // drive "C:\", so it is not added twice.
                if (!ServiceLocator.Settings.FreeSpaceDrives.Any(d => drive.StartsWith(d, StringComparison.OrdinalIgnoreCase)))
                {
                    ServiceLocator.Settings.FreeSpaceDrives.Add(drive);
                    ServiceLocator.Settings.Save();
                }
            }
            else
            {
                // Removes every entry that is a prefix of the drive name, e.g. both "C:" and "C:\"
                // for drive "C:\"; entries for other drives stay.
                ServiceLocator.Settings.FreeSpaceDrives.RemoveAll(d => drive.StartsWith(d, StringComparison.OrdinalIgnoreCase));
                ServiceLocator.Settings.Save();
            }
        }

        void BindFreeSpaceDrives()
        {
            // Only fixed drives are listed. Saved entries for drives that are not shown here are
            // left untouched in the settings.
            var logicalDrives = DriveInfo.GetDrives()
                .Where(d => d.DriveType == DriveType.Fixed).ToArray();

            // A fresh 32-bit image list on each call keeps icon alpha; each item adds its icon
            // keyed by drive name.
            FreeSpaceDrivesListView.SmallImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };

            foreach (var drive in logicalDrives)
            {
                var item = new DriveListViewItem(drive, FreeSpaceDrivesListView.SmallImageList);
                FreeSpaceDrivesListView.Items.Add(item);
            }
        }

        void FreeSpaceMethodComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // SelectedValue is the Method taken from the item's Value property, because
            // ValueMember is "Value".
            ServiceLocator.Settings.FreeSpaceMethod = (Method)FreeSpaceMethodComboBox.SelectedValue;
            ServiceLocator.Settings.Save();
        }

        void DeleteMethodComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Unlike the free-space list, this list can hold the Method member with value 0.
            ServiceLocator.Settings.DeleteMethod = (Method)DeleteMethodComboBox.SelectedValue;
            ServiceLocator.Settings.Save();
        }

        /// <summary>
        /// Method names are rebuilt so they show in the new culture.
        /// </summary>
        void CultureManager_CurrentCultureChanged(object sender, EventArgs e)
        {
            // Once Load has finished, the handlers are attached, so each rebind saves its first
            // item and then saves the restored method again.
            BindDeleteMethodComboBox();
            BindFreeSpaceMethodComboBox();
        }

        void BindDeleteMethodComboBox()
        {
            // Enum.GetValues lists the members in order of their values, so the combo shows them
            // in that order.
            var methodValues = Enum.GetValues(typeof(Method)).OfType<Method>();
            // Read before the rebinding, whose SelectedValueChanged saves the first item.
            var method = ServiceLocator.Settings.DeleteMethod;
            // Text comes from resource key "DeleteMethod" plus the enum member name; the value is
            // the Method itself, matching ValueMember.
            DeleteMethodComboBox.DataSource = methodValues.Select(v => new { Text = ServiceLocator.CultureManager.GetString("DeleteMethod" + v.ToString()), Value = v }).ToList();

            // Restores the stored choice after rebinding. With the handler attached, this
            // selection is saved back to the settings.
            DeleteMethodComboBox.SelectedValue = method;
        }

        void BindFreeSpaceMethodComboBox()
        {
            // The member with value 0 is not offered for free space.
            var methodValues = Enum.GetValues(typeof(Method)).OfType<Method>().Where(v => v != 0);
            // Read before DataSource is set, for the same reason as in BindDeleteMethodComboBox.
            var method = ServiceLocator.Settings.FreeSpaceMethod;
            FreeSpaceMethodComboBox.DataSource = methodValues.Select(v => new { Text = ServiceLocator.CultureManager.GetString("DeleteMethod" + v.ToString()), Value = v }).ToList();

            FreeSpaceMethodComboBox.SelectedValue = method;
        }

        void LanguageComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // This handler neither writes ServiceLocator.Settings nor calls Save. It only hands
            // the selected culture key string to the culture manager.
            ServiceLocator.CultureManager.CurrentCulture = (string)LanguageComboBox.SelectedValue;
        }

        /// <summary>
        /// Disposes the designer container when there is one, then lets the base class finish
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and places them in one column inside SettingsPanel, which fills the
        /// control. Layout stays suspended until every child has been added.
        /// </summary>
        void InitializeComponent()
        {
            LanguageLabel = new Controls.CleanerLabel();
            LanguageComboBox = new Controls.WatermarkComboBox();
            SettingsPanel = new Controls.CleanerPanel();
            HelpUsLinkLabel = new Controls.CleanerLinkLabel();
            FreeSpaceDrivesListView = new Controls.CleanerListView();
            FreeSpaceDrivesLabel = new Controls.CleanerLabel();
            FreeSpaceMethodComboBox = new Controls.WatermarkComboBox();
            FreeSpaceMethodLabel = new Controls.CleanerLabel();
            DeleteMethodComboBox = new Controls.WatermarkComboBox();
            DeleteMethodLabel = new Controls.CleanerLabel();
            SettingsPanel.SuspendLayout();
            SuspendLayout();
            // 
            // LanguageLabel
            // 
            LanguageLabel.AutoSize = true;
            LanguageLabel.Location = new Point(3, 3);
            LanguageLabel.Name = "LanguageLabel";
            LanguageLabel.Size = new Size(59, 15);
            LanguageLabel.TabIndex = 0;
            LanguageLabel.Text = "Language";
            LanguageLabel.TextKey = "Language";
            // 
            // LanguageComboBox
            // 
            LanguageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            LanguageComboBox.FormattingEnabled = true;
            LanguageComboBox.Location = new Point(6, 21);
            LanguageComboBox.Name = "LanguageComboBox";
            LanguageComboBox.Size = new Size(323, 23);
            LanguageComboBox.TabIndex = 1;
            LanguageComboBox.Watermark = null;
            // 
            // SettingsPanel
            // 
            SettingsPanel.Controls.Add(HelpUsLinkLabel);
            SettingsPanel.Controls.Add(FreeSpaceDrivesListView);
            SettingsPanel.Controls.Add(FreeSpaceDrivesLabel);
            SettingsPanel.Controls.Add(FreeSpaceMethodComboBox);
            SettingsPanel.Controls.Add(FreeSpaceMethodLabel);
            SettingsPanel.Controls.Add(DeleteMethodComboBox);
            SettingsPanel.Controls.Add(DeleteMethodLabel);
            SettingsPanel.Controls.Add(LanguageComboBox);
            SettingsPanel.Controls.Add(LanguageLabel);
            SettingsPanel.Dock = DockStyle.Fill;
            SettingsPanel.Location = new Point(0, 0);
            SettingsPanel.Name = "SettingsPanel";
            SettingsPanel.Padding = new Padding(0, 3, 0, 0);
            SettingsPanel.Size = new Size(655, 469);
            SettingsPanel.TabIndex = 2;
            // 
            // HelpUsLinkLabel
            // 
            HelpUsLinkLabel.AutoSize = true;
            HelpUsLinkLabel.ForeColor = Color.Blue;
            HelpUsLinkLabel.Location = new Point(335, 25);
            HelpUsLinkLabel.Name = "HelpUsLinkLabel";
            HelpUsLinkLabel.Size = new Size(80, 15);
            HelpUsLinkLabel.TabIndex = 8;
            HelpUsLinkLabel.Text = "HelpTranslate";
            HelpUsLinkLabel.TextKey = "HelpTranslate";
            HelpUsLinkLabel.UrlKey = "HelpTranslateUrl";
            // 
            // FreeSpaceDrivesListView
            // 
            FreeSpaceDrivesListView.CheckBoxes = true;
            FreeSpaceDrivesListView.Location = new Point(6, 163);
            FreeSpaceDrivesListView.Name = "FreeSpaceDrivesListView";
            FreeSpaceDrivesListView.Size = new Size(323, 72);
            FreeSpaceDrivesListView.TabIndex = 7;
            FreeSpaceDrivesListView.UseCompatibleStateImageBehavior = false;
            FreeSpaceDrivesListView.View = View.List;
            // 
            // FreeSpaceDrivesLabel
            // 
            FreeSpaceDrivesLabel.AutoSize = true;
            FreeSpaceDrivesLabel.Location = new Point(3, 144);
            FreeSpaceDrivesLabel.Name = "FreeSpaceDrivesLabel";
            FreeSpaceDrivesLabel.Size = new Size(92, 15);
            FreeSpaceDrivesLabel.TabIndex = 6;
            FreeSpaceDrivesLabel.Text = "FreeSpaceDrives";
            FreeSpaceDrivesLabel.TextKey = "FreeSpaceDrives";
            // 
            // FreeSpaceMethodComboBox
            // 
            FreeSpaceMethodComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            FreeSpaceMethodComboBox.FormattingEnabled = true;
            FreeSpaceMethodComboBox.Location = new Point(6, 115);
            FreeSpaceMethodComboBox.Name = "FreeSpaceMethodComboBox";
            FreeSpaceMethodComboBox.Size = new Size(323, 23);
            FreeSpaceMethodComboBox.TabIndex = 5;
            FreeSpaceMethodComboBox.Watermark = null;
            // 
            // FreeSpaceMethodLabel
            // 
            FreeSpaceMethodLabel.AutoSize = true;
            FreeSpaceMethodLabel.Location = new Point(3, 97);
            FreeSpaceMethodLabel.Name = "FreeSpaceMethodLabel";
            FreeSpaceMethodLabel.Size = new Size(102, 15);
            FreeSpaceMethodLabel.TabIndex = 4;
            FreeSpaceMethodLabel.Text = "FreeSpaceMethod";
            FreeSpaceMethodLabel.TextKey = "FreeSpaceMethod";
            // 
            // DeleteMethodComboBox
            // 
            DeleteMethodComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            DeleteMethodComboBox.FormattingEnabled = true;
            DeleteMethodComboBox.Location = new Point(6, 68);
            DeleteMethodComboBox.Name = "DeleteMethodComboBox";
            DeleteMethodComboBox.Size = new Size(323, 23);
            DeleteMethodComboBox.TabIndex = 3;
            DeleteMethodComboBox.Watermark = null;
            // 
            // DeleteMethodLabel
            // 
            DeleteMethodLabel.AutoSize = true;
            DeleteMethodLabel.Location = new Point(3, 50);
            DeleteMethodLabel.Name = "DeleteMethodLabel";
            DeleteMethodLabel.Size = new Size(82, 15);
            DeleteMethodLabel.TabIndex = 2;
            DeleteMethodLabel.Text = "DeleteMethod";
            DeleteMethodLabel.TextKey = "DeleteMethod";
            // 
            // SettingsUserControl
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            Controls.Add(SettingsPanel);
            Name = "SettingsUserControl";
            Size = new Size(655, 469);
            SettingsPanel.ResumeLayout(false);
            SettingsPanel.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// List item that keeps its DriveInfo and shows the drive's shell icon and display name.
        /// </summary>
        public class DriveListViewItem : ListViewItem
        {
            /// <summary>
            /// The ItemChecked handler reads this property to get the drive name it stores or
            /// removes.
            /// </summary>
            public DriveInfo Drive { get; set; }

            public DriveListViewItem(DriveInfo drive, ImageList imageList)
            {
                Drive = drive;

                // The shell supplies both the icon and the display name for the drive's root path.
                var file = new Helpers.ShellFileInfo(drive.Name);

                if (file.Icon != null)
                {
                    // The icon is keyed by drive name, and ImageIndex is looked up by that same
                    // key. When there is no icon, the item keeps its default ImageIndex.
                    imageList.Images.Add(drive.Name, file.Icon);
                    ImageIndex = imageList.Images.IndexOfKey(drive.Name);
                }

                Text = file.DisplayName;

                // Without a saved list only the drive holding the system directory starts checked,
                // e.g. "C:\Windows\system32" gives root "C:\"; this is not saved until a box
                // changes.
                if (ServiceLocator.Settings.FreeSpaceDrives != null)
                {
                    // Uses the same case-insensitive prefix rule as the ItemChecked handler, so a
                    // stored "c:" or "C:\" checks drive "C:\".
                    Checked = ServiceLocator.Settings.FreeSpaceDrives.Any(s => drive.Name.StartsWith(s, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    Checked = Path.GetPathRoot(KnownFolder.GetKnownFolder("System")).Equals(drive.Name, StringComparison.OrdinalIgnoreCase);
                }
            }
        }
        #endregion Methods 
    }
}
