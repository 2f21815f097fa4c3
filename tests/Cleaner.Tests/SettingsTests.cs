/*
 * Tests that Settings round-trips through its settings file: task enabled states, stored choices
 * and window layout survive Save and Load, a Transaction holds back writing until it is disposed,
 * and an unreadable file gives defaults. Each test starts from TestEnvironment.Init with the
 * settings file deleted, so Load sees only what that test saved. The last two tests check that
 * TraceLog filters by the level name in Settings.Log and writes nothing when it is null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cleaner.Lib.Config;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Helper.SecureDelete;
using Cleaner.Lib.Task;
using Xunit;

namespace Cleaner.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets fresh services and no
        /// settings file.
        /// </summary>
        public SettingsTests()
        {
            TestEnvironment.Init();
            File.Delete(Settings.FileSettings);
        }

        [Fact]
        public void TaskEnabledStateSurvivesSaveAndLoad()
        {
            var group = TestEnvironment.Group("Browsers");
            var on = new Task { Name = "Cache", Group = group, Default = false };
            var off = new Task { Name = "History", Group = group, Default = true };

            on.Enabled = true;
            off.Enabled = false;
            // The asserts run against a freshly loaded Settings, so they pass only if setting
            // Enabled stored and saved each choice.
            ServiceLocator.Settings = Settings.Load();

            Assert.True(on.Enabled);
            Assert.False(off.Enabled);

            // Back at the default, the stored entry goes.
            on.Enabled = false;
            ServiceLocator.Settings = Settings.Load();
            // Cache's Default is false, so setting it false leaves no entry, while Enabled still
            // reads false from the default.
            Assert.Null(ServiceLocator.Settings.Tasks.Apps.GetTask("Browsers", "Cache"));
            Assert.False(on.Enabled);
        }

        [Fact]
        public void StoredChoicesReadBackAfterLoad()
        {
            var settings = ServiceLocator.Settings;
            // With no file, Load leaves FreeSpaceDrives null rather than an empty list.
            Assert.Null(Settings.Load().FreeSpaceDrives);

            settings.IgnoredFiles.Add(@"C:\Keep\this");
            settings.CustomFiles[@"C:\Logs\*.log"] = 7;
            settings.DeleteMethod = Method.ThreePasses;
            settings.FreeSpaceMethod = Method.SevenPasses;
            settings.FreeSpaceDrives = new List<string> { "/mnt/data" };
            settings.Window = new WindowSettings { Maximized = true, Width = 800, Height = 600, X = 10, Y = 20 };
            int committed = 0;
            settings.Committed += (s, e) => committed++;
            settings.Save();

            var loaded = Settings.Load();
            // One Save raises Committed once.
            Assert.Equal(1, committed);
            Assert.Equal(new[] { @"C:\Keep\this" }, loaded.IgnoredFiles);
            Assert.Equal(7, loaded.CustomFiles[@"C:\Logs\*.log"]);
            Assert.Equal(Method.ThreePasses, loaded.DeleteMethod);
            Assert.Equal(Method.SevenPasses, loaded.FreeSpaceMethod);
            Assert.Equal(new[] { "/mnt/data" }, loaded.FreeSpaceDrives);
            Assert.True(loaded.Window.Maximized);
            Assert.Equal(new[] { 800, 600, 10, 20 }, new[] { loaded.Window.Width, loaded.Window.Height, loaded.Window.X, loaded.Window.Y });
        }

        [Fact]
        public void SaveInsideATransactionWritesOnceAtItsEnd()
        {
            int committed = 0;
            ServiceLocator.Settings.Committed += (s, e) => committed++;
            using (new Transaction())
            {
                ServiceLocator.Settings.IgnoredFiles.Add("/a");
                // Neither Save writes while the transaction is open, which the next assert checks.
                ServiceLocator.Settings.Save();
                ServiceLocator.Settings.Save();
                Assert.False(File.Exists(Settings.FileSettings));
            }
            // Disposing the transaction commits the two Saves as a single write.
            Assert.Equal(1, committed);
            Assert.Equal(new[] { "/a" }, Settings.Load().IgnoredFiles);
        }

        [Fact]
        public void BrokenSettingsFileGivesTheDefaults()
        {
            // Malformed JSON must not throw from Load.
            File.WriteAllText(Settings.FileSettings, "{ not json");
            var settings = Settings.Load();
            Assert.Empty(settings.IgnoredFiles);
            Assert.Equal(Method.Normal, settings.DeleteMethod);
        }

        [Fact]
        public void LogWritesAtTheLevelSettingsName()
        {
            File.Delete("log.txt");
            // Log holds a level name; Debug ranks below Warning and is dropped.
            ServiceLocator.Settings.Log = "Warning";
            var log = new TraceLog("LevelTest");
            log.Debug("hidden {0}", 1);
            log.Warn("shown {0}", 2);
            // With no arguments the message is written as is, so the braces are not read as format
            // placeholders.
            log.Error("plain {braces}");
            // Closing the source before reading lets the writes reach log.txt.
            log.LogSource.Close();

            var lines = File.ReadAllLines("log.txt");
            Assert.DoesNotContain(lines, l => l.Contains("hidden"));
            // Each line starts with a short level tag and ends with the formatted message.
            Assert.Contains(lines, l => l.StartsWith("warn ") && l.EndsWith(" shown 2"));
            Assert.Contains(lines, l => l.StartsWith("err ") && l.EndsWith(" plain {braces}"));
        }

        [Fact]
        public void NoLogLevelWritesNoLog()
        {
            File.Delete("log.txt");
            ServiceLocator.Settings.Log = null;
            // With no level set, even an Error creates no log file.
            new TraceLog("Silent").Error("nothing");
            Assert.False(File.Exists("log.txt"));
        }
    }
}
