namespace Cleaner.Win.Tools
{
    partial class RestoreUserControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.RestoreListView = new Cleaner.Win.Controls.CleanerListView();
            this.DateColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.DescriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.TopTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.DeleteEntryButton = new Cleaner.Win.Controls.CleanerButton();
            this.TopTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // RestoreListView
            // 
            this.RestoreListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.DateColumnHeader,
            this.DescriptionColumnHeader});
            this.RestoreListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RestoreListView.FullRowSelect = true;
            this.RestoreListView.HideSelection = false;
            this.RestoreListView.Location = new System.Drawing.Point(0, 28);
            this.RestoreListView.Name = "RestoreListView";
            this.RestoreListView.ShowItemToolTips = true;
            this.RestoreListView.Size = new System.Drawing.Size(843, 527);
            this.RestoreListView.TabIndex = 3;
            this.RestoreListView.UseCompatibleStateImageBehavior = false;
            this.RestoreListView.View = System.Windows.Forms.View.Details;
            // 
            // DateColumnHeader
            // 
            this.DateColumnHeader.Text = "Date";
            // 
            // DescriptionColumnHeader
            // 
            this.DescriptionColumnHeader.Text = "Description";
            // 
            // TopTableLayoutPanel
            // 
            this.TopTableLayoutPanel.AutoSize = true;
            this.TopTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TopTableLayoutPanel.ColumnCount = 3;
            this.TopTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TopTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TopTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TopTableLayoutPanel.Controls.Add(this.DeleteEntryButton, 1, 0);
            this.TopTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.TopTableLayoutPanel.Name = "TopTableLayoutPanel";
            this.TopTableLayoutPanel.RowCount = 1;
            this.TopTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TopTableLayoutPanel.Size = new System.Drawing.Size(843, 28);
            this.TopTableLayoutPanel.TabIndex = 4;
            // 
            // DeleteEntryButton
            // 
            this.DeleteEntryButton.AutoSize = true;
            this.DeleteEntryButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DeleteEntryButton.Enabled = false;
            this.DeleteEntryButton.Location = new System.Drawing.Point(0, 0);
            this.DeleteEntryButton.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.DeleteEntryButton.MinimumSize = new System.Drawing.Size(75, 23);
            this.DeleteEntryButton.Name = "DeleteEntryButton";
            this.DeleteEntryButton.Size = new System.Drawing.Size(113, 25);
            this.DeleteEntryButton.TabIndex = 3;
            this.DeleteEntryButton.Text = "DeleteEntryButton";
            this.DeleteEntryButton.TextKey = "DeleteEntryButton";
            this.DeleteEntryButton.UseVisualStyleBackColor = true;
            // 
            // RestoreUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Controls.Add(this.RestoreListView);
            this.Controls.Add(this.TopTableLayoutPanel);
            this.Name = "RestoreUserControl";
            this.Size = new System.Drawing.Size(843, 555);
            this.TopTableLayoutPanel.ResumeLayout(false);
            this.TopTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Cleaner.Win.Controls.CleanerListView RestoreListView;
        private System.Windows.Forms.ColumnHeader DescriptionColumnHeader;
        private System.Windows.Forms.ColumnHeader DateColumnHeader;
        private System.Windows.Forms.TableLayoutPanel TopTableLayoutPanel;
        private Cleaner.Win.Controls.CleanerButton DeleteEntryButton;
    }
}
