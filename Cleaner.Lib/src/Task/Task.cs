/*
 * Describes one cleanup task, which lists what it can remove: file globs, registry keys, SQLite
 * databases, files whose text matches a regex, and custom analysis. CanRun decides whether the
 * task applies by trying detection strategies in turn, using per-instance and static caches.
 * Analyze lazily yields the found items, minus user-ignored paths. Execute analyzes fully first
 * and then executes each result. Enabled stores in the settings only the tasks whose state differs
 * from Default.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Config;
using System.Management;
using Cleaner.Lib.Database;

namespace Cleaner.Lib.Task
{
    public class Task: NotifyPropertyChanged
    {
        public string Name { get; set; }
        
        public bool Default { get; set; }
        
        public string Warning { get; set; }

        public IList<Glob> FilePatterns { get; set; }

        public IList<Glob> IgnoreFiles { get; set; }

        public IList<Glob> DetectPatterns { get; set; }

        public IList<RegistryInfo> DetectKeys { get; set; }

        public IList<RegistryInfo> Keys { get; set; }

        public IList<SQLite> SQLites { get; set; }

        public IList<RegexInfo> Regexes { get; set; }

        public TaskGroup Group { get; set; }

        public IDetectCustom DetectCustom { get; set; }

        public ICustomTask CustomTask { get; set; }

        public bool? DetectOS { get; set; }

        /// <summary>
        /// Holds the CanRun result for this instance, with null meaning not yet computed; nothing
        /// shown resets it, so detection runs at most once per instance.
        /// </summary>
        private bool? _canRun = null;


        /// <summary>
        /// Comes from the shared executor; it is polled between items, so one flag stops analysis
        /// and execution of every task.
        /// </summary>
        private bool Cancelled
        {
            get
            {
                return ServiceLocator.TaskExecutor.Cancelled;
            }
        }

        /// <summary>
        /// Settings hold an entry, keyed by group name and task name, only for a task whose state
        /// differs from Default; with no entry the getter returns Default.
        /// </summary>
        public bool Enabled 
        {
            get
            {
                TaskSettings task = ServiceLocator.Settings.Tasks.Apps.GetTask(Group.Name, Name);
                
                if ( task == null )
                    return Default;
                else
                    return task.Enabled;
            }

            set
            {
                if ( value != Enabled )
                {
                    // Setting the value back to Default deletes the entry instead of storing it;
                    // e.g. with Default true, setting false creates an entry with Enabled false,
                    // and setting true again removes it.
                    if ( value != Default )
                        ServiceLocator.Settings.Tasks.Apps.CreateTask(Group.Name, Name).Enabled = value;
                    else
                        ServiceLocator.Settings.Tasks.Apps.DeleteTask(Group.Name, Name);

                    // Saving and the change notification happen only when the value actually
                    // changed, because of the comparison above.
                    ServiceLocator.Settings.Save();
                    OnPropertyChanged(() => Enabled);
                }
            }
        }

        /// <summary>
        /// These caches are shared by all tasks, keyed by Glob equality and by the physical key
        /// path. Only a cached true returns early; a cached false does not skip the check, so the
        /// pattern or key is tested again.
        /// </summary>
        private static Dictionary<Glob, bool> CachedPatterns = new Dictionary<Glob, bool>();
        private static Dictionary<string, bool> CachedKeys = new Dictionary<string, bool>();

        /// <summary>
        /// The strategies run in this order: patterns, registry keys, custom, then OS. The first
        /// hit returns true and is cached in _canRun.
        /// </summary>
        public virtual bool CanRun
        {
            get
            {
                if ( _canRun != null )
                    return (bool)_canRun;

                bool hasStrategies = false;

                if ( DetectPatterns != null )
                {
                    // A non-null but empty list still counts as a configured strategy. In that
                    // case no match is possible, so the result is false unless another strategy
                    // hits.
                    hasStrategies = true;
                    foreach ( Glob g in DetectPatterns )
                    {
                        if ( CachedPatterns.TryGetValue(g, out bool cachedResult) && cachedResult )
                        {
                            _canRun = true;
                            return true;
                        }

                        if ( g.Expand().Any() )
                        {
                            CachedPatterns[g] = true;
                            _canRun = true;
                            return true;
                        }
                        else
                            CachedPatterns[g] = false;
                    }
                }

                if ( DetectKeys != null )
                {
                    hasStrategies = true;
                    foreach ( RegistryInfo k in DetectKeys )
                    {
                        if ( CachedKeys.TryGetValue(k.FullKeyPhysical, out bool cachedResult) && cachedResult )
                        {
                            _canRun = true;
                            return true;
                        }

                        if ( k.Exists )
                        {
                            CachedKeys[k.FullKeyPhysical] = true;
                            _canRun = true;
                            return true;
                        }
                        else
                            CachedKeys[k.FullKeyPhysical] = false;
                    }
                }

                if ( DetectCustom != null )
                {
                    hasStrategies = true;
                    if ( DetectCustom.CanRun(this) )
                    {
                        _canRun = true;
                        return true;
                    }
                }

                if ( DetectOS != null )
                {
                    hasStrategies = true;

                    if ( (bool)DetectOS )
                    {
                        _canRun = true;
                        return true;
                    }
                }

                // With no detection configured, the group decides. With detection configured but
                // nothing matching, the result is false. E.g. DetectOS false alone gives
                // hasStrategies true, so the result is false whatever Group.CanRun returns.
                _canRun = !hasStrategies && Group.CanRun;
                return (bool)_canRun;
            }
        }

        /// <summary>
        /// The filter is lazy, so each result is checked against the ignore list as it is
        /// enumerated.
        /// </summary>
        public virtual IEnumerable<TaskResult> Analyze()
        {
            return AnalyzeBuiltins().Where(r => !IsIgnored(r));
        }

        /// <summary>
        /// Only FileSystemTaskResult instances can be ignored; every other result kind passes.
        /// </summary>
        private bool IsIgnored(TaskResult r)
        {
            if ( r is FileSystemTaskResult fs )
            {
                // An ignored path hides itself and everything beneath it, but not a path that merely
                // starts with the same text: "C:\\Temp" does not hide "C:\\Temp2".
                return ServiceLocator.Settings.IgnoredFiles.Any(i => FileHelper.IsSameOrUnder(fs.Info.FullName, i));
            }

            return false;
        }

        /// <summary>
        /// Results come in this order: files, registry keys, SQLite databases, regex matches, then
        /// custom results. Cancellation is checked only before each file pattern and each registry
        /// key.
        /// </summary>
        protected IEnumerable<TaskResult> AnalyzeBuiltins()
        {
            ServiceLocator.Log.Debug("AnalyzeBuiltins");

            if ( FilePatterns != null )
            {
                // This is a deferred query. AnalyzeGlob materializes it on each call, so the
                // ignore globs are expanded again for every file pattern.
                var ignoreFiles = IgnoreFiles?.SelectMany(f => f.Expand());

                foreach ( Glob f in FilePatterns )
                {
                    if ( Cancelled )
                        yield break;

                    foreach ( FileSystemTaskResult r in AnalyzeGlob(f, ignoreFiles, this) )
                        yield return r;
                }
            }
                
            if ( Keys != null )
            {
                // Only keys that exist at enumeration time are reported.
                foreach ( RegistryInfo k in Keys.Where(k => k.Exists) )
                {
                    if ( Cancelled )
                        yield break;

                    yield return new RegistryTaskResult()
                    {
                        Description = k.ToString(),
                        Info = k,
                        Task = this,
                    };
                }
            }

            if ( SQLites != null )
            {
                // Each database path glob is expanded with no ignore list. Each found file is
                // rewrapped with its query, so execution knows which statement to run.
                foreach ( SQLite query in SQLites )
                    foreach ( FileSystemTaskResult info in query.DatabasePath.SelectMany(p => AnalyzeGlob(p, null, this)) )
                        yield return new SQLiteTaskResult()
                        {
                            Info = info.Info,
                            Description = info.Description,
                            Task = this,
                            Size = info.Size,
                            Error = info.Error,
                            ErrorDescription = info.ErrorDescription,
                            SQLite = query,
                        };
            }

            if ( Regexes != null )
            {
                // Matches are collected before any is yielded, so every candidate file is read
                // before the first regex result appears.
                var analyzeResults = new List<RegexTaskResult>();

                foreach ( var regexInfo in Regexes )
                {
                    foreach ( var fileInfo in regexInfo.Paths.SelectMany(p => AnalyzeGlob(p, null, this)) )
                    {
                        try
                        {
                            var text = File.ReadAllText(fileInfo.Info.FullName);
                            foreach ( var pattern in regexInfo.Patterns )
                                if ( Regex.IsMatch(text, pattern, RegexOptions.Multiline) )
                                {
                                    analyzeResults.Add(new RegexTaskResult()
                                    {
                                        Info = fileInfo.Info,
                                        RegexInfo = regexInfo,
                                        Description = fileInfo.Description,
                                        Task = this,
                                        Size = fileInfo.Size,
                                        Error = fileInfo.Error,
                                        ErrorDescription = fileInfo.ErrorDescription,
                                    });
                                    break;
                                }
                        }
                        catch ( Exception e )
                        {
                            // A file that cannot be read or matched is logged at debug level and
                            // skipped, and the remaining files continue.
                            ServiceLocator.Log.Debug("Error matching regex in {0}: {1}", fileInfo.Info.FullName, e);
                        }
                    }
                }

                foreach ( var r in analyzeResults )
                    yield return r;
            }

            if ( CustomTask != null )
            {
                // Custom results also pass through the ignore filter in Analyze.
                foreach ( var result in CustomTask.Analyze(this) )
                    yield return result;
            }
        }

        /// <summary>
        /// A file is skipped when its full path is, or lies under, any ignored path, compared
        /// without regard to case. A null ignore list skips nothing.
        /// </summary>
        public static IEnumerable<FileSystemTaskResult> AnalyzeGlob(Glob glob, IEnumerable<FileSystemInfo> ignore, Task task)
        {
            // Materializing once stops the ignore sequence being re-enumerated for every expanded
            // file.
            var ignoreFiles = ignore?.ToArray();

            foreach ( var f in glob.Expand().Where(f => ignoreFiles == null || !ignoreFiles.Any(i => FileHelper.IsSameOrUnder(f.FullName, i.FullName))) )
                yield return new FileSystemTaskResult()
                {
                    Info = f,
                    Task = task,
                    Description = f.FullName,
                    Size = f is FileInfo file ? file.Length : 0,
                };
        }

        /// <summary>
        /// The analysis runs to its end before anything is executed, so a key an analysis holds
        /// open is not changed under it. Each result is executed before it is yielded, so a caller
        /// that stops enumerating stops the cleanup. Cancellation is checked before each item, so
        /// an item already in progress always completes.
        /// </summary>
        public virtual IEnumerable<TaskResult> Execute()
        {
            // If cancellation happens during analysis, ToList returns what was found so far, and
            // the check below then stops before any item is executed.
            foreach ( TaskResult result in Analyze().ToList() )
            {
                if ( Cancelled )
                    break;

                result.Execute();
                yield return result;
            }
        }
    }

    /// <summary>
    /// A list of task groups with an icon attached; it adds no other behaviour.
    /// </summary>
    public class TaskArea : List<TaskGroup>
    {
        public string Icon { get; set; }
    }
}
