using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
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
                    Backup(key, info.Base.Name + "\\" + info.KeyPhysical, sb);
                else
                {
                    var names = key.GetValueNames().AsEnumerable();
                    if (Glob.RegexSpecialChars.Any(c => info.Val.Contains(c)))
                        names = names.Where(n => Regex.IsMatch(n, Glob.GlobToRegex(info.Val)));
                    else
                        names = names.Where(n => n == info.Val);

                    sb.AppendLine("[" + info.Base.Name + "\\" + info.KeyPhysical + "]");
                    foreach (var name in names)
                        sb.AppendLine(key.QueryValue(name).ToString());
                    sb.AppendLine();
                }
            }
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
