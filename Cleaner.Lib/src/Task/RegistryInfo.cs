/*
 * Wraps one registry location, parsed from text such as "HKLM\Software\App" or
 * "HKCU\Software\App|ValueName", into a hive, a subkey path, an optional value name or glob, and a
 * 32/64-bit view option. Base turns the hive into a root RegistryKey. The open, lookup and delete
 * members all go through RegistryHelper.OpenSubKey against that root. On 64-bit Windows, existence
 * checks and name listings consult both registry views and merge their results. Delete removes
 * either the whole key, working from its parent, or the values matching Val.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Cleaner.Lib.Helper;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Linq;

namespace Cleaner.Lib.Task
{
	public class RegistryInfo
	{
		/// <summary>
		/// Subkey path below the hive: everything after the first backslash, without the hive
		/// prefix or the value part.
		/// </summary>
		public string Key { get; private set; }
		/// <summary>
		/// Maps a 32-bit view path under HKLM\Software or HKCR to its physical Wow6432Node location;
		/// the Classes branch is checked first so it is not caught by the broader Software rule.
		/// </summary>
		public string KeyPhysical
		{
			get
			{
				if (Option == RegistryHelper.RegWow64Options.KEY_WOW64_32KEY && Hive == RegistryHive.LocalMachine)
				{
					if (Key.StartsWith(@"Software\Classes", StringComparison.OrdinalIgnoreCase))
					{
						return Regex.Replace(Key, @"^SOFTWARE\\Classes", @"SOFTWARE\Classes\Wow6432Node", RegexOptions.IgnoreCase);
					}

					if (Key.StartsWith(@"Software", StringComparison.OrdinalIgnoreCase))
					{
						return Regex.Replace(Key, @"^SOFTWARE", @"SOFTWARE\Wow6432Node", RegexOptions.IgnoreCase);
					}
				}
				// For HKCR the 32-bit view sits under a top-level Wow6432Node, so the prefix is
				// simply prepended; for example, CLSID\X becomes Wow6432Node\CLSID\X.
				if (Option == RegistryHelper.RegWow64Options.KEY_WOW64_32KEY && Hive == RegistryHive.ClassesRoot)
					return @"Wow6432Node\" + Key;
				return Key;
			}
		}
		/// <summary>
		/// Base.ToString() yields the root key's long name, such as HKEY_LOCAL_MACHINE, so FullKey
		/// uses the long hive name while ToString uses the short HiveCode.
		/// </summary>
		public string FullKey { get { return string.Join(@"\", Base.ToString(), Key); } }
		public string FullKeyPhysical { get { return string.Join(@"\", Base.ToString(), KeyPhysical); } }
		public string HiveCode { get; private set; }
		public RegistryHive Hive { get; private set; }
		public string Val { get; private set; }
		public bool IsValPattern { get; set; }
		public RegistryHelper.RegWow64Options Option { get; set; }

		/// <summary>
		/// Runs the other constructor first and then overwrites Val. An explicit val therefore wins
		/// over any "|value" suffix in key, and a null val clears it.
		/// </summary>
		public RegistryInfo(string key, string val, RegistryHelper.RegWow64Options option = RegistryHelper.RegWow64Options.None) : this(key, option)
		{
			Val = val;
		}

		public RegistryInfo(string key, RegistryHelper.RegWow64Options option = RegistryHelper.RegWow64Options.None)
		{
			Option = option;

			// A '|' separates the key from a value name: "HKCU\Software\App|Last" gives Val
			// "Last". Any text after a second '|' is dropped.
			var parts = key.Split('|');
			var keycopy = key;
			if (parts.Length > 1)
			{
				Val = parts[1];
				keycopy = parts[0];
			}

			// Splits only at the first backslash, so "HKLM\Software\App" yields hive "HKLM" and
			// Key "Software\App". A key with no backslash has no second element, and reading
			// elements[1] throws.
			var elements = keycopy.Split(new[] { '\\' }, 2);

			HiveCode = elements[0];
			Key = elements[1];

			// Long and short hive names both normalize HiveCode to the short form. An unrecognized
			// prefix falls back to HKLM while Key keeps the rest of the text.
			switch (elements[0])
			{
				case "HKLM":
				case "HKEY_LOCAL_MACHINE":
					Hive = RegistryHive.LocalMachine;
					HiveCode = "HKLM";
					break;

				case "HKCU":
				case "HKEY_CURRENT_USER":
					Hive = RegistryHive.CurrentUser;
					HiveCode = "HKCU";
					break;

				case "HKU":
				case "HKEY_USERS":
					Hive = RegistryHive.Users;
					HiveCode = "HKU";
					break;

				case "HKCR":
				case "HKEY_CLASSES_ROOT":
					Hive = RegistryHive.ClassesRoot;
					HiveCode = "HKCR";
					break;

				case "HKCC":
				case "HKEY_CURRENT_CONFIG":
					Hive = RegistryHive.CurrentConfig;
					HiveCode = "HKCC";
					break;

				default:
					Hive = RegistryHive.LocalMachine;
					HiveCode = "HKLM";
					break;
			}
		}

		public RegistryKey Base
		{
			get
			{
				switch (Hive)
				{
					case RegistryHive.ClassesRoot: return Microsoft.Win32.Registry.ClassesRoot;
					case RegistryHive.CurrentConfig: return Microsoft.Win32.Registry.CurrentConfig;
					case RegistryHive.CurrentUser: return Microsoft.Win32.Registry.CurrentUser;
					case RegistryHive.LocalMachine: return Microsoft.Win32.Registry.LocalMachine;
					case RegistryHive.PerformanceData: return Microsoft.Win32.Registry.PerformanceData;
					case RegistryHive.DynData: return Microsoft.Win32.Registry.PerformanceData;
					case RegistryHive.Users: return Microsoft.Win32.Registry.Users;
					default: return Microsoft.Win32.Registry.LocalMachine;
				}
			}
		}

		/// <summary>
		/// Opens the key in the view chosen by Option. The default ExecuteKey right grants read
		/// access only, so callers that change the key must pass stronger rights.
		/// </summary>
		public RegistryKey Open(RegistryRights rights = RegistryRights.ExecuteKey)
		{
			return RegistryHelper.OpenSubKey(Base, Key, Option, rights);
		}

		public bool Exists
		{
			get
			{
				// A 32-bit OS has one view. On 64-bit the key counts as existing if either the
				// 32-bit or the 64-bit view can open it, regardless of Option.
				if (!OS.Is64BitOperatingSystem) return CheckExists(RegistryHelper.RegWow64Options.None);

				return CheckExists(RegistryHelper.RegWow64Options.KEY_WOW64_32KEY) ||
					   CheckExists(RegistryHelper.RegWow64Options.KEY_WOW64_64KEY);
			}
		}

		public IEnumerable<string> GetSubKeyNames(RegistryHelper.RegWow64Options options = RegistryHelper.RegWow64Options.None)
		{
			if (!Exists) return new string[0];

			try
			{
				if (OS.Is64BitOperatingSystem)
				{
					var a = new string[0];

					// With None both views are read. Names present in both appear once because
					// Union drops duplicates, comparing them case-sensitively.
					if (options == RegistryHelper.RegWow64Options.KEY_WOW64_32KEY || options == RegistryHelper.RegWow64Options.None)
						using (var k = RegistryHelper.OpenSubKey(Base, Key, RegistryHelper.RegWow64Options.KEY_WOW64_32KEY))
							if (k != null) a = k.GetSubKeyNames();

					if (options == RegistryHelper.RegWow64Options.KEY_WOW64_64KEY || options == RegistryHelper.RegWow64Options.None)
						using (var k = RegistryHelper.OpenSubKey(Base, Key, RegistryHelper.RegWow64Options.KEY_WOW64_64KEY))
							if (k != null) a = a.Union(k.GetSubKeyNames()).ToArray();

					return a;
				}
				else
				{
					// Any failure here, including a key that opens as null, lands in the catch and
					// yields an empty list.
					using (var k = RegistryHelper.OpenSubKey(Base, Key))
						return k.GetSubKeyNames();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.Log.Warn("Cannot get subkey names for {0}: {1}.", this, ex);
				return new string[0];
			}
		}

		public IEnumerable<string> GetValueNames(RegistryHelper.RegWow64Options options = RegistryHelper.RegWow64Options.None)
		{
			if (!Exists) return new string[0];

			try
			{
				if (OS.Is64BitOperatingSystem)
				{
					var a = new string[0];

					// Mirrors GetSubKeyNames but opens with explicit ExecuteKey rights; the 32-bit
					// view's names come first in the merged array.
					if (options == RegistryHelper.RegWow64Options.KEY_WOW64_32KEY || options == RegistryHelper.RegWow64Options.None)
						using (var k = RegistryHelper.OpenSubKey(Base, Key, RegistryHelper.RegWow64Options.KEY_WOW64_32KEY, RegistryRights.ExecuteKey))
							if (k != null) a = k.GetValueNames();

					if (options == RegistryHelper.RegWow64Options.KEY_WOW64_64KEY || options == RegistryHelper.RegWow64Options.None)
						using (var k = RegistryHelper.OpenSubKey(Base, Key, RegistryHelper.RegWow64Options.KEY_WOW64_64KEY, RegistryRights.ExecuteKey))
							if (k != null) a = a.Union(k.GetValueNames()).ToArray();

					return a;
				}
				else
				{
					using (var k = RegistryHelper.OpenSubKey(Base, Key, RegistryHelper.RegWow64Options.None, RegistryRights.ExecuteKey))
						return k.GetValueNames();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.Log.Warn("Cannot get value names for {0}: {1}.", this, ex);
				return new string[0];
			}
		}

		private bool CheckExists(RegistryHelper.RegWow64Options option)
		{
			try
			{
				// A key that cannot be opened, whether missing or denied, counts as absent; an
				// exception is logged and also counts as absent.
				using (var k = RegistryHelper.OpenSubKey(Base, Key, option))
				{
					return k != null;
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.Log.Debug("Error checking existence of registry key {0}: {1}.", this, ex);
				return false;
			}
		}

		/// <summary>
		/// Uses the short HiveCode and appends Val when it is set, so "HKCU\Software\App|Last"
		/// prints as HKCU\Software\App\Last. Parent and Delete rely on this layout.
		/// </summary>
		public override string ToString()
		{
			var path = HiveCode + "\\" + Key;
			if (Val != null) path += "\\" + Val;
			return path;
		}

		public void Delete()
		{
			Delete(Option);
		}

		public RegistryInfo Parent
		{
			get
			{
				// Parses the part of ToString() that SplitAtLast returns as Key and keeps the same
				// Option. Because ToString() includes Val when it is set, Delete uses Parent only
				// for keys without a value.
				return new RegistryInfo(ToString().SplitAtLast(@"\").Key, Option);
			}
		}

		private void Delete(RegistryHelper.RegWow64Options option)
		{
			try
			{
				if (Val == null)
				{
					var path = ToString();
					var key = path.SplitAtLast(@"\").Value;

					// One backslash means the key sits directly under the hive, as in "HKCU\App".
					// The tree is then deleted from the root key itself, without going through
					// RegistryHelper or Option.
					if (path.Count(c => c == '\\') == 1)
					{
						Base.DeleteSubKeyTree(key);
						return;
					}

					// we need to remove subkey on partent, because some apps cannot remove itself from registry
					using (var k = Parent.Open(RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.Delete | RegistryRights.ReadPermissions))
					{
						// A parent that cannot be opened ends the delete silently.
						if (k == null) return;
						k.DeleteSubKeyTree(key);
					}

				}
				else
				{
					// SetValue is requested because deleting values needs it; a key that cannot be
					// opened is skipped silently.
					using (var k = Open(RegistryRights.QueryValues | RegistryRights.SetValue | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions))
					{
						if (k == null) return;

						IEnumerable<string> valueNames = k.GetValueNames();

						// If Val contains any of Glob's special characters, it is treated as a
						// glob and converted to a regex, so one entry can remove several values.
						// Otherwise only the exact, case-sensitive name is removed.
						if (Glob.RegexSpecialChars.Any(c => Val.Contains(c)))
						{
							var regex = new Regex(Glob.GlobToRegex(Val));
							valueNames = valueNames.Where(n => regex.IsMatch(n));
						}
						else
						{
							valueNames = valueNames.Where(n => n == Val);
						}
						foreach (var name in valueNames)
						{
							k.DeleteValue(name);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The error is logged and rethrown, so unlike the lookup members, Delete passes
				// failures to its caller.
				ServiceLocator.Log.Debug("Error deleting registry key {0}: {1}.", Key, ex);
				throw;
			}
		}

	}
}
