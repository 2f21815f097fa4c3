/*
 * Tests of CultureManager. The first checks that setting the culture raises CurrentCultureChanged
 * once, changes the strings returned, and saves the choice to the settings file, and that a new
 * manager built after those settings are reloaded starts in that culture. The others check that an
 * unknown key gives null and that a label bound with Bind updates its text when the language
 * changes. The constructor deletes the settings file, so no test starts with a culture saved by an
 * earlier one.
 */
using System.IO;
using Cleaner.Lib.Config;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Localization;
using Xunit;

namespace Cleaner.Tests
{
    public class CultureManagerTests
    {
        public CultureManagerTests()
        {
            TestEnvironment.Init();
            File.Delete(Settings.FileSettings);
        }

        [Fact]
        public void SwitchesLanguageAndSavesTheChoice()
        {
            var manager = new CultureManager("Cleaner.Win.Lang");
            manager.CurrentCulture = "en";
            Assert.Equal("Clean", manager.GetString("Clean"));
            Assert.Contains("de", manager.EnumerateResources().Keys);

            int changed = 0;
            manager.CurrentCultureChanged += (s, e) => changed++;
            manager.CurrentCulture = "de";

            Assert.Equal(1, changed);
            Assert.Equal("Bereinigen", manager.GetString("Clean"));
            Assert.Equal("de", Settings.Load().Culture);

            // The second manager is built only after the reloaded settings are put in
            // ServiceLocator, so its "de" shows that the choice went through the saved file and
            // not just through the first manager's memory.
            ServiceLocator.Settings = Settings.Load();
            Assert.Equal("de", new CultureManager("Cleaner.Win.Lang").CurrentCulture);
        }

        [Fact]
        public void UnknownKeyGivesNull()
        {
            Assert.Null(new CultureManager("Cleaner.Win.Lang").GetString("NoSuchKey"));
        }

        [Fact]
        public void BoundTextFollowsTheLanguage()
        {
            ServiceLocator.CultureManager.CurrentCulture = "en";
            var label = new System.Windows.Forms.Label();
            label.Bind(l => l.Text, () => ServiceLocator.CultureManager.GetString("Analyze"));
            Assert.Equal("Analyze", label.Text);
            ServiceLocator.CultureManager.CurrentCulture = "de";
            Assert.Equal("Analysieren", label.Text);
            // Switching back to "en" leaves the shared ServiceLocator manager in the language the
            // other tests assume.
            ServiceLocator.CultureManager.CurrentCulture = "en";
        }
    }
}
