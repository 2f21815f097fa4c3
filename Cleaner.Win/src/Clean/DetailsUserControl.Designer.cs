namespace Cleaner.Win.Clean
{
  partial class DetailsUserControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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
      this.DetailsListView = new Cleaner.Win.Controls.CleanerListView();
      this.DescriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.SizeColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.TopTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.BackButton = new Cleaner.Win.Controls.CleanerButton();
      this.TasksComboBox = new Cleaner.Win.Controls.WatermarkComboBox();
      this.SearchPanel = new System.Windows.Forms.Panel();
      this.SearchTextBox = new Cleaner.Win.Controls.WatermarkTextBox();
      this.TopTableLayoutPanel.SuspendLayout();
      this.SearchPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // DetailsListView
      // 
      this.DetailsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.DescriptionColumnHeader,
            this.SizeColumnHeader});
      this.DetailsListView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.DetailsListView.FullRowSelect = true;
      this.DetailsListView.HideSelection = false;
      this.DetailsListView.Location = new System.Drawing.Point(0, 26);
      this.DetailsListView.Name = "DetailsListView";
      this.DetailsListView.ShowItemToolTips = true;
      this.DetailsListView.Size = new System.Drawing.Size(761, 459);
      this.DetailsListView.TabIndex = 1;
      this.DetailsListView.UseCompatibleStateImageBehavior = false;
      this.DetailsListView.View = System.Windows.Forms.View.Details;
      this.DetailsListView.VirtualMode = true;
      // 
      // DescriptionColumnHeader
      // 
      this.DescriptionColumnHeader.Text = "Description";
      // 
      // SizeColumnHeader
      // 
      this.SizeColumnHeader.Text = "Size";
      this.SizeColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // TopTableLayoutPanel
      // 
      this.TopTableLayoutPanel.AutoSize = true;
      this.TopTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.TopTableLayoutPanel.ColumnCount = 3;
      this.TopTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.TopTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.TopTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.TopTableLayoutPanel.Controls.Add(this.BackButton, 0, 0);
      this.TopTableLayoutPanel.Controls.Add(this.TasksComboBox, 1, 0);
      this.TopTableLayoutPanel.Controls.Add(this.SearchPanel, 2, 0);
      this.TopTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.TopTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.TopTableLayoutPanel.Name = "TopTableLayoutPanel";
      this.TopTableLayoutPanel.RowCount = 1;
      this.TopTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.TopTableLayoutPanel.Size = new System.Drawing.Size(761, 26);
      this.TopTableLayoutPanel.TabIndex = 2;
      // 
      // BackButton
      // 
      this.BackButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.BackButton.AutoSize = true;
      this.BackButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.BackButton.Location = new System.Drawing.Point(0, 0);
      this.BackButton.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
      this.BackButton.MinimumSize = new System.Drawing.Size(75, 23);
      this.BackButton.Name = "BackButton";
      this.BackButton.Size = new System.Drawing.Size(75, 23);
      this.BackButton.TabIndex = 0;
      this.BackButton.Text = "Back";
      this.BackButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.BackButton.TextKey = "Back";
      this.BackButton.UseVisualStyleBackColor = true;
      // 
      // TasksComboBox
      // 
      this.TasksComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.TasksComboBox.DisplayMember = "Name";
      this.TasksComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.TasksComboBox.FormattingEnabled = true;
      this.TasksComboBox.Location = new System.Drawing.Point(78, 1);
      this.TasksComboBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
      this.TasksComboBox.MinimumSize = new System.Drawing.Size(75, 0);
      this.TasksComboBox.Name = "TasksComboBox";
      this.TasksComboBox.Size = new System.Drawing.Size(337, 21);
      this.TasksComboBox.TabIndex = 1;
      this.TasksComboBox.Watermark = "Categories";
      // 
      // SearchPanel
      // 
      this.SearchPanel.Controls.Add(this.SearchTextBox);
      this.SearchPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.SearchPanel.Location = new System.Drawing.Point(418, 0);
      this.SearchPanel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
      this.SearchPanel.MinimumSize = new System.Drawing.Size(10, 10);
      this.SearchPanel.Name = "SearchPanel";
      this.SearchPanel.Size = new System.Drawing.Size(343, 23);
      this.SearchPanel.TabIndex = 2;
      // 
      // SearchTextBox
      // 
      this.SearchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.SearchTextBox.InnerMargin = 22;
      this.SearchTextBox.Location = new System.Drawing.Point(0, 0);
      this.SearchTextBox.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
      this.SearchTextBox.Name = "SearchTextBox";
      this.SearchTextBox.ShowWatermarkWhenFocused = false;
      this.SearchTextBox.Size = new System.Drawing.Size(343, 20);
      this.SearchTextBox.TabIndex = 2;
      this.SearchTextBox.Watermark = "SearchWatermark";
      this.SearchTextBox.WatermarkKey = "SearchWatermark";
      // 
      // DetailsUserControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.Controls.Add(this.DetailsListView);
      this.Controls.Add(this.TopTableLayoutPanel);
      this.Name = "DetailsUserControl";
      this.Size = new System.Drawing.Size(761, 485);
      this.TopTableLayoutPanel.ResumeLayout(false);
      this.TopTableLayoutPanel.PerformLayout();
      this.SearchPanel.ResumeLayout(false);
      this.SearchPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private Controls.CleanerListView DetailsListView;
    private System.Windows.Forms.ColumnHeader DescriptionColumnHeader;
    private System.Windows.Forms.ColumnHeader SizeColumnHeader;
    private Cleaner.Win.Controls.CleanerButton BackButton;
    private System.Windows.Forms.TableLayoutPanel TopTableLayoutPanel;
    private Cleaner.Win.Controls.WatermarkComboBox TasksComboBox;
    private Cleaner.Win.Controls.WatermarkTextBox SearchTextBox;
    private System.Windows.Forms.Panel SearchPanel;


  }
}
