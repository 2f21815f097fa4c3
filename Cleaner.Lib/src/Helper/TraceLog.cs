/*
 * Implements the application log over a System.Diagnostics TraceSource. When the Log setting is
 * non-empty, its only listener writes to log.txt, and the setting names a SourceLevels value that
 * filters events. Each logging method maps to a TraceEventType and a fixed event id from 1 to 6.
 */
using System.Diagnostics;
using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Helper
{
    public class TraceLog : ILog
    {
        public TraceSource LogSource { get; private set; }

        public TraceLog(string name)
        {
            // Listeners flush after each write, so lines reach the file without an explicit flush.
            System.Diagnostics.Trace.AutoFlush = true;

            LogSource = new TraceSource(name);    
            // Removes the default listener, so with an empty Log setting nothing is written.
            LogSource.Listeners.Clear();

            // Filter based on the string "TraceLevel", and write to the data logger."
            if (!string.IsNullOrEmpty(ServiceLocator.Settings.Log))
            {
                var logTraceListener = new LogTraceListener("log.txt") { TraceOutputOptions = TraceOptions.DateTime | TraceOptions.ThreadId};

                LogSource.Listeners.Add(logTraceListener);
                // Parsed case-insensitively, e.g. "verbose" gives SourceLevels.Verbose, which lets
                // Debug events through; a name that isn't a SourceLevels member throws.
                LogSource.Switch = new SourceSwitch(name) { Level = (SourceLevels)System.Enum.Parse(typeof(SourceLevels), ServiceLocator.Settings.Log, true) };
            }
        }

        /// <summary>
        /// Without args the format goes out verbatim, so a message with braces isn't run through
        /// formatting.
        /// </summary>
        private void TraceEvent(TraceEventType type, int id, string format, params object[] args)
        {
            if (args.Length == 0)
                LogSource.TraceEvent(type, id, format);
            else
                LogSource.TraceEvent(type, id, format, args);
        }

        public void Debug(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, 1, format, args);
        }

        /// <summary>
        /// Trace and Info share the Information level and differ only by event id.
        /// </summary>
        public void Trace(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Information, 2, format, args);
        }

        public void Info(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Information, 3, format, args);
        }

        public void Warn(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Warning, 4, format, args);
        }

        public void Error(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Error, 5, format, args);
        }

        public void Fatal(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Critical, 6, format, args);
        }
    }
}
