using System.IO;
using System.Text;
using Cleaner.Lib.Helper;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
	/// <summary>
	/// Missing shared DLL registry entry task result.
	/// </summary>
	public class MissingSharedDLLsTaskResult : RegistryTaskResult
	{
		/// <summary>
		/// Gets or sets the file.
		/// </summary>
		/// <value>
		/// The file.
		/// </value>
		public string File { get; set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>Description.</value>
		public override string Description
		{
			// Only the file name is formatted into the description; no registry location is
			// included.
			get { return string.Format(ServiceLocator.CultureManager.GetString("MissingSharedDLLDescription"), File); }
		}
	}
}
