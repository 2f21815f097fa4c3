using System;
using System.Collections.Generic;
using System.IO;

namespace Cleaner.Lib.Helper.SecureDelete
{
    /// <summary>
    /// Overwrites data before it is let go: a file's own bytes, or a drive's free space.
    /// </summary>
    public class SecureDelete
    {
        private const int BlockSize = 1 << 20;

        public static SecureDelete Instance { get; } = new SecureDelete();

        private readonly Random _random = new Random();

        /// <summary>
        /// Passes go zeros, ones, random bytes, in turn.
        /// </summary>
        private byte[] PassData(int pass)
        {
            var data = new byte[BlockSize];
            if (pass % 3 == 1)
                for (int i = 0; i < data.Length; i++) data[i] = 0xFF;
            else if (pass % 3 == 2)
                _random.NextBytes(data);
            return data;
        }

        /// <summary>
        /// Overwrites the file's length as many times as the method says, then deletes it under
        /// another name, so that neither its data nor its name stays on the disk.
        /// </summary>
        public void DeleteFile(string path, Method method)
        {
            File.SetAttributes(path, FileAttributes.Normal);
            for (int pass = 0; pass < (int)method; pass++)
                Overwrite(path, PassData(pass));
            var renamed = Path.Combine(Path.GetDirectoryName(path), Guid.NewGuid().ToString("N"));
            File.Move(path, renamed);
            File.Delete(renamed);
        }

        /// <summary>
        /// Writes the data over the whole length of the file, to the disk.
        /// </summary>
        private static void Overwrite(string path, byte[] data)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                long length = stream.Length;
                for (long written = 0; written < length; written += data.Length)
                    stream.Write(data, 0, (int)Math.Min(data.Length, length - written));
                stream.Flush(true);
            }
        }

        /// <summary>
        /// Fills the drive's free space with files of overwritten data, as many times as the
        /// method says, and removes them again.
        /// </summary>
        public void DeleteFreeSpace(string drive, Method method)
        {
            var folder = Path.Combine(drive, "~wipe" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var files = new List<string>();
                for (int pass = 0; pass < Math.Max(1, (int)method); pass++)
                {
                    var data = PassData(pass);
                    if (pass == 0)
                        Fill(folder, files, data);
                    else
                        files.ForEach(file => Overwrite(file, data));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Writes files of at most 1 GB until the drive refuses more.
        /// </summary>
        private static void Fill(string folder, List<string> files, byte[] data)
        {
            while (true)
            {
                var file = Path.Combine(folder, files.Count.ToString());
                files.Add(file);
                using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None, 1, FileOptions.WriteThrough))
                {
                    try
                    {
                        for (int i = 0; i < 1024; i++)
                            stream.Write(data, 0, data.Length);
                    }
                    catch (IOException)
                    {
                        WriteRest(stream, data);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// After a full block is refused, smaller pieces fill what room is left.
        /// </summary>
        private static void WriteRest(FileStream stream, byte[] data)
        {
            for (int size = data.Length / 2; size >= 512; size /= 2)
            {
                try
                {
                    while (true)
                    {
                        stream.Write(data, 0, size);
                        stream.Flush(true);
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
