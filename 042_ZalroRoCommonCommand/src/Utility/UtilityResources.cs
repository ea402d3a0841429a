using System;
using System.IO;

namespace ZalroRo.Common.Command.Utility
{
    /// <summary>
    /// Paths of the programs the commands start, beside the running program
    /// </summary>
    public static class UtilityResources
    {
        private const string ConnectToolFileName = "n-DiscCli.exe";
        private const string UpdateToolFolderName = "CommonUpdateTool";
        private const string UpdateToolFileName = "CommonUpdateTool.exe";

        /// <summary>
        /// cloud command-line client
        /// </summary>
        public static string GetConnectToolFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConnectToolFileName);
        }

        /// <summary>
        /// update tool
        /// </summary>
        public static string GetUpdateToolFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UpdateToolFolderName, UpdateToolFileName);
        }
    }
}
