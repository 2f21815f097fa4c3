/*
 * Represents one item found for cleaning, with its size and error state, and the action that
 * removes it. Subclasses delete a file or a registry key, run SQLite queries against a database
 * file, or rewrite a text file with regex replacements. Execute records failures in Error and
 * ErrorDescription instead of throwing, and logs the exception. The base Execute and Backup do
 * nothing.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Cleaner.Lib.Database;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task {
    public class TaskResult {
        public virtual string Description { get; set; }
        public Int64 Size { get; set; }
        public bool Error { get; set; }
        /// <summary>
        /// Set to a fixed identifier string, not the exception text.
        /// </summary>
        public virtual string ErrorDescription { get; set; }

        /// <summary>
        /// Uses 1000 bytes per unit and integer division, so 1999 bytes reports 1.
        /// </summary>
        public Int64 SizeInKB { get { return Size / 1000; } }

        public Task Task { get; set; }

        public virtual void Execute() {
        }

        public virtual void Backup() {
        }
    }

    public class FileSystemTaskResult : TaskResult {
        public FileSystemInfo Info { get; set; }
        
        public override void Execute() {
            ServiceLocator.Log.Trace("Deleting {0}.", Info.FullName);

            try {
                FileHelper.Delete(Info.FullName);
            }
            catch(Exception e) {
                ServiceLocator.Log.Debug("Error deleting {0}: {1}.", Info.FullName, e);
                Error = true;
                ErrorDescription = "ErrorDeletingFile";
            }
        }
    }

    public class RegistryTaskResult : TaskResult {
        public RegistryInfo Info { get; set; }
        
        public override void Execute() {
            ServiceLocator.Log.Trace("Deleting registry key {0}.", Info.ToString());

            try {
                Info.Delete();
            }
            catch(Exception e) {
                ServiceLocator.Log.Debug("Error deleting registry key {0}: {1}.", Info.ToString(), e);
                Error = true;
                ErrorDescription = "ErrorDeletingRegistryKey";
            }
        }
    }

    public class SQLiteTaskResult : FileSystemTaskResult {
        public SQLite SQLite { get; set; }

        public override void Execute() {
            ServiceLocator.Log.Trace("Executing queries for db {0}.", Info.FullName);
            // Stops at the first failing query. Queries already run stay applied, and later ones
            // are skipped.
            foreach(var query in SQLite.Queries) {
                ServiceLocator.Log.Trace("Executing query '{0}'.", query);
                try {
                    SQLite.Query(Info.FullName, query);
                }
                catch(Exception e) {
                    ServiceLocator.Log.Debug("Error executing query {0}: {1}.", query, e);
                    Error = true;
                    ErrorDescription = "ErrorCleaningDatabase";
                    return;
                }
            }
        }
    }

    public class RegexTaskResult : FileSystemTaskResult {
        public RegexInfo RegexInfo { get; set; }

        public override void Execute() {
            ServiceLocator.Log.Trace("Replacing regexes in {0}.", Info.FullName);

            string contents = null;
            try {
                contents = File.ReadAllText(Info.FullName);
            }
            catch(Exception) {
                ServiceLocator.Log.Debug("Error reading {0}.", Info.FullName);
                Error = true;
                ErrorDescription = "ErrorReadingFile";
                return;
            }

            // File.ReadAllText returns text or throws, so by this point contents is set.
            if(contents != null) {
                // if there are more patterns than replacements, we don't care - we just take what we can make
                // ex: foo,bar
                // returns ex: foo
                try {
                    for(var i = 0; i < RegexInfo.Patterns.Count && i < RegexInfo.Replacements.Count; i++) {
                        var pattern = RegexInfo.Patterns[i];
                        var replacement = RegexInfo.Replacements[i];

                        // Going through Match.Result expands group references such as $1 in the
                        // replacement. Multiline makes ^ and $ match at every line. Each pair
                        // works on the output of the previous one. Example: patterns "a","b" with
                        // replacements "b","c" turn "a" into "c".
                        contents = Regex.Replace(contents, pattern, m => m.Result(replacement), RegexOptions.Multiline);
                    }
                    // Reached only when every replacement succeeded, so a failing pattern leaves
                    // the file untouched. The file is rewritten even if nothing matched, as UTF-8
                    // without a byte order mark.
                    File.WriteAllText(Info.FullName, contents);
                }
                catch(Exception) {
                    ServiceLocator.Log.Debug("Error writing file {0}.", Info.FullName);
                    Error = true;
                    ErrorDescription = "ErrorWritingFile";
                }
            }
        }
    }
}
