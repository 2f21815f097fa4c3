// Stand-in for System.Management (WMI), whose Mono build throws NotImplementedException. It
// answers the classes the cleaner reads, from this machine: Win32_OperatingSystem from
// /etc/os-release, /proc/meminfo and the runtime; Win32_Processor from /proc/cpuinfo; and
// root\default SystemRestore from the restore-point store the Srclient stand-in keeps
// ($RestorePoints, else restorepoints.txt; one point a line: sequence|WMI datetime|description).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// This stub's ObjectGetOptions has no members, while the library's class carries options such
    /// as a timeout.
    /// </summary>
    public class ObjectGetOptions
    {
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                if (!_properties.TryGetValue(propertyName, out var value))
                    throw new ManagementException("Not found: " + propertyName);
                return value;
            }
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public int Count
        {
            get { return _objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    public class ManagementClass
    {
        private readonly string _path;

        public ManagementClass(string path)
        {
            _path = path;
        }

        public ManagementClass(string scope, string path, ObjectGetOptions options)
        {
            _path = scope.TrimEnd('\\') + ":" + path;
        }

        public ManagementObjectCollection GetInstances()
        {
            var name = _path.Substring(_path.LastIndexOf(':') + 1);
            var scope = _path.Contains(":") ? _path.Substring(0, _path.LastIndexOf(':')) : @"root\cimv2";
            // A leading \\machine\ is stripped, so a remote scope is answered from this machine,
            // where the library would connect to the named machine.
            scope = Regex.Replace(scope, @"^\\\\[^\\]+\\", "");

            if (scope.Equals(@"root\cimv2", StringComparison.OrdinalIgnoreCase))
            {
                if (name.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
                    return new ManagementObjectCollection(new List<ManagementObject> { OperatingSystem() });
                // Win32_Processor always yields one instance here, while WMI yields one per
                // processor.
                if (name.Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
                    return new ManagementObjectCollection(new List<ManagementObject> { Processor() });
            }
            if (scope.Equals(@"root\default", StringComparison.OrdinalIgnoreCase) && name.Equals("SystemRestore", StringComparison.OrdinalIgnoreCase))
                return new ManagementObjectCollection(RestorePoints());

            throw new ManagementException("Invalid class: " + _path);
        }

        private static Dictionary<string, string> ReadPairs(string file, char separator)
        {
            var pairs = new Dictionary<string, string>();
            if (!File.Exists(file))
                return pairs;
            foreach (var line in File.ReadAllLines(file))
            {
                var i = line.IndexOf(separator);
                if (i > 0 && !pairs.ContainsKey(line.Substring(0, i).Trim()))
                    pairs[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Trim('"');
            }
            return pairs;
        }

        private static ulong MemInfoKb(Dictionary<string, string> memInfo, string key)
        {
            return memInfo.TryGetValue(key, out var value) ? ulong.Parse(value.Split(' ')[0]) : 0;
        }

        private static ManagementObject OperatingSystem()
        {
            var release = ReadPairs("/etc/os-release", '=');
            var memInfo = ReadPairs("/proc/meminfo", ':');
            var culture = CultureInfo.CurrentCulture;
            // CountryCode is fixed at "1" in this stub, while WMI reports the system's own
            // setting.
            return new ManagementObject(new Dictionary<string, object>
            {
                { "Caption", release.TryGetValue("PRETTY_NAME", out var name) ? name : Environment.OSVersion.ToString() },
                { "CodeSet", Text.Encoding.Default.CodePage.ToString() },
                { "CSDVersion", null },
                { "CountryCode", "1" },
                { "FreePhysicalMemory", MemInfoKb(memInfo, "MemAvailable") },
                { "Locale", culture.LCID.ToString("x4") },
                { "OSLanguage", (uint)CultureInfo.InstalledUICulture.LCID },
                { "TotalVisibleMemorySize", MemInfoKb(memInfo, "MemTotal") },
                { "Version", Environment.OSVersion.Version.ToString() },
            });
        }

        private static ManagementObject Processor()
        {
            var cpuInfo = ReadPairs("/proc/cpuinfo", ':');
            return new ManagementObject(new Dictionary<string, object>
            {
                { "Name", cpuInfo.TryGetValue("model name", out var model) ? model : Environment.ProcessorCount + " processors" },
            });
        }

        private static List<ManagementObject> RestorePoints()
        {
            var file = Environment.GetEnvironmentVariable("RestorePoints");
            if (string.IsNullOrEmpty(file))
                file = "restorepoints.txt";
            if (!File.Exists(file))
                return new List<ManagementObject>();
            return File.ReadAllLines(file).Select(l => l.Split(new[] { '|' }, 3)).Where(p => p.Length == 3)
                .Select(p => new ManagementObject(new Dictionary<string, object>
                {
                    { "SequenceNumber", uint.Parse(p[0]) },
                    { "CreationTime", p[1] },
                    { "Description", p[2] },
                })).ToList();
        }
    }

    public static class ManagementDateTimeConverter
    {
        /// <summary>
        /// A CIM datetime, yyyyMMddHHmmss.ffffff followed by the offset from UTC in minutes
        /// (+060), as local time.
        /// </summary>
        public static DateTime ToDateTime(string dmtfDate)
        {
            var local = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
            var offset = int.Parse(dmtfDate.Substring(21), CultureInfo.InvariantCulture);
            return DateTime.SpecifyKind(local.AddMinutes(-offset), DateTimeKind.Utc).ToLocalTime();
        }
    }
}
