/*
 * Merges versioned resource data from an import folder into an installed Resources folder. run
 * checks the installed and imported Manage.xml versions and reads every import subfolder's
 * ManageTable.xml, rejecting the import on bad names, missing tables or version conflicts. It then
 * builds merged data for each add, overwrite or delete table inside the import folder through the
 * Merge helper. Finally it moves version folders, CommonData and the updated Manage.xml into
 * Resources, granting the Users group full control around each move and read/execute afterwards.
 * runInst instead swaps the whole Resources folder for the import folder, keeping a "~Resources"
 * backup until the swap ends. Failures are reported in message boxes and answered with false.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using ZalroRo.Common.Windows;
using ZalroRo.Application.Merge.Files;
using System.Windows;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security;
namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// バージョン管理クラス
    /// </summary>
    public class VersionManage
    {
        /// <summary>
        /// 管理ファイル名(定数)
        /// </summary>
        private const string MANAGE_FILE_NAME = "Manage.xml";
        /// <summary>
        /// 管理テーブル名（定数）
        /// </summary>
        private const string MANAGE_TABLE_NAME = "ManageTable.xml";
        /// <summary>
        /// リソースディレクトリ名（定数）
        /// </summary>
        private const string RESOURCES_DIRECTORY_NAME = "Resources";
        /// <summary>
        /// マージ後データディレクトリ名（定数）
        /// </summary>
        private const string MERGED_DATA_DIRECTORY_NAME = "MergedData";

        /// <summary>
        /// 共通リソースディレクトリ名（定数）
        /// </summary>
        private const string COMMON_DATA_DIRECTORY_NAME = "CommonData";

        /// <summary>
        /// 取込可能なファイルバージョン（定数）
        /// </summary>
        /// <remarks>
        /// ver9.3(1.9)以前は・・・null
        /// ver10.3(2.8)は・・・"2"
        /// ver10.47(3.3)は・・・"3"
        /// ver11.206(5.0)は・・・"5"
        ///  ver11.254(5.2)は・・・"7"
        /// ver11.273(5.3)は・・・"9"
        /// ver11.298(5.4)は・・・"10"
        /// ver11.319(5.5)は・・・"11"
        /// ver11.333(5.6)は・・・"12"
        /// ver11.xxxは・・・"13"
        /// </remarks>
        private const int CURRENT_IMPORT_FILE_VERSION = 13;
        /// <summary>
        /// 取込可能なデータバージョン（定数）
        /// </summary>
        /// <remarks>
        /// ver9.3(1.9)は・・・1
        /// ver10.3(2.8)は・・・2
        /// ver10.47(3.3)は・・・3
        /// ver11.206(5.0)は・・・5
        /// ver11.254(5.2)は・・・7        
        /// ver11.273(5.3)は・・・9        
        /// ver11.298(5.4)は・・・10        
        /// ver11.319(5.5)は・・・11
        /// ver11.333(5.6)は・・・12
        /// ver11.xxxは・・・13
        /// </remarks>
        private const int CURRENT_IMPORT_DATA_VERSION = 4;

        /// <summary>
        /// リソースディレクトリパス
        /// </summary>
        public string ResourcesDirectory { get; set; }
        /// <summary>
        /// バージョンマージ元ファイル群のルートディレクトリパス
        /// </summary>
        public string ImportRootDirectory { get; set; }

        /// <summary>
        /// バージョンごとの参照ディレクトリリストを保持する.
        /// </summary>
        public Dictionary<string, List<string>> ConditionDirListOfEachVersion { get; set; }

        /// <summary>
        ///  マージクラス
        /// </summary>
        public Merge Merge { get; set; }

        /// <summary>
        /// 管理テーブルリスト
        /// </summary>
        public List<ManageTable> ManageTableList { get; set; }

        /// <summary>
        /// 管理ファイルに記載されているデータバージョンリスト
        /// </summary>
        public List<ManageTable> ManageTableListInManageFile { get; set; }

        /// <summary>
        /// Single-entry list holding the common folder name. getProcessInfoByManageTable appends it
        /// to every relative path list, so createMergedData processes the top-level CommonData
        /// folder itself as well as each of its subfolders.
        /// </summary>
        List<string> COMMON_DATA_RELATIVE_PATH_LIST = new List<string>() { COMMON_DATA_DIRECTORY_NAME }; // 共通リソース格納ディレクトリ名

        // ローカライズ化するメッセージ
        private readonly string MESSAGE_TITLE = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("softwereNameInfomation");                                 // タイトル
        /// <summary>
        /// Each message below is read from the language settings by key when the instance is
        /// created, so they reflect the language loaded at construction time rather than at the
        /// moment an error occurs.
        /// </summary>
        private readonly string NO_RESOURCES_FOLDER_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeNoResourcesFolderError");               // リソースフォルダがないエラーメッセージ
        private readonly string NO_MANAGE_FILE_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeNoManageFileError");                         // 管理ファイルがないエラーメッセージ
        private readonly string NO_IMPORT_FOLDER_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeNoImportFolderError");                     // 取込フォルダがないエラーメッセージ
        private readonly string NO_COMMON_FOLDER_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeNoCommonFolderError");                     // 共通リソースフォルダがないエラーメッセージ
        private readonly string MERGE_PROCESS_FAILED_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeMergeProcessFailedError");             // マージ失敗エラーメッセージ
        private readonly string UPDATE_MANAGE_FILE_FAILED_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeUpdateManageFileFailedError");   // 管理ファイル更新失敗エラーメッセージ
        private readonly string MESSAGE_IMPORT_CHECK_START_INFO = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeImportCheckStartInformation");   // RESOURCESチェック開始
        private readonly string MESSAGE_IMPORT_START_INFO = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeImportStartInformation");               // 取込開始 :
        private readonly string MESSAGE_IMPORT_BACKUP_INFO = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeImportBackUpInformation");             // 取込バックアップ
        private readonly string MESSAGE_IMPORT_DATACOPY_INFO = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeImportDataCopyInformation");          // データコピー
        private readonly string MESSAGE_IMPORT_COMMON_DATACOPY_START_INFO = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeImportCommonDataCopyInformation");// 共通データコピー開始
        private readonly string MESSAGE_IMPORT_DELETE_INFO = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeImportDeleteInformation");             // 削除
        private readonly string MESSAGE_IMPORT_OLD_DATAVERSION_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeOldDataVersionImportError");// 現在適用中のDVより古いため取込不可
        private readonly string MESSAGE_IMPORT_IVALID_SOFTWEAR_VERSION = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeInvalodSoftwearVersionError");// ファイルバージョン異常
        // バージョンチェック
        private readonly string MESSAGE_IMPORTFILE_INVALID_FILE_VERSION = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeInvalodFileVersionError");// ファイルバージョン異常
        private readonly string MESSAGE_IMPORTFILE_OLD_DATA_VERSION = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeOldDataVersionError");// 現在適用中のDVより古いため取込不可
        private readonly string NO_MANAGE_FILE_IMPORT_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeNoManageImportError");        // 取込管理ファイルがないエラーメッセージ

        #region デフォルトコンストラクタ
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public VersionManage()
        {
            // 初期化
            init();
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <remarks>
        /// マージ対象のファイルを直接指定する場合
        /// </remarks>
        public VersionManage(string rootDirectory, string importRootDirectory)
        {
            // 初期化
            init();

            // リソースディレクトリパスのセット
            this.ResourcesDirectory = Path.Combine(rootDirectory, RESOURCES_DIRECTORY_NAME);
            // The import root is the Resources folder beneath importRootDirectory, not
            // importRootDirectory itself, so both roots end in the same folder name.
            this.ImportRootDirectory = Path.Combine(importRootDirectory, RESOURCES_DIRECTORY_NAME);
            // Any existing import Resources folder is removed with all its contents, so this
            // location starts empty. FileAndDataVersionCheck in run throws the no-import-folder
            // message until the folder exists again.
            if (Directory.Exists(this.ImportRootDirectory))
            {
                FileSystem.DeleteDirectory(this.ImportRootDirectory, DeleteDirectoryOption.DeleteAllContents);
            }
        }
        #endregion

        #region 初期化
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void init()
        {
            // 作業ディレクトリ直下のResourcesディレクトリをデフォルト指定
            this.ResourcesDirectory = Path.Combine(System.IO.Directory.GetCurrentDirectory(), RESOURCES_DIRECTORY_NAME);
            // Both paths default to the same Resources folder under the process's current
            // directory. They are public, so a caller can point them elsewhere before calling run
            // or runInst.
            this.ImportRootDirectory = Path.Combine(System.IO.Directory.GetCurrentDirectory(), RESOURCES_DIRECTORY_NAME);

            // Mapの初期化
            this.ConditionDirListOfEachVersion = new Dictionary<string, List<string>>();

            // インスタンスの初期化
            this.Merge = new Merge();

            //  管理テーブルリストのインスタンス化                                               
            this.ManageTableList = new List<ManageTable>();

            // run replaces this list with the one read from Manage.xml. The empty list set here
            // only ensures the property is non-null before that happens.
            this.ManageTableListInManageFile = new List<ManageTable>();
        }
        #endregion

        #region 終了化
        /// <summary>
        /// 終了化処理
        /// </summary>
        private void clear()
        {
            // 作業ディレクトリ直下のResourcesディレクトリ
            this.ResourcesDirectory = null;
            // Unlike init, clear leaves Merge null. run and TestCode dereference Merge, so the
            // instance cannot run again until init has executed.
            this.ImportRootDirectory = null;

            // Mapの初期化
            this.ConditionDirListOfEachVersion.Clear();
            // マージクラス
            this.Merge = null;

            // Both table lists are emptied in place rather than replaced, so any other holder of
            // the same list objects sees them cleared as well.
            this.ManageTableList.Clear();
            this.ManageTableListInManageFile.Clear();
        }
        #endregion

        #region 実行
        /// <summary>
        /// マージ操作実行関数
        /// </summary>
        public bool run(ProgressReportWindow progress)
        {
            // Holds the destination being written so the outer catch can append it to the
            // exception text. It starts as a bare line break, so a failure before any move shows
            // only the message.
            string currentDirectory = "\n\r";

            try
            {
                // Progress runs from 0 to 10 for the checks and 10 to 30 while merging, then 30 to
                // 70 while version folders move. The common data move precedes 70, and Manage.xml
                // is replaced before 90 and 100.
                progress.Value = 0;

                // 進捗表示
                progress.ProgressMessagge = MESSAGE_IMPORT_CHECK_START_INFO;
                // The progress window is shown before any check, so every error box below appears
                // while it is still open.
                progress.Show();

                // バージョン管理対象のファイル群のルートディレクトリの存在チェック
                if (Directory.Exists(this.ResourcesDirectory) == false)
                {
                    // No Resources folder means there is nothing to merge into. The run stops
                    // before anything is read or copied.
                    MessageBox.Show(NO_RESOURCES_FOLDER_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Receives the import's data version from FileAndDataVersionCheck. Near the end it
                // is written into the merged Manage.xml, so the installed file records the newly
                // imported data version.
                int newDataVer = 0;

                // ファイルバージョン、データバージョン確認
                string manageFilePath = Path.Combine(this.ResourcesDirectory, MANAGE_FILE_NAME);
                try
                {
                    // Throws ApplicationException with localized text if the installed Manage.xml,
                    // the import folder or the import's Manage.xml is missing, or if the versions
                    // are not accepted. Nothing has been changed on disk at this point.
                    FileAndDataVersionCheck(manageFilePath, this.ImportRootDirectory, out newDataVer);
                }
                catch (Files.ManageFileException ex)
                {
                    // ManageFileException carries a language key plus button and icon choices
                    // rather than finished text. The key is therefore translated here before
                    // display.
                    MessageBox.Show(ZalroRo.Application.Xml.LanguageXmlSettings.getValue(ex.MessageKey), MESSAGE_TITLE, ex.MessageButton, ex.MessageIcon);
                    return false;
                }
                catch (ApplicationException ex)
                {
                    MessageBox.Show(ex.Message, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // 管理ファイルからデータバージョン毎の管理テーブルのリストを取得する
                this.ManageTableListInManageFile = this.Merge.getManageFile(manageFilePath);
                // A null list from getManageFile ends the run here without a message box of its
                // own.
                if (this.ManageTableListInManageFile == null)
                {
                    return false;
                }

                // 取込対象のバージョンの管理テーブルをリストへ取得する（複数指定されたときも複数対応）
                foreach (string subFolder in Directory.GetDirectories(this.ImportRootDirectory))
                {
                    // 共通データ格納フォルダ"CommonData"は除く
                    if (COMMON_DATA_DIRECTORY_NAME.Equals(Path.GetFileName(subFolder)))
                    {
                        // The import's CommonData folder sits beside the version folders but is
                        // not a version. It is skipped here and handled as shared data later.
                        continue;
                    }

                    // 管理テーブルの存在チェック
                    if (File.Exists(Path.Combine(subFolder, MANAGE_TABLE_NAME)) == false)
                    {
                        // Every non-common subfolder must contain ManageTable.xml. One missing
                        // table stops the whole import before any file has been changed.
                        MessageBox.Show(string.Format(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeNoManageTableError"), Path.GetFileName(subFolder)), MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);//管理テーブルが存在しません  対象:
                        return false;
                    }

                    // ver11.206リソースDBでバージョン名のチェック追加
                    string pathDirectoryName = Path.GetFileName(subFolder);
                    // Folder names must be one letter, three digits, an underscore and three
                    // digits. For example, "C011_206" passes, while "C11_206" and "C011_2060" are
                    // rejected.
                    if (!Regex.IsMatch(pathDirectoryName, @"^[a-zA-Z]\d{3}_\d{3}$"))
                    {
                        MessageBox.Show(string.Format(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeInvaliedVersionNameError"), pathDirectoryName), MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error); //サブフォルダ:{0}は無効なバージョン名してるため取込できません。
                        return false;
                    }

                    // 取込対象のバージョンの管理テーブルを取得
                    string manageTablePath = Path.Combine(subFolder, MANAGE_TABLE_NAME);
                    // A null table from getManageTable ends the run without a message box from
                    // this method.
                    ManageTable manageTable = this.Merge.getManageTable(manageTablePath);
                    if (manageTable == null)
                    {
                        return false;
                    }

                    // 取込対象の管理テーブルの記述内容と管理ファイルの整合性チェック
                    if (this.Merge.checkMergeInfo(manageTable, this.ManageTableListInManageFile) == false)
                    {
                        // checkMergeInfo compares the imported table against the versions recorded
                        // in the installed Manage.xml. A false result stops the whole import.
                        return false;
                    }

                    // バージョン重複がある場合は取込しない ver11.319 5.5対応
                    if (CheckAllowedData(this.ManageTableListInManageFile, manageTable))
                    {
                        // Only tables accepted by CheckAllowedData are kept, in the order
                        // Directory.GetDirectories returned them. An "add" whose version is
                        // already in Manage.xml is dropped without a message.
                        this.ManageTableList.Add(manageTable);

                        // ver11.254 5.2対応 フォルダ名とマージ情報ファイルに記載されたバージョンが異なる場合はエラー
                        if (!pathDirectoryName.Equals(manageTable.Version))
                        {
                            // A kept table's folder name must equal the Version written inside its
                            // ManageTable.xml. A mismatch stops the import, even though the table
                            // was just added to the list.
                            MessageBox.Show(string.Format(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeFolderNameIsNotVersionInManageFileError"), pathDirectoryName), MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }

                }

                // バージョンがバッティングしていないか チェック
                List<string> matchmedVersionList = new List<string>();
                List<string> matchedVersionList = new List<string>();
                // For each kept table, this loop checks its data version against the applied one
                // and makes sure UseVersions has a base entry at index 0.
                foreach (ManageTable table in this.ManageTableList)
                {
                    // ver11.319 5.5対応 管理ファイルに記載されたデータバージョンチェック
                    if (!this.Merge.IsCheckDataVersion(table))
                    {
                        // IsCheckDataVersion rejecting any single table stops the whole import,
                        // including tables that would have passed.
                        MessageBox.Show(this.MESSAGE_IMPORT_OLD_DATAVERSION_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }

                    //管理テーブルにUseVersionがないかつ大文字ではない場合にUseVersionを書き換える
                    if (table.UseVersions.Count == 1)
                    {
                        // Only tables with a single UseVersions entry get a base inserted in
                        // front. The original entry then moves to index 1. A version starting with
                        // an uppercase letter, such as "C011_206", always takes the latest version
                        // as its base.
                        if (Char.IsUpper(table.Version[0]) == true)
                        {
                            // Example: ["C011_206"] becomes [latest, "C011_206"]. Later steps then
                            // read index 1 as the table's own version.
                            table.UseVersions.Insert(0, ManageXml.getLatestVersion());
                        }
                        else
                        {
                            // For versions starting with a lowercase letter, the version-specific
                            // latest from getLatestVersionSP is preferred. The general latest
                            // version is used only when that lookup returns null or empty.
                            if (!string.IsNullOrEmpty(ManageXml.getLatestVersionSP(table.Version)))
                            {
                                table.UseVersions.Insert(0, ManageXml.getLatestVersionSP(table.Version));
                            }
                            else
                            {
                                // Fallback base for lowercase versions without a specific latest.
                                // This is the same value used for uppercase versions.
                                table.UseVersions.Insert(0, ManageXml.getLatestVersion());
                            }
                        }

                    }
                    // These two lists line up by position with ManageTableList.
                    matchmedVersionList.Add(table.UseVersions[0]);
                    // Index 1 exists here for every table that arrived with a single entry,
                    // because the insertion above extended it to two entries.
                    matchedVersionList.Add(table.UseVersions[1]);
                }

                // A second guard over the kept tables: any "add" table whose version is already
                // recorded in Manage.xml aborts the import before any file is copied.
                foreach (ManageTable tablePlan in this.ManageTableList)
                {
                    if (tablePlan.Action.Equals("add"))
                    {
                        foreach (ManageTable tableInManage in this.ManageTableListInManageFile)
                        {
                            if (tablePlan.Version.Equals(tableInManage.Version))
                            {
                                // The message names the clashing version. No files have been
                                // copied or moved yet, so returning here leaves both folders
                                // untouched.
                                MessageBox.Show(string.Format(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeVersionIsAlreadyExisitError"), tablePlan.Version), MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }
                        }
                    }
                }

                // 管理ファイルコピー
                File.Copy(Path.Combine(this.ResourcesDirectory, MANAGE_FILE_NAME), Path.Combine(this.ImportRootDirectory, MANAGE_FILE_NAME), true);
                // The installed Manage.xml is copied into the import root twice. The plain copy is
                // updated by the merges and later moved back. The "~" copy stays in the import
                // root and is removed with it at the end.
                File.Copy(Path.Combine(this.ResourcesDirectory, MANAGE_FILE_NAME), Path.Combine(this.ImportRootDirectory, "~" + MANAGE_FILE_NAME), true);

                // 共通リソースファイルコピー
                string commonDataPath = Path.Combine(this.ResourcesDirectory, COMMON_DATA_DIRECTORY_NAME);
                // An installed CommonData folder is required. Without it the import stops after
                // Manage.xml has been copied into the import root but before any merging.
                if (Directory.Exists(commonDataPath) == false)
                {
                    MessageBox.Show(NO_COMMON_FOLDER_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // The installed CommonData is copied over the import's CommonData, overwriting
                // same-named files, so the import root holds the full common set. That set later
                // replaces the installed folder in one move.
                FileSystem.CopyDirectory(commonDataPath, Path.Combine(this.ImportRootDirectory, COMMON_DATA_DIRECTORY_NAME), true);

                // All checks passed and the working copies exist. Progress moves to 10 before the
                // per-table merge loop.
                progress.Value = 10;

                // マージ情報ファイルの更新
                manageFilePath = Path.Combine(this.ImportRootDirectory, MANAGE_FILE_NAME);

                // マージ処理
                List<ManageTable> overwriteAndDeleteVersions = new List<ManageTable>();
                // From here manageFilePath names the copy in the import root. Every addToManageXml
                // call made through createMergedData edits that copy, not the installed file,
                // until the final move.
                for (int i = 0; i < this.ManageTableList.Count; i++)
                {

                    // マージ開始 : 3.3
                    progress.ProgressMessagge = MESSAGE_IMPORT_START_INFO + this.ManageTableList[i].Version;

                    // "add" builds merged data for a new version. If the base version exists in
                    // Resources, it merges on top of that base's MergedData. Otherwise it only
                    // re-merges the common data.
                    if (this.ManageTableList[i].Action.Equals("add"))
                    {
                        // マージ元ディレクトリパス、相対パスリストを取得
                        string mergeSrcDirecyoryPath = null;
                        List<string> relativePathList = null;
                        // mergeSrcDirecyoryPath starts null, so getProcessInfoByManageTable builds
                        // Resources\<base>\MergedData. It returns true only when that folder
                        // exists, filling relativePathList with its subfolders plus CommonData.
                        if (getProcessInfoByManageTable(this.ManageTableList[i], ref mergeSrcDirecyoryPath, ref relativePathList))
                        {
                            // マージ処理
                            if (createMergedData(this.ManageTableList[i], mergeSrcDirecyoryPath, relativePathList, manageFilePath) == false)
                            {
                                // A failed merge has already shown its own error box, so the run
                                // just returns false. The import root keeps whatever was written
                                // so far.
                                return false;
                            }
                            // マージ対象外のリソース（Tblフォルダなど）をマージデータリソース中へ取り込む
                            string mergedDataPath = Path.Combine(this.ImportRootDirectory, this.ManageTableList[i].Version);
                            // Walks every subfolder of the import version folder to bring files
                            // the merge did not produce, such as table folders, into MergedData.
                            // Files directly in the version folder's root are not visited.
                            foreach (string subFolder in Directory.GetDirectories(mergedDataPath, "*", System.IO.SearchOption.AllDirectories))
                            {
                                string[] subFiles = Directory.GetFiles(subFolder, "*.*");
                                // Each file is either copied into this version's MergedData, if it
                                // is outside CommonData, or offered to the shared common folder.
                                for (int j = 0; j < subFiles.Length; j++)
                                {
                                    // 結合ディレクトリはスキップ
                                    if (subFiles[j].IndexOf(MERGED_DATA_DIRECTORY_NAME) > -1)
                                    {
                                        // Any path containing "MergedData" is skipped, so merge
                                        // output is never copied into itself. The test is a
                                        // substring match on the full path.
                                        continue;
                                    }

                                    if (subFiles[j].IndexOf(COMMON_DATA_DIRECTORY_NAME) == -1)
                                    {
                                        // The version root is rewritten to its MergedData folder.
                                        // For example, Import\C011_206\Tbl\a.dat becomes
                                        // Import\C011_206\MergedData\Tbl\a.dat.
                                        string path = subFiles[j].Replace(mergedDataPath, Path.Combine(mergedDataPath, MERGED_DATA_DIRECTORY_NAME));
                                        // Files the merge already wrote are left alone. Only files
                                        // missing from MergedData are copied.
                                        if (File.Exists(path) == false)
                                        {
                                            string direname = Path.GetDirectoryName(path);
                                            if (Directory.Exists(direname) == false)
                                            {
                                                Directory.CreateDirectory(direname);
                                            }
                                            FileSystem.CopyFile(subFiles[j], path, true);
                                        }
                                    }
                                    else
                                    { // 共通フォルダの場合　Resources-DirectoryにファイルがなければImport格納場所へコピー
                                        // A CommonData file inside the version folder is checked
                                        // against the installed tree. For example,
                                        // Import\C011_206\CommonData\x.xml is tested as
                                        // Resources\CommonData\x.xml.
                                        if (File.Exists(subFiles[j].Replace(mergedDataPath, ResourcesDirectory)) == false)
                                        {
                                            // The file goes to the import root's shared CommonData
                                            // only when no installed file exists at that path.
                                            // Installed common files are therefore never replaced
                                            // by a version folder's copy.
                                            string path = subFiles[j].Replace(mergedDataPath, ImportRootDirectory);
                                            string direname = Path.GetDirectoryName(path);
                                            if (Directory.Exists(direname) == false)
                                            {
                                                Directory.CreateDirectory(direname);
                                            }
                                            FileSystem.CopyFile(subFiles[j], path, true);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 共通フォルダを取込dataディレクトリにコピー
                            string rootPath = Path.Combine(this.ImportRootDirectory, this.ManageTableList[i].Version);
                            // No merged base exists in Resources for this version. Its files are
                            // copied into MergedData unconditionally, with overwrite. CommonData
                            // files still follow the not-yet-installed rule.
                            foreach (string subFolder in Directory.GetDirectories(rootPath, "*", System.IO.SearchOption.AllDirectories))
                            {
                                string[] subFiles = Directory.GetFiles(subFolder, "*.*");
                                for (int j = 0; j < subFiles.Length; j++)
                                {
                                    // Unlike the branch above, there is no MergedData skip here.
                                    // Files already under MergedData would be matched again,
                                    // because only the first occurrence of the root is expected to
                                    // change.
                                    if (subFiles[j].IndexOf(COMMON_DATA_DIRECTORY_NAME) == -1)
                                    {
                                        string path = subFiles[j].Replace(rootPath, Path.Combine(rootPath, MERGED_DATA_DIRECTORY_NAME));
                                        string direname = Path.GetDirectoryName(path);
                                        if (Directory.Exists(direname) == false)
                                        {
                                            Directory.CreateDirectory(direname);
                                        }
                                        FileSystem.CopyFile(subFiles[j], path, true);
                                    }
                                    else
                                    { // 共通フォルダの場合　Resources-DirectoryにファイルがなければImport格納場所へコピー
                                        // Same rule as in the merged-base branch: a common file is
                                        // kept only when Resources has no file at the same
                                        // relative path.
                                        if (File.Exists(subFiles[j].Replace(rootPath, ResourcesDirectory)) == false)
                                        {
                                            string path = subFiles[j].Replace(rootPath, ImportRootDirectory);
                                            string direname = Path.GetDirectoryName(path);
                                            if (Directory.Exists(direname) == false)
                                            {
                                                Directory.CreateDirectory(direname);
                                            }
                                            FileSystem.CopyFile(subFiles[j], path, true);
                                        }
                                    }
                                }
                            }
                            // On this path relativePathList holds only CommonData and its
                            // installed subfolders. Passing the import root makes createMergedData
                            // merge those common folders in place under Import\CommonData.
                            mergeSrcDirecyoryPath = this.ImportRootDirectory;
                            if (createMergedData(this.ManageTableList[i], mergeSrcDirecyoryPath, relativePathList, manageFilePath) == false)
                            {
                                return false;
                            }
                        }
                        // The table is queued for the move phase, where its import folder is moved
                        // into Resources.
                        overwriteAndDeleteVersions.Add(this.ManageTableList[i]);
                    }

                    // "overwrite" re-merges an existing version from its installed MergedData,
                    // then re-merges every version in Manage.xml that builds on it.
                    if (this.ManageTableList[i].Action.Equals("overwrite"))
                    {
                        // マージ元ディレクトリパス、相対パスリストを取得
                        string mergeSrcDirecyoryPath = null;
                        List<string> relativePathList = null;
                        // For an overwrite with exactly two UseVersions, the source is
                        // Resources\<UseVersions[1]>\MergedData. If that folder is missing,
                        // nothing can be re-merged and the import stops.
                        if (!getProcessInfoByManageTable(this.ManageTableList[i], ref mergeSrcDirecyoryPath, ref relativePathList))
                        {
                            // The message names the version whose merge source could not be found.
                            // Manage.xml and CommonData are already staged in the import root but
                            // not moved.
                            MessageBox.Show(string.Format(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeNoMergedDataFolderError"), this.ManageTableList[i].Version), MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error); //マージ元ディレクトリがありません対象:
                            return false;
                        }

                        // マージ処理
                        if (createMergedData(this.ManageTableList[i], mergeSrcDirecyoryPath, relativePathList, manageFilePath) == false)
                        {
                            // Merge failures have shown their own message. Dependent versions are
                            // not processed when the overwritten version itself fails.
                            return false;
                        }

                        // マージ対象外のリソース（Tblフォルダなど）をmergedDataリソース中へ取り込む
                        string mergedDataPath = Path.Combine(ImportRootDirectory, this.ManageTableList[i].Version);
                        // Brings non-merged files into MergedData exactly as in the add branch.
                        // Merge output is skipped, and common files are kept only when not
                        // installed.
                        foreach (string subFolder in Directory.GetDirectories(mergedDataPath, "*", System.IO.SearchOption.AllDirectories))
                        {
                            string[] subFiles = Directory.GetFiles(subFolder, "*.*");
                            for (int j = 0; j < subFiles.Length; j++)
                            {
                                // 結合ディレクトリはスキップ
                                if (subFiles[j].IndexOf(MERGED_DATA_DIRECTORY_NAME) > -1)
                                {
                                    continue;
                                }

                                if (subFiles[j].IndexOf(COMMON_DATA_DIRECTORY_NAME) == -1)
                                {
                                    // Example: Import\C011_206\Tbl\a.dat maps to
                                    // Import\C011_206\MergedData\Tbl\a.dat. It is copied only when
                                    // the merge did not already write that file.
                                    string path = subFiles[j].Replace(mergedDataPath, Path.Combine(mergedDataPath, MERGED_DATA_DIRECTORY_NAME));
                                    if (File.Exists(path) == false)
                                    {
                                        string direname = Path.GetDirectoryName(path);
                                        if (Directory.Exists(direname) == false)
                                        {
                                            Directory.CreateDirectory(direname);
                                        }
                                        FileSystem.CopyFile(subFiles[j], path, true);
                                    }
                                }
                                else
                                { // 共通フォルダの場合　Resources-DirectoryにファイルがなければImport格納場所へコピー
                                    // The installed copy of a common file wins. Only new common
                                    // files are staged in the import root's CommonData.
                                    if (File.Exists(subFiles[j].Replace(mergedDataPath, ResourcesDirectory)) == false)
                                    {
                                        string path = subFiles[j].Replace(mergedDataPath, ImportRootDirectory);
                                        string direname = Path.GetDirectoryName(path);
                                        if (Directory.Exists(direname) == false)
                                        {
                                            Directory.CreateDirectory(direname);
                                        }
                                        FileSystem.CopyFile(subFiles[j], path, true);
                                    }

                                }
                            }
                        }

                        // 上書きによる影響を受けるバージョンの取得＆当該バージョンに対し、マージ処理の呼び出し
                        List<ManageTable> overwriteVersions = new List<ManageTable>();
                        // Collects, recursively, every table in Manage.xml whose UseVersions
                        // mention this version. Versions built on a version that depends on it are
                        // included too.
                        getOverwriteVersions(this.ManageTableList[i], overwriteVersions);
                        // A dependent reachable along several paths is listed more than once.
                        // Distinct removes repeats by ManageTable's equality.
                        overwriteVersions = overwriteVersions.Distinct().ToList();
                        foreach (ManageTable overwriteVersion in overwriteVersions)
                        {
                            // Dependents are merged from the import root.
                            // getProcessInfoByManageTable then builds Import\<base>\MergedData, or
                            // leaves the import root itself when the base has no installed folder.
                            mergeSrcDirecyoryPath = this.ImportRootDirectory;
                            relativePathList = null;
                            // The dependent's Action at this call is still the one read from
                            // Manage.xml. It becomes "overwrite" only further down, which affects
                            // which UseVersions entry is used as the source.
                            if (!getProcessInfoByManageTable(overwriteVersion, ref mergeSrcDirecyoryPath, ref relativePathList))
                            {
                                MessageBox.Show(string.Format(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("mergeNoMergedDataFolderError"), overwriteVersion.Version), MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error); //マージ元ディレクトリがありません対象:
                                return false;
                            }

                            // The dependent's installed data is staged into the import root for
                            // each relative path, so the merge below rebuilds it with the new
                            // overwritten data.
                            foreach (string relativePath in relativePathList)
                            {
                                // 共通テーブルとGMXファイルはバージョン毎に存在しないときがある
                                // 上書き対象の無いフォルダのコピーはスキップ
                                if (Directory.Exists(Path.Combine(ResourcesDirectory, overwriteVersion.Version, relativePath)))
                                {
                                    // Copies with overwrite from Resources\<dependent>\<path> to
                                    // Import\<dependent>\<path>. Only folders that exist in the
                                    // installed version are copied.
                                    FileSystem.CopyDirectory(Path.Combine(ResourcesDirectory, overwriteVersion.Version, relativePath), Path.Combine(ImportRootDirectory, overwriteVersion.Version, relativePath), true);
                                }
                            }
                            // Manage.xmlをコピーしないと、UseVersionsが網羅されないし、
                            // あとで「~」（透過属性が付加していないデータ）をリソースにコピーするため、変な上書きになってしまう。
                            File.Copy(Path.Combine(ResourcesDirectory, overwriteVersion.Version, MANAGE_TABLE_NAME), Path.Combine(ImportRootDirectory, overwriteVersion.Version, MANAGE_TABLE_NAME), true);

                            // The dependent object comes from ManageTableListInManageFile, so this
                            // changes that shared entry. Marking it "overwrite" makes the move
                            // phase delete and replace its installed folder.
                            overwriteVersion.Action = this.ManageTableList[i].Action;
                            // The dependent is merged with its own UseVersions as patch sources.
                            // Its merged output lands in Import\<dependent>\MergedData, ready to
                            // be moved.
                            if (createMergedData(overwriteVersion, mergeSrcDirecyoryPath, relativePathList, manageFilePath) == false)
                            {
                                return false;
                            }
                        }
                        // The overwritten version is listed before its dependents.
                        overwriteAndDeleteVersions.Add(this.ManageTableList[i]);
                        // Dependents are queued after the version they depend on. A dependent
                        // reached again by a later overwrite stays in the list but is moved only
                        // once.
                        overwriteAndDeleteVersions.AddRange(overwriteVersions);
                    }

                    // delete処理
                    if (this.ManageTableList[i].Action.Equals("delete"))
                    {
                        // 管理ファイルの更新処理しか実施しない
                        if (createMergedData(this.ManageTableList[i], "delete", new List<string>(), manageFilePath) == false)
                        {
                            return false;
                        }
                        // Deletion merges nothing. The literal "delete" only satisfies
                        // createMergedData's non-empty source check, and with an empty path list
                        // that call just runs addToManageXml. Queuing the table makes the move
                        // phase remove the installed folder.
                        overwriteAndDeleteVersions.Add(this.ManageTableList[i]);
                    }

                    // Integer division. With 3 tables, 20 / 3 = 6, so the bar reads 16, 22 and 28.
                    // With more than 20 tables the step is 0 and the bar stays at 10.
                    progress.Value = 10 + (20 / this.ManageTableList.Count) * (i + 1);
                }

                // rule grants Users read and execute; ruleFullCtrl grants Users full control. Each
                // target below is first given ruleFullCtrl, then switched back to rule once
                // written.
                FileSystemAccessRule rule;
                FileSystemAccessRule ruleFullCtrl;
                CreateFileSystemAccessRule(out rule, out ruleFullCtrl);
                try
                {
                    // Full control is granted to Users on the import root before anything is moved
                    // out of it. Any failure to change access is ignored and the moves are
                    // attempted anyway.
                    DirectorySecurity ds = System.IO.Directory.GetAccessControl(ImportRootDirectory);
                    ds.AddAccessRule(ruleFullCtrl);
                    System.IO.Directory.SetAccessControl(ImportRootDirectory, ds);
                }
                catch { }

                // Replays the queued tables in order and moves each one's import folder into
                // Resources according to its Action.
                for (int i = 0; i < overwriteAndDeleteVersions.Count; i++)
                {
                    // A version listed again by another overwrite is copied once.
                    if (overwriteAndDeleteVersions.FindIndex(t => t.Version == overwriteAndDeleteVersions[i].Version) < i)
                    {
                        continue;
                    }
                    // データコピー 3.3
                    progress.ProgressMessagge = MESSAGE_IMPORT_DATACOPY_INFO + overwriteAndDeleteVersions[i].Version;

                    // src is the staged version folder in the import root, and dest is the
                    // installed folder with the same name.
                    string src = Path.Combine(ImportRootDirectory, overwriteAndDeleteVersions[i].Version);
                    string dest = Path.Combine(ResourcesDirectory, overwriteAndDeleteVersions[i].Version);
                    // The destination is remembered so an exception during this move reports which
                    // installed folder was being written.
                    currentDirectory = "\r\n" + dest;//for ESTST エラー処理確認用
                    // An added version is moved in with overwrite. Files merge into any existing
                    // folder of that name, and access is then narrowed to read/execute.
                    if ("add".Equals(overwriteAndDeleteVersions[i].Action))
                    {
                        FileSystem.MoveDirectory(src, dest, true);

                        try
                        {
                            DirectorySecurity ds = System.IO.Directory.GetAccessControl(dest);
                            ds.RemoveAccessRule(ruleFullCtrl);
                            ds.AddAccessRule(rule);
                            System.IO.Directory.SetAccessControl(dest, ds);
                        }
                        catch { }

                        // ver9.6対応 起点となるバージョンのゴミ掃除
                        string[] sverlist = overwriteAndDeleteVersions[i].UseVersions[0].Split('_');
                        string[] everlist = overwriteAndDeleteVersions[i].UseVersions[1].Split('_');
                        // With different prefixes, such as "C010_300" and "C011_206", the base
                        // version's installed folder is kept.
                        if (sverlist[0] == everlist[0])
                        {
                            string pregMerge = Path.Combine(ResourcesDirectory, overwriteAndDeleteVersions[i].UseVersions[0]);
                            try
                            {
                                DirectorySecurity ds = System.IO.Directory.GetAccessControl(pregMerge);
                                ds.AddAccessRule(ruleFullCtrl);
                                System.IO.Directory.SetAccessControl(pregMerge, ds);
                            }
                            catch { }
                            // The base folder is deleted with all its contents after Users has
                            // been granted full control on it.
                            FileSystem.DeleteDirectory(pregMerge, DeleteDirectoryOption.DeleteAllContents);
                        }
                    }
                    else
                    {
                        // An overwritten version, or a dependent marked for overwrite, has its
                        // installed folder deleted before the staged folder is moved in. No old
                        // file survives the replacement.
                        if ("overwrite".Equals(overwriteAndDeleteVersions[i].Action))
                        {
                            try
                            {
                                DirectorySecurity ds = System.IO.Directory.GetAccessControl(dest);
                                ds.AddAccessRule(ruleFullCtrl);
                                System.IO.Directory.SetAccessControl(dest, ds);
                            }
                            catch { }
                            // Deletion happens after access is widened. The move must follow,
                            // because dest no longer exists after this line.
                            FileSystem.DeleteDirectory(dest, DeleteDirectoryOption.DeleteAllContents);
                            FileSystem.MoveDirectory(src, dest, true);

                            try
                            {
                                // The freshly moved folder receives read/execute in place of full
                                // control for Users.
                                DirectorySecurity ds = System.IO.Directory.GetAccessControl(dest);
                                ds.RemoveAccessRule(ruleFullCtrl);
                                ds.AddAccessRule(rule);
                                System.IO.Directory.SetAccessControl(dest, ds);
                            }
                            catch { }
                        }
                        else
                        {
                            // A deleted version only loses its installed folder. src is not used,
                            // because no staged folder was built for it.
                            if ("delete".Equals(overwriteAndDeleteVersions[i].Action))
                            {
                                try
                                {
                                    DirectorySecurity ds = System.IO.Directory.GetAccessControl(dest);
                                    ds.AddAccessRule(ruleFullCtrl);
                                    System.IO.Directory.SetAccessControl(dest, ds);
                                }
                                catch { }
                                // Removes the installed version folder and all its contents, after
                                // granting Users full control on it.
                                FileSystem.DeleteDirectory(dest, DeleteDirectoryOption.DeleteAllContents);
                            }
                        }
                    }

                    // Integer division again. With 3 queued versions, 40 / 3 = 13, so the bar
                    // reads 43, 56 and 69.
                    progress.Value = 30 + (40 / overwriteAndDeleteVersions.Count) * (i + 1);
                }

                // 共通リソースフォルダ上書き
                progress.ProgressMessagge = MESSAGE_IMPORT_COMMON_DATACOPY_START_INFO; //共通リソース上書き開始
                currentDirectory = "\r\n" + Path.Combine(ResourcesDirectory, COMMON_DATA_DIRECTORY_NAME);//for ESTST エラー処理確認用

                // ver11.66対応 添付ファイル保存先フォルダのアクセス権限回避
                // このフォルダは日付別管理ファイルをまとめた場所でリスト機種などで参照したら開きっこなし
                // 結果として「読込・実行」権限が付与されるが、共通リソースを更新時にこのフォルダが存在したらもちろん上書き失敗する
                try
                {
                    // Full control on the installed CommonData is needed so the move below can
                    // overwrite files there.
                    DirectorySecurity ds = System.IO.Directory.GetAccessControl(Path.Combine(ResourcesDirectory, COMMON_DATA_DIRECTORY_NAME));
                    ds.AddAccessRule(ruleFullCtrl);
                    System.IO.Directory.SetAccessControl(Path.Combine(ResourcesDirectory, COMMON_DATA_DIRECTORY_NAME), ds);
                }
                catch { }

                // The staged common set replaces the installed one with overwrite. Because it was
                // built from the installed set plus new files, installed files keep their content.
                FileSystem.MoveDirectory(Path.Combine(ImportRootDirectory, COMMON_DATA_DIRECTORY_NAME),
                                         Path.Combine(ResourcesDirectory, COMMON_DATA_DIRECTORY_NAME), true);

                try
                {
                    // After the move, Users goes back to read/execute on the installed CommonData
                    // and everything it inherits to.
                    DirectorySecurity ds = System.IO.Directory.GetAccessControl(Path.Combine(ResourcesDirectory, COMMON_DATA_DIRECTORY_NAME));
                    ds.RemoveAccessRule(ruleFullCtrl);
                    ds.AddAccessRule(rule);
                    System.IO.Directory.SetAccessControl(Path.Combine(ResourcesDirectory, COMMON_DATA_DIRECTORY_NAME), ds);
                }
                catch { }

                // 3.3
                progress.Value = 70;

                // 管理ファイル上書き
                try
                {
                    // The same widen-then-narrow pattern is applied to the installed Manage.xml
                    // path. Any failure to change its access is ignored.
                    DirectorySecurity ds = System.IO.Directory.GetAccessControl(Path.Combine(ResourcesDirectory, MANAGE_FILE_NAME));
                    ds.AddAccessRule(ruleFullCtrl);
                    System.IO.Directory.SetAccessControl(Path.Combine(ResourcesDirectory, MANAGE_FILE_NAME), ds);
                }
                catch { }
                {
                    // マージ情報ファイルのデータバージョンで取込ファイルのデータバージョンを更新する。
                    ManageFile manageFile = new ManageFile();
                    // The staged Manage.xml already holds every addToManageXml change. Only its
                    // DataVersion is set here, to the version read from the import.
                    manageFile.Load(manageFilePath);
                    manageFile.DataVersion = newDataVer;
                    manageFile.Save(manageFilePath);
                }

                // The staged Manage.xml replaces the installed one. This is the last file written
                // into Resources during run.
                FileSystem.MoveFile(manageFilePath, Path.Combine(ResourcesDirectory, MANAGE_FILE_NAME), true);

                // NewDataの権限回復
                try
                {
                    // Users is set back to read/execute on the replaced Manage.xml. Failures are
                    // ignored as elsewhere.
                    DirectorySecurity ds = System.IO.Directory.GetAccessControl(Path.Combine(ResourcesDirectory, MANAGE_FILE_NAME));
                    ds.RemoveAccessRule(ruleFullCtrl);
                    ds.AddAccessRule(rule);
                    System.IO.Directory.SetAccessControl(Path.Combine(ResourcesDirectory, MANAGE_FILE_NAME), ds);
                }
                catch { }

                // 3.3
                progress.Value = 90;

                // 削除処理
                progress.ProgressMessagge = MESSAGE_IMPORT_DELETE_INFO; //削除
                // Removes the import root with its "~Manage.xml" copy and anything left over from
                // staging. Folders already moved no longer exist there.
                DeleteDirectory(ImportRootDirectory);

                progress.Value = 100;
            }
            catch (Exception ex) {
                // Any exception from any step lands here. The message is shown with the
                // destination being written, followed by one box per Data entry. Steps already
                // completed are not undone.
                MessageBox.Show(ex.Message + currentDirectory);
                foreach (System.Collections.DictionaryEntry de in ex.Data)
                {
                    MessageBox.Show("Key = " + de.Key + "\r\nValue = " + de.Value);
                }
                return false;
            }

            // true is returned only after every version, CommonData and Manage.xml has been moved
            // and the import root removed.
            return true;
        }
        #endregion

        #region getOverwriteVersions
        /// <summary>
        /// 上書きにより影響を受けるバージョンを取得する
        /// </summary>
        /// <param name="table">マージ対象テーブル</param>
        /// <param name="overwriteVersionsInManageFile">移行先のバージョンリスト</param>
        private bool getOverwriteVersions(ManageTable table, List<ManageTable> overwriteVersionsInManageFile)
        {
            // With a null table or a null result list nothing is collected. The caller ignores the
            // return value.
            if (table == null || overwriteVersionsInManageFile == null)
            {
                return false;
            }

            // 管理ファイルに記載されている情報から、この管理テーブルのバージョンに依存するバージョンを探す
            List<ManageTable> overwriteVersions = new List<ManageTable>();
            // Scans every table recorded in the installed Manage.xml for entries that build on the
            // given version.
            foreach (ManageTable tableInManageFile in this.ManageTableListInManageFile)
            {
                // The last UseVersions entry is not compared. For ["A","B","C"] only "A" and "B"
                // are checked against the given version.
                for (int i = 0; i < tableInManageFile.UseVersions.Count - 1; i++)
                {
                    if (table.Version.Equals(tableInManageFile.UseVersions[i]))
                    {
                        // A table naming the version in two positions is added twice. The caller
                        // later removes such repeats with Distinct.
                        overwriteVersions.Add(tableInManageFile);
                    }
                }
            }

            // リストに格納し、さらに再帰的に呼び出して更にその上位で依存しているバージョンを取得する
            if (overwriteVersions.Count > 0)
            {
                // Direct dependents are added to the shared result list before recursing, so the
                // result is ordered from nearest to most distant dependents.
                overwriteVersionsInManageFile.AddRange(overwriteVersions);
                foreach (ManageTable overwriteVersion in overwriteVersions)
                {
                    // Each dependent is searched again in turn, so a chain such as X → Y → Z
                    // yields Y and then Z for an overwrite of X.
                    getOverwriteVersions(overwriteVersion, overwriteVersionsInManageFile); // 再帰的に呼び出している
                }
            }

            // true means the search ran. It does not say whether any dependent was found.
            return true;
        }
        #endregion

        #region createMergedData
        /// <summary>
        /// マージデータ作成関数
        /// </summary>
        /// <param name="table">マージ対象テーブル</param>
        /// <param name="mergeSrcDirecyoryPath">マージ元ディレクトリパス</param>
        /// <param name="relativePathList">マージ対象の相対パスリスト</param>
        /// <param name="manageFilePath">管理ファイル</param>
        /// <returns></returns>
        private bool createMergedData(ManageTable table, string mergeSrcDirecyoryPath, List<string> relativePathList, string manageFilePath)
        {
            // A null table, a null path list, or an empty source or Manage.xml path returns false
            // without a message. An empty path list is allowed and merges nothing.
            if (table == null || String.IsNullOrEmpty(mergeSrcDirecyoryPath) || relativePathList == null || String.IsNullOrEmpty(manageFilePath))
            {
                return false;
            }

            // マージ処理
            string src = null;
            string dest = null;

            foreach (string relaivePath in relativePathList)
            {
                // Common paths merge in place. For example, "CommonData\Icons" reads from and
                // writes to Import\CommonData\Icons, ignoring mergeSrcDirecyoryPath.
                if (relaivePath.IndexOf("CommonData") != -1)
                {
                    src = Path.Combine(ImportRootDirectory, relaivePath);
                    dest = Path.Combine(ImportRootDirectory, relaivePath);
                }
                else
                {
                    // Other paths read from the merge source. For example, "Tbl" from
                    // Resources\C011_100\MergedData\Tbl is written to
                    // Import\C011_206\MergedData\Tbl.
                    src = Path.Combine(mergeSrcDirecyoryPath, relaivePath);
                    dest = Path.Combine(ImportRootDirectory, table.Version, MERGED_DATA_DIRECTORY_NAME, relaivePath);
                }

                List<string> patchesSrcDirectoryPathList = new List<string>();
                // ver9.4 ベースバージョンが0.0の場合、UseVersionが空になる、が、NxDBベースとして取り扱うので例外処理を追加
                if (table.UseVersions.Count == 1)
                {
                    // With a single UseVersions entry, that one version's folder in the import
                    // root is the only patch source.
                    patchesSrcDirectoryPathList.Add(Path.Combine(ImportRootDirectory, table.UseVersions[0], relaivePath));
                }
                else
                {
                    // Otherwise every entry after the first is a patch source, in list order.
                    // ["C011_100","C011_150","C011_206"] gives Import\C011_150\rel and then
                    // Import\C011_206\rel.
                    for (int i = 1; i < table.UseVersions.Count; i++)
                    {
                        patchesSrcDirectoryPathList.Add(Path.Combine(ImportRootDirectory, table.UseVersions[i], relaivePath));
                    }
                }

                // Merge.mergeFiles combines the source folder with the listed patch folders and
                // writes into dest. Patch folders missing for this path are passed along
                // unchanged.
                bool result = this.Merge.mergeFiles(src, patchesSrcDirectoryPathList, dest);
                if (result == false)
                {
                    // The first failed path stops the loop. Paths merged earlier keep their
                    // output, and Manage.xml is not updated for this table.
                    MessageBox.Show(MERGE_PROCESS_FAILED_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }

            // 管理ファイルの更新
            if (!String.IsNullOrEmpty(table.Path))
            {
                // Only tables with a non-empty Path are recorded in the staged Manage.xml. A false
                // result shows its own message and fails the table.
                if (this.Merge.addToManageXml(manageFilePath, table.Path) == false)
                {
                    MessageBox.Show(UPDATE_MANAGE_FILE_FAILED_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region getProcessInfoByManageTable
        /// <summary>
        /// マージ処理に必要な情報を取得する
        /// </summary>
        /// <param name="table">マージ対象テーブル</param>
        /// <param name="mergeSrcDirecyoryPath">マージ元ディレクトリパス</param>
        /// <param name="relativePathList">マージ対象の相対パスリスト</param>
        /// <returns></returns>
        private bool getProcessInfoByManageTable(ManageTable table, ref string mergeSrcDirecyoryPath, ref List<string> relativePathList)
        {
            // A null table leaves both ref arguments unchanged and reports that no merge source
            // exists.
            if (table == null)
            {
                return false;
            }

            // マージ元ディレクトリパスの作成
            string copySourceVersion = table.UseVersions.First(); //コピー元
            // The source defaults to the first UseVersions entry. For an overwrite with exactly
            // two entries the second is used instead.
            if (table.UseVersions.Count == 2 && table.Action == "overwrite") //ver11.206 5.0対応　上書き用の修正
            {
                copySourceVersion = table.UseVersions[1]; //コピー元
            }
            // Reduces the installed version folders to their bare names, so the source version can
            // be matched by name.
            string[] versions = Directory.GetDirectories(ResourcesDirectory);
            for (int i = 0; i < versions.Count(); i++)
            {
                versions[i] = Path.GetFileName(versions[i]);
            }
            // The source path is built only when the source version is installed. Otherwise it
            // stays as passed in: null for add and overwrite, or the import root for dependents.
            if (versions.Contains(copySourceVersion))
            {
                if (String.IsNullOrEmpty(mergeSrcDirecyoryPath))
                {
                    // No base path was supplied, so the installed merged data
                    // Resources\<source>\MergedData is used.
                    mergeSrcDirecyoryPath = Path.Combine(ResourcesDirectory, copySourceVersion, MERGED_DATA_DIRECTORY_NAME);
                }
                else
                {
                    // A base path was supplied, so the source becomes <base>\<source>\MergedData.
                    // Dependents use this to merge from staged data in the import root.
                    mergeSrcDirecyoryPath = Path.Combine(mergeSrcDirecyoryPath, copySourceVersion, MERGED_DATA_DIRECTORY_NAME); //ver11.206 5.0対応 パス変更
                }
            }

            // マージ元ディレクトリの存在をチェックして、
            //  存在しないとき（ActionがaddでバージョンがCの時しかない）は、マージ対象のリソースを共通リソースフォルダ直下へコピーする）
            // 存在するときは、以下の処理を行う
            if (!Directory.Exists(mergeSrcDirecyoryPath))
            {
                // Directory.Exists returns false for a null path, so an unbuilt source also lands
                // here. The list then covers only CommonData and every installed subfolder of it.
                relativePathList = new List<string>();
                relativePathList.AddRange(this.COMMON_DATA_RELATIVE_PATH_LIST); // 取込する共通フォルダを対象とする

                // マージ対象のファイルがあるフォルダ
                string[] directories = Directory.GetDirectories(Path.Combine(ResourcesDirectory, COMMON_DATA_DIRECTORY_NAME), "*", System.IO.SearchOption.AllDirectories);
                for (int i = 0; i < directories.Count(); i++)
                {
                    // A relative path is formed by removing the Resources path and a leading
                    // backslash. For example, Resources\CommonData\Icons becomes
                    // "CommonData\Icons".
                    relativePathList.Add(Regex.Replace(directories[i].Replace(ResourcesDirectory, ""), @"^\\", ""));
                }

                // false tells the caller no merged base exists, while relativePathList still
                // carries the common paths for an in-place common merge.
                return false;
            }

            // マージ対象の相対パスリストの作成
            relativePathList = new List<string>();

            // Every subfolder at any depth under the source becomes a merge target. The source
            // root itself is not listed, so files lying directly in it are not merged.
            string[] directories1 = Directory.GetDirectories(mergeSrcDirecyoryPath, "*", System.IO.SearchOption.AllDirectories);
            for (int i = 0; i < directories1.Count(); i++)
            {
                // マージ対象のファイルがあるフォルダ
                relativePathList.Add(Regex.Replace(directories1[i].Replace(mergeSrcDirecyoryPath, ""), @"^\\", ""));
            }

            // 共通データフォルダを取得する（上記処理ではマージ対象から除外している）
            relativePathList.AddRange(this.COMMON_DATA_RELATIVE_PATH_LIST);

            // The common paths come from the installed CommonData tree, not the import's. The
            // common folders merged are the ones already installed.
            string[] directories2 = Directory.GetDirectories(Path.Combine(ResourcesDirectory, COMMON_DATA_DIRECTORY_NAME), "*", System.IO.SearchOption.AllDirectories);
            for (int i = 0; i < directories2.Count(); i++)
            {
                // Same conversion as above, relative to Resources. For example,
                // Resources\CommonData\Icons gives "CommonData\Icons".
                relativePathList.Add(Regex.Replace(directories2[i].Replace(ResourcesDirectory, ""), @"^\\", ""));
            }

            // true means a merged base exists and relativePathList holds its subfolders followed
            // by the common paths.
            return true;
        }
        #endregion

        #region DeleteDirectory
        /// <summary>
        /// 指定されたフォルダ以下のファイル群を削除
        /// </summary>
        /// <param name="path">パス</param>
        public void DeleteDirectory(string path)
        {
            // A missing folder is a no-op. Callers can therefore remove optional folders such as
            // the backup without checking first.
            if (Directory.Exists(path))
            {
                FileSystem.DeleteDirectory(path, DeleteDirectoryOption.DeleteAllContents);
            }
        }
        #endregion

        #region CreateFileSystemAccessRule
        /// <summary>
        /// アクセス権設定
        /// </summary>
        /// <param name="rule">読込・実行権限</param>
        /// <param name="ruleFullCtrl">Full権限</param>
        private void CreateFileSystemAccessRule(out FileSystemAccessRule rule, out FileSystemAccessRule ruleFullCtrl)
        {
            //ver11.67対応 アクセス権のUsersグループ名を、UACによって変更するように
            if (MergeUtility.IsUAC())
            {
                // With UAC detected, the Users account is created with an empty domain part. Both
                // rules allow access and inherit to subfolders and files without propagation
                // limits.
                rule = new FileSystemAccessRule(
                    new NTAccount("", "Users"),
                    FileSystemRights.ReadAndExecute,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow);

                // Full-control version of the same rule. run and runInst add it before writing to
                // a folder and remove it again afterwards.
                ruleFullCtrl = new FileSystemAccessRule(
                    new NTAccount("", "Users"),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow);
            }
            else
            {
                // Without UAC, the Users account is named without a domain part. The rights and
                // inheritance match the UAC branch.
                rule = new FileSystemAccessRule(
                    new NTAccount("Users"),
                    FileSystemRights.ReadAndExecute,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow);

                // Full-control counterpart for the non-UAC case. It is paired with the
                // read/execute rule in the same way as above.
                ruleFullCtrl = new FileSystemAccessRule(
                   new NTAccount("Users"),
                   FileSystemRights.FullControl,
                   InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                   PropagationFlags.None,
                   AccessControlType.Allow);
            }
        }
        #endregion

        #region 実行
        /// <summary>
        /// インストーラマージ操作実行関数
        /// </summary>
        public bool runInst(ProgressReportWindow progress)
        {
            // 進捗表示
            progress.Value = 0;
            // runInst replaces the whole installed Resources folder with the import folder instead
            // of merging version by version.
            progress.ProgressMessagge = MESSAGE_IMPORT_CHECK_START_INFO;
            // As in run, the window is shown before the checks, so the error boxes below appear
            // over it.
            progress.Show();

            // バージョン管理対象のファイル群のルートディレクトリの存在チェック
            if (Directory.Exists(this.ResourcesDirectory) == false)
            {
                // Without an installed Resources folder there is nothing to back up or replace, so
                // the install stops.
                MessageBox.Show(NO_RESOURCES_FOLDER_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // 取込対象のバージョンの存在チェック
            if (Directory.Exists(this.ImportRootDirectory) == false)
            {
                // The import folder must exist here. This method does not use
                // FileAndDataVersionCheck, so it checks the folder directly.
                MessageBox.Show(NO_IMPORT_FOLDER_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // ファイルバージョン確認
            string manageFilePath = Path.Combine(ImportRootDirectory, MANAGE_FILE_NAME);
            int importFileVer;
            int importDataVer;
            // File and data versions are read from the import's Manage.xml. The installed
            // Manage.xml is not consulted by runInst.
            Merge.GetImportVersion(manageFilePath, out importFileVer, out importDataVer);
            // ver11.319 5.5対応 新バージョンの決まりにより、添付ファイルバージョンなのでインスト番号のチェックは行わない
            string message = "";
            // Compared against the constants with install mode on. The file version must be
            // exactly 13, and a data version of 4 or more passes because equal versions are
            // allowed.
            if (!CheckImportVersion(CURRENT_IMPORT_FILE_VERSION, importFileVer, CURRENT_IMPORT_DATA_VERSION , importDataVer, out message, true))
            {
                // A rejected version stops the install before the backup is touched or anything is
                // renamed.
                MessageBox.Show(message, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }


            FileSystemAccessRule rule;
            FileSystemAccessRule ruleFullCtrl;
            CreateFileSystemAccessRule(out rule, out ruleFullCtrl);
            // バックアップフォルダ削除
            string backUpFolderPath = this.ResourcesDirectory;
            // Every "Resources" in the path text gains a "~" prefix. For example, C:\App\Resources
            // becomes C:\App\~Resources.
            backUpFolderPath = backUpFolderPath.Replace(RESOURCES_DIRECTORY_NAME, "~" + RESOURCES_DIRECTORY_NAME);
            // A backup left behind by an earlier install is removed so the rename below does not
            // collide with it.
            DeleteDirectory(backUpFolderPath);

            // 現リソースフォルダをバックアップフォルダへ名称変更
            try
            {
                // Users gets full control on the installed folder so it can be renamed. Any
                // failure is ignored.
                DirectorySecurity ds = System.IO.Directory.GetAccessControl(ResourcesDirectory);
                ds.AddAccessRule(ruleFullCtrl);
                System.IO.Directory.SetAccessControl(ResourcesDirectory, ds);
            }
            catch { }
            if (Directory.Exists(ResourcesDirectory) == true)
            {
                // RenameDirectory takes a new name, not a path, so the backup becomes the sibling
                // "~Resources". This matches backUpFolderPath when only the last path segment
                // contains the name.
                FileSystem.RenameDirectory(ResourcesDirectory, "~" + RESOURCES_DIRECTORY_NAME);
            }

            // リソースフォルダ作成
            progress.Value = 30;
            // The progress text shows "New" in place of a version name, because the whole import
            // is copied at once.
            progress.ProgressMessagge = MESSAGE_IMPORT_DATACOPY_INFO + "New";

            try
            {
                // Full control on the import root before it is moved into place. Any failure is
                // ignored.
                DirectorySecurity ds = System.IO.Directory.GetAccessControl(ImportRootDirectory);
                ds.AddAccessRule(ruleFullCtrl);
                System.IO.Directory.SetAccessControl(ImportRootDirectory, ds);
            }
            catch { }
            // The import root becomes the new Resources folder. This move is the step that
            // actually installs the data.
            FileSystem.MoveDirectory(ImportRootDirectory, ResourcesDirectory, true);

            progress.Value = 70;

            // NewDataの権限回復
            try
            {
                // Users goes back to read/execute on the newly installed folder and everything it
                // inherits to.
                DirectorySecurity ds = System.IO.Directory.GetAccessControl(ResourcesDirectory);
                ds.RemoveAccessRule(ruleFullCtrl);
                ds.AddAccessRule(rule);
                System.IO.Directory.SetAccessControl(ResourcesDirectory, ds);
            }
            catch { }


            // 削除処理
            progress.Value = 90;
            progress.ProgressMessagge = MESSAGE_IMPORT_DELETE_INFO; //削除
            // The import root was moved away above, so this normally finds nothing to delete.
            DeleteDirectory(ImportRootDirectory);
            // The backup is removed only after the move. An exception earlier in runInst is not
            // caught here, so it reaches the caller with the "~Resources" backup still present.
            DeleteDirectory(backUpFolderPath);

            // runInst returns true after the swap without comparing per-version tables or updating
            // Manage.xml.
            progress.Value = 100;

            return true;
        }
        #endregion

        #region 取込フォルダ下のファイルパスをリソース下へコピーする（プライベート）
        /// <summary>
        /// 取込フォルダ下のファイルパスをリソース下へコピー
        /// </summary>
        /// <param name="iSrcDirPaths">取込フォルダ</param>
        private void allFiles(string[] iSrcDirPaths)
        {
            List<string> history = new List<string>();

            foreach (string dir in iSrcDirPaths)
            {
                foreach (string file in Directory.GetFiles(dir, "*.*"))
                {
                    int index = -1;
                    if ((index = file.IndexOf(COMMON_DATA_DIRECTORY_NAME)) != -1)
                    {
                        Path.Combine(this.ResourcesDirectory, file.Substring(index));
                    }
                }
            }
        }
        #endregion

        #region TestCode
        public void TestCode()
        {
            // Forwards to the Merge instance created in init. It fails if clear has set Merge to
            // null.
            this.Merge.TestCode();
        }
        #endregion


        #region ファイルのバージョンチェック
        /// <summary>
        /// ファイルのバージョンチェック
        /// </summary>
        /// <param name="softFileVer">ソフトウエア自動に対応しているファイルバージョン</param>
        /// <param name="imptFileVer">取込ファイルのファイルバージョン</param>
        /// <param name="softDataVer">ソフトウエア自動に対応しているデータバージョン</param>
        /// <param name="imptDataVer">取込ファイルのデータバージョン</param>
        /// <returns>true:チェックOK  false:エラー</returns>
        private bool CheckImportVersion(int softFileVer, int imptFileVer, int softDataVer, int imptDataVer, out string message, bool isInst = false)
        {
            // The file version must match exactly. In install mode the import's data version may
            // equal or exceed the software's, while in merge mode it must be strictly greater.
            bool checkOK = true;
            message = "";
            // ファイルバージョン
            if (softFileVer != imptFileVer)
            {
                // Example: software file version 13 against an import declaring 12 or 14 fails
                // here, before the data version is examined.
                message = MESSAGE_IMPORTFILE_INVALID_FILE_VERSION;
                return false;
            }

            // データバージョン
            if (isInst)
            {   // ver11.319 5.5対応 インスト情報ファイルの場合は、同じデータバージョンでも取込みできるため、チェック条件を変更
                // Example: with software data version 5, imports of 5 and 6 pass in install mode
                // and 4 fails.
                if (softDataVer > imptDataVer)
                {
                    message = MESSAGE_IMPORTFILE_OLD_DATA_VERSION;
                    return false;
                }
            }
            else
            {
                // Example: with installed data version 5, only 6 or above passes in merge mode. An
                // import of 5 is treated as old.
                if (softDataVer >= imptDataVer)
                {
                    message = MESSAGE_IMPORTFILE_OLD_DATA_VERSION;
                    return false;
                }
            }
            return checkOK;

        }

        private void FileAndDataVersionCheck(string manageFilePath, string importRootDirectory, out int newDataVer)
        {
            // newDataVer is 0 whenever the method throws. run returns before using it in that
            // case.
            newDataVer = 0;

            //管理ファイル確認
            if (File.Exists(manageFilePath) == false)
            {
                //管理ファイルが存在しません。
                throw new ApplicationException(NO_MANAGE_FILE_ERROR);
            }
            // The installed Manage.xml supplies the baseline data version. In run, the import must
            // exceed this value, not the constant.
            ManageFile manageFile = new ManageFile();
            manageFile.Load(manageFilePath);

            // 取込対象のバージョンの存在チェック
            if (Directory.Exists(importRootDirectory) == false)
            {
                //指定されたインポートフォルダは存在しません。
                throw new ApplicationException(NO_IMPORT_FOLDER_ERROR);
            }

            // 管理ファイルチェック
            string importManageFilePath = Path.Combine(importRootDirectory, MANAGE_FILE_NAME);
            if (File.Exists(importManageFilePath) == false)
            {
                //取込対象のリソースに管理ファイルが存在しません。
                throw new ApplicationException(NO_MANAGE_FILE_IMPORT_ERROR);
            }

            // ファイルバージョン確認
            int importFileVer;
            int importDataVer;
            // The import's file and data versions are read from the Manage.xml inside the import
            // folder.
            Merge.GetImportVersion(importManageFilePath, out importFileVer, out importDataVer);
            string message = "";
            //取込ファイルのバージョンにより処理を振り分ける             
            if (!CheckImportVersion(CURRENT_IMPORT_FILE_VERSION, importFileVer, manageFile.DataVersion, importDataVer, out message))
            {
                // Version failures are raised as ApplicationException carrying the localized text.
                // run shows that text and returns false.
                throw new ApplicationException(message);
            }
            // Set only after every check passes. This is the data version run writes into the
            // merged Manage.xml.
            newDataVer = importDataVer;

        }

        /// <summary>
        /// 現在のバージョン一覧を検索してすでに取り込まれているバージョンと
        /// バッティングしていたら取り込み不可とする
        /// </summary>
        /// <param name="currentImportDatas">管理ファイルから取得したデータ</param>
        /// <param name="importData">取り込み予定のデータ</param>
        /// <returns></returns>
        private bool CheckAllowedData(List<ManageTable> currentImportDatas,  ManageTable importData)
        {
            // Only "add" tables are checked. Overwrite and delete tables are always allowed, since
            // they act on versions that should already exist.
            bool result = true;

            if (importData.Action.Equals("add"))
            {
                foreach (ManageTable currentData in currentImportDatas)
                {
                    // Versions are compared as exact strings, so "C011_206" and "c011_206" count
                    // as different versions.
                    if (importData.Version.Equals(currentData.Version))
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
