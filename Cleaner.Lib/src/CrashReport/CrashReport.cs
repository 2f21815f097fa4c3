/*
 * Builds a crash report for an exception, gathers runtime and machine details, and either renders
 * it as localized text or serializes it to JSON and uploads it. GenerateReport stores the
 * exception, then fills the report through GatherSystemInfo, which reads the first
 * Win32_OperatingSystem WMI instance, the CLR version, the cultures and the loaded assemblies.
 * ToString fills a text template for display, while ToJSON serializes every DataMember, including
 * computed properties that read settings and task files at that moment. Send posts the JSON either
 * on the calling thread or on a new one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.CrashReport
{
    [DataContract]
    public class CrashReport
    {
        #region Configuration

        private const string CrashReportUrl = "https://www.reports.example/crashreport";

        #endregion

        /// <summary>
        /// Two kinds of placeholder: letter-only words in braces such as {Name} are resource keys
        /// that ToString swaps for localized text, and the numbered slots {0} to {21} are then
        /// filled by string.Format in argument order, so a new field needs its argument at the
        /// matching index.
        /// </summary>
        private static string TextTemplate =
            "{ExceptionDetails}:\r\n\r\n{0}\r\n\r\n" +
            "{ApplicationDetails}:\r\n\r\n" +
            "{Name}: {1}\r\n" +
            "{Version}: {2}\r\n" +
            "{CLRVersion}: {3}\r\n" +
            "{CurrentCulture}: {4}\r\n" +
            "{CurrentUICulture}: {5}\r\n" +
            "\r\n{Assemblies}:\r\n\r\n{6}\r\n" +
            "\r\n{OSDetails}:\r\n\r\n" +
            "{Name}: {7}\r\n" +
            "{CodeSet}: {8}\r\n" +
            "{CSDVersion}: {9}\r\n" +
            "{CountryCode}: {10}\r\n" +
            "{CurrentTimeZone}: {11}\r\n" +
            "{FreePhysicalMemory}: {12}\r\n" +
            "{TotalVisibleMemorySize}: {13}\r\n" +
            "{Locale}: {14}\r\n" +
            "{OSArchitecture}: {15}\r\n" +
            "{OSLanguage}: {16}\r\n" +
            "{Version}: {17}\r\n" +
            "\r\n{SettingsTab}: {18}\r\n" +
            "\r\n{ReplacementTasks}: {19}\r\n" +
            "\r\n{AdditionalTasks}: {20}\r\n" +
            "\r\n{Message}: {21}\r\n";

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Not a DataMember, so it is not serialized itself; Exception and ToString read its full
        /// text.
        /// </summary>
        public Exception RawException { get; set; }

        /// <summary>
        /// Computed from RawException each time it is read; the setter gives the data contract a
        /// settable member but discards any value.
        /// </summary>
        [DataMember]
        public string Exception
        {
            get { return RawException.ToString(); }
            set { }
        }

        [DataMember]
        public OS OS { get; set; }

        [DataMember]
        public string CLRVersion { get; set; }

        [DataMember]
        public IList<Assembly> Assemblies { get; set; }

        [DataMember]
        public string CurrentCulture { get; set; }

        [DataMember]
        public string CurrentUICulture { get; set; }

        /// <summary>
        /// Serialized from the current settings on every read, so JSON and text show the settings
        /// at serialization time.
        /// </summary>
        [DataMember]
        public string Settings
        {
            get { return ServiceLocator.ConfigSerializer.Serialize(ServiceLocator.Settings); }
            set { }
        }

        /// <summary>
        /// Reads Tasks.conf relative to the current working directory; empty when the file is
        /// absent, otherwise wrapped in braces, e.g. contents "a: 1" give "{ a: 1}".
        /// </summary>
        [DataMember]
        public string FileTasks
        {
            get
            {
                if (!File.Exists("Tasks.conf"))
                    return "";
                
                return "{ " + File.ReadAllText("Tasks.conf") + "}";
            }
            set { }
        }

        /// <summary>
        /// Same rule as FileTasks, for Tasks.add.conf.
        /// </summary>
        [DataMember]
        public string AdditionalTasks
        {
            get
            {
                if (!File.Exists("Tasks.add.conf"))
                    return "";

                return "{ " + File.ReadAllText("Tasks.add.conf") + "}";
            }
            set { }
        }

        /// <summary>
        /// Not filled by GatherSystemInfo; callers set it, and it comes last in the text output.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Details are gathered at once, so the report reflects the machine state when this is
        /// called.
        /// </summary>
        public static CrashReport GenerateReport(Exception ex)
        {
            var report = new CrashReport { RawException = ex };
            report.GatherSystemInfo();

            return report;
        }

        /// <summary>
        /// First instance of the given WMI class, or null when the query returns none.
        /// </summary>
        private static ManagementObject GetFirstInstance(string cls)
        {
            return new ManagementClass(cls).GetInstances().Cast<ManagementObject>().FirstOrDefault();
        }

        /// <summary>
        /// OS stays null when no operating system instance is found; all other fields are filled
        /// regardless.
        /// </summary>
        private void GatherSystemInfo()
        {
            var operatingSystem = GetFirstInstance("Win32_OperatingSystem");

            if (operatingSystem != null)
            {
                // Each cast unboxes a WMI property and needs its exact type: string, ulong for
                // memory, uint for the language id.
                OS = new OS();
                this.OS.Name = (string)operatingSystem["Caption"];
                this.OS.CodeSet = (string)operatingSystem["CodeSet"];
                this.OS.CSDVersion = (string)operatingSystem["CSDVersion"];
                this.OS.CountryCode = (string)operatingSystem["CountryCode"];
                // A .NET zone id rather than a WMI value, which ToString turns back into a display
                // name with FindSystemTimeZoneById.
                this.OS.CurrentTimeZone = TimeZoneInfo.Local.Id;
                this.OS.FreePhysicalMemory = (ulong)operatingSystem["FreePhysicalMemory"];
                this.OS.Locale = (string)operatingSystem["Locale"];
                this.OS.OSArchitecture = Helper.OS.Is64BitOperatingSystem ? "64-bit" : "32-bit";
                this.OS.OSLanguage = (uint)operatingSystem["OSLanguage"];
                this.OS.TotalVisibleMemorySize = (ulong)operatingSystem["TotalVisibleMemorySize"];
                this.OS.Version = (string)operatingSystem["Version"];
            }
            
            this.CLRVersion = Environment.Version.ToString();
            // Name and version of each assembly loaded in the current AppDomain at this moment.
            this.Assemblies = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName()).
                Select(a => new Assembly {Name = a.Name, Version = a.Version.ToString()}).ToList();

            this.CurrentCulture = CultureInfo.CurrentCulture.ToString();
            this.CurrentUICulture = CultureInfo.CurrentUICulture.ToString();

            // The version comes from the entry assembly's name; First requires it to carry an
            // AssemblyProductAttribute.
            var assembly = System.Reflection.Assembly.GetEntryAssembly();
            this.ApplicationVersion = assembly.GetName().Version.ToString();
            this.ApplicationName = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true).Cast<AssemblyProductAttribute>().First().Product;
        }

        /// <summary>
        /// Two passes: Regex.Replace swaps each letter-only brace word for its localized string,
        /// leaving numbered slots untouched, then string.Format fills them, e.g. "{Name}: {1}"
        /// becomes the localized "Name: {1}" and then takes ApplicationName. Cultures and time zone
        /// appear by display name, OSLanguage is turned into its culture's display name, and
        /// assemblies are listed one per line as name and version.
        /// </summary>
        public override string ToString()
        {
            return string.Format(Regex.Replace(TextTemplate, "{([A-Za-z]+)}", m => 
                    ServiceLocator.CultureManager.GetString(m.Groups[1].Value)),
                RawException.ToString(),
                ApplicationName,
                ApplicationVersion,
                CLRVersion,
                CultureInfo.CurrentCulture.DisplayName,
                CultureInfo.CurrentUICulture.DisplayName,
                string.Join(System.Environment.NewLine, Assemblies.Select((a) => a.Name + " " + a.Version).ToArray()),
                this.OS.Name,
                this.OS.CodeSet,
                this.OS.CSDVersion,
                this.OS.CountryCode,
                TimeZoneInfo.FindSystemTimeZoneById(this.OS.CurrentTimeZone).DisplayName,
                this.OS.FreePhysicalMemory,
                this.OS.TotalVisibleMemorySize,
                this.OS.Locale,
                this.OS.OSArchitecture,
                new CultureInfo((int)this.OS.OSLanguage).DisplayName,
                this.OS.Version,
                Settings,
                FileTasks,
                AdditionalTasks,
                Message
            );
        }

        /// <summary>
        /// Serializes every DataMember into a memory stream and reads it back as text, so the
        /// computed properties run here.
        /// </summary>
        public string ToJSON()
        {
            var serializer = new DataContractJsonSerializer(typeof(CrashReport));

            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, this);
                // WriteObject leaves the position at the end; without rewinding, ReadToEnd would
                // return an empty string.
                stream.Seek(0, SeekOrigin.Begin);

                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Failures while building the report or during the upload, on either path, are logged at
        /// debug level and not rethrown.
        /// </summary>
        public void Send(bool async)
        {
            try
            {
                var json = ToJSON();
                var webClient = new WebClient();
                var uri = new Uri(CrashReportUrl);
                // UploadString encodes the JSON text with this encoding before sending.
                webClient.Encoding = Encoding.UTF8;

                // The async upload runs on a new foreground thread, which keeps the process alive
                // until the upload ends; its failure is logged as the synchronous one is.
                if (async)
                    new Thread(() =>
                    {
                        try
                        {
                            webClient.UploadString(uri, json);
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.Log.Debug("Error transmitting crash report: {0}.", ex);
                        }
                    }).Start();
                else
                    webClient.UploadString(uri, json);
            }
            catch (Exception e)
            {
                ServiceLocator.Log.Debug("Error transmitting crash report: {0}.", e);
            }
        }
    }
}
