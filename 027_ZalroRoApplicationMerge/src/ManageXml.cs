/*
 * Reads Manage.xml from the Resources folder under the current working directory into one static
 * XElement, which every static query then reads. Each query collects the data_info elements
 * through XmlUtility.getNodeByName and looks at their data_version attributes. A version whose
 * first character is upper case is treated as a regular version, and one starting with a
 * lower-case letter as an SP version. The constructor must run at least once before the static
 * methods; until it loads a file, they return their empty or default results.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;

using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// Manage.xmlファイルクラスです。
    /// </summary>
    public class ManageXml
    {
        /// <summary>
        /// Manage.xmlのXMLデータ
        /// </summary>
        private static XElement manageXmlElement;

        #region Constant値

        /// <summary>
        /// リソースディレクトリ名
        /// </summary>
        private const string RESOURCES_DIRECTORY_NAME = "Resources";

        /// <summary>
        /// Constant値。編集管理定義ファイル名
        /// </summary>
        private const string MANAGE_FILE_NAME = "Manage.xml";

        #endregion

        /// <summary>
        /// Constant値。データバージョン初期値
        /// </summary>
        private const string DEFAULT_VERSION = "A001_001";
        
        /// <summary>
        /// constructor
        /// </summary>
        public ManageXml()
        {
            // Any exception while loading is swallowed, so a broken file leaves manageXmlElement
            // at its earlier value, which is null if nothing has loaded yet.
            try
            {
                // The path depends on the process working directory, not on where the executable
                // lives.
                string path = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), RESOURCES_DIRECTORY_NAME), MANAGE_FILE_NAME);

                // If the file is missing, the static field is left unchanged, so a later
                // constructor call never clears an earlier load.
                if (File.Exists(path))
                {
                    // Storing this in a static field means every instance and every static method
                    // sees the most recent successful load.
                    manageXmlElement = XElement.Load(path);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 有効な最新バージョンを取得
        /// </summary>
        /// <returns>最新バージョン</returns>
        public static string getLatestVersion()
        {
            // DEFAULT_VERSION acts as a floor, so a regular version replaces it only if it
            // compares greater.
            string version = DEFAULT_VERSION;

            if (manageXmlElement == null) 
            {
                return version;
            }

            List<XElement> listVersionElement = new List<XElement>();
            XmlUtility.getNodeByName(manageXmlElement, "data_info", listVersionElement);

            // With a file loaded but no data_info elements, this returns null, while a missing
            // file gives the default; callers must handle both.
            if (listVersionElement.Count <= 0)
            {
                return null;
            }

            foreach(XElement element in listVersionElement)
            {
                // Each data_info is expected to carry a non-empty data_version, because the code
                // reads Value and the first character directly.
                string elementVersion = element.Attribute("data_version").Value;

                //先頭文字が、A-Zの場合
                if((Char.IsUpper(elementVersion[0])) && (version.CompareTo(elementVersion) < 0))
                {
                    // With the floor "A001_001" and entries "A001_002", "a001_003" and "B001_001",
                    // the lower-case entry is skipped and "B001_001" wins, since String.CompareTo
                    // ranks it above "A001_002".
                    version = elementVersion;
                }
            }

            return version;
        }

        /// <summary>
        /// 有効な最新バージョン取得(SP専用)
        /// </summary>
        /// <returns>最新バージョン</returns>
        public static string getLatestVersionSP()
        {
            // The empty starting value compares below any non-empty string, so the first
            // lower-case version always replaces it.
            string version = "";

            if (manageXmlElement == null)
            {
                return version;
            }

            List<XElement> listVersionElement = new List<XElement>();
            XmlUtility.getNodeByName(manageXmlElement, "data_info", listVersionElement);

            if (listVersionElement.Count <= 0)
            {
                return null;
            }

            foreach (XElement element in listVersionElement)
            {
                string elementVersion = element.Attribute("data_version").Value;

                //先頭文字が、a-zの場合
                if ((Char.IsLower(elementVersion[0])) && (version.CompareTo(elementVersion) < 0))
                {
                    version = elementVersion;
                }
            }

            return version;
        }

        /// <summary>
        /// 指定バージョンの最新の有効なバージョン取得(SP専用)
        /// </summary>
        /// <param name="serchVersion">指定バージョン</param>
        /// <returns>最新バージョン</returns>
        public static string getLatestVersionSP(string serchVersion)
        {
            string version = "";

            if (manageXmlElement == null)
            {
                return version;
            }

            // Only the text before the first underscore is used, so "a002_005" gives "a002".
            string[] serchInfo = serchVersion.Split('_');
            List<XElement> listVersionElement = new List<XElement>();
            XmlUtility.getNodeByName(manageXmlElement, "data_info", listVersionElement);

            if (listVersionElement.Count <= 0)
            {
                return null;
            }

            // A candidate must start with a lower-case letter and contain the search prefix
            // anywhere in it, not only at its start. Among these candidates, the greatest by
            // String.CompareTo is kept.
            foreach (XElement element in listVersionElement)
            {
                string elementVersion = element.Attribute("data_version").Value;

                //先頭文字が、a-zの場合
                if ((Char.IsLower(elementVersion[0])) && elementVersion.IndexOf(serchInfo[0]) != -1  && (version.CompareTo(elementVersion) < 0))
                {
                    version = elementVersion;
                }
            }

            return version;
        }

        /// <summary>
        /// SPバージョン一覧取得(SP専用)
        /// </summary>
        /// <returns>SPバージョン一覧</returns>
        public static List<string> GetAllVersionsSP()
        {
            // Lower-case versions are collected once each, in the order the data_info elements
            // come back from getNodeByName.
            List<string> version = new List<string>();

            if (manageXmlElement == null)
            {
                return version;
            }

            List<XElement> listVersionElement = new List<XElement>();
            XmlUtility.getNodeByName(manageXmlElement, "data_info", listVersionElement);

            if (listVersionElement.Count <= 0)
            {
                return null;
            }

            foreach (XElement element in listVersionElement)
            {
                string elementVersion = element.Attribute("data_version").Value;

                //先頭文字が、a-zの場合
                if ((Char.IsLower(elementVersion[0])) && !(version.Contains(elementVersion)))
                {
                    version.Add(elementVersion);
                }
            }

            return version;
        }

        /// <summary>
        /// 指定バージョンが有効かどうかチェック
        /// </summary>
        /// <param name="checkDataVersion">チェック対象バージョン</param>
        /// <returns>true:有効、false:無効</returns>
        public static bool IsDataVersion(string checkDataVersion)
        {
            bool isDataVersion = false;

            if (manageXmlElement == null)
            {
                isDataVersion = false;
                return isDataVersion;
            }

            List<XElement> listVersionElement = new List<XElement>();
            XmlUtility.getNodeByName(manageXmlElement, "data_info", listVersionElement);

            if (listVersionElement.Count <= 0)
            {
                isDataVersion = false;
                return isDataVersion;
            }

            foreach (XElement element in listVersionElement)
            {
                string elementVersion = element.Attribute("data_version").Value;

                // This is an exact, case-sensitive match and accepts both upper- and lower-case
                // versions, so "A001_001" and "a001_001" are different versions.
                if (checkDataVersion == elementVersion)
                {
                    isDataVersion = true;
                    break;
                }
            }

            return isDataVersion;
        }
    }
}
