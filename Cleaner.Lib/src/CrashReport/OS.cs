/*
 * Operating system details carried in a crash report and serialized with it. CurrentTimeZone holds
 * a .NET time zone id, OSArchitecture a text label, and the memory and language fields keep the
 * numeric types read from WMI.
 */
using System.Runtime.Serialization;

namespace Cleaner.Lib.CrashReport
{
    [DataContract]
    public class OS
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string CodeSet { get; set; }

        [DataMember]
        public string CSDVersion { get; set; }

        [DataMember]
        public string CountryCode { get; set; }

        [DataMember]
        public string CurrentTimeZone { get; set; }

        [DataMember]
        public ulong FreePhysicalMemory { get; set; }

        [DataMember]
        public string Locale { get; set; }

        [DataMember]
        public string OSArchitecture { get; set; }

        [DataMember]
        public uint OSLanguage { get; set; }

        [DataMember]
        public ulong TotalVisibleMemorySize { get; set; }

        [DataMember]
        public string Version { get; set; }
    }
}
