using System.Diagnostics;
using Cleaner.Lib.Task;
using Microsoft.Win32;

namespace Cleaner.Win.Helpers
{
    /// <summary>
    /// Opens the registry editor at a key. Regedit opens at the key it stored last, so that is
    /// set before it starts; a running regedit is closed first, since it would not look again.
    /// Regedit cannot select a value, so a value name leaves it at the value's key.
    /// </summary>
    public static class RegistryLocator
    {
        private const string RegeditKey = @"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit";

        public static void Locate(string key, string value = null)
        {
            var info = new RegistryInfo(key);
            using (var regeditKey = Registry.CurrentUser.CreateSubKey(RegeditKey))
                regeditKey.SetValue("LastKey", @"Computer\" + info.FullKeyPhysical);

            foreach (var process in Process.GetProcessesByName("regedit"))
            {
                process.CloseMainWindow();
                process.WaitForExit(2000);
            }
            Process.Start("regedit.exe");
        }
    }
}
