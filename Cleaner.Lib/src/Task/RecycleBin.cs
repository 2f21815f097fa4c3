/*
 * Reports and empties the recycle bin as a cleaning task. EmptyRecycleBinTask.Analyze queries the
 * bin's item count and size, and yields an EmptyRecycleBinTaskResult carrying them. That result's
 * Execute later empties the bin and flags an error if the shell call fails.
 */
using System.Collections.Generic;
using System;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task
{
	public class EmptyRecycleBinTaskResult : TaskResult
	{

		public override void Execute()
		{
			ServiceLocator.Log.Debug("Emptying recycle bin.");
			// A false return leaves the result flagged, with ErrorDescription holding a resource
			// key instead of message text.
			if (!Shell.EmptyRecycleBin(""))
			{
				ServiceLocator.Log.Debug("Error emptying recycle bin.");
				Error = true;
				ErrorDescription = "ErrorCleaningItem";
			}
		}

		public long FileCount { get; set; }

		public override string Description
		{
			get
			{
				// The localized format string receives FileCount as its only argument.
				return string.Format(ServiceLocator.CultureManager.GetString("RecycleBinDescription"), FileCount);
			}
		}
	}

	public class EmptyRecycleBinTask : ICustomTask
	{
		/// <summary>
		/// As an iterator, this body runs only when the caller enumerates the result. It yields at
		/// most one result, and yields nothing when the bin is empty, when the query returns null
		/// or when the query throws.
		/// </summary>
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			ServiceLocator.Log.Debug("Analyzing recycle bin.");

			EmptyRecycleBinTaskResult res = null;

			try
			{
				var info = Shell.QueryRecycleBin("");
				if (info != null)
				{

					ServiceLocator.Log.Debug("Recycle bin has {0} items, size is {1}, struct size is {2}.",
						info.Value.i64NumItems, info.Value.i64Size, info.Value.cbSize);
					// The result is created if either the item count or the size is non-zero.
					if (info.Value.i64NumItems > 0 || info.Value.i64Size > 0)
					{
						res = new EmptyRecycleBinTaskResult()
									 {
										 FileCount = info.Value.i64NumItems,
										 Size = info.Value.i64Size,
										 Task = task
									 };
					}
				}
				else
				{
					ServiceLocator.Log.Debug("No info from recycle bin.");
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.Log.Debug("Error analyzing recycle bin: {0}.", ex);
			}

			if (res != null) yield return res;
		}
	}
}
