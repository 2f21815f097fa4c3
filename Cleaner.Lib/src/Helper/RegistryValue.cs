using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// One registry value rendered as a value line in .reg export text.
    /// </summary>
    public class RegistryValue
    {
        public byte[] Value { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // An empty name means the key's default value, which is written as @.
            if (Name == "") {
                sb.Append(@"@=");
            } else {
                string name = Name;
                name = name.Replace(@"\", @"\\");
                name = name.Replace(@"""", @"\""");
                sb.AppendFormat(@"""{0}""=", name);
            }
            if (Type == (int)RegistryValueKind.String) {
                // A string is UTF-16 text. It is cut at the first two-byte zero on an even offset
                // and then escaped. Fewer than 2 bytes gives "".
                if (Value.Length < 2) {
                    sb.Append(@"""""");
                } else {
                    int valueLength = 0;
                    for (valueLength = 0; valueLength + 1 < Value.Length; valueLength += 2)
                        if (Value[valueLength] == 0 && Value[valueLength + 1] == 0)
                            break;
                    string s = Encoding.Unicode.GetString(Value, 0, valueLength);
                    s = s.Replace(@"\", @"\\");
                    s = s.Replace(@"""", @"\""");
                    sb.AppendFormat(@"""{0}""", s);
                }
            } else if (Type == (int)RegistryValueKind.DWord && Value.Length == 4) {
                sb.Append(@"dword:");
                Value.Reverse().Select(v => v.ToString("x2")).Each(v => sb.Append(v));
            } else {
                // Other types are written as comma-separated hex bytes. Binary data is written as
                // plain "hex:", and other types add the type number, e.g. type 7 gives "hex(7):".
                sb.Append(@"hex");
                if (Type != (int)RegistryValueKind.Binary)
                    sb.AppendFormat("({0:x})", Type);
                sb.Append(":");

                string[] bytes = Value.Select(v => v.ToString("x2")).ToArray();
                int offset = sb.Length;
                for (int i = 0; i < bytes.Length; i++) {
                    sb.Append(bytes[i]);
                    sb.Append(",");
                    offset += 3;
                    // Past about 76 columns the line continues after a trailing backslash with a
                    // two-space indent. There is never a break after the last byte.
                    if (offset > 76 && i != bytes.Length - 1) {
                        sb.AppendLine("\\");
                        sb.Append("  ");
                        offset = 2;
                    }
                }
                // Removes the trailing comma. Empty data leaves the prefix ending in ":".
                if (bytes.Length != 0)
                    sb.Length = sb.Length - 1;
            }
            return sb.ToString();
        }
    }
}
