using System.IO;
using System.Text;

namespace Cleaner.Tests
{
    /// <summary>
    /// Writes a minimal shell link (.lnk): the header, link info with a local base path, and an
    /// icon location.
    /// </summary>
    public static class ShellLink
    {
        public static void Write(string path, string target, string icon = null)
        {
            var targetBytes = Encoding.Default.GetBytes(target + "\0");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(0x4C);
                w.Write(new byte[16]);
                w.Write(0x2 | 0x80 | (icon != null ? 0x40 : 0));
                w.Write(new byte[0x4C - 0x18]);
                // LinkInfo: 28-byte header, then the base path and an empty suffix.
                w.Write(28 + targetBytes.Length + 1);
                w.Write(28);
                w.Write(1);
                w.Write(0);
                w.Write(28);
                w.Write(0);
                w.Write(28 + targetBytes.Length);
                w.Write(targetBytes);
                w.Write((byte)0);
                if (icon != null)
                {
                    w.Write((ushort)icon.Length);
                    w.Write(Encoding.Unicode.GetBytes(icon));
                }
                w.Write(0);
            }
        }
    }
}
