/*
 * Builds the paths this update tool uses, under the executable's Resources folder and a per-user
 * Documents folder, and loads two XML inputs into static state: the version pair from Manage.xml
 * and the name/value strings of a language file. The versioned data folder is named from that
 * version pair, so ReadManageFile must run before GetDataVersionPath, GetStringsFilePath or
 * GetConnectToolFilePath give a folder-based path; before it, they fall back to an empty base.
 * SelectedLanguage must also be set before GetStringsFilePath is called. Both readers report
 * failures in a message box and then call MainForm.CloseApp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CommonUpdateTool.Const;
using System.Xml;
using System.Windows.Forms;

namespace CommonUpdateTool.Utility
{
    public static class UtilityResources
    {
        #region Const

        public const string DirNameResources = "Resources";

        public const string DirNameCommonData = "CommonData";

        private const string FileNameManage = "Manage.xml";
        /// <summary>
        /// The {0} is filled with SelectedLanguage, so "en" gives "Strings_en.xml".
        /// </summary>
        private const string FileNameStrings = "Strings_{0}.xml";

        /// <summary> "_@_"</summary>
        private const string refLang = "_@_";

        /// <summary>
        /// File name only; GetConnectToolFilePath places it inside the versioned data folder.
        /// </summary>
        private const string ConnectToolFileName = "CCT_D";

        private const string ReplaceBatchFileName = "Replace.bat";
        private const string ReplaceLogFileName = "ReplaceLog.txt";

        #endregion

        #region Variable

        /// <summary>
        /// Left empty, GetStringsFilePath builds "Strings_.xml".
        /// </summary>
        public static string SelectedLanguage = "";

        /// <summary> xmlデータ保持 </summary>
        private static Dictionary<string, string> StringsData { get; } = new Dictionary<string, string>();

        /// <summary> マニフェストファイルデータ保持 </summary>
        private static ManageInfo stManageInfo = new ManageInfo();

        /// <summary>
        /// Both fields stay null until ReadManageFile assigns them; the path and version methods
        /// test for null to detect that.
        /// </summary>
        private struct ManageInfo
        {
            public string FileVersion;
            public string DataVersion;
        }

        #endregion

        #region Private Method  

        /// <summary>
        /// 資源フォルダパス取得
        /// </summary>
        /// <returns></returns>
        private static string GetResourcesPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DirNameResources);
        }

        #endregion

        #region Public Method  

        /// <summary>
        /// データバージョンパス取得
        /// </summary>
        /// <returns></returns>
        public static string GetDataVersionPath()
        {
            string path = "";

            // Without both versions the result is "", and callers that combine a file name onto it
            // get a bare relative name.
            if (stManageInfo.FileVersion != null && stManageInfo.DataVersion != null)
            {
                // For versions "1.0" and "3" this gives BaseDirectory\Resources\1.0_3.
                path = Path.Combine(GetResourcesPath(), GetDataVersionValue());
            }

            return path;
        }

        /// <summary>
        /// マニフェストファイル取得
        /// </summary>
        /// <returns></returns>
        public static string GetManageFilePath()
        {
            return Path.Combine(GetResourcesPath(), FileNameManage);
        }

        /// <summary>
        /// 言語ファイルパス取得
        /// </summary>
        /// <returns></returns>
        public static string GetStringsFilePath()
        {
            string lang = string.Format(FileNameStrings, SelectedLanguage);
            return Path.Combine(GetDataVersionPath(), lang);
        }

        /// <summary>
        /// 自身のファイル名
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentExecutablePath()
        {
            // This is the location of the assembly holding this code, not of the calling assembly.
            return Assembly.GetExecutingAssembly().Location;
        }

        /// <summary>
        /// 自身のプロセス名
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentProcessName()
        {
            return Process.GetCurrentProcess().ProcessName;
        }

        /// <summary>
        /// 自身のプロセスID
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentProcessID()
        {
            // Returned as text rather than an int, ready to be concatenated.
            return Process.GetCurrentProcess().Id.ToString();
        }

        /// <summary>
        /// ConnectToolファイルパス取得
        /// </summary>
        /// <returns></returns>
        public static string GetConnectToolFilePath()
        {
            return Path.Combine(GetDataVersionPath(), ConnectToolFileName);
        }


        /// <summary>
        /// ダウンロードフォルダパス取得
        /// </summary>
        /// <returns></returns>
        public static string GetTmpDownloadFolderPath()
        {
            // Sits under the user's Documents (Personal) folder in an AppName subfolder,
            // independent of the install directory.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ConstCommon.AppName, "Download");
        }

        /// <summary>
        /// 一時配置場所取得
        /// </summary>
        /// <returns></returns>
        public static string GetBatchExecFolderPath()
        {
            // Also the folder that the Replace batch file and its log are placed in.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ConstCommon.AppName, "Command");
        }

        /// <summary>
        /// ReplaceバッチファイルPath取得
        /// </summary>
        /// <returns></returns>
        public static string GetReplaceBatchFilePath()
        {
            return Path.Combine(GetBatchExecFolderPath(), ReplaceBatchFileName);
        }

        /// <summary>
        /// ReplaceログファイルPath取得
        /// </summary>
        /// <returns></returns>
        public static string GetReplaceLogFilePath()
        {
            return Path.Combine(GetBatchExecFolderPath(), ReplaceLogFileName);
        }

        /// <summary>
        /// バージョンファイル読込
        /// </summary>
        public static void ReadManageFile()
        {
            string path = GetManageFilePath();
            // A missing file is reported with its own message, separate from a parse failure.
            if (!File.Exists(path))
            {
                MessageBox.Show("Manage file not found", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                MainForm.CloseApp();
                return;
            }

            try
            {
                XmlDocument xmlDocResult = new XmlDocument();
                xmlDocResult.Load(path);
                // If the data_info element or either attribute is absent, a null dereference
                // throws and is handled by the catch below.
                XmlNode nodeInput = xmlDocResult.SelectSingleNode("manage/data_info");
                stManageInfo.FileVersion = nodeInput.Attributes["file_version"].Value;
                // If this line throws after the previous one succeeded, FileVersion stays set
                // while DataVersion stays null, so GetDataVersionValue still returns "".
                stManageInfo.DataVersion = nodeInput.Attributes["data_version"].Value;
            }
            catch (Exception e)
            {
                MessageBox.Show("Manage file could not open\r\n\r\n*" + e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                MainForm.CloseApp();
            }
        }

        /// <summary>
        /// 最新データバージョン取得
        /// </summary>
        /// <returns>最新データバージョン</returns>
        public static string GetDataVersionValue()
        {
            string result = "";

            if (stManageInfo.FileVersion != null && stManageInfo.DataVersion != null)
            {
                // Joins the two with an underscore: "1.0" and "3" give "1.0_3", the versioned
                // folder name.
                result = stManageInfo.FileVersion + "_" + stManageInfo.DataVersion;
            }

            return result;
        }

        /// <summary>
        /// 言語ファイル読込
        /// </summary>
        public static void ReadStringsFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                MessageBox.Show("Language file not found", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                MainForm.CloseApp();
                return;
            }

            try
            {
                XmlDocument xmlDocResult = new XmlDocument();
                xmlDocResult.Load(filePath);
                // Only direct children of the root element are examined; nested elements are not
                // searched.
                foreach (XmlNode node in xmlDocResult.DocumentElement.ChildNodes)
                {
                    // Entries need the element name "string" plus both name and value attributes;
                    // anything else is skipped silently.
                    if (node.Name.CompareTo("string") == 0 && node.Attributes.Count > 0 && node.Attributes["name"] != null && node.Attributes["value"] != null)
                    {
                        string key = node.Attributes["name"].Value;
                        // The dictionary is never cleared, so the first value read for a key wins,
                        // including values kept from an earlier call with another file; empty
                        // names are ignored.
                        if (!string.IsNullOrEmpty(key) && !StringsData.ContainsKey(key))
                        {
                            StringsData[key] = node.Attributes["value"].Value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Language file could not open\r\n\r\n*" + e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                MainForm.CloseApp();
            }
        }

        /// <summary>
        /// 指定用語取得
        /// </summary>
        /// <param name="name">取得したい用語名</param>
        /// <returns></returns>
        public static string GetStringsValue(string name)
        {
            string result = "";

            // Null or empty names give "" rather than the not-found text.
            if (string.IsNullOrEmpty(name))
            {
                return result;
            }

            if (StringsData != null && StringsData.ContainsKey(name))
            {
                result = StringsData[name];
            }
            else
            {
                // A missing key yields visible placeholder text naming the key, so gaps show on
                // screen instead of blanks.
                result = "key:\"" + name + "\" not found";
            }

            return result;
        }

        /// <summary>
        /// アドレス 言語
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetRefStrings(string name)
        {
            string result = "";

            if (string.IsNullOrEmpty(name))
            {
                return result;
            }

            // Names prefixed with "_@_" are references into the language table: "_@_Title" looks
            // up "Title"; any other name is returned unchanged as literal text.
            if (name.StartsWith(refLang))
            {
                result = GetStringsValue(name.Substring(refLang.Length));
            }
            else
            {
                result = name;
            }

            return result;
        }
        #endregion
    }
}
