/*
 * Builds the list of installed programs from the Uninstall registry keys in the 32-bit and 64-bit
 * HKLM views and in HKCU. It drops entries that have no display name, no uninstall command, a
 * parent key or a SystemComponent flag. Each kept entry becomes a SoftwareProduct whose version,
 * install date, size and icon are read from its values, with fallbacks. A second pass reads the
 * Windows Installer product keys, turns their 32-character names into product codes, and fills in
 * icons for matching products that still lack one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Task;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

namespace Cleaner.Lib.Uninstall
{

	/// <summary>
	/// One program's display data. Guid is set only for Windows Installer entries, and Info points
	/// at the product's Uninstall subkey.
	/// </summary>
	public class SoftwareProduct
	{

		public string Name { get; set; }
		public string Icon { get; set; }
		public int IconIndex { get; set; }
		public string Publisher { get; set; }
		public string Version { get; set; }
		public DateTime? Installed { get; set; }
		public long Size { get; set; }
		public string UninstallString { get; set; }
		public string Guid { get; set; }
		public RegistryInfo Info { get; set; }
	}

	public class SoftwareScanner
	{

		/// <summary>
		/// Mirrors the native FILETIME layout filled by RegQueryInfoKey: a 64-bit tick count split
		/// into low and high 32-bit halves.
		/// </summary>
		[ComVisible(false)]
		public struct FILETIME
		{
			public UInt32 dwLowDateTime;
			public UInt32 dwHighDateTime;
		}

		/// <summary>
		/// Only the last-write time is wanted, so every other pointer argument is passed as
		/// IntPtr.Zero.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		static extern int RegQueryInfoKey(
			IntPtr hkey,
			IntPtr lpClass,
			IntPtr lpcbClass,
			IntPtr lpReserved,
			IntPtr lpcSubKeys,
			IntPtr lpcbMaxSubKeyLen,
			IntPtr lpcbMaxClassLen,
			IntPtr lpcValues,
			IntPtr lpcbMaxValueNameLen,
			IntPtr lpcbMaxValueLen,
			IntPtr lpcbSecurityDescriptor,
			out FILETIME lpftLastWriteTime);

		public static IEnumerable<SoftwareProduct> Scan()
		{
			string systemX86 = KnownFolder.GetKnownFolder("SystemX86");
			string system = KnownFolder.GetKnownFolder("System");
			string uninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
			// Keyed by Uninstall subkey name, ignoring case. HKLM 32-bit is scanned first, then
			// HKLM 64-bit, then HKCU, and a later entry with the same name replaces an earlier
			// one.
			var products = new Dictionary<string, SoftwareProduct>(StringComparer.OrdinalIgnoreCase);
			foreach (var regKey in new RegistryInfo[]
				{
					new RegistryInfo(string.Format(@"HKLM\{0}", uninstallPath), RegistryHelper.RegWow64Options.KEY_WOW64_32KEY),
					new RegistryInfo(string.Format(@"HKLM\{0}", uninstallPath), RegistryHelper.RegWow64Options.KEY_WOW64_64KEY),
					new RegistryInfo(string.Format(@"HKCU\{0}", uninstallPath)),
				})
			{
				using (RegistryKey rk = regKey.Open())
				{
					if (rk == null) continue;
					foreach (string keyName in rk.GetSubKeyNames())
					{
						using (RegistryKey sk = RegistryHelper.OpenSubKey(rk, keyName, RegistryHelper.RegWow64Options.None))
						{
							if (sk == null) continue;
							var name = sk.GetValue("DisplayName") as string;
							var uninstallString = sk.GetValue("UninstallString") as string;
							var windowsInstaller = sk.GetValue("WindowsInstaller") as int?;
							var parentKeyName = sk.GetValue("ParentKeyName") as string;
							var systemComponent = sk.GetValue("SystemComponent") as int?;

							if (string.IsNullOrEmpty(name)) continue;
							// An uninstall command is required unless WindowsInstaller is 1.
							// Entries naming a ParentKeyName or with a non-zero SystemComponent
							// are hidden.
							if (string.IsNullOrEmpty(uninstallString) && windowsInstaller != 1) continue;
							if (!string.IsNullOrEmpty(parentKeyName)) continue;
							if (systemComponent.HasValue && systemComponent != 0) continue;

							var product = new SoftwareProduct
								{
									Name = name
								};

							// Version
							var version = sk.GetValue("DisplayVersion") as string;
							if (!string.IsNullOrEmpty(version))
							{
								product.Version = version;
							}
							else
							{
								var iver = sk.GetValue("Version") as int?;
								if (iver != null)
								{
									// The DWORD holds major in the top byte, minor in the next
									// byte and build in the low 16 bits; for example, 0x05010A28
									// gives "5.1.2600".
									product.Version = string.Format("{0}.{1}.{2}",
										((iver & 0xff000000L) >> 24),
										((iver & 0x00ff0000L) >> 16),
										(iver & 0x0000ffff));
								}
								else
								{
									var major = sk.GetValue("VersionMajor") as int?;
									var minor = sk.GetValue("VersionMinor") as int?;
									// Falls back to VersionMajor and VersionMinor. A lone minor of
									// 2 gives ".2", and with neither value the version stays
									// empty.
									product.Version = "";
									if (major != null)
									{
										product.Version = major.ToString();
									}
									if (minor != null)
									{
										product.Version += "." + minor.ToString();
									}
								}
							}

							// Version.

							// Publisher.
							product.Publisher = sk.GetValue("Publisher") as string;
							// Publisher.

							// Installed.
							var installDate = sk.GetValue("InstallDate") as string;
							if (!string.IsNullOrEmpty(installDate))
							{
								DateTime d;
								// First tries the compact yyyyMMdd form, such as "20190315", then
								// any form the current culture can parse.
								if (DateTime.TryParseExact(installDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d) || DateTime.TryParse(installDate, out d))
								{
									product.Installed = d;
								}
							}
							// When there is no usable InstallDate, the subkey's last-write time
							// stands in as the install date.
							if (!product.Installed.HasValue)
							{
								var ft = new FILETIME();
								var regKeyHandle = RegistryHelper.GetRegistryKeyHandle(sk);
								if (RegQueryInfoKey(regKeyHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out ft) == 0)
								{
									// Joins the halves into one tick count (high 1 and low 5 give
									// 4294967301), then converts it to local time.
									var fileTime = ((long)ft.dwHighDateTime << 32) + ft.dwLowDateTime;
									product.Installed = DateTime.FromFileTime(fileTime);
								}
							}
							// Installed.

							// Size.
							var estimatedSize = sk.GetValue("EstimatedSize") as int?;
							if (estimatedSize != null)
							{
								product.Size = (int)estimatedSize;
							}
							// Size.

							// Icon.
							var iconPath = sk.GetValue("DisplayIcon") as string;
							GetIcon(systemX86, system, product, iconPath);
							// Icon.

							product.UninstallString = uninstallString;

							if (windowsInstaller == 1)
							{
								// For Installer entries the subkey name is the product code, which
								// the second pass looks up.
								product.Guid = keyName;
							}

							// regKey prints in the short hive form. Keeping the scan's view option
							// lets RegistryInfo's open and delete calls reach the same 32-bit or
							// 64-bit key.
							product.Info = new RegistryInfo(regKey + "\\" + keyName, regKey.Option);
							products[keyName] = product;
						}
					}
				}
			}


			foreach (var regKey in new RegistryInfo[]
				{
					new RegistryInfo(@"HKCR\Installer\Products"),
					new RegistryInfo(@"HKCU\Software\Microsoft\Installer\Products"),
				})
			{
				using (RegistryKey rk = regKey.Open())
				{
					if (rk == null) continue;
					foreach (string keyName in rk.GetSubKeyNames())
					{
						using (RegistryKey sk = RegistryHelper.OpenSubKey(rk, keyName, RegistryHelper.RegWow64Options.None))
						{
							if (sk == null) continue;

							// Guid
							var guidString = DecryptGuid(keyName);
							// Names that are not exactly 32 characters are skipped.
							if (guidString == null) continue;
							var guid = new Guid(guidString);


							SoftwareProduct entry;
							// Guid.ToString() is lowercase, but the dictionary ignores case, so
							// this still finds keys stored as uppercase braced product codes.
							var productCode = "{" + guid.ToString() + "}";
							if (!products.TryGetValue(productCode, out entry)) continue;
							// Guid.

							// Icon.
							if (!string.IsNullOrEmpty(entry.Icon)) continue;
							// Only products that the Uninstall pass left without an icon take the
							// Installer ProductIcon.
							var productIcon = sk.GetValue("ProductIcon") as string;
							if (string.IsNullOrEmpty(productIcon)) continue;
							GetIcon(systemX86, system, entry, productIcon);
							// Icon.
						}
					}
				}
			}

			return products.Values;
		}

		private static void GetIcon(string systemX86, string system, SoftwareProduct entry, string iconPath)
		{
			if (!string.IsNullOrEmpty(iconPath))
			{
				int iconIndex = 0;
				// Strips a trailing icon index such as ",-3" or ", 2" with an optional closing
				// quote. The minus sign is matched but not captured, so "a.exe,-3" yields path
				// "a.exe" and index 3.
				var idxMatch = Regex.Match(iconPath, @",\s*-?\s*(\d+)""?$");
				if (idxMatch.Success)
				{
					iconPath = iconPath.Substring(0, idxMatch.Index);
					iconIndex = int.Parse(idxMatch.Groups[1].Value);
				}
				iconPath = iconPath.Trim('"');
				iconPath = KnownFolder.ExpandKnownFolders(iconPath);

				// Relative paths are ignored, and an icon is recorded only if its file is found.
				if (FileHelper.IsRooted(iconPath))
				{
					bool iconExists = FileHelper.Exists(iconPath);
					// On 64-bit, a path under the System folder that is not found there is checked
					// again under SystemX86, but the stored path stays the original one.
					if (!iconExists && OS.Is64BitOperatingSystem && iconPath.StartsWith(system, StringComparison.OrdinalIgnoreCase))
					{
						iconExists = FileHelper.Exists(iconPath.Replace(system, systemX86));
					}
					if (iconExists)
					{
						entry.Icon = iconPath;
						entry.IconIndex = iconIndex;
					}
				}
			}
		}

		/// <summary>
		/// Builds a 32-character string by taking product's characters in the listed index order.
		/// The first 8 are reversed, each of the next two groups of 4 is reversed, and every
		/// following pair is swapped. Scan then parses the result with Guid and adds braces.
		/// </summary>
		private static string DecryptGuid(string product)
		{
			if (product == null || product.Length != 32) return null;
			var guidString = "";
			new[] { 7, 6, 5, 4, 3, 2, 1, 0, 11, 10, 9, 8, 15, 14, 13, 12, 17, 16, 19, 18, 21, 20, 23, 22, 25, 24, 27, 26, 29, 28, 31, 30 }.Each(p => guidString += product[p]);
			return guidString;
		}
	}
}
