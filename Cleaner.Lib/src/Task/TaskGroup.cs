/*
 * Builds the catalogue of cleaning areas, groups and tasks from a config text, and decides whether
 * each group applies to the running machine. AllTasks loads the catalogue once: it reads
 * Tasks.conf from the current directory if that file reads and parses, otherwise the embedded
 * resource, and then merges Tasks.add.conf into it. Parsing goes area, then group, then task, and
 * each level turns a string-or-list value into arrays of Glob, RegistryInfo, regex or SQLite
 * descriptors. CanRun evaluates a group's detection entries lazily and remembers each pattern or
 * key result in static caches that every group shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cleaner.Lib.Config;
using Cleaner.Lib.Database;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task {
    public class TaskGroup {
        /// <summary>
        /// Embedded resource name, used only when FileTasks is missing or fails to read or parse.
        /// </summary>
        public const string ResourceTasks = "Cleaner.Lib.Task.Tasks.conf";
        public const string FileTasks = "Tasks.conf";
        /// <summary>
        /// Optional file whose areas, groups and tasks are merged into the base set by Merge.
        /// </summary>
        public const string AdditionalTasks = "Tasks.add.conf";

        /// <summary>
        /// Process-wide detection caches shared by every group. A pattern or key tested once is
        /// reused by later groups looking up an equal entry and is never re-tested, so later
        /// file-system or registry changes are not seen.
        /// </summary>
        private static Dictionary<Glob, bool> CachedPatterns = new Dictionary<Glob, bool>();
        private static Dictionary<string, bool> CachedKeys = new Dictionary<string, bool>();

        public TaskGroup() { Tasks = new List<Task>(); }

        /// <summary>
        /// A new list is built on each access by filtering Tasks on each task's own CanRun, so
        /// Active re-evaluates every task until those tasks cache their results.
        /// </summary>
        public IList<Task> ActiveTasks { get { return Tasks.Where(t => t.CanRun).ToList(); } }
        public bool Active { get { return ActiveTasks.Any(); } }
        public IList<Task> Tasks { get; private set; }
        public string Name { get; set; }

        public IList<Glob> DetectPatterns { get; set; }
        public IList<RegistryInfo> DetectKeys { get; set; }

        /// <summary>
        /// Holds the already evaluated CheckOS result, fixed at parse time; null means the group
        /// has no DetectOS entry.
        /// </summary>
        public bool? DetectOS { get; set; }

        private bool? _canRun;
        /// <summary>
        /// The detection strategies are OR-ed: the first pattern, key or OS check that succeeds
        /// makes the group runnable. A group that declares strategies but matches none cannot run,
        /// and a group with none always can. The answer is stored in _canRun on first read, so
        /// setting DetectPatterns, DetectKeys or DetectOS afterwards has no effect.
        /// </summary>
        public bool CanRun {
            get {
                if(_canRun != null)
                    return _canRun.Value;

                var hasStrategies = false;
                if(DetectPatterns != null) {
                    hasStrategies = true;
                    foreach(var g in DetectPatterns)  {
                        // A cached false only skips this pattern; the loop still tries the
                        // remaining patterns and strategies.
                        if(CachedPatterns.ContainsKey(g)) {
                            if(CachedPatterns[g]) {
                                _canRun = true;
                                return true;
                            }
                            continue;
                        }
                        // One existing match is enough for the group to apply.
                        if(g.Expand().Any()) {
                            CachedPatterns[g] = true;
                            _canRun = true;
                            return true;
                        }
                        CachedPatterns[g] = false;
                    }
                }

                if(DetectKeys != null) {
                    hasStrategies = true;
                    foreach(var k in DetectKeys) {
                        // Keyed by the physical key path string, so separate RegistryInfo objects
                        // naming the same key share one cache entry.
                        if(CachedKeys.ContainsKey(k.FullKeyPhysical)) {
                            if(CachedKeys[k.FullKeyPhysical]) {
                                _canRun = true;
                                return true;
                            }
                            continue;
                        }
                        if(k.Exists) {
                            CachedKeys[k.FullKeyPhysical] = true;
                            _canRun = true;
                            return true;
                        }
                        CachedKeys[k.FullKeyPhysical] = false;
                    }
                }

                if(DetectOS != null) {
                    hasStrategies = true;
                    
                    if(DetectOS.Value) {
                        _canRun = true;
                        return true;
                    }
                }

                // Example: a glob that matches nothing and a false DetectOS give hasStrategies
                // true and no success, so the group cannot run. With all three detection
                // properties null, it runs.
                _canRun = !hasStrategies;
                return _canRun.Value;
            }
        }

        private string _icon;
        /// <summary>
        /// Falls back to a default icon name when the config gives none.
        /// </summary>
        public string Icon { get { return _icon ?? "other.png"; } set { _icon = value; } }

        private static IDictionary<string, TaskArea> _allTasks;

        /// <summary>
        /// Loaded lazily on first access and then kept for the process. If the resource fallback
        /// throws, the exception propagates and _allTasks stays null, so the next access tries
        /// again.
        /// </summary>
        public static IDictionary<string, TaskArea> AllTasks {
            get {
                if(_allTasks == null) {
                    var tasks = GetAllTasksFromFile(FileTasks);
                    if(tasks == null)
                        tasks = GetAllTasksFromResource(ResourceTasks);

                    var addTasks = GetAllTasksFromFile(AdditionalTasks);
                    if(addTasks != null)
                        Merge(tasks, addTasks);

                    _allTasks = tasks;
                } 
                return _allTasks;
            }
        }

        /// <summary>
        /// Adds the contents of additionalTasks into tasks in place. A new area is added whole. In
        /// an existing area, a group whose Name matches an existing one has its tasks appended, and
        /// any other group is appended as a new group. Tasks are never replaced or de-duplicated,
        /// and the added area's Icon is ignored when the area already exists. Example: base area A
        /// has group G with task t1; the add file has A with G holding t2 and H holding t3; the
        /// result is A with G holding t1 and t2, plus H.
        /// </summary>
        private static void Merge(IDictionary<string, TaskArea> tasks, IDictionary<string, TaskArea> additionalTasks) {
            foreach(var area in additionalTasks) {
                if(tasks.ContainsKey(area.Key)) {
                    var originalArea = tasks[area.Key];
                    foreach(var group in area.Value) {
                        // try to find same group
                        var originalGroup = originalArea.FirstOrDefault(g => g.Name == group.Name);
                        if(originalGroup != null)
                            group.Tasks.Each(t => originalGroup.Tasks.Add(t));
                        else
                            originalArea.Add(group);
                    }
                }
                else
                    tasks[area.Key] = area.Value;
            }
        }

        /// <summary>
        /// Returns null for a missing file and for any read or parse failure, after logging it. The
        /// caller treats null as "use the fallback".
        /// </summary>
        private static IDictionary<string, TaskArea> GetAllTasksFromFile(string file) {
            if(!System.IO.File.Exists(file))
                return null;

            try {
                ServiceLocator.Log.Debug("Reading {0}.", file);
                using(var fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read)) 
                    return GetAllTasksFromStream(fs); 
            } 
            catch(Exception e) {
                ServiceLocator.Log.Debug("Error reading {0}: {1}.", file, e);

                return null;
            }
        }

        private static IDictionary<string, TaskArea> GetAllTasksFromResource(string resource) {
            using(var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                return GetAllTasksFromStream(stream);
        }

        /// <summary>
        /// The config text holds top-level entries without enclosing braces, so it is wrapped in
        /// them to parse as one dictionary whose keys are area names. Parse errors are logged and
        /// rethrown. GetAllTasksFromFile turns them into null, and on the resource path they reach
        /// AllTasks.
        /// </summary>
        private static IDictionary<string, TaskArea> GetAllTasksFromStream(System.IO.Stream stream) {
            using(var reader = new System.IO.StreamReader(stream)) {
                var lines = "{" + reader.ReadToEnd() + "}";
                
                try {
                    var configParser = new ConfigParser();
                    return ((IDictionary<string, object>) configParser.Parse(lines)).
                        ToDictionary(p => p.Key, p => GetTaskArea(p.Value));
                } catch(Exception e) {
                    ServiceLocator.Log.Debug("Error parsing tasks configuration: {0}.", e);
                    throw;
                }
            }
        }

        /// <summary>
        /// "Icon" sets the area icon and "Id" is skipped. Every other key becomes a group named by
        /// that key.
        /// </summary>
        private static TaskArea GetTaskArea(object groups) {
            var area = new TaskArea();
            foreach(var pair in (IDictionary<string, object>) groups) {
                switch(pair.Key) {
                case "Icon":
                    area.Icon = pair.Value as string;
                    break;
                case "Id":
                    break;
                default:
                    area.Add(GetTaskGroup(pair));
                    break;
                }
            }

            return area;
        }

        /// <summary>
        /// Recognised keys configure the group itself. Any other key becomes a task of this group.
        /// Values that are neither a string nor a list of strings fail the casts, and the exception
        /// aborts the whole parse.
        /// </summary>
        private static TaskGroup GetTaskGroup(KeyValuePair<string, object> g) {
            var group = new TaskGroup() { Name = g.Key };
            foreach(var pair in (IDictionary<string, object>) g.Value) {
                switch(pair.Key) {
                case "Icon":
                    group.Icon = pair.Value as string;
                    break;
                case "DetectPattern":
                    object detectPattern = pair.Value;
                    if(detectPattern is String)
                        group.DetectPatterns = new[] { new Glob((String)detectPattern) };
                    else
                        group.DetectPatterns = ((IList<object>)detectPattern).Cast<string>().Select(s => new Glob(s)).ToArray();
                    break;
                case "Detect":
                    object detect = pair.Value;
                    if(detect is String)
                        group.DetectKeys = new[] { new RegistryInfo((string)detect) };
                    else
                        group.DetectKeys = ((IList<object>)detect).Cast<string>().Select(s => new RegistryInfo(s)).ToArray();
                    break;
                case "DetectOS":
                    // CheckOS runs here at parse time, so the group stores a plain bool rather
                    // than a condition.
                    string detectOS = (string)pair.Value;
                    group.DetectOS = CheckOS(detectOS);
                    break;
                case "Id":
                    break;
                default:
                    group.Tasks.Add(GetTask(pair, group));
                    break;
                }
            }

            return group;
        }

        /// <summary>
        /// Splits the text into a leading operator made of non-digits and a version. Example:
        /// "&gt;=6.1" gives "&gt;=" and 6.1. On 6.1.7601 the running version is cut to 6.1, so the
        /// check is true. With "&lt;6.2" it is also true. A missing or unknown operator compares
        /// with &gt;=. The version part needs at least major.minor, because Version parsing rejects
        /// a single number.
        /// </summary>
        private static bool CheckOS(string detectOS) {
            var match = System.Text.RegularExpressions.Regex.Match(detectOS, @"^([^\d]*)(.*)$");
            var version = new Version(match.Groups[2].Value);
            var comparer = match.Groups[1].Value;
            // The running version is cut to as many parts as the given one, so "6.1" names every
            // 6.1 build.
            var running = new Version(Environment.OSVersion.Version.ToString(version.ToString().Split('.').Length));

            switch(comparer) {
            case ">=":
            case "":
                return running >= version;
            case "<":
                return running < version;
            case "=":
                return running == version;
            case "<=":
                return running <= version;
            case ">":
                return running > version;
            }

            return running >= version;
        }

        /// <summary>
        /// Builds one task, with Group pointing at the group it was parsed into. Every list-valued
        /// entry accepts either a single value or a list. Example: FilePattern "a" gives one Glob,
        /// and ["a","b"] gives two.
        /// </summary>
        private static Task GetTask(KeyValuePair<string, object> t, TaskGroup group) {
            var task = new Task() { Name = t.Key, Group = group };

            var dict = (IDictionary<string, object>) t.Value;
            // A missing Default means false. A present Default must be a bool, or the cast throws
            // and aborts parsing.
            task.Default = dict.ContainsKey("Default") && (bool) dict["Default"];

            object warning;
            if(dict.TryGetValue("Warning", out warning))
                task.Warning = warning as string;

            object detectPattern;
            if(dict.TryGetValue("DetectPattern", out detectPattern)) {
                if(detectPattern is String)
                    task.DetectPatterns = new[] { new Glob((String)detectPattern) };
                else
                    task.DetectPatterns = ((IList<object>)detectPattern).Cast<string>().Select(s => new Glob(s)).ToArray();
            }

            object filePattern;
            if(dict.TryGetValue("FilePattern", out filePattern)) {
                if(filePattern is String)
                    task.FilePatterns = new[] { new Glob((String)filePattern) };
                else
                    task.FilePatterns = ((IList<object>)filePattern).Cast<string>().Select(s => new Glob(s)).ToArray();
            }

            object ignoreFiles;
            if(dict.TryGetValue("IgnoreFiles", out ignoreFiles)) {
                if(ignoreFiles is String)
                    task.IgnoreFiles = new[] { new Glob((String)ignoreFiles) };
                else
                    task.IgnoreFiles = ((IList<object>)ignoreFiles).Cast<string>().Select(s => new Glob(s)).ToArray();
            }

            object detect;
            if(dict.TryGetValue("Detect", out detect)) {
                if(detect is String)
                    task.DetectKeys = new[] { new RegistryInfo((string)detect) };
                else
                    task.DetectKeys = ((IList<object>)detect).Cast<string>().Select(s => new RegistryInfo(s)).ToArray();
            }
            
            object regKey;
            if(dict.TryGetValue("RegKey", out regKey)) {
                if(regKey is String)
                    task.Keys = new[] { new RegistryInfo((string)regKey) };
                else
                    task.Keys = ((IList<object>)regKey).Cast<string>().Select(s => new RegistryInfo(s)).ToArray();
            }

            object detectCustom;
            dict.TryGetValue("DetectCustom", out detectCustom);

            object sqlite;
            if(dict.TryGetValue("SQLite", out sqlite)) {
                // A single SQLite entry is a dictionary, so that is what the code checks for here,
                // rather than a string.
                if(sqlite is IDictionary<string, object>)
                    task.SQLites = new[] { ConvertSQLite((IDictionary<string, object>)sqlite) };
                else
                    task.SQLites = ((IList<object>) sqlite).Cast<IDictionary<string, object>>().Select(s => ConvertSQLite(s)).ToArray();
            }

            object regex;
            if(dict.TryGetValue("Regex", out regex)) {
                if(regex is IDictionary<string, object>)
                    task.Regexes = new[] { ConvertRegex((IDictionary<string, object>)regex) };
                else
                    task.Regexes = ((IList<object>) regex).Cast<IDictionary<string, object>>().Select(r => ConvertRegex(r)).ToArray();
            }

            object detectOS;
            if(dict.TryGetValue("DetectOS", out detectOS)) {
                task.DetectOS = CheckOS((string)detectOS);
            }

            object customTask;
            if(dict.TryGetValue("CustomTask", out customTask)) {
                // A name not listed here leaves CustomTask null without any error.
                switch((string)customTask) {
                case "EmptyRecycleBin":
                    task.CustomTask = new EmptyRecycleBinTask(); 
                    break;
                case "Clipboard":
                    task.CustomTask = new Custom.ClipboardTask();
                    break;
                case "DNS":
                    task.CustomTask = new Custom.DnsTask();
                    break;
                case "StartMenuShortcuts":
                    task.CustomTask = new Custom.ShortcutTask { Glob = new Glob(@"{%CommonPrograms%,%Programs%}\**\*.lnk") };
                    break;
                case "DesktopShortcuts":
                    task.CustomTask = new Custom.ShortcutTask { Glob = new Glob(@"{%Desktop%,%PublicDesktop%}\**\*.lnk") };
                    break;
                case "ThumbnailCache":
                    task.CustomTask = new Custom.ThumbnailCacheTask();
                    break;
                case "JumpList":
                    task.CustomTask = new Custom.JumpListTask();
                    break;
                case "Prefetch":
                    task.CustomTask = new Custom.PrefetchTask();
                    break;
                case "CustomFiles":
                    task.CustomTask = new Custom.CustomFilesTask();
                    break;
                case "Autocomplete":
                    task.CustomTask = new Custom.AutocompleteTask();
                    break;
                case "Passwords":
                    task.CustomTask = new Custom.PasswordsTask();
                    break;
                case "SharedDlls":
                    task.CustomTask = new Custom.RegistryTasks.MissingSharedDLLsTask();
                    break;
                case "FileExtensions":
                    task.CustomTask = new Custom.RegistryTasks.UnusedFileExtensionsTask();
                    break;
                case "InvalidCLSID":
                    task.CustomTask = new Custom.RegistryTasks.InvalidCLSIDTask();
                    break;
                case "CLSID":
                    task.CustomTask = new Custom.RegistryTasks.CLSIDTask();
                    break;
                case "Interface":
                    task.CustomTask = new Custom.RegistryTasks.InterfaceTask();
                    break;
                case "Help":
                    task.CustomTask = new Custom.RegistryTasks.HelpTask();
                    break;
                case "Installer":
                    task.CustomTask = new Custom.RegistryTasks.InstallerTask();
                    break;
                case "ObsoleteSoftware":
                    task.CustomTask = new Custom.RegistryTasks.ObsoleteSoftwareTask();
                    break;
                case "MUICache":
                    task.CustomTask = new Custom.RegistryTasks.MUICacheTask();
                    break;
                case "Applications":
                    task.CustomTask = new Custom.RegistryTasks.ApplicationTask();
                    break;
                case "Fonts":
                    task.CustomTask = new Custom.RegistryTasks.FontsTask();
                    break;
                case "ApplicationPaths":
                    task.CustomTask = new Custom.RegistryTasks.ApplicationPathsTask();
                    break;
                case "Startup":
                    task.CustomTask = new Custom.RegistryTasks.StartupTask();
                    break;
                case "StartMenuOrder":
                    task.CustomTask = new Custom.RegistryTasks.StartMenuOrderTask();
                    break;
                case "Uninstall":
                    task.CustomTask = new Custom.RegistryTasks.UninstallTask();
                    break;
                case "SoundEvents":
                    task.CustomTask = new Custom.RegistryTasks.SoundEventsTask();
                    break;
                case "Services":
                    task.CustomTask = new Custom.RegistryTasks.ServicesTask();
                    break;
                case "FreeSpace":
                    task.CustomTask = new Custom.FreeSpaceTask();
                    break;
                case "LastDownloadLocation":
                    task.CustomTask = new Custom.LastDownloadLocationTask();
                    break;
                }
            }

            return task;
        }

        /// <summary>
        /// The File, Pattern and Replacement keys are all required; the indexer throws when one is
        /// absent. Patterns and Replacements are later paired by index, so their order matters.
        /// </summary>
        private static RegexInfo ConvertRegex(IDictionary<string, object> dict) {
            var info = new RegexInfo();
            if(dict["File"] is string) 
                info.Paths = new[] { new Glob((string)dict["File"]) };
            else
                info.Paths = ((IList<object>)dict["File"]).Cast<string>().Select(s => new Glob(s)).ToArray();
            
            if(dict["Pattern"] is string) 
                info.Patterns = new[] { (string)dict["Pattern"] };
            else
                info.Patterns = ((IList<object>)dict["Pattern"]).Cast<string>().ToArray();
            
            if(dict["Replacement"] is string) 
                info.Replacements = new[] { (string)dict["Replacement"] };
            else
                info.Replacements = ((IList<object>)dict["Replacement"]).Cast<string>().ToArray();

            return info;
        }

        /// <summary>
        /// The db and sql keys are both required. Every query runs against every database that the
        /// globs match.
        /// </summary>
        private static SQLite ConvertSQLite(IDictionary<string, object> dict) {
            var info = new SQLite();
            if(dict["db"] is string) 
                info.DatabasePath = new[] { new Glob((string)dict["db"]) };
            else
                info.DatabasePath = ((IList<object>)dict["db"]).Cast<string>().Select(s => new Glob(s)).ToArray();
            
            if(dict["sql"] is string) 
                info.Queries = new[] { (string)dict["sql"] };
            else
                info.Queries = ((IList<object>)dict["sql"]).Cast<string>().ToArray();

            return info;
        }
    }
}
