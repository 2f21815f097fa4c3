/*
 * Builds the clean screen: a tab strip of task areas on the left, a splitter, and a right side
 * that swaps between progress, summary and details views above the Analyze and Clean buttons. The
 * constructor queues BuildTabs on a thread-pool thread, which builds the task view models and the
 * Model, waits for the form's window, then posts the tab pages to the UI thread and reveals the
 * control. On Load the right-hand views are created and the control subscribes to the shared task
 * executor, whose IsRunning changes relabel the buttons and swap progress for summary. Either
 * button cancels a running executor, or else starts analysis or cleaning through Model.
 */
namespace Cleaner.Win.Clean
{
	using Cleaner.Lib.Helper;
	using Cleaner.Lib.Task;
	using Cleaner.Win.Controls;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Threading;
	using System.Windows.Forms;

	public class CleanUserControl : CleanerUserControl
	{
		private System.ComponentModel.IContainer components = null;
		private TabControl TaskAreaTabControl;
		private CleanerButton CleanButton;
		private CleanerButton AnalyzeButton;
		private CleanerSplitter Splitter;
		private Panel RightBottomPanel;
		private Panel TopRightPanel;
		public CleanerTasksModel Model { get; private set; }
		public ProgressUserControl ProgressUserControl { get; private set; }
		public SummaryUserControl SummaryUserControl { get; private set; }
		public DetailsUserControl DetailsUserControl { get; private set; }

		public CleanUserControl()
		{
			// Hidden until BuildTabs has added the tab pages and sets Visible to true on the UI
			// thread.
			Visible = false;
			InitializeComponent();

			// Nothing is built or subscribed unless ServiceLocator.Running is true, both here and
			// in Load.
			if (ServiceLocator.Running)
			{
				// BuildTabs runs off the UI thread and reaches the controls only through
				// BeginInvoke.
				ThreadPool.QueueUserWorkItem((s) =>
				{
					BuildTabs();
				});
			}

			Load += CleanUserControl_Load;
		}

		private void CleanUserControl_Load(object sender, EventArgs e)
		{
			if (ServiceLocator.Running)
			{
				BuildPanels();
			}
		}

		private void BuildPanels()
		{
			AnalyzeButton.Click += AnalyzeButton_Click;
			CleanButton.Click += CleanButton_Click;

			// The three views share TopRightPanel, each filling it and starting hidden;
			// ShowHideProgress and the ShowDetails/ShowSummary handlers decide which one shows.
			ProgressUserControl = new ProgressUserControl { Dock = DockStyle.Fill, Visible = false };
			SummaryUserControl = new SummaryUserControl { Dock = DockStyle.Fill, Visible = false };
			SummaryUserControl.ShowDetails += SummaryUserControl_ShowDetails;
			DetailsUserControl = new DetailsUserControl { Dock = DockStyle.Fill, Visible = false };
			DetailsUserControl.ShowSummary += DetailsUserControl_ShowSummary;

			TopRightPanel.Controls.AddRange(new UserControl[] { ProgressUserControl, SummaryUserControl, DetailsUserControl });

			// Subscribed after the views exist, because ShowHideProgress sets their visibility.
			ServiceLocator.TaskExecutor.PropertyChanged += TaskExecutor_PropertyChanged;
		}

		private void DetailsUserControl_ShowSummary(object sender, EventArgs e)
		{
			DetailsUserControl.Hide();
			SummaryUserControl.Show();
		}

		private void SummaryUserControl_ShowDetails(object sender, EventArgs e)
		{
			SummaryUserControl.Hide();
			DetailsUserControl.Show();
		}

		private void CleanButton_Click(object sender, EventArgs e)
		{
			// While any run is active a button acts as Cancel; ShowHideProgress keeps only the
			// button of the running mode enabled.
			if (ServiceLocator.TaskExecutor.IsRunning)
			{
				ServiceLocator.TaskExecutor.Cancel();
			}
			else
			{
				Model.Run();
			}
		}

		private void AnalyzeButton_Click(object sender, EventArgs e)
		{
			if (ServiceLocator.TaskExecutor.IsRunning)
			{
				ServiceLocator.TaskExecutor.Cancel();
			}
			else
			{
				Model.Analyze();
			}
		}

		private void TaskExecutor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsRunning")
			{
				ShowHideProgress();
			}
		}

		/// <summary>
		/// ExecuteMode tells a clean run from an analysis. For example, while analyzing (running,
		/// not execute) Analyze reads "Cancel" and stays enabled while Clean is disabled; when idle
		/// both are enabled with their own labels and the summary replaces the progress view.
		/// </summary>
		private void ShowHideProgress()
		{
			bool isRunning = ServiceLocator.TaskExecutor.IsRunning;
			bool execute = ServiceLocator.TaskExecutor.ExecuteMode;

			AnalyzeButton.TextKey = isRunning && !execute ? "Cancel" : "Analyze";
			AnalyzeButton.Enabled = !isRunning || !execute;

			CleanButton.TextKey = isRunning && execute ? "Cancel" : "Clean";
			CleanButton.Enabled = !isRunning || execute;

			ProgressUserControl.Visible = isRunning;
			SummaryUserControl.Visible = !isRunning;
		}

