using System;
using System.IO;
using System.Text;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// Reads a shell link (.lnk) file by its published binary format: the target path from the
    /// link info or the environment-variable block, and the icon location.
    /// </summary>
    public class ShellShortcut : IDisposable
    {
        /// <summary>
        /// Bits of the LinkFlags field in the header.
        /// </summary>
        private const int HasLinkTargetIdList = 0x1, HasLinkInfo = 0x2, HasName = 0x4, HasRelativePath = 0x8,
            HasWorkingDir = 0x10, HasArguments = 0x20, HasIconLocation = 0x40, IsUnicode = 0x80;
        /// <summary>
        /// Signatures of the extra data blocks that hold a target path.
        /// </summary>
        private const uint EnvironmentVariableBlock = 0xA0000001, IconEnvironmentBlock = 0xA0000007;

        public string Path { get; private set; }
        public string IconPath { get; private set; }

        public ShellShortcut(string linkPath)
        {
            using (var reader = new BinaryReader(File.OpenRead(linkPath)))
            {
                // The header starts with its own size, which is 0x4C for every shell link.
                if (reader.ReadUInt32() != 0x4C)
                    throw new InvalidDataException(linkPath + " is not a shell link.");
                // LinkFlags sits at offset 0x14 of the header.
                reader.BaseStream.Position = 0x14;
                int flags = reader.ReadInt32();
                // The body starts right after the 0x4C-byte header.
                reader.BaseStream.Position = 0x4C;

                // The ID list is skipped using its 16-bit size prefix.
                if ((flags & HasLinkTargetIdList) != 0)
                    reader.BaseStream.Position += reader.ReadUInt16();

                if ((flags & HasLinkInfo) != 0)
                    Path = ReadLinkInfo(reader);

                bool unicode = (flags & IsUnicode) != 0;
                string relativePath = null;
                // The string data comes in this fixed order, each string present only when its
                // flag is set. Every present string must be read to reach the extra data, even
                // though only two are kept.
                foreach (int flag in new[] { HasName, HasRelativePath, HasWorkingDir, HasArguments, HasIconLocation })
                {
                    if ((flags & flag) == 0)
                        continue;
                    string s = ReadCountedString(reader, unicode);
                    if (flag == HasRelativePath)
                        relativePath = s;
                    else if (flag == HasIconLocation)
                        IconPath = s;
                }

                // Each extra data block starts with a 4-byte size and a 4-byte signature.
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    long start = reader.BaseStream.Position;
                    uint size = reader.ReadUInt32();
                    // A size below 4 marks the terminal block and ends the list.
                    if (size < 4)
                        break;
                    uint signature = reader.ReadUInt32();
                    if (signature == EnvironmentVariableBlock || signature == IconEnvironmentBlock)
                    {
                        // These blocks hold a 260-byte ANSI target followed by a 520-byte Unicode
                        // target. The Unicode target is used, and the ANSI one only when the
                        // Unicode one is empty.
                        reader.BaseStream.Position = start + 8 + 260;
                        string target = ReadZeroTerminated(reader.ReadBytes(520), Encoding.Unicode);
                        if (target == "")
                        {
                            reader.BaseStream.Position = start + 8;
                            target = ReadZeroTerminated(reader.ReadBytes(260), Encoding.Default);
                        }
                        target = Environment.ExpandEnvironmentVariables(KnownFolder.ExpandKnownFolders(target));
                        // A path from the link info wins over the environment block. The icon
                        // block overrides the icon location string.
                        if (signature == EnvironmentVariableBlock && string.IsNullOrEmpty(Path))
                            Path = target;
                        else if (signature == IconEnvironmentBlock)
                            IconPath = target;
                    }
                    // Moves on by the declared size, so unknown blocks are skipped.
                    reader.BaseStream.Position = start + size;
                }

                // The relative path is resolved against the link's own folder, and only when no
                // other target was found.
                if (string.IsNullOrEmpty(Path) && relativePath != null)
                    Path = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(linkPath), relativePath));
                if (IconPath != null)
                    IconPath = Environment.ExpandEnvironmentVariables(KnownFolder.ExpandKnownFolders(IconPath));
            }
        }

        /// <summary>
        /// The local base path followed by the common path suffix.
        /// </summary>
        private static string ReadLinkInfo(BinaryReader reader)
        {
            // Offsets inside the structure count from its start. The 28 bytes read here precede
            // data, so offset - 28 indexes data: offset 0x2D gives index 17.
            long start = reader.BaseStream.Position;
            int size = reader.ReadInt32();
            int headerSize = reader.ReadInt32();
            int flags = reader.ReadInt32();
            reader.ReadInt32();
            int localBasePathOffset = reader.ReadInt32();
            reader.ReadInt32();
            int commonPathSuffixOffset = reader.ReadInt32();
            var data = reader.ReadBytes(size - 28);
            reader.BaseStream.Position = start + size;

            // Without bit 1 there is no local base path, and null is returned.
            if ((flags & 1) == 0)
                return null;

            // A header of 0x24 bytes or more adds Unicode offsets, which are the first two ints of
            // data.
            if (headerSize >= 0x24)
            {
                int localUnicode = BitConverter.ToInt32(data, 0);
                int suffixUnicode = BitConverter.ToInt32(data, 4);
                return ReadZeroTerminated(data, localUnicode - 28, Encoding.Unicode) + ReadZeroTerminated(data, suffixUnicode - 28, Encoding.Unicode);
            }
            return ReadZeroTerminated(data, localBasePathOffset - 28, Encoding.Default) + ReadZeroTerminated(data, commonPathSuffixOffset - 28, Encoding.Default);
        }

        private static string ReadCountedString(BinaryReader reader, bool unicode)
        {
            // The count is in characters, so Unicode strings take twice as many bytes.
            int count = reader.ReadUInt16();
            return unicode ? Encoding.Unicode.GetString(reader.ReadBytes(count * 2)) : Encoding.Default.GetString(reader.ReadBytes(count));
        }

        private static string ReadZeroTerminated(byte[] data, Encoding encoding)
        {
            return ReadZeroTerminated(data, 0, encoding);
        }

        private static string ReadZeroTerminated(byte[] data, int offset, Encoding encoding)
        {
            int width = encoding == Encoding.Unicode ? 2 : 1;
            int end = offset;
            // Stops at the first zero character or at the end of data. Unicode is checked in
            // two-byte units.
            while (end + width <= data.Length && (data[end] != 0 || width == 2 && data[end + 1] != 0))
                end += width;
            return encoding.GetString(data, offset, end - offset);
        }

        /// <summary>
        /// Nothing to release, because the file is closed inside the constructor.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
