/*
 * Backs a dialog that switches a connected device between communication mode and maintenance mode.
 * OnInitialize checks the visibility and language files, asks the view to reflect the visibility
 * file, and reads the current mode over USB to pick the caption and button text. It then shows a
 * code built from the clock and starts a timer that closes the dialog once the device can no
 * longer be reopened. SwitchFunctionModeCommand asks the user to confirm, refuses while another
 * window is communicating, then switches according to the device's function status. isClosing_
 * blocks typed input and further close requests, and isOwnDeactivated_ stops the dialog's own
 * message boxes from causing the close that DeactivatedCommand otherwise performs.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.ComponentModel;
using ZalroRo.Application.Data.Files.MainToolBarFile;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Windows.Model;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.DeviceOperation;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace ZalroRo.Application.Windows.ViewModel {
    public class FunctionModeSwitchingViewModel : ViewModelBase {
        /// <summary>
        /// These localized texts are read once, when the type is first used, and stay fixed for the
        /// rest of the run.
        /// </summary>
        private readonly static string OUT_OF_RANGE_MESSAGE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");
        private readonly static string INVALID_INPUT_MESSAGE = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        private readonly static string SWITCH_MAINTENANCE_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarSwitchMaintenanceModeMessage");
        private readonly static string SWITCH_COMMUNICATION_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarSwitchCommunicationModeMessage");
        private readonly static string CANT_SWITCHING_COMMUNICATION_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchCommunicationModeMessage");
        private readonly static string CANT_SWITCHING_MAINTENANCE_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchMaintenanceModeMessage");
        private readonly static string CANT_SWITCHING_COMMUNICATION_MODE_MTON_SIGNAL_ON_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchCommunicationModeMTONSignalOnMessage");
        private readonly static string CANT_SWITCHING_DURING_COMMUNICATION_MESSAGE = LanguageXmlSettings.getValue("functionalModeSwitchingDuringCommunicationMessage");
        private readonly static string COMMUNICATION_MODE_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingCommunicationModeCaption");
        private readonly static string MAINTENANCE_MODE_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingMaintenanceModeCaption");
        private readonly static string COMMUNICATION_MODE_BUTTON_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingCommunicationModeButtonCaption");
        private readonly static string MAINTENANCE_MODE_BUTTON_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingMaintenanceModeButtonCaption");
        private readonly static string SWITCHING_CODE_CAPTION = LanguageXmlSettings.getValue("functionalModeSwitchingSwitchingCodeCaption");
        /// <summary>
        /// These are the bounds applied to the typed switching code in SetInputSwtichingCode; a
        /// parsed value of -5 falls below MIN_VALUE and is rejected with the out-of-range message.
        /// </summary>
        private const int MIN_VALUE = 0;
        private const int MAX_VALUE = Int32.MaxValue;

        #region フィールド
        /// <summary>
        /// This is the shared model instance; its property changes reach the view through
        /// ModelPropertyChanged.
        /// </summary>
        private FunctionModeSwitchingModel model_ = FunctionModeSwitchingModel.Instance;
        /// <summary>
        /// The timer is created in StartUsbCheckTimer only after setup succeeds, so it can still be
        /// null when OnUninitialize runs.
        /// </summary>
        private DispatcherTimer usbCheckTimer_;
        /// <summary>
        /// This is true while this view model shows its own message box, so the deactivation that
        /// the box causes does not close the dialog.
        /// </summary>
        private bool isOwnDeactivated_ = false;
        /// <summary>
        /// OnClosing sets this flag; once it is true, Close does nothing and typed input is
        /// ignored.
        /// </summary>
        private bool isClosing_ = false;

        private BitmapSource iconSource_;
        private string caption_ = string.Empty;
        /// <summary>
        /// The code stays -1 until SetSwitchingCode runs; typed input can never be negative, so
        /// IsMatchSwitchCode stays false until a real code is shown.
        /// </summary>
        private int switchingCode_ = -1;
        private int inputSwitchCode_;
        private string buttonCaption_ = string.Empty;

        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;
        private InteractionRequest<CloseWindowNotification> closeRequest_;
        #endregion

        #region プロパティ
        public string VisibilityFilePath {
            get {
                return model_.VisibilityFilePath;
            }
        }

        public BitmapSource IconSource {
            get {
                return this.iconSource_;
            }
            private set {
                this.iconSource_ = value;
                this.RaisePropertyChanged(() => this.IconSource);
            }
        }

        public string Caption {
            get {
                return this.caption_;
            }
            private set {
                this.caption_ = value;
                this.RaisePropertyChanged(() => this.Caption);
            }
        }

        /// <summary>
        /// This property is write-only: storing a new code refreshes only SwitchCodeCaption, the
        /// text built from it.
        /// </summary>
        private int SwitchingCode {
            set {
                this.switchingCode_ = value;
                this.RaisePropertyChanged(() => this.SwitchCodeCaption);
            }
        }

        public string SwitchCodeCaption {
            get {
                return String.Format(SWITCHING_CODE_CAPTION, this.switchingCode_);
            }
        }

        /// <summary>
        /// Only parsed, in-range values reach this setter; it refreshes both the echoed text and
        /// the match flag.
        /// </summary>
        private int InputSwitchCode {
            set {
                this.inputSwitchCode_ = value;
                this.RaisePropertyChanged(() => this.InputSwitchCodeText);
                this.RaisePropertyChanged(() => this.IsMatchSwitchCode);
            }
        }

        /// <summary>
        /// The getter returns the last accepted number, so after rejected input such as "abc" it
        /// still returns the previous value.
        /// </summary>
        public string InputSwitchCodeText {
            get {
                return this.inputSwitchCode_.ToString();
            }
            set {
                SetInputSwtichingCode(value);
            }
        }

        public string ButtonCaption {
            get {
                return this.buttonCaption_;
            }
            private set {
                this.buttonCaption_ = value;
                this.RaisePropertyChanged(() => this.ButtonCaption);
            }
        }

        /// <summary>
        /// With a shown code of 2090, for example, this turns true only once the user has typed
        /// exactly 2090.
        /// </summary>
        public bool IsMatchSwitchCode {
            get {
                return this.inputSwitchCode_ == this.switchingCode_;
            }
        }

        /// <summary>
        /// The factory is asked for this object on every access; it is not kept in a field.
        /// </summary>
        private FunctionModeSwitching FMSOperation {
            get {
                return DeviceOperationFactory.Instance.GetInstance<FunctionModeSwitching>();
            }
        }

        /// <summary>
        /// The configuration manager is read on each access; GetFunctionMode and SwitchFunctionMode
        /// take their device settings from it.
        /// </summary>
        private MainToolBarData MainToolBarDto {
            get {
                return ConfigDataManager.Instance.GetConfigData<MainToolBarData>();
            }
        }

        /// <summary>
        /// ReflectVisibilityFile raises the backing field directly, so this getter must have been
        /// read before OnInitialize reaches that call.
        /// </summary>
        public IInteractionRequest VisibilityFileReflectRequest {
            get {
                if (this.visibilityFileReflectRequest_ == null) {
                    this.visibilityFileReflectRequest_ = new InteractionRequest<Confirmation>();
                }
                return this.visibilityFileReflectRequest_;
            }
        }

        /// <summary>
        /// Close raises the backing field directly, so this getter must have been read before any
        /// path calls Close.
        /// </summary>
        public IInteractionRequest CloseRequest {
            get {
                if (this.closeRequest_ == null) {
                    this.closeRequest_ = new InteractionRequest<CloseWindowNotification>();
                }
                return this.closeRequest_;
            }
        }
        #endregion

        /// <summary>
        /// The view model subscribes to the shared model here, so that model changes are passed on
        /// to the view.
        /// </summary>
        public FunctionModeSwitchingViewModel() {
            model_.PropertyChanged += new PropertyChangedEventHandler(this.ModelPropertyChanged);
        }

        /// <summary>
        /// Setup stops at the first failed step: a failed file check or a declined visibility-file
        /// reflection closes the dialog before any USB access or timer start.
        /// </summary>
        protected override void OnInitialize(object parameter) {
            base.OnInitialize(parameter);
            if (model_.CheckVisibilityAndLanguageFile() == false) {
                this.Close();
                return;
            }
            if (this.ReflectVisibilityFile() == false) {
                this.Close();
                return;
            }

            // The flag is cleared before the USB read so that Close, which returns early while
            // isClosing_ is true, can still act if SetCaption fails.
            this.isClosing_ = false;
            // Starting at 0 keeps the match flag false, since a generated code is always at least
            // the year plus 2.
            this.InputSwitchCode = 0;

            this.CreateIconImage(SystemIcons.Warning);
            this.SetCaption();
            // If the dialog began closing during SetCaption, after a USB error for example, the
            // code, the timer and window registration are skipped.
            if (this.isClosing_) {
                return;
            }
            this.SetSwitchingCode();
            // The timer starts only after the mode has been read successfully once.
            this.StartUsbCheckTimer();

            // Registration comes last, so every early return leaves the dialog unregistered.
            this.AddManagedWindow();
        }

        protected override void OnUninitialize(object parameter) {
            // The timer is null here when OnInitialize returned before StartUsbCheckTimer.
            if (this.usbCheckTimer_ != null) {
                this.usbCheckTimer_.Stop();
            }
            this.RemoveManagedWindow();
            base.OnUninitialize(parameter);
        }

        protected override bool OnClosing() {
            this.isClosing_ = true;
            return true;
        }

        /// <summary>
        /// This re-raises the model's change under the same name, so bindings to pass-through
        /// properties such as VisibilityFilePath refresh.
        /// </summary>
        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            this.RaisePropertyChanged(e.PropertyName);
        }

        #region USBチェック
        /// <summary>
        /// The handler runs once per interval; both a false return from ReopenDevice and a
        /// UsbException count as a lost connection.
        /// </summary>
        private void UsbCheckTimerTick(object sender, EventArgs e) {
            bool isNotOpen = false;
            try {
                isNotOpen = !this.FMSOperation.ReopenDevice();
            }
            catch (UsbException) {
                isNotOpen = true;
            }
            finally {
                if (isNotOpen) {
                    //対象機器と接続できていない場合はエラーメッセージを出して画面を閉じる。
                    this.usbCheckTimer_.Stop();
                    // The timer is already stopped here, so no later tick repeats the error while
                    // this message box is open.
                    ShowUsbErrorMessage();
                    this.Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// 画面共用ファイルの反映処理
        /// </summary>
        /// <returns>処理結果[true:成功、false:失敗]</returns>
        private bool ReflectVisibilityFile() {
            // The result defaults to true, so if the request never calls back the reflection
            // counts as successful; otherwise the Confirmed answer decides.
            bool isSuccess = true;
            // The path is stored on the model first, so VisibilityFilePath already holds it when
            // the request is raised.
            this.model_.SetVisibilityFilePath();
            Confirmation confirmation = new Confirmation();
            this.visibilityFileReflectRequest_.Raise(confirmation, n => {
                isSuccess = n.Confirmed;
            });
            return isSuccess;
        }

        /// <summary>
        /// USBチェック用のタイマーを有効化
        /// </summary>
        private void StartUsbCheckTimer() {
            this.usbCheckTimer_ = new DispatcherTimer();
            this.usbCheckTimer_.Tick += new EventHandler(this.UsbCheckTimerTick);
            //アプリケーション初期化を待ってモードを取得するため、最初の1秒時間あける
            this.usbCheckTimer_.Interval = new TimeSpan(0, 0, 0, 1);
            this.usbCheckTimer_.Start();
        }

        #region キャプション設定
        /// <summary>
        /// アイコンをBitmapImageに変換
        /// </summary>
        /// <param name="icon">アイコンデータ</param>
        private void CreateIconImage(Icon icon) {
            BitmapSource bitmapSource = null;
            try {
                bitmapSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally {
                // The finally block disposes the icon even if conversion throws, so the caller
                // gives up ownership of the icon it passes in.
                icon.Dispose();
            }
            IconSource = bitmapSource;
        }

        /// <summary>
        /// キャプションの設定
        /// </summary>
        private void SetCaption() {
            try {
                // A mode other than COMMUNICATION or MAINTENANCE leaves both captions as they
                // were, which is empty on first display.
                switch (this.GetFunctionMode()) {
                    case FunctionModeSwitching.FunctionModes.COMMUNICATION:
                        this.Caption = COMMUNICATION_MODE_CAPTION;
                        this.ButtonCaption = COMMUNICATION_MODE_BUTTON_CAPTION;
                        break;
                    case FunctionModeSwitching.FunctionModes.MAINTENANCE:
                        this.Caption = MAINTENANCE_MODE_CAPTION;
                        this.ButtonCaption = MAINTENANCE_MODE_BUTTON_CAPTION;
                        break;
                }
            }
            catch (UsbException) {
                // A USB failure while reading the mode shows the error and closes; OnInitialize
                // checks isClosing_ right after this call.
                ShowUsbErrorMessage();
                this.Close();
            }
        }

        /// <summary>
        /// 機能モード状態を取得。
        /// </summary>
        private FunctionModeSwitching.FunctionModes GetFunctionMode() {
            // The device is asked for its mode using the ModeDevice setting from the main toolbar
            // configuration.
            return this.FMSOperation.GetFunctionMode(this.MainToolBarDto.FunctionMode.ModeDevice);
        }
        #endregion

        #region 切り替えコード設定
        /// <summary>
        /// 切り替えコードの設定
        /// </summary>
        private void SetSwitchingCode() {
            this.SwitchingCode = CreateSwitchingCode();
        }

        /// <summary>
        /// 現在時刻を基に数値コードを生成。
        /// </summary>
        /// <returns>数値コード</returns>
        private int CreateSwitchingCode() {
            DateTime nowTime = DateTime.Now;
            // The code is the sum of the local clock's parts; for a year Y it lies between Y+2
            // (month 1, day 1, midnight) and Y+184 (12+31+23+59+59), so many moments give the same
            // code.
            return nowTime.Year + nowTime.Month + nowTime.Day
                + nowTime.Hour + nowTime.Minute + nowTime.Second;
        }

        /// <summary>
        /// 入力された切り替えコードを保持する。
        /// 入力チェックNG時はエラーメッセージを表示。
        /// </summary>
        /// <param name="text">入力された切り替えコードの文字列</param>
        private void SetInputSwtichingCode(string text) {
            // Input that arrives after closing has begun is dropped without validation or
            // messages.
            if (this.isClosing_ == true) {
                return;
            }

            int switchCode = 0;
            // Text that is not an integer or lies outside the Int32 range, such as "abc" or
            // "3000000000", fails here, and the stored code keeps its previous value.
            if (Int32.TryParse(text, out switchCode) == false) {
                //数値に変換できない場合は終了
                this.ShowErrorMessage(INVALID_INPUT_MESSAGE);
                return;
            }
            if (switchCode < MIN_VALUE || MAX_VALUE < switchCode) {
                //入力値範囲チェック
                this.ShowErrorMessage(OUT_OF_RANGE_MESSAGE);
                return;
            }
            this.InputSwitchCode = switchCode;
        }
        #endregion

        #region メッセージ処理
        /// <summary>
        /// エラーメッセージを表示
        /// </summary>
        /// <param name="message">メッセージ</param>
        private void ShowErrorMessage(string message) {
            // Error boxes go through ShowAppMessage so that they do not set off the deactivation
            // close.
            this.ShowAppMessage(message, COMMON_MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// USB通信エラーメッセージの表示
        /// </summary>
        private void ShowUsbErrorMessage() {
            // The USB error uses the task-modal variant, which is guarded by isOwnDeactivated_ in
            // the same way.
            this.ShowTaskMessage(USB_ACCESS_ERROR_MESSAGE, COMMON_MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// アプリケーションメッセージの表示
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="button">ボタン</param>
        /// <param name="icon">アイコン</param>
        /// <param name="defaultButton">
        /// 初期選択ボタン
        /// 0:Noneの場合DefaultResultに設定された値になる。
        /// </param>
        /// <returns>選択ボタン</returns>
        private MessageBoxResult ShowAppMessage(string message, string title, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult? defaultButton = default(MessageBoxResult?)) {
            // The flag is raised only for the length of the blocking call, covering the focus loss
            // that the box causes.
            this.isOwnDeactivated_ = true;
            var result = this.ShowMessage(message, title, button, icon, defaultButton);
            this.isOwnDeactivated_ = false;
            return result;
        }

        /// <summary>
        /// アプリケーションメッセージの表示
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="button">ボタン</param>
        /// <param name="icon">アイコン</param>
        /// <param name="defaultButton">
        /// 初期選択ボタン
        /// 0:Noneの場合DefaultResultに設定された値になる。
        /// </param>
        /// <returns>選択ボタン</returns>
        private MessageBoxResult ShowTaskMessage(string message, string title, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult? defaultButton = default(MessageBoxResult?)) {
            this.isOwnDeactivated_ = true;
            var result = this.ShowTaskModalMessage(message, title, button, icon, defaultButton);
            this.isOwnDeactivated_ = false;
            return result;
        }
        #endregion 

        /// <summary>
        /// Close returns early once closing has begun, so error paths that run after that raise no
        /// further close request.
        /// </summary>
        private void Close() {
            if (this.isClosing_) {
                return;
            }
            CloseWindowNotification notification = new CloseWindowNotification();
            this.closeRequest_.Raise(notification);
        }

        #region 切り替えコマンド
        private DelegateCommand switchFunctionModeCommand_;
        public DelegateCommand SwitchFunctionModeCommand {
            get {
                if (this.switchFunctionModeCommand_ == null) {
                    switchFunctionModeCommand_ = new DelegateCommand(this.SwitchFunctionModeExecute);
                }

                return switchFunctionModeCommand_;
            }
        }

        /// <summary>
        /// The order matters: the user confirms first, then other windows are checked, and only
        /// then is the device switched; a UsbException at any step shows the USB error and closes.
        /// </summary>
        private void SwitchFunctionModeExecute() {
            try {
                //切り替えコードの検証
                if (this.AcceptsSwitchingFunctionMode() == false) {
                    return;
                }
                //他ウインドウで通信中の場合は終了
                if (this.IsDuringCommunicationOtherWindow()) {
                    return;
                }

                this.SwitchFunctionMode();
            }
            catch (UsbException) {
                ShowUsbErrorMessage();
                this.Close();
            }
        }

        /// <summary>
        /// 機能モード切替の可否の確認
        /// </summary>
        /// <returns>処理結果[true：切り替える、false：切り替えない]</returns>
        private bool AcceptsSwitchingFunctionMode() {
            //機能モード切替の問い合わせ文を取得し、問い合わせを行う。
            var message = string.Empty;
            // The question depends on the current mode; CANT_SWITCH_TO_MAINTENANCE reports an
            // error and closes, and any other mode returns false without a message.
            switch (this.GetFunctionMode()) {
                //現在、通信OFFモードの場合はメンテナンスモードに切り替える。
                case FunctionModeSwitching.FunctionModes.COMMUNICATION:
                    message = SWITCH_MAINTENANCE_MODE_MESSAGE;
                    break;
                //現在、メンテナンスモードの場合は通信OFFモードに切り替える。
                case FunctionModeSwitching.FunctionModes.MAINTENANCE:
                    message = SWITCH_COMMUNICATION_MODE_MESSAGE;
                    break;

                //現在、メンテナンスモードを切り替えることができない場合は、通知して終了する。
                case FunctionModeSwitching.FunctionModes.CANT_SWITCH_TO_MAINTENANCE:
                    this.ShowErrorMessage(CANT_SWITCHING_MAINTENANCE_MODE_MESSAGE);
                    this.Close();
                    return false;
                default:
                    return false;
            }

            // Any answer other than OK cancels the switch.
            if (this.ShowAppMessage(message, COMMON_MESSAGE_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 機能モードの切り替え
        /// </summary>
        private void SwitchFunctionMode() {
            // The direction of the switch is chosen from the function status, not from the mode
            // read in AcceptsSwitchingFunctionMode.
            switch (this.FMSOperation.GetFunctionStatus(this.MainToolBarDto)) {
                //送受信OFF状態の場合はメンテナンスモードに切り替え
                case FunctionModeSwitching.FunctionStatuses.SEND_RECEIVE_OFF:
                    this.FMSOperation.SwitchToMaintenanceMode();
                    break;

                //スキャナ通信OFF状態の場合は通信モードに切り替え
                case FunctionModeSwitching.FunctionStatuses.SCANNER_OFF:
                    this.FMSOperation.SwitchToCommunicationMode();
                    break;

                //ディスプレイ送受信OFF状態の場合はエラー
                case FunctionModeSwitching.FunctionStatuses.DISPLAY_SEND_RECEIVE_OFF:
                    // After showing this error the method still reaches Close below, while the
                    // default case returns and leaves the dialog open.
                    this.ShowErrorMessage(CANT_SWITCHING_COMMUNICATION_MODE_MTON_SIGNAL_ON_MESSAGE);
                    break;

                //切り替え不可ならエラー
                default:
                    this.ShowErrorMessage(CANT_SWITCHING_COMMUNICATION_MODE_MESSAGE);
                    return;
            }
            // This is reached after either successful switch and after the display status error.
            this.Close();
        }

        /// <summary>
        /// 他ウインドウが通信中かを判定し、通信中の場合はエラーメッセージを表示
        /// </summary>
        /// <returns>処理結果[true：通信中のウインドウあり、false：通信中のウインドウなし]</returns>
        private bool IsDuringCommunicationOtherWindow() {
            var result = false;
            var otherWindowName = string.Empty;
            // Only SetFreeCurvePatternWindow is checked; an empty word from
            // GetDuringCommunicationWord is treated as no window communicating.
            if (WinMng.HasDuringCommunicationWindow<SetFreeCurvePatternWindow>()) {
                otherWindowName = this.GetDuringCommunicationWord<SetFreeCurvePatternWindow>();
            }

            // The window word that was found is inserted into the localized message with
            // string.Format before the error is shown.
            if (!string.IsNullOrEmpty(otherWindowName)) {
                //通信中のビューが存在した場合はエラーメッセージを出す。
                ShowErrorMessage(string.Format(CANT_SWITCHING_DURING_COMMUNICATION_MESSAGE, otherWindowName));
                result = true;
            }
            return result;
        }
        #endregion

        #region Deactivatedコマンド
        private DelegateCommand deactivatedCommand_;
        public DelegateCommand DeactivatedCommand {
            get {
                if (this.deactivatedCommand_ == null) {
                    deactivatedCommand_ = new DelegateCommand(this.DeactivatedExecute);
                }

                return deactivatedCommand_;
            }
        }

        /// <summary>
        /// The dialog closes whenever it loses focus, except while one of its own message boxes
        /// holds the focus.
        /// </summary>
        private void DeactivatedExecute() {
            //自ら非アクティブになった場合はキャンセルしない。
            if (this.isOwnDeactivated_) {
                return;
            }
            Close();
        }
        #endregion
    }
}
