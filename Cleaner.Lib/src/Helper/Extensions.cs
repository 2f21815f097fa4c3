/*
 * General string and collection extension helpers, each standing alone, for whitespace tests,
 * comparison-aware search and replace, splitting at a last separator, batching, de-duplication and
 * dictionary merging.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace Cleaner.Lib.Helper
{
    public static class Extensions
    {
        /// <summary>
        /// True for null, empty or all-whitespace input, so "  " gives true and " a" gives false.
        /// </summary>
        public static bool IsNullOrEmptyOrWhitespace(this string s)
        {
            if (!String.IsNullOrEmpty(s))
            {
                return s.All(c => Char.IsWhiteSpace(c));
            }
            return true;
        }

        

        public static bool Contains(this String source, String toCheck, StringComparison comp)
        {
            // A null source gives false instead of throwing.
            return source != null && source.IndexOf(toCheck, comp) >= 0;
        }

        public static void Each<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Lazily keeps the first element for each key and drops later elements whose key was
        /// already seen.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            foreach (TSource element in source)
                if (keys.Add(keySelector(element)))
                    yield return element;
        }

        /// <summary>
        /// Copies the text between matches and appends newValue for each match, resuming the search
        /// just past it; e.g. "AbcABC" with "abc"→"x" under OrdinalIgnoreCase finds 0 and then 3
        /// and gives "xx".
        /// </summary>
        public static string Replace(this string str, string oldValue, string newValue, StringComparison comparison)
        {
            StringBuilder sb = new StringBuilder();

            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }

        /// <summary>
        /// "a.b.c" split at "." gives ("a.b", "c"); with no match the whole string is the key and
        /// the value is "".
        /// </summary>
        public static KeyValuePair<string, string> SplitAtLast(this String s, string val)
        {
            var index = s.LastIndexOf(val);
            if (index >= 0)
            {
                return new KeyValuePair<string, string>(s.Substring(0, index), s.Substring(index + val.Length));
            }
            return new KeyValuePair<string, string>(s, "");
        }

        /// <summary>
        /// Five items in batches of 2 give [1,2], [3,4], [5]; every pass re-enumerates the source
        /// through the stacked Skip calls.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> InBatches<T>(this IEnumerable<T> source, int batchSize)
        {
            var rest = source;
            while (rest.Any())
            {
                yield return rest.Take(batchSize);
                rest = rest.Skip(batchSize);
            }
        }

        /// <summary>
        /// Writes each entry into source, so keys already present take the value from dict.
        /// </summary>
        public static void Merge(this IDictionary source, IDictionary dict)
        {
            foreach (DictionaryEntry entry in dict)
            {
                source[entry.Key] = entry.Value;
            }
        }
    }
}
