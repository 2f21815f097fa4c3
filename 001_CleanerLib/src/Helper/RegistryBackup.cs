using System.Collections.Generic;
using System.Security.AccessControl;
using System.Text;
using Cleaner.Lib.Task;
using Microsoft.Win32;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// Writes registry keys as the text of a .reg file, so that they can be imported again.
    /// </summary>
    public class RegistryBackup
    {
        /// <summary>
        /// The key with its values and all its subkeys; or, when the info names a value (or a
        /// value pattern), the key with just the values that match. Each key ends in a blank line.
        /// </summary>
        public string Backup(RegistryInfo info)
        {
            var sb = new StringBuilder();
            using (var key = info.Open(RegistryRights.ReadKey))
            {
                if (key == null)
                    return "";

                if (info.Val == null)
                    Backup(key, info.FullKeyPhysical, key.GetValueNames(), true, sb);
                else
                    Backup(key, info.FullKeyPhysical, info.MatchingValueNames(key.GetValueNames()), false, sb);
            }
            return sb.ToString();
        }

        private static void Backup(RegistryKey key, string path, IEnumerable<string> valueNames, bool withSubKeys, StringBuilder sb)
        {
            sb.AppendLine("[" + path + "]");
            foreach (var name in valueNames)
                sb.AppendLine(key.QueryValue(name).ToString());
            sb.AppendLine();

            if (!withSubKeys)
                return;
            foreach (var subKeyName in key.GetSubKeyNames())
                using (var subKey = RegistryHelper.OpenSubKey(key, subKeyName, RegistryHelper.RegWow64Options.None, RegistryRights.ReadKey))
                    if (subKey != null)
                        Backup(subKey, path + "\\" + subKeyName, subKey.GetValueNames(), true, sb);
        }
    }
}
