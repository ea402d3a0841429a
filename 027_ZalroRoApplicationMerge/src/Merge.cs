/*
 * Merges a base set of manual files with one or more condition folders into an output folder, and
 * keeps the manual management XML in step with the versions brought in. mergeFiles copies
 * HTML-type and image files first, then merges each remaining top-level file of the source folder
 * as XML. For that merge, a same-named file in each condition folder is applied in list order:
 * either it replaces the whole document, or its add, overwrite and delete elements are placed by
 * import_key paths that searchKeyNodes resolves. Separate public methods read and check management
 * tables (getManageTable, getManageFile, checkMergeInfo, IsCheckDataVersion) and write their
 * data_info and import_version entries back (addToManageXml, OverWriteImportVersion). Errors are
 * shown in message boxes whose text comes from LanguageXmlSettings, and the caller gets false or
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using System.Windows;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// Holds no per-merge state; every method reads its files and arguments afresh, so one instance
    /// can be reused for several merges.
    /// </summary>
    public class Merge
    {
        private const string IMPORT_VERSION_NODE = "import_version";
        private const string FILE_VERSION_ATTRIBUTE = "file_version";
        private const string DATA_VERSION_ATTRIBUTE = "data_version";

        /// <summary>
        /// Extensions are compared after ToLower, so entries must be lowercase, for example ".JPG"
        /// on disk matches ".jpg" here.
        /// </summary>
        private List<string> IMAGE_FILE_EXTENTION_LIST = new List<string>(){".jpg",".png",".bmp"};
        private List<string> HTML_FILE_EXTENSION_LIST = new List<string>(){".htm",".html",".zip",".chm"};

        /// <summary>
        /// Attribute names passed to the XmlUtility helpers and to deleteElementAttribute on a full
        /// overwrite, so merge-control attributes do not carry over into merged output.
        /// </summary>
        private List<string> DELETE_ATTR_LIST = new List<string>() { "action", "parent_key","import_key"};

        /// <summary>
        /// Message texts are looked up once, when the instance is created, so a language change
        /// made later is not seen by an existing instance.
        /// </summary>
        private readonly string MESSAGE_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
        private readonly string USE_NO_VERSION_IN_MANAGE_TABLE_ERROR = LanguageXmlSettings.getValue("mergeUseNoVersionInManageTableError");
        private readonly string MANAGE_FILE_IS_INVALIED_XML_STYLE_ERROR = LanguageXmlSettings.getValue("mergeManageFileIsInvaliedXmlStyleError");
        private readonly string NO_VERSION_IN_MANAGE_FILE_ERROR = LanguageXmlSettings.getValue("mergeNoVersionInManageFileError");
        private readonly string NO_INVALIED_MANAGE_FILE_ERROR = LanguageXmlSettings.getValue("mergeInvaliedManageFileError");
        private readonly string INVALIED_VERSION_IN_MANAGE_TABLE_ERROR = LanguageXmlSettings.getValue("mergeInvaliedVersionInManageTableError");
        private readonly string INVALIED_ACTION_IN_MANAGE_TABLE_ERROR = LanguageXmlSettings.getValue("mergeInvaliedActionInManageTableError");
        private readonly string INVALIED_USE_VERSIONS_IN_MANAGE_TABLE_ERROR = LanguageXmlSettings.getValue("mergeInvaliedUseVersionsInManageTableError");


        public Merge() { }

        /// <summary>
        /// マージを行う
        /// </summary>
        /// <param name="srcDirPath">マージ元</param>
        /// <param name="conditionDirPathList">マージ対象</param>
        /// <param name="dstDirPath">マージ結果</param>
        /// <returns>成功可否</returns>
        public bool mergeFiles(string srcDirPath, List<string> conditionDirPathList, string dstDirPath)
        {
            // 引数チェック
            if (string.IsNullOrEmpty(srcDirPath) || string.IsNullOrEmpty(dstDirPath))
            {
                // Without a source or destination there is nothing to merge; no folder is created
                // and no file is touched.
                return false;
            }

            // マニュアルファイルをマージパスへコピー
            List<string> html_file_copyDirList = new List<string>();
            // The source folder goes first and the condition folders follow, so a same-named file
            // from a later condition folder overwrites the earlier copy at the destination.
            html_file_copyDirList.Add(srcDirPath);
            html_file_copyDirList.AddRange(conditionDirPathList);
            // HTML, archive and help files are plain copies, not merged; a false result stops the
            // merge before any image or XML work.
            bool getHtmlFilesResult = copyParticularFiles(html_file_copyDirList, dstDirPath, HTML_FILE_EXTENSION_LIST);
            if (!getHtmlFilesResult)
            {
                return false;
            }

            // イメージファイルをマージパスへコピー
            bool getImgFileResult = copyParticularFiles(html_file_copyDirList, dstDirPath, IMAGE_FILE_EXTENTION_LIST);
            if (!getImgFileResult)
            {
                return false;
            }

            // マージを行う除く拡張子を設定
            html_file_copyDirList.Clear();
            html_file_copyDirList = IMAGE_FILE_EXTENTION_LIST;
            html_file_copyDirList.AddRange(HTML_FILE_EXTENSION_LIST);

            // XMLファイルのマージ
            bool mergeResult = mergeXmlFiles(srcDirPath, conditionDirPathList, dstDirPath, html_file_copyDirList);
                if (!mergeResult)
                {
                    return false;
                }

            return true;
        }

        /// <summary>
        ///リストに含まれるパス以下のファイルに対し、拡張子がリストに
        /// 含まれるファイルのみ、後に指定したパスにコピーする
        /// </summary>
        /// <param name="checkDirPathList">コピー対象確認パス</param>
        /// <param name="dstDirPath">コピー先パス</param>
        /// <param name="extentions">コピー対象拡張子</param>
        public bool copyParticularFiles(List<string> checkDirPathList, string dstDirPath, List<string> extentions)
        {
            // 引数チェック
            if (checkDirPathList == null || string.IsNullOrEmpty(dstDirPath) || extentions == null)
            {
                // An empty folder list is allowed and simply copies nothing, returning true.
                return false;
            }

            // 上記のフォルダ以下の全ファイルを対象とし、
            // 該当するファイルのみマージパスに格納する
            foreach (string condition in checkDirPathList)
            {
                // GetAllFiles uses Directory.GetFiles without a recursion option, so only files
                // directly inside each folder are considered.
                List<string> filePathList = new List<string>();
                GetAllFiles(condition, "*.*", filePathList);
                foreach (string filePath in filePathList)
                {
                    // 同じパスにコピーしない
                    string copyToPath = Path.Combine(dstDirPath, Path.GetFileName(filePath));
                    // The comparison is plain string equality, so it catches a folder that is also
                    // the destination only when both paths are spelled the same way.
                    if (filePath.Equals(copyToPath))
                    {
                        continue;
                    }

                    // 該当する拡張子のファイルをマージパスへコピーする
                    if (extentions.Contains(Path.GetExtension(filePath).ToLower()))
                    {
                        // 存在しなければディレクトリ作成
                        if (!Directory.Exists(dstDirPath))
                        {
                            // The destination folder is created only once a matching file exists,
                            // so a run with no matching files leaves no empty folder behind.
                            Directory.CreateDirectory(dstDirPath);
                        }

                        // The third argument allows overwrite, which is what lets later folders in
                        // the list win for duplicate file names.
                        FileSystem.CopyFile(filePath, Path.Combine(dstDirPath, Path.GetFileName(filePath)), true);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 指定されたパス以下のXMLファイルをマージを行う
        /// </summary>
        /// <param name="srcDirPath">マージ元</param>
        /// <param name="conditionDirPathList">マージ対象</param>
        /// <param name="dstDirPath">マージ結果</param>
        /// <param name="ignoreExtensionList">マージを行わない</param>
        /// <returns>成功可否</returns>
        public bool mergeXmlFiles(string srcDirPath, List<string> conditionDirPathList, string dstDirPath, List<string> ignoreExtensionList)
        {
            // 引数チェック
           if (string.IsNullOrEmpty(srcDirPath) || conditionDirPathList == null || string.IsNullOrEmpty(dstDirPath))
            {
                // A null ignoreExtensionList is accepted and means every file is treated as XML.
                return false;
            }

            // すべてのファイルに対し処理
            List<string> srcFiles = new List<string>();
            // Only the top level of the source folder is processed; condition files are looked up
            // by file name alone, so subfolders are never matched.
            GetAllFiles(srcDirPath, "*.*", srcFiles);
            foreach (string file in srcFiles)
            {
                // 変更のある編集の判定
                bool isChenge = false;

                // マージを行わない拡張子のファイルの場合は、無視する
                if (ignoreExtensionList == null ||
                    !ignoreExtensionList.Contains(Path.GetExtension(file).ToLower()))
                {
                    // マニュアルファイルXML読込
                    XElement rootElement = null;
                    // Every non-ignored file must be valid XML; one bad file stops the whole merge
                    // with a message naming the file.
                    try
                    {
                        // rootElement is the working copy that all condition files modify in turn
                        // before it is saved once at the end of this iteration.
                        rootElement = XElement.Load(file);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(string.Format(LanguageXmlSettings.getValue("mergeInvaliedXmlFileError"), Path.GetFileName(file)),
                                        MESSAGE_TITLE,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Hand);
                        return false;
                    }

                    // マージ対象のファイルの格納パスを探す
                    foreach (string filePath in conditionDirPathList)
                    {
                        // A condition folder takes part only if it has a file with the same name,
                        // for example source "menu.xml" pairs with "<condition>\menu.xml".
                        string searchFilePath = Path.Combine(filePath, Path.GetFileName(file));
                        if (File.Exists(searchFilePath))
                        {
                            // マージ対象のファイルの場合
                            XElement fileElement = null;
                            try
                            {
                                // The condition file is loaded to read its root action attribute;
                                // for rewrites its elements are also the source of the changes.
                                fileElement = XElement.Load(searchFilePath);
                            }
                            catch (Exception)
                            {
                                MessageBox.Show(string.Format(LanguageXmlSettings.getValue("mergeInvaliedXmlFileError"), Path.GetFileName(file)),
                                                MESSAGE_TITLE,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Hand);
                                return false;
                            }

                            // action属性取得確認
                            XAttribute action = fileElement.Attribute("action");

                            // A root action of "overwrite" discards everything merged so far for
                            // this file, including changes from earlier condition folders; any
                            // other value, or no action at all, runs the add, overwrite and delete
                            // pass.
                            if (action != null)
                            {
                                // 上書き準備
                                if (action.Value == "overwrite")
                                {
                                    try
                                    {
                                        // The condition file is loaded a second time so the
                                        // replacement root is not the element still referenced as
                                        // fileElement.
                                        rootElement = XElement.Load(searchFilePath);

                                        // ルートの属性値削除
                                        XmlUtility.deleteElementAttribute(rootElement, DELETE_ATTR_LIST);
                                    }
                                    catch
                                    {
                                        MessageBox.Show(string.Format(LanguageXmlSettings.getValue("mergeInvaliedXmlFileError"), Path.GetFileName(file)),
                                                                       MESSAGE_TITLE,
                                                                       MessageBoxButton.OK,
                                                                       MessageBoxImage.Hand);
                                        return false;
                                    }
                                }
                                else { 
                                    // rewriteNodes changes rootElement in place; on failure the
                                    // partly changed tree is never saved because the method
                                    // returns at once.
                                    if (!rewriteNodes(rootElement, fileElement))
                                    {
                                        return false;
                                    }
                                }
                            }
                            else if(!rewriteNodes(rootElement, fileElement))
                            {
                                return false;
                            }

                            // 変更フラグをONにする
                            isChenge = true;
                        }
                    }

                    // マージパスのディレクトリが未作成の場合は、作成する
                    if (!Directory.Exists(dstDirPath))
                    {
                        // Created lazily, only when at least one XML file is processed.
                        Directory.CreateDirectory(dstDirPath);
                    }

                    string dstFile = Path.Combine(dstDirPath, Path.GetFileName(file));

                    // A changed tree is serialised with XElement.Save, which may format the output
                    // differently from the original file; an unchanged file is byte-copied
                    // instead.
                    if (isChenge)
                    {
                        // 変更がある場合は書込
                        rootElement.Save(dstFile);
                    }
                    else
                    {
                        // 変更がない場合はコピー
                        try
                        {
                            // 保存先同じファイルをコピー操作しないようにする
                            if (!file.Equals(dstFile))
                            {
                                File.Copy(file, dstFile, true);
                            }
                        }
                        catch
                        {
                            // If the byte copy throws, the loaded tree is saved instead so the
                            // destination still receives the file's content.
                            rootElement.Save(dstFile);
                        }
                    }


                }
            }

            return true;
        }

        /// <summary>
        /// 指定したパス以下の全ファイルを取得する
        /// </summary>
        /// <param name="folder">検索パス</param>
        /// <param name="searchPattern">検索するファイル名のパターンとファイル名で使用できない文字により構成され、</param>
        ///                             リテラル文字列と、ワイルドカード文字を組み合わせることもできる文字列
        /// <param name="files">検索結果（ファイル名のリスト）</param>
        private void GetAllFiles(string folder, string searchPattern, List<string> files)
        {
            // A missing folder or null list adds nothing rather than throwing, which callers treat
            // as an empty folder.
            if (files != null &&
                Directory.Exists(folder))
            {
                // Only the given folder is searched; subfolders are not included.
                string[] f = Directory.GetFiles(folder, searchPattern);
                files.AddRange(f);
            }
        }

        /// <summary>
        /// マージ元ノードから属性値の有無によりマージ対象ノードを書き換えを行う
        /// 属性値を持つノードは変更箇所を含む全てのノードのコピー
        /// </summary>
        /// <param name="srcElement">マージ元のノード情報</param>
        /// <param name="conditionElement">マージ対象のノード情報</param>
        /// <returns>成功可否</returns>
        private bool rewriteNodes(XElement srcElement, XElement conditionElement)
        {
            // Order matters: adds run first so later overwrite and delete paths can resolve to
            // elements that the adds just placed; the first failing step stops the rest.
            if (!rewriteAddNodes(srcElement, conditionElement))
            {
                return false;
            }

            if (!rewriteOverwriteNodes(srcElement, conditionElement))
            {
                return false;
            }

            if (!rewriteDeleteNodes(srcElement, conditionElement))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Addタグをマージ元のノードからマージ対象のノードに書き換えを行う
        /// </summary>
        /// <param name="dstElement">マージ元のノード情報</param>
        /// <param name="conditionElement">マージ対象のノード情報</param>
        /// <returns>成功可否</returns>
        private bool rewriteAddNodes(XElement dstElement, XElement conditionElement)
        {
            bool result = true;
            // Filled by XmlUtility.getNodesWithAttribute from the condition tree, using the action
            // value "add" and the import_key attribute.
            Dictionary<XAttribute, XElement> addElementDic = new Dictionary<XAttribute, XElement>();

            // import_key属性値イベント探索
            result = XmlUtility.getNodesWithAttribute(conditionElement, "action", "add", "import_key", addElementDic, DELETE_ATTR_LIST);
            if (result == false)
            {
                return result;
            }

            // タグの書き換え対象位置を設定
            foreach (XAttribute key in addElementDic.Keys)
            {
                // 一つずつ取出
                XElement srcElem = addElementDic[key];
                if (conditionElement == null)
                {
                    return false;
                }

                // マージルートの探索
                XElement element = searchKeyNodes(dstElement, srcElem);
                if (element == null)
                {
                    return false;
                }

                // 探索したノードに追加する
                if (!XmlUtility.rewriteActionNodes(element, srcElem, "add", DELETE_ATTR_LIST))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Overwriteタグをマージ元のノードからマージ対象のノードに書き換えを行う
        /// </summary>
        /// <param name="dstElement">マージ元のノード情報</param>
        /// <param name="conditionElement">マージ対象のノード情報</param>
        /// <returns>成功可否</returns>
        private bool rewriteOverwriteNodes(XElement dstElement, XElement conditionElement)
        {
            bool result = true;
            Dictionary<XAttribute, XElement> anyattributeElementDic = new Dictionary<XAttribute, XElement>();

            // import_key属性値の探索
            result = XmlUtility.getNodesWithAttribute(conditionElement, "action", "overwrite", "import_key", anyattributeElementDic, DELETE_ATTR_LIST);
            if (result == false)
            {
                return result;
            }

            // タグの書き換え対象位置を設定
            foreach (XAttribute key in anyattributeElementDic.Keys)
            {
                // 一つずつ取出
                XElement srcElem = anyattributeElementDic[key];
                if (conditionElement == null)
                {
                    return false;
                }

                // マージルートの探索
                XElement element = searchKeyNodes(dstElement, srcElem);
                if (element == null)
                {
                    return false;
                }

                if (!XmlUtility.rewriteActionNodes(element, srcElem, "overwrite", DELETE_ATTR_LIST))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Deleteタグをマージ元のノードからマージ対象のノードに書き換えを行う
        /// </summary>
        /// <param name="dstElement">マージ元のノード情報</param>
        /// <param name="conditionElement">マージ対象のノード情報</param>
        /// <returns>成功可否</returns>
        private bool rewriteDeleteNodes(XElement dstElement, XElement conditionElement)
        {
            bool result = true;
            Dictionary<XAttribute, XElement> deleteElementDic = new Dictionary<XAttribute, XElement>();

            // import_key属性値の探索
            result = XmlUtility.getNodesWithAttribute(conditionElement, "action", "delete", "import_key", deleteElementDic, DELETE_ATTR_LIST);
            if (result == false)
            {
                return result;
            }

            // タグの書き換え対象位置を設定
            foreach (XAttribute key in deleteElementDic.Keys)
            {
                // 一つずつ取出
                XElement srcElem = deleteElementDic[key];
                if (conditionElement == null)
                {
                    return false;
                }

                // マージルートの探索
                XElement element = searchKeyNodes(dstElement, srcElem);
                // Unlike add and overwrite, a missing target is skipped without error, so deleting
                // something already absent still succeeds.
                if (element != null)
                {
                    if (!XmlUtility.rewriteActionNodes(element, srcElem, "delete", DELETE_ATTR_LIST))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// マージ元の管理テーブルの情報をマージ先のマニュアル管理XMLに書き込む。
        /// マージ先に同じバージョンがある場合は、上書き。
        /// </summary>
        /// <param name="manageXmlFile">マニュアル管理XML（フルパス）</param>
        /// <param name="manageTableXmlFile">管理テーブル（マージ元）（フルパス）</param>
        /// <returns>成功可否</returns>
        public bool addToManageXml(string manageXmlFile, string manageTableXmlFile)
        {
            // 引数チェック
            if (string.IsNullOrEmpty(manageXmlFile) ||
                !File.Exists(manageXmlFile) ||
                string.IsNullOrEmpty(manageTableXmlFile) ||
                !File.Exists(manageTableXmlFile))
            {
                // Both files must exist before anything is read, so the management XML is never
                // rewritten on a bad path.
                return false;
            }

            XElement changingXml_Element = null;
            try
            {
                // マージ先のマニュアルXML読込
                changingXml_Element = XElement.Load(manageXmlFile);
            }
            catch (Exception)
            {
                // マニュアル管理XMLは必ず存在するため、ここでのエラーは想定しない
                return false;
            }

            XElement SP_Manage_Table_Element = null;
            try
            {
                // マージ対象のマニュアルXML読込
                SP_Manage_Table_Element = XElement.Load(manageTableXmlFile);
            }
            catch (Exception)
            {
                // マージ対象の管理テーブルの内容チェック時にチェック済みのため、ここでのエラーは想定しない
                return false;
            }

            // 管理テーブルのマニュアルのバージョンを取得
            XElement dataInfoElements = SP_Manage_Table_Element.Elements().First();
            XAttribute PROCESSING_Attr = dataInfoElements.Attribute("action");
            string pssg = null;
            // The assignment inside the condition stores the action in pssg for the dispatch
            // below; a missing or empty action rejects the table.
            if (PROCESSING_Attr == null || String.IsNullOrEmpty(pssg = PROCESSING_Attr.Value))
            {
                return false;
            }

            XAttribute literVersionAttribute = dataInfoElements.Attribute(DATA_VERSION_ATTRIBUTE);

            string literVersion = null;
            if (literVersionAttribute == null ||
                string.IsNullOrEmpty(literVersion = literVersionAttribute.Value))
            {
                return false;
            }

            // バージョンチェック
            if (!Regex.IsMatch(literVersion, "^[a-zA-Z]\\d{3}_\\d{3}$"))
            {
                return false;
            }

            // バージョンの種別を判断する
            string file_Type = "normal";
            // The case of the first letter picks the type: "A012_003" stays "normal" while
            // "a012_003" becomes "special".
            if (Char.IsLower(literVersion[0]))
            {
                file_Type = "special";
            }

            Dictionary<XAttribute, XElement> dataInfoAttributeElementDic = new Dictionary<XAttribute, XElement>();

            // Only "add" passes the file type and the value 1 to rewriteActionNodes; "overwrite"
            // and "delete" pass 0 and null.
            if (pssg.Equals("add"))
            {
                // data_version属性値の探索
                if (!XmlUtility.getNodesWithAttribute(SP_Manage_Table_Element, "action", pssg, DATA_VERSION_ATTRIBUTE, dataInfoAttributeElementDic, DELETE_ATTR_LIST))
                {
                    return false;
                }

                // 管理ファイルのdata_infoの要素の追加を行う
                if (!XmlUtility.rewriteActionNodes(changingXml_Element, dataInfoAttributeElementDic, DATA_VERSION_ATTRIBUTE, pssg, 1, file_Type, DELETE_ATTR_LIST))
                {
                    return false;
                }
            }
            else if (pssg.Equals("overwrite"))
            {
                // data_version属性値の探索
                if (!XmlUtility.getNodesWithAttribute(SP_Manage_Table_Element, "action", pssg, DATA_VERSION_ATTRIBUTE, dataInfoAttributeElementDic, DELETE_ATTR_LIST))
                {
                    return false;
                }

                // 管理ファイルのdata_infoの要素の上書きを行う
                if (!XmlUtility.rewriteActionNodes(changingXml_Element, dataInfoAttributeElementDic, DATA_VERSION_ATTRIBUTE, pssg, 0, null, DELETE_ATTR_LIST))
                {
                    return false;
                }
            }
           else if (pssg.Equals("delete"))
            {
                // data_version属性値の探索
                if (!XmlUtility.getNodesWithAttribute(SP_Manage_Table_Element, "action", "delete", DATA_VERSION_ATTRIBUTE, dataInfoAttributeElementDic, DELETE_ATTR_LIST))
                {
                    return false;
                }

                // 管理ファイルのdata_infoの要素の削除を行う
                if (!XmlUtility.rewriteActionNodes(changingXml_Element, dataInfoAttributeElementDic, DATA_VERSION_ATTRIBUTE, "delete", 0, null, DELETE_ATTR_LIST))
                {
                    return false;
                }
            }
            else {
                // Any other action value leaves the management XML unchanged.
                return false;
            }


            // 変更内容を反映させる
            changingXml_Element.Save(manageXmlFile);

            return true;
        }

        /// <summary>
        /// マージ可能かチェックする
        ///   チェック項目：使用バージョンチェック
        /// </summary>
        /// <param name="manageTable">管理テーブル</param>
        /// <param name="manageTableListInManageFile">マニュアル管理XML</param>
        /// <returns>マージ可否</returns>
        public bool checkMergeInfo(ManageTable manageTable, List<ManageTable> manageTableListInManageFile)
        {
            // 引数チェック
            if (manageTable == null || 
                manageTableListInManageFile == null)
            {
                return false;
            }

            // ①使用バージョンチェック
            // 管理テーブルの「使用バージョン」がマニュアル管理XMLの「データバージョン(バージョン情報)」に
            // すでに全て存在することを確認する
            bool versionReault = false;
            // Each use version must already be listed in the management file, except for the
            // exemption below; the first missing one stops the check with a message.
            foreach (string useVersion in manageTable.UseVersions)
            {
                versionReault = false;

                foreach (ManageTable info in manageTableListInManageFile)
                {
                    if (info.Version.Equals(useVersion))
                    {
                        versionReault = true;
                        break;
                    }
                    
                }


                // 最終要素は取込先に記載されていない場合は登録できるようにする
                if (!useVersion.Equals(manageTable.UseVersions.Last()) ||
                    !useVersion.Equals(manageTable.Version))
                {
                    if (!versionReault)
                    {
                        MessageBox.Show(USE_NO_VERSION_IN_MANAGE_TABLE_ERROR,
                                        MESSAGE_TITLE,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Hand);
                        return false;
                    }
                }
            }

            // Also true when UseVersions is empty, since the loop then checks nothing.
            return true;
        }

        /// <summary>
        /// マージ対象データのバージョンチェック
        /// </summary>
        /// <param name="manageTable">管理テーブル</param>
        /// <returns>マージ可否（true→可能／false→不可能）</returns>
        public bool IsCheckDataVersion(ManageTable manageTable)
        {
            // Only the first character and a string comparison are used, so the version is
            // expected to be non-empty.
            string manageDataVersion = manageTable.Version;

            // 標準マニュアルの最新データバージョンの取得とデータバージョンの比較
            // マージ対象の管理テーブルの【データバージョン】がマニュアル管理XMLの【最終データバージョン】より小さいこと

            // 最新データバージョン
            string latestDataVersion;
            // The first letter's case chooses the version source: uppercase compares against
            // ManageXml.getLatestVersion, anything else against getLatestVersionSP for that
            // version.
            if (char.IsUpper(manageDataVersion[0]))
            {
                // カスタマーマニュアルの最新データバージョンを取得する
                latestDataVersion = ManageXml.getLatestVersion();
            }
            else
            {
                //SPマニュアルの最新データバージョンを取得する
                latestDataVersion = ManageXml.getLatestVersionSP(manageDataVersion);
            }

            // 最新データバージョンよりマージ対象データバージョンが小さければ、NG
            if (latestDataVersion.CompareTo(manageDataVersion) > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// マニュアル管理XMLの内容を取得する
        /// </summary>
        /// <param name="manageXmlPath">マニュアル管理XMLファイルパス</param>
        public List<ManageTable> getManageFile(string manageXmlPath)
        {
            if (string.IsNullOrEmpty(manageXmlPath) ||
                !File.Exists(manageXmlPath))
            {
                // Null means failure to callers; a missing file gets no message, unlike the parse
                // errors below.
                return null;
            }
            
            // マニュアル管理XML読込
            XElement rootElement = null;
            try
            {
                rootElement = XElement.Load(manageXmlPath);
            }
            catch (Exception)
            {
                MessageBox.Show(MANAGE_FILE_IS_INVALIED_XML_STYLE_ERROR,
                                MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                return null;
            }

            List<XElement> nodeElementlist = new List<XElement>();
            List<ManageTable> manageInfo = new List<ManageTable>();

            // data_infoの内容を取得し、リストに格納
            XmlUtility.getNodeByName(rootElement, "data_info",nodeElementlist);
            // A management file with no data_info elements is rejected, so a successful result
            // always has at least one entry.
            if (nodeElementlist.Count <= 0)
            {
                MessageBox.Show(NO_VERSION_IN_MANAGE_FILE_ERROR,
                                MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                return null;
            }

            // マニュアル管理XMLの「データバージョン」と「データバージョン(バージョン情報)」を取得し、
            // Listを作成する
            foreach (XElement node in nodeElementlist)
            {
                ManageTable info = new ManageTable();
                XAttribute attr;

                attr = node.Attribute(DATA_VERSION_ATTRIBUTE);
                // Every data_info needs a non-empty data_version; a single bad entry rejects the
                // whole file instead of being skipped.
                if (attr != null && !string.IsNullOrEmpty(attr.Value))
                {
                    info.Version = attr.Value;
                    info.Element = node;

                    // import_dataを取得し、使用バージョンに格納
                    foreach (XElement element in node.Elements())
                    {
                        attr = element.Attribute("import_data");
                        if (attr != null && !string.IsNullOrEmpty(attr.Value))
                        {
                            info.UseVersions.Add(attr.Value);
                        }
                        else
                        {
                            MessageBox.Show(string.Format(LanguageXmlSettings.getValue("mergeInvaliedVersionInManageFileError"),info.Version),
                                            MESSAGE_TITLE,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Hand);
                            return null;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(NO_INVALIED_MANAGE_FILE_ERROR,
                                    MESSAGE_TITLE,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                    return null;
                }

                // Entries follow the order in which XmlUtility.getNodeByName returned the
                // data_info elements.
                manageInfo.Add(info);
            }

            return manageInfo;
        }

        /// <summary>
        /// マニュアル管理XMLのImportVersionを取得する
        /// </summary>
        /// <param name="manageXmlPath">マニュアル管理XMLファイルパス</param>
        /// <param name="fileVersion">ファイルバージョン</param>
        /// <param name="dataVersion">データバージョン</param>
        public void GetImportVersion(string manageXmlPath,out int fileVersion,out int dataVersion )
        {
            // Both outputs stay 0 when no import_version element or attribute is present.
            fileVersion = 0;
            dataVersion = 0;

            // マニュアル管理XML読込
            XElement rootElement = null;
            try
            {
                rootElement = XElement.Load(manageXmlPath);
            }
            catch (Exception)
            {
                ApplicationException ex = new ApplicationException(MANAGE_FILE_IS_INVALIED_XML_STYLE_ERROR);
                // Unlike the other readers, a parse failure here throws ApplicationException with
                // the localised text instead of showing a message box.
                throw ex;
            }

            List<XElement> nodeElementlist = new List<XElement>();

            // import_versionの要素を取得し、リストに格納
            XmlUtility.getNodeByName(rootElement, IMPORT_VERSION_NODE, nodeElementlist);

            // Later import_version elements overwrite values read from earlier ones, so the last
            // one found wins for each attribute.
            foreach (XElement node in nodeElementlist)
            {
                XAttribute attr;

                // 属性のファイルバージョンを取得
                attr = node.Attribute(FILE_VERSION_ATTRIBUTE);
                if (attr != null)
                {
                    // int.Parse throws on a non-numeric value; that exception is not caught here.
                    fileVersion = int.Parse(attr.Value);
                }

                // 属性のデータバージョンを取得
                attr = node.Attribute(DATA_VERSION_ATTRIBUTE);
                if (attr != null)
                {
                    dataVersion = int.Parse(attr.Value);
                }
            }
        }

        /// <summary>
        /// マージ対象のマニュアル管理XMLの情報を取得する
        /// </summary>
        /// <param name="manageTableXmlPath">マニュアル管理XMLファイルパス</param>
        /// <returns>マニュアル管理XMLファイルパスの管理情報</returns>
        public ManageTable getManageTable(string manageTableXmlPath)
        {
            if (string.IsNullOrEmpty(manageTableXmlPath) ||
                !File.Exists(manageTableXmlPath))
            {
                return null;
            }

            ManageTable table = new ManageTable();

            // マニュアル管理テーブルXML読込
            XElement rootElement = null;
            try
            {
                rootElement = XElement.Load(manageTableXmlPath);
            }
            catch (Exception)
            {
                // Cuts "\" plus the file name out of the path and takes the last remaining
                // segment, so "work\tbl01\table.xml" gives "tbl01" for the message.
                string dirName = Path.GetFileName(manageTableXmlPath.Replace(@"\" + Path.GetFileName(manageTableXmlPath), ""));
                MessageBox.Show(string.Format(LanguageXmlSettings.getValue("mergeManageTableIsInvaliedXmlStyleError"),dirName),
                                MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);

                return null;
            }

            // データバージョンを取得
            List<XElement> nodeElementlist = new List<XElement>();
            XAttribute attr;

            // Only the first data_info found is used for the version, action and Element.
            XmlUtility.getNodeByName(rootElement, "data_info", nodeElementlist);
            if (nodeElementlist.Count <= 0)
            {
                MessageBox.Show(INVALIED_VERSION_IN_MANAGE_TABLE_ERROR,
                                MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                return null;
            }

            attr = nodeElementlist[0].Attribute(DATA_VERSION_ATTRIBUTE);
            if (attr == null || string.IsNullOrEmpty(attr.Value))
            {
                MessageBox.Show(INVALIED_VERSION_IN_MANAGE_TABLE_ERROR,
                                MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                return null;
            }
            table.Version = attr.Value;

            XAttribute PROCESSING_Attr = nodeElementlist[0].Attribute("action");
            if (PROCESSING_Attr == null || String.IsNullOrEmpty(PROCESSING_Attr.Value))
            {
                MessageBox.Show(INVALIED_ACTION_IN_MANAGE_TABLE_ERROR,
                                MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                return null;
            }
            table.Action = PROCESSING_Attr.Value;


            table.Element = nodeElementlist[0];

            // 使用バージョンを取得
            nodeElementlist.Clear();
            XmlUtility.getNodeByName(rootElement, "import", nodeElementlist);
            // A "delete" table may have no import elements; any other action needs at least one.
            if (!table.Action.Equals("delete") && nodeElementlist.Count <= 0)
            {
                MessageBox.Show(INVALIED_USE_VERSIONS_IN_MANAGE_TABLE_ERROR,
                                MESSAGE_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                return null;
            }

            List<string> useVersions = new List<string>();
            // Every import element needs a non-empty import_data; one empty value rejects the
            // whole table.
            foreach (XElement node in nodeElementlist)
            {
                attr = node.Attribute("import_data");
                if (attr != null && !string.IsNullOrEmpty(attr.Value))
                {
                    useVersions.Add(attr.Value);
                }
                else
                {
                    MessageBox.Show(INVALIED_USE_VERSIONS_IN_MANAGE_TABLE_ERROR,
                                    MESSAGE_TITLE,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                    return null;
                }
            }
            // Repeats the count rule on the collected values, so for a non-delete action
            // UseVersions is never empty in a returned table.
            if (!table.Action.Equals("delete") && useVersions.Count <= 0)
            {
                MessageBox.Show(INVALIED_USE_VERSIONS_IN_MANAGE_TABLE_ERROR,
                                        MESSAGE_TITLE,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Hand);
                return null;
            }
            table.UseVersions = useVersions;
            // Path records the file the table came from.
            table.Path = manageTableXmlPath;

            return table;
        }

        /// <summary>
        /// 条件ノードの子ノードからマージ先のルートを探索する。
        /// </summary>
        /// <param name="dstElement">捜索対象のノード</param>
        /// <param name="conditionElement">条件となるノード</param>
        /// <returns>マージ元のタグを書き込むルート</returns>
        public XElement searchKeyNodes(XElement dstElement, XElement conditionElement)
        {
            // Any exception while resolving the path, such as a missing import_key attribute or a
            // condition without "=", makes the result null rather than propagating.
            try
            {
                // 引数チェック
                if (dstElement == null || conditionElement == null)
                {
                    return null;
                }

                // 捜索キーに値を取出、格納する。
                string import_key = conditionElement.Attribute("import_key").Value;
                int classNo = 0;
                List<ImportKeyData> impKeyDataList = new List<ImportKeyData>();


                // 捜索キー文字を分類
                string[] nodeAndAttr = import_key.Split('|');

                for (int i = 0; i < nodeAndAttr.Length; ++i)
                {
                    ImportKeyData impKeyData = new ImportKeyData();

                    // A level without ":" keeps attrNameValue null and is matched on element name
                    // alone.
                    string[] nodeName = nodeAndAttr[i].Split(':');                    
                    impKeyData.nodeName = nodeName[0];
                    if (nodeName.Length > 1)
                    {
                        impKeyData.attrNameValue = nodeName[1].Split(',');
                    }

                    impKeyDataList.Add(impKeyData);
                }
                
                // パスの始まりは「root」であることを確認し、
                // ルートの探索を開始する
                if (impKeyDataList[classNo].nodeName != "root")
                {
                    return null;
                }


                // 次の処理から捜索開始
                classNo++;
                // 子ノード分、以下の動作を行う。
                IEnumerable<XElement> nodes = dstElement.Elements();

                // Walks one depth at a time: each pass matches the current level's name among all
                // elements at that depth, and the loop ends when the levels run out or the depth
                // has no elements.
                while(nodes.Count() != 0)
                {
                    // 対象外のタグの場合は何もしない。
                    if (classNo >= impKeyDataList.Count)
                    {
                        // 追加するタグの位置まで到達
                        break;
                    }

                    // getNodes is a deferred query that captures classNo; it is enumerated below,
                    // before classNo is incremented, so it still refers to the current level.
                    IEnumerable<XElement> getNodes = nodes.Where(p => p.Name.LocalName == impKeyDataList[classNo].nodeName);

                    // 同要素が存在する場合のみ属性を全て見る
                    if (getNodes.Count() > 0)
                    {
                        if (impKeyDataList[classNo].attrNameValue != null && impKeyDataList[classNo].attrNameValue.Length > 0)
                        {
                            for (int i = 0; i < impKeyDataList[classNo].attrNameValue.Length; i++)
                            {
                                string[] attrKey = impKeyDataList[classNo].attrNameValue[i].Split('=');
                                // 相違点の場合は、管理情報を対訳に変換する
                                attrKey[1] = LanguageXmlSettings.getTranslatedValue(attrKey[1]);
                                // 属性で絞り込み
                                getNodes = getNodes.Where(p => LanguageXmlSettings.getTranslatedValue(((string)p.Attribute(attrKey[0]))) == attrKey[1]);
                            }

                            // 捜索キーの属性と一致する項目が見つからなかった場合, 探索は終了
                            if (getNodes.Count() == 0)
                            {
                                // No element at this depth meets the level's filters, so the
                                // search stops and returns null.
                                dstElement = null;
                                break;
                            }
                        }
                        
                        foreach (XElement getNode in getNodes)
                        {
                            // Because nodes spans every element at this depth, only a match whose
                            // parent is the element chosen at the previous level is followed; if
                            // none has that parent, dstElement stays as it was and the next level
                            // is tried one depth further down.
                            if (getNode.Parent.Equals(dstElement))
                            {
                                dstElement = getNode;
                                break;
                            }
                        }
                    }

                    // XMLの指定の場所に到達するまで繰り返し
                    nodes = nodes.Elements();

                    // 動作イベントが発生したノードの次の
                    classNo++;
                }

                // Returns the deepest element matched; a level whose name never appears leaves the
                // result at its parent, for example "root|a|missing" yields the "a" element.
                return dstElement;
            }
            catch
            {
                return null;
            }
            
        }

        /// <summary>
        /// Parsed form of one "|"-separated level of an import_key path, filled by searchKeyNodes
        /// and TestCode.
        /// </summary>
        public struct ImportKeyData
        {
            //　ノード名を格納する
            public string nodeName;

            // 属性と値を格納する
            public string[] attrNameValue;
        }

        /// <summary>
        /// テスト用
        /// </summary>
        public void TestCode()
        {
            // A sample path with two filtered levels: node11 must have attr1="attr12" and
            // attr2="attr21", then node22 under it must have attr3="attr31" and attr4="attr41".
            string searchMergeRoot = "root|node11:attr1=attr12,attr2=attr21|node22:attr3=attr31,attr4=attr41";

            // Follows the same walk as searchKeyNodes on a fixed file, but the result stays in the
            // local dstElement and nothing is returned.
            XElement dstElement = XElement.Load("D:/sample.xml");
            int classNo = 0;
            List<ImportKeyData> impKeyDataList = new List<ImportKeyData>();

            string[] nodeAndAttr = searchMergeRoot.Split('|');

            for (int i = 0; i < nodeAndAttr.Length; ++i)
            {
                ImportKeyData impKeyData = new ImportKeyData();

                string[] nodeName = nodeAndAttr[i].Split(':');
                impKeyData.nodeName = nodeName[0];
                if(nodeName.Length > 1)
                { 
                    impKeyData.attrNameValue = nodeName[1].Split(',');
                }
                impKeyDataList.Add(impKeyData);
            }

            classNo++;

            IEnumerable<XElement> nodes = dstElement.Elements();

            // Same depth-by-depth loop as searchKeyNodes, except attribute values are compared as
            // read, without getTranslatedValue.
            while (nodes.Count() != 0)
            {
                if (classNo >= impKeyDataList.Count)
                {
                    break;
                }

                IEnumerable<XElement> getNodes = nodes.Where(p => p.Name.LocalName == impKeyDataList[classNo].nodeName);

                int cnt = getNodes.Count();
                if (getNodes.Count() > 0)
                {
                    if (impKeyDataList[classNo].attrNameValue.Length > 0)
                    {
                        for (int i = 0; i < impKeyDataList[classNo].attrNameValue.Length; i++)
                        {
                            string[] attrKey = impKeyDataList[classNo].attrNameValue[i].Split('=');
                            // Each filter narrows the set further, as in searchKeyNodes, so every
                            // attribute pair of the level must match.
                            getNodes = getNodes.Where(p => (string)p.Attribute(attrKey[0]) == attrKey[1]);

                            int cnt2 = getNodes.Count();
                        }

                        // 捜索キーの属性と一致する項目が見つからなかった場合, 処理を停止
                        if (getNodes.Count() == 0)
                        {
                            dstElement = null;
                            // Ends the walk when no element at this depth meets all filters; the
                            // caller gets nothing either way.
                            return;
                        }
                    }

                    foreach (XElement getNode in getNodes)
                    {
                        // Follows only the match whose parent is the element chosen one level up,
                        // mirroring searchKeyNodes.
                        if (getNode.Parent.Equals(dstElement))
                        {
                            dstElement = getNode;
                            break;
                        }
                    }
                }

                nodes = nodes.Elements();
                int cnt1 = nodes.Count();

                classNo++;
            }
        }

        /// <summary>
        /// マニュアル管理XMLのImportVersionを上書きする
        /// </summary>
        public bool OverWriteImportVersion(string manageFilePath,string imptManageFilePath)
        {
            // ret is never changed, so a return from the end of the method is always true;
            // failures return false earlier.
            bool ret = true;

            // 引数チェック
            if (string.IsNullOrEmpty(manageFilePath) ||
                !File.Exists(manageFilePath) ||
                string.IsNullOrEmpty(imptManageFilePath) ||
                !File.Exists(imptManageFilePath))
            {
                // Both files must exist before either is loaded, so the management file is never
                // saved after a bad argument.
                return false;
            }

            // マージ対象のマニュアル管理XML読込
            XElement manageFileElement = null;
            try
            {
                manageFileElement = XElement.Load(manageFilePath);
            }
            catch (Exception)
            {
                return false;
            }

            // マージ元のマニュアル管理XML読込
            XElement imporFileElement = null;
            try
            {
                imporFileElement = XElement.Load(imptManageFilePath);
            }
            catch (Exception)
            {
                return false;
            }
            
            // マージ対象のマニュアルファイル管理XMLのバージョンを取得する
            XElement manageFileElementImportVer = manageFileElement.Element(IMPORT_VERSION_NODE);

            // マージ元のマニュアルファイル管理XMLのバージョンを取得する
            XElement importFileElementImportVer = imporFileElement.Element(IMPORT_VERSION_NODE);

            // バージョン情報のタグを置き換える
            manageFileElementImportVer.ReplaceWith(importFileElementImportVer);

            // 保存する
            manageFileElement.Save(manageFilePath);

            return ret;

        }
    }
}
