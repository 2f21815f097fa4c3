/*
 * Describes a font registry entry by filling the localized FontsDescription text with its name,
 * file path and registry location.
 */
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
	public class FontsTaskResult : RegistryTaskResult
	{
		public string FontName { get; set; }
		public string FontPath { get; set; }

		public override string Description
		{
			get
			{
				return string.Format(ServiceLocator.CultureManager.GetString("FontsDescription"), FontName, FontPath, Info);
			}
		}
	}
}
