/*
 * Finds fixed drives and reports their free space, then wipes that free space when a result is
 * executed. FreeSpaceTask.Analyze yields one FreeSpaceTaskResult for each fixed drive, holding its
 * DriveInfo and free byte count. Execute passes the drive name and the configured wipe method to
 * SecureDelete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Cleaner.Lib.Helper;
using Cleaner.Lib.Helper.SecureDelete;
using System.ComponentModel;

namespace Cleaner.Lib.Task.Custom
{
	public class FreeSpaceTaskResult : TaskResult
	{
		public override void Execute()
		{
			ServiceLocator.Log.Debug("Wiping free space on drive {0}.", Drive.Name);
			
			try
			{
				SecureDelete.Instance.DeleteFreeSpace(Drive.Name, ServiceLocator.Settings.FreeSpaceMethod);
			}
			catch (Exception ex)
			{
				ServiceLocator.Log.Debug("Error wiping free space on drive {0}: {1}", Drive.Name, ex);
				// A wipe failure is recorded on the result rather than rethrown, so other results
				// can still run.
				Error = true;
				ErrorDescription = "ErrorCleaningItem";
			}
		}

		public ulong FreeSpace { get; set; }
		public DriveInfo Drive { get; set; }

		public override string Description
		{
			get
			{
				return string.Format(ServiceLocator.CultureManager.GetString("FreeSpaceDescription"), Drive.Name, Specs.FormatSize(FreeSpace));
			}
		}
	}

	public class FreeSpaceTask : ICustomTask
	{
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			// A null setting falls back to the root of the System known folder alone; an empty
			// configured list yields no results.
			string[] drives = ServiceLocator.Settings.FreeSpaceDrives != null ? ServiceLocator.Settings.FreeSpaceDrives.ToArray() : new string[]{Path.GetPathRoot(KnownFolder.GetKnownFolder("System"))};
			
			foreach (string drive in drives)
			{
				FreeSpaceTaskResult result = null;
				
				try
				{
					ServiceLocator.Log.Debug("Getting free space for {0}", drive);
					var info = new DriveInfo(drive);
					
					if (info.DriveType == DriveType.Fixed)
					{
						result = new FreeSpaceTaskResult { Task = task, Drive = info, FreeSpace = (ulong)info.TotalFreeSpace };
						ServiceLocator.Log.Debug("Free space on drive {0}: {1}.", drive, Specs.FormatSize((ulong)info.TotalFreeSpace));
					}
					else
					{
						ServiceLocator.Log.Debug("{0} is not a fixed drive.", drive);
						// Removable, network and other non-fixed drives are skipped without a
						// result.
						continue;
					}
				}
				catch (Exception ex)
				{
					ServiceLocator.Log.Debug("Error getting drive information for {0}: {1}.", drive, ex);
					// An exception on one drive ends the whole enumeration, so drives later in the
					// list are not reported.
					yield break;
				}

				if (result != null)
				{
					yield return result;
				}
			}
		}
	}
}
