/*
 * Process-wide singleton log writer. Every member locks on the instance. InitializeLog opens the
 * file at most once, LogWrite prefixes each line with a millisecond timestamp, and Flush pushes
 * buffered text to disk.
 */
using System;
using System.IO;
using System.Reflection;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// データ編集ソフトの動作ログ。InitializeLog で Documents\(プログラム名)\DataEditSoft.log を開き、
    /// それまでの LogWrite は何もしない。
    /// </summary>
    public class DataEditSoftLog
    {
        public static DataEditSoftLog Instance { get; } = new DataEditSoftLog();

        private StreamWriter writer;

        private DataEditSoftLog()
        {
        }

        public void InitializeLog()
        {
            lock (this)
            {
                if (writer != null)
                {
                    return;
                }
                // Falls back to the executing assembly when there is no entry assembly, for
                // example when hosted by unmanaged code.
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name);
                Directory.CreateDirectory(dir);
                // append is false, so each new initialization overwrites the previous log file.
                writer = new StreamWriter(Path.Combine(dir, "DataEditSoft.log"), false);
            }
        }

        public void LogWrite(string message)
        {
            lock (this)
            {
                // The writer has no AutoFlush, so lines can stay buffered until Flush is called.
                writer?.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " " + message);
            }
        }

        public void Flush()
        {
            lock (this)
            {
                writer?.Flush();
            }
        }
    }
}
