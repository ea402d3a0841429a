/*
 * Starts the WPF application, and serves as the resource manager that the Vph service calls back
 * into. The constructor loads settings, records the entry assembly version, gives the current
 * directory a default and clears the current file name. Application_Startup then runs in a fixed
 * order: it reads the command-line switches, loads the language, styles and strings (falling back
 * to the default language), checks the .config file and seeds global values. Next it initializes
 * the extension manager and the service, and at the end shows the splash window; any failed step
 * shuts down and returns. Application_Exit turns the import state into an exit code, closes the
 * USB device and stops logging. The IResourceManager members build data-file paths and read device
 * parameters from merged STD XML documents that are cached by path.
 */
namespace ZalroRo.Application.SolviNex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.IO;
    using ZalroRo.Application.Data;
    using ZalroRo.Application.Windows;
    using ZalroRo.Application.Xml;
    using ZalroRo.Common.Config;
    using ZalroRo.Common.Utility;
    using ZalroRo.Resource.Language;
    using ZalroRo.Service;
    using ZalroRo.SystemCommon;
    using ZalroRo.Application.Usb;
    using System.Xml;

    using vph = ZalroRo.Service.Vph;
    using ZalroRo.Application.VphControls;
    using ZalroRo.DataEditingSoftware.Views;
    using ZalroRo.Application.Data.Files.ExtensionDefinition;
    using ZalroRo.Application.Merge;

    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application, IResourceManager
    {
        /// <summary>
        /// ロギング用のイベント ID。
        /// </summary>
        const int LOG_EVENT_ID = 1040001;

        /// <summary>
        /// 未処理例外が発生したかどうか
        /// </summary>
        private bool hasDispatcherUnhandledException_;

        /// <summary>
        /// XMLドキュメントキャッシュ
        /// </summary>
        private Dictionary<string, XmlDocument> deviceParamXmlDocs_ = new Dictionary<string, XmlDocument>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public App()
        {
            // Settings must be initialized before initApplication, because initConfig reads and
            // writes it; logging is set up only after the globals exist.
            Settings.Initialize(global::ZalroRo.Application.SolviNex.Properties.Settings.Default);
            initApplication();
            DataEditSoftLog log = DataEditSoftLog.Instance;
            log.InitializeLog();
        }

        /// <summary>
        /// アプリケーションを初期化する。
        /// </summary>
        private void initApplication()
        {
            // The entry assembly's version is stored as a dotted string under ApplicationVersion;
            // later steps read it from GlobalVariableSet rather than from reflection.
            Assembly assembly = Assembly.GetEntryAssembly();
            AssemblyName assemblyName = assembly.GetName();
            Version version = assemblyName.Version;
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ApplicationVersion, version.ToString());
            // initConfig and initData write only to Settings and GlobalVariableSet.
            initConfig();
            initData();
        }

        /// <summary>
        /// 設定を初期化する。
        /// </summary>
        private void initConfig()
        {
            // The default applies both when the key is absent and when its value is an empty
            // string. In either case the value becomes the user's Personal (documents) folder.
            bool needsDefault = false;
            if (!Settings.ContainsName("currentdirectory"))
            {
                needsDefault = true;
            }
            else
            {
                string currentDirectory = Settings.GetValue("currentdirectory").ToString();
                if (currentDirectory.Length == 0)
                {
                    needsDefault = true;
                }
            }
            if (needsDefault)
            {
                Settings.SetValue("currentdirectory", Environment.GetFolderPath(Environment.SpecialFolder.Personal), true);
            }
        }

        /// <summary>
        /// データを初期化する。
        /// </summary>
        private void initData()
        {
            GlobalVariableSet globals = GlobalVariableSet.Instance;
            // "none" is the placeholder file name until a file is opened.
            globals.SetValue(GlobalVariableSet.GlobalKeys.CurrentFileName, "none");
        }

        /// <summary>
        /// サービスを初期化する。
        /// </summary>
        /// <returns>true: 正常終了 / false: 異常終了</returns>
        private bool InitService()
        {
            // DataVersion is set in Application_Startup from ManageXml.getLatestVersion before
            // this method is called, so the version used here is the latest one found.
            string version = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.DataVersion) as string;
            GlobalVariableSet.getMergedSTDRelativePath(version);
            bool result = true;
            try
            {
                vph.VphServiceInitInfo initInfo = new vph.VphServiceInitInfo();
                // The image folder is the executing assembly's folder combined with the image
                // relative path. This is the same value that IResourceManager.ImageDir returns.
                initInfo.ImageDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath());
                // Passing this lets the service call back into the IResourceManager members below
                // for file paths, device parameters and translations.
                initInfo.ResourceManager = this;
                vph.VphServiceFactory.Initialize(initInfo);
            }
            catch (ServiceException ex)
            {
                // ServiceException carries a message key and arguments. The key is translated
                // first and then formatted, so a translated template "{0} failed" with argument
                // "X" becomes "X failed".
                string message = string.Format(LanguageXmlSettings.getValue(ex.MessageKey), ex.MessageArgs);
                string title = LanguageXmlSettings.getValue("commonDialogTitle");
                MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
                // Shutdown only queues the end of the application. The false result is what makes
                // Application_Startup stop before the splash window.
                Shutdown();
            }
            catch (Exception ex)
            {
                string title = LanguageXmlSettings.getValue("commonDialogTitle");
                MessageBox.Show(ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
                Shutdown();
            }
            VphControl.CreateInstance();
            return result;
        }

        /// <summary>
        /// アプリケーション開始時の処理
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The logger starts first, so each later failure in startup can be written under
            // LOG_EVENT_ID.
            Logger.Initialize("MainTraceSource");
            Logger.Information(1, "Application started.");

            // コマンドライン引数を解析する
            bool switchLanguage = false;
            ImportModes importMode = ImportModes.None;
            // Switches are matched exactly and are case-sensitive, and unknown arguments are
            // ignored. If both import switches are given, the later one wins: "/MODEL_IMPORT
            // /IMPORT" gives Import.
            foreach (string arg in e.Args)
            {
                switch (arg)
                {
                    case "/IMPORT":
                        importMode = ImportModes.Import;
                        break;
                    case "/MODEL_IMPORT":
                        importMode = ImportModes.ModelImport;
                        break;
                    case "/SWITCH_LANG":
                        switchLanguage = true;
                        break;
                }
            }

            bool languageDefaulted;
            // The language resource must load before InitializeResources, which reads
            // LanguageResource.Instance. Each out flag records a fallback to the default language
            // and is used at the end to choose the dialog.
            if (!InitializeLanguageResource(out languageDefaulted))
            {
                return;
            }

            bool resourcesDefaulted;
            if (!InitializeResources(out resourcesDefaulted))
            {
                return;
            }

            // The import mode is stored globally so that Application_Exit can turn it into an exit
            // code.
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ImportMode, importMode);

            // 構成ファイルの存在を確認する
            string configPath = Assembly.GetEntryAssembly().Location;
            // The expected configuration file sits next to the executable, with ".config" appended
            // to its full name, e.g. App.exe gives App.exe.config.
            configPath += ".config";
            FileInfo configFile = new FileInfo(configPath);
            if (!configFile.Exists)
            {
                // The message is followed by the missing path on its own line, and the dialog has
                // an empty title.
                MessageBox.Show(LanguageXmlSettings.getValue("applicationStructureFileError") + "\r\n ( " + configPath + " )", "", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }

            // The instance is not kept. It is created before the static getLatestVersion call
            // below.
            new ManageXml();
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.SeriesName, LanguageXmlSettings.getValue("settings.xxmci_series_VPH"));
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.Series, "VPH");
            // This is the version later read by InitService.
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.DataVersion, ManageXml.getLatestVersion());
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ModelName, "");
            // Both user unit slots start the same way: unit "mm", type "0" and resolution "0.01".
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.UserUnit1, "mm");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.UserUnitType1, "0");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.UserUnitResolution1, "0.01");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.UserUnit2, "mm");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.UserUnitType2, "0");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.UserUnitResolution2, "0.01");

            // ABSデータチェックの有効/無効を設定する
            int absDataCheckValid = 1;
            // The check defaults to enabled (1). Only a non-empty value other than "true",
            // compared case-insensitively via ToLower, disables it: "False" gives 0, "TRUE" gives
            // 1, and an empty value gives 1.
            if (Settings.ContainsName("AbsDataCheckValid"))
            {
                string valid = (string)Settings.GetValue("AbsDataCheckValid");
                if (!string.IsNullOrEmpty(valid) && valid.ToLower() != "true")
                {
                    absDataCheckValid = 0;
                }
            }
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.AbsDataCheckValid, absDataCheckValid);

            // The extension manager initializes before the services, and both may call Shutdown.
            // Shutdown does not stop this method, so a false result ends the start here.
            if (!InitializeExtensionManager())
            {
                // Returning here leaves startup with Shutdown already queued by the failing
                // method.
                return;
            }
            if (!InitService())
            {
                return;
            }

            // The language notice is shown when /SWITCH_LANG was passed or no CurrentCulture is
            // saved, but only if the current language defines a message key. Otherwise a warning
            // is shown if either init step fell back to the default language. At most one of the
            // two dialogs appears.
            string culture = Settings.GetValue("CurrentCulture") as string;
            string switchMessageKey = LanguageResource.Instance.CurrentLanguage.SwitchLanguageMessageKey;
            if ((switchLanguage || string.IsNullOrEmpty(culture)) && !string.IsNullOrEmpty(switchMessageKey))
            {
                MessageBox.Show(LanguageXmlSettings.getTranslatedValue(switchMessageKey), LanguageXmlSettings.getValue("commonDialogTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else if (languageDefaulted || resourcesDefaulted)
            {
                MessageBox.Show(LanguageXmlSettings.getValue("displayDefaultLanguageMessage"), LanguageXmlSettings.getValue("commonDialogTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // The splash window is the last step, so it is reached only when every check above has
            // passed.
            SplashWindow splash = new SplashWindow();
            splash.Show();
        }

        /// <summary>
        /// 言語リソースを初期化する。
        /// </summary>
        /// <param name="usesDefaultForError">エラーのためデフォルト言語を使用した場合はtrue</param>
        /// <returns>成功した場合はtrue</returns>
        private bool InitializeLanguageResource(out bool usesDefaultForError)
        {
            // The flag is assigned before the try so that it is defined on the exception path too;
            // Initialize may set it through ref.
            usesDefaultForError = false;
            try
            {
                LanguageResource.Initialize(GlobalVariableSet.COMMON_DATA_PATH, ref usesDefaultForError);
            }
            catch (ZalroRo.SystemCommon.ZalroRoException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                // The raw MessageKey is shown, with no lookup through LanguageXmlSettings.
                MessageBox.Show(ex.MessageKey);
                Shutdown();
                return false;
            }
            return true;
        }

        /// <summary>
        /// アプリケーションリソースを初期化する。
        /// </summary>
        /// <param name="usesDefaultForError">エラーのためデフォルト言語を使用した場合はtrue</param>
        /// <returns>成功した場合はtrue</returns>
        private bool InitializeResources(out bool usesDefaultForError)
        {
            usesDefaultForError = false;
            LanguageResource languageResource = LanguageResource.Instance;
            // A new dictionary is filled and only assigned to Resources at the end, so a failed
            // load returns before Application.Resources is replaced.
            ResourceDictionary resources = new ResourceDictionary();
            // On return, the flag is true when the styles came from the default language instead
            // of the current one.
            if (!LoadStylesFile(ref resources, out usesDefaultForError))
            {
                MessageBox.Show("Style file not found!");
                Shutdown();
                return false;
            }

            // When the styles came from the default language, the active language is switched to
            // the default too, so the words file chosen below belongs to the same language.
            if (usesDefaultForError)
            {
                try
                {
                    languageResource.SwtichLanguage(languageResource.DefaultLanguage);
                    usesDefaultForError = true;
                }
                catch (ZalroRo.SystemCommon.ZalroRoException ex)
                {
                    // A failed switch is logged and shown by raw key, as in
                    // InitializeLanguageResource.
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    MessageBox.Show(ex.MessageKey);
                    Shutdown();
                    return false;
                }
            }

            // Only the file name of WordsFilePath is kept, and CreateResourcesUri puts it directly
            // under the common data folder. The provider is added under the key "Strings", with
            // the root XPath "strings".
            XmlDataProvider provider = new XmlDataProvider();
            string wordsFileName = System.IO.Path.GetFileName(languageResource.CurrentLanguage.WordsFilePath);
            provider.Source = CreateResourcesUri(wordsFileName);
            provider.XPath = "strings";
            resources.Add("Strings", provider);
            // Assigning Resources replaces the whole application dictionary, not just merged
            // entries.
            Resources = resources;
            return true;
        }

        /// <summary>
        /// スタイルファイルをロードする。現在の言語で失敗した場合はデフォルト言語で再試行する。
        /// </summary>
        /// <param name="resDic">ロード先のリソースディクショナリ</param>
        /// <param name="usesDefaultForError">デフォルト言語を使用した場合はtrue</param>
        /// <returns>成功した場合はtrue</returns>
        private bool LoadStylesFile(ref ResourceDictionary resDic, out bool usesDefaultForError)
        {
            // The current language is tried first. The default language is tried only when it is a
            // different object, so a language is never loaded twice.
            usesDefaultForError = false;
            LanguageResource languageResource = LanguageResource.Instance;
            Language currentLanguage = languageResource.CurrentLanguage;
            Language defaultLanguage = languageResource.DefaultLanguage;
            if (LoadStylesFile(languageResource.CurrentLanguage, ref resDic))
            {
                return true;
            }
            // The object casts force a reference comparison, so any overloaded == on Language is
            // not used.
            if ((object)currentLanguage == (object)defaultLanguage)
            {
                return false;
            }
            if (!LoadStylesFile(defaultLanguage, ref resDic))
            {
                return false;
            }
            usesDefaultForError = true;
            return true;
        }

        /// <summary>
        /// 指定した言語のスタイルファイルをロードする。
        /// </summary>
        /// <param name="language">言語</param>
        /// <param name="resDic">ロード先のリソースディクショナリ</param>
        /// <returns>成功した場合はtrue</returns>
        private bool LoadStylesFile(Language language, ref ResourceDictionary resDic)
        {
            try
            {
                // Setting Source loads the XAML at once, so a missing or invalid
                // <common>/<ResourceName>/Styles.xaml throws here and is reported as false after
                // logging.
                resDic.Source = CreateResourcesUri(language.ResourceName, "Styles.xaml");
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 共通系フォルダ配下のリソースを指すURIを作成する。
        /// </summary>
        /// <param name="paths">共通系フォルダからの相対パス要素</param>
        /// <returns>リソースのURI</returns>
        private Uri CreateResourcesUri(params string[] paths)
        {
            string commonDataPath = GlobalVariableSet.getCommonDataRelativePath();
            string relativePath = System.IO.Path.Combine(commonDataPath, System.IO.Path.Combine(paths));
            string uriString = string.Format("pack://siteoforigin:,,,/{0}", relativePath.Replace(System.IO.Path.DirectorySeparatorChar, '/'));
            return new Uri(uriString, UriKind.Absolute);
        }

        /// <summary>
        /// 拡張子定義を初期化する。
        /// </summary>
        /// <returns>true: 正常終了 / false: 異常終了</returns>
        private bool InitializeExtensionManager()
        {
            // The title is read before the try so that both handlers can use it.
            string title = LanguageXmlSettings.getValue("commonDialogTitle");
            try
            {
                ExtensionManager.Initialize();
            }
            catch (ZalroRo.Common.Utility.ZalroRoException ex)
            {
                // Only the open-file error key is fatal here. Other ZalroRoException message keys
                // are swallowed, and startup continues.
                if (ex.MessageKey == "commonOpenFileErrorWithFilePath")
                {
                    // This handler catches ZalroRo.Common.Utility.ZalroRoException, a different
                    // type from the ZalroRo.SystemCommon.ZalroRoException caught in the language
                    // methods.
                    MessageBox.Show(ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Error);
                    Shutdown();
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception that is not a ZalroRoException is fatal.
                MessageBox.Show(ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return false;
            }
            return true;
        }

        /// <summary>
        /// アプリケーション終了時の処理
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Exit codes are set only when no unhandled dispatcher exception occurred; otherwise
            // the default code stays. ImportError gives 20000. A completed Import gives 20010, and
            // a completed ModelImport gives 20011.
            if (!hasDispatcherUnhandledException_)
            {
                GlobalVariableSet globals = GlobalVariableSet.Instance;
                // The "as" casts yield null when the value is missing or of another type. Null
                // never equals a mode or true, so no code is set in that case.
                ImportModes? importMode = globals.GetValue(GlobalVariableSet.GlobalKeys.ImportMode) as ImportModes?;
                if (importMode == ImportModes.ImportError)
                {
                    e.ApplicationExitCode = 20000;
                }
                bool? importCompleted = globals.GetValue(GlobalVariableSet.GlobalKeys.ImportCompleted) as bool?;
                if (importCompleted == true)
                {
                    if (importMode == ImportModes.Import)
                    {
                        e.ApplicationExitCode = 20010;
                    }
                    else if (importMode == ImportModes.ModelImport)
                    {
                        e.ApplicationExitCode = 20011;
                    }
                }
            }

            try
            {
                // The USB device is closed on every exit. A failure is only logged, so the logger
                // teardown below still runs.
                Usb usb = Usb.GetUsbObjet();
                usb.CloseDevice();
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }

            Logger.Information(2, "Application ended.");
            // The logger is uninitialized last, after the final message.
            Logger.Uninitialize();
        }

        /// <summary>
        /// 未処理例外発生時の処理
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF's default crash handling. The flag tells
            // Application_Exit to leave the exit code alone, and Shutdown then ends the
            // application normally.
            Logger.FatalException(3, e.Exception);
            e.Handled = true;
            hasDispatcherUnhandledException_ = true;
            Shutdown();
        }

        /// <summary>
        /// VPH STD.xmlファイルパスを返します。
        /// </summary>
        /// <param name="series">機種名</param>
        /// <param name="classfication">対象ファイル分類(「標準」など)</param>
        /// <param name="version">時刻版パラメータ</param>
        /// <param name="function">要素(AUTO 固定)</param>
        /// <returns>VPH STD.xmlファイルパス</returns>
        private string GetSTDFilePath(string series, string classfication, string version, string function)
        {
            // A null version means the current data version, and a null function means
            // FUNCTION_AUTO. LoadStdFile always passes a null version.
            if (version == null)
            {
                version = GlobalVariableSet.getDataVersion();
            }
            if (function == null)
            {
                function = ResourceUtility.FUNCTION_AUTO;
            }

            // The file name uses the MERGE name kind and the STD file type. The result is joined
            // to the merged STD folder for the chosen version.
            string fileName = ResourceUtility.GetFileName(
                ResourceUtility.FileName.MERGE,
                series,
                function,
                ResourceUtility.FileType.STD,
                classfication,
                "",
                false);
            return System.IO.Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(version), fileName);
        }

        /// <summary>
        /// デバイスパラメータをXMLドキュメントから読み取う。
        /// </summary>
        /// <typeparam name="T">パラメータ値のデータ型</typeparam>
        /// <param name="doc">読み取り対象のXMLドキュメント</param>
        /// <param name="paramNo">パラメータ番号</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>デバイスパラメータリスト</returns>
        private IList<DeviceParameter<T>> ReadDeviceParameters<T>(XmlDocument doc, string paramNo, T defaultValue)
        {
            List<DeviceParameter<T>> paramList = new List<DeviceParameter<T>>();

            // 指定したパラメータ番号のパラメータノードを取得する
            string xpath = string.Format(
                "parameters/parameter[@parameter_no='{0}']", paramNo);
            // The XPath runs from the document node and matches parameter elements under a root
            // "parameters" element whose parameter_no equals paramNo. Matches come back in
            // document order.
            XmlNodeList nodes = doc.SelectNodes(xpath);

            // 取得したノードの数だけパラメータオブジェクトを作成する
            foreach (XmlNode node in nodes)
            {
                DeviceParameter<T> p = XmlNodeToDeviceParameter(node, defaultValue);
                if (p != null)
                {
                    paramList.Add(p);
                }
            }

            return paramList;
        }

        /// <summary>
        /// XMLノードをデバイスパラメータオブジェクトに変換する。
        /// </summary>
        /// <typeparam name="T">パラメータ値のデータ型</typeparam>
        /// <param name="node">変換対象のXMLノード</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>デバイスパラメータオブジェクト</returns>
        /// <remarks>
        /// XMLノードが取得できない場合は空のパラメータオブジェクトを返す。
        /// </remarks>
        private DeviceParameter<T> XmlNodeToDeviceParameter<T>(XmlNode node, T defaultValue)
        {
            // XMLノードから各々のデータ要素の値を取得する
            XmlAttribute paramNo = node.Attributes["parameter_no"];
            XmlAttribute devNo = node.Attributes["device_no"];
            XmlAttribute minValue = node.Attributes["min_value"];
            XmlAttribute maxValue = node.Attributes["max_value"];
            XmlAttribute value = node.Attributes["value"];
            XmlAttribute name = node.Attributes["name"];
            XmlAttribute initValue = node.Attributes["init_value"];
            XmlAttribute hidden = node.Attributes["hidden"];
            XmlAttribute editable = node.Attributes["editable"];
            XmlAttribute group = node.Attributes["group"];
            XmlAttribute reflection = node.Attributes["reflection"];
            XmlAttribute valueType = node.Attributes["value_type"];
            XmlAttribute unit = node.Attributes["unit"];
            XmlAttribute candidateValue = node.Attributes["candidate_value"];
            XmlAttribute candidateCaption = node.Attributes["candidate"];

            // XMLノードをデバイスパラメータオブジェクトに変換する
            DeviceParameter<T> param = new DeviceParameter<T>();
            // parameter_no, device_no, value_type and unit are kept as raw strings, while name is
            // translated.
            param.ParameterNo = GetParameterAttribute(paramNo, string.Empty, false);
            param.DeviceNo = GetParameterAttribute(devNo, string.Empty, false);
            // The min, max, value and init values are converted to T. A missing attribute or a
            // failed conversion gives defaultValue.
            param.MinValue = GetParameterAttribute<T>(minValue, defaultValue);
            param.MaxValue = GetParameterAttribute<T>(maxValue, defaultValue);
            param.Value = GetParameterAttribute<T>(value, defaultValue);
            param.Name = GetParameterAttribute(name, string.Empty, true);
            param.InitValue = GetParameterAttribute<T>(initValue, defaultValue);
            // hidden and editable are read as integers, and any nonzero value means true. "1" is
            // true, while "0", "yes" or a missing attribute gives 0 and so false.
            param.IsHidden = GetParameterAttribute<int>(hidden, 0) != 0;
            param.IsEditable = GetParameterAttribute<int>(editable, 0) != 0;
            param.Group = GetParameterAttribute<int>(group, 0);
            param.Reflection = GetParameterAttribute<int>(reflection, 0);
            param.ValueType = GetParameterAttribute(valueType, string.Empty, false);
            param.Unit = GetParameterAttribute(unit, string.Empty, false);
            // The whole candidate attribute is split on '|'. For captions the whole attribute is
            // translated first and then split.
            param.CandidateValue = GetParameterAttributeList<T>(
                candidateValue, defaultValue, false, '|');
            param.CandidateCaption = GetParameterAttributeList<string>(
                candidateCaption, string.Empty, true, '|');

            // 候補値リストと候補値表示テキストリストの個数を合わせる
            int missingCount = param.CandidateValue.Count - param.CandidateCaption.Count;
            for (int i = 0; i < missingCount; i++)
            {
                param.CandidateCaption.Add(string.Empty);
            }

            return param;
        }

        /// <summary>
        /// XML属性値をデバイスパラメータ属性値(文字列)に変換する。
        /// </summary>
        /// <param name="attr">属性</param>
        /// <param name="defaultValue">値が取得できなかったときの代替値</param>
        /// <param name="translate">trueの場合、リソースファイルを使用して文字列の翻訳を行います。</param>
        /// <returns>文字列に変換された値。値が取得できなかった場合は代替値を返す。</returns>
        private string GetParameterAttribute(XmlAttribute attr, string defaultValue, bool translate)
        {
            // Only a missing attribute gives the default. An attribute present with an empty value
            // returns "" (or its translation).
            if ((attr == null) || (attr.Value == null))
            {
                return defaultValue;
            }
            if (translate)
            {
                return LanguageXmlSettings.getTranslatedValue(attr.Value);
            }
            else
            {
                return attr.Value;
            }
        }

        /// <summary>
        /// XML属性値をデバイスパラメータ属性値(任意の型に変換可能な値)に変換する。
        /// </summary>
        /// <typeparam name="T">型</typeparam>
        /// <param name="attr">属性</param>
        /// <param name="defaultValue">値が取得できなかったときの代替値</param>
        /// <returns>変換された値。値が取得できなかった場合は代替値を返す。</returns>
        private T GetParameterAttribute<T>(XmlAttribute attr, T defaultValue)
        {
            if ((attr == null) || (attr.Value == null))
            {
                return defaultValue;
            }
            // A present attribute goes through ToParameterValue, so text that fails to convert
            // also yields defaultValue.
            return ToParameterValue<T>(attr.Value, defaultValue);
        }

        /// <summary>
        /// XML属性値を区切り文字で区切ったリストに変換して取得する。
        /// </summary>
        /// <typeparam name="T">型</typeparam>
        /// <param name="attr">属性</param>
        /// <param name="defaultValue">値が取得できなかったときの代替値</param>
        /// <param name="translate">trueの場合、リソースファイルを使用して文字列の翻訳を行います。</param>
        /// <param name="separator">区切り文字</param>
        /// <returns>リストに変換された値</returns>
        private List<T> GetParameterAttributeList<T>(XmlAttribute attr, T defaultValue, bool translate, params char[] separator)
        {
            // A missing or empty attribute gives an empty list, not a list holding the default
            // value.
            string valueList = GetParameterAttribute(attr, string.Empty, translate);
            List<T> result = new List<T>();
            if (string.IsNullOrEmpty(valueList))
            {
                return result;
            }
            // Each piece is converted on its own, and a piece that fails to convert becomes
            // defaultValue. For int, "1|x|3" gives 1, defaultValue, 3.
            string[] valueArray = valueList.Split(separator);
            foreach (string value in valueArray)
            {
                result.Add(ToParameterValue<T>(value, defaultValue));
            }
            return result;
        }

        /// <summary>
        /// 文字列をデバイスパラメータに値に変換する。
        /// </summary>
        /// <typeparam name="T">変換後の型</typeparam>
        /// <param name="text">デバイスパラメータを表現する文字列</param>
        /// <param name="defaultValue">変換できなかった時の返却値</param>
        /// <returns>変換された値</returns>
        private T ToParameterValue<T>(string text, T defaultValue)
        {
            try
            {
                // The conversion uses T's TypeDescriptor converter with the invariant culture, so
                // "0.5" parses the same whatever the UI culture.
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                return (T)converter.ConvertFromInvariantString(text);
            }
            catch
            {
                // Every exception, including a converter that cannot convert from a string, is
                // turned into defaultValue. For int, "12" gives 12 and "abc" gives defaultValue.
                return defaultValue;
            }
        }

        /// <summary>
        /// 標準データ版元ファイルをロードする
        /// </summary>
        /// <param name="series">シリーズ</param>
        /// <param name="classfication">対象ファイル分類</param>
        /// <param name="function">要素</param>
        /// <returns>標準データ版元ファイルのXmlDocument、もしくはロードに失敗した場合はnull</returns>
        /// <remarks>
        /// 一度ロードしたドキュメントはキャッシュに残しておき、同じファイルを再度ロードする必要があるときは
        /// キャッシュを代替に用いる。
        /// </remarks>
        private XmlDocument LoadStdFile(string series, string classfication, string function)
        {
            // 標準データ版元ファイルのパスを取得
            string path = GetSTDFilePath(series, classfication, null, function);

            // キャッシュされているか調べる
            XmlDocument doc = null;
            // The cache is keyed by full path. Only successful loads are added, so a failed path
            // is tried again on the next call. Nothing in this class removes entries.
            if (deviceParamXmlDocs_.ContainsKey(path))
            {
                doc = deviceParamXmlDocs_[path];
            }
            else
            {
                try
                {
                    doc = new XmlDocument();
                    // With no XmlResolver, the loader does not fetch external DTDs or entities
                    // referenced by the file.
                    doc.XmlResolver = null;
                    doc.Load(path);
                    deviceParamXmlDocs_.Add(path, doc);
                }
                catch (Exception)
                {
                    // A null result tells both IResourceManager parameter methods to return their
                    // empty results.
                    return null;
                }
            }

            return doc;
        }

        /// <summary>
        /// デバイス情報ファイルのパスを取得する。
        /// </summary>
        /// <param name="fileType">ファイル種別</param>
        /// <param name="modelType">モデル種別</param>
        /// <returns>デバイス情報ファイルのパス</returns>
        private string GetDeviceInformationPath(ResourceUtility.FileType fileType, string modelType)
        {
            // Device information files are named with the MERGE name kind, FUNCTION_ALL and
            // MOTORCLS_ALL, and are joined to the common data folder. Only the file type and model
            // type vary between callers.
            string childPath = GlobalVariableSet.getCommonDataRelativePath();       // 共通系フォルダ
            string filename = ResourceUtility.GetFileName(
                ResourceUtility.FileName.MERGE,
                modelType,
                ResourceUtility.FUNCTION_ALL,
                fileType,
                ResourceUtility.MOTORCLS_ALL,
                "",
                true);
            return System.IO.Path.Combine(childPath, filename);
        }

        #region IResourceManager メンバ

        string IResourceManager.DeviceXmlPath
        {
            // The five device-information properties differ only in file type, and each passes
            // MODEL_TYPE_ALL.
            get { return GetDeviceInformationPath(ResourceUtility.FileType.SRVDVL, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.MotorXmlPath
        {
            get { return GetDeviceInformationPath(ResourceUtility.FileType.SRVMTL, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.Encoder1XmlPath
        {
            get { return GetDeviceInformationPath(ResourceUtility.FileType.SRVEC1L, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.Encoder2XmlPath
        {
            get { return GetDeviceInformationPath(ResourceUtility.FileType.SRVEC2L, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.MagneticPoleSensorXmlPath
        {
            get { return GetDeviceInformationPath(ResourceUtility.FileType.SRVMPSL, ResourceUtility.MODEL_TYPE_ALL); }
        }

        string IResourceManager.SelectDeviceVisibilityPath
        {
            get
            {
                string childPath = GlobalVariableSet.getCommonDataRelativePath();   // 共通系フォルダ
                // Unlike the device-information paths, this name uses the COMMON name kind with
                // file type SRVTCL.
                string filename = ResourceUtility.GetFileName(
                    ResourceUtility.FileName.COMMON,
                    ResourceUtility.MODEL_TYPE_ALL,
                    ResourceUtility.FUNCTION_ALL,
                    ResourceUtility.FileType.SRVTCL,
                    ResourceUtility.MOTORCLS_ALL,
                    string.Empty,
                    true);
                return System.IO.Path.Combine(childPath, filename);
            }
        }

        string IResourceManager.DeviceAddressXmlPath
        {
            get
            {
                string childPath = GlobalVariableSet.getCommonDataRelativePath();
                // This name comes from ExtensionManager rather than ResourceUtility, with the
                // fixed series "VPH" that Application_Startup also stores as Series.
                string filename = ExtensionManager.GetFileName(
                    ExtensionManager.FileTypes.STDEV,
                    "VPH",
                    "STD_DeviceInformationLoadDeviceInformation",
                    "ALL",
                    "ALL",
                    "");

                return System.IO.Path.Combine(childPath, filename);
            }
        }

        string IResourceManager.ImageDir
        {
            get
            {
                // This is the same path that InitService passes to the service as ImageDir.
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath());
            }
        }

        DeviceParameter<T> IResourceManager.GetDeviceParameter<T>(string paramNo, string series, string classfication, string function, T defaultValue)
        {
            // When the load fails or nothing matches, a new parameter is returned with only
            // ParameterNo and Value set to paramNo and defaultValue. When several nodes match, the
            // first in document order wins.
            XmlDocument doc = LoadStdFile(series, classfication, function);
            if (doc == null)
            {
                // ロードに失敗したときは空のパラメータを返可する
                DeviceParameter<T> param = new DeviceParameter<T>();
                param.ParameterNo = paramNo;
                param.Value = defaultValue;
                return param;
            }

            // 標準データ版元ファイルのドキュメントから値を取り出す
            IList<DeviceParameter<T>> paramList = ReadDeviceParameters(doc, paramNo, defaultValue);
            if (paramList.Count == 0)
            {
                // データが見つからなかったときは空のパラメータを返却する
                DeviceParameter<T> param = new DeviceParameter<T>();
                param.ParameterNo = paramNo;
                param.Value = defaultValue;
                return param;
            }

            // 見つかったパラメータの最初の1件目を返却する
            return paramList[0];
        }

        IList<DeviceParameter<T>> IResourceManager.GetDeviceParameters<T>(string paramNo, string series, string classfication, string function, T defaultValue)
        {
            // A load failure gives an empty list, the same result as a document with no matching
            // parameter.
            XmlDocument doc = LoadStdFile(series, classfication, function);
            if (doc == null)
            {
                // ロードに失敗したときは空のパラメータリストを返却する
                return new List<DeviceParameter<T>>(0);
            }

            // 標準データ版元ファイルのドキュメントから値を取り出す
            return ReadDeviceParameters(doc, paramNo, defaultValue);
        }

        string IResourceManager.TranslateString(string src)
        {
            // Translation uses the same lookup as the name and candidate attributes read above.
            return LanguageXmlSettings.getTranslatedValue(src);
        }

        #endregion
    }
}