		private void BuildTabs()
		{
			// Each task area becomes a view model holding only the groups with at least one active
			// task, so an area with none still gets a tab but an empty group list.
			var dictionary = TaskGroup.AllTasks.ToDictionary(t => t.Key, t => new TaskAreaViewModel
			{
				Groups = t.Value.Where(g => g.ActiveTasks.Any()).Select(g => new TaskGroupViewModel(g)).ToList(),
				Icon = t.Value.Icon
			});

			Model = new CleanerTasksModel { Tabs = dictionary };

			// The tab pages are created here on the pool thread and only added to the tab control
			// on the UI thread.
			var tabPages = Model.Tabs.Select(t => new TaskAreaTabPage(t.Key, t.Value)).ToArray();

			// BeginInvoke needs a window to post to, and the form may not have made one yet.
			SpinWait.SpinUntil(() => FindForm()?.IsHandleCreated == true);
			BeginInvoke(new Action(() =>
			{
				TaskAreaTabControl.SuspendLayout();
				TaskAreaTabControl.ImageList = ImageLists.Icons;

				TaskAreaTabControl.TabPages.AddRange(tabPages);

				// The splitter may not be dragged narrower than the whole tab strip plus 10
				// pixels: with tabs starting at X 2 and the last at X 100 with width 60, the
				// minimum is 100 - 2 + 60 + 10 = 168.
				var first = TaskAreaTabControl.GetTabRect(0);
				var last = TaskAreaTabControl.GetTabRect(TaskAreaTabControl.TabCount - 1);
				var splitterMinSize = (last.X - first.X) + last.Width + 10;
				Splitter.MinSize = splitterMinSize;
				if (Splitter.SplitPosition < splitterMinSize)
				{
					Splitter.SplitPosition = splitterMinSize;
				}

				TaskAreaTabControl.ResumeLayout();

				Visible = true;
			}));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// The executor outlives this control, so it stops listening to it.
			if (disposing && ServiceLocator.TaskExecutor != null)
			{
				ServiceLocator.TaskExecutor.PropertyChanged -= TaskExecutor_PropertyChanged;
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
			this.TopRightPanel = new System.Windows.Forms.Panel();
			this.RightBottomPanel = new System.Windows.Forms.Panel();
			this.TaskAreaTabControl = new System.Windows.Forms.TabControl();
            this.AnalyzeButton = new Cleaner.Win.Controls.CleanerButton();
            this.CleanButton = new Cleaner.Win.Controls.CleanerButton();
			this.Splitter = new Cleaner.Win.Controls.CleanerSplitter();
			this.RightBottomPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// TopRightPanel
			// 
			this.TopRightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TopRightPanel.Location = new System.Drawing.Point(183, 0);
			this.TopRightPanel.Name = "TopRightPanel";
			this.TopRightPanel.Size = new System.Drawing.Size(631, 514);
			this.TopRightPanel.TabIndex = 4;
			// 
			// RightBottomPanel
			// 
			this.RightBottomPanel.AutoSize = true;
			this.RightBottomPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.RightBottomPanel.Controls.Add(this.AnalyzeButton);
			this.RightBottomPanel.Controls.Add(this.CleanButton);
			this.RightBottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			// Mono's layout shrinks an auto-sized panel to nothing around bottom-anchored buttons.
			this.RightBottomPanel.MinimumSize = new System.Drawing.Size(0, 29);
			this.RightBottomPanel.Location = new System.Drawing.Point(183, 514);
			this.RightBottomPanel.Name = "RightBottomPanel";
			this.RightBottomPanel.Size = new System.Drawing.Size(631, 29);
			this.RightBottomPanel.TabIndex = 3;
			// 
			// TaskAreaTabControl
			// 
			this.TaskAreaTabControl.Dock = System.Windows.Forms.DockStyle.Left;
			this.TaskAreaTabControl.Location = new System.Drawing.Point(0, 0);
			this.TaskAreaTabControl.Name = "TaskAreaTabControl";
			this.TaskAreaTabControl.SelectedIndex = 0;
			this.TaskAreaTabControl.Size = new System.Drawing.Size(180, 543);
			this.TaskAreaTabControl.TabIndex = 0;
			// 
			// AnalyzeButton
			// 
			this.AnalyzeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.AnalyzeButton.AutoSize = true;
			this.AnalyzeButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.AnalyzeButton.Location = new System.Drawing.Point(0, 6);
			this.AnalyzeButton.MinimumSize = new System.Drawing.Size(75, 23);
			this.AnalyzeButton.Name = "AnalyzeButton";
			this.AnalyzeButton.Size = new System.Drawing.Size(75, 23);
			this.AnalyzeButton.TabIndex = 0;
			this.AnalyzeButton.Text = "Analyze";
			this.AnalyzeButton.TextKey = "Analyze";
			this.AnalyzeButton.UseVisualStyleBackColor = true;
			// 
			// CleanButton
			// 
			this.CleanButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CleanButton.AutoSize = true;
			this.CleanButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.CleanButton.Location = new System.Drawing.Point(556, 6);
			this.CleanButton.MinimumSize = new System.Drawing.Size(75, 23);
			this.CleanButton.Name = "CleanButton";
			this.CleanButton.Size = new System.Drawing.Size(75, 23);
			this.CleanButton.TabIndex = 1;
			this.CleanButton.Text = "Clean";
			this.CleanButton.TextKey = "Clean";
			this.CleanButton.UseVisualStyleBackColor = true;
			// 
			// Splitter
			// 
			this.Splitter.BackColor = System.Drawing.SystemColors.Window;
			this.Splitter.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this.Splitter.Location = new System.Drawing.Point(180, 0);
			this.Splitter.Name = "Splitter";
			this.Splitter.Size = new System.Drawing.Size(3, 543);
			this.Splitter.TabIndex = 2;
			this.Splitter.TabStop = false;
			// 
			// CleanUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Controls.Add(this.TopRightPanel);
			this.Controls.Add(this.RightBottomPanel);
			this.Controls.Add(this.Splitter);
			this.Controls.Add(this.TaskAreaTabControl);
			this.Name = "CleanUserControl";
			this.Size = new System.Drawing.Size(814, 543);
			this.RightBottomPanel.ResumeLayout(false);
			this.RightBottomPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
