/*
 * Finds application keys directly under Software in HKCU and HKLM that hold nothing: no subkeys,
 * no named values and no non-empty default string. On 64-bit systems HKLM is scanned in both the
 * 32-bit and 64-bit views, while HKCU is scanned once with no view option. A subkey that throws
 * while being opened or checked is logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Cleaner.Lib.Helper;
using Microsoft.Win32;

namespace Cleaner.Lib.Task.Custom.RegistryTasks
{
    public class ObsoleteSoftwareTask : ICustomTask
    {
        public IEnumerable<TaskResult> Analyze(Task task)
        {
            var wowOptions = OS.Is64BitOperatingSystem
                                 ? new[]
                                       {
                                           RegistryHelper.RegWow64Options.KEY_WOW64_32KEY,
                                           RegistryHelper.RegWow64Options.KEY_WOW64_64KEY
                                       }
                                 : new[] {RegistryHelper.RegWow64Options.None};

            // These top-level names are never reported and are matched case-insensitively. The
            // dictionary serves only as a set, so each key maps to itself.
            var systemKeys =
                new[]
                    {
                        "Volatile", "Secure", "Classes", "Clients", "Policy", "Microsoft", "Wow6432Node", "Windows",
                        "RegisteredApplications", "Licenses", "MozillaPlugins"
                    }
                    .ToDictionary(k => k, k => k, StringComparer.OrdinalIgnoreCase);

            var taskResults = new List<TaskResult>();

            foreach (var root in new[] {Registry.CurrentUser, Registry.LocalMachine})
            {
                foreach (var wowOption in ReferenceEquals(root, Registry.CurrentUser) ? new[] { RegistryHelper.RegWow64Options.None } : wowOptions)
                {

                    // Only ExecuteKey is requested because this key is just enumerated. If
                    // Software is missing in a view, the result is null and that view is skipped.
                    using (var softwareKey = RegistryHelper.OpenSubKey(root, "Software", wowOption,
                                                                       RegistryRights.ExecuteKey))
                    {
                        if (softwareKey != null)
                        {
                            foreach (var subKey in softwareKey.GetSubKeyNames().Where(k => !systemKeys.ContainsKey(k)))
                            {
                                try
                                {
                                    // The subkey is opened with Delete rights as well as read
                                    // rights. An exception here or in the checks below goes to the
                                    // catch, and the loop moves on to the next subkey.
                                    using (var softwareSubKey = RegistryHelper.OpenSubKey(softwareKey, subKey, wowOption,
                                                                                    RegistryRights.ReadKey | RegistryRights.Delete))
                                    {
                                        // With the next two checks, this admits only a key that
                                        // has no subkeys and at most the unnamed default value.
                                        // For example, a default holding "x" passes here and at
                                        // the next check but fails the third. A key with no values
                                        // passes all three, because GetValue returns null.
                                        if (softwareSubKey == null || softwareSubKey.SubKeyCount > 0 || softwareSubKey.ValueCount > 1) continue;

                                        if (softwareSubKey.GetValueNames().Any(v => v != "")) continue;

                                        // A default value that is not a string counts as empty,
                                        // because the cast yields null.
                                        if (!String.IsNullOrEmpty(softwareSubKey.GetValue("") as string)) continue;

                                        // A key found in both HKLM views is reported once per
                                        // view, each removed from the view it was found in.
                                        taskResults.Add(new ObsoleteSoftwareTaskResult
                                        {
                                            Task = task,
                                            Info =
                                                new RegistryInfo(
                                                    string.Format("{0}\\Software\\{1}",
                                                                  ReferenceEquals(root, Registry.LocalMachine)
                                                                      ? "HKLM"
                                                                      : "HKCU", subKey),
                                                    wowOption)
                                        });
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ServiceLocator.Log.Info("Cannot check software key {0}\\{1}: {2}.",
                                                            softwareKey, subKey, ex);
                                }
                            }
                        }
                    }
                }
            }

            // The list is filled completely before it is returned, so every key is scanned even if
            // the caller reads only the first result.
            return taskResults;
        }
    }
}
