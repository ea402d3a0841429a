/*
 * Runs the application's startup and shutdown sequence. The constructor binds the settings store,
 * records the entry assembly's version, makes sure a current directory setting exists, seeds a few
 * global values and then starts the data-editing log. Application_Startup works through fixed
 * steps: logger, command-line switches, language resource, styles and strings, import mode, the
 * .config file check, XML merge, default global values, extension definitions and the device
 * service, ending with an optional notice and the splash window. Each failing step has already
 * called Shutdown, so Startup returns at once and the later steps never run. Application_Exit sets
 * an exit code from the stored import mode, closes the USB device and stops the logger.
 */
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.VphControls;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.Views;
using ZalroRo.Resource.Language;
using ZalroRo.Service;
using ZalroRo.Service.Vph;
using ZalroRo.SystemCommon;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files.ExtensionDefinition;
using SplashWindow = ZalroRo.DataEditingSoftware.Views.SplashWindow;

namespace ZalroRo.Application.SolviNex
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : System.Windows.Application, IResourceManager
    {
        /// <summary>
        /// ログ表示ID
        /// </summary>
        private const int LOG_EVENT_ID = 1040001;

        /// <summary>
        /// Dispatcher_UnhandledException をハンドルしたかどうか
        /// </summary>
        private bool hasDispatcherUnhandledException_;

        /// <summary>
        /// 初期化
        /// </summary>
        public App()
        {
            // Settings has to be bound before initApplication runs, because initConfig reads and
            // writes the currentdirectory entry through it.
            Settings.Initialize(ZalroRo.Application.SolviNex.Properties.Settings.Default);
            initApplication();
            DataEditSoftLog.Instance.InitializeLog();
        }

        #region private method ============================================================================
        /// <summary>
        /// Applicationの初期状態を設定する（アプリケーションローカル設定）
        /// </summary>
        private void initApplication()
        {
            // The entry assembly's version is stored in its dotted string form under
            // AssemblyVersion so other code can read it from the global set.
            Version ver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.AssemblyVersion, ver.ToString());

            initConfig();
            initData();
        }

        /// <summary>
        /// Configの初期状態を設定する
        /// </summary>
        private void initConfig()
        {
            // errflag ends up true when the currentdirectory setting is missing or when its value
            // converts to an empty string.
            bool errflag = false;

            if (!Settings.ContainsName("currentdirectory"))
            {
                errflag = true;
            }
            else
            {
                Object tmp = Settings.GetValue("currentdirectory");
                if (tmp.ToString().Length == 0)
                {
                    errflag = true;
                }
            }

            if (errflag)
            {
                // The fallback is the user's Documents folder, so the current directory setting
                // never stays empty after construction.
                Settings.SetValue(
                    "currentdirectory",
                    Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),//MyDocments
                    true);
            }
        }

        /// <summary>
        /// Dataの初期状態を設定する
        /// </summary>
        private void initData()
        {
            // "none" is stored as an explicit marker value so that these keys hold a string from
            // the start.
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.CurrentMeasuringConditionFileRevision, "none");
            // 全読込み・送受信中のウィンドウなし
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.SendingDataWindow, "none");
        }

        /// <summary>
        /// Initializes the device service.
        /// </summary>
        /// <returns>true: 正常終了 / false: 異常終了</returns>
        private bool InitService()
        {
            GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion) as string);
            bool result = true;
            // Initialize Device Service
            try
            {
                // The image directory sits next to the executing assembly. Passing this as
                // ResourceManager gives the service the App's IResourceManager implementation,
                // which handles STD parameter lookups, file paths and translations.
                VphServiceInitInfo info = new VphServiceInitInfo()
                {
                    ImageDir = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath()),
                    ResourceManager = this
                };
                VphServiceFactory.Initialize(info);
            }
            catch (ServiceException serviceException)
            {
                // Read message from lanugage resource
                string message = string.Format(LanguageXmlSettings.getValue(serviceException.MessageKey), serviceException.MessageArgs);
                string titleText = LanguageXmlSettings.getValue("commonDialogTitle");
                MessageBox.Show(message, titleText, MessageBoxButton.OK, MessageBoxImage.Error);
                // Shutdown does not end this method, so the caller still needs the false result to
                // stop the remaining startup steps.
                result = false;
                Shutdown();
            }
            catch (Exception ex)
            {
                string titleText = LanguageXmlSettings.getValue("commonDialogTitle");
                MessageBox.Show(ex.Message, titleText, MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
                Shutdown();
            }
            // This sits after the try/catch, so the control instance is created whether or not the
            // service initialized.
            VphControl.CreateInstance();
            return result;
        }
        #endregion === private method ============================================================================

        #region イベント ============================================================================
        /// <summary>
        /// Application_Startup の概要の説明
        /// アプリ起動のタイミングで実行される
        /// </summary>
        /// <param name="sender">イベントシンダ</param>
        /// <param name="e">イベント引数</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Initialize <LoggerName>
            Logger.Initialize("MainTraceSource");

            // Logging is usable only after the Initialize call above, so this has to stay the
            // first logged event.
            Logger.Information(1, "Application started.");

            #region スキップ条件
            bool bSkip = false;
            ImportModes importMode = ImportModes.Normal;
            // Switches are matched case-sensitively and unknown ones are ignored. When both import
            // switches are given, the later one wins: "/IMPORT /MODEL_IMPORT" leaves ModelImport.
            foreach (string arg in e.Args)
            {
                switch (arg)
                {
                    // VPU データ編集ソフトのみ起動用引数
                    case "/IMPORT":
                        importMode = ImportModes.Import;
                        break;
                    // AS データ編集ソフトのみ起動用引数
                    case "/MODEL_IMPORT":
                        importMode = ImportModes.ModelImport;
                        break;
                    // 言語切替後起動用引数
                    case "/SWITCH_LANG":
                        bSkip = true;
                        break;

                    default:
                        break;
                }
            }
            #endregion
            #region 言語リソース初期化
            bool usesDefaultLanguageForError = false;
            // The language resource has to load first, since every later message text comes from
            // it. On failure Shutdown has already been called, so this method only returns.
            if (!InitializeLanguageResource(out usesDefaultLanguageForError))
            {
                return;
            }
            #endregion
            #region リソース初期化
            bool usesDefaultScreenStyle = false;
            // The out flag records whether the styles, and with them the language, fell back to
            // the default language. It is used for the warning near the end.
            if (!InitializeResources(out usesDefaultScreenStyle))
            {
                return;
            }
            #endregion
            #region スキップ処理
            // Application_Exit reads ImportMode and IsCallingFromOtherApplication to pick the exit
            // code. If Startup returns before this point, neither key is set.
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ImportMode, importMode);
            // /IMPORT（VPU）と /MODEL_IMPORT（AS）は他のアプリケーションからの起動
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.IsCallingFromOtherApplication, importMode != ImportModes.Normal);
            #endregion

            // "app.config"チェック
            string targetXmlPath = Assembly.GetEntryAssembly().Location;
            // The expected config file is the entry assembly's full path with ".config" appended,
            // so "App.exe" becomes "App.exe.config".
            targetXmlPath = targetXmlPath + ".config";
            FileInfo targetXml = new FileInfo(targetXmlPath);
            if (!(targetXml.Exists))
            {
                // Language resources are loaded by this point, so the error text is translated,
                // but the dialog has an empty caption.
                MessageBox.Show(LanguageXmlSettings.getValue("applicationStructureFileError") + "\r\n ( " + targetXmlPath + " )", "", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }

            // MergedSTDの各Xmlファイルをマージ
            new ManageXml();

            // 新規データ情報
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeries, LanguageXmlSettings.getValue("settings.xxmci_series_VPH"));
            // The English series name is stored next to the translated one above, so code that
            // needs a fixed identifier does not depend on the display language.
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng, "VPH");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, ManageXml.getLatestVersion());
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.CurrentDataFileRevision, string.Empty); // 初期化
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.BaseUnitComboSelectedKey_, "mm");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.MmAxisDefaultValue_, "0");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.MmAxisDefaultStep_, "0.01");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.BaseUnitComboRankSelectedKey_, "mm");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.RankAxisDefaultValue_, "0");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.RankAxisDefaultStep_, "0.01");
            // AbsDataCheckIsValid becomes 1 when the setting is missing, empty or "true" in any
            // letter case. Any other text gives 0, so "FALSE" and "yes" both give 0.
            if (Settings.ContainsName("AbsDataCheckValid"))
            {
                string valid = (string)Settings.GetValue("AbsDataCheckValid");
                if (string.IsNullOrEmpty(valid))
                {
                    GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.AbsDataCheckIsValid, 1);
                }
                else
                {
                    if (valid.ToLower() == "true")
                    {
                        GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.AbsDataCheckIsValid, 1);
                    }
                    else
                    {
                        GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.AbsDataCheckIsValid, 0);
                    }
                }
            }
            else
            {
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.AbsDataCheckIsValid, 1);
            }
            // 拡張子
            if (!InitializeExtensionManager())
            {
                // The extension definitions have to be ready before the service starts. On failure
                // Shutdown has already been called.
                return;
            }
            // サービス初期化
            if (!InitService())
            {
                return;
            }

            // 言語切替メッセージの判断
            string CultureStr = Settings.GetValue("CurrentCulture") as string;
            // A language with no switch message key never shows the switch-language notice.
            string skMessageKey = LanguageResource.Instance.CurrentLanguage.SwitchLanguageMessageKey;
            // The switch notice appears after /SWITCH_LANG or when no culture is saved. If it
            // appears, the default-language warning below is not shown, even when a fallback
            // happened.
            if ((bSkip || string.IsNullOrEmpty(CultureStr)) && !string.IsNullOrEmpty(skMessageKey))
            {
                MessageBox.Show(LanguageXmlSettings.getTranslatedValue(skMessageKey), LanguageXmlSettings.getValue("commonDialogTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                if ((usesDefaultLanguageForError) || (usesDefaultScreenStyle))
                {
                    MessageBox.Show(LanguageXmlSettings.getValue("displayDefaultLanguageMessage"), LanguageXmlSettings.getValue("commonDialogTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            // The splash window is reached only when every step above succeeded.
            SplashWindow sw = new SplashWindow();
            sw.Show();
        }

        /// <summary>
        /// 言語リソースを初期化する。
        /// </summary>
        /// <param name="usesDefaultForError">true: デフォルト言語リソースで動作</param>
        /// <returns>true: 正常終了 / false: 異常終了</returns>
        private bool InitializeLanguageResource(out bool usesDefaultForError)
        {
            // The out flag is set before the try so it has a defined value even when Initialize
            // throws.
            usesDefaultForError = false;
            try
            {
                LanguageResource.Initialize(GlobalVariableSet.COMMON_DATA_PATH,
                    out usesDefaultForError);
            }
            catch (SystemCommon.ZalroRoException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);

                // The dialog shows the message key itself, not translated text.
                MessageBox.Show(ex.MessageKey);
                Shutdown();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 画面の Resources を初期化する。
        /// </summary>
        /// <returns>true: 正常終了 / false: 異常終了</returns>
        private bool InitializeResources(out bool usesDefaultForError)
        {
            usesDefaultForError = false;
            LanguageResource resources = LanguageResource.Instance;

            // スタイルファイルを読み込みます。
            ResourceDictionary resDic = new ResourceDictionary();
            // On success the dictionary holds the styles, and the flag is true when only the
            // default language's styles could be loaded.
            if (!LoadStylesFile(ref resDic, out usesDefaultForError))
            {
                // This text is fixed in code and does not come from the language resource.
                MessageBox.Show("Style file not found!");
                Shutdown();
                return false;
            }

            // Default 言語ならば、言語切り替え処理を省略する。
            if (usesDefaultForError)
            {
                try
                {
                    // After a styles fallback, the whole language resource switches to the default
                    // language so that strings and styles match.
                    resources.SwtichLanguage(resources.DefaultLanguage);
                    usesDefaultForError = true;
                }
                catch (SystemCommon.ZalroRoException ex)
                {
                    Logger.ErrorException(LOG_EVENT_ID, ex);

                    MessageBox.Show(ex.MessageKey);
                    Shutdown();
                    return false;
                }
            }

            // 言語リソース (Resources.xml) を読み込みます。
            XmlDataProvider xdp = new XmlDataProvider();
            // Only the file name of the words file is used, so CreateResourcesUri looks for it
            // directly under the common data path, not in a language folder.
            string wordsFile = Path.GetFileName(resources.CurrentLanguage.WordsFilePath);
            xdp.Source = CreateResourcesUri(new string[] { wordsFile });
            xdp.XPath = "strings";
            // Screens can bind their text through the "Strings" key, which selects the root
            // "strings" node of the words file.
            resDic.Add("Strings", xdp);

            // The application's Resources is replaced as a whole by this dictionary, which holds
            // the loaded styles plus the Strings provider.
            this.Resources = resDic;
            return true;
        }

        /// <summary>
        /// スタイルファイル (Styles.xaml) を読み込みます。
        /// </summary>
        /// <param name="resDic">読み込み対象の ResourceDictionary</param>
        /// <param name="usesDefaultForError">true: デフォルト言語リソースで動作</param>
        /// <returns>true: 正常終了 / false: 異常終了</returns>
        private bool LoadStylesFile(ref ResourceDictionary resDic,
            out bool usesDefaultForError)
        {
            usesDefaultForError = false;
            LanguageResource resources = LanguageResource.Instance;
            Language languageResource = resources.CurrentLanguage;
            Language defaultLanguageResource = resources.DefaultLanguage;

            // スタイルファイルを読み込みます。
            if (LoadStylesFile(resources.CurrentLanguage, ref resDic))
            {
                return true;
            }

            if (languageResource == defaultLanguageResource)
            {
                // 現在の言語指定で読込に失敗し、現在の言語が既定の言語と等しい場合、読み込みは失敗している。
                return false;
            }

            // 現在の言語が既定の言語と異なる場合、既定の言語で読込を行い、読込結果を報告する。
            if (LoadStylesFile(defaultLanguageResource, ref resDic))
            {
                usesDefaultForError = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定された言語のスタイルファイル (Styles.xaml) を読み込みます。
        /// </summary>
        /// <param name="language">対象となる言語のリソース</param>
        /// <param name="resDic">読み込み対象の ResourceDictionary</param>
        /// <returns>true: 正常終了 / false: 異常終了</returns>
        private bool LoadStylesFile(Language language, ref ResourceDictionary resDic)
        {
            try
            {
                // Assigning Source loads the XAML right away, so a missing or invalid Styles.xaml
                // throws here. The exception is logged and reported as false.
                resDic.Source = CreateResourcesUri(new string[] { language.ResourceName, "Styles.xaml" });
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 言語リソースファイルの URI を作成します。
        /// </summary>
        /// <param name="paths">言語リソースに至る相対パスを指定します。</param>
        /// <returns>言語リソースへの URI。</returns>
        private Uri CreateResourcesUri(params string[] paths)
        {
            string path = Path.Combine(GlobalVariableSet.getCommonDataRelativePath(), Path.Combine(paths));
            return new Uri(
                string.Format("pack://siteoforigin:,,,/{0}", path.Replace(Path.DirectorySeparatorChar, '/')),
                UriKind.Absolute);
        }

        /// <summary>
        /// 拡張子定義ファイルを初期化する。
        /// </summary>
        /// <returns>true: 正常終了 / false: 異常終了</returns>
        private bool InitializeExtensionManager()
        {
            // The title is read before the try so both catch blocks can use it.
            string titleText = LanguageXmlSettings.getValue("commonDialogTitle");
            try
            {
                // 拡張子定義ファイルを初期化する。
                ExtensionManager.Initialize();
            }
            catch (Common.Utility.ZalroRoException zalroRoException)
            {
                // Only this message key shuts the application down. Any other ZalroRoException is
                // swallowed and startup goes on.
                if (zalroRoException.MessageKey == "commonOpenFileErrorWithFilePath")
                {
                    MessageBox.Show(zalroRoException.Message, titleText, MessageBoxButton.OK, MessageBoxImage.Error);
                    Shutdown();
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception that is not the ZalroRoException type caught above stops startup.
                MessageBox.Show(ex.Message, titleText, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return false;
            }
            return true;
        }

        /// <summary>
        /// アプリ終了処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Dispatcher_UnhandledException をハンドルしていた場合、
            // (1) e.ApplicationExitCode は既に代入されているはずであり、
            // (2) この代入処理の 0 渡しにより Error:1008 が発生するので、
            // この処理は Dispatcher_UnhandledException をハンドルしていない場合のみ行うように変更した。
            if (!hasDispatcherUnhandledException_)
            {
                GlobalVariableSet globalSetting = GlobalVariableSet.Instance;
                // The as-casts give null when a key was never set, for example when Startup
                // returned early. Null matches none of the comparisons, so the exit code stays
                // unchanged.
                ImportModes? importModes = globalSetting.GetValue(GlobalVariableSet.GlobalKeys.ImportMode) as ImportModes?;

                if (importModes == ImportModes.VPHProject)
                {// VPH 起動時
                    e.ApplicationExitCode = 20000; // VPH エラーコード
                }
                bool? isCallingFromOtherApplication = globalSetting.GetValue(GlobalVariableSet.GlobalKeys.IsCallingFromOtherApplication) as bool?;
                if (isCallingFromOtherApplication == true)
                {
                    // Started with "/IMPORT", Startup stored ImportMode.Import and
                    // IsCallingFromOtherApplication true, so this branch runs and the exit code is
                    // 20010.
                    if (importModes == ImportModes.Import) // VPU 起動時
                    {
                        e.ApplicationExitCode = 20010; // VPU エラーコード
                    }
                    else if (importModes == ImportModes.ModelImport) // AS 起動時
                    {
                        e.ApplicationExitCode = 20011; // AS エラーコード
                    }
                }
            }

            // USB close
            try
            {
                // A failure to close the USB device is only logged, so the end message and logger
                // shutdown below still run.
                Usb.Usb.GetUsbObjet().CloseDevice();
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }

            Logger.Information(2, "Application ended.");

            // The logger is shut down last, and nothing should log after this call.
            Logger.Uninitialize();
        }

        /// <summary>
        /// Applicationが持つ未処理のException発生時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.FatalException(3, e.Exception);

            // Marking the exception handled stops WPF's default crash handling. The flag has to be
            // set before Shutdown so that Application_Exit keeps the exit code and skips its own
            // assignment.
            e.Handled = true;
            hasDispatcherUnhandledException_ = true;
            this.Shutdown();
        }
        #endregion === イベント ============================================================================
    }
}
