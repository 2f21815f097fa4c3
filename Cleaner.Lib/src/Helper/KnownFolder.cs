/*
 * Resolves folder names such as "Windows" or "ProgramFiles" to paths, and uses them to keep the
 * program away from system locations. GetKnownFolder is the single resolver, and it works in this
 * order. It checks a case-insensitive static cache first. Then it asks the shell, by known-folder
 * GUID on OS major version 6 or later or by CSIDL number before that. Next it reads two 64-bit
 * program folder values from the registry, and last it falls back to an environment variable.
 * ExpandKnownFolders sends each %name% token of a string through the same resolver, and the
 * critical-folder list is built from resolved names on first use to back IsUnsafePath and
 * IsInUnsafeFolder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// A static helper: all of its state is in static fields shared by every caller, namely the
    /// name-to-path cache and the lazily built critical-folder list.
    /// </summary>
    public class KnownFolder
    {
        /// <summary>
        /// Backing field for CriticalFolders. It stays null until the getter first runs, then holds
        /// the built list for the rest of the process unless replaced through the private setter.
        /// </summary>
        private static IList<string> _criticalFolders;

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/bb762584(VS.85).aspx
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderPath(
            [MarshalAs(UnmanagedType.LPStruct)] Guid rfid,
            uint dwFlags,
            IntPtr hToken,
            out IntPtr pszPath);

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/bb762181(VS.85).aspx
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern int SHGetFolderPath(
            IntPtr hwndOwner,
            int nFolder,
            IntPtr hToken,
            uint dwFlags,
            [Out] StringBuilder pszPath);


        /// <summary>
        /// Returns the path for a folder name, matched case-insensitively, or null if no step
        /// resolves it. Every lookup step except the two registry cases stores its result in
        /// KnownFolders, so a repeated call returns the cached path with no further shell or
        /// environment call. A name that stays unresolved is cached as null, so later calls return
        /// null at once. The name must not be null, since the dictionary lookups and
        /// ToLowerInvariant need a value.
        /// </summary>
        public static string GetKnownFolder(string key)
        {
            string value = null;
            if (KnownFolders.TryGetValue(key, out value)) {
                return value;
            }

            // SHGetKnownFolderPath exists only from Windows Vista (version 6) on, so older systems
            // take the CSIDL branch. A name missing from the table for the chosen branch skips the
            // shell call and falls through to the registry and environment steps. For example,
            // "Downloads" has a GUID but no CSIDL entry, so before version 6 it can only come from
            // an environment variable.
            if (Environment.OSVersion.Version.Major >= 6) {
                try {
                    Guid rfid;
                    IntPtr pszPath;
                    // The shell returns zero for success. Any other result sends the method on to
                    // the later fallbacks instead of failing.
                    if (KnownFolderIds.TryGetValue(key, out rfid)
                        && SHGetKnownFolderPath(rfid, 0, IntPtr.Zero, out pszPath) == 0) {
                        value = Marshal.PtrToStringUni(pszPath);
                        // The shell allocates the returned string with the COM task allocator, so
                        // it is freed here once it has been copied into a managed string.
                        Marshal.FreeCoTaskMem(pszPath);
                        KnownFolders[key] = value;
                        return value;
                    }
                } catch (Exception ex) {
                    // Exceptions from the shell call are logged at debug level, and the lookup
                    // then continues with the registry and environment fallbacks.
                    ServiceLocator.Log.Debug("Error calling SHGetKnownFolderPath for key {0}: {1}.", key, ex);
                }
            } else {
                try {
                    int csidl;
                    if (Csidls.TryGetValue(key, out csidl)) {
                        // SHGetFolderPath writes into a buffer supplied by the caller, which must
                        // hold at least MAX_PATH (260) characters.
                        StringBuilder pszPath = new StringBuilder(260);
                        if (SHGetFolderPath(IntPtr.Zero, csidl, IntPtr.Zero, 0, pszPath) == 0) {
                            value = pszPath.ToString();
                            KnownFolders[key] = value;
                            return value;
                        }
                    }
                } catch (Exception ex) {
                    ServiceLocator.Log.Debug("Error calling SHGetFolderPath for csidl 0x{0:x2}: {1}.", key, ex);
                }
            }

            // Some environment variables is only defined in 32 bit context even on 64 bit operating systems.
            // These point to incorrect locations when getting the folder in 32 bit context.
            switch (key.ToLowerInvariant()) {
                // Only names that neither table resolved reach this switch. "ProgramFilesX64" and
                // "ProgramFilesCommonX64" are in neither table, so they always come this way. The
                // switch compares the lowercased name, which keeps it case-insensitive like the
                // dictionaries.
                case "programfilesx64":
                    // This asks for the 64-bit registry view, so a 32-bit process reads the native
                    // value instead of its redirected one. These results are returned directly and
                    // are not stored in KnownFolders, so each call reads the registry again.
                    using (
                        var keyPathKey = RegistryHelper.OpenSubKey(Microsoft.Win32.Registry.LocalMachine,
                                                                   @"Software\Microsoft\Windows\CurrentVersion",
                                                                   RegistryHelper.RegWow64Options.KEY_WOW64_64KEY,
                                                                   RegistryRights.ExecuteKey)) {
                        // GetValue returns null when the value is absent, and in that case this
                        // returns null without trying the environment variable.
                        return (string)keyPathKey.GetValue("ProgramW6432Dir");
                    }
                case "programfilescommonx64":
                    using (
                        var keyPathKey = RegistryHelper.OpenSubKey(Microsoft.Win32.Registry.LocalMachine,
                                                                   @"Software\Microsoft\Windows\CurrentVersion",
                                                                   RegistryHelper.RegWow64Options.KEY_WOW64_64KEY,
                                                                   RegistryRights.ExecuteKey)) {
                        return (string)keyPathKey.GetValue("CommonW6432Dir");
                    }
            }

            // The last fallback reads the name as an environment variable of the current process.
            // Its result is cached even when null, so a variable set after the first lookup is not
            // seen.
            value = Environment.GetEnvironmentVariable(key);
            KnownFolders[key] = value;
            if (value == null)
                ServiceLocator.Log.Debug("No known folder for {0}.", key);
            return value;
        }

        /// <summary>
        /// Maps folder names to the known-folder GUIDs used by SHGetKnownFolderPath, compared
        /// case-insensitively. Several names are aliases that share one GUID, such as "Profile" and
        /// "UserProfile" or "Windows" and "Windir", so either spelling resolves to the same path.
        /// Keys must stay unique, because a duplicate key in this initializer throws when the type
        /// is first used.
        /// </summary>
        private static Dictionary<string, Guid> KnownFolderIds = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase) {
            { "AdminTools",             new Guid("724EF170-A42D-4FEF-9F26-B60E846FBA4F") },
            { "CDBurning",              new Guid("9E52AB10-F80D-49DF-ACB8-4330F5687855") },
            { "CommonAdminTools",       new Guid("D0384E7D-BAC3-4797-8F14-CBA229B392B5") },
            { "CommonOEMLinks",         new Guid("C1BAE2D0-10DF-4334-BEDD-7AA20B227A9D") },
            { "CommonPrograms",         new Guid("0139D44E-6AFE-49F2-8690-3DAFCAE6FFB8") },
            { "CommonStartMenu",        new Guid("A4115719-D62E-491D-AA7C-E74B8BE3B067") },
            { "CommonStartup",          new Guid("82A5EA35-D9CD-47C5-9629-E15D2F714E6E") },
            { "CommonTemplates",        new Guid("B94237E7-57AC-4347-9151-B08C6C32D1F7") },
            { "Contacts",               new Guid("56784854-C6CB-462b-8169-88E350ACB882") },
            { "Cookies",                new Guid("2B0F765D-C0E9-4171-908E-08A611B84FF6") },
            { "Desktop",                new Guid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641") },
            { "Documents",              new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7") },
            { "Downloads",              new Guid("374DE290-123F-4565-9164-39C4925E467B") },
            { "Favorites",              new Guid("1777F761-68AD-4D8A-87BD-30B759FA33DD") },
            { "Fonts",                  new Guid("FD228CB7-AE11-4AE3-864C-16F3910AB8FE") },
            { "GameTasks",              new Guid("054FAE61-4DD8-4787-80B6-090220C4B700") },
            { "History",                new Guid("D9DC8A3B-B784-432E-A781-5A1130A75963") },
            { "ImplicitAppShortcuts",   new Guid("BCB5256F-79F6-4CEE-B725-DC34E402FD46") },
            { "InternetCache",          new Guid("352481E8-33BE-4251-BA85-6007CAEDCF9D") },
            { "Libraries",              new Guid("1B3EA5DC-B587-4786-B4EF-BD1DC332AEAE") },
            { "Links",                  new Guid("bfb9d5e0-c6a9-404c-b2b2-ae6db6af4968") },
            { "LocalAppData",           new Guid("F1B32785-6FBA-4FCF-9D55-7B8E7F157091") },
            { "LocalAppDataLow",        new Guid("A520A1A4-1780-4FF6-BD18-167343C5AF16") },
            { "LocalLowAppData",        new Guid("A520A1A4-1780-4FF6-BD18-167343C5AF16") },
            { "LocalizedResourcesDir",  new Guid("2A00375E-224C-49DE-B8D1-440DF7EF3DDC") },
            { "Music",                  new Guid("4BD8D571-6D19-48D3-BE97-422220080E43") },
            { "MusicLibrary",           new Guid("2112AB0A-C86A-4FFE-A368-0DE96E47012E") },
            { "NetHood",                new Guid("C5ABBF53-E17F-4121-8900-86626FC2C973") },
            { "OriginalImages",         new Guid("2C36C0AA-5812-4b87-BFD0-4CD0DFB19B39") },
            { "PhotoAlbums",            new Guid("69D2CF90-FC33-4FB7-9A0C-EBB0F0FCB43C") },
            { "Pictures",               new Guid("33E28130-4E1E-4676-835A-98395C3BC3BB") },
            { "PicturesLibrary",        new Guid("A990AE9F-A03B-4E80-94BC-9912D7504104") },
            { "Playlists",              new Guid("DE92C1C7-837F-4F69-A3BB-86E631204A23") },
            { "PrintHood",              new Guid("9274BD8D-CFD1-41C3-B35E-B13F55A758F4") },
            { "Profile",                new Guid("5E6C858F-0E22-4760-9AFE-EA3317B67173") },
            { "UserProfile",            new Guid("5E6C858F-0E22-4760-9AFE-EA3317B67173") },
            { "CommonAppData",          new Guid("62AB5D82-FDC1-4DC3-A9DD-070D1D495D97") },
            { "ProgramData",            new Guid("62AB5D82-FDC1-4DC3-A9DD-070D1D495D97") },
            { "AllUsersProfile",        new Guid("62AB5D82-FDC1-4DC3-A9DD-070D1D495D97") },
            { "ProgramFiles",           new Guid("905e63b6-c1bf-494e-b29c-65b732d3d21a") },
            { "ProgramFilesX86",        new Guid("7C5A40EF-A0FB-4BFC-874A-C0F2E0B9FA8E") },
            { "ProgramFilesCommon",     new Guid("F7F1ED05-9F6D-47A2-AAAE-29D317C6F066") },
            { "ProgramFilesCommonX86",  new Guid("DE974D24-D9C6-4D3E-BF91-F4455120B917") },
            { "Programs",               new Guid("A77F5D77-2E2B-44C3-A6A2-ABA601054A51") },
            { "Public",                 new Guid("DFDF76A2-C82A-4D63-906A-5644AC457385") },
            { "PublicLibraries",        new Guid("48DAF80B-E6CF-4F4E-B800-0E69D84EE384") },    
            { "PublicDesktop",          new Guid("C4AA340D-F20F-4863-AFEF-F87EF2E6BA25") },
            { "PublicDocuments",        new Guid("ED4824AF-DCE4-45A8-81E2-FC7965083634") },
            { "PublicDownloads",        new Guid("3D644C9B-1FB8-4f30-9B45-F670235F79C0") },
            { "PublicGameTasks",        new Guid("DEBF2536-E1A8-4c59-B6A2-414586476AEA") },
            { "PublicMusic",            new Guid("3214FAB5-9757-4298-BB61-92A9DEAA44FF") },
            { "PublicPictures",         new Guid("B6EBFB86-6907-413C-9AF7-4FC2ABF07CC5") },
            { "PublicRingtones",        new Guid("E555AB60-153B-4D17-9F04-A5FE99FC15EC") },
            { "PublicVideos",           new Guid("2400183A-6185-49FB-A2D8-4A392A602BA3") },
            { "QuickLaunch",            new Guid("52a4f021-7b75-48a9-9f6b-4b87a210bc8f") },
            { "Recent",                 new Guid("AE50C081-EBD2-438A-8655-8A092E34987A") },
            { "ResourceDir",            new Guid("8AD10C31-2ADB-4296-A8F7-E4701232C972") },
            { "Ringtones",              new Guid("C870044B-F49E-4126-A9C3-B52A1FF411E8") },
            { "RoamingAppData",         new Guid("3EB685DB-65F9-4CF6-A03A-E3EF65729F3D") },
            { "AppData",                new Guid("3EB685DB-65F9-4CF6-A03A-E3EF65729F3D") },
            { "SampleMusic",            new Guid("B250C668-F57D-4EE1-A63C-290EE7D1AA1F") },
            { "SamplePictures",         new Guid("C4900540-2379-4C75-844B-64E6FAF8716B") },
            { "SamplePlaylists",        new Guid("15CA69B3-30EE-49C1-ACE1-6B5EC372AFB5") },
            { "SampleVideos",           new Guid("859EAD94-2E85-48AD-A71A-0969CB56A6CD") },
            { "SavedGames",             new Guid("4C5C32FF-BB9D-43b0-B5B4-2D72E54EAAA4") },
            { "SavedSearches",          new Guid("7d1d3a04-debb-4115-95cf-2f29da2920da") },
            { "SendTo",                 new Guid("8983036C-27C0-404B-8F08-102D10DCFD74") },
            { "SidebarDefaultParts",    new Guid("7B396E54-9EC5-4300-BE0A-2482EBAE1A26") },
            { "SidebarParts",           new Guid("A75D362E-50FC-4fb7-AC2C-A8BEAA314493") },
            { "StartMenu",              new Guid("625B53C3-AB48-4EC1-BA1F-A1EF4146FC19") },
            { "Startup",                new Guid("B97D20BB-F46A-4C97-BA10-5E3608430854") },
            { "System",                 new Guid("1AC14E77-02E7-4E5D-B744-2EB1AE5198B7") },
            { "SystemX86",              new Guid("D65231B0-B2F1-4857-A4CE-A8E7C6EA7D27") },
            { "Templates",              new Guid("A63293E8-664E-48DB-A079-DF759E0509F7") },
            { "TreeProperties",         new Guid("5b3749ad-b49f-49c1-83eb-15370fbd4882") },
            { "UserPinned",             new Guid("9E3995AB-1F9C-4F13-B827-48B24B6C7174") },
            { "UserProfiles",           new Guid("0762D272-C50A-4BB0-A382-697DCD729B80") },
            { "UserProgramFiles",       new Guid("5CD7AEE2-2219-4A67-B85D-6C9CE15660CB") },
            { "UserProgramFilesCommon", new Guid("BCBD3057-CA5C-4622-B42D-BC56DB0AE516") },
            { "Videos",                 new Guid("18989B1D-99B5-455B-841C-AB7C74E4DDFC") },
            { "VideosLibrary",          new Guid("491E922F-5643-4AF4-A7EB-4E7A138D8174") },
            { "Windows",                new Guid("F38BF404-1D43-42F2-9305-67DE0B28FC23") },
            { "Windir",                 new Guid("F38BF404-1D43-42F2-9305-67DE0B28FC23") }
        };


        /// <summary>
        /// CSIDL numbers for folder names, used only below OS major version 6. It covers fewer
        /// names than the GUID table and has a few of its own, such as "AltStartup". On version 6
        /// or later those names resolve only through the environment.
        /// </summary>
        private static Dictionary<string, int> Csidls = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) {
            { "AdminTools",             48 },
            { "AltStartup",             29 },
            { "RoamingAppData",         26 },
            { "AppData",                26 },
            { "CDBurning",              59 },
            { "CommonAdminTools",       47 },
            { "AltCommonStartup",       30 },
            { "ProgramData",            35 },
            { "CommonAppData",          35 },
            { "AllUsersProfile",        35 },
            { "PublicDesktop",          25 },
            { "PublicDocuments",        46 },
            { "CommonFavorites",        31 },
            { "PublicMusic",            53 },
            { "PublicPictures",         54 },
            { "CommonPrograms",         23 },
            { "CommonStartMenu",        22 },
            { "CommonStartup",          24 },
            { "CommonTemplates",        45 },
            { "PublicVideos",           55 },
            { "Cookies",                33 },
            { "Desktop",                16 },
            { "Favorites",              6 },
            { "Fonts",                  20 },
            { "History",                34 },
            { "InternetCache",          32 },
            { "LocalAppData",           28 },
            { "Music",                  13 },
            { "Pictures",               39 },
            { "Videos",                 14 },
            { "NetHood",                19 },
            { "PrintHood",              27 },
            { "Profile",                40 },
            { "UserProfile",            40 },
            { "ProgramFiles",           38 },
            { "ProgramFilesX86",        42 },
            { "ProgramFilesCommon",     43 },
            { "ProgramFilesCommonX86",  44 },
            { "Programs",               2 },
            { "Recent",                 8 },
            { "ResourceDir",            56 },
            { "SendTo",                 9 },
            { "StartMenu",              11 },
            { "Startup",                7 },
            { "System",                 37 },
            { "SystemX86",              41 },
            { "Templates",              21 },
            { "Windows",                36 },
            { "Windir",                 36 }
        };

        /// <summary>
        /// Case-insensitive cache of resolved names. GetKnownFolder fills it lazily and nothing
        /// clears it, and a null value records a name that could not be resolved.
        /// </summary>
        private static Dictionary<string, string> KnownFolders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Matches a %name% token with at least one non-percent character. "%%" does not match, and
        /// in "%a%b%" only "%a%" is replaced, because matches do not overlap.
        /// </summary>
        private static Regex EnvRegex = new Regex(@"%([^%]+)%");

        /// <summary>
        /// Replaces each %name% token with its resolved folder. For example, if "Windows" resolves
        /// to C:\Windows, then "%Windows%\Temp" becomes "C:\Windows\Temp", while an unresolved
        /// token such as "%NoSuchName%" stays as written.
        /// </summary>
        public static string ExpandKnownFolders(string s)
        {
            return EnvRegex.Replace(s, EvaluateKnownFolder);
        }

        private static string EvaluateKnownFolder(Match match)
        {
            string v = GetKnownFolder(match.Groups[1].Value);
            return v == null ? match.Value : v;
        }

        /// <summary>
        /// Built on the first read and reused afterwards, so later changes to folder resolution do
        /// not change the list.
        /// </summary>
        public static IList<string> CriticalFolders {
            get {
                if (_criticalFolders == null)
                    _criticalFolders = BuildCriticalFolders();
                return _criticalFolders;
            }
            private set { _criticalFolders = value; }
        }

        private static IList<string> BuildCriticalFolders()
        {
            // Resolves the system, Windows and program folders, including their 32-bit and 64-bit
            // variants. It drops nulls and stores each as a full path with trailing backslashes
            // removed, so later checks can compare exact text. Distinct runs on the resolved
            // strings before they are normalized, so two names that resolve to the same text
            // appear once.
            return (from f in new[] {
                    GetKnownFolder("System"),
                    GetKnownFolder("SystemX86"),
                    GetKnownFolder("ProgramFiles"),
                    GetKnownFolder("ProgramFilesX86"),
                    GetKnownFolder("ProgramFilesX64"),
                    GetKnownFolder("ProgramFilesCommon"),
                    GetKnownFolder("ProgramFilesCommonX86"),
                    GetKnownFolder("ProgramFilesCommonX64"),
                    GetKnownFolder("Windows")
                }.Distinct()
                    where f != null
                    select System.IO.Path.GetFullPath(f).TrimEnd('\\')
                    ).ToArray();
        }

        /// <summary>
        /// True when the path, with trailing backslashes trimmed, equals a critical folder
        /// case-insensitively, or is a drive root. Only exact matches count: "C:\Windows\" trims to
        /// "C:\Windows" and matches if that is the Windows folder, but "C:\Windows\Temp" does not,
        /// and IsInUnsafeFolder covers subfolders. For "C:\" the trimmed "C:" has the root "C:",
        /// which equals it, so a root counts as unsafe.
        /// </summary>
        public static bool IsUnsafePath(string path)
        {
            var checkedPath = path.TrimEnd('\\');
            return CriticalFolders.Any(f => (string.Equals(checkedPath, f, StringComparison.OrdinalIgnoreCase))) ||
                string.Equals(System.IO.Path.GetPathRoot(checkedPath).TrimEnd('\\'), checkedPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when the path starts with any critical folder, so the folder itself and everything
        /// under it count. Null or empty input returns false. The test is a text prefix that ends
        /// at a folder boundary, and the input is not normalized.
        /// </summary>
        public static bool IsInUnsafeFolder(String path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            // Trailing backslashes are cut so the input has the same shape as the stored critical
            // folders.
            var cleanedPath = path.TrimEnd('\\');
            return CriticalFolders.Any(f => FileHelper.IsSameOrUnder(cleanedPath, f));
        }

    }
}
