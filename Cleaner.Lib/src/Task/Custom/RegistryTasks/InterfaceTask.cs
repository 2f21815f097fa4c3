using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using Cleaner.Lib.Helper;
using System.Text.RegularExpressions;
using System.Security.AccessControl;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
	/// <summary>
	/// Invalid COM Interface/Type library task result.
	/// </summary>
	public class InterfaceTypeLibTaskResult : RegistryTaskResult
	{
		/// <summary>
		/// Gets or sets the type library.
		/// </summary>
		/// <value>
		/// The type library.
		/// </value>
		public string TypeLib { get; set; }

		/// <summary>
		/// Gets or sets the name of the interface.
		/// </summary>
		/// <value>
		/// The name of the interface.
		/// </value>
		public string InterfaceName { get; set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>Description.</value>
		public override string Description
		{
			get { return string.Format(ServiceLocator.CultureManager.GetString("InterfaceTypeLibDescription"), TypeLib, InterfaceName, Info); }
		}
	}

	/// <summary>
	/// Detects COM interface registry entries with missing or invalid type library references.
	/// </summary>
	public class InterfaceTask : ICustomTask
	{
		/// <summary>
		/// Analyzes COM interface registry entries for missing or invalid type library references.
		/// </summary>
		/// <param name="task">Task to analyze.</param>
		/// <returns>List of task results encapsulating analysis results.</returns>
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			// Matches a braced GUID such as {00020400-0000-0000-C000-000000000046}; only the first
			// match in the value is used.
			var clsidRegex = new Regex(@"{\w{8}(-\w{4}){3}-\w{12}}");
			RegistryHelper.RegWow64Options[] regs = OS.Is64BitOperatingSystem
				? new[] { RegistryHelper.RegWow64Options.KEY_WOW64_32KEY, RegistryHelper.RegWow64Options.KEY_WOW64_64KEY }
				: new[] { RegistryHelper.RegWow64Options.None };

			var results = new List<TaskResult>();
			foreach (var reg in regs)
			{
				// Interface is opened once per registry view; a missing key would throw here,
				// outside the per-interface try block.
				using (RegistryKey interfaceKey = RegistryHelper.OpenSubKey(Registry.ClassesRoot, "Interface", reg, RegistryRights.ExecuteKey))
				{
					foreach (string interfaceName in interfaceKey.GetSubKeyNames())
					{
						if (ServiceLocator.TaskExecutor.Cancelled)
						{
							return new List<TaskResult>();
						}
						try
						{
							using (RegistryKey key = RegistryHelper.OpenSubKey(interfaceKey, interfaceName, reg, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.Delete | RegistryRights.ReadPermissions))
							{
								if (key != null)
								{
									// Interfaces without a ProxyStubClsid32 subkey are skipped
									// entirely, and the continue still disposes this key.
									using (RegistryKey psKey = RegistryHelper.OpenSubKey(key, "ProxyStubClsid32", reg, RegistryRights.ExecuteKey))
									{
										if (psKey == null)
										{
											continue;
										}
									}

									string typeLibCls = null;
									using (RegistryKey typeLibClsKey = RegistryHelper.OpenSubKey(key, "TypeLib", reg, RegistryRights.ExecuteKey))
									{
										if (typeLibClsKey != null)
										{
											typeLibCls = typeLibClsKey.GetValue("") as string;
										}
									}

									if (!string.IsNullOrEmpty(typeLibCls))
									{
										Match match = clsidRegex.Match(typeLibCls);
										if (match.Success)
										{
											// The type library is looked up under the same
											// registry view as the interface, so one view can
											// report it while the other finds it.
											using (RegistryKey typeLibKey = RegistryHelper.OpenSubKey(Registry.ClassesRoot, @"TypeLib\" + match.Value, reg, RegistryRights.ExecuteKey))
											{
												if (typeLibKey == null)
												{
													results.Add(new InterfaceTypeLibTaskResult
													{
														TypeLib = match.Value,
														Task = task,
														InterfaceName = key.GetValue("") as string,
														Info = new RegistryInfo(@"HKCR\Interface\" + interfaceName, reg)
													});
												}
											}
										}
									}
								}
							}
						}
						catch (Exception ex)
						{
							// Errors on one interface are logged and the scan moves on to the
							// next.
							ServiceLocator.Log.Info("Cannot check interface {0}: {1}.", interfaceName, ex);
						}
					}
				}
			}
			return results;
		}
	}
}
