using System;
using System.Collections.Generic;
using System.Text;
using Cleaner.Lib.Helper;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
	/// <summary>
	/// Invalid installer task result.
	/// </summary>
	public class InstallerTaskResult : RegistryTaskResult
	{
		/// <summary>
		/// Gets or sets the installer path.
		/// </summary>
		/// <value>
		/// The installer path.
		/// </value>
		public string Path { get; set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>Description.</value>
		public override string Description
		{
			get { return string.Format(ServiceLocator.CultureManager.GetString("InstallerDescription"), Path, Info); }
		}
	}

	/// <summary>
	/// Detects references in installer registry entries to non-existent folders.
	/// </summary>
	public class InstallerTask : ICustomTask
	{
		/// <summary>
		/// Analyzes references in installer registry entries to non-existent folders.
		/// </summary>
		/// <param name="task">Task to analyze.</param>
		/// <returns>List of task results encapsulating analysis results.</returns>
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			// On a 64-bit system both the 32-bit and 64-bit registry views are scanned, so a stale
			// folder may be reported once per view.
			RegistryHelper.RegWow64Options[] regs = OS.Is64BitOperatingSystem
				? new[] { RegistryHelper.RegWow64Options.KEY_WOW64_32KEY, RegistryHelper.RegWow64Options.KEY_WOW64_64KEY }
				: new[] { RegistryHelper.RegWow64Options.None };

			var results = new List<TaskResult>();
			foreach (var reg in regs)
			{
				using (RegistryKey foldersKey = RegistryHelper.OpenSubKey(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Installer\Folders", reg, RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions))
				{
					if (foldersKey != null)
					{
						foreach (string path in foldersKey.GetValueNames())
						{
							if (ServiceLocator.TaskExecutor.Cancelled)
							{
								// Cancellation discards everything found so far and returns an
								// empty list rather than partial results.
								return new List<TaskResult>();
							}
							try
							{
								// Relative value names are reported without touching the disk,
								// since they cannot be resolved to a folder.
								if (!FileHelper.IsRooted(path) || !FileHelper.DirectoryExists(path))
								{
									results.Add(new InstallerTaskResult
									{
										Path = path,
										Task = task,
										Info = new RegistryInfo(@"HKLM\Software\Microsoft\Windows\CurrentVersion\Installer\Folders", path, reg)
									});
								}
							}
							catch (Exception ex)
							{
								// A failure on one folder is logged and skipped so the remaining
								// folders are still checked.
								ServiceLocator.Log.Info("Cannot check installer folder {0}: {1}.", path, ex);
							}
						}
					}
				}
			}
			return results;
		}
	}
}
