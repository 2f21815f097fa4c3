using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Cleaner.Lib.Helper.SecureDelete;

namespace Cleaner.Lib.Helper
{
    public static class FileHelper
    {
        private static readonly Regex DriveRooted = new Regex(@"^[A-Za-z]:[\\/]");

        public static bool Exists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Deletes a file by Settings.DeleteMethod: every method but the plain one overwrites it
        /// first. A folder goes only once it is empty, so what a task keeps in it stays, with the
        /// folder. A path that is already gone is no error.
        /// </summary>
        public static void Delete(string path)
        {
            var method = ServiceLocator.Settings.DeleteMethod;
            if (Directory.Exists(path))
            {
                if (!Directory.EnumerateFileSystemEntries(path).Any())
                    Directory.Delete(path);
            }
            else if (File.Exists(path))
            {
                if (method != Method.Normal)
                    SecureDelete.SecureDelete.Instance.DeleteFile(path, method);
                else
                    File.Delete(path);
            }
        }

        /// <summary>
        /// Whether path is folder itself or lies under it, without regard to case; a path that
        /// merely starts with the same text, such as "C:\Temp2" for "C:\Temp", is not.
        /// </summary>
        public static bool IsSameOrUnder(string path, string folder)
        {
            return path.Equals(folder, StringComparison.OrdinalIgnoreCase) || path.StartsWith(folder.TrimEnd('\\', '/') + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A drive path (C:\x), a UNC path or an absolute path of this system.
        /// </summary>
        public static bool IsRooted(string path)
        {
            return !string.IsNullOrEmpty(path) && (DriveRooted.IsMatch(path) || IsNetworkPath(path) || Path.IsPathRooted(path) && !path.StartsWith(@"\"));
        }

        public static bool IsNetworkPath(string path)
        {
            return path != null && (path.StartsWith(@"\\") || path.StartsWith("//"));
        }

        /// <summary>
        /// The path as given, or with .exe added when it names no file; null when neither exists.
        /// </summary>
        public static string GetExistingPath(string path)
        {
            if (Exists(path))
                return path;
            if (string.IsNullOrEmpty(Path.GetExtension(path)) && File.Exists(path + ".exe"))
                return path + ".exe";
            return null;
        }

        /// <summary>
        /// True for an absolute local path on a drive that is present, so that its absence can be
        /// judged: relative, network and unexpanded (%var%) paths are not.
        /// </summary>
        public static bool IsSafePath(string path)
        {
            if (!IsValidAbsolutePath(path) || IsNetworkPath(path) || path.Contains("%"))
                return false;
            try
            {
                return Directory.Exists(Path.GetPathRoot(path));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsValidAbsolutePath(string path)
        {
            return IsRooted(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }
    }
}
