using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ZalroRo.Common.Command
{
    /// <summary>
    /// Keeps log lines in memory; SaveLogInfo writes them as one CSV file into the Log folder,
    /// whose files the log upload sends and then deletes
    /// </summary>
    public static class SaveLog
    {
        private static readonly List<string> LogInfo = new List<string>();

        private static string AppName => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;

        /// <summary>
        /// Log folder: Documents\(program name)\Log
        /// </summary>
        public static string FolderPathLog => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), AppName, "Log");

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
                File.AppendAllLines(Path.Combine(FolderPathLog, AppName + "_Log_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".csv"), LogInfo, Encoding.UTF8);
                LogInfo.Clear();
            }
        }

        /// <summary>
        /// Log files waiting for upload, and whether there are any
        /// </summary>
        public static (IEnumerable<string>, bool) ReadLogInfo()
        {
            string[] files = Directory.Exists(FolderPathLog) ? Directory.GetFiles(FolderPathLog, "*.csv") : new string[0];
            return (files, files.Length > 0);
        }
    }
}
