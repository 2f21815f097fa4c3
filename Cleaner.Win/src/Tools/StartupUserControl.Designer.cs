namespace Cleaner.Win.Tools {
    partial class StartupUserControl {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.LocationColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.StartupListView = new Cleaner.Win.Controls.CleanerListView();
            this.NameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.PublisherColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.CommandColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.TopTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.ActivateButton = new Cleaner.Win.Controls.CleanerButton();
            this.DeleteEntryButton = new Cleaner.Win.Controls.CleanerButton();
            this.DeactivateButton = new Cleaner.Win.Controls.CleanerButton();
            this.TopTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // LocationColumnHeader
            // 
            this.LocationColumnHeader.Text = "Location";
            // 
            // StartupListView
            // 
            this.StartupListView.CheckBoxes = true;
            this.StartupListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameColumnHeader,
            this.PublisherColumnHeader,
            this.CommandColumnHeader,
            this.LocationColumnHeader});
            this.StartupListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StartupListView.FullRowSelect = true;
            this.StartupListView.HideSelection = false;
            this.StartupListView.Location = new System.Drawing.Point(0, 26);
            this.StartupListView.Name = "StartupListView";
            this.StartupListView.ShowItemToolTips = true;
            this.StartupListView.Size = new System.Drawing.Size(838, 508);
            this.StartupListView.TabIndex = 5;
            this.StartupListView.UseCompatibleStateImageBehavior = false;
            this.StartupListView.View = System.Windows.Forms.View.Details;
            // 
            // NameColumnHeader
            // 
            this.NameColumnHeader.Text = "Name";
            // 
            // PublisherColumnHeader
            // 
            this.PublisherColumnHeader.Text = "Publisher";
            // 
            // CommandColumnHeader
            // 
            this.CommandColumnHeader.Text = "Command";
            // 
            // TopTableLayoutPanel
            // 
            this.TopTableLayoutPanel.AutoSize = true;
            this.TopTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.TopTableLayoutPanel.ColumnCount = 3;
            this.TopTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TopTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TopTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TopTableLayoutPanel.Controls.Add(this.ActivateButton, 0, 0);
            this.TopTableLayoutPanel.Controls.Add(this.DeleteEntryButton, 2, 0);
            this.TopTableLayoutPanel.Controls.Add(this.DeactivateButton, 1, 0);
            this.TopTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.TopTableLayoutPanel.Name = "TopTableLayoutPanel";
            this.TopTableLayoutPanel.RowCount = 1;
            this.TopTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TopTableLayoutPanel.Size = new System.Drawing.Size(838, 26);
            this.TopTableLayoutPanel.TabIndex = 6;
            // 
            // ActivateButton
            // 
            this.ActivateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ActivateButton.AutoSize = true;
            this.ActivateButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ActivateButton.Enabled = false;
            this.ActivateButton.Location = new System.Drawing.Point(0, 0);
            this.ActivateButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.ActivateButton.MinimumSize = new System.Drawing.Size(75, 23);
            this.ActivateButton.Name = "ActivateButton";
            this.ActivateButton.Size = new System.Drawing.Size(87, 23);
            this.ActivateButton.TabIndex = 0;
            this.ActivateButton.Text = "ActivateButton";
            this.ActivateButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.ActivateButton.TextKey = "ActivateButton";
            this.ActivateButton.UseVisualStyleBackColor = true;
            // 
            // DeleteEntryButton
            // 
            this.DeleteEntryButton.AutoSize = true;
            this.DeleteEntryButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DeleteEntryButton.Location = new System.Drawing.Point(193, 0);
            this.DeleteEntryButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.DeleteEntryButton.MinimumSize = new System.Drawing.Size(75, 23);
            this.DeleteEntryButton.Name = "DeleteEntryButton";
            this.DeleteEntryButton.Size = new System.Drawing.Size(103, 23);
            this.DeleteEntryButton.TabIndex = 2;
            this.DeleteEntryButton.Text = "DeleteEntryButton";
            this.DeleteEntryButton.TextKey = "DeleteEntryButton";
            this.DeleteEntryButton.UseVisualStyleBackColor = true;
            // 
            // DeactivateButton
            // 
            this.DeactivateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DeactivateButton.AutoSize = true;
            this.DeactivateButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.DeactivateButton.Enabled = false;
            this.DeactivateButton.Location = new System.Drawing.Point(90, 0);
            this.DeactivateButton.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.DeactivateButton.MinimumSize = new System.Drawing.Size(75, 23);
            this.DeactivateButton.Name = "DeactivateButton";
            this.DeactivateButton.Size = new System.Drawing.Size(100, 23);
            this.DeactivateButton.TabIndex = 1;
            this.DeactivateButton.Text = "DeactivateButton";
            this.DeactivateButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.DeactivateButton.TextKey = "DeactivateButton";
            this.DeactivateButton.UseVisualStyleBackColor = true;
            // 
            // StartupUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Controls.Add(this.StartupListView);
            this.Controls.Add(this.TopTableLayoutPanel);
            this.Name = "StartupUserControl";
            this.Size = new System.Drawing.Size(838, 534);
            this.TopTableLayoutPanel.ResumeLayout(false);
            this.TopTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ColumnHeader LocationColumnHeader;
        private Cleaner.Win.Controls.CleanerListView StartupListView;
        private System.Windows.Forms.ColumnHeader NameColumnHeader;
        private System.Windows.Forms.ColumnHeader PublisherColumnHeader;
        private System.Windows.Forms.ColumnHeader CommandColumnHeader;
        private System.Windows.Forms.TableLayoutPanel TopTableLayoutPanel;
        private Controls.CleanerButton ActivateButton;
        private Controls.CleanerButton DeleteEntryButton;
        private Controls.CleanerButton DeactivateButton;
    }
}
