/*
 * Writes text lines to a file, each prefixed with the time elapsed since Open succeeded. Open
 * creates both the writer and the stopwatch, and Close clears both, so Log, Flush and Close do
 * nothing until Open has succeeded.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ZalroRo.Application.Usb
{
    public class DebugLog
    {
        string fname;
        StreamWriter logStream;
        Stopwatch stopWatch;
        public DebugLog()
        {
            logStream = null;
        }

        public bool Open(string fname)
        {
            try
            {
                logStream = new StreamWriter(fname);
                this.fname = fname;
            }
            catch (Exception)
            {
                // On failure both fields are cleared, so later Log, Flush and Close calls return
                // at once instead of failing.
                logStream = null;
                stopWatch = null;
                return false;
            }


            stopWatch = new Stopwatch();
            stopWatch.Start();
            return true;
        }
        public void Log(string message)
        {
            if (logStream == null) return;
            string timer = "TIMER_IS_STOP ";
            if(stopWatch != null)
            {
                // The "G" format gives days, hours, minutes, seconds and seven fraction digits,
                // e.g. 0:00:00:01.5000000.
                timer = stopWatch.Elapsed.ToString("G");
            }
            logStream.WriteLine(timer + " " + message);
        }

        /// <summary>
        /// ファイルを閉じる
        /// </summary>

        public void Close()
        {
            if (logStream == null) return;
            // The closing entry is written before the stopwatch stops, so it carries the final
            // elapsed time.
            Log("Close Debug Log");
            stopWatch.Stop();
            stopWatch = null;
            logStream.Close();
            logStream = null;
        }

        /// <summary>
        /// バッファをフラッシュする。
        /// </summary>
        public void Flush()
        {
            if (logStream == null) return;
            // Lines written by Log may stay buffered until this call or Close.
            logStream.Flush();
        }
    }
}
