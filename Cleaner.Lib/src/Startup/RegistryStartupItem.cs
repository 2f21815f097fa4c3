/*
 * Models a startup entry stored as a value under a Run-style registry key, where Key names both
 * the key and the value (Key.Val). Deactivating copies the entry into a subkey of the MSConfig
 * startupreg key named after the value, and then deletes the value. Activating writes Command back
 * into the value and removes that record. Delete removes both the value and the record, and Active
 * reflects the state after each activate or deactivate.
 */
using System;
using System.Security.AccessControl;
using Microsoft.Win32;
using Cleaner.Lib.Task;
using Cleaner.Lib.Helper;
using Cleaner.Lib.Task.Custom.RegistryTasks;

namespace Cleaner.Lib.Startup
{
    public class RegistryStartupItem : StartupItem
    {
        public RegistryInfo Key { get; set; }

        public override void Activate()
        {
            ServiceLocator.Log.Debug("Activating {0}.", Key.Val);

            using (var rk = Key.Open(RegistryRights.QueryValues |
                RegistryRights.SetValue |
                RegistryRights.EnumerateSubKeys |
                RegistryRights.Notify |
                RegistryRights.ReadPermissions))
            {
                if (rk != null)
                {
                    // The value is written only when it is missing or different, so activating a
                    // live entry leaves the run key as it is; a null Command is written as an
                    // empty string.
                    var value = rk.GetValue(Key.Val) as string;
                    if (value == null || value != Command)
                        rk.SetValue(Key.Val, Command ?? "");
                }
                else
                {
                    ServiceLocator.Log.Warn("Cannot open {0}.", Key.FullKeyPhysical);
                    throw new InvalidOperationException(string.Format("Cannot open {0}.", Key.FullKeyPhysical));
                }
            }

            DeleteMsConfigKey();

            Active = true;
        }

        private void DeleteMsConfigKey()
        {
            // The record subkey is named by the value name alone, so entries with the same value
            // name under different run keys map to the same record.
            var configKey = new RegistryInfo(@"HKLM\SOFTWARE\Microsoft\Shared Tools\MSConfig\startupreg\" + Key.Val, RegistryHelper.RegWow64Options.None);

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
        /// The record is written before the run value is deleted, so a failure between the two
        /// steps leaves the entry running instead of losing it.
        /// </summary>
        public override void Deactivate()
        {
            ServiceLocator.Log.Debug("Deactivating {0}.", Key.Val);

            var microsoftKey = new RegistryInfo(@"HKLM\SOFTWARE\Microsoft", RegistryHelper.RegWow64Options.None);
            using (var rk = microsoftKey.Open(RegistryRights.QueryValues |
                RegistryRights.CreateSubKey |
                RegistryRights.EnumerateSubKeys |
                RegistryRights.Notify |
                RegistryRights.ReadPermissions))
            {
                if (rk != null)
                {
                    // CreateSubKey reuses an existing record, so an earlier record for the same
                    // value name is overwritten.
                    var msConfigKey = rk.CreateSubKey(@"Shared Tools\MSConfig\startupreg\" + Key.Val);

                    var date = DateTime.Now;
                    msConfigKey.SetValue("YEAR", date.Year);
                    msConfigKey.SetValue("MONTH", date.Month);
                    msConfigKey.SetValue("DAY", date.Day);
                    msConfigKey.SetValue("HOUR", date.Hour);
                    msConfigKey.SetValue("MINUTE", date.Minute);
                    msConfigKey.SetValue("SECOND", date.Second);
                    // StartupScanner joins hkey and key into a key path and uses item as the value
                    // name when it rebuilds a disabled entry; inimapping is stored as the text
                    // "0".
                    msConfigKey.SetValue("inimapping", "0");
                    msConfigKey.SetValue("hkey", Key.HiveCode);
                    msConfigKey.SetValue("command", Command);
                    msConfigKey.SetValue("item", Key.Val);
                    msConfigKey.SetValue("key", Key.Key);
                    msConfigKey.Close();
                }
                else
                {
                    ServiceLocator.Log.Warn("Cannot open {0}.", microsoftKey.FullKeyPhysical);
                    throw new InvalidOperationException(string.Format("Cannot open {0}.", microsoftKey.FullKeyPhysical));
                }
            }

            // Delete run key.
            DeleteRunKey();

            Active = false;
        }

        /// <summary>
        /// The value is deleted only if it is present, so Deactivate and Delete still succeed when
        /// it is already gone; unlike Activate, a key that cannot be opened is skipped without an
        /// exception.
        /// </summary>
        private void DeleteRunKey()
        {
            ServiceLocator.Log.Debug("Deleting run key.");

            using (var rk = Key.Open(RegistryRights.QueryValues |
                RegistryRights.SetValue |
                RegistryRights.EnumerateSubKeys |
                RegistryRights.Notify |
                RegistryRights.ReadPermissions))
            {
                if (rk != null && rk.GetValue(Key.Val) != null)
                {
                    rk.DeleteValue(Key.Val);
                }
            }
        }

        public override string Location
        {
            get
            {
                // Reports the key path, not the value name.
                return Key.FullKeyPhysical;
            }
        }

        public override void Delete()
        {
            DeleteRunKey();
            DeleteMsConfigKey();
        }
    }
}
