/*
 * Scans HKCR\Applications for entries that have no verbs or whose verbs launch missing files. For
 * each application with a shell subkey, an empty shell with no named values yields an
 * EmptyApplicationTaskResult for the application key. Each verb whose command points to a missing
 * file yields an ApplicationTaskResult for that verb's key. The command must pass FixPath, be a
 * string and pass IsSafePath to be checked. Results are gathered into a list and returned at once
 * rather than streamed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;
using System.ComponentModel;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
	public class ApplicationTaskResult : RegistryTaskResult
	{
		public string Path { get; set; }

		public override string Description
		{
			get
			{
				return string.Format(ServiceLocator.CultureManager.GetString("ApplicationDescription"), Path, Info);
			}
		}
	}

	public class EmptyApplicationTaskResult : RegistryTaskResult
	{
		public override string Description
		{
			get
			{
				return string.Format(ServiceLocator.CultureManager.GetString("EmptyApplicationDescription"), Info);
			}
		}
	}

	public class ApplicationTask : ICustomTask
	{
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			var result = new List<TaskResult>();

			using (RegistryKey applicationsKey = RegistryHelper.OpenSubKey(Registry.ClassesRoot, "Applications", RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
			{
				if (applicationsKey != null)
				{
					foreach (string applicationName in applicationsKey.GetSubKeyNames())
					{
						// The try sits inside the loop, so one unreadable application is logged
						// and the scan moves on to the next.
						try
						{
							using (RegistryKey applicationKey = RegistryHelper.OpenSubKey(applicationsKey, applicationName, RegistryHelper.RegWow64Options.None, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.Delete | RegistryRights.ReadPermissions))
							{
								if (applicationKey != null)
								{
									using (RegistryKey shellKey = RegistryHelper.OpenSubKey(applicationKey, "shell", RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
									{
										// Applications without a shell subkey produce nothing, not
										// even an empty result.
										if (shellKey != null)
										{
											var shells = shellKey.GetSubKeyNames();

											if (!shells.Any())
											{
												// The default value has the empty name and is
												// ignored here. A key whose only value is the
												// default still counts as empty.
												if (!applicationKey.GetValueNames().Any(v => v != ""))
												{
													result.Add(new EmptyApplicationTaskResult { Task = task, Info = new RegistryInfo(string.Format(@"HKCR\Applications\{0}", applicationName), RegistryHelper.RegWow64Options.None) });
												}
											}

											foreach (string shell in shells)
											{
												// The command key is opened by the combined path
												// shell\verb\command. A verb without one is passed
												// over.
												using (RegistryKey commandKey = RegistryHelper.OpenSubKey(shellKey, shell + @"\command", RegistryHelper.RegWow64Options.None, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.Delete | RegistryRights.ReadPermissions))
												{
													if (commandKey != null)
													{
														// Non-string default values become null through the
														// as cast and are skipped.
														string target = commandKey.GetValue("") as string;

														if (target != null)
														{
															// The raw command is normalised by FixPath before
															// the existence check. The stored Path is this fixed
															// value, not the raw registry text.
															target = RegistryPathHelper.FixPath(target);

															if (FileHelper.IsSafePath(target) && !FileHelper.Exists(target))
															{
																result.Add(new ApplicationTaskResult { Task = task, Path = target, Info = new RegistryInfo(string.Format(@"HKCR\Applications\{0}\shell\{1}", applicationName, shell), RegistryHelper.RegWow64Options.None) });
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
							ServiceLocator.Log.Info(@"Error getting information for HKCR\Applications\{0}: {1}.", applicationName, ex);
						}
					}
				}
			}

			return result;
		}
	}
}
