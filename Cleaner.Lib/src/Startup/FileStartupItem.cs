/*
 * Models a shortcut in a Startup folder that can be switched off and on again by moving it out of
 * and back into its folder. Deactivating writes a record under the MSConfig startupfolder registry
 * key and moves the file from Path to Backup; activating moves it back and removes the record;
 * Delete removes the file, the backup and the record. The record's subkey name is Path with both
 * kinds of separator turned into '^', so both MSConfig key methods must build it the same way.
 * Active reflects the state after each call.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Task;
using Microsoft.Win32;

namespace Cleaner.Lib.Startup
{
    public class FileStartupItem : StartupItem
    {
        public string Path { get; set; }
        public string Backup { get; set; }

        /// <summary>
        /// The file is restored only when a backup exists; with no backup nothing is moved, but the
        /// MSConfig record is still removed and the item is marked active.
        /// </summary>
        public override void Activate()
        {
            ServiceLocator.Log.Debug("Activating {0}.", Path);

            if (FileHelper.Exists(Backup))
            {
                if (!FileHelper.Exists(Path))
                {
                    // The folder is created before the move because File.Move does not create it;
                    // a Path with no directory part leaves the backup where it is.
                    var directory = System.IO.Path.GetDirectoryName(Path);

                    if (!string.IsNullOrEmpty(directory))
                    {
                        ServiceLocator.Log.Debug("Creating directory {0}.", directory);
                        Directory.CreateDirectory(directory);

                        ServiceLocator.Log.Debug("Moving {0} to {1}.", Backup, Path);
                        File.Move(Backup, Path);
                    }
                    else
                        ServiceLocator.Log.Debug("Directory is null or empty.");
                }
                else
                {
                    // When both the live file and the backup exist, the live file is kept and the
                    // backup discarded.
                    ServiceLocator.Log.Debug("Path {0} already exists.", Path);

                    if (FileHelper.Exists(Backup))
                        FileHelper.Delete(Backup);
                }
            }

            DeleteMsConfigKey();

            Active = true;
        }

        /// <summary>
        /// Used by Activate and Delete; it returns early on an empty Path, since the subkey name is
        /// built from it.
        /// </summary>
        private void DeleteMsConfigKey()
        {
            if (string.IsNullOrEmpty(Path))
            {
                ServiceLocator.Log.Debug("MSConfig key is null or empty.");
                return;
            }

            // Separators are replaced with '^' because a registry subkey name cannot contain '\'
            // (nor '/' in Mono's registry store). For example C:\X\a.lnk becomes C:^X^a.lnk.
            var configKey = new RegistryInfo(@"HKLM\SOFTWARE\Microsoft\Shared Tools\MSConfig\startupfolder\" + Path.Replace('\\', '^').Replace('/', '^'), RegistryHelper.RegWow64Options.None);

            if (configKey.Exists)
            {
                ServiceLocator.Log.Debug("Deleting MSConfig key {0}.", configKey.FullKeyPhysical);
                configKey.Delete();
            }
            else
            {
                ServiceLocator.Log.Debug("MSConfig key {0} does not exist.", configKey.FullKeyPhysical);
            }
        }

        /// <summary>
        /// Returns without writing a record when the live file is already gone, and Active is then
        /// left unchanged.
        /// </summary>
        public override void Deactivate()
        {
            ServiceLocator.Log.Debug("Deactivating {0}.", Path);
            if (!FileHelper.Exists(Path))
            {
                ServiceLocator.Log.Debug("{0} does not exist.", Path);
                return;
            }

            var microsoftKey = new RegistryInfo(@"HKLM\SOFTWARE\Microsoft", RegistryHelper.RegWow64Options.None);
            // The parent key is opened with CreateSubKey rights so that the record's key path can
            // be created; a null key throws before the file is touched.
            using (var rk = microsoftKey.Open(RegistryRights.QueryValues |
                RegistryRights.CreateSubKey |
                RegistryRights.EnumerateSubKeys |
                RegistryRights.Notify |
                RegistryRights.ReadPermissions))
            {
                if (rk != null)
                {
                    // CreateSubKey opens the subkey if it already exists, so deactivating again
                    // overwrites the record's values instead of failing.
                    var msConfigKey = rk.CreateSubKey(@"Shared Tools\MSConfig\startupfolder\" + Path.Replace('\\', '^').Replace('/', '^'));
                    // The local time is stored as six separate integer values, one for each date
                    // and time field.
                    var date = DateTime.Now;
                    msConfigKey.SetValue("YEAR", date.Year);
                    msConfigKey.SetValue("MONTH", date.Month);
                    msConfigKey.SetValue("DAY", date.Day);
                    msConfigKey.SetValue("HOUR", date.Hour);
                    msConfigKey.SetValue("MINUTE", date.Minute);
                    msConfigKey.SetValue("SECOND", date.Second);
                    // These values are what StartupScanner reads back to rebuild a disabled item:
                    // item is the file name without extension and location is its folder.
                    msConfigKey.SetValue("backup", Backup);
                    msConfigKey.SetValue("backupExtension", System.IO.Path.GetExtension(Backup));
                    msConfigKey.SetValue("command", Command);
                    msConfigKey.SetValue("item", System.IO.Path.GetFileNameWithoutExtension(Path));
                    msConfigKey.SetValue("location", System.IO.Path.GetDirectoryName(Path));
                    msConfigKey.SetValue("path", Path);
                    msConfigKey.Close();
                }
                else
                {
                    ServiceLocator.Log.Warn("Cannot open {0}.", microsoftKey.FullKeyPhysical);
                    throw new InvalidOperationException(string.Format("Cannot open {0}.", microsoftKey.FullKeyPhysical));
                }
            }

            // Move file.
            ServiceLocator.Log.Debug("Moving {0} to {1}.", Path, Backup);
            // The record is written before the file moves, so if the move fails the record exists
            // while the file stays at Path.
            var directory = System.IO.Path.GetDirectoryName(Backup);

            if (string.IsNullOrEmpty(directory))
            {
                ServiceLocator.Log.Debug("Directory is null or empty.");
            }
            else
            {
                ServiceLocator.Log.Debug("Creating directory {0}.", directory);
                Directory.CreateDirectory(directory);

                if (FileHelper.Exists(Path))
                {
                    // An existing backup is never overwritten; the live file is then left in
                    // place, and Active is still set to false below.
                    if (!FileHelper.Exists(Backup))
                    {
                        ServiceLocator.Log.Debug("Moving {0} to {1}.", Path, Backup);
                        File.Move(Path, Backup);
                    }
                    else
                    {
                        ServiceLocator.Log.Debug("Backup at {0} already exists.", Backup);
                    }
                }
            }

            Active = false;
        }

        public override string Location
        {
            get
            {
                return Path;
            }
        }

        /// <summary>
        /// Removes both copies of the file and the record, and does not change Active.
        /// </summary>
        public override void Delete()
        {
            ServiceLocator.Log.Debug("Deleting {0}.", Path);
            if (File.Exists(Path))
                FileHelper.Delete(Path);

            ServiceLocator.Log.Debug("Deleting {0}.", Backup);
            if (File.Exists(Backup))
                FileHelper.Delete(Backup);

            DeleteMsConfigKey();
        }
    }
}
