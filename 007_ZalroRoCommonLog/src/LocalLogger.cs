using System;
using System.Diagnostics;

namespace ZalroRo.Common.Log
{
    /// <summary>
    /// 自身のトレースソースを持つログ出力のクラス（ワーカースレッド用）
    /// </summary>
    public class LocalLogger
    {
        private TraceSource traceSource_;

        public bool IsOutputDebugLog
        {
            // Debug output counts as on only while a source exists and its switch passes Verbose,
            // so callers can test this before building costly messages.
            get { return this.traceSource_ != null && this.traceSource_.Switch.ShouldTrace(TraceEventType.Verbose); }
        }

        public void Initialize(string sourceName)
        {
            if (string.IsNullOrEmpty(sourceName))
            {
                throw new ArgumentNullException();
            }
            // Closing any earlier source first means a second Initialize replaces it rather than
            // leaving it open.
            this.Uninitialize();
            this.traceSource_ = new TraceSource(sourceName);
        }

        public void Uninitialize()
        {
            if (this.traceSource_ != null)
            {
                this.traceSource_.Flush();
                this.traceSource_.Close();
                this.traceSource_ = null;
            }
        }

        public void Debug(int eventId, string format, params object[] objects)
        {
            // Before Initialize or after Uninitialize there is no source, and logging calls do
            // nothing.
            this.traceSource_?.TraceEvent(TraceEventType.Verbose, eventId, format, objects);
        }

        public void ErrorException(int eventId, Exception e)
        {
            this.traceSource_?.TraceEvent(TraceEventType.Error, eventId, Logger.GetExceptionLog(e), null);
        }
    }
}
