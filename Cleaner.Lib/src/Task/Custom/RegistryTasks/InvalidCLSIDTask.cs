using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using Cleaner.Lib.Helper;
using System.Text.RegularExpressions;
using System.IO;
using System.Security.AccessControl;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
	/// <summary>
	/// Missing COM (CLSID) registry entry task result.
	/// </summary>
	public class ComTaskResult : RegistryTaskResult
	{
		/// <summary>
		/// Gets or sets the path.
		/// </summary>
		/// <value>
		/// The path.
		/// </value>
		public string Path { get; set; }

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
			get { return string.Format(ServiceLocator.CultureManager.GetString("InvalidClsidDescription"), CLSID, Path); }
		}
	}

	/// <summary>
	/// Invalid COM (CLSID) registry entry task result.
	/// </summary>
	public class ClsidTypeLibTaskResult : RegistryTaskResult
	{
		/// <summary>
		/// Gets or sets the type library.
		/// </summary>
		/// <value>
		/// The type library.
		/// </value>
		public string TypeLib { get; set; }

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
			get { return string.Format(ServiceLocator.CultureManager.GetString("ClsidTypeLibDescription"), TypeLib, CLSID, Info); }
		}
	}

	/// <summary>
	/// Analyzes COM registry entries for missing files and invalid type library information.
	/// </summary>
	public class InvalidCLSIDTask : ICustomTask
	{
		/// <summary>
		/// Analyzes COM registry entries for missing files and invalid type library information.
		/// </summary>
		/// <param name="task">Task to analyze.</param>
		/// <returns>List of task results encapsulating analysis results.</returns>
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			var clsidRegex = new Regex(@"{\w{8}(-\w{4}){3}-\w{12}}");
			RegistryHelper.RegWow64Options[] regs = OS.Is64BitOperatingSystem
				? new[] { RegistryHelper.RegWow64Options.KEY_WOW64_32KEY, RegistryHelper.RegWow64Options.KEY_WOW64_64KEY }
				: new[] { RegistryHelper.RegWow64Options.None };

			var results = new List<TaskResult>();
			foreach (var reg in regs)
			{
				using (RegistryKey clsidKey = RegistryHelper.OpenSubKey(Registry.ClassesRoot, "CLSID", reg, RegistryRights.ExecuteKey))
				{
					foreach (string clsidName in clsidKey.GetSubKeyNames())
					{
						if (ServiceLocator.TaskExecutor.Cancelled)
						{
							return new List<TaskResult>();
						}
						try
						{
							using (RegistryKey key = RegistryHelper.OpenSubKey(clsidKey, clsidName, reg, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.Delete | RegistryRights.ReadPermissions))
							{
								if (key != null)
								{
									// InprocServer32 is checked first; the break after it means
									// LocalServer32 is only examined when no in-process server key
									// exists.
									foreach (var subKeyName in new[] { "InprocServer32", "LocalServer32" })
									{
										using (RegistryKey svrKey = RegistryHelper.OpenSubKey(key, subKeyName, reg, RegistryRights.ExecuteKey))
										{
											if (svrKey != null)
											{
												string subKeyValue = svrKey.GetValue("") as string;
												if (subKeyValue != null)
												{
													// FixPath is applied before the existence check so
													// the stored command line is reduced to the path
													// that is tested and reported.
													subKeyValue = RegistryPathHelper.FixPath(subKeyValue);
													// Paths rejected by IsSafePath are never reported,
													// even when the file is missing.
													if (FileHelper.IsSafePath(subKeyValue))
													{
														if (!FileHelper.Exists(subKeyValue))
														{
															results.Add(new ComTaskResult
															{
																CLSID = clsidName,
																Path = subKeyValue,
																Task = task,
																Info = new RegistryInfo(@"HKCR\CLSID\" + clsidName, reg)
															});
														}
													}
												}
												// The break runs whenever the server key exists,
												// even if its default value is null or the path is
												// skipped.
												break;
											}
										}
									}
									// The type library check runs independently of the server
									// check, so one CLSID can produce two results.
									using (RegistryKey typeLibClsKey = RegistryHelper.OpenSubKey(key, "TypeLib", reg, RegistryRights.ExecuteKey))
									{
										if (typeLibClsKey != null)
										{
											string typeLibCls = typeLibClsKey.GetValue("") as string;
											if (!string.IsNullOrEmpty(typeLibCls))
											{
												Match match = clsidRegex.Match(typeLibCls);
												if (match.Success)
												{
													using (RegistryKey typeLibKey = RegistryHelper.OpenSubKey(Registry.ClassesRoot, @"TypeLib\" + match.Value, reg, RegistryRights.ExecuteKey))
													{
														if (typeLibKey == null)
														{
															results.Add(new ClsidTypeLibTaskResult
															{
																TypeLib = match.Value,
																Task = task,
																CLSID = clsidName,
																Info = new RegistryInfo(@"HKCR\CLSID\" + clsidName, reg)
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
						catch (Exception ex)
						{
							// A failure on one CLSID is logged and the scan continues with the
							// next.
							ServiceLocator.Log.Info("Cannot check CLSID {0}: {1}.", clsidName, ex);
						}
					}
				}
			}
			return results;
		}
	}
}
