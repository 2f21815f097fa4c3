/*
 * Expand turns the pattern into the existing files and folders it names, lazily. ExpandBraces
 * first splits the pattern into one plain pattern per {a,b} alternative, and %KnownFolder% names
 * are expanded in each. ExpandPath then walks the result level by level from its root. A "**"
 * level adds every folder below, a wildcard level is matched by Enumerate through GlobToRegex, and
 * a plain name is resolved by Child. Expand keeps only paths that exist and drops repeats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task
{
    /// <summary>
    /// A path pattern as Tasks.conf writes it: %KnownFolder% names, {a,b} alternatives, * and ?
    /// within one folder level and ** for any number of levels, with either separator. Names
    /// match without regard to case. A folder comes after what it holds, and a folder named
    /// outright stands for all it holds.
    /// </summary>
    public class Glob
    {
        /// <summary>
        /// ExpandPath treats a path level holding any of these as a pattern to match rather than a
        /// name to join.
        /// </summary>
        public static readonly char[] RegexSpecialChars = { '*', '?', '{', '}' };

        private static readonly char[] Separators = { '\\', '/' };

        public string Pattern { get; private set; }

        public Glob(string pattern)
        {
            Pattern = pattern;
        }

        /// <summary>
        /// A regular expression for the whole of a glob: "*.tmp" gives "(?i)^[^\\/]*\.tmp$".
        /// </summary>
        public static string GlobToRegex(string glob)
        {
            var sb = new StringBuilder("(?i)^");
            for (int i = 0; i < glob.Length; i++)
            {
                char c = glob[i];
                if (c == '*' && i + 1 < glob.Length && glob[i + 1] == '*')
                {
                    sb.Append(".*");
                    i++;
                }
                else if (c == '*')
                    sb.Append(@"[^\\/]*");
                else if (c == '?')
                    sb.Append(@"[^\\/]");
                else if (c == '{' && InBraceGroup(glob, i))
                    sb.Append("(?:");
                else if (c == '}' && InBraceGroup(glob, i))
                    sb.Append(")");
                else if (c == ',' && InBraceGroup(glob, i))
                    sb.Append("|");
                else if (c == '\\' || c == '/')
                    sb.Append(@"[\\/]");
                else
                    sb.Append(Regex.Escape(c.ToString()));
            }
            return sb.Append("$").ToString();
        }

        /// <summary>
        /// Whether position i lies in (or on a brace of) a {a,b} group; as in a shell, braces
        /// with no comma between them are literal text.
        /// </summary>
        private static bool InBraceGroup(string glob, int i)
        {
            // Example: in "{a,b}" at i = 2, open is 0 and close is 4, and a comma lies between
            // them, so the comma is a separator. With no '{' before i, close is -1 and the test
            // fails before IndexOf could get a negative count.
            int open = glob.LastIndexOf('{', i);
            int close = open < 0 ? -1 : glob.IndexOf('}', open);
            return close >= i && glob.IndexOf(',', open, close - open) >= 0;
        }

        /// <summary>
        /// The files and folders that match, each once. Folders that cannot be read are skipped.
        /// </summary>
        public IEnumerable<FileSystemInfo> Expand()
        {
            var seen = new HashSet<string>();
            // A file reached by two alternatives, or both by "**" and by its own name, is yielded
            // once, keyed by its full path.
            foreach (var pattern in ExpandBraces(Pattern))
                foreach (var path in ExpandPath(KnownFolder.ExpandKnownFolders(pattern)))
                {
                    FileSystemInfo info = null;
                    if (File.Exists(path))
                        info = new FileInfo(path);
                    else if (Directory.Exists(path))
                        info = new DirectoryInfo(path);
                    if (info != null && seen.Add(info.FullName))
                        yield return info;
                }
        }

        private static IEnumerable<string> ExpandBraces(string pattern)
        {
            // A '{' that is not part of a group with a comma is skipped and stays literal text.
            int open = pattern.IndexOf('{');
            while (open >= 0 && !InBraceGroup(pattern, open))
                open = pattern.IndexOf('{', open + 1);
            if (open < 0)
                return new[] { pattern };

            int close = pattern.IndexOf('}', open);
            var head = pattern.Substring(0, open);
            var tail = pattern.Substring(close + 1);
            // Each alternative is rebuilt into the full pattern and expanded again, so later
            // groups multiply. "a{b,c}d{e,f}" gives abde, abdf, acde and acdf.
            return pattern.Substring(open + 1, close - open - 1).Split(',')
                .SelectMany(alternative => ExpandBraces(head + alternative + tail));
        }

        private static IEnumerable<string> ExpandPath(string pattern)
        {
            var parts = pattern.Split(Separators);
            IEnumerable<string> current;
            // "/x" splits to "", "x" and starts at the root. "C:\x" starts at "C:\". A relative
            // pattern, or a UNC pattern whose second part is empty, matches nothing.
            if (parts[0] == "" && parts.Length > 1 && parts[1] != "")
                current = new[] { "/" };
            else if (Regex.IsMatch(parts[0], "^[A-Za-z]:$"))
                current = new[] { parts[0] + Path.DirectorySeparatorChar };
            else
                return new string[0];

            for (int i = 1; i < parts.Length; i++)
            {
                var part = parts[i];
                bool last = i == parts.Length - 1;
                // Doubled or trailing separators leave empty parts; these are ignored.
                if (part == "")
                    continue;
                // Each folder yields all folders below it and then itself, so "**" also matches
                // zero levels.
                if (part == "**")
                    current = current.SelectMany(d => Enumerate(d, "*", true, true).Concat(new[] { d }));
                else if (part.IndexOfAny(RegexSpecialChars) >= 0)
                    current = current.SelectMany(d => Enumerate(d, part, !last, false));
                else
                    current = current.Select(d => Child(d, part));
            }
            // A pattern ending in a plain name also yields everything beneath that name, then the
            // name itself. For a file, Enumerate cannot list it and adds nothing.
            if (parts[parts.Length - 1].IndexOfAny(RegexSpecialChars) < 0)
                current = current.SelectMany(p => ExpandPath(Path.Combine(p, "**", "*")).Concat(new[] { p }));
            return current;
        }

        /// <summary>
        /// The named child, found without regard to case where the file system heeds it.
        /// </summary>
        private static string Child(string folder, string name)
        {
            var path = Path.Combine(folder, name);
            // When the exact name exists, or the parent is missing, no scan is needed. A path that
            // still does not exist is later dropped by Expand.
            if (File.Exists(path) || Directory.Exists(path) || !Directory.Exists(folder))
                return path;
            return Enumerate(folder, Regex.Escape(name), false, false, true).FirstOrDefault() ?? path;
        }

        private static IEnumerable<string> Enumerate(string folder, string pattern, bool foldersOnly, bool recursive, bool isRegex = false)
        {
            // Child passes an escaped name that is already a regex, so it only gets the
            // case-insensitive anchors.
            var regex = new Regex(isRegex ? "(?i)^" + pattern + "$" : GlobToRegex(pattern));
            string[] entries;
            try
            {
                entries = foldersOnly ? Directory.GetDirectories(folder) : Directory.GetFileSystemEntries(folder);
            }
            catch (Exception)
            {
                return new string[0];
            }

            var matches = entries.Where(e => regex.IsMatch(Path.GetFileName(e)));
            if (recursive)
                matches = matches.SelectMany(d => Enumerate(d, pattern, true, true).Concat(new[] { d }));
            return matches;
        }

        public override string ToString()
        {
            return Pattern;
        }

        public override bool Equals(object obj)
        {
            // Equality is on the pattern text alone; two patterns matching the same files are not
            // equal.
            return obj is Glob other && other.Pattern == Pattern;
        }

        public override int GetHashCode()
        {
            return Pattern == null ? 0 : Pattern.GetHashCode();
        }
    }
}
