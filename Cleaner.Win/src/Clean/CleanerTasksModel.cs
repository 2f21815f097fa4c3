/*
 * Gathers the tasks of every tab and hands them to the shared task executor to analyze or run.
 * Before a run, if the executor's stored results for these tasks include registry results, the
 * user is asked whether to back up the affected keys; Yes builds a .reg text and saves it where
 * the user picks, No runs without a backup, and Cancel, Abort or closing the save dialog stop the
 * run.
 */
namespace Cleaner.Win.Clean
{
	using Cleaner.Lib.Helper;
	using Cleaner.Lib.Task;
	using Cleaner.Win.Helpers;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using System.IO;

	public class CleanerTasksModel
	{
		public IDictionary<string, TaskAreaViewModel> Tabs { get; set; }

		/// <summary>
		/// Tasks come in tab dictionary order, each area adding what its own GetTasks returns.
		/// </summary>
		private IList<Task> GetTasks()
		{
			return Tabs.SelectMany(t => t.Value.GetTasks()).ToList();
		}

		public void Analyze()
		{
			var tasks = GetTasks();
			ServiceLocator.TaskExecutor.Analyze(tasks);
		}

		public void Run()
		{
			var tasks = GetTasks();
			if (Backup(tasks))
			{
                ServiceLocator.TaskExecutor.Run(tasks);
			}
		}

		private bool Backup(IList<Task> tasks)
		{
            // Only results already in the executor's Results for these tasks count, so a run with
            // no prior analysis asks nothing; the query is lazy and is evaluated again for the
            // sort.
            var registryResults = ServiceLocator.TaskExecutor.Results.Where(r => tasks.Contains(r.Key)).SelectMany(r => r.Value).OfType<RegistryTaskResult>();
			if (registryResults.Any())
			{
                var confirmation = MessageBoxEx.Show(Application.OpenForms[0], ServiceLocator.CultureManager.GetString("ConfirmRegistryBackup"), Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (confirmation == DialogResult.Yes)
				{
					var backuper = new RegistryBackup();

					var textBackup = new StringBuilder();
					textBackup.AppendLine("Windows Registry Editor Version 5.00");
					textBackup.AppendLine();

					// Sorting by full path puts each key directly before its subkeys, such as A,
					// A\B, A\B\C, AB.
					var sorted = registryResults
						.DistinctBy(r => r.Info.FullKeyPhysical)
						.OrderBy(r => r.Info.FullKeyPhysical)
						.ToArray();

					var keys = new List<RegistryInfo>();
					string prefix = null;
					for (int i = 0; i < sorted.Length; i++)
					{
						var result = sorted[i];
						// Only the topmost key of each branch is kept: with A, A\B, A\B\C, AB only
						// A and AB remain, because the trailing backslash stops AB matching prefix
						// A.
						if (prefix == null || !result.Info.FullKeyPhysical.StartsWith(prefix + "\\"))
						{
							keys.Add(result.Info);
							prefix = result.Info.FullKeyPhysical;
						}
					}

					bool retry = true;
					// Length of the .reg header plus blank line, so every attempt starts from it.
					var header = textBackup.Length;
					while (retry)
					{
						try
						{
							// A retry drops what the failed attempt appended.
							textBackup.Length = header;
							foreach (var keyInfo in keys)
							{
								textBackup.AppendLine(backuper.Backup(keyInfo));
							}
							retry = false;
						}
						catch (Exception ex)
						{
							ServiceLocator.Log.Error("Error performing backup: {0}", ex);
                            var retryConfirmation = MessageBoxEx.Show(Application.OpenForms[0], ServiceLocator.CultureManager.GetString("RegistryBackupError"), Application.ProductName, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);
							// Retry leaves retry true and loops again; Ignore keeps the text built
							// so far and moves on to saving.
							switch (retryConfirmation)
							{
								case DialogResult.Abort     : return false;
								case DialogResult.Ignore    : retry = false; break;
							}
						}
					}

                    using (var saveDialog = new SaveFileDialog
                    {
                        DefaultExt = "reg",
                        FileName = string.Format("backup_{0}.reg", DateTime.Now.ToString("yyyyMMdd_HHmmss")),
                        RestoreDirectory = true,
                        OverwritePrompt = true,
                        SupportMultiDottedExtensions = true,
                        Filter = ServiceLocator.CultureManager.GetString("RegistryBackupFilter"),
                        Title = ServiceLocator.CultureManager.GetString("RegistryBackupTitle"),
                        InitialDirectory = KnownFolder.GetKnownFolder("Documents")
                    })
					if (saveDialog.ShowDialog(Application.OpenForms[0]) == DialogResult.OK)
					{
						// UTF-16 with a byte-order mark is the encoding that the version 5.00 .reg
						// header goes with.
						File.WriteAllText(saveDialog.FileName, textBackup.ToString(), Encoding.Unicode);
					}
					else
					{
						return false;
					}
				}
				else if (confirmation == DialogResult.Cancel)
				{
					return false;
				}
			}

			// Reached when there were no registry results, the user answered No, or the backup was
			// saved.
			return true;
		}
	}
}
