using System;
using System.Linq;
using System.Management;

namespace Cleaner.Lib.Helper
{
    /// <summary>
    /// The machine's description shown in the main window, read through WMI.
    /// </summary>
    public static class Specs
    {
        /// <summary>
        /// Units for FormatSize, in steps of 1024.
        /// </summary>
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Null when the class has no instances. The callers then fail on indexing and take their
        /// fallback.
        /// </summary>
        private static ManagementObject GetFirstInstance(string cls)
        {
            return new ManagementClass(cls).GetInstances().Cast<ManagementObject>().FirstOrDefault();
        }

        public static string OS
        {
            get
            {
                try
                {
                    var os = GetFirstInstance("Win32_OperatingSystem");
                    // The bitness shown is that of the operating system, not of this process.
                    return string.Format("{0} {1}", os["Caption"], Helper.OS.Is64BitOperatingSystem ? "64-bit" : "32-bit");
                }
                catch (Exception ex)
                {
                    ServiceLocator.Log.Warn("Cannot read the operating system: {0}.", ex);
                    // Fallback when WMI cannot be read.
                    return Environment.OSVersion.ToString();
                }
            }
        }

        public static string Hardware
        {
            get
            {
                try
                {
                    var cpu = GetFirstInstance("Win32_Processor");
                    var os = GetFirstInstance("Win32_OperatingSystem");
                    // TotalVisibleMemorySize is in kilobytes.
                    return string.Format("{0}, {1} RAM", ((string)cpu["Name"]).Trim(), FormatSize((ulong)os["TotalVisibleMemorySize"] * 1024));
                }
                catch (Exception ex)
                {
                    ServiceLocator.Log.Warn("Cannot read the hardware: {0}.", ex);
                    // The hardware line is left empty when WMI fails.
                    return "";
                }
            }
        }

        /// <summary>
        /// Steps of 1024 with one decimal above bytes: 1536 gives "1.5 KB".
        /// </summary>
        public static string FormatSize(ulong size)
        {
            double value = size;
            int unit = 0;
            // Stops at TB, so larger sizes show as thousands of TB. For example, 5,368,709,120
            // gives "5.0 GB".
            while (value >= 1024 && unit < Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            // Plain bytes are shown as an integer without decimals. The decimal separator follows
            // the current culture.
            return unit == 0 ? string.Format("{0} {1}", size, Units[0]) : string.Format("{0:0.0} {1}", value, Units[unit]);
        }
    }
}
