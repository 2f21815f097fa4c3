/*
 * A modal dialog that collects a path and an optional minimum age. The path can be typed or picked
 * with a file or folder browser. The caller can pre-fill Item and Age before showing the dialog
 * and reads them back after it closes. When the dialog closes with OK, the FormClosing handler
 * checks that the path is absolute. If ValidateSafePath is set, it also rejects unsafe known
 * folders. A failed check cancels the close and shows a message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Win.Controls;

namespace Cleaner.Win.Options
{
    public class AddChangeIgnoreForm : Controls.CleanerForm
    {
        private IContainer components;
        private TextBox FileTextBox;
        private FlowLayoutPanel OkCancelFlowLayoutPanel;
        private CleanerButton OKButton;
        private CleanerButton AbortButton;
        private FolderBrowserDialog FolderBrowserDialog;
        private OpenFileDialog OpenFileDialog;
        private FlowLayoutPanel BrowseFlowLayoutPanel;
        private CleanerButton FileBrowserButton;
        private CleanerButton FolderBrowserButton;
        private NumericUpDown AgeNumericUpDown;
        private CleanerLabel AgeLabel;

        public AddChangeIgnoreForm(bool dontShowAge = false)
        {
            InitializeComponent();
            // All wiring depends on ServiceLocator.Running; without it the form has no browse
            // handlers, no localized title and no close-time validation.
            if (ServiceLocator.Running)
            {
                if (dontShowAge)
                {
                    AgeLabel.Visible = false;
                    AgeNumericUpDown.Visible = false;
                    // Shrinks the form by 25 pixels to close the gap left by the hidden age row.
                    Height -= 25;
                }

                Text = ServiceLocator.CultureManager.GetString("IgnoreTitle");
                FolderBrowserButton.Click += FolderBrowserButton_Click;
                FileBrowserButton.Click += FileBrowserButton_Click;
                FolderBrowserDialog.Description = ServiceLocator.CultureManager.GetString("FolderBrowserDescription");
                FormClosing += AddChangeIgnoreForm_FormClosing;
            }
        }

        private void AddChangeIgnoreForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close is validated; any other DialogResult lets the form close without
            // checks.
            if (DialogResult == DialogResult.OK)
            {
                if (!FileHelper.IsValidAbsolutePath(Item))
                {
                    Helpers.MessageBoxEx.Show(this.FindForm(), ServiceLocator.CultureManager.GetString("InvalidPathMessage"),
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // Cancelling keeps the dialog open with the rejected text so the user can
                    // correct it; the return skips the unsafe-path check.
                    e.Cancel = true;
                    return;
                }

                if (ValidateSafePath && KnownFolder.IsUnsafePath(Item))
                {
                    Helpers.MessageBoxEx.Show(this.FindForm(), ServiceLocator.CultureManager.GetString("UnsafePathMessage"),
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Set by the caller before showing the dialog to turn on the KnownFolder.IsUnsafePath
        /// check at OK.
        /// </summary>
        public bool ValidateSafePath { get; set; }

        private void FileBrowserButton_Click(object sender, EventArgs e)
        {
            if (OpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                Item = OpenFileDialog.FileName;
            }
        }

        private void FolderBrowserButton_Click(object sender, EventArgs e)
        {
            if (FolderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // If reading SelectedPath fails, the error is logged and reported, and Item keeps
                // its previous text.
                try
                {
                    Item = FolderBrowserDialog.SelectedPath;
                }
                catch (Exception ex)
                {
                    ServiceLocator.Log.Error("Error getting SelectedPath from FolderBrowserDialog: {0}", ex);
                    Helpers.MessageBoxEx.Show(this.FindForm(), ServiceLocator.CultureManager.GetString("InvalidPathMessage"),
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        public string Item
        {
            get => FileTextBox.Text;
            set { FileTextBox.Text = value; }
        }

        public int Age
        {
            get => (int) AgeNumericUpDown.Value;
            // NumericUpDown throws ArgumentOutOfRangeException for values outside 0 to 999999, the
            // default minimum and the maximum set below.
            set { AgeNumericUpDown.Value = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OKButton and AbortButton carry DialogResult values and serve as AcceptButton and
        /// CancelButton, so Enter and Escape also close the dialog through FormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            FileTextBox = new TextBox();
            OkCancelFlowLayoutPanel = new FlowLayoutPanel();
            OKButton = new CleanerButton();
            AbortButton = new CleanerButton();
            FolderBrowserDialog = new FolderBrowserDialog();
            OpenFileDialog = new OpenFileDialog();
            BrowseFlowLayoutPanel = new FlowLayoutPanel();
            FileBrowserButton = new CleanerButton();
            FolderBrowserButton = new CleanerButton();
            AgeNumericUpDown = new NumericUpDown();
            AgeLabel = new CleanerLabel();
            OkCancelFlowLayoutPanel.SuspendLayout();
            BrowseFlowLayoutPanel.SuspendLayout();
            ((ISupportInitialize) AgeNumericUpDown).BeginInit();
            SuspendLayout();

            // FileTextBox
            FileTextBox.Location = new Point(13, 13);
            FileTextBox.Name = "FileTextBox";
            FileTextBox.Size = new Size(606, 23);
            FileTextBox.TabIndex = 0;

            // OkCancelFlowLayoutPanel
            OkCancelFlowLayoutPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            OkCancelFlowLayoutPanel.AutoSize = true;
            OkCancelFlowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            OkCancelFlowLayoutPanel.Controls.Add(OKButton);
            OkCancelFlowLayoutPanel.Controls.Add(AbortButton);
            OkCancelFlowLayoutPanel.Location = new Point(466, 71);
            OkCancelFlowLayoutPanel.Margin = new Padding(0);
            OkCancelFlowLayoutPanel.Name = "OkCancelFlowLayoutPanel";
            OkCancelFlowLayoutPanel.Size = new Size(153, 25);
            OkCancelFlowLayoutPanel.TabIndex = 4;

            // OKButton
            OKButton.AutoSize = true;
            OKButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            OKButton.DialogResult = DialogResult.OK;
            OKButton.Location = new Point(0, 0);
            OKButton.Margin = new Padding(0);
            OKButton.MinimumSize = new Size(75, 23);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(75, 25);
            OKButton.TabIndex = 0;
            OKButton.Text = "OK";
            OKButton.TextKey = "OK";
            OKButton.UseVisualStyleBackColor = true;

            // AbortButton
            AbortButton.AutoSize = true;
            AbortButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AbortButton.DialogResult = DialogResult.Cancel;
            AbortButton.Location = new Point(78, 0);
            AbortButton.Margin = new Padding(3, 0, 0, 0);
            AbortButton.MinimumSize = new Size(75, 23);
            AbortButton.Name = "AbortButton";
            AbortButton.Size = new Size(75, 25);
            AbortButton.TabIndex = 1;
            AbortButton.Text = "Cancel";
            AbortButton.TextKey = "Cancel";
            AbortButton.UseVisualStyleBackColor = true;

            // FolderBrowserDialog
            FolderBrowserDialog.ShowNewFolderButton = false;

            // OpenFileDialog
            OpenFileDialog.AddExtension = false;
            OpenFileDialog.SupportMultiDottedExtensions = true;
            OpenFileDialog.ValidateNames = false;

            // BrowseFlowLayoutPanel
            BrowseFlowLayoutPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            BrowseFlowLayoutPanel.AutoSize = true;
            BrowseFlowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BrowseFlowLayoutPanel.Controls.Add(FileBrowserButton);
            BrowseFlowLayoutPanel.Controls.Add(FolderBrowserButton);
            BrowseFlowLayoutPanel.Location = new Point(13, 71);
            BrowseFlowLayoutPanel.Margin = new Padding(0);
            BrowseFlowLayoutPanel.Name = "BrowseFlowLayoutPanel";
            BrowseFlowLayoutPanel.Size = new Size(198, 25);
            BrowseFlowLayoutPanel.TabIndex = 3;

            // FileBrowserButton
            FileBrowserButton.AutoSize = true;
            FileBrowserButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FileBrowserButton.Location = new Point(0, 0);
            FileBrowserButton.Margin = new Padding(0);
            FileBrowserButton.MinimumSize = new Size(75, 23);
            FileBrowserButton.Name = "FileBrowserButton";
            FileBrowserButton.Size = new Size(90, 25);
            FileBrowserButton.TabIndex = 1;
            FileBrowserButton.Text = "BrowseForFile";
            FileBrowserButton.TextKey = "BrowseForFile";
            FileBrowserButton.UseVisualStyleBackColor = true;

            // FolderBrowserButton
            FolderBrowserButton.AutoSize = true;
            FolderBrowserButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FolderBrowserButton.Location = new Point(93, 0);
            FolderBrowserButton.Margin = new Padding(3, 0, 0, 0);
            FolderBrowserButton.MinimumSize = new Size(75, 23);
            FolderBrowserButton.Name = "FolderBrowserButton";
            FolderBrowserButton.Size = new Size(105, 25);
            FolderBrowserButton.TabIndex = 1;
            FolderBrowserButton.Text = "BrowseForFolder";
            FolderBrowserButton.TextKey = "BrowseForFolder";
            FolderBrowserButton.UseVisualStyleBackColor = true;

            // AgeNumericUpDown
            AgeNumericUpDown.Location = new Point(13, 42);
            AgeNumericUpDown.Maximum = 999999;
            AgeNumericUpDown.Name = "AgeNumericUpDown";
            AgeNumericUpDown.Size = new Size(51, 23);
            AgeNumericUpDown.TabIndex = 1;
            AgeNumericUpDown.TextAlign = HorizontalAlignment.Right;

            // AgeLabel
            AgeLabel.AutoSize = true;
            AgeLabel.Location = new Point(70, 44);
            AgeLabel.Name = "AgeLabel";
            AgeLabel.Size = new Size(81, 15);
            AgeLabel.TabIndex = 2;
            AgeLabel.Text = "MinimumAge";
            AgeLabel.TextKey = "MinimumAge";

            // AddChangeIgnoreForm
            AcceptButton = OKButton;
            AutoScaleDimensions = new SizeF(96f, 96f);
            CancelButton = AbortButton;
            ClientSize = new Size(631, 105);
            Controls.Add(AgeLabel);
            Controls.Add(AgeNumericUpDown);
            Controls.Add(BrowseFlowLayoutPanel);
            Controls.Add(OkCancelFlowLayoutPanel);
            Controls.Add(FileTextBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddChangeIgnoreForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "AddChangeIgnoreForm";
            OkCancelFlowLayoutPanel.ResumeLayout(false);
            OkCancelFlowLayoutPanel.PerformLayout();
            BrowseFlowLayoutPanel.ResumeLayout(false);
            BrowseFlowLayoutPanel.PerformLayout();
            ((ISupportInitialize) AgeNumericUpDown).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
