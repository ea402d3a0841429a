/*
 * Base for the application's view models. Each instance loads its localized titles and window
 * names in field initializers and builds exclusion messages by window type. It shows error dialogs
 * with a common title. It also links the view model to the WindowManager singleton:
 * AddManagedWindow registers a WindowStatus under WindowType and keeps the returned serial number.
 * RemoveManagedWindow and the communication-flag methods use that serial to find the entry again,
 * so AddManagedWindow must run before them.
 */
using System.Windows;

using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Service;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// ViewModelの機能を持ったクラスです。
    /// 継承先で UIデータを作成してください。
    /// </summary>
    public abstract class ViewModelBase : Common.Mvvm.ViewModel.ViewModel
    {
        #region Property

        /// <summary>
        /// WindowManager管理インスタンスを取得するための参照です。
        /// </summary>
        protected WindowManager WinMng
        {
            // Every read returns the same singleton, so all view models share one window registry.
            get { return WindowManager.Instance; }
        }

        /// <summary>
        /// 通信モジュールです。
        /// </summary>
        public ConnectingDevice Connection
        {
            get;
            set;
        }

        #endregion

        #region メッセージ

        #region "共通"

        /// <summary>
        /// "共通"のメッセージに使用するタイトル名データです。
        /// </summary>
        protected readonly string VPH_COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        /// <summary>
        /// 共通メッセージのタイトル・ソフト名・USBアクセスエラーのメッセージデータです。
        /// </summary>
        protected readonly string COMMON_MESSAGE_TITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        /// <summary>
        /// These strings are filled once per instance during construction and are never reread, so
        /// each instance keeps the texts that were current when it was created.
        /// </summary>
        protected readonly string SOFTWARE_NAME = LanguageXmlSettings.SOFTWARE_NAME;
        protected readonly string USB_ACCESS_ERROR_MESSAGE = LanguageXmlSettings.getValue("commonUsbAccessError");

        #endregion
        #region "メニューバー"

        /// <summary>
        /// "メニューバー"メッセージ - 値更新確認のメッセージデータです。
        /// </summary>
        private readonly string DEVICE_RESTART_CHECK_MESSAGE = LanguageXmlSettings.getValue("commonHasNotUpdateDataDeviceRestartCheckMessage");

        #endregion
        #region "画面タイトル"

        /// <summary>
        /// "画面タイトル"メッセージ - パラメータ設定画面のメッセージ名。
        /// </summary>
        private readonly string PARAMETER_COMMUNICATION = LanguageXmlSettings.getValue("commonParameterCommunication");

        /// <summary>
        /// "画面タイトル"メッセージ - プログラム設定画面のメッセージ名。
        /// </summary>
        private readonly string PROGRAM_COMMUNICATION = LanguageXmlSettings.getValue("commonProgramCommunication");

        /// <summary>
        /// "画面タイトル"メッセージ - 内部情報設定のメッセージ名。
        /// </summary>
        private readonly string INDIRECT_DATA_COMMUNICATION = LanguageXmlSettings.getValue("commonIndirectDataCommunication");

        /// <summary>
        /// "画面タイトル"メッセージ - オシロスコープ設定画面のメッセージ名。
        /// </summary>
        private readonly string OSCILLO_COMMUNICATION = LanguageXmlSettings.getValue("commonOscilloCommunication");

        /// <summary>
        /// "画面タイトル"メッセージ - 周波数広域分析設定画面のメッセージ名。
        /// </summary>
        private readonly string FREQ_SPECTRUM_COMMUNICATION = LanguageXmlSettings.getValue("commonFrequencySpectrumCommunication");

        /// <summary>
        /// "画面タイトル"メッセージ - 周波数特性設定のメッセージ名。
        /// </summary>
        private readonly string FREQ_RESPONSE_WINDOW = LanguageXmlSettings.getValue("commonFrequencyResponseWindow");

        /// <summary>
        /// "画面タイトル"メッセージ - 自己診断設定のメッセージ名。
        /// </summary>
        private readonly string SELF_DIAG_WINDOW = LanguageXmlSettings.getValue("commonSelfDiagWindow");

        /// <summary>
        /// "画面タイトル"メッセージ - 自動ゲイン調整(オーソ)設定のメッセージ名。
        /// </summary>
        private readonly string AUTO_TUNING_LEVEL_WINDOW = LanguageXmlSettings.getValue("commonAutoTuningLevelWindow");

        /// <summary>
        /// "画面タイトル"メッセージ - 自動ゲイン調整設定のメッセージ名。
        /// </summary>
        private readonly string AUTO_TUNING_WINDOW = LanguageXmlSettings.getValue("commonAutoTuningWindow");

        /// <summary>
        /// "画面タイトル"メッセージ - 自動調整設定のメッセージ名。
        /// </summary>
        private readonly string AUTO_ADJUSTMENT_WINDOW = LanguageXmlSettings.getValue("commonAutoAdjustmentWindow");

        /// <summary>
        /// "画面タイトル"メッセージ - リアルタイムサーボ調整設定のメッセージ名。
        /// </summary>
        private readonly string REAL_TIME_SERVO_WINDOW = LanguageXmlSettings.getValue("commonRealTimeServoWindow");

        /// <summary>
        /// "画面タイトル"メッセージ - リアルタイムサーボ調整(オート)設定のメッセージ名。
        /// </summary>
        private readonly string AUTO_REAL_TIME_SERVO_WINDOW = LanguageXmlSettings.getValue("commonAutoRealTimeServoWindow");

        /// <summary>
        /// "画面タイトル"メッセージ - テスト稼働設定のメッセージ名。
        /// </summary>
        private readonly string TEST_OPERATION_WINDOW = LanguageXmlSettings.getValue("commonTestOperationWindow");

        /// <summary>
        /// "画面タイトル"メッセージ - スイッチBOX設定のメッセージ名。
        /// </summary>
        private readonly string SWITCH_BOX_WINDOW = LanguageXmlSettings.getValue("commonSwitchBoxWindow");

        #endregion
        #region "表示排他のメッセージ"

        /// <summary>
        /// "表示排他のメッセージ"メッセージ - 表示中の行事に対するメッセージデータです。
        /// </summary>
        private readonly string WINDOW_EXCLUSION_MESSAGE = LanguageXmlSettings.getValue("commonWindowExclusionMessage");

        /// <summary>
        /// "通信排他のメッセージ"メッセージ - 通信中の行事に対するメッセージデータです。
        /// </summary>
        private readonly string COMMUNICATION_EXCLUSION_MESSAGE = LanguageXmlSettings.getValue("commonCommunicationExclusionMessage");
        
        #endregion
        #endregion
        #region 非表示化に向けて暫定
        /// <summary>
        /// Serial number assigned by WindowManager in AddManagedWindow, and -1 until then. Together
        /// with WindowType it is the key to this instance's WindowStatus.
        /// </summary>
        protected int serialNumber_ = -1;
        #endregion
        #region Constructor
        
        /// <summary>
        /// ウインドウ状態管理クラスの新しいインスタンスを初期化します。
        /// 派生画面で指定してください。
        /// </summary>
        public ViewModelBase()
        {
        }

        #endregion

        #region Method

        /// <summary>
        /// "ウインドウ"の種類データ管理状態を取得設定します。
        /// </summary>
        protected virtual WindowManager.Types WindowType
        {
            get 
            {
                // Derived view models override this. If one does not, registration, removal and
                // the communication flag all use the None type.
                return WindowManager.Types.None;
            }
        }

        /// <summary>
        /// フラッシュメモリへの書き込み が発生していない 状態であるかどうかを検証します。
        /// </summary>
        /// <returns>新規画面表示を継続するかどうか。</returns>
        protected bool CheckDeviceRestart()
        {
            WindowManager wMng = WindowManager.Instance;
            // Only the real-time servo adjustment window with serial 0 is examined; if none is
            // registered, the check passes and the caller may continue.
            if (!wMng.HasManagedWindow(WindowManager.Types.RealTimeServoAdjustment, 0)) { return true; }

            // The registered Window is cast to RealTimeGainAdjustmentWindow. When its
            // IsAllSameRAMAndEEPROM returns true, no question is asked.
            if (((RealTimeGainAdjustmentWindow)wMng.GetManagedWindow(WindowManager.Types.RealTimeServoAdjustment, 0).ManagedWindow).IsAllSameRAMAndEEPROM()) { return true; }

            // Otherwise the user decides: OK returns true to continue, and any other result
            // returns false.
            if (MessageBoxResult.OK == ShowMessage(DEVICE_RESTART_CHECK_MESSAGE, VPH_COMMON_DIALOGTITLE,
                                                        MessageBoxButton.OKCancel, MessageBoxImage.Exclamation))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 対象ウインドウによって表示する"表示排他のメッセージ"のメッセージを返します。
        /// </summary>
        /// <param name="type">対象のウインドウ種類。</param>
        /// <returns>対象ウインドウによって表示する"表示排他のメッセージ"のメッセージ。</returns>
        public string GetWindowExclusionMessage(WindowManager.Types type)
        {
            // Any type without a case here, including every communication type, produces an empty
            // string.
            string result = string.Empty;
            switch (type)
            {
                case WindowManager.Types.FrequencyResponse:
                    // The template's {0} receives the localized window name, such as the frequency
                    // response title.
                    result = string.Format(WINDOW_EXCLUSION_MESSAGE, FREQ_RESPONSE_WINDOW);
                    break;
                case WindowManager.Types.SelfDiag:
                    result = string.Format(WINDOW_EXCLUSION_MESSAGE, SELF_DIAG_WINDOW);
                    break;
                case WindowManager.Types.AutoTuningLevel:
                    result = string.Format(WINDOW_EXCLUSION_MESSAGE, AUTO_TUNING_LEVEL_WINDOW);
                    break;
                case WindowManager.Types.AutoTuning:
                    result = string.Format(WINDOW_EXCLUSION_MESSAGE, AUTO_TUNING_WINDOW);
                    break;
                case WindowManager.Types.AutoAdjustment:
                    result = string.Format(WINDOW_EXCLUSION_MESSAGE, AUTO_ADJUSTMENT_WINDOW);
                    break;
                case WindowManager.Types.RealTimeServoAdjustment:
                    result = string.Format(WINDOW_EXCLUSION_MESSAGE, REAL_TIME_SERVO_WINDOW);
                    break;
                case WindowManager.Types.AutoRealTimeServoAdjustment:
                    result = string.Format(WINDOW_EXCLUSION_MESSAGE, AUTO_REAL_TIME_SERVO_WINDOW);
                    break;
                case WindowManager.Types.TestOperation:
                    result = string.Format(WINDOW_EXCLUSION_MESSAGE, TEST_OPERATION_WINDOW);
                    break;
                case WindowManager.Types.SwitchBox:
                    result = string.Format(WINDOW_EXCLUSION_MESSAGE, SWITCH_BOX_WINDOW);
                    break;
            }
            return result;
        }

        /// <summary>
        /// 対象ウインドウによって表示する"通信排他のメッセージ"のメッセージを返します。
        /// </summary>
        /// <param name="type">対象のウインドウ種類。</param>
        /// <returns>対象ウインドウによって表示する"通信排他のメッセージ"のメッセージ。</returns>
        public string GetCommunicationExclusionMessage(WindowManager.Types type)
        {
            // Only the five communication window types are handled; any other type gives an empty
            // string.
            string result = string.Empty;
            switch (type)
            {
                case WindowManager.Types.ParameterSetting:
                    result = string.Format(COMMUNICATION_EXCLUSION_MESSAGE, PARAMETER_COMMUNICATION);
                    break;
                case WindowManager.Types.ProgramSetting:
                    result = string.Format(COMMUNICATION_EXCLUSION_MESSAGE, PROGRAM_COMMUNICATION);
                    break;
                case WindowManager.Types.IndirectDataSetting:
                    result = string.Format(COMMUNICATION_EXCLUSION_MESSAGE, INDIRECT_DATA_COMMUNICATION);
                    break;
                case WindowManager.Types.Oscilloscope:
                    result = string.Format(COMMUNICATION_EXCLUSION_MESSAGE, OSCILLO_COMMUNICATION);
                    break;
                case WindowManager.Types.FrequencySpectrum:
                    result = string.Format(COMMUNICATION_EXCLUSION_MESSAGE, FREQ_SPECTRUM_COMMUNICATION);
                    break;
            }
            return result;
        }

        /// <summary>
        /// 対象メッセージを表示します。
        /// </summary>
        /// <param name="message">メッセージ</param>
        public void ShowErrorMessageText(string message)
        {
            // The text is shown as given, with no key lookup or string.Format, so braces in it
            // need no escaping.
            ShowMessage(message, VPH_COMMON_DIALOGTITLE,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 対象キーのメッセージを表示します。
        /// </summary>
        /// <param name="messageKey">読み込むXMLからメッセージを探すためのキー</param>
        public void ShowErrorMessage(string messageKey, params object[] messageArgs)
        {
            // The text looked up by key goes through string.Format with messageArgs, so any
            // literal braces in it must be doubled.
            var message = LanguageXmlSettings.getValue(messageKey);
            message = string.Format(message, messageArgs);
            ShowMessage(message, VPH_COMMON_DIALOGTITLE,
                                            MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 対象キーのメッセージをタスクモーダルか、対象ウィンドウでモーダルな表示を
        /// 指定して表示します
        /// </summary>
        /// <param name="isTaskModal">タスクモーダルであるか</param>
        /// <param name="messageKey">読み込むXMLからメッセージを探すためのキー</param>
        /// <param name="messageArgs">メッセージがフォーマットの場合の可変長の引数</param>
        public void ShowErrorMessage(bool isTaskModal, string messageKey, params object[] messageArgs)
        {
            var message = LanguageXmlSettings.getValue(messageKey);
            message = string.Format(message, messageArgs);
            // The two branches differ only in the display call; title, button and icon are the
            // same.
            if (isTaskModal)
            {
                ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE,
                                               MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                ShowMessage(message, VPH_COMMON_DIALOGTITLE,
                                           MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 共通タイトルでタスクモーダルのメッセージを表示します。
        /// </summary>
        protected MessageBoxResult ShowTaskModalMessage(string message, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult? defaultButton = null)
        {
            // Unlike the other helpers here, this uses COMMON_MESSAGE_TITLE rather than
            // VPH_COMMON_DIALOGTITLE as the title.
            return ShowTaskModalMessage(message, COMMON_MESSAGE_TITLE, button, icon, defaultButton);
        }

        /// <summary>
        /// オーバーライドした画面にメッセージボックスを表示させます
        /// </summary>
        /// <param name="button">メッセージボックスに表示するボタンを指定</param>
        /// <param name="icon">メッセージボックスに使用するアイコンを指定</param>
        /// <param name="messageKey">読み込むXMLからメッセージを探すためのキー</param>
        /// <param name="messageArgs">可変数引数</param>
        protected MessageBoxResult ShowMessage(MessageBoxButton button, MessageBoxImage icon, string messageKey, params object[] messageArgs)
        {
            // Returns the button the user pressed, so callers can branch on it; the title is
            // VPH_COMMON_DIALOGTITLE.
            var messageArg = string.Format(LanguageXmlSettings.getValue(messageKey), messageArgs);
            return ShowMessage(messageArg, VPH_COMMON_DIALOGTITLE, button, icon);
        }

        #region "暫定対応(自画面の表示排他チェックにて使用)"

        /// <summary>
        /// 指定クラスの管理対象のウィンドウ名を取得する
        /// </summary>
        protected string GetWindowNameWord<T>()
        {
            // Passes false to GetManagedWindowTitle for class T; GetDuringCommunicationWord passes
            // true.
            return WinMng.GetManagedWindowTitle<T>(false);
        }

        /// <summary>
        /// 指定クラスの通信中の管理対象のウィンドウ名を取得する
        /// </summary>
        protected string GetDuringCommunicationWord<T>()
        {
            return WinMng.GetManagedWindowTitle<T>(true);
        }

        /// <summary>
        /// 表示中の管理ウィンドウを追加します。
        /// </summary>
        public void AddManagedWindow()
        {
            // WindowManager returns the new serial through the out parameter. The status records
            // this view model, not a Window, so its ManagedWindow stays null.
            WinMng.AddManagedWindow(WindowType, new WindowStatus(this), out this.serialNumber_);
        }

        /// <summary>
        /// 指定した管理中のウィンドウを削除します。
        /// </summary>
        public void RemoveManagedWindow()
        {
            // Uses the same WindowType and serial as AddManagedWindow; if AddManagedWindow was
            // never called, the serial is still -1.
            WinMng.RemoveManagedWindow(WindowType, this.serialNumber_);
        }

        #endregion

        /// <summary>
        /// デバイス通信中ステータスOnにします。
        /// </summary>
        protected void CommunicationToDeviceOn()
        {
            // Sets the flag on this instance's registry entry; CommunicationToDeviceOff clears it
            // again.
            SetCommunicationToDevice(true);
        }

        /// <summary>
        /// デバイス通信中ステータスOffにします。
        /// </summary>
        protected void CommunicationToDeviceOff()
        {
            SetCommunicationToDevice(false);
        }

        /// <summary>
        /// デバイス通信中ステータスを設定します。
        /// </summary>
        /// <param name="isDuringCommunication">デバイス通信中データ リアルタイム通信無効要求(true：有効/false：無効)。</param>
        private void SetCommunicationToDevice(bool isDuringCommunication)
        {
            // Looks up this instance's own entry by type and serial. If none is found, for example
            // before AddManagedWindow, the call does nothing.
            WindowStatus thisWinStatus = WindowManager.Instance.GetManagedWindow(WindowType, serialNumber_);
            if(thisWinStatus != null)
            {
                thisWinStatus.IsDuringCommunication = isDuringCommunication;
            }
        }

        #endregion
    }
}
