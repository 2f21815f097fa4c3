using Cleaner.Win.Controls;

namespace Cleaner.Win.Options
{
    partial class OptionsUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl OptionsTabControl;
        private System.Windows.Forms.TabPage SettingsTabPage;
        private SettingsUserControl SettingsUserControl;
        private System.Windows.Forms.TabPage IgnoreTabPage;
        private IgnoreUserControl IgnoreUserControl;
        private System.Windows.Forms.TabPage CustomFilesTabPage;
        private CustomFilesUserControl CustomFilesUserControl;

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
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
            this.OptionsTabControl = new System.Windows.Forms.TabControl();
            this.SettingsTabPage = new System.Windows.Forms.TabPage();
            this.SettingsUserControl = new SettingsUserControl();
            this.IgnoreTabPage = new System.Windows.Forms.TabPage();
            this.IgnoreUserControl = new IgnoreUserControl();
            this.CustomFilesTabPage = new System.Windows.Forms.TabPage();
            this.CustomFilesUserControl = new CustomFilesUserControl();
            this.OptionsTabControl.SuspendLayout();
            this.SettingsTabPage.SuspendLayout();
            this.IgnoreTabPage.SuspendLayout();
            this.CustomFilesTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // OptionsTabControl
            // 
            this.OptionsTabControl.Controls.Add(this.SettingsTabPage);
            this.OptionsTabControl.Controls.Add(this.IgnoreTabPage);
            this.OptionsTabControl.Controls.Add(this.CustomFilesTabPage);
            this.OptionsTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OptionsTabControl.Location = new System.Drawing.Point(0, 0);
            this.OptionsTabControl.Name = "OptionsTabControl";
            this.OptionsTabControl.Padding = new System.Drawing.Point(6, 5);
            this.OptionsTabControl.SelectedIndex = 0;
            this.OptionsTabControl.Size = new System.Drawing.Size(696, 495);
            this.OptionsTabControl.TabIndex = 0;
            // 
            // SettingsTabPage
            // 
            this.SettingsTabPage.Controls.Add(this.SettingsUserControl);
            this.SettingsTabPage.Location = new System.Drawing.Point(4, 26);
            this.SettingsTabPage.Name = "SettingsTabPage";
            this.SettingsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.SettingsTabPage.Size = new System.Drawing.Size(688, 465);
            this.SettingsTabPage.TabIndex = 0;
            this.SettingsTabPage.Text = "Settings";
            this.SettingsTabPage.UseVisualStyleBackColor = true;
            // 
            // SettingsUserControl
            // 
            this.SettingsUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SettingsUserControl.Location = new System.Drawing.Point(3, 3);
            this.SettingsUserControl.Name = "SettingsUserControl";
            this.SettingsUserControl.Size = new System.Drawing.Size(682, 459);
            this.SettingsUserControl.TabIndex = 0;
            // 
            // IgnoreTabPage
            // 
            this.IgnoreTabPage.Controls.Add(this.IgnoreUserControl);
            this.IgnoreTabPage.Location = new System.Drawing.Point(4, 26);
            this.IgnoreTabPage.Name = "IgnoreTabPage";
            this.IgnoreTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.IgnoreTabPage.Size = new System.Drawing.Size(688, 465);
            this.IgnoreTabPage.TabIndex = 1;
            this.IgnoreTabPage.Text = "Ignore";
            this.IgnoreTabPage.UseVisualStyleBackColor = true;
            // 
            // IgnoreUserControl
            // 
            this.IgnoreUserControl.ChangeMenuItem = null;
            this.IgnoreUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IgnoreUserControl.Location = new System.Drawing.Point(3, 3);
            this.IgnoreUserControl.Name = "IgnoreUserControl";
            this.IgnoreUserControl.RemoveMenuItem = null;
            this.IgnoreUserControl.Size = new System.Drawing.Size(682, 459);
            this.IgnoreUserControl.TabIndex = 0;
            // 
            // CustomFilesTabPage
            // 
            this.CustomFilesTabPage.Controls.Add(this.CustomFilesUserControl);
            this.CustomFilesTabPage.Location = new System.Drawing.Point(4, 26);
            this.CustomFilesTabPage.Name = "CustomFilesTabPage";
            this.CustomFilesTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.CustomFilesTabPage.Size = new System.Drawing.Size(688, 465);
            this.CustomFilesTabPage.TabIndex = 2;
            this.CustomFilesTabPage.Text = "Custom Files";
            this.CustomFilesTabPage.UseVisualStyleBackColor = true;
            // 
            // CustomFilesUserControl
            // 
            this.CustomFilesUserControl.ChangeMenuItem = null;
            this.CustomFilesUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CustomFilesUserControl.Location = new System.Drawing.Point(3, 3);
            this.CustomFilesUserControl.Name = "CustomFilesUserControl";
            this.CustomFilesUserControl.RemoveMenuItem = null;
            this.CustomFilesUserControl.Size = new System.Drawing.Size(682, 459);
            this.CustomFilesUserControl.TabIndex = 0;
            // 
            // OptionsUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Controls.Add(this.OptionsTabControl);
            this.Name = "OptionsUserControl";
            this.Size = new System.Drawing.Size(696, 495);
            this.OptionsTabControl.ResumeLayout(false);
            this.SettingsTabPage.ResumeLayout(false);
            this.IgnoreTabPage.ResumeLayout(false);
            this.CustomFilesTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
