/*
 * Checks the registry-cleaning tasks, the startup scanner, the software scanner, the registry
 * backup writer and the key monitor against keys the tests create. The main test seeds one broken
 * entry and, where it can, one sound entry per task. It analyses all Registry-area tasks plus two
 * Internet Explorer tasks, asserts that every broken entry is reported and no sound one is, then
 * executes them and checks what was removed and what was kept. Broken entries point at gone.exe in
 * the vendor folder, which is never written; sound ones point at app.exe, which the constructor
 * creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Startup;
using Cleaner.Lib.Task;
using Cleaner.Lib.Uninstall;
using Microsoft.Win32;
using Xunit;

namespace Cleaner.Tests
{
    public class RegistryTaskTests
    {
        /// <summary>
        /// _present is a file that exists under the vendor folder. _gone is a path in the same
        /// folder that is never created, so entries naming it count as broken.
        /// </summary>
        private readonly string _present;
        private readonly string _gone;

        public RegistryTaskTests()
        {
            TestEnvironment.Init();
            var folder = TestEnvironment.NewFolder("ProgramFiles", "Vendor");
            _present = TestEnvironment.WriteFile(Path.Combine(folder, "app.exe"));
            _gone = Path.Combine(folder, "gone.exe");
        }

        /// <summary>
        /// Creates the key if it is missing, sets one value and disposes the handle.
        /// </summary>
        private static void Set(RegistryKey root, string key, string name, object value)
        {
            using (var k = root.CreateSubKey(key))
                k.SetValue(name, value);
        }

        /// <summary>
        /// True when the key opens and, if a value name is given, that value exists. With value
        /// null only the key is checked.
        /// </summary>
        private static bool Exists(RegistryKey root, string key, string value = null)
        {
            using (var k = root.OpenSubKey(key))
                return k != null && (value == null || k.GetValue(value) != null);
        }

        [Fact]
        public void RegistryTasksReportBrokenEntriesAndCleaningRemovesThem()
        {
            var hklm = Registry.LocalMachine;
            var hkcu = Registry.CurrentUser;
            var hkcr = Registry.ClassesRoot;
            const string cv = @"SOFTWARE\Microsoft\Windows\CurrentVersion\";
            // SharedDLLs value names are file paths, and only the one naming the missing file
            // should be reported.
            Set(hklm, cv + "SharedDLLs", _gone, 1);
            Set(hklm, cv + "SharedDLLs", _present, 1);
            // Entries of the 32-bit view are cleaned in that view.
            var gone32 = Path.Combine(Path.GetDirectoryName(_gone), "gone32.dll");
            Set(hklm, @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\SharedDLLs", gone32, 1);
            hklm.CreateSubKey(@"SOFTWARE\Wow6432Node\EmptyVendor32").Close();
            // .zzbroken points at a file type that has no key, while .zzsound points at
            // Sound.Type, which is created next.
            Set(hkcr, ".zzbroken", "", "NoSuch.Type");
            Set(hkcr, ".zzsound", "", "Sound.Type");
            Set(hkcr, "Sound.Type", "", "Sound file");
            // InprocServer32 defaults naming the missing file and the present file give one broken
            // class and one sound class.
            Set(hkcr, @"CLSID\{11111111-1111-1111-1111-111111111111}\InprocServer32", "", _gone);
            Set(hkcr, @"CLSID\{22222222-2222-2222-2222-222222222222}\InprocServer32", "", _present);
            Set(hkcr, @"Wow6432Node\CLSID\{66666666-6666-6666-6666-666666666666}\InprocServer32", "", _gone);
            // Broken.Type refers to a class with no key and to an icon and open command that name
            // the missing file. Its shell\open entry is compared with the working one of
            // Sound.Type.
            Set(hkcr, @"Broken.Type\CLSID", "", "{33333333-3333-3333-3333-333333333333}");
            Set(hkcr, @"Broken.Type\DefaultIcon", "", "\"" + _gone + "\",0");
            Set(hkcr, @"Broken.Type\shell\open\command", "", "\"" + _gone + "\" \"%1\"");
            Set(hkcr, @"Sound.Type\shell\open\command", "", "\"" + _present + "\" \"%1\"");
            // The interface names an existing class as its proxy stub but a type library that has
            // no key.
            Set(hkcr, @"Interface\{44444444-4444-4444-4444-444444444444}\ProxyStubClsid32", "", "{22222222-2222-2222-2222-222222222222}");
            Set(hkcr, @"Interface\{44444444-4444-4444-4444-444444444444}\TypeLib", "", "{55555555-5555-5555-5555-555555555555}");
            Set(hklm, @"SOFTWARE\Microsoft\Windows\Help", "gone.hlp", Path.GetDirectoryName(_gone));
            // Installer folder value names cover a missing folder, the existing vendor folder and
            // a braced name inside the missing folder. The braced one is checked only after
            // cleaning.
            Set(hklm, cv + @"Installer\Folders", Path.Combine(Path.GetDirectoryName(_gone), "GoneFolder"), "");
            Set(hklm, cv + @"Installer\Folders", Path.GetDirectoryName(_present), "");
            Set(hklm, cv + @"Installer\Folders", Path.Combine(Path.GetDirectoryName(_gone), "{90160000-0011}"), "");
            // EmptyVendor has no values or subkeys and RealVendor has one value, so only the empty
            // key should count as obsolete.
            hkcu.CreateSubKey(@"Software\EmptyVendor").Close();
            Set(hkcu, @"Software\RealVendor", "Setting", 1);
            Set(hkcu, @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache", _gone, "Gone app");
            Set(hkcr, @"Applications\gone.exe\shell\open\command", "", "\"" + _gone + "\" \"%1\"");
            hkcr.CreateSubKey(@"Applications\empty.exe\shell").Close();
            Set(hklm, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts", "Gone (TrueType)", "gonefont.ttf");
            Set(hklm, cv + @"App Paths\gone.exe", "", _gone);
            Set(hkcu, cv + "Run", "GoneStartup", "\"" + _gone + "\" /background");
            Set(hkcu, cv + "Run", "SoundStartup", "\"" + _present + "\"");
            // Menu order keys are matched against folders under Programs: Kept Folder is created
            // below and Gone Folder is not.
            hkcu.CreateSubKey(cv + @"Explorer\MenuOrder\Start Menu2\Programs\Gone Folder").Close();
            hkcu.CreateSubKey(cv + @"Explorer\MenuOrder\Start Menu2\Programs\Kept Folder").Close();
            TestEnvironment.NewFolder("Programs", "Kept Folder");
            Set(hkcu, cv + @"Uninstall\GoneProduct", "UninstallString", _gone + " /uninstall");
            Set(hkcu, cv + @"Uninstall\GoneProduct", "DisplayName", "Gone Product");
            // The beep sound file and the service image both lie in the folder of the missing
            // file, so both entries count as broken.
            Set(hkcu, @"AppEvents\Schemes\Apps\.Default\Beep\.Current", "", Path.Combine(Path.GetDirectoryName(_gone), "beep.wav"));
            Set(hklm, @"SYSTEM\CurrentControlSet\Services\GoneService", "ImagePath", "\"" + _gone + "\" -service");
            // MRU values hold UTF-16 text ending in NUL. The value naming iexplore.exe is expected
            // to be reported and the one naming notepad.exe kept.
            Set(hkcu, cv + @"Explorer\ComDlg32\LastVisitedPidlMRU", "a", Encoding.Unicode.GetBytes("iexplore.exe\0"));
            Set(hkcu, cv + @"Explorer\ComDlg32\LastVisitedPidlMRU", "b", Encoding.Unicode.GetBytes("notepad.exe\0"));
            Set(hkcu, @"Software\Microsoft\Internet Explorer\TypedURLs", "url1", "http://example.org/");

            // Every task of the single Registry group, plus the TypedURLs and LastDownloadLocation
            // tasks of the InternetExplorer group.
            var tasks = TaskGroup.AllTasks["Registry"].Single().Tasks
                .Concat(TaskGroup.AllTasks["Windows"].Single(g => g.Name == "InternetExplorer").Tasks.Where(t => t.Name == "TypedURLs" || t.Name == "LastDownloadLocation"))
                .ToArray();
            TestEnvironment.Run(false, tasks);
            // Maps each task name to the lower-cased Info text of its registry results.
            // ToDictionary throws if two tasks share a name.
            var found = ServiceLocator.TaskExecutor.Results.ToDictionary(r => r.Key.Name, r => r.Value.OfType<RegistryTaskResult>().Select(i => i.Info.ToString().ToLowerInvariant()).ToList());
            // Every result, whatever its type, must carry a non-empty description.
            Assert.All(ServiceLocator.TaskExecutor.Results.SelectMany(r => r.Value), r => Assert.False(string.IsNullOrEmpty(r.Description)));

            // Asserts that the broken path is among the task's findings and, unless sound is null,
            // that the sound path is not. The failure message lists every finding of that task.
            Action<string, string, string> reports = (task, broken, sound) =>
            {
                Assert.True(found[task].Contains(broken.ToLowerInvariant()), task + " misses " + broken + ": " + string.Join(", ", found[task]));
                Assert.False(sound != null && found[task].Contains(sound.ToLowerInvariant()), task + " reports " + sound);
            };
            reports("MissingSharedDLLs", @"HKLM\" + cv + @"SharedDLLs\" + _gone, @"HKLM\" + cv + @"SharedDLLs\" + _present);
            reports("UnusedFileExtensions", @"HKCR\.zzbroken", @"HKCR\.zzsound");
            reports("ActiveXAndClassIssues", @"HKCR\CLSID\{11111111-1111-1111-1111-111111111111}", @"HKCR\CLSID\{22222222-2222-2222-2222-222222222222}");
            // Several expected paths are spelled in lower case where the created keys were not,
            // such as broken.type for Broken.Type. They match because both sides are lower-cased.
            reports("FileTypes", @"HKCR\broken.type", null);
            reports("FileTypes", @"HKCR\broken.type\DefaultIcon", null);
            reports("FileTypes", @"HKCR\broken.type\shell\open", @"HKCR\sound.type\shell\open");
            reports("TypeLibraries", @"HKCR\Interface\{44444444-4444-4444-4444-444444444444}", null);
            reports("HelpFiles", @"HKLM\SOFTWARE\Microsoft\Windows\Help\gone.hlp", null);
            reports("InstallerFolders", @"HKLM\" + cv + @"Installer\Folders\" + Path.Combine(Path.GetDirectoryName(_gone), "GoneFolder"), @"HKLM\" + cv + @"Installer\Folders\" + Path.GetDirectoryName(_present));
            reports("ObsoleteSoftware", @"HKCU\Software\emptyvendor", @"HKCU\Software\realvendor");
            reports("MUICache", @"HKCU\Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache\" + _gone, null);
            reports("Applications", @"HKCR\Applications\gone.exe\shell\open", null);
            reports("Applications", @"HKCR\Applications\empty.exe", null);
            reports("Fonts", @"HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts\Gone (TrueType)", null);
            reports("ApplicationPaths", @"HKLM\" + cv + @"App Paths\gone.exe", null);
            reports("RunAtStartup", @"HKCU\" + cv + @"Run\GoneStartup", @"HKCU\" + cv + @"Run\SoundStartup");
            reports("StartMenuOrdering", @"HKCU\" + cv + @"Explorer\MenuOrder\Start Menu2\Programs\gone folder", @"HKCU\" + cv + @"Explorer\MenuOrder\Start Menu2\Programs\kept folder");
            reports("Uninstallers", @"HKCU\" + cv + @"Uninstall\goneproduct", null);
            reports("SoundEvents", @"HKCU\AppEvents\Schemes\Apps\.default\beep\.current", null);
            reports("WindowsServices", @"HKLM\SYSTEM\CurrentControlSet\Services\goneservice", null);
            reports("LastDownloadLocation", @"HKCU\" + cv + @"Explorer\ComDlg32\LastVisitedPidlMRU\a", @"HKCU\" + cv + @"Explorer\ComDlg32\LastVisitedPidlMRU\b");
            // TypedURLs is reported as the whole key, not per value, and the whole key is gone
            // after cleaning.
            reports("TypedURLs", @"HKCU\Software\Microsoft\Internet Explorer\TypedURLs", null);

            // Executes the same tasks; any result with an error fails the test, with that result's
            // description as the message.
            TestEnvironment.Run(true, tasks);
            Assert.All(ServiceLocator.TaskExecutor.Results.SelectMany(r => r.Value), r => Assert.False(r.Error, r.Description));
            Assert.False(Exists(hklm, cv + "SharedDLLs", _gone));
            Assert.True(Exists(hklm, cv + "SharedDLLs", _present));
            Assert.False(Exists(hklm, @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\SharedDLLs", gone32));
            Assert.False(Exists(hklm, @"SOFTWARE\Wow6432Node\EmptyVendor32"));
            Assert.False(Exists(hkcr, ".zzbroken"));
            Assert.True(Exists(hkcr, ".zzsound"));
            Assert.False(Exists(hkcr, @"CLSID\{11111111-1111-1111-1111-111111111111}"));
            Assert.True(Exists(hkcr, @"CLSID\{22222222-2222-2222-2222-222222222222}"));
            Assert.False(Exists(hkcr, @"Wow6432Node\CLSID\{66666666-6666-6666-6666-666666666666}"));
            // The braced Installer\Folders value, never asserted during analysis, must be removed
            // as well.
            Assert.False(Exists(hklm, cv + @"Installer\Folders", Path.Combine(Path.GetDirectoryName(_gone), "{90160000-0011}")));
            Assert.True(Exists(hklm, cv + @"Installer\Folders", Path.GetDirectoryName(_present)));
            // For Broken.Type only its DefaultIcon subkey is asserted removed; the type's own key
            // is not checked.
            Assert.False(Exists(hkcr, @"Broken.Type\DefaultIcon"));
            Assert.False(Exists(hkcr, @"Interface\{44444444-4444-4444-4444-444444444444}"));
            Assert.False(Exists(hklm, @"SOFTWARE\Microsoft\Windows\Help", "gone.hlp"));
            Assert.False(Exists(hkcu, @"Software\EmptyVendor"));
            Assert.True(Exists(hkcu, @"Software\RealVendor"));
            Assert.False(Exists(hkcr, @"Applications\empty.exe"));
            Assert.False(Exists(hklm, cv + @"App Paths\gone.exe"));
            Assert.False(Exists(hkcu, cv + "Run", "GoneStartup"));
            Assert.True(Exists(hkcu, cv + "Run", "SoundStartup"));
            Assert.False(Exists(hkcu, cv + @"Explorer\MenuOrder\Start Menu2\Programs\Gone Folder"));
            Assert.False(Exists(hkcu, cv + @"Uninstall\GoneProduct"));
            Assert.False(Exists(hklm, @"SYSTEM\CurrentControlSet\Services\GoneService"));
            // Value b, which names notepad.exe, must survive while value a goes.
            Assert.True(Exists(hkcu, cv + @"Explorer\ComDlg32\LastVisitedPidlMRU", "b"));
            Assert.False(Exists(hkcu, cv + @"Explorer\ComDlg32\LastVisitedPidlMRU", "a"));
            Assert.False(Exists(hkcu, @"Software\Microsoft\Internet Explorer\TypedURLs"));
        }

        [Fact]
        public void CleaningKeepsTheValuesItsAnalysisReadAfterDeletingOthers()
        {
            // The kept font sits between two broken ones, and all three MRU values are to be
            // removed. The result shows whether deleting one value disturbs the handling of the
            // values read after it.
            const string fonts = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";
            const string mru = @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedPidlMRU";
            // Both keys are cleared first, so only the values set here are present when the tasks
            // run.
            Registry.LocalMachine.DeleteSubKeyTree(fonts, false);
            Registry.CurrentUser.DeleteSubKeyTree(mru, false);
            // present.ttf exists in the Fonts folder, so only the Gone A and Gone B values name
            // missing files.
            TestEnvironment.WriteFile(Path.Combine(TestEnvironment.Folder("Fonts"), "present.ttf"));
            Set(Registry.LocalMachine, fonts, "Gone A (TrueType)", "gonea.ttf");
            Set(Registry.LocalMachine, fonts, "Present Sans (TrueType)", "present.ttf");
            Set(Registry.LocalMachine, fonts, "Gone B (TrueType)", "goneb.ttf");
            foreach (var name in new[] { "a", "b", "c" })
                Set(Registry.CurrentUser, mru, name, Encoding.Unicode.GetBytes("iexplore.exe\0"));

            // Tasks are picked by name across all areas and run directly in execute mode.
            var tasks = TaskGroup.AllTasks.Values.SelectMany(a => a).SelectMany(g => g.Tasks)
                .Where(t => t.Name == "Fonts" || t.Name == "LastDownloadLocation").ToArray();
            TestEnvironment.Run(true, tasks);

            // Exactly one font value must remain. The MRU key stays but must hold no values.
            using (var key = Registry.LocalMachine.OpenSubKey(fonts))
                Assert.Equal(new[] { "Present Sans (TrueType)" }, key.GetValueNames());
            using (var key = Registry.CurrentUser.OpenSubKey(mru))
                Assert.Empty(key.GetValueNames());
        }

        [Fact]
        public void StartupItemsAreDisabledIntoMsConfigEnabledBackAndDeleted()
        {
            const string run = @"Software\Microsoft\Windows\CurrentVersion\Run";
            // A Run value with a quoted path and an argument, and a Startup-folder link to the
            // same existing file.
            Set(Registry.CurrentUser, run, "Agent", "\"" + _present + "\" /tray");
            var startup = TestEnvironment.Folder("Startup");
            var link = Path.Combine(startup, "Tool.lnk");
            ShellLink.Write(link, _present);

            var items = StartupScanner.Scan().ToList();
            var agent = items.OfType<RegistryStartupItem>().Single(i => i.Name == "Agent");
            var tool = items.OfType<FileStartupItem>().Single(i => i.Name == "Tool.lnk");
            // The Run value must scan as active with its command found, and the link's Command
            // must resolve to its target path.
            Assert.True(agent.Active);
            Assert.False(agent.CommandNotFound);
            Assert.Equal(_present, tool.Command);

            // Deactivating removes the Run value and the link file. A fresh scan must still list
            // both, as inactive items.
            agent.Deactivate();
            tool.Deactivate();
            Assert.False(Exists(Registry.CurrentUser, run, "Agent"), "run value");
            Assert.False(File.Exists(link), "link");
            var disabled = StartupScanner.Scan().ToList();
            Assert.False(disabled.OfType<RegistryStartupItem>().Single(i => i.Name == "Agent").Active, "agent active");
            Assert.False(disabled.OfType<FileStartupItem>().Single(i => i.Path == link).Active, "tool active");
            // The disabled link's target is still there.
            Assert.False(disabled.OfType<FileStartupItem>().Single(i => i.Path == link).CommandNotFound, "tool target");

            disabled.OfType<RegistryStartupItem>().Single(i => i.Name == "Agent").Activate();
            disabled.OfType<FileStartupItem>().Single(i => i.Path == link).Activate();
            // Activate must restore the Run value's exact text, recreate the link, and leave no
            // record under MSConfig startupreg.
            Assert.Equal("\"" + _present + "\" /tray", Registry.CurrentUser.OpenSubKey(run).GetValue("Agent"));
            Assert.True(File.Exists(link));
            Assert.False(Exists(Registry.LocalMachine, @"SOFTWARE\Microsoft\Shared Tools\MSConfig\startupreg\Agent"), "record");

            // Delete on the re-enabled items removes both the value and the link.
            foreach (var item in StartupScanner.Scan().Where(i => i.Name == "Agent" || i.Name == "Tool.lnk"))
                item.Delete();
            Assert.False(Exists(Registry.CurrentUser, run, "Agent"), "deleted value");
            Assert.False(File.Exists(link), "deleted link");
        }

        [Fact]
        public void SoftwareScannerListsProductsAndHidesSystemComponents()
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            var key = Registry.LocalMachine.CreateSubKey(uninstall + "Vendor App");
            key.SetValue("DisplayName", "Vendor App");
            key.SetValue("DisplayVersion", "2.5.1");
            key.SetValue("Publisher", "Vendor");
            key.SetValue("InstallDate", "20240131");
            key.SetValue("EstimatedSize", 2048);
            // DisplayIcon is a quoted path followed by ,2, which must split into Icon (the path)
            // and IconIndex 2. InstallDate digits are read as year, month and day, and
            // EstimatedSize comes back as 2048 unchanged.
            key.SetValue("DisplayIcon", "\"" + _present + "\",2");
            key.SetValue("UninstallString", "\"" + _present + "\" /uninstall");
            key.Close();
            key = Registry.LocalMachine.CreateSubKey(uninstall + "Packed Version");
            key.SetValue("DisplayName", "Packed Version");
            // A DWORD Version with no DisplayVersion: 0x0102000A gives 1.2.10, from the top byte
            // 1, the next byte 2 and the low 16 bits 0x000A = 10.
            key.SetValue("Version", 0x0102000A);
            key.SetValue("UninstallString", _present);
            key.Close();
            Set(Registry.CurrentUser, uninstall + "Runtime", "DisplayName", "Runtime");
            Set(Registry.CurrentUser, uninstall + "Runtime", "UninstallString", _present);
            // SystemComponent set to 1 keeps Runtime out of the listing.
            Set(Registry.CurrentUser, uninstall + "Runtime", "SystemComponent", 1);

            var products = SoftwareScanner.Scan().ToList();

            var app = products.Single(p => p.Name == "Vendor App");
            Assert.Equal("2.5.1", app.Version);
            Assert.Equal("Vendor", app.Publisher);
            Assert.Equal(new DateTime(2024, 1, 31), app.Installed);
            Assert.Equal(2048, app.Size);
            Assert.Equal(_present, app.Icon);
            Assert.Equal(2, app.IconIndex);
            Assert.Equal("1.2.10", products.Single(p => p.Name == "Packed Version").Version);
            // Without an install date the key's last write time stands in (advapi32 stand-in).
            Assert.True(products.Single(p => p.Name == "Packed Version").Installed > DateTime.Now.AddMinutes(-5));
            Assert.DoesNotContain(products, p => p.Name == "Runtime");
        }

        [Fact]
        public void BackupWritesKeysAsRegeditDoes()
        {
            const string path = @"Software\BackupTest";
            // The key is deleted first, so the backup holds only what is set here.
            Registry.CurrentUser.DeleteSubKeyTree(path, false);
            using (var key = Registry.CurrentUser.CreateSubKey(path))
            {
                // The default value holds quotes and backslashes. It is expected as an @= line in
                // which each quote and each backslash gains an escaping backslash.
                key.SetValue("", "default \"quoted\" C:\\dir");
                key.SetValue("Count", 0x1234, RegistryValueKind.DWord);
                key.SetValue("Data", new byte[] { 0xde, 0xad, 0x01 }, RegistryValueKind.Binary);
                key.SetValue("List", new[] { "a", "b" }, RegistryValueKind.MultiString);
                key.CreateSubKey("Child").SetValue("Name", "x");
            }

            var text = new RegistryBackup().Backup(new RegistryInfo(@"HKCU\" + path));
            // Line endings are normalised, so CRLF and LF output both pass. The first line must be
            // the key header with the root name written in full.
            var lines = text.Replace("\r", "").Split('\n');
            Assert.Equal(@"[HKEY_CURRENT_USER\Software\BackupTest]", lines[0]);
            Assert.Contains("@=\"default \\\"quoted\\\" C:\\\\dir\"", lines);
            // 0x1234 is written as eight hex digits and the binary bytes as comma-separated hex.
            // The multi-string is written as hex(7) UTF-16LE: a = 61,00, a NUL of 00,00, b =
            // 62,00, another NUL, then a closing 00,00.
            Assert.Contains("\"Count\"=dword:00001234", lines);
            Assert.Contains("\"Data\"=hex:de,ad,01", lines);
            Assert.Contains("\"List\"=hex(7):61,00,00,00,62,00,00,00,00,00", lines);
            // The child key's header is expected with the name child in lower case, followed by
            // its own values.
            Assert.Contains(@"[HKEY_CURRENT_USER\Software\BackupTest\child]", lines);
            Assert.Contains("\"Name\"=\"x\"", lines);

            // A value result stands for its whole key: the clean keeps one result per key.
            Assert.Equal(text, new RegistryBackup().Backup(new RegistryInfo(@"HKCU\" + path + "|Cou*")));
        }

        [Fact]
        public void RegistryMonitorReportsTheKeyGoing()
        {
            const string path = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\Watched";
            Set(Registry.CurrentUser, path, "DisplayName", "Watched");
            // Watches the HKCU key in the default registry view.
            var monitor = new RegistryMonitor(@"HKCU\" + path, RegistryHelper.RegWow64Options.None);
            var changed = new System.Threading.ManualResetEventSlim();
            monitor.RegChanged += (s, e) => changed.Set();
            monitor.Start();
            // Waiting 400 ms with no event shows that starting the monitor does not raise
            // RegChanged by itself.
            System.Threading.Thread.Sleep(400);
            Assert.False(changed.IsSet);

            Registry.CurrentUser.DeleteSubKeyTree(path);
            // Deleting the key must raise RegChanged within 5 s; Stop then ends the watch.
            Assert.True(changed.Wait(5000));
            monitor.Stop();
        }
    }
}
