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
            File.Delete(Settings.FileSettings);
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void MainWindowShowsItsTabsTheMachineAndTheTasksAndKeepsItsSize()
        {
            ServiceLocator.Running = true;
            try
            {
                var form = new MainForm();
                form.Show();
                for (int i = 0; i < 200 && Find<TabControl>(form, "TaskAreaTabControl").TabPages.Count == 0; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }

                var tabs = Find<TabControl>(form, "MainTabControl").TabPages.Cast<TabPage>().Select(t => t.Text);
                Assert.Equal(new[] { "Cleaner", "Tools", "Options" }, tabs);
                Assert.Equal(new[] { "Windows", "Registry", "Applications" }.OrderBy(a => a), Find<TabControl>(form, "TaskAreaTabControl").TabPages.Cast<TabPage>().Select(t => t.Text).OrderBy(a => a));
                for (int i = 0; i < 300 && Find<Label>(form, "OSLabel").Text == ""; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Assert.Equal(Specs.OS, Find<Label>(form, "OSLabel").Text);

                form.Size = new System.Drawing.Size(900, 700);
                form.Close();
                Assert.Equal(900, Settings.Load().Window.Width);
            }
            finally
            {
                ServiceLocator.Running = false;
            }
        }

        [Fact]
        public void DeleteMethodsStayChosenAcrossALanguageSwitch()
        {
            ServiceLocator.Running = true;
            ServiceLocator.CultureManager.CurrentCulture = "en";
            var form = new Form();
            try
            {
                form.Controls.Add(new Cleaner.Win.Options.SettingsUserControl());
                form.Show();
                Application.DoEvents();
                Find<ComboBox>(form, "DeleteMethodComboBox").SelectedValue = Method.ThreePasses;
                Find<ComboBox>(form, "FreeSpaceMethodComboBox").SelectedValue = Method.SevenPasses;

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
        public void ExportWritesTheBuiltInTasksAndLanguageFiles()
        {
            var folder = TestEnvironment.NewFolder("Temp", "export");
            var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cleaner.exe");
            var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + program + "\" /x") { UseShellExecute = false, WorkingDirectory = folder });
            Assert.True(process.WaitForExit(60000));
            Assert.Equal(0, process.ExitCode);

            Assert.Contains("\"CustomTask\": \"EmptyRecycleBin\"", File.ReadAllText(Path.Combine(folder, "Tasks.original.conf")));
            Assert.Contains("Clean=Bereinigen", File.ReadAllLines(Path.Combine(folder, "de.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "en.txt")));
        }

        [Fact]
        public void CrashReportDescribesTheMachineAndTheError()
        {
            var report = CrashReport.GenerateReport(new InvalidOperationException("boom"));
            Assert.StartsWith(Specs.OS.Substring(0, 6), report.OS.Name);
            Assert.True(report.OS.TotalVisibleMemorySize > report.OS.FreePhysicalMemory);

            var text = report.ToString();
            Assert.Contains("Exception:", text);
            Assert.Contains("boom", text);
            Assert.Contains("Operating system:", text);

        }
    }
}
