using Cleaner.Win.Controls;

namespace Cleaner.Win.Options
{
    partial class IgnoreUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private CleanerListView IgnoreListView;
        private System.Windows.Forms.ColumnHeader ItemColumnHeader;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel ButtonBarFlowLayoutPanel;
        private CleanerButton RemoveButton;
        private CleanerButton ChangeButton;
        private CleanerButton AddButton;

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            // The settings outlive this page, so it stops listening to them.
            if(disposing && Cleaner.Lib.Helper.ServiceLocator.Settings != null)
            {
                Cleaner.Lib.Helper.ServiceLocator.Settings.Committed -= Settings_Committed;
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
            this.TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.IgnoreListView = new CleanerListView();
            this.ItemColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.ButtonBarFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.RemoveButton = new CleanerButton();
            this.ChangeButton = new CleanerButton();
            this.AddButton = new CleanerButton();
            this.TableLayoutPanel.SuspendLayout();
            this.ButtonBarFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TableLayoutPanel
            // 
            this.TableLayoutPanel.ColumnCount = 1;
            this.TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel.Controls.Add(this.IgnoreListView, 0, 0);
            this.TableLayoutPanel.Controls.Add(this.ButtonBarFlowLayoutPanel, 0, 1);
            this.TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.TableLayoutPanel.Name = "TableLayoutPanel";
            this.TableLayoutPanel.RowCount = 2;
            this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.TableLayoutPanel.Size = new System.Drawing.Size(717, 484);
            this.TableLayoutPanel.TabIndex = 1;
            // 
            // IgnoreListView
            // 
            this.IgnoreListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ItemColumnHeader});
            this.IgnoreListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IgnoreListView.FullRowSelect = true;
            this.IgnoreListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.IgnoreListView.HideSelection = false;
            this.IgnoreListView.Location = new System.Drawing.Point(3, 3);
            this.IgnoreListView.Name = "IgnoreListView";
            this.IgnoreListView.Size = new System.Drawing.Size(711, 443);
            this.IgnoreListView.TabIndex = 0;
            this.IgnoreListView.UseCompatibleStateImageBehavior = false;
            this.IgnoreListView.View = System.Windows.Forms.View.Details;
            // 
            // ButtonBarFlowLayoutPanel
            // 
            this.ButtonBarFlowLayoutPanel.AutoSize = true;
            this.ButtonBarFlowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ButtonBarFlowLayoutPanel.Controls.Add(this.RemoveButton);
            this.ButtonBarFlowLayoutPanel.Controls.Add(this.ChangeButton);
            this.ButtonBarFlowLayoutPanel.Controls.Add(this.AddButton);
            this.ButtonBarFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonBarFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.ButtonBarFlowLayoutPanel.Location = new System.Drawing.Point(3, 452);
            this.ButtonBarFlowLayoutPanel.Name = "ButtonBarFlowLayoutPanel";
            this.ButtonBarFlowLayoutPanel.Size = new System.Drawing.Size(711, 29);
            this.ButtonBarFlowLayoutPanel.TabIndex = 1;
            // 
            // RemoveButton
            // 
            this.RemoveButton.AutoSize = true;
            this.RemoveButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.RemoveButton.Enabled = false;
            this.RemoveButton.Location = new System.Drawing.Point(623, 3);
            this.RemoveButton.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.RemoveButton.MinimumSize = new System.Drawing.Size(75, 23);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(88, 23);
            this.RemoveButton.TabIndex = 2;
            this.RemoveButton.Text = "RemoveButton";
            this.RemoveButton.TextKey = "RemoveButton";
            this.RemoveButton.UseVisualStyleBackColor = true;
            // 
            // ChangeButton
            // 
            this.ChangeButton.AutoSize = true;
            this.ChangeButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ChangeButton.Enabled = false;
            this.ChangeButton.Location = new System.Drawing.Point(532, 3);
            this.ChangeButton.MinimumSize = new System.Drawing.Size(75, 23);
            this.ChangeButton.Name = "ChangeButton";
            this.ChangeButton.Size = new System.Drawing.Size(85, 23);
            this.ChangeButton.TabIndex = 1;
            this.ChangeButton.Text = "ChangeButton";
            this.ChangeButton.TextKey = "ChangeButton";
            this.ChangeButton.UseVisualStyleBackColor = true;
            // 
            // AddButton
            // 
            this.AddButton.AutoSize = true;
            this.AddButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.AddButton.Location = new System.Drawing.Point(451, 3);
            this.AddButton.MinimumSize = new System.Drawing.Size(75, 23);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(75, 23);
            this.AddButton.TabIndex = 0;
            this.AddButton.Text = "AddButton";
            this.AddButton.TextKey = "AddButton";
            this.AddButton.UseVisualStyleBackColor = true;
            // 
            // IgnoreUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Controls.Add(this.TableLayoutPanel);
            this.Name = "IgnoreUserControl";
            this.Size = new System.Drawing.Size(717, 484);
            this.TableLayoutPanel.ResumeLayout(false);
            this.TableLayoutPanel.PerformLayout();
            this.ButtonBarFlowLayoutPanel.ResumeLayout(false);
            this.ButtonBarFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
