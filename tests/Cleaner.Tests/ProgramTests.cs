/*
 * Drives the Windows Forms side of the program: it builds the main window or single user controls
 * in a form, pumps messages until their background work shows up, and checks what they display. It
 * also checks what they write to the settings file. Three tests set ServiceLocator.Running before
 * building controls and clear it in finally, so it does not leak into later tests. Two tests look
 * outside the UI. One starts the program under mono with /x to export its task and language files;
 * the other builds a crash report, reads its text and sends it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cleaner.Lib.Config;
using Cleaner.Lib.CrashReport;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Helper.SecureDelete;
using Cleaner.Win;
using Cleaner.Win.Crash;
using Xunit;

namespace Cleaner.Tests
{
    public class ProgramTests
    {
        public ProgramTests()
        {
            TestEnvironment.Init();
            // Removing the settings file makes each test start from defaults, so Settings.Load
            // later reads only what that test's own actions saved.
            File.Delete(Settings.FileSettings);
        }

        /// <summary>
        /// Searches the whole control tree for a name. Single fails the test if no control, or more
        /// than one, carries that name.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Pumps the message loop and sleeps 10 ms, up to 300 times (about 3 s), until done returns
        /// true. It returns quietly on timeout, so the assert after it reports the failure.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void MainWindowShowsItsTabsTheMachineAndTheTasksAndKeepsItsSize()
        {
            ServiceLocator.Running = true;
            try
            {
                var form = new MainForm();
                form.Show();
                // Task area tabs are added after the form is shown, so messages are pumped up to
                // 200 × 10 ms until the first tab appears.
                for (int i = 0; i < 200 && Find<TabControl>(form, "TaskAreaTabControl").TabPages.Count == 0; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                var tabs = Find<TabControl>(form, "MainTabControl").TabPages.Cast<TabPage>().Select(t => t.Text);
                Assert.Equal(new[] { "Cleaner", "Tools", "Options" }, tabs);
                // Both sides are sorted, so only the set of area tabs is checked, not their order.
                Assert.Equal(new[] { "Windows", "Registry", "Applications" }.OrderBy(a => a), Find<TabControl>(form, "TaskAreaTabControl").TabPages.Cast<TabPage>().Select(t => t.Text).OrderBy(a => a));
                // The OS label is filled later, so wait until it is non-empty before comparing it
                // with Specs.OS.
                WaitFor(() => Find<Label>(form, "OSLabel").Text != "");
                Assert.Equal(Specs.OS, Find<Label>(form, "OSLabel").Text);

                // Details of a task that found nothing: no category is chosen and no row shown.
                var found = new Cleaner.Lib.Task.Task { Name = "Found", Group = TestEnvironment.Group(), Default = true, FilePatterns = new[] { new Cleaner.Lib.Task.Glob(TestEnvironment.WriteFile(Path.Combine(TestEnvironment.NewFolder("Temp", "details"), "a.log"))) } };
                Find<Control>(form, "DetailsUserControl").Show();
                // Analysing Found gives the executor results. Switching the details view to a task
                // with none must then show zero rows, even though another task has results.
                TestEnvironment.Run(false, found);
                Cleaner.Win.Clean.CurrentTaskViewModel.Instance.CurrentTask = new Cleaner.Lib.Task.Task { Name = "None", Group = TestEnvironment.Group() };
                Assert.Equal(0, Find<ListView>(form, "DetailsListView").VirtualListSize);
                // Clearing the current task takes the details view off the throwaway task before
                // the form closes.
                Cleaner.Win.Clean.CurrentTaskViewModel.Instance.CurrentTask = null;

                // Closing the form saves its size, so the width of 900 set here must be what
                // Settings.Load reads back from the file.
                form.Size = new System.Drawing.Size(900, 700);
                form.Close();
                Assert.Equal(900, Settings.Load().Window.Width);
            }
            finally
            {
                // Reset even when an assert fails, so later tests do not run with Running set.
                ServiceLocator.Running = false;
            }
        }

        [Fact]
        public void DeleteMethodsStayChosenAcrossALanguageSwitch()
        {
            ServiceLocator.Running = true;
            // The culture is pinned to en so that switching to de below is a real change; finally
            // restores en for other tests.
            ServiceLocator.CultureManager.CurrentCulture = "en";
            var form = new Form();
            try
            {
                form.Controls.Add(new Cleaner.Win.Options.SettingsUserControl());
                form.Show();
                Application.DoEvents();
                // Setting SelectedValue raises the combo boxes' change events as a user's choice
                // would, which lets the choice reach the settings.
                Find<ComboBox>(form, "DeleteMethodComboBox").SelectedValue = Method.ThreePasses;
                Find<ComboBox>(form, "FreeSpaceMethodComboBox").SelectedValue = Method.SevenPasses;

                // After the language changes, both boxes must still show the chosen methods, and
                // the settings file must still hold them.
                Find<ComboBox>(form, "LanguageComboBox").SelectedValue = "de";

                Assert.Equal(Method.ThreePasses, Find<ComboBox>(form, "DeleteMethodComboBox").SelectedValue);
                Assert.Equal(Method.SevenPasses, Find<ComboBox>(form, "FreeSpaceMethodComboBox").SelectedValue);
                Assert.Equal(Method.ThreePasses, Settings.Load().DeleteMethod);
                Assert.Equal(Method.SevenPasses, Settings.Load().FreeSpaceMethod);
            }
            finally
            {
                form.Close();
                ServiceLocator.CultureManager.CurrentCulture = "en";
                ServiceLocator.Running = false;
            }
        }

        [Fact]
        public void ToolsFillWhenFirstShownAndAFailedStartupToggleKeepsItsTick()
        {
            ServiceLocator.Running = true;
            var form = new Form();
            var pss = Path.Combine(TestEnvironment.Folder("Windows"), "pss");
            var link = Path.Combine(TestEnvironment.Folder("Startup"), "Stuck.lnk");
            try
            {
                // A product key under the HKCU Uninstall key gives the list at least one row to
                // show.
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\Shown Product"))
                {
                    key.SetValue("DisplayName", "Shown Product");
                    key.SetValue("UninstallString", "shown.exe /uninstall");
                }
                // The control is added hidden and made visible only after the form is shown, so
                // its list fills on first showing, which WaitFor waits for.
                var uninstall = new Cleaner.Win.Tools.UninstallUserControl { Visible = false };
                form.Controls.Add(uninstall);
                form.Show();
                uninstall.Visible = true;
                WaitFor(() => Find<ListView>(form, "UninstallListView").VirtualListSize > 0);
                Assert.NotEqual(0, Find<ListView>(form, "UninstallListView").VirtualListSize);

                // The backup folder of disabled links is taken by a file, so disabling fails.
                ShellLink.Write(link, TestEnvironment.WriteFile(Path.Combine(TestEnvironment.NewFolder("ProgramFiles", "Stuck"), "stuck.exe")));
                // Any existing pss folder is removed first so that a plain file can take its name.
                if (Directory.Exists(pss))
                    Directory.Delete(pss, true);
                File.WriteAllText(pss, "");
                var startup = new Cleaner.Win.Tools.StartupUserControl { Visible = false };
                form.Controls.Add(startup);
                startup.Visible = true;
                var item = Find<ListView>(form, "StartupListView").Items.Cast<ListViewItem>().Single(i => i.Text == "Stuck.lnk");
                // While unchecking runs, this timer closes every open form other than the test
                // form every 100 ms. A window opened by the failed disable therefore cannot hold
                // the test.
                var closer = new Timer { Interval = 100 };
                closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
                closer.Start();
                // Unchecking asks for the link to be disabled. Because disabling fails, the item
                // must end up checked again and the link must still exist.
                item.Checked = false;
                closer.Dispose();
                WaitFor(() => item.Checked);
                Assert.True(item.Checked);
                Assert.True(File.Exists(link));
            }
            finally
            {
                // Removes the pss file and the link whether or not the asserts passed, so later
                // startup tests start without them.
                form.Close();
                File.Delete(pss);
                File.Delete(link);
                ServiceLocator.Running = false;
            }
        }

        [Fact]
        public void ExportWritesTheBuiltInTasksAndLanguageFiles()
        {
            var folder = TestEnvironment.NewFolder("Temp", "export");
            // Runs the built program under mono with /x, using a fresh folder as working
            // directory. The checks read the exported files from that folder.
            var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cleaner.exe");
            var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + program + "\" /x") { UseShellExecute = false, WorkingDirectory = folder });
            Assert.True(process.WaitForExit(60000));
            Assert.Equal(0, process.ExitCode);

            // Tasks.original.conf must hold the recycle-bin task's CustomTask entry, and de.txt a
            // translated line for Clean.
            Assert.Contains("\"CustomTask\": \"EmptyRecycleBin\"", File.ReadAllText(Path.Combine(folder, "Tasks.original.conf")));
            Assert.Contains("Clean=Bereinigen", File.ReadAllLines(Path.Combine(folder, "de.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "en.txt")));
        }

        [Fact]
        public void CrashReportDescribesTheMachineAndTheError()
        {
            // Only the first six characters of Specs.OS are compared with the report's OS name,
            // and total memory must exceed free memory.
            var report = CrashReport.GenerateReport(new InvalidOperationException("boom"));
            Assert.StartsWith(Specs.OS.Substring(0, 6), report.OS.Name);
            Assert.True(report.OS.TotalVisibleMemorySize > report.OS.FreePhysicalMemory);

            // The text form must include the exception label, the exception's message and the
            // operating-system section.
            var text = report.ToString();
            Assert.Contains("Exception:", text);
            Assert.Contains("boom", text);
            Assert.Contains("Operating system:", text);
            // The upload fails here (no such host); the failure is logged on its thread, which
            // does not end the program.
            report.Send(true);

        }
    }
}
