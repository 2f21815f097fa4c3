/*
 * Integration tests of the cleaner's task machinery, run against folders made by TestEnvironment.
 * Each task test runs TestEnvironment.Run(false, …) as an analysis that lists what would go and
 * deletes nothing, then Run(true, …) as the clean, and reads ServiceLocator.TaskExecutor.Results
 * for the task. TaskGroup keeps the loaded catalogue in a private static field. Tests that write
 * task files, or need the embedded catalogue, clear that field by reflection before and after so
 * they do not see a cached copy. Some tests start ln, dd, mkfs.ext2, mount and umount, so they
 * need a Linux host with those tools, and mounting needs the right to do so.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Cleaner.Lib.Config;
using Cleaner.Lib.Database;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Helper.SecureDelete;
using Cleaner.Lib.Task;
using Cleaner.Lib.Task.Custom;
using Cleaner.Lib.Task.Custom.RegistryTasks;
using Xunit;

namespace Cleaner.Tests
{
    public class FileTaskTests
    {
        public FileTaskTests()
        {
            TestEnvironment.Init();
        }

        /// <summary>
        /// Nulls TaskGroup's cached catalogue so the next AllTasks read loads it again.
        /// </summary>
        private static void ResetAllTasks()
        {
            typeof(TaskGroup).GetField("_allTasks", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void AllTasksReadsTasksConfBesideTheProgramMergesAdditionsAndDropsUndetected()
        {
            // An ini file in this folder is what makes the "Found" group's DetectPattern match.
            var detected = TestEnvironment.NewFolder("Temp", "detected-app");
            File.WriteAllText(Path.Combine(detected, "app.ini"), "");
            // A plain major.minor names every build of the running system.
            var os = Environment.OSVersion.Version.ToString(2);
            // Inside "Found", OldOS asks for an OS below 1.0 and NoKey for a registry key that is
            // not there, so both must fail detection. Among the groups, "Missing" and "Old" must
            // fail and the three DetectOS groups pass: for example, on 6.1 the checks are ">=1.0",
            // "=6.1" and "<=6.1".
            File.WriteAllText(TaskGroup.FileTasks, @"
""Area"": {
  ""Icon"": ""windows.png"",
  ""Found"": { ""DetectPattern"": ""%Temp%\\detected-app\\*.ini"",
    ""Plain"": { ""FilePattern"": ""%Temp%\\detected-app\\*.log"", ""Default"": true },
    ""OldOS"": { ""DetectOS"": ""<1.0"" },
    ""NoKey"": { ""Detect"": ""HKCU\\Software\\NoSuchVendor"" },
    ""Warned"": { ""Warning"": ""CookiesWarning"" } },
  ""Missing"": { ""DetectPattern"": [ ""%Temp%\\no-such-app\\*"" ], ""T"": { } },
  ""Old"": { ""DetectOS"": ""<1.0"", ""T"": { } },
  ""NewOS"": { ""DetectOS"": "">=1.0"", ""T"": { } },
  ""SameOS"": { ""DetectOS"": ""=" + os + @""", ""T"": { } },
  ""UpToOS"": { ""DetectOS"": ""<=" + os + @""", ""T"": { } }
}");
            // The additions file adds a task to an existing group and a whole new area, and both
            // must be merged into the catalogue read from the main file.
            File.WriteAllText(TaskGroup.AdditionalTasks, @"
""Area"": { ""Found"": { ""Added"": { } } },
""Extra"": { ""G"": { ""T"": { } } }");
            ResetAllTasks();
            try
            {
                IDictionary<string, TaskArea> all;
                // Another program holding the file open for reading only does not keep it from
                // being read.
                using (new FileStream(TaskGroup.FileTasks, FileMode.Open, FileAccess.Read, FileShare.Read))
                    all = TaskGroup.AllTasks;
                // The keys are sorted because the test does not depend on the dictionary's order.
                Assert.Equal(new[] { "Area", "Extra" }, all.Keys.OrderBy(k => k));
                var area = all["Area"];
                Assert.Equal("windows.png", area.Icon);
                var found = area.Single(g => g.Name == "Found");
                // ActiveTasks keeps the file's order and puts the merged "Added" last. OldOS and
                // NoKey are left out by their detection, while a Warning does not remove a task.
                Assert.Equal(new[] { "Plain", "Warned", "Added" }, found.ActiveTasks.Select(t => t.Name));
                Assert.True(found.Tasks.Single(t => t.Name == "Plain").Default);
                Assert.Equal("CookiesWarning", found.Tasks.Single(t => t.Name == "Warned").Warning);
                // "Missing" and "Old" stay in the area but are inactive: the first matches no file
                // and the second needs an OS below 1.0.
                Assert.Equal(new[] { "Found", "NewOS", "SameOS", "UpToOS" }, area.Where(g => g.Active).Select(g => g.Name));
            }
            finally
            {
                // Deleting both files and the cache lets later tests load the embedded catalogue
                // again.
                File.Delete(TaskGroup.FileTasks);
                File.Delete(TaskGroup.AdditionalTasks);
                ResetAllTasks();
            }
        }

        [Fact]
        public void EmbeddedTasksHoldEveryCustomTask()
        {
            ResetAllTasks();
            var tasks = TaskGroup.AllTasks.Values.SelectMany(a => a).SelectMany(g => g.Tasks).ToList();
            // The count of embedded tasks with a CustomTask is pinned at 30, so adding or removing
            // one there means changing this number.
            Assert.Equal(30, tasks.Count(t => t.CustomTask != null));
            Assert.Contains(tasks, t => t.SQLites != null);
            Assert.Contains(tasks, t => t.Regexes != null);
            Assert.Contains(tasks, t => t.Keys != null);
            ResetAllTasks();
        }

        [Fact]
        public void FilePatternTaskDeletesMatchesButNotIgnoredFiles()
        {
            var folder = TestEnvironment.NewFolder("Temp", "pattern");
            var old = TestEnvironment.WriteFile(Path.Combine(folder, "a.tmp"));
            var nested = TestEnvironment.WriteFile(Path.Combine(folder, "Sub", "B.TMP"));
            var kept = TestEnvironment.WriteFile(Path.Combine(folder, "keep.txt"));
            var ignoredByTask = TestEnvironment.WriteFile(Path.Combine(folder, "locked", "c.tmp"));
            var ignoredByUser = TestEnvironment.WriteFile(Path.Combine(folder, "mine", "d.tmp"));
            // Folders in the user's IgnoredFiles setting are skipped just like the task's own
            // IgnoreFiles.
            ServiceLocator.Settings.IgnoredFiles.Add(Path.Combine(folder, "mine"));
            // Matched folders: one emptied by the clean, one holding a file the task keeps.
            var cache = Path.Combine(folder, "cache");
            var page = TestEnvironment.WriteFile(Path.Combine(cache, "History.IE5", "page.htm"));
            var index = TestEnvironment.WriteFile(Path.Combine(cache, "History.IE5", "index.dat"));
            var emptied = Path.GetDirectoryName(TestEnvironment.WriteFile(Path.Combine(cache, "gone", "x.htm")));

            // The first glob takes *.tmp at any depth, and matching ignores case, so Sub\B.TMP
            // counts. The second glob takes everything under cache. IgnoreFiles then removes the
            // locked folder and every index.dat.
            var task = new Task
            {
                Name = "Temp", Group = TestEnvironment.Group(), Default = true,
                FilePatterns = new[] { new Glob(@"%Temp%\pattern\**\*.tmp"), new Glob(@"%Temp%\pattern\cache\**\*") },
                IgnoreFiles = new[] { new Glob(@"%Temp%\pattern\locked"), new Glob(@"%Temp%\pattern\**\index.dat") },
            };
            TestEnvironment.Run(false, task);
            var results = ServiceLocator.TaskExecutor.Results[task].OfType<FileSystemTaskResult>().ToList();
            // The analysis lists the matched files and also the matched folders History.IE5 and
            // gone. The files keep.txt, locked\c.tmp, mine\d.tmp and index.dat are absent.
            Assert.Equal(new[] { old, nested, Path.Combine(cache, "History.IE5"), page, emptied, Path.Combine(emptied, "x.htm") }.OrderBy(p => p), results.Select(r => r.Description).OrderBy(p => p));
            Assert.Equal(16, results.Sum(r => r.Size));
            // The analysis must leave every file in place.
            Assert.True(File.Exists(old));

            TestEnvironment.Run(true, task);
            Assert.All(ServiceLocator.TaskExecutor.Results[task], r => Assert.False(r.Error, r.Description));
            // The clean reports the same 16 bytes that the analysis found, with no result flagged
            // as an error.
            Assert.Equal(16, ServiceLocator.TaskExecutor.Results[task].Sum(r => r.Size));
            Assert.False(File.Exists(old));
            Assert.False(File.Exists(nested));
            Assert.False(File.Exists(page));
            // The folder gone held only a matched file, so it is removed as well. History.IE5
            // survives because the ignored index.dat is still in it.
            Assert.False(Directory.Exists(emptied));
            Assert.True(File.Exists(kept));
            Assert.True(File.Exists(ignoredByTask));
            Assert.True(File.Exists(ignoredByUser));
            Assert.True(File.Exists(index));
        }

        [Fact]
        public void CustomFilesRespectTheirAge()
        {
            var folder = TestEnvironment.NewFolder("Temp", "custom");
            var fresh = TestEnvironment.WriteFile(Path.Combine(folder, "fresh.log"));
            var stale = TestEnvironment.WriteFile(Path.Combine(folder, "stale.log"));
            // Ten days old, this file is past the 7-day limit set below, while fresh.log is
            // younger than a day.
            File.SetLastWriteTime(stale, DateTime.Now.AddDays(-10));
            var any = TestEnvironment.WriteFile(Path.Combine(folder, "any.bak"));
            // CustomFiles maps a pattern or folder to a minimum age in days. So *.log goes only
            // after 7 days, *.bak at 0 goes at any age, and the junk folder at 0 goes with its
            // whole subtree.
            ServiceLocator.Settings.CustomFiles[Path.Combine(folder, "*.log")] = 7;
            ServiceLocator.Settings.CustomFiles[Path.Combine(folder, "*.bak")] = 0;
            var junk = Path.Combine(folder, "junk");
            TestEnvironment.WriteFile(Path.Combine(junk, "sub", "file.txt"));
            ServiceLocator.Settings.CustomFiles[junk] = 0;

            TestEnvironment.Run(true, TestEnvironment.CustomTask(new CustomFilesTask()));

            Assert.True(File.Exists(fresh));
            Assert.False(File.Exists(stale));
            Assert.False(File.Exists(any));
            Assert.False(Directory.Exists(junk));
        }

        [Fact]
        public void RegexTaskRewritesMatchingFilesOnly()
        {
            var folder = TestEnvironment.NewFolder("AppData", "regex");
            var prefs = TestEnvironment.WriteFile(Path.Combine(folder, "prefs.js"), "user_pref(\"keep\", 1);\nuser_pref(\"lastDir\", \"/home\");\n");
            var other = TestEnvironment.WriteFile(Path.Combine(folder, "other.js"), "nothing here\n");
            var task = new Task
            {
                Name = "Regex", Group = TestEnvironment.Group(),
                Regexes = new[] { new RegexInfo { Paths = new[] { new Glob(@"%AppData%\regex\*.js") }, Patterns = new[] { "^user_pref\\(\"(lastDir)\", .*\\);\\n", "keep" }, Replacements = new[] { "", "kept" } } },
            };
            TestEnvironment.Run(false, task);
            // Only files that some pattern matches are listed, so other.js, with neither text,
            // does not appear.
            Assert.Equal(new[] { prefs }, ServiceLocator.TaskExecutor.Results[task].OfType<RegexTaskResult>().Select(r => r.Info.FullName));

            TestEnvironment.Run(true, task);
            Assert.Equal("user_pref(\"kept\", 1);\n", File.ReadAllText(prefs));
            Assert.Equal("nothing here\n", File.ReadAllText(other));
        }

        [Fact]
        public void SQLiteTaskRunsItsQueriesAndReportsAFailingOne()
        {
            var folder = TestEnvironment.NewFolder("AppData", "sqlite");
            var db = Path.Combine(folder, "places.sqlite");
            // Running the query on a path that does not exist yet creates the database with two
            // rows.
            SQLite.Query(db, "CREATE TABLE visits (url TEXT); INSERT INTO visits VALUES ('a'), ('b');");
            var task = new Task
            {
                Name = "SQLite", Group = TestEnvironment.Group(),
                SQLites = new[] { new SQLite { DatabasePath = new[] { new Glob(@"%AppData%\sqlite\*.sqlite") }, Queries = new[] { "DELETE FROM visits;", "VACUUM;" } } },
            };
            TestEnvironment.Run(true, task);
            // One database matches the glob, so there is exactly one result.
            var result = (SQLiteTaskResult)ServiceLocator.TaskExecutor.Results[task].Single();
            Assert.False(result.Error);
            Assert.Equal("0", SQLite.Query(db, "SELECT COUNT(*) FROM visits;").Trim());

            // The same task is rerun with a query that fails. The failure must come back as a
            // result with the "ErrorCleaningDatabase" key rather than as an exception.
            task.SQLites[0].Queries = new[] { "DELETE FROM no_such_table;" };
            TestEnvironment.Run(true, task);
            result = (SQLiteTaskResult)ServiceLocator.TaskExecutor.Results[task].Single();
            Assert.True(result.Error);
            Assert.Equal("ErrorCleaningDatabase", result.ErrorDescription);
        }

        [Fact]
        public void DeleteMethodsOverwriteBeforeDeleting()
        {
            var folder = TestEnvironment.NewFolder("Temp", "secure");
            var file = TestEnvironment.WriteFile(Path.Combine(folder, "secret.txt"), "secret data");
            // A second name for the same data shows what was written over it.
            var link = Path.Combine(folder, "link");
            // Creates a hard link with ln, so the link still reaches the file's data after the
            // name secret.txt is deleted.
            Process.Start("ln", $"\"{file}\" \"{link}\"").WaitForExit();
            ServiceLocator.Settings.DeleteMethod = Method.ThreePasses;

            // With ThreePasses, the data is overwritten in place before the name goes, so the link
            // sees the new bytes.
            FileHelper.Delete(folder + "/secret.txt");

            Assert.False(File.Exists(file));
            var left = File.ReadAllBytes(link);
            // 11 is the length of "secret data"; the overwrite keeps the file's length but none of
            // its text.
            Assert.Equal(11, left.Length);
            Assert.DoesNotContain("secret", System.Text.Encoding.ASCII.GetString(left));
        }

        [Fact]
        public void FreeSpaceIsWipedOnTheChosenDrive()
        {
            var folder = TestEnvironment.NewFolder("Temp", "wipe");
            var image = Path.Combine(folder, "disk.img");
            var mount = Path.Combine(folder, "mnt");
            Directory.CreateDirectory(mount);
            // A 4 MiB zero-filled image, formatted as ext2 and loop-mounted, gives a small drive
            // whose free blocks can be searched afterwards.
            Assert.Equal(0, Run("dd", $"if=/dev/zero of={image} bs=1M count=4"));
            Assert.Equal(0, Run("mkfs.ext2", $"-q -F {image}"));
            Assert.Equal(0, Run("mount", $"-o loop {image} {mount}"));
            try
            {
                // The marker, 23 characters repeated 200 times (4600 bytes), is flushed to the
                // image, then deleted and flushed again, so its blocks are free but still hold the
                // text.
                File.WriteAllText(Path.Combine(mount, "deleted.txt"), string.Concat(Enumerable.Repeat("MARKER-OF-DELETED-DATA ", 200)));
                Run("sync", "");
                File.Delete(Path.Combine(mount, "deleted.txt"));
                Run("sync", "");
                // Ticked on the settings page with no saved list, the drive joins the system drive.
                ServiceLocator.Settings.FreeSpaceDrives = null;
                ServiceLocator.Running = true;
                using (var form = new System.Windows.Forms.Form())
                {
                    form.Controls.Add(new Cleaner.Win.Options.SettingsUserControl());
                    form.Show();
                    var drives = (System.Windows.Forms.ListView)form.Controls.Find("FreeSpaceDrivesListView", true).Single();
                    drives.Items.Cast<Cleaner.Win.Options.SettingsUserControl.DriveListViewItem>().Single(i => i.Drive.Name == mount).Checked = true;
                    // Checking the mount's item saves the list as the system drive "/" plus the
                    // mount, because no list was saved before.
                    Assert.Equal(new[] { "/", mount }, ServiceLocator.Settings.FreeSpaceDrives);
                }
                ServiceLocator.Running = false;
                // The list is then cut to the mount alone so that only the small image is wiped.
                ServiceLocator.Settings.FreeSpaceDrives = new List<string> { mount };
                ServiceLocator.Settings.FreeSpaceMethod = Method.OnePass;

                var task = TestEnvironment.CustomTask(new FreeSpaceTask());
                TestEnvironment.Run(true, task);

                var result = (FreeSpaceTaskResult)ServiceLocator.TaskExecutor.Results[task].Single();
                Assert.False(result.Error);
                // After the wipe, nothing is left on the drive except ext2's own lost+found.
                Assert.Equal(new[] { "lost+found" }, Directory.GetFileSystemEntries(mount).Select(Path.GetFileName));
            }
            finally
            {
                // Unmounting in finally keeps a failed assert from leaving the loop mount in
                // place.
                Run("umount", mount);
            }
            // The image is read only after unmounting, when all writes have reached it, and the
            // freed blocks must no longer hold the marker.
            Assert.DoesNotContain("MARKER-OF-DELETED-DATA", File.ReadAllText(image));
        }

        private static int Run(string file, string args)
        {
            // UseShellExecute false starts the program directly, and the helper waits for it so
            // the exit code can be checked.
            var process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
            process.WaitForExit();
            return process.ExitCode;
        }

        [Fact]
        public void ShortcutTasksFindLinksWhoseTargetIsGone()
        {
            var desktop = TestEnvironment.Folder("Desktop");
            var target = TestEnvironment.WriteFile(Path.Combine(TestEnvironment.NewFolder("ProgramFiles", "App"), "app.exe"));
            var sound = Path.Combine(desktop, "sound.lnk");
            var broken = Path.Combine(desktop, "broken.lnk");
            // This shortcut's target exists, and its icon path uses %ProgramFiles%, which
            // ShellShortcut must expand to the same file.
            ShellLink.Write(sound, target, "%ProgramFiles%/App/app.exe");
            ShellLink.Write(broken, Path.Combine(TestEnvironment.Folder("ProgramFiles"), "Gone", "gone.exe"));
            var programs = TestEnvironment.Folder("Programs");
            var brokenInMenu = Path.Combine(TestEnvironment.NewFolder("Programs", "Old"), "old.lnk");
            // A broken link in a subfolder of the Start Menu checks that StartMenuShortcuts looks
            // below the top level.
            ShellLink.Write(brokenInMenu, "/no/such/old.exe");

            using (var shortcut = new ShellShortcut(sound))
            {
                Assert.Equal(target, shortcut.Path);
                Assert.Equal(target, shortcut.IconPath);
            }

            // These two tasks come from the catalogue in AllTasks, not from tasks built in the
            // test.
            var groups = TaskGroup.AllTasks["Windows"].Single(g => g.Name == "WindowsExplorer");
            var desktopTask = groups.Tasks.Single(t => t.Name == "DesktopShortcuts");
            var menuTask = groups.Tasks.Single(t => t.Name == "StartMenuShortcuts");
            TestEnvironment.Run(true, desktopTask, menuTask);

            Assert.True(File.Exists(sound));
            Assert.False(File.Exists(broken));
            Assert.False(File.Exists(brokenInMenu));
        }

        /// <summary>
        /// A custom task that cancels the executor during its own analysis and counts how often it
        /// is called.
        /// </summary>
        private class SlowTask : ICustomTask
        {
            public int Runs;

            public IEnumerable<TaskResult> Analyze(Task task)
            {
                Runs++;
                ServiceLocator.TaskExecutor.Cancel();
                yield break;
            }
        }

        [Fact]
        public void CancelledRunStopsBetweenTasks()
        {
            var slow = new SlowTask();
            var first = TestEnvironment.CustomTask(slow, "First");
            var second = TestEnvironment.CustomTask(slow, "Second");
            TestEnvironment.Run(false, first, second);

            // One SlowTask object backs both tasks, so a count of 1 proves the second task never
            // ran.
            Assert.Equal(1, slow.Runs);
            Assert.True(ServiceLocator.TaskExecutor.Cancelled);
            // A cancelled run ends with no results and an empty task list.
            Assert.Empty(ServiceLocator.TaskExecutor.Results);
            Assert.Empty(ServiceLocator.TaskExecutor.Tasks);
        }

        [Fact]
        public void GlobsMatchAlternativesLevelsAndSingleCharactersWithoutCase()
        {
            var folder = TestEnvironment.NewFolder("Temp", "Glob");
            foreach (var f in new[] { "a1.txt", "a22.txt", "B1.TXT", "deep/er/c3.txt", "x.log", "{id}/d.txt" })
                TestEnvironment.WriteFile(Path.Combine(folder, f));

            // Lists each match's path relative to the test folder, sorted, for comparison.
            Func<string, IEnumerable<string>> names = p => new Glob(p).Expand().Select(i => i.FullName.Substring(folder.Length + 1)).OrderBy(n => n);
            // The pattern says "glob" but the folder is "Glob", so folder names match without case
            // too. ? stands for exactly one character, so a22.txt is not matched.
            Assert.Equal(new[] { "a1.txt", "B1.TXT" }, names(@"%Temp%\glob\?1.txt"));
            // Forward slashes work as separators, and {a*,x.log} matches either alternative.
            Assert.Equal(new[] { "a1.txt", "a22.txt", "x.log" }, names(@"%Temp%/Glob/{a*,x.log}"));
            Assert.Equal(new[] { "deep/er/c3.txt" }, names(@"%Temp%\Glob\**\c*.txt"));
            // Braces without a comma are literal, so {id} is matched as a folder name.
            Assert.Equal(new[] { "{id}/d.txt" }, names(@"%Temp%\Glob\{id}\*"));
            // An unknown variable gives no matches instead of an error.
            Assert.Empty(names(@"%NoSuchFolder%\*"));
            // Two Globs built from the same pattern are equal.
            Assert.Equal(new Glob("%Temp%\\*"), new Glob("%Temp%\\*"));
            Assert.Matches(Glob.GlobToRegex("Run*"), "RunOnce");
            // * stops at a backslash, so it never crosses a key or folder level.
            Assert.DoesNotMatch(Glob.GlobToRegex("Run*"), "Run\\Once");
        }

        [Theory]
        [InlineData("\"C:\\Program Files\\App\\app.exe\" /run", "C:\\Program Files\\App\\app.exe")]
        [InlineData("C:\\Program Files\\App\\app.exe -minimized", "C:\\Program Files\\App\\app.exe")]
        [InlineData("C:\\Tools\\agent /s", "C:\\Tools\\agent")]
        [InlineData(null, null)]
        public void FixPathKeepsTheFileOfACommandLine(string commandLine, string path)
        {
            // The file is the text inside the quotes when quoted, otherwise the text up to the
            // argument: up to .exe, or up to the space before "/s" when there is no extension.
            // Null gives null.
            Assert.Equal(path, RegistryPathHelper.FixPath(commandLine));
        }

        [Fact]
        public void SafePathsAreAbsoluteLocalAndExpanded()
        {
            // A path counts as safe when it is absolute, local and fully expanded, even if the
            // file is missing. Relative, UNC, unexpanded and null paths do not.
            Assert.True(FileHelper.IsSafePath("/usr/bin/missing"));
            Assert.False(FileHelper.IsSafePath("relative\\app.exe"));
            Assert.False(FileHelper.IsSafePath(@"\\server\share\app.exe"));
            Assert.False(FileHelper.IsSafePath("%Unknown%\\app.exe"));
            Assert.False(FileHelper.IsSafePath(null));
        }
    }
}
