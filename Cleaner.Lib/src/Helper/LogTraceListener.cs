/*
 * Writes trace events as single text lines to a file opened for appending. Each TraceData overload
 * and the format-based TraceEvent funnel into the string-message TraceEvent. That method applies
 * the filter, then builds one line from a four-character type tag, the optional fields chosen by
 * TraceOutputOptions in a fixed order, and the message.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq;
using System.Text;

namespace Cleaner.Lib.Helper
{
    internal class LogTraceListener : TextWriterTraceListener
    {
        private const string Delimiter = " ";

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            // The items are joined by spaces into one message; a null item is empty. A null array
            // logs an empty message.
            TraceEvent(eventCache, source, eventType, id, data == null ? "" : string.Join(" ", data.Select(d => d == null ? "" : d.ToString()).ToArray()));
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // A null object logs an empty message; otherwise its ToString text is used.
            TraceEvent(eventCache, source, eventType, id, data == null ? "" : data.ToString());
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // When a filter rejects the event, it stops here before any text is built. The message
            // goes to the filter as its formatted message, with no arguments or data.
            if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
                return;

            var sb = new StringBuilder();

            string tag = "";
            // Tags are padded to four characters, such as "err " and "res ", so the fields after
            // them line up. A type not listed gets "dflt".
            switch (eventType)
            {
                case TraceEventType.Critical:
                    tag = "crit";
                    break;
                case TraceEventType.Error:
                    tag = "err ";
                    break;
                case TraceEventType.Information:
                    tag = "info";
                    break;
                case TraceEventType.Resume:
                    tag = "res ";
                    break;
                case TraceEventType.Start:
                    tag = "strt";
                    break;
                case TraceEventType.Stop:
                    tag = "stop";
                    break;
                case TraceEventType.Suspend:
                    tag = "susp";
                    break;
                case TraceEventType.Transfer:
                    tag = "tran";
                    break;
                case TraceEventType.Verbose:
                    tag = "verb";
                    break;
                case TraceEventType.Warning:
                    tag = "warn";
                    break;
                default:
                    tag = "dflt";
                    break;
            }
            sb.Append(tag);

            // Optional fields follow the tag in this order: call stack, date and time, process id,
            // thread id, timestamp, each preceded by one space. With no options set, an
            // Information event with message "done" is written as "info done".
            if ((TraceOutputOptions & TraceOptions.Callstack) == TraceOptions.Callstack)
            {
                sb.Append(Delimiter + eventCache.Callstack);
            }
            if ((TraceOutputOptions & TraceOptions.DateTime) == TraceOptions.DateTime)
            {
                sb.Append(Delimiter + eventCache.DateTime.ToString("yyyy-MM-dd"));
                sb.Append(Delimiter + eventCache.DateTime.ToString("HH:mm:ss.fffffff"));
            }
            if ((TraceOutputOptions & TraceOptions.ProcessId) == TraceOptions.ProcessId)
            {
                sb.Append(Delimiter + eventCache.ProcessId.ToString(CultureInfo.InvariantCulture));
            }
            if ((TraceOutputOptions & TraceOptions.ThreadId) == TraceOptions.ThreadId)
            {
                // The thread id is padded on the left to at least four characters.
                sb.Append(Delimiter + eventCache.ThreadId.PadLeft(4));
            }
            if ((TraceOutputOptions & TraceOptions.Timestamp) == TraceOptions.Timestamp)
            {
                sb.Append(Delimiter + eventCache.Timestamp.ToString(CultureInfo.InvariantCulture));
            }

            sb.Append(Delimiter + message);

            WriteLine(sb.ToString());
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // A null args array leaves the format text as it is, so literal braces in it pass
            // through. With arguments, the text is formatted by string.Format first.
            string message = args == null ? format : string.Format(format, args);
            TraceEvent(eventCache, source, eventType, id, message);
        }

        /// <summary>
        /// Opens the file named by the argument for appending, creating it when absent, and keeps
        /// it as the writer for all output.
        /// </summary>
        public LogTraceListener(string name)
        {
            Writer = new StreamWriter(name, true);
        }
    }
}
