/*
 * Runs the built-in Windows-area tasks and the restore, uninstall and machine-description code
 * against files, registry keys and environment variables that each test prepares. Each test then
 * checks both what analysis reports and what executing the tasks leaves behind. A task goes
 * through TestEnvironment.Run, and its outcome is read from ServiceLocator.TaskExecutor.Results,
 * keyed by the task object. xUnit builds a new instance per test, so the constructor's
 * TestEnvironment.Init runs before each one. Clipboard calls are moved onto a single-threaded
 * apartment thread by Sta.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Restore;
using Cleaner.Lib.Task;
using Cleaner.Lib.Task.Custom;
using Cleaner.Lib.Uninstall;
using Microsoft.Win32;
using Xunit;

namespace Cleaner.Tests
{
    /// <summary>
    /// The jobs that reach Windows itself, run through the program's tasks and scanners against
    /// the stand-ins of stubs/.
    /// </summary>
    public class HostTests
    {
        public HostTests()
        {
            TestEnvironment.Init();
        }

        /// <summary>
        /// Looks a built-in task up by area key, group name and task name. Each Single throws when
        /// the name is missing or appears twice, so a renamed task fails the test here rather than
        /// further on.
        /// </summary>
        private static Task BuiltIn(string area, string group, string name)
        {
            return TaskGroup.AllTasks[area].Single(g => g.Name == group).Tasks.Single(t => t.Name == name);
        }

        /// <summary>
        /// Runs one task in analyse (execute false) or clean mode and returns its only result.
        /// SingleOrDefault yields null when the task reported nothing, which the tests use to check
        /// that a cleaned task finds nothing more. It throws if the task reported more than one
        /// result.
        /// </summary>
        private static TaskResult RunOne(bool execute, Task task)
        {
            TestEnvironment.Run(execute, task);
            return ServiceLocator.TaskExecutor.Results[task].SingleOrDefault();
        }

        [Fact]
        public void RecycleBinIsCountedAndEmptied()
        {
            // Follows the XDG rule for the user's trash: XDG_DATA_HOME when it is set and
            // non-empty, else HOME/.local/share, with Trash under it.
            var data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            var trash = Path.Combine(string.IsNullOrEmpty(data) ? Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".local", "share") : data, "Trash");
            // Two items of 5 and 3 bytes, one nested in a folder, plus a record in info. The
            // expected size is 5 + 3 = 8, so the nested file is counted and the 12-byte .trashinfo
            // file is not.
            TestEnvironment.WriteFile(Path.Combine(trash, "files", "a.txt"), "12345");
            TestEnvironment.WriteFile(Path.Combine(trash, "files", "dir", "b.txt"), "123");
            TestEnvironment.WriteFile(Path.Combine(trash, "info", "a.txt.trashinfo"), "[Trash Info]");
            var task = BuiltIn("Windows", "System", "EmptyRecycleBin");

            var found = (EmptyRecycleBinTaskResult)RunOne(false, task);
            Assert.Equal(2, found.FileCount);
            Assert.Equal(8, found.Size);
            Assert.Equal("Recycle bin with 2 items", found.Description);

            // Execute mode must empty both files and info. The later analysis then returns null
            // because nothing is left to report.
            Assert.False(RunOne(true, task).Error);
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(trash, "files")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(trash, "info")));
            Assert.Null(RunOne(false, task));
        }

        [Fact]
        public void DnsCacheIsCountedAndFlushed()
        {
            // The DnsCache variable names the file the task reads. Three lines are written but two
            // entries are expected, so the line whose second field differs is not counted.
            var cache = Environment.GetEnvironmentVariable("DnsCache");
            File.WriteAllLines(cache, new[] { "one.example 1", "two.example 1", "six.example 28" });
            var task = BuiltIn("Windows", "System", "DNSCache");

            Assert.Equal(2, ((DnsTaskResult)RunOne(false, task)).EntryCount);
            Assert.False(RunOne(true, task).Error);
            // Flushing is checked by the file being truncated to zero bytes rather than deleted.
            Assert.Equal(0, new FileInfo(cache).Length);
        }

        [Fact]
        public void JumpListsAndThumbnailCacheAreSizedAndCleaned()
        {
            var recent = Path.Combine(TestEnvironment.Folder("AppData"), "Microsoft", "Windows", "Recent");
            // Jump list files of 10 and 5 bytes give the expected 15; the thumbnail cache file is
            // 300 bytes on its own.
            var jumpList = TestEnvironment.WriteFile(Path.Combine(recent, "AutomaticDestinations", "1b4dd67f29cb1962.automaticDestinations-ms"), "1234567890");
            TestEnvironment.WriteFile(Path.Combine(recent, "CustomDestinations", "28c8b86deab549a1.customDestinations-ms"), "12345");
            var thumbnails = TestEnvironment.WriteFile(Path.Combine(TestEnvironment.Folder("LocalAppData"), "Microsoft", "Windows", "Explorer", "thumbcache_256.db"), new string('x', 300));
            var jumpTask = BuiltIn("Windows", "WindowsExplorer", "JumpLists");
            var thumbnailTask = BuiltIn("Windows", "WindowsExplorer", "ThumbnailCache");

            Assert.Equal(15, RunOne(false, jumpTask).Size);
            Assert.Equal(300, RunOne(false, thumbnailTask).Size);

            // Both tasks clean in one pass. The final analysis returns null because the thumbnail
            // file is gone.
            TestEnvironment.Run(true, jumpTask, thumbnailTask);
            Assert.False(File.Exists(jumpList));
            Assert.False(File.Exists(thumbnails));
            Assert.Null(RunOne(false, thumbnailTask));
        }

        [Fact]
        public void InternetExplorerFormDataAndPasswordsAreClearedByRundll32()
        {
            // The trailing backslash lets Storage1 and Storage2 be appended as subkeys; one holds
            // form data, the other a password entry.
            const string intelliForms = @"Software\Microsoft\Internet Explorer\IntelliForms\";
            using (var key = Registry.CurrentUser.CreateSubKey(intelliForms + "Storage1"))
                key.SetValue("form", "data");
            using (var key = Registry.CurrentUser.CreateSubKey(intelliForms + "Storage2"))
                key.SetValue("site", "password");
            var autocomplete = BuiltIn("Windows", "InternetExplorer", "AutocompleteFormHistory");
            var passwords = BuiltIn("Windows", "InternetExplorer", "SavedPasswords");

            // Both tasks execute in one pass. Every result of that run must be free of errors, and
            // neither Storage subkey may remain.
            TestEnvironment.Run(true, autocomplete, passwords);

            Assert.All(ServiceLocator.TaskExecutor.Results.Values.SelectMany(r => r), r => Assert.False(r.Error));
            Assert.Null(Registry.CurrentUser.OpenSubKey(intelliForms + "Storage1"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(intelliForms + "Storage2"));
        }

        /// <summary>
        /// Runs the action on a new thread set to a single-threaded apartment and blocks until it
        /// ends, because Windows Forms Clipboard calls need STA.
        /// </summary>
        private static void Sta(Action action)
        {
            var thread = new Thread(() => action());
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        [Fact]
        public void ClipboardIsOfferedWhileItHoldsSomethingAndCleared()
        {
            var task = BuiltIn("Windows", "System", "Clipboard");
            // Seeds the clipboard so analysis has something to offer; only the result type is
            // checked.
            Sta(() => System.Windows.Forms.Clipboard.SetText("copied secret"));

            Assert.IsType<ClipboardTaskResult>(RunOne(false, task));
            Assert.False(RunOne(true, task).Error);
            string text = null;
            Sta(() => text = System.Windows.Forms.Clipboard.GetText());
            // Clipboard.GetText returns an empty string, not null, when no text is held, so an
            // empty string shows the clear worked.
            Assert.Equal("", text);
        }

        [Fact]
        public void RestorePointsAreListedAndDeleted()
        {
            // Each line is sequence number|CIM-style timestamp|description. The timestamp's
            // trailing +000 or +060 is an offset in minutes.
            File.WriteAllLines(Environment.GetEnvironmentVariable("RestorePoints"), new[]
            {
                "41|20240115103000.000000+000|Installed Vendor App",
                "42|20240220080000.000000+060|Windows Update",
            });

            var points = RestoreScanner.Scan().ToList();
            Assert.Equal(new uint[] { 41, 42 }, points.Select(p => p.SequenceNumber));
            Assert.Equal("Windows Update", points[1].Description);
            // 08:00 at a +60-minute offset is 07:00 UTC, so the offset must be applied when the
            // time is parsed.
            Assert.Equal(new DateTime(2024, 2, 20, 7, 0, 0, DateTimeKind.Utc), points[1].CreationTime.ToUniversalTime());

            points[0].Delete();
            Assert.Equal(new uint[] { 42 }, RestoreScanner.Scan().Select(p => p.SequenceNumber));
            // Deleting the same point a second time must raise Win32Exception because the point no
            // longer exists.
            Assert.Throws<System.ComponentModel.Win32Exception>(() => points[0].Delete());
        }

        [Fact]
        public void InstallerProductIsUninstalledByMsiexecAndItsKeyWatchedGoing()
        {
            const string code = "{6F3A4B1C-0D2E-4F5A-8B7C-9D0E1F2A3B4C}";
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + code))
            {
                key.SetValue("DisplayName", "Installer Product");
                key.SetValue("WindowsInstaller", 1);
            }
            var product = SoftwareScanner.Scan().Single(p => p.Name == "Installer Product");
            // Both sides are lowercased, so only the code must match, not its letter case.
            Assert.Equal(code.ToLowerInvariant(), product.Guid.ToLowerInvariant());

            // As the Uninstall tab does: start the uninstaller, then watch the product's key.
            var process = Process.Start("msiexec.exe", "/x " + product.Guid);
            var monitor = new RegistryMonitor(product.Info.ToString(), product.Info.Option);
            var gone = new ManualResetEventSlim();
            // Any change event reopens the product's key, and gone is set only once Open returns
            // null. A change that leaves the key in place does not count.
            monitor.RegChanged += (s, e) => { using (var k = product.Info.Open()) if (k == null) gone.Set(); };
            monitor.Start();

            // msiexec must end within 30 s with exit code 0, and the key's removal must be seen
            // within a further 5 s. A fresh scan then confirms the product is no longer listed.
            Assert.True(process.WaitForExit(30000));
            Assert.Equal(0, process.ExitCode);
            Assert.True(gone.Wait(5000));
            Assert.DoesNotContain(SoftwareScanner.Scan(), p => p.Name == "Installer Product");
        }

        [Fact]
        public void MachineIsDescribedFromThisSystem()
        {
            // Substring(12) drops the 12 characters of PRETTY_NAME=, and Trim removes the quotes
            // around the value. Specs.OS must begin with that name.
            var release = File.ReadAllLines("/etc/os-release").Single(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
            Assert.StartsWith(release, Specs.OS);
            Assert.EndsWith(" RAM", Specs.Hardware);
            // 1536 / 1024 = 1.5, shown with one decimal and the KB unit.
            Assert.Equal("1.5 KB", Specs.FormatSize(1536));
        }
    }
}
