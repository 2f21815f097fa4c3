/*
 * Shows the task executor's live progress as a progress bar, the current task group and task name,
 * and an animated image beside them. The constructor subscribes to the executor's PropertyChanged
 * event. The handler switches on the property name and copies the new value into the bar, the
 * labels, or the taskbar button of the containing window. Taskbar calls need the handle from
 * FindForm, so they fail while the control is on no form. Those failures are caught and logged
 * instead of being thrown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Cleaner.Lib.Task;
using Cleaner.Win.Controls;
using Cleaner.Win.Helpers.Taskbar;

namespace Cleaner.Win.Clean
{
	public class ProgressUserControl : CleanerUserControl
	{
		private System.ComponentModel.IContainer components;
		private CleanerLabel ThrobberImageLabel;
		private System.Windows.Forms.ProgressBar ProgressBar;
		private System.Windows.Forms.Panel TopPanel;
		private CleanerLabel TaskGroupLabel;
		private CleanerLabel TaskLabel;
		private System.Windows.Forms.FlowLayoutPanel TextFlowLayoutPanel;

		#region Constructors
		public ProgressUserControl()
		{
			InitializeComponent();

			ThrobberImageLabel.Image = new Bitmap(typeof (MainForm), "Images.ajax-loader.gif");
			// Sizes the label to the image so the whole animation frame is visible.
			ThrobberImageLabel.Size = ThrobberImageLabel.Image.Size;

			TaskGroupLabel.Font = new Font(Font.FontFamily, 18F, GraphicsUnit.Pixel);

			ServiceLocator.TaskExecutor.PropertyChanged += TaskExecutor_PropertyChanged;
			Load += ProgressUserControl_Load;
		}

		private void ProgressUserControl_Load(object sender, EventArgs e)
		{
		}
		#endregion

		#region Event Handlers
		private void TaskExecutor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "PercentComplete":
					int percent = ServiceLocator.TaskExecutor.PercentComplete;
					// ProgressBar.Value throws if the value is outside Minimum..Maximum, which
					// keep their defaults of 0 and 100 here.
					ProgressBar.Value = percent;

					try
					{
						// Reports the same percent to the taskbar as a value out of a total of
						// 100.
						TaskbarManager.SetProgressValue(FindForm().Handle, (ulong)percent, 100);
					}
					catch (Exception ex)
					{
						ServiceLocator.Log.Error("Error setting progress value to {0}: {1}", percent, ex);
					}
					break;
				case "CurrentTask":
					var task = ServiceLocator.TaskExecutor.CurrentTask;
					// A null task leaves both labels showing the previous task.
					if (task != null)
					{
						TaskGroupLabel.TextKey = task.Group.Name;
						TaskLabel.TextKey = task.Name;
					}
					break;
				case "IsRunning":
					bool running = ServiceLocator.TaskExecutor.IsRunning;
					try
					{
						// A running executor shows normal taskbar progress; a stopped one clears
						// the indicator.
						TaskbarManager.SetProgressState(FindForm().Handle, running ? TaskbarProgressBarStatus.Normal : TaskbarProgressBarStatus.NoProgress);
					}
					catch (Exception ex)
					{
						ServiceLocator.Log.Error("Error setting progress state, running is {0}: {1}", running, ex);
					}
					break;
			}
		}
		#endregion

		#region Protected Methods
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region Private Methods
		private void InitializeComponent()
		{
			this.TextFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.TaskGroupLabel = new Cleaner.Win.Controls.CleanerLabel();
			this.TaskLabel = new Cleaner.Win.Controls.CleanerLabel();
			this.TopPanel = new System.Windows.Forms.Panel();
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.ThrobberImageLabel = new Cleaner.Win.Controls.CleanerLabel();
			this.TextFlowLayoutPanel.SuspendLayout();
			this.TopPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// TextFlowLayoutPanel
			// 
			this.TextFlowLayoutPanel.AutoSize = true;
			this.TextFlowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.TextFlowLayoutPanel.Controls.Add(this.TaskGroupLabel);
			this.TextFlowLayoutPanel.Controls.Add(this.TaskLabel);
			this.TextFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.TextFlowLayoutPanel.Location = new System.Drawing.Point(60, 38);
			this.TextFlowLayoutPanel.Name = "TextFlowLayoutPanel";
			this.TextFlowLayoutPanel.Size = new System.Drawing.Size(114, 30);
			this.TextFlowLayoutPanel.TabIndex = 5;
			this.TextFlowLayoutPanel.WrapContents = false;
			// 
			// TaskGroupLabel
			// 
			this.TaskGroupLabel.AutoSize = true;
			this.TaskGroupLabel.Location = new System.Drawing.Point(1, 0);
			this.TaskGroupLabel.Margin = new System.Windows.Forms.Padding(1, 0, 3, 0);
			this.TaskGroupLabel.Name = "TaskGroupLabel";
			this.TaskGroupLabel.Size = new System.Drawing.Size(110, 15);
			this.TaskGroupLabel.TabIndex = 3;
			this.TaskGroupLabel.Text = "Current Task Group";
			// 
			// TaskLabel
			// 
			this.TaskLabel.AutoSize = true;
			this.TaskLabel.Location = new System.Drawing.Point(3, 15);
			this.TaskLabel.Name = "TaskLabel";
			this.TaskLabel.Size = new System.Drawing.Size(74, 15);
			this.TaskLabel.TabIndex = 4;
			this.TaskLabel.Text = "Current Task";
			// 
			// TopPanel
			// 
			this.TopPanel.AutoSize = true;
			this.TopPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.TopPanel.Controls.Add(this.ProgressBar);
			this.TopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.TopPanel.Location = new System.Drawing.Point(3, 6);
			this.TopPanel.Name = "TopPanel";
			this.TopPanel.Size = new System.Drawing.Size(516, 18);
			this.TopPanel.TabIndex = 2;
			// 
			// ProgressBar
			// 
			this.ProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.ProgressBar.Location = new System.Drawing.Point(3, 0);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(510, 15);
			this.ProgressBar.TabIndex = 1;
			// 
			// ThrobberImageLabel
			// 
			this.ThrobberImageLabel.Location = new System.Drawing.Point(6, 35);
			this.ThrobberImageLabel.Name = "ThrobberImageLabel";
			this.ThrobberImageLabel.Size = new System.Drawing.Size(48, 48);
			this.ThrobberImageLabel.TabIndex = 0;
			// 
			// ProgressUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Controls.Add(this.TextFlowLayoutPanel);
			this.Controls.Add(this.TopPanel);
			this.Controls.Add(this.ThrobberImageLabel);
			this.Name = "ProgressUserControl";
			this.Padding = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.Size = new System.Drawing.Size(522, 535);
			this.TextFlowLayoutPanel.ResumeLayout(false);
			this.TextFlowLayoutPanel.PerformLayout();
			this.TopPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
