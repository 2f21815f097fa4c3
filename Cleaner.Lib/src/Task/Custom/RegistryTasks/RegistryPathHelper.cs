using System;
using System.Text.RegularExpressions;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public static class RegistryPathHelper
    {
        private static readonly Regex FileWithExtension = new Regex(@"^(.*?\.(exe|dll|com|bat|cmd|ocx|cpl|scr|lnk|msc|sys|drv|ax|wav|ico|tlb|olb|hlp|chm))(?=[\s,]|$)", RegexOptions.IgnoreCase);
        private static readonly Regex Arguments = new Regex(@"(,\s*-?\d+|\s+[/-].*)$");

        /// <summary>
        /// The file a registry command line names: variables expanded, quotes, arguments and
        /// an icon index dropped. "\"C:\a b\x.exe\" /s" gives "C:\a b\x.exe"; null stays null.
        /// </summary>
        public static string FixPath(string commandLine)
        {
            if (commandLine == null)
                return null;

            var path = Environment.ExpandEnvironmentVariables(KnownFolder.ExpandKnownFolders(commandLine.Trim()));
            if (path.StartsWith("\""))
            {
                var end = path.IndexOf('"', 1);
                return end < 0 ? path.Substring(1) : path.Substring(1, end - 1);
            }

            var match = FileWithExtension.Match(path);
            if (match.Success)
                return match.Groups[1].Value;

            return Arguments.Replace(path, "");
        }
    }
}
