/*
 * Collects startup entries from four sources in a fixed order: Run and RunOnce values of the
 * current user and the machine, disabled registry entries recorded under the MSConfig startupreg
 * key, shortcuts in the user and common Startup folders, and disabled shortcuts recorded under the
 * MSConfig startupfolder key. The live sources are read before the records, so a record is dropped
 * when a live item with the same command and key or backup already exists. Every item passes
 * through BuildStartupItem, which fills in icon, name and publisher from the target file or flags
 * a missing target. Errors from run keys or shortcuts are logged and skipped; the MSConfig
 * sections catch nothing.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Task;
using System;
using System.Linq;
using Cleaner.Lib.Task.Custom.RegistryTasks;
using System.Diagnostics;
using System.IO;

namespace Cleaner.Lib.Startup
{
    public class StartupScanner
    {
        /// <summary>
        /// Fills in details only for a non-empty, rooted, local path; an empty, relative or network
        /// path leaves the item unchanged, with CommandNotFound unset. The path from
        /// GetExistingPath becomes the icon and the source of version info, and a null result marks
        /// the command as not found. An empty FileDescription keeps the existing name, and
        /// version-info errors are logged without failing the scan. The same instance is returned.
        /// </summary>
        private static StartupItem BuildStartupItem(StartupItem startupItem, string path)
        {
            if (!string.IsNullOrEmpty(path) &&
                FileHelper.IsRooted(path) &&
                !FileHelper.IsNetworkPath(path))
            {
                var existingPath = FileHelper.GetExistingPath(path);
                if (existingPath != null)
                {
                    startupItem.Icon = existingPath;

                    try
                    {
                        var versionInfo = FileVersionInfo.GetVersionInfo(existingPath);

                        if (!string.IsNullOrEmpty(versionInfo.FileDescription))
                            startupItem.Name = versionInfo.FileDescription;

                        startupItem.Publisher = versionInfo.CompanyName;
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Log.Warn("Cannot get version info for {0}: {1}.", existingPath, ex);
                    }
                }
                else
                {
                    startupItem.CommandNotFound = true;
                }
            }

            return startupItem;
        }

        public static IEnumerable<StartupItem> Scan()
        {
            ServiceLocator.Log.Debug("Scanning autostart items.");

            var autostarts = new List<StartupItem>();

            // The HKCU keys are read once with no view option, and the HKLM keys are added below
            // for each registry view.
            var runKeys = new[]
                              {
                                  new RegistryInfo(@"HKCU\Software\Microsoft\Windows\CurrentVersion\Run", RegistryHelper.RegWow64Options.None),
                                  new RegistryInfo(@"HKCU\Software\Microsoft\Windows\CurrentVersion\RunOnce", RegistryHelper.RegWow64Options.None)
                              }.ToList();

            var options = new List<RegistryHelper.RegWow64Options>();
            // On a 64-bit system the HKLM keys are read through both the 32-bit and the 64-bit
            // view, giving 2 HKCU + 4 HKLM = 6 keys; otherwise 2 + 2 = 4 keys with no view option.
            if (OS.Is64BitOperatingSystem)
            {
                options.Add(Helper.RegistryHelper.RegWow64Options.KEY_WOW64_32KEY);
                options.Add(Helper.RegistryHelper.RegWow64Options.KEY_WOW64_64KEY);
            }
            else
            {
                options.Add(Helper.RegistryHelper.RegWow64Options.None);
            }

            foreach (var option in options)
            {
                runKeys.Add(new RegistryInfo(@"HKLM\Software\Microsoft\Windows\CurrentVersion\Run", option));
                runKeys.Add(new RegistryInfo(@"HKLM\Software\Microsoft\Windows\CurrentVersion\RunOnce", option));
            }

            ServiceLocator.Log.Debug("Scanning run keys.");

            foreach (var regInfo in runKeys)
            {
                ServiceLocator.Log.Debug("Scanning {0}.", regInfo.FullKeyPhysical);
                // Each key is scanned in its own try block, so one unreadable key is logged and
                // the others are still scanned.
                try
                {
                    using (var rk = regInfo.Open(RegistryRights.ExecuteKey))
                    {
                        if (rk != null)
                        {
                            ServiceLocator.Log.Debug("Opened {0}.", regInfo.FullKeyPhysical);
                            // ToArray runs the lazy GetStartupItems iterator while rk is still
                            // open; run key values are live, so all of these items are marked
                            // active.
                            var startupItems = GetStartupItems(regInfo, rk).ToArray();
                            startupItems.Each((s) => s.Active = true);
                            autostarts.AddRange(startupItems);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.Log.Error("Error scanning {0}: {1}", regInfo.FullKeyPhysical, ex);
                }
            }

            ServiceLocator.Log.Debug("Scanning msconfig startupreg key.");
            // Disabled registry entries: each subkey here is one record of the kind written by
            // RegistryStartupItem.Deactivate.
            var startupRegKey = new RegistryInfo(@"HKLM\SOFTWARE\Microsoft\Shared Tools\MSConfig\startupreg", RegistryHelper.RegWow64Options.None);
            using (var startupKey = startupRegKey.Open(RegistryRights.ExecuteKey))
            {
                if (startupKey != null)
                {
                    foreach (var subKeyName in startupKey.GetSubKeyNames())
                    {
                        ServiceLocator.Log.Debug("Subkey {0}.", subKeyName);

                        using (var configKey = startupKey.OpenSubKey(subKeyName))
                        {
                            if (configKey != null)
                            {
                                // Values are read with 'as string', so a missing value or a value
                                // of another type becomes null.
                                var itemHive = configKey.GetValue("hkey") as string;
                                var itemCommand = configKey.GetValue("command") as string;
                                var itemName = configKey.GetValue("item") as string;
                                var itemKey = configKey.GetValue("key") as string;

                                ServiceLocator.Log.Debug("{0}\\{1} command {2} item {3}.", itemHive, itemKey, itemCommand, itemName);

                                var fixedCommand = RegistryPathHelper.FixPath(itemCommand);
                                // Records without a command are skipped.
                                if (itemCommand != null)
                                {
                                    // The recorded hive and key path are joined and paired with
                                    // the recorded value name, always with no view option,
                                    // whatever view the entry was read through.
                                    var key = new RegistryInfo(itemHive + "\\" + itemKey, itemName, RegistryHelper.RegWow64Options.None);

                                    // A record is dropped when an item found in the run keys has
                                    // the same command and the same full physical key, so an entry
                                    // that is both live and recorded is listed once, as active.
                                    if (!autostarts
                                        .OfType<RegistryStartupItem>()
                                        .Any(i => i.Command == itemCommand && i.Key.FullKeyPhysical == key.FullKeyPhysical))
                                    {
                                        var regStartupItem = new RegistryStartupItem
                                        {
                                            Active = false,
                                            Command = itemCommand,
                                            Name = itemName,
                                            Key = key,
                                        };

                                        // The cleaned command is used to look up the file, while
                                        // the raw command stays on the item.
                                        autostarts.Add(BuildStartupItem(regStartupItem, fixedCommand));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            ServiceLocator.Log.Debug("Scanning startup paths.");
            // Each Key names a folder and becomes the suffix of the backup file name, e.g. a.lnk
            // from Startup is parked as pss\a.lnk.Startup under the Windows folder, so links with
            // the same name in the two folders do not collide.
            var candidatePaths = new[]
            {
                new KeyValuePair<string, Glob>("Startup", new Glob(@"%Startup%\*")),
                new KeyValuePair<string, Glob>("CommonStartup", new Glob(@"%CommonStartup%\*")),
            };

            foreach (var candidatePath in candidatePaths)
            {
                // desktop.ini is excluded in any letter case.
                foreach (var item in candidatePath.Value.Expand().Where(info => !info.Name.Equals("desktop.ini", StringComparison.OrdinalIgnoreCase)))
                {
                    ServiceLocator.Log.Debug("Scanning {0}.", item.FullName);

                    ShellShortcut shortcut = null;
                    try
                    {
                        // A file that cannot be opened as a shortcut is logged at debug level and
                        // left out.
                        using (shortcut = new ShellShortcut(item.FullName))
                        {
                            // The shortcut target becomes the command and the lookup path, while
                            // the link's own name and full path identify the item.
                            var path = shortcut.Path;
                            ServiceLocator.Log.Debug("Target is {0}.", path);

                            var fileStartupItem = new FileStartupItem
                                                      {
                                                          Active = true,
                                                          Command = path,
                                                          Name = item.Name,
                                                          Path = item.FullName,
                                                          Icon = shortcut.IconPath,
                                                          Backup = Path.Combine(KnownFolder.GetKnownFolder("Windows"), "pss", item.Name + "." + candidatePath.Key)
                                                      };

                            // When the target exists, BuildStartupItem replaces the shortcut's
                            // icon path with the target path.
                            autostarts.Add(BuildStartupItem(fileStartupItem, path));
                        }
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Log.Debug("Cannot create shortcut object for {0}: {1}", item.FullName, ex);
                    }
                }
            }

            ServiceLocator.Log.Debug("Scanning msconfig startupfolder key.");
            // Disabled shortcuts: each subkey here is one record of the kind written by
            // FileStartupItem.Deactivate.
            var startupFolderKey = new RegistryInfo(@"HKLM\SOFTWARE\Microsoft\Shared Tools\MSConfig\startupfolder", RegistryHelper.RegWow64Options.None);
            using (var startupKey = startupFolderKey.Open(RegistryRights.ExecuteKey))
            {
                if (startupKey != null)
                {
                    foreach (var subKeyName in startupKey.GetSubKeyNames())
                    {
                        ServiceLocator.Log.Debug("Subkey {0}.", subKeyName);

                        using (var configKey = startupKey.OpenSubKey(subKeyName))
                        {
                            if (configKey != null)
                            {
                                var itemBackup = configKey.GetValue("backup") as string;
                                var itemBackupExtension = configKey.GetValue("backupExtension") as string;
                                var itemName = configKey.GetValue("item") as string;
                                var itemLocation = configKey.GetValue("location") as string;
                                var itemPath = configKey.GetValue("path") as string;
                                var itemCommand = configKey.GetValue("command") as string;

                                // Live items compute Backup from folder and name in the same way,
                                // so a record whose link is back in its folder matches its live
                                // item and is dropped.
                                if (!autostarts
                                    .OfType<FileStartupItem>()
                                    .Any(i => i.Command == itemCommand && i.Backup == itemBackup))
                                {
                                    ServiceLocator.Log.Debug("{0} backup {1}.{2} command {3} item {4}.", itemPath, itemBackup, itemBackupExtension, itemCommand, itemName);

                                    var fileStartupItem = new FileStartupItem
                                                              {
                                                                  Active = false,
                                                                  Command = itemCommand,
                                                                  Name = itemName,
                                                                  Path = itemPath,
                                                                  Backup = itemBackup
                                                              };

                                    // The link itself lies in the backup folder, so icon and
                                    // version data come from its target, as for a live link.
                                    autostarts.Add(BuildStartupItem(fileStartupItem, itemCommand));
                                }
                            }
                        }
                    }
                }
            }
            return autostarts;
        }

        /// <summary>
        /// Yields one item per named value, skipping the unnamed default value; Scan sets Active
        /// afterwards. Each item's Key keeps the run key path and view option and adds the value
        /// name, so Activate and Deactivate act on that one value. Because this is an iterator, the
        /// key must stay open until enumeration ends.
        /// </summary>
        private static IEnumerable<StartupItem> GetStartupItems(RegistryInfo info, RegistryKey key)
        {
            foreach (var valueName in key.GetValueNames().Where(v => !string.IsNullOrEmpty(v)))
            {
                ServiceLocator.Log.Debug("Value {0}.", valueName);
                // A value that is not a string gives a null Command.
                var itemPath = key.GetValue(valueName) as string;
                ServiceLocator.Log.Debug("Path is {0}.", itemPath);

                var fixedCommand = RegistryPathHelper.FixPath(itemPath);

                var regStartupItem = new RegistryStartupItem
                                         {
                                             Key = new RegistryInfo(info.FullKey, valueName, info.Option),
                                             Name = valueName,
                                             Command = itemPath
                                         };

                yield return BuildStartupItem(regStartupItem, fixedCommand);
            }
        }
    }
}
