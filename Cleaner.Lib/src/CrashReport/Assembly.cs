/*
 * Name and version of one loaded assembly, listed in a crash report.
 */
using System.Runtime.Serialization;

namespace Cleaner.Lib.CrashReport
{
    [DataContract]
    public class Assembly
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }
    }
}
