/*
 * Expands a glob to shortcut files and yields a FileSystemTaskResult for each one whose target is
 * missing. The target must be a non-empty path. Each result carries the shortcut's own path as
 * Description and its file length as Size. A null Glob yields nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom
{
	public class ShortcutTask : ICustomTask
	{
		public Glob Glob { get; set; }
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			if (Glob != null)
			{
				IEnumerable<FileInfo> files = null;
				
				try
				{
					// OfType keeps only files, dropping any directories the pattern matched.
					files = Glob.Expand().OfType<FileInfo>();
				}
				catch (Exception ex)
				{
					ServiceLocator.Log.Debug("Error expanding glob {0}: {1}.", Glob.Pattern, ex);
					yield break;
				}

				foreach (FileInfo file in files)
				{
					FileSystemTaskResult result = null;

					// Cancellation is checked before each file, so enumeration stops between
					// shortcuts.
					if (ServiceLocator.TaskExecutor.Cancelled)
					{
						yield break;
					}

					try
					{
						ServiceLocator.Log.Debug("Checking shortcut {0}.", file.FullName);
						
						string target = new ShellShortcut(file.FullName).Path;

						ServiceLocator.Log.Debug("Target is {0}.", target);
						
						// Shortcuts with an empty target are kept, since no path can be tested.
						if (!string.IsNullOrEmpty(target) && !FileHelper.Exists(target))
						{
							result = new FileSystemTaskResult
							{
								Description = file.FullName,
								Info = file,
								Size = file.Length,
								Task = task
							};
						}
					}
					catch (Exception ex)
					{
						// A shortcut that cannot be read is logged and skipped; scanning
						// continues.
						ServiceLocator.Log.Debug("Error getting information for shortcut {0}: {1}.", file.FullName, ex);
					}

					if (result != null)
					{
						yield return result;
					}
				}
			}
		}
	}
}
