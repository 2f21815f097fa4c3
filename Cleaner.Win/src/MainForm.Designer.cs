namespace Cleaner.Win
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Controls.CleanerLabel LogoLabel;
        private Controls.CleanerLabel OSLabel;
        private Controls.CleanerLabel HardwareLabel;
        private System.Windows.Forms.TabControl MainTabControl;
        private System.Windows.Forms.TabPage CleanerTabPage;
        private Cleaner.Win.Clean.CleanUserControl CleanerUserControl;
        private System.Windows.Forms.TabPage OptionsTabPage;
        private Cleaner.Win.Options.OptionsUserControl OptionsUserControl;
        private System.Windows.Forms.TabPage ToolsTabPage;
        private Cleaner.Win.Tools.ToolsUserControl ToolsUserControl;
        private System.Windows.Forms.TableLayoutPanel SystemInfoTableLayoutPanel;
        private Controls.CleanerLabel VersionLabel;
        private Controls.CleanerLabel LikeLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            this.LogoLabel = new Cleaner.Win.Controls.CleanerLabel();
            this.OSLabel = new Cleaner.Win.Controls.CleanerLabel();
            this.HardwareLabel = new Cleaner.Win.Controls.CleanerLabel();
            this.MainTabControl = new System.Windows.Forms.TabControl();
            this.CleanerTabPage = new System.Windows.Forms.TabPage();
            this.CleanerUserControl = new Cleaner.Win.Clean.CleanUserControl();
            this.ToolsTabPage = new System.Windows.Forms.TabPage();
            this.ToolsUserControl = new Cleaner.Win.Tools.ToolsUserControl();
            this.OptionsTabPage = new System.Windows.Forms.TabPage();
            this.OptionsUserControl = new Cleaner.Win.Options.OptionsUserControl();
            this.SystemInfoTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.LikeLabel = new Cleaner.Win.Controls.CleanerLabel();
            this.VersionLabel = new Cleaner.Win.Controls.CleanerLabel();
            this.MainTabControl.SuspendLayout();
            this.CleanerTabPage.SuspendLayout();
            this.ToolsTabPage.SuspendLayout();
            this.OptionsTabPage.SuspendLayout();
            this.SystemInfoTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // LogoLabel
            // 
            this.LogoLabel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.LogoLabel.Location = new System.Drawing.Point(9, 7);
            this.LogoLabel.Margin = new System.Windows.Forms.Padding(0);
            this.LogoLabel.Name = "LogoLabel";
            this.LogoLabel.Size = new System.Drawing.Size(171, 64);
            this.LogoLabel.TabIndex = 0;
            // 
            // OSLabel
            // 
            this.OSLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.OSLabel.AutoSize = true;
            this.OSLabel.Location = new System.Drawing.Point(34, 0);
            this.OSLabel.Name = "OSLabel";
            this.OSLabel.Size = new System.Drawing.Size(22, 13);
            this.OSLabel.TabIndex = 3;
            this.OSLabel.Text = "OS";
            this.OSLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HardwareLabel
            // 
            this.HardwareLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.HardwareLabel.AutoSize = true;
            this.HardwareLabel.Location = new System.Drawing.Point(3, 13);
            this.HardwareLabel.Name = "HardwareLabel";
            this.HardwareLabel.Size = new System.Drawing.Size(53, 13);
            this.HardwareLabel.TabIndex = 4;
            this.HardwareLabel.Text = "Hardware";
            this.HardwareLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // MainTabControl
            // 
            this.MainTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MainTabControl.Controls.Add(this.CleanerTabPage);
            this.MainTabControl.Controls.Add(this.ToolsTabPage);
            this.MainTabControl.Controls.Add(this.OptionsTabPage);
            this.MainTabControl.Location = new System.Drawing.Point(13, 77);
            this.MainTabControl.Name = "MainTabControl";
            this.MainTabControl.Padding = new System.Drawing.Point(6, 5);
            this.MainTabControl.SelectedIndex = 0;
            this.MainTabControl.Size = new System.Drawing.Size(759, 473);
            this.MainTabControl.TabIndex = 5;
            // 
            // CleanerTabPage
            // 
            this.CleanerTabPage.Controls.Add(this.CleanerUserControl);
            this.CleanerTabPage.Location = new System.Drawing.Point(4, 26);
            this.CleanerTabPage.Name = "CleanerTabPage";
            this.CleanerTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.CleanerTabPage.Size = new System.Drawing.Size(751, 443);
            this.CleanerTabPage.TabIndex = 0;
            this.CleanerTabPage.Text = "Cleaner";
            this.CleanerTabPage.UseVisualStyleBackColor = true;
            // 
            // CleanerUserControl
            // 
            this.CleanerUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CleanerUserControl.Location = new System.Drawing.Point(3, 3);
            this.CleanerUserControl.Name = "CleanerUserControl";
            this.CleanerUserControl.Size = new System.Drawing.Size(745, 437);
            this.CleanerUserControl.TabIndex = 0;
            this.CleanerUserControl.Visible = false;
            // 
            // ToolsTabPage
            // 
            this.ToolsTabPage.Controls.Add(this.ToolsUserControl);
            this.ToolsTabPage.Location = new System.Drawing.Point(4, 26);
            this.ToolsTabPage.Name = "ToolsTabPage";
            this.ToolsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.ToolsTabPage.Size = new System.Drawing.Size(751, 443);
            this.ToolsTabPage.TabIndex = 2;
            this.ToolsTabPage.Text = "Tools";
            this.ToolsTabPage.UseVisualStyleBackColor = true;
            // 
            // ToolsUserControl
            // 
            this.ToolsUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ToolsUserControl.Location = new System.Drawing.Point(3, 3);
            this.ToolsUserControl.Name = "ToolsUserControl";
            this.ToolsUserControl.Size = new System.Drawing.Size(186, 64);
            this.ToolsUserControl.TabIndex = 0;
            // 
            // OptionsTabPage
            // 
            this.OptionsTabPage.Controls.Add(this.OptionsUserControl);
            this.OptionsTabPage.Location = new System.Drawing.Point(4, 26);
            this.OptionsTabPage.Name = "OptionsTabPage";
            this.OptionsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.OptionsTabPage.Size = new System.Drawing.Size(751, 443);
            this.OptionsTabPage.TabIndex = 1;
            this.OptionsTabPage.Text = "Options";
            this.OptionsTabPage.UseVisualStyleBackColor = true;
            // 
            // OptionsUserControl
            // 
            this.OptionsUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OptionsUserControl.Location = new System.Drawing.Point(3, 3);
            this.OptionsUserControl.Name = "OptionsUserControl";
            this.OptionsUserControl.Size = new System.Drawing.Size(186, 64);
            this.OptionsUserControl.TabIndex = 0;
            // 
            // SystemInfoTableLayoutPanel
            // 
            this.SystemInfoTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SystemInfoTableLayoutPanel.AutoSize = true;
            this.SystemInfoTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.SystemInfoTableLayoutPanel.ColumnCount = 1;
            this.SystemInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.SystemInfoTableLayoutPanel.Controls.Add(this.LikeLabel, 0, 3);
            this.SystemInfoTableLayoutPanel.Controls.Add(this.OSLabel, 0, 0);
            this.SystemInfoTableLayoutPanel.Controls.Add(this.HardwareLabel, 0, 1);
            this.SystemInfoTableLayoutPanel.Controls.Add(this.VersionLabel, 0, 2);
            this.SystemInfoTableLayoutPanel.Location = new System.Drawing.Point(713, 12);
            this.SystemInfoTableLayoutPanel.Name = "SystemInfoTableLayoutPanel";
            this.SystemInfoTableLayoutPanel.RowCount = 4;
            this.SystemInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.SystemInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.SystemInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.SystemInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.SystemInfoTableLayoutPanel.Size = new System.Drawing.Size(59, 66);
            this.SystemInfoTableLayoutPanel.TabIndex = 6;
            // 
            // LikeLabel
            // 
            this.LikeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.LikeLabel.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.LikeLabel.Location = new System.Drawing.Point(5, 42);
            this.LikeLabel.Margin = new System.Windows.Forms.Padding(3, 3, 6, 0);
            this.LikeLabel.Name = "LikeLabel";
            this.LikeLabel.Size = new System.Drawing.Size(52, 26);
            this.LikeLabel.TabIndex = 7;
            // 
            // VersionLabel
            // 
            this.VersionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.VersionLabel.AutoSize = true;
            this.VersionLabel.Location = new System.Drawing.Point(14, 26);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(42, 13);
            this.VersionLabel.TabIndex = 5;
            this.VersionLabel.Text = "Version";
            this.VersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.SystemInfoTableLayoutPanel);
            this.Controls.Add(this.MainTabControl);
            this.Controls.Add(this.LogoLabel);
            this.Name = "MainForm";
            this.MainTabControl.ResumeLayout(false);
            this.CleanerTabPage.ResumeLayout(false);
            this.ToolsTabPage.ResumeLayout(false);
            this.OptionsTabPage.ResumeLayout(false);
            this.SystemInfoTableLayoutPanel.ResumeLayout(false);
            this.SystemInfoTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
