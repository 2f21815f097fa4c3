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
        /// The whole key, with all its values and subkeys, whatever value the info names: the
        /// caller keeps one result per key. Each key ends in a blank line.
        /// </summary>
        public string Backup(RegistryInfo info)
        {
            var sb = new StringBuilder();
            using (var key = info.Open(RegistryRights.ReadKey))
                if (key != null)
                    Backup(key, info.FullKeyPhysical, sb);
            return sb.ToString();
        }

        private static void Backup(RegistryKey key, string path, StringBuilder sb)
        {
            sb.AppendLine("[" + path + "]");
            foreach (var name in key.GetValueNames())
                sb.AppendLine(key.QueryValue(name).ToString());
            sb.AppendLine();

            foreach (var subKeyName in key.GetSubKeyNames())
                using (var subKey = RegistryHelper.OpenSubKey(key, subKeyName, RegistryHelper.RegWow64Options.None, RegistryRights.ReadKey))
                    if (subKey != null)
                        Backup(subKey, path + "\\" + subKeyName, sb);
        }
    }
}
