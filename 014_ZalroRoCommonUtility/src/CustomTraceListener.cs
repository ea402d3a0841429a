/*
 * Writes each trace event or trace data item to a text file as one line: the local time in
 * brackets, then source, event type, id and message or data, separated by two spaces.
 */
using System;
using System.Diagnostics;

namespace ZalroRo.Common.Utility
{
    public class CustomTraceListener : TextWriterTraceListener
    {
        public CustomTraceListener(string filePath) : base(filePath)
        { }
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // The timestamp uses the machine's current culture, so its layout can differ between
            // hosts.
            string dateString = DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture);
            base.WriteLine(string.Format("[{0}] {1}  {2}  {3}  {4}", dateString, source, eventType, id, message));
        }
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            string dateString = DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture);
            // string.Format writes the data object through its ToString, and null data leaves that
            // field empty.
            base.WriteLine(string.Format("[{0}] {1}  {2}  {3}  {4}", dateString, source, eventType, id, data));
        }
    }
}
