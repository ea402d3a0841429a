/*
 * Starts the WPF application and serves as the IResourceManager handed to the common services. The
 * constructor loads settings and global values. The Startup handler then reads command-line
 * switches, loads language data and styles, checks for the config file beside the executable,
 * fills global defaults, initializes the extension manager and the services, and shows the splash
 * window once an app ID check passes. Most startup steps that fail show a message, call Shutdown
 * and return, so no later step runs. Device parameters are read from password-protected zipped STD
 * XML files, and each decompressed document is cached by its path. On exit the code sets exit
 * codes from the import mode unless an unhandled dispatcher exception was seen, then closes the
 * USB device and shuts the logger down.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.IO;
using System.Xml;
using System.Reflection;
using System.ComponentModel;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Application.CommonControls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Data.Files.ExtensionDefinition;
using ZalroRo.Service;
using ZalroRo.Service.Common;
using ZalroRo.Common.Config;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Command;
using ZalroRo.Resource.Language;
using ZalroRo.DataEditingSoftware.Views;


namespace ZalroRo.Application.SolviNex
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application, IResourceManager
    {
        // ログの出力に使用するイベントID
        private const int LOG_EVENT_ID = 1040001;

        // 圧縮ファイルのパスワード
        private const string ARCHIVE_PASSWORD = "<archive-password>";

        // Dispatcher.UnhandledExceptionイベントが発生したかどうかを示すフラグ
        private bool hasDispatcherUnhandledException_;

        /// <summary>
        /// ファイル名からSTDファイルパスを取得する。
        /// </summary>
        /// <param name="series">機種</param>
        /// <param name="classfication">分類</param>
        /// <param name="version">バージョン</param>
        /// <param name="function">機能</param>
        /// <returns>ファイルパス</returns>
        private string GetSTDFilePath(string series, string classfication, string version, string function)
        {
            // A null version means the current data version from GlobalVariableSet. LoadStdFile
            // always passes null here, so parameters always come from that version's merged STD
            // folder.
            if (version == null)
            {
                version = GlobalVariableSet.getDataVersion();
            }
            if (function == null)
            {
                // A null function falls back to the automatic function constant, so callers may
                // leave the function unspecified.
                function = ResourceUtility.FUNCTION_AUTO;
            }

            // Builds the information file name for the DRIVER_STD file type from series, function
            // and classification. The result is a file name only, with no directory.
            string fileName = ResourceUtility.GetFileName(
                ResourceUtility.FileName.InformationFileName, series, function,
                ResourceUtility.FileType.DRIVER_STD, classfication, string.Empty, false);

            // Places the file name under the merged STD directory of the chosen version, giving
            // the path that LoadStdFile also uses as its cache key.
            return Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(version),
                fileName);
        }

        /// <summary>
        /// マージされたSTDの内で指定されたパラメータ番号のデバイスパラメータ群を取得する。
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="doc">マージされたSTD</param>
        /// <param name="paramNo">パラメータ番号</param>
        /// <param name="defaultValue">パラメータの値が無い時使用する値</param>
        /// <returns>デバイスパラメータ群</returns>
        private IList<DeviceParameter<T>> ReadDeviceParameters<T>(
            XmlDocument doc, string paramNo, T defaultValue)
        {
            List<DeviceParameter<T>> result = new List<DeviceParameter<T>>();

            // Selects parameter elements under a top-level parameters element whose parameter_no
            // attribute equals paramNo. For example, paramNo "P001" gives
            // "parameters/parameter[@parameter_no='P001']".
            string xpath = string.Format("parameters/parameter[@parameter_no='{0}']",
                paramNo);
            // SelectNodes returns the matches in document order, which is why GetDeviceParameter's
            // list[0] is the first matching element in the file.
            XmlNodeList nodeList = doc.SelectNodes(xpath);

            foreach (XmlNode node in nodeList)
            {
                // Each matching node becomes one DeviceParameter. Duplicate parameter numbers, for
                // example the same number for several devices, each produce their own entry.
                DeviceParameter<T> paramter = XmlNodeToDeviceParameter(node, defaultValue);
                if (paramter != null)
                {
                    result.Add(paramter);
                }
            }

            return result;
        }

        /// <summary>
        /// STD XMLノードをデバイスパラメータに変換する。
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="node">STD XMLノード</param>
        /// <param name="defaultValue">規定値</param>
        /// <returns>デバイスパラメータ</returns>
        private DeviceParameter<T> XmlNodeToDeviceParameter<T>(XmlNode node, T defaultValue)
        {
            XmlAttribute parameterNoAttr = node.Attributes["parameter_no"];
            XmlAttribute deviceNoAttr = node.Attributes["device_no"];
            XmlAttribute minValueAttr = node.Attributes["min_value"];
            XmlAttribute maxValueAttr = node.Attributes["max_value"];
            XmlAttribute valueAttr = node.Attributes["value"];
            XmlAttribute nameAttr = node.Attributes["name"];
            XmlAttribute initValueAttr = node.Attributes["init_value"];
            XmlAttribute hiddenAttr = node.Attributes["hidden"];
            XmlAttribute editableAttr = node.Attributes["editable"];
            XmlAttribute groupAttr = node.Attributes["group"];
            XmlAttribute reflectionAttr = node.Attributes["reflection"];
            XmlAttribute valueTypeAttr = node.Attributes["value_type"];
            XmlAttribute unitAttr = node.Attributes["unit"];
            XmlAttribute candidateValueAttr = node.Attributes["candidate_value"];
            XmlAttribute candidateAttr = node.Attributes["candidate"];

            // Any missing attribute falls back to a default: text fields get an empty string,
            // typed value fields get the caller's defaultValue, and numeric flags get 0. For
            // example, hidden="1" converts to 1, so IsHidden is true, while hidden="yes" fails
            // conversion, becomes 0 and gives false. Only Name and the candidate captions go
            // through translation.
            DeviceParameter<T> param = new DeviceParameter<T>()
            {
                ParameterNo = GetParameterAttribute(parameterNoAttr, string.Empty),
                DeviceNo = GetParameterAttribute(deviceNoAttr, string.Empty),
                MinValue = GetParameterAttribute(minValueAttr, defaultValue),
                MaxValue = GetParameterAttribute(maxValueAttr, defaultValue),
                Value = GetParameterAttribute(valueAttr, defaultValue),
                Name = GetParameterAttribute(nameAttr, string.Empty, true),
                InitValue = GetParameterAttribute(initValueAttr, defaultValue),
                IsHidden = GetParameterAttribute(hiddenAttr, 0) != 0,
                IsEditable = GetParameterAttribute(editableAttr, 0) != 0,
                Group = GetParameterAttribute(groupAttr, 0),
                Reflection = GetParameterAttribute(reflectionAttr, 0),
                ValueType = GetParameterAttribute(valueTypeAttr, string.Empty),
                Unit = GetParameterAttribute(unitAttr, string.Empty),
                CandidateValue = GetParameterAttributeList(candidateValueAttr, defaultValue, false, '|'),
                CandidateCaption = GetParameterAttributeList(candidateAttr, string.Empty, true, '|')
            };

            // 候補値の配列の大きさと名称の配列の大きさを合わせる
            while (param.CandidateCaption.Count < param.CandidateValue.Count)
            {
                // Pads the captions so each candidate value has a caption at the same index. For
                // example, candidate_value="0|1|2" with candidate="Off|On" gives captions Off, On
                // and "". Extra captions beyond the value count are left as they are.
                param.CandidateCaption.Add(string.Empty);
            }

            return param;
        }

        /// <summary>
        /// The string-typed fields bind to this non-generic overload instead of the generic one, so
        /// their raw text is used without any type conversion.
        /// </summary>
        private string GetParameterAttribute(XmlAttribute attr, string defaultValue, bool translate = false)
        {
            if (attr == null || attr.Value == null)
            {
                return defaultValue;
            }
            // Translation happens only when requested, so codes and numbers are never passed
            // through the language table.
            return translate ? LanguageXmlSettings.getTranslatedValue(attr.Value) : attr.Value;
        }

        /// <summary>
        /// A missing attribute returns defaultValue directly. Conversion is attempted only when the
        /// attribute is present.
        /// </summary>
        private T GetParameterAttribute<T>(XmlAttribute attr, T defaultValue)
        {
            if (attr == null || attr.Value == null)
            {
                return defaultValue;
            }

            return ToParameterValue<T>(attr.Value, defaultValue);
        }

        /// <summary>
        /// Splits one attribute into several typed values. For example, "10|20|x" with T=int and
        /// default 0 gives 10, 20 and 0, because the unparsable piece falls back to the default.
        /// </summary>
        private List<T> GetParameterAttributeList<T>(XmlAttribute attr, T defaultValue, bool translate = false, params char[] separator)
        {
            string value = GetParameterAttribute(attr, string.Empty, translate);
            List<T> result = new List<T>();

            // A missing or empty attribute yields an empty list, not a list with one default
            // entry. The caption padding loop relies on these counts.
            if (string.IsNullOrEmpty(value))
            {
                return result;
            }

            string[] splited = value.Split(separator);

            foreach (string item in splited)
            {
                result.Add(ToParameterValue(item, defaultValue));
            }

            return result;
        }

        /// <summary>
        /// 文字列の値をTの想定値へ変換する。
        /// </summary>
        /// <typeparam name="T">変換後の型</typeparam>
        /// <param name="text">変換対象の文字列</param>
        /// <returns>変換後の値</returns>
        private T ToParameterValue<T>(string text, T defaultValue)
        {
            try
            {
                // TypeDescriptor picks the converter registered for T, and the invariant-string
                // call parses with the invariant culture, so "1.5" reads as one and a half
                // whatever the UI culture is.
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                return (T)converter.ConvertFromInvariantString(text);
            }
            catch
            {
                // Any conversion failure, whether malformed text or a type with no usable
                // converter, silently yields defaultValue instead of throwing to the caller.
                return defaultValue;
            }
        }

        /// <summary>
        /// STDファイルを読み込む。
        /// </summary>
        /// <param name="series">機種</param>
        /// <param name="classfication">分類</param>
        /// <param name="function">機能</param>
        /// <returns>STDファイル</returns>
        private XmlDocument LoadStdFile(string series, string classfication, string function)
        {
            // The cache key is the full computed path, so the same series, classification and
            // function always map to one cached document.
            string info_path = GetSTDFilePath(series, classfication, null, function);

            XmlDocument xdoc = null;
            // Only successful loads are stored. A missing or corrupt file is decompressed again on
            // every request.
            if (deviceParamXmlDocs_.ContainsKey(info_path))
            {
                xdoc = deviceParamXmlDocs_[info_path];
            }
            else
            {
                try
                {
                    xdoc = new XmlDocument();
                    // Decompresses the zipped STD file with the archive password straight into an
                    // XmlDocument.
                    xdoc = ArchiverUtility.DecompressZipToXml(info_path, ARCHIVE_PASSWORD);
                    deviceParamXmlDocs_.Add(info_path, xdoc);
                }
                catch (System.Exception)
                {
                    // Any load error becomes null. Both GetDeviceParameter methods turn null into
                    // a default result instead of an exception.
                    return null;
                }
            }
            return xdoc;
        }


        #region IResourceManager メンバ

        string IResourceManager.DeviceXmlPath
        {
            // All five device-related path properties build their paths the same way through
            // GetDeviceInformationPath, using MODEL_TYPE_ALL and differing only in the file type
            // requested.
            get { return GetDeviceInformationPath(ResourceUtility.FileType.DeviceInformationFile_DeviceInformation, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.MotorXmlPath
        {
            get { return GetDeviceInformationPath(ResourceUtility.FileType.DeviceInformationFile_MotorInformation, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.Encoder1XmlPath
        {
            get { return GetDeviceInformationPath(ResourceUtility.FileType.DeviceInformationFile_ScaleEncoder1, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.Encoder2XmlPath
        {
            get { return GetDeviceInformationPath(ResourceUtility.FileType.DeviceInformationFile_ScaleEncoder2, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.MagneticPoleSensorXmlPath
        {
            get { return GetDeviceInformationPath(ResourceUtility.FileType.DeviceInformationFile_MagneticPoleSensor, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.SelectDeviceVisibilityPath
        {
            get 
            {
                // The visibility settings come from a CSV config file in the common data folder,
                // named for all models, functions and motor classes.
                string filePath = GlobalVariableSet.getCommonDataRelativePath();
                string fileName = ResourceUtility.GetFileName(
                    ResourceUtility.FileName.ConfigFileName, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL,
                    ResourceUtility.FileType.CONFIG_csv, ResourceUtility.MOTORCLS_ALL, string.Empty, true);
                
                return Path.Combine(filePath, fileName);
            }       
        }

        string IResourceManager.SelectDeviceWindowSettingPath
        {
            get 
            { 
                // This path uses the COMMON_DATA_PATH field as its directory, unlike the other
                // properties, which call getCommonDataRelativePath.
                string filePath = GlobalVariableSet.COMMON_DATA_PATH;
                string fileName = ResourceUtility.GetFileName(
                    ResourceUtility.FileName.InformationFileName, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL,
                    ResourceUtility.FileType.Setting, ResourceUtility.MOTORCLS_ALL, string.Empty, true);
                
                return Path.Combine(filePath, fileName); 
            }
        }

        string IResourceManager.DeviceAddressXmlPath
        {
            get
            {
                string directory = GlobalVariableSet.getCommonDataRelativePath();
                // The name comes from ExtensionManager using fixed literal arguments and series
                // "VPV". Startup initializes ExtensionManager before InitService hands this object
                // to the services.
                string fileName = ExtensionManager.GetFileName(
                    ExtensionManager.FileTypes.STD_DirveIF,
                    "VPV",
                    "STD_DeviceInformationLoadDeviceInformation",
                    "ALL",
                    "ALL",
                    string.Empty);

                return Path.Combine(directory, fileName);
            }
        }

        string IResourceManager.ImageDir
        {
            get
            {
                string info_path = GlobalVariableSet.getImageRelativePath();
                // The image folder is resolved against the directory of the executing assembly, so
                // it does not depend on the process working directory.
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), info_path);
            }
        }

        DeviceParameter<T> IResourceManager.GetDeviceParameter<T>(string paramNo, string series, string classfication, string function, T defaultValue)
        {
            // Loads or reuses the cached STD document for the requested series, classification and
            // function, always using the current data version.
            XmlDocument doc = LoadStdFile(series, classfication, function);

            if (doc == null)
            {
                // When no file can be loaded, the result carries only ParameterNo and Value, set
                // to defaultValue. Its other properties keep their type defaults, and the
                // candidate lists are whatever DeviceParameter's own initializer provides.
                return new DeviceParameter<T>() { ParameterNo = paramNo, Value = defaultValue };
            }

            IList<DeviceParameter<T>> list = ReadDeviceParameters(doc, paramNo, defaultValue);

            if (list.Count == 0)
            {
                return new DeviceParameter<T>() { ParameterNo = paramNo, Value = defaultValue };
            }

            // When several elements share the parameter number, only the first in document order
            // is returned.
            return list[0];
        }

        IList<DeviceParameter<T>> IResourceManager.GetDeviceParameters<T>(string paramNo, string series, string classfication, string function, T defaultValue)
        {
            XmlDocument doc = LoadStdFile(series, classfication, function);

            if (doc == null)
            {
                // Callers get an empty list, never null, when the STD file cannot be loaded.
                return new List<DeviceParameter<T>>(0);
            }

            return ReadDeviceParameters(doc, paramNo, defaultValue);
        }

        string IResourceManager.TranslateString(string src)
        {
            // Translation is delegated to the language settings, the same lookup used for
            // parameter names and captions.
            return LanguageXmlSettings.getTranslatedValue(src);
        }

        #endregion

        /// <summary>
        /// Gets the device information path.
        /// </summary>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="modelType">Type of the model.</param>
        /// <returns>Information file path.</returns>
        private string GetDeviceInformationPath(ResourceUtility.FileType fileType, string modelType)
        {
            // Device information files sit in the common data folder under a name built for all
            // functions and motor classes.
            string filePath = GlobalVariableSet.getCommonDataRelativePath();
            string fileName = ResourceUtility.GetFileName(
                ResourceUtility.FileName.InformationFileName, modelType, ResourceUtility.FUNCTION_ALL,
                fileType, ResourceUtility.MOTORCLS_ALL, string.Empty, true);
            
            return Path.Combine(filePath, fileName);
        }

        /// <summary>
        /// デバイス情報STDのキャッシュ
        /// キー     : ファイルパス文字列
        /// バリュー : デバイス情報STDのXmlDocument
        /// </summary>
        private Dictionary<string, XmlDocument> deviceParamXmlDocs_ = new Dictionary<string, XmlDocument>();

        public App()
        {
            // 設定の初期化
            Settings.Initialize(ZalroRo.Application.SolviNex.Properties.Settings.Default);
            // Settings.Initialize must come first, because initConfig reads and writes Settings
            // during initApplication.
            initApplication();
            // The data-editing log is initialized only after settings and globals are ready.
            DataEditSoftLog log = DataEditSoftLog.Instance;
            log.InitializeLog();
        }

        private void initApplication()
        {
            // アセンブリ情報取得
            Assembly assembly = Assembly.GetEntryAssembly();
            AssemblyName assemblyName = assembly.GetName();
            Version ver = assemblyName.Version;
            GlobalVariableSet global = GlobalVariableSet.Instance;
            global.SetValue(GlobalVariableSet.GlobalKeys.APP_VERSION, ver.ToString());

            // アプリケーション設定の初期化
            initConfig();

            // データの初期化
            initData();
        }

        /// <summary>
        /// アプリケーション設定ファイルを初期化する
        /// </summary>
        private void initConfig()
        {
            // currentdirectory is reset when the setting is absent or holds an empty string.
            bool initCD = false;
            if (!Settings.ContainsName("currentdirectory"))
            {
                initCD = true;
            }
            else
            {
                // 設定ファイルの値を設定
                string currentDirectory = Settings.GetValue("currentdirectory").ToString();
                if (currentDirectory.Length == 0)
                {
                    initCD = true;
                }
            }
            if (initCD)
            {
                // The default working folder becomes the user's Personal (documents) folder.
                Settings.SetValue("currentdirectory", System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), true);
            }
        }

        private void initData()
        {
            GlobalVariableSet global = GlobalVariableSet.Instance;
            // Seeds RETRY_BUSINESSKEY with "none" so the value exists before any screen reads it.
            global.SetValue(GlobalVariableSet.GlobalKeys.RETRY_BUSINESSKEY, "none");
        }

        private bool InitService()
        {
            string version = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.TARGET_XML_VERSION) as string;
            string info_path = GlobalVariableSet.getMergedSTDRelativePath(version);

            bool result = true;
            try
            {
                // 初期化情報
                CommonServiceInitInfo InitInfo = new CommonServiceInitInfo()
                {
                    ImageDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath()),
                    ResourceManager = this
                };
                // Passing this App as ResourceManager lets the common services call back into the
                // IResourceManager members here for paths, parameters and translations.
                CommonServiceFactory.Initialize(InitInfo);
            }
            catch (ZalroRo.Service.ServiceException ne)
            {
                // A ServiceException carries a message key and arguments. The key is looked up in
                // the language table and formatted with those arguments.
                string messageText = string.Format(LanguageXmlSettings.getValue(ne.MessageKey), ne.MessageArgs);
                MessageBox.Show(messageText, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
                // Shutdown is requested and false is returned, so Application_Startup stops before
                // the splash window.
                Shutdown();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
                Shutdown();
            }

            CommonControl.CreateInstance();
            return result;
        }

        // アプリケーション起動時
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            // The logger is set up before anything else so that later startup failures can be
            // logged.
            Logger.Initialize("MainTraceSource");
            Logger.Information(1, "Application started.");

            try
            {
                // 表示言語切り替えスイッチ
                bool resumeModeSwitch = false;

                // インポートモード(複数の入力がある場合、最後のものを使用)
                ImportModes _iportMode = ImportModes.None;

                //コマンドライン起動のスイッチ項目をチェック
                foreach (string arg in e.Args)
                {
                    // Switches are matched exactly and case-sensitively, and unknown arguments are
                    // ignored. When several import switches are given, the last one wins: "/IMPORT
                    // /MODEL_IMPORT" ends as Minimum.
                    switch (arg)
                    {
                        case "/SWITCH_LANG":
                        resumeModeSwitch = true;
                        break;
                    case "/IMPORT":
                        _iportMode = ImportModes.All;
                        break;
                    case "/MODEL_IMPORT":
                        _iportMode = ImportModes.Minimum;
                        break;
                    }
                }


                bool langFilesUseDefault;
                // Language data must load before resources, because InitializeResources reads the
                // current language from LanguageResource.
                if (!InitializeLanguageResource(out langFilesUseDefault))
                {
                    return;
                }
                bool resourcesUseDefault;
                // Loads styles and words. The out flag reports whether the default language had to
                // be used.
                if (!InitializeResources(out resourcesUseDefault))
                {
                    return;
                }

                // Global
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.BATCHIMPORTMODE, _iportMode);

                // アプリケーション起動定義チェック
                Assembly assemble = Assembly.GetEntryAssembly();
                // The expected config file is the executable path plus ".config", for example
                // "App.exe" becomes "App.exe.config". Startup stops if that file is absent.
                string ext = assemble.Location;

                ext += ".config";
                FileInfo fo = new FileInfo(ext);
                if (!fo.Exists)
                {
                    MessageBox.Show(LanguageXmlSettings.getValue("applicationStructureFileError") + "\r\n ( " + ext + " )", "", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Shutdown();
                    return;
                }

                // マージXML関連
                ManageXml mg = new ManageXml();
                // Series is fixed to "VPV", and the target XML version is set to the latest merged
                // version. InitService reads that version later.
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.MG_FILENAME_SERIES, "VPV");
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.SERIES, "VPV");
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.TARGET_XML_VERSION, ManageXml.getLatestVersion());
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.COMMENT, string.Empty);

                // 原点設定
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.COORDINATEUNIT_LINER, "mm");
                // Coordinate defaults for both linear and rotary axes are "mm", a value of "0" and
                // a resolution of "0.01".
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.COORDINATEVALUE_LINER, "0");
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.COORDINATERESOLUTION_LINER, "0.01");
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.COORDINATEUNIT_ROTARY, "mm");
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.COORDINATEVALUE_ROTARY, "0");
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.COORDINATERESOLUTION_ROTARY, "0.01");
                // ABSDataCheckValid is 1 when the setting is missing or empty, or equals "true" in
                // any letter case. Any other text gives 0.
                if (Settings.ContainsName("AbsDataCheckValid"))
                {
                    string mode = (string)Settings.GetValue("AbsDataCheckValid");
                    if (string.IsNullOrEmpty(mode))
                    {
                        GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ABSDataCheckValid, 1);
                    }
                    else
                    {
                        if (mode.ToLower() == "true")
                        {
                            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ABSDataCheckValid, 1);
                        }
                        else
                        {
                            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ABSDataCheckValid, 0);
                        }
                    }
                }
                else
                {
                    GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ABSDataCheckValid, 1);
                }

                // ファクトリーモード
                string factoryMode = Settings.GetValue("FactoryMode").ToString();
                // Factory mode is enabled only when the FactoryMode setting exactly equals this
                // literal, with case mattering.
                if (factoryMode == "Mrrrreeeooow")
                {
                    // ファクトリー専用モード取得
                    SoftManage.SetFactoryMode(true);
                }

                // 拡張子マッチリスト取得
                if (!InitializeExtensionManager())
                {
                    return;
                }

                // 各管理部初期化
                if (!InitService())
                {
                    return;
                }
       

                // 表示言語を設定から取得(起動時には確実に保存している値を使用する)
                string registCulture = Settings.GetValue("CurrentCulture") as string;
                // The switch message key comes from the current language. When it is empty, no
                // prompt is shown even with /SWITCH_LANG.
                string switchMessageKey = LanguageResource.Instance.CurrentLanguage.SwitchLanguageMessageKey;

                // 表示言語の選択
                if (((resumeModeSwitch == true) || (string.IsNullOrEmpty(registCulture))) && !string.IsNullOrEmpty(switchMessageKey))
                {
                    // '/SWITCH_LANG' が指定された。または表示言語が保存されていないなら言語切り替えのメッセージを表示。
                    MessageBox.Show(
                        LanguageXmlSettings.getTranslatedValue(switchMessageKey),
                        LanguageXmlSettings.SOFTWARE_NAME,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                else if (langFilesUseDefault || resourcesUseDefault)
                {
                    // At most one startup message appears. The fallback warning is shown only when
                    // the switch prompt was not.
                    MessageBox.Show(
                        LanguageXmlSettings.getValue("displayDefaultLanguageMessage"),
                        LanguageXmlSettings.SOFTWARE_NAME,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }

                SplashWindow jumpWindow = new SplashWindow();

                // Startup awaits the app ID check without blocking the dispatcher. Because the
                // await is inside the try, exceptions from it reach the catch below.
                bool checkResult = await jumpWindow.CheckAppID();

                if (!checkResult) 
                {
                    string errMsg = LanguageXmlSettings.getTranslatedValue("_@_Cloud_Msg_CheckAppIDFailed");
                    MessageBox.Show(errMsg, "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    this.Shutdown();
                    return;
                }

                // Settings are applied to the splash window before it is shown.
                jumpWindow.InitSetting();

                jumpWindow.Show();
            }
            catch (Exception ex)
            {
                // Startup errors are logged and shown, and the application shuts down here.
                SaveLog.AddLogInfo("Application_Startup", "", "",ex.Message);
                // The error is recorded with SaveLog first, then shown, and the application shuts
                // down.
                MessageBox.Show(ex.Message, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Shutdown();
            }
        }

        bool InitializeLanguageResource(out bool usesDefaultForError)
        {
            // Cleared first so the out value is defined even when Initialize throws.
            usesDefaultForError = false;

            try
            {
                LanguageResource.Initialize(
                    GlobalVariableSet.COMMON_DATA_PATH, out usesDefaultForError);
            }
            catch (ZalroRo.SystemCommon.ZalroRoException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                // The raw message key is shown as text, because the language data may not have
                // loaded yet.
                MessageBox.Show(ex.MessageKey);
                this.Shutdown();
                return false;
            }
            return true;
        }

        bool InitializeResources(out bool usesDefaultForError)
        {
            usesDefaultForError = false;

            //使用する言語を設定ファイルから設定
            LanguageResource resource = LanguageResource.Instance;
            // A fresh dictionary replaces this.Resources entirely at the end, so any resources set
            // before that point are discarded.
            ResourceDictionary newResourceDictionary = new ResourceDictionary();

            if (!LoadStylesFile(ref newResourceDictionary, out usesDefaultForError))
            {
                MessageBox.Show("Style file not found!");
                this.Shutdown();
                return false;
            }

            if (usesDefaultForError)
            {
                try
                {
                    // Styles came from the default language, so the language is switched to the
                    // default too and the words file loaded below matches the styles.
                    resource.SwtichLanguage(resource.DefaultLanguage);
                    usesDefaultForError = true;
                }
                catch (ZalroRo.SystemCommon.ZalroRoException ex)
                {
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    MessageBox.Show(ex.MessageKey);
                    this.Shutdown();
                    return false;
                }
            }

            XmlDataProvider xdp = new XmlDataProvider();
            // The current language's words file is decompressed and exposed under the resource key
            // "Strings", with XPath rooted at the strings element.
            xdp.Document = ArchiverUtility.DecompressZipToXml(
                resource.CurrentLanguage.WordsFilePath, ARCHIVE_PASSWORD);
            xdp.XPath = "strings";
            newResourceDictionary.Add("Strings", xdp);

            this.Resources = newResourceDictionary;
            // The refresh is queued at ApplicationIdle priority, so it runs after pending
            // dispatcher work once the new dictionary is in place.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                xdp.Refresh();
            }),
            System.Windows.Threading.DispatcherPriority.ApplicationIdle);

            return true;
        }

        /// <summary>
        /// Tries the current language first and, if that differs from the default, the default
        /// language next. It fails only when no attempt loads.
        /// </summary>
        bool LoadStylesFile(ref ResourceDictionary resDic, out bool usesDefaultForError)
        {
            usesDefaultForError = false;

            LanguageResource resource = LanguageResource.Instance;
            Language currentLanguage = resource.CurrentLanguage;
            Language defaultLanguage = resource.DefaultLanguage;

            // 現在の言語を適用して Styles.xaml を読む
            if (LoadStylesFile(resource.CurrentLanguage, ref resDic))
            {

                return true;
            }

            // 失敗した場合は、現在の言語が規定の言語か調べる
            if (currentLanguage == defaultLanguage)
            {
                // 規定の言語なので読み込み失敗
                return false;
            }

            // 規定の言語を適用して再度 Styles.xaml を読む
            if (LoadStylesFile(defaultLanguage, ref resDic))
            {
                // 規定の言語で読み込み成功
                usesDefaultForError = true;
            }
            else
            {
                // 言語が規定の言語でも読めないので読み込み失敗
                return false;
            }

            return true;
        }

        bool LoadStylesFile(Language language, ref ResourceDictionary resDic)
        {
            try
            {
                string stylesFileRelativePath = Path.Combine(
                    GlobalVariableSet.getCommonDataRelativePath(),
                    language.ResourceName,
                    "Styles.xaml");

                // Styles.xaml lives in a per-language folder named by ResourceName under the
                // common data folder and is decompressed into memory before parsing.
                using (MemoryStream ms = new MemoryStream(ArchiverUtility.DecompressZipToByte(stylesFileRelativePath, ARCHIVE_PASSWORD)))
                {
                    System.Windows.Markup.XamlReader xr = new System.Windows.Markup.XamlReader();
                    // The loaded root is cast with as, so resDic receives the parsed dictionary
                    // that InitializeResources then extends.
                    resDic = xr.LoadAsync(ms) as ResourceDictionary;
                }
            }
            catch (Exception ex)
            {
                // Any error, including a missing archive or bad XAML, is logged and reported as
                // false so the caller can fall back.
                Logger.ErrorException(LOG_EVENT_ID, ex);
                return false;
            }

            return true;
        }

        System.Uri CreateResourcesUri(params string[] paths)
        {
            string resourcesDirectory = GlobalVariableSet.getCommonDataRelativePath();

            string path = Path.Combine(resourcesDirectory, Path.Combine(paths));
            string uri = string.Format("pack://siteoforigin:,,,/{0}", path.Replace(Path.DirectorySeparatorChar, '/'));

            return new System.Uri(uri, UriKind.Absolute);
        }

        #region 起動時初期化処理

        /// <summary>
        /// 拡張子マネージャを初期化し設定に反映する。
        /// </summary>
        private bool InitializeExtensionManager()
        {
            try
            {
                // Loads the extension definitions that ExtensionManager.GetFileName uses for names
                // like the device address file.
                ExtensionManager.Initialize();
            }
            catch (ZalroRoException ne)
            {
                // Only this message key stops startup. A ZalroRoException with any other key is
                // caught, and the method still returns true.
                if (ne.MessageKey == "commonOpenFileErrorWithFilePath")
                {
                    MessageBox.Show(ne.Message, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    Shutdown();
                    return false;
                }
            }
            catch (System.Exception e)
            {
                // Any other exception type shows its message and stops startup.
                MessageBox.Show(e.Message, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return false;
            }
            return true;
        }

        #endregion

        // アプリケーション終了時
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // アプリケーションが終了させられたメッセージが表示された場合、
            // または、Dispatcher.UnhandledExceptionイベントが発生した場合はフラグを設定しない。
            // ログの出力が完了していない可能性を考慮。
            if (hasDispatcherUnhandledException_ == false)
            {
                // 終了情報を設定。

                GlobalVariableSet global = GlobalVariableSet.Instance;
                // The import mode is read as a nullable, so a missing or different-typed value is
                // null and matches no branch below.
                ImportModes? iportMode = global.GetValue(GlobalVariableSet.GlobalKeys.BATCHIMPORTMODE) as ImportModes?;

                if (iportMode == ImportModes.SingleAxis)
                {
                    // SingleAxis always gives exit code 20000. The branches below test only All
                    // and Minimum, so they never overwrite it.
                    e.ApplicationExitCode = 20000;
                }

                bool? CanShowDialogAtStart = global.GetValue(GlobalVariableSet.GlobalKeys.CANSHOWDIALOG_ATSTART) as bool?;
                // When CANSHOWDIALOG_ATSTART is true, All gives 20010 and Minimum gives 20011.
                // Otherwise the exit code is left unchanged.
                if (CanShowDialogAtStart == true)
                {
                    // すべてインポートのとき20010
                    if (iportMode == ImportModes.All)
                    {
                        e.ApplicationExitCode = 20010;
                    }
                    // 機種インポートのとき20011
                    else if (iportMode == ImportModes.Minimum)
                    {
                        e.ApplicationExitCode = 20011;
                    }
                }
            }

            try
            {
                Usb.Usb deviceControlManager = Usb.Usb.GetUsbObjet();
                // The USB device is closed on every exit, even after an unhandled exception.
                // Errors are only logged, so the logger shutdown below still runs.
                deviceControlManager.CloseDevice();
            }
            catch (System.Exception except)
            {
                Logger.ErrorException(LOG_EVENT_ID, except);
            }

            Logger.Information(2, "Application ended.");
            // The logger is uninitialized last, after the final "Application ended." entry has
            // been written.
            ZalroRo.Common.Utility.Logger.Uninitialize();
        }

        private void Application_DispatcherUnhandledException(object sender,
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // 想定外のエラーをログに出力し、アプリケーションを終了。
            Logger.FatalException(3, e.Exception);
            // Marking the exception handled stops WPF's default crash behaviour, so shutdown goes
            // through the normal Exit handler.
            e.Handled = true;

            // Dispatcher.UnhandledExceptionイベントを受け取ったことを記憶しておく。
            hasDispatcherUnhandledException_ = true;

            // The flag is set before Shutdown, so Application_Exit skips setting exit codes but
            // still closes the device and the log.
            Shutdown();
        }
    }
}
