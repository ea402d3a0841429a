namespace CommonUpdateTool.Const
{
    public static class ConstCommon
    {
        public const string DirNameLog = "Log";                                 //Log file save directory name
        public const string ExtensionLog = "*.csv";                             //Log file extension
        public const string FileNameLog = "CommonUpdateTool_Log_{0}_{1}.csv";   //Log file name

        public const string DirNameDownload = "Download";
        public const string DirNameCommand = "Command";

        public const string KeyKeyID = "KeyID";
        public const string KeyFirstUploadDateTime = "FirstUploadDateTime";

        /// <summary>
        /// Both casings are listed because GetSetupFileNameInDirectory matches file names with an
        /// exact, case-sensitive list lookup.
        /// </summary>
        public const string FileNameSetup1 = "setup.exe";
        public const string FileNameSetup2 = "Setup.exe";

        public const string InstallOption_qf = "/qf";

        public static string AppName = "";
        public static string SoftwareVersion = "";
        public static string Copyright = "";
    }
}
