using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Cleaner.Lib.Helper;
using System.IO;
using System.Security.AccessControl;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
	/// <summary>
	/// Detects registry entries for fonts linking to missing files.
	/// </summary>
	public class FontsTask : ICustomTask
	{
		/// <summary>
		/// Font registry key name.
		/// </summary>
		private const string FontsKeyName = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";

		/// <summary>
		/// Analyzes registry entries for fonts linking to missing files.
		/// </summary>
		/// <param name="task">Task to analyze.</param>
		/// <returns>List of task results encapsulating analysis results.</returns>
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			// Registry font values usually hold bare file names, so they are resolved against the
			// system fonts folder.
			string fontsPath = KnownFolder.GetKnownFolder("Fonts");
			using (RegistryKey fontsKey = RegistryHelper.OpenSubKey(Registry.LocalMachine, FontsKeyName, RegistryHelper.RegWow64Options.None, RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions))
			{
				if (fontsKey != null)
				{
					// The unnamed default value is skipped because it does not name a font.
					foreach (string fontName in fontsKey.GetValueNames().Where(f => f != ""))
					{
						string fontFile = fontsKey.GetValue(fontName) as string;
						// A null or non-string value is combined as empty so Path.Combine never
						// receives null; such entries are still reported by the check below.
						string fontPath = Path.Combine(fontsPath, fontFile ?? "");
						if (string.IsNullOrEmpty(fontFile) || !FileHelper.Exists(fontPath))
						{
							// Results are yielded lazily, so the key stays open until the caller
							// finishes enumerating.
							yield return new FontsTaskResult
							{
								Task = task,
								FontName = fontName,
								FontPath = fontPath,
								Info = new RegistryInfo(@"HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts", fontName)
							};
						}
					}
				}
			}
		}
	}
}
