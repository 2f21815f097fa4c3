namespace Cleaner.Win.Tools
{
    partial class ToolsUserControl
    {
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ToolsTabControl = new System.Windows.Forms.TabControl();
            this.UninstallTabPage = new System.Windows.Forms.TabPage();
            this.UninstallUserControl = new Cleaner.Win.Tools.UninstallUserControl();
            this.StartupTabPage = new System.Windows.Forms.TabPage();
            this.StartupUserControl = new Cleaner.Win.Tools.StartupUserControl();
            this.RestoreTabPage = new System.Windows.Forms.TabPage();
            this.RestoreUserControl = new Cleaner.Win.Tools.RestoreUserControl();
            this.ToolsTabControl.SuspendLayout();
            this.UninstallTabPage.SuspendLayout();
            this.StartupTabPage.SuspendLayout();
            this.RestoreTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // ToolsTabControl
            // 
            this.ToolsTabControl.Controls.Add(this.UninstallTabPage);
            this.ToolsTabControl.Controls.Add(this.StartupTabPage);
            this.ToolsTabControl.Controls.Add(this.RestoreTabPage);
            this.ToolsTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ToolsTabControl.Location = new System.Drawing.Point(0, 0);
            this.ToolsTabControl.Name = "ToolsTabControl";
            this.ToolsTabControl.Padding = new System.Drawing.Point(6, 5);
            this.ToolsTabControl.SelectedIndex = 0;
            this.ToolsTabControl.Size = new System.Drawing.Size(823, 540);
            this.ToolsTabControl.TabIndex = 0;
            // 
            // UninstallTabPage
            // 
            this.UninstallTabPage.Controls.Add(this.UninstallUserControl);
            this.UninstallTabPage.Location = new System.Drawing.Point(4, 26);
            this.UninstallTabPage.Name = "UninstallTabPage";
            this.UninstallTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.UninstallTabPage.Size = new System.Drawing.Size(815, 510);
            this.UninstallTabPage.TabIndex = 0;
            this.UninstallTabPage.Text = "Uninstall";
            this.UninstallTabPage.UseVisualStyleBackColor = true;
            // 
            // UninstallUserControl
            // 
            this.UninstallUserControl.AllProducts = null;
            this.UninstallUserControl.DeleteMenuItem = null;
            this.UninstallUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UninstallUserControl.Location = new System.Drawing.Point(3, 3);
            this.UninstallUserControl.Name = "UninstallUserControl";
            this.UninstallUserControl.Products = null;
            this.UninstallUserControl.Size = new System.Drawing.Size(809, 504);
            this.UninstallUserControl.Sorter = null;
            this.UninstallUserControl.TabIndex = 0;
            this.UninstallUserControl.UninstallMenuItem = null;
            // 
            // StartupTabPage
            // 
            this.StartupTabPage.Controls.Add(this.StartupUserControl);
            this.StartupTabPage.Location = new System.Drawing.Point(4, 26);
            this.StartupTabPage.Name = "StartupTabPage";
            this.StartupTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.StartupTabPage.Size = new System.Drawing.Size(815, 510);
            this.StartupTabPage.TabIndex = 1;
            this.StartupTabPage.Text = "Startup";
            this.StartupTabPage.UseVisualStyleBackColor = true;
            // 
            // StartupUserControl
            // 
            this.StartupUserControl.ActivateMenuItem = null;
            this.StartupUserControl.DeactivateMenuItem = null;
            this.StartupUserControl.DeleteMenuItem = null;
            this.StartupUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StartupUserControl.Location = new System.Drawing.Point(3, 3);
            this.StartupUserControl.Name = "StartupUserControl";
            this.StartupUserControl.Size = new System.Drawing.Size(809, 504);
            this.StartupUserControl.TabIndex = 0;
            // 
            // RestoreTabPage
            // 
            this.RestoreTabPage.Controls.Add(this.RestoreUserControl);
            this.RestoreTabPage.Location = new System.Drawing.Point(4, 26);
            this.RestoreTabPage.Name = "RestoreTabPage";
            this.RestoreTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.RestoreTabPage.Size = new System.Drawing.Size(815, 510);
            this.RestoreTabPage.TabIndex = 2;
            this.RestoreTabPage.Text = "System Restore";
            this.RestoreTabPage.UseVisualStyleBackColor = true;
            // 
            // RestoreUserControl
            // 
            this.RestoreUserControl.DeleteMenuItem = null;
            this.RestoreUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RestoreUserControl.Location = new System.Drawing.Point(3, 3);
            this.RestoreUserControl.Name = "RestoreUserControl";
            this.RestoreUserControl.Size = new System.Drawing.Size(809, 504);
            this.RestoreUserControl.TabIndex = 0;
            // 
            // ToolsUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Controls.Add(this.ToolsTabControl);
            this.Name = "ToolsUserControl";
            this.Size = new System.Drawing.Size(823, 540);
            this.ToolsTabControl.ResumeLayout(false);
            this.UninstallTabPage.ResumeLayout(false);
            this.StartupTabPage.ResumeLayout(false);
            this.RestoreTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl ToolsTabControl;
        private System.Windows.Forms.TabPage UninstallTabPage;
        private UninstallUserControl UninstallUserControl;
        private System.Windows.Forms.TabPage StartupTabPage;
        private StartupUserControl StartupUserControl;
        private System.Windows.Forms.TabPage RestoreTabPage;
        private RestoreUserControl RestoreUserControl;
    }
}
