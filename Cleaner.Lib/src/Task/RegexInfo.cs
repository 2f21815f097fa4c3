using System.Collections.Generic;

namespace Cleaner.Lib.Task
{
    /// <summary>
    /// Text files to rewrite: each pattern is replaced by the replacement at the same index.
    /// </summary>
    public class RegexInfo
    {
        public IList<Glob> Paths { get; set; }
        public IList<string> Patterns { get; set; }
        public IList<string> Replacements { get; set; }
    }
}
