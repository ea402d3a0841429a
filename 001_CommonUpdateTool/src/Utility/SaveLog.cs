using CommonUpdateTool.Const;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CommonUpdateTool.Utility
{
    /// <summary>
    /// Keeps log lines in memory; SaveLogInfo writes them as one CSV file into the Log folder
    /// beside Download and Command, whose files the log upload sends and then deletes.
    /// </summary>
    public static class SaveLog
    {
        private static readonly List<string> LogInfo = new List<string>();

        public static string FolderPathLog => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ConstCommon.AppName, ConstCommon.DirNameLog);

        public static void AddLogInfo(string info1, string info2, string info3, string info4)
        {
            var items = new[] { DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), info1, info2, info3, info4 };
            lock (LogInfo)
            {
                LogInfo.Add(string.Join(",", items.Select(item => "\"" + (item ?? "").Replace("\"", "\"\"") + "\"")));
            }
        }

        public static void SaveLogInfo()
        {
            lock (LogInfo)
            {
                if (LogInfo.Count == 0)
                {
                    return;
                }
                Directory.CreateDirectory(FolderPathLog);
                DateTime now = DateTime.Now;
                string fileName = string.Format(ConstCommon.FileNameLog, now.ToString("yyyyMMdd"), now.ToString("HHmmssfff"));
                File.AppendAllLines(Path.Combine(FolderPathLog, fileName), LogInfo, Encoding.UTF8);
                LogInfo.Clear();
            }
        }

        /// <summary>
        /// Log files waiting for upload, and whether there are any
        /// </summary>
        public static (IEnumerable<string>, bool) ReadLogInfo()
        {
            string[] files = Directory.Exists(FolderPathLog) ? Directory.GetFiles(FolderPathLog, ConstCommon.ExtensionLog) : new string[0];
            return (files, files.Length > 0);
        }
    }
}
