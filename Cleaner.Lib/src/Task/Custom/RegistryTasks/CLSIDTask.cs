/*
 * Scans every top-level HKEY_CLASSES_ROOT key and reports three kinds of broken entries as result
 * objects. It first builds a case-insensitive set of CLSID names, read from both registry views on
 * a 64-bit system and from one view otherwise. Each class key is then checked for a CLSID
 * reference missing from that set, a DefaultIcon file that does not exist, and shell verb commands
 * whose file does not exist. The result classes only format a localized description from their
 * CLSID or path plus Info. An error on one key is logged and the scan continues, while
 * cancellation discards every result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Cleaner.Lib.Helper;
using System.Text.RegularExpressions;
using System.Security.AccessControl;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
	/// <summary>
	/// Missing COM (CLSID) registry entry task result.
	/// </summary>
	public class MissingCLSIDTaskResult : RegistryTaskResult
	{
		/// <summary>
		/// Gets or sets the CLSID.
		/// </summary>
		/// <value>
		/// The CLSID.
		/// </value>
		public string CLSID { get; set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>Description.</value>
		public override string Description
		{
			// The CLSID fills format slot 0 and the registry location (Info) fills slot 1.
			get { return string.Format(ServiceLocator.CultureManager.GetString("MissingClsidDescription"), CLSID, Info); }
		}
	}

	/// <summary>
	/// Invalid registry entry for default icon task result.
	/// </summary>
	public class InvalidDefaultIconTaskResult : RegistryTaskResult
	{
		/// <summary>
		/// Gets or sets the path.
		/// </summary>
		/// <value>
		/// The path.
		/// </value>
		public string Path { get; set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>Description.</value>
		public override string Description
		{
			get { return string.Format(ServiceLocator.CultureManager.GetString("InvalidDefaultIconDescription"), Path, Info); }
		}
	}

	/// <summary>
	/// Invalid registry entry for command task result.
	/// </summary>
	public class InvalidCommandTaskResult : RegistryTaskResult
	{
		/// <summary>
		/// Gets or sets the path.
		/// </summary>
		/// <value>
		/// The path.
		/// </value>
		public string Path { get; set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>Description.</value>
		public override string Description
		{
			get { return string.Format(ServiceLocator.CultureManager.GetString("InvalidCommandDescription"), Path, Info); }
		}
	}

	/// <summary>
	/// Detects missing CLSIDs, icons and command registry entries.
	/// </summary>
	public class CLSIDTask : ICustomTask
	{
		/// <summary>
		/// Analyzes missing CLSIDs, icons and command registry entries.
		/// </summary>
		/// <param name="task">Task to analyze.</param>
		/// <returns>List of task results encapsulating analysis results.</returns>
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			// Finds the first brace-enclosed run of 8-4-4-4-12 word characters, for example
			// "{12345678-ABCD-ABCD-ABCD-123456789012}" inside a longer value.
			var clsidRegex = new Regex(@"{\w{8}(-\w{4}){3}-\w{12}}");
			KnownFolder.GetKnownFolder("SystemX86");
			KnownFolder.GetKnownFolder("System");

			RegistryHelper.RegWow64Options[] regs = OS.Is64BitOperatingSystem
				? new[] { RegistryHelper.RegWow64Options.KEY_WOW64_32KEY, RegistryHelper.RegWow64Options.KEY_WOW64_64KEY }
				: new[] { RegistryHelper.RegWow64Options.None };

			// The dictionary acts as a case-insensitive set, and both views write into it. A CLSID
			// present in either view therefore counts as registered.
			var clsids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var reg in regs)
			{
				using (RegistryKey clsidKey = RegistryHelper.OpenSubKey(Registry.ClassesRoot, "CLSID", reg, RegistryRights.ExecuteKey))
				{
					clsidKey.GetSubKeyNames().Each(k => clsids[k] = k);
				}
			}

			var results = new List<TaskResult>();
			foreach (string keyName in Registry.ClassesRoot.GetSubKeyNames().ToDictionary(n => n, m => m, StringComparer.OrdinalIgnoreCase).Keys)
			{
				try
				{
					// Class keys are opened in the default view only, so the three checks below
					// read one view even though the CLSID set covers two.
					using (RegistryKey key = RegistryHelper.OpenSubKey(Registry.ClassesRoot, keyName, RegistryHelper.RegWow64Options.None, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.Delete | RegistryRights.ReadPermissions))
					{
						if (key != null)
						{
							string defaultKeyValue = null;
							using (RegistryKey clsidKey = RegistryHelper.OpenSubKey(key, "CLSID", RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
							{
								if (clsidKey != null)
								{
									defaultKeyValue = clsidKey.GetValue("") as string;
								}
							}

							if (!string.IsNullOrEmpty(defaultKeyValue))
							{
								Match match = clsidRegex.Match(defaultKeyValue);
								// A value with no GUID-shaped text is skipped rather than
								// reported.
								if (match.Success && !clsids.ContainsKey(match.Value))
								{
									results.Add(new MissingCLSIDTaskResult
									{
										CLSID = match.Value,
										Task = task,
										Info = new RegistryInfo(@"HKCR\" + keyName)
									});
								}
							}

							string defaultIcon = null;
							using (RegistryKey iconKey = RegistryHelper.OpenSubKey(key, "DefaultIcon", RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
							{
								if (iconKey != null)
								{
									defaultIcon = iconKey.GetValue("") as string;
								}
							}

							if (!string.IsNullOrEmpty(defaultIcon))
							{
								// Removes a trailing icon index with an optional closing quote.
								// For example, "C:\a.dll",-3 becomes "C:\a.dll" and "C:\a.dll,0"
								// becomes "C:\a.dll; the Trim on the next line then strips the
								// remaining quotes.
								defaultIcon = Regex.Replace(defaultIcon, @",\s*-?\s*\d+""?$", "");
								defaultIcon = defaultIcon.Trim('"');
								// Known-folder placeholders are expanded so the existence check
								// sees a real path.
								defaultIcon = KnownFolder.ExpandKnownFolders(defaultIcon);
								// Paths that IsSafePath rejects are never tested and never
								// reported.
								if (FileHelper.IsSafePath(defaultIcon) && !FileHelper.Exists(defaultIcon))
								{
									results.Add(new InvalidDefaultIconTaskResult
									{
										Path = defaultIcon,
										Task = task,
										Info = new RegistryInfo(string.Format(@"HKCR\{0}\DefaultIcon", keyName))
									});
								}
							}

							using (RegistryKey shellKey = RegistryHelper.OpenSubKey(key, "shell", RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
							{
								if (shellKey != null)
								{
									string[] commands = shellKey.GetSubKeyNames();

									foreach (var command in commands)
									{
										// Cancellation is polled only inside the verb loop, once
										// per verb. When it fires, an empty list replaces
										// everything found so far.
										if (ServiceLocator.TaskExecutor.Cancelled)
										{
											return new List<TaskResult>();
										}

										// Opens the verb's "command" subkey in one step. Verbs
										// without one are skipped.
										using (RegistryKey cmdKey = RegistryHelper.OpenSubKey(shellKey, command + @"\command", RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
										{
											if (cmdKey != null)
											{
												string filePath = cmdKey.GetValue("") as string;
												if (filePath != null)
												{
													// The command line goes through FixPath before the
													// existence check, and the fixed value is what the
													// result reports.
													filePath = RegistryPathHelper.FixPath(filePath);
													if (FileHelper.IsSafePath(filePath) && !FileHelper.Exists(filePath))
													{
														// The reported location is the verb key, not its
														// command subkey.
														results.Add(new InvalidCommandTaskResult
														{
															Path = filePath,
															Task = task,
															Info = new RegistryInfo(string.Format(@"HKCR\{0}\shell\{1}", keyName, command))
														});
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// A failure on one class key is logged, and the loop moves to the next key.
					// Results already added for the failing key stay in the list.
					ServiceLocator.Log.Info("Error getting information for HKCR\\{0}: {1}.", keyName, ex);
				}
			}

			return results;
		}
	}
}
