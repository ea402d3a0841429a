/*
 * Runs a dialog that takes a switch number and, after confirmation, toggles the connected device
 * between maintenance and communication mode. OnInitialize checks the visibility and language
 * files, resets the input to 0, builds the warning icon and starts a one-second USB poll. Any
 * failure along the way goes to CloseAction, which raises one close request unless OnClosing has
 * already run. Typed text is parsed into the shared FunctionalModeSwitchingModel singleton, and
 * IsMatch compares it with the current switch code. isOwnDeactivated_ is set around this view
 * model's own message boxes so that window deactivation does not close the dialog while they are
 * up.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Model;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.Service;
using ZalroRo.Service.DeviceConnection;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// 通信モード切替画面 VM
    /// </summary>
    public class FunctionalModeSwitchingViewModel : ViewModelBase
    {
        /// <summary>
        /// スイッチ番号最小値
        /// </summary>
        private const int MIN_VALUE = 0;

        /// <summary>
        /// スイッチ番号最大値
        /// </summary>
        private const int MAX_VALUE = int.MaxValue;

        /// <summary>
        /// 通信モード切替画面のログ発行対象ID
        /// </summary>
        private const int LOG_EVENT_ID = 2080702;

        /// <summary>
        /// UsbCheckTimer
        /// </summary>
        private DispatcherTimer usbCheckTimer_;

        /// <summary>
        /// Deactivated 要因確認フラグ
        /// </summary>
        private bool isOwnDeactivated_ = false;

        /// <summary>
        /// CloseWindow時フラグ
        /// </summary>
        private bool isClosing_;

        /// <summary>
        /// アイコン画像
        /// </summary>
        private BitmapSource iconSource_;

        /// <summary>
        /// 切替実行(OK)ボタンコマンド
        /// </summary>
        private DelegateCommand switchFunctionalModeCommand_;

        /// <summary>
        /// Deactivatedコマンド
        /// </summary>
        private DelegateCommand deactivatedCommand_;

        /// <summary>
        /// FunctionalModeSwitching Model
        /// </summary>
        private FunctionalModeSwitchingModel modelInstance_ =
            FunctionalModeSwitchingModel.Instance;

        #region メッセージ定義

        /// <summary>
        /// USBアクセスエラーメッセージ
        /// </summary>
        private readonly string USB_ACCESS_ERROR =
            LanguageXmlSettings.getValue("commonUsbAccessError");

        /// <summary>
        /// スイッチ番号が範囲外の場合のメッセージ
        /// </summary>
        private readonly string OUT_OF_RANGE_MESSAGE =
            LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        /// <summary>
        /// スイッチ番号で無効な値が入力された場合のメッセージ
        /// </summary>
        private readonly string INVALID_INPUT_MESSAGE =
            LanguageXmlSettings.getValue("commonNotIntegerMessage");

        /// <summary>
        /// SW=0から呼び出されメンテナンスモードに切り替えるメッセージ
        /// </summary>
        private readonly string SWITCH_MAINTENANCE_MODE_MESSAGE =
            LanguageXmlSettings.getValue("mainToolBarSwitchMaintenanceModeMessage");

        /// <summary>
        /// MaintenanceModeから切り替えるメッセージ
        /// </summary>
        private readonly string SWITCH_COMMUNICATION_MODE_MESSAGE =
            LanguageXmlSettings.getValue("mainToolBarSwitchCommunicationModeMessage");

        /// <summary>
        /// MaintenanceModeから切り替えが不可能であることを示すメッセージ
        /// </summary>
        private readonly string CANT_SWITCHING_COMMUNICATION_MODE_MESSAGE =
            LanguageXmlSettings.getValue("mainToolBarCantSwitchCommunicationModeMessage");

        /// <summary>
        /// SW=0から呼び出された場合で、MTON信号が入力されていたら切り替えられないことを示すメッセージ
        /// </summary>
        private readonly string CANT_SWITCHING_COMMUNICATION_MODE_MTON_SIGNAL_ON_MESSAGE =
            LanguageXmlSettings.getValue("mainToolBarCantSwitchCommunicationModeMTONSignalOnMessage");

        #endregion

        /// <summary>
        /// 通信モード切替画面 VM
        /// </summary>
        public FunctionalModeSwitchingViewModel()
        {
            // Subscribes to the model singleton for the lifetime of this instance. Each property
            // change the model announces is re-raised here under the same name through
            // ModelPropertyChanged.
            modelInstance_.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(
                 this.ModelPropertyChanged);
        }

        #region LifeCycle

        /// <summary>
        /// WindowType
        /// </summary>
        protected override WindowManager.Types WindowType
        {
            get { return WindowManager.Types.FunctionalModeSwitching; }
        }

        /// <summary>
        /// 通信モード切替画面初期化
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnInitialize(object parameter)
        {
            // The checks run in a fixed order: file existence first, then the visibility-file
            // reflect prompt. The dialog is reset and the USB timer started only when both pass,
            // so an early return leaves usbCheckTimer_ null, which StopUsbCheckTimer accepts.
            base.OnInitialize(parameter);

            //VisibilityファイルのPath確認
            if (!modelInstance_.CheckVisibilityAndLanguageFile())
            {
                CloseAction();
                return;
            }

            //Visibilityファイルの他ソフト変更確認
            if (!this.ReflectVisibilityFile())
            {
                CloseAction();
                return;
            }

            // Cleared here so that a flag left by an earlier OnClosing does not suppress
            // CloseAction or InputComplete.
            this.isClosing_ = false;

            //通信モード切替画面初期化
            this.modelInstance_.InputSwitchCode = 0;
            // The input starts at 0 each time the dialog opens, and raising the change pushes "0"
            // back into the text box. IsMatch is therefore false at start unless the current
            // switch code is itself 0.
            this.RaisePropertyChanged(() => this.InputSwitchCodeText);

            //アイコンを作成し、バインドに紐づける
            this.CreateIconImage(System.Drawing.SystemIcons.Warning);

            // SetCaption fills the model's caption, which reaches the view through the forwarded
            // PropertyChanged. IsMatch is raised explicitly because it is computed in this view
            // model from two model values.
            this.modelInstance_.SetCaption();
            this.RaisePropertyChanged(() => this.IsMatch);
            // The poll starts only after both checks above have passed, so a dialog that closed
            // during initialization has no timer running.
            this.StartUsbCheckTimer();
            this.AddManagedWindow();
        }

        /// <summary>
        /// VisibilityFileを読み込み反映する
        /// </summary>
        /// <returns>
        /// true:反映完了
        /// false:反映されなかった
        /// </returns>
        private bool ReflectVisibilityFile()
        {
            // ret starts true and is flipped only inside the callback, so the result depends on
            // the callback running before Raise returns. With no handler attached to the request,
            // Raise invokes no callback and the method reports success. The field exists only
            // after the view has read VisibilityFileReflectRequest.
            bool ret = true;

            // Refreshes the path in the model first; VisibilityFilePath exposes that value to the
            // view that handles the request.
            this.modelInstance_.GetVisibilityFilePath();

            Confirmation confirm = new Confirmation();
            visibilityFileReflectRequest_.Raise(confirm, (Confirmation n) =>
            {
                //反映されなかったとき
                if (!n.Confirmed)
                {
                    ret = false;
                }
            });

            return ret;
        }

        /// <summary>
        /// 通信モード切替画面終了処理
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnUninitialize(object parameter)
        {
            // Unregisters the window, lets the base class tear down, and then stops the poll.
            RemoveManagedWindow();
            base.OnUninitialize(parameter);
            this.StopUsbCheckTimer();
        }

        /// <summary>
        /// 通信モード切替画面終了処理
        /// </summary>
        /// <returns>true:ウィンドウを閉じてもよい, false:ウィンドウを閉じない</returns>
        protected override bool OnClosing()
        {
            // From here on CloseAction raises nothing and InputComplete ignores input, so a timer
            // tick or deactivation arriving during shutdown cannot start a second close. The close
            // itself is always allowed.
            this.isClosing_ = true;
            return true;
        }

        /// <summary>
        /// 通信モード切替画面終了メソッド
        /// </summary>
        private void CloseAction()
        {
            if (this.isClosing_)
            {
                return;
            }

            CloseWindowNotification notice = new CloseWindowNotification();
            // The empty callback means nothing runs after the view handles the close.
            // closeRequest_ is created only by the CloseRequest getter, so the view must have
            // bound it before this point.
            this.closeRequest_.Raise(notice, (CloseWindowNotification CloseWindowConfirmation) =>
            {
            });
        }

        #endregion

        #region Event

        /// <summary>
        /// ModelPropertyChangedEvent
        /// </summary>
        /// <param name="sender">イベントを起動したオブジェクト</param>
        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Forwards the model's property name unchanged. View-model properties that share a
            // model property's name, such as Caption, SwitchCodeCaption, ButtonCaption and
            // VisibilityFilePath, are refreshed this way.
            this.RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// USB通信接続チェック
        /// </summary>
        private void UsbCheckTimer_Tick(object sender, EventArgs e)
        {
            // Runs on the dispatcher thread at each one-second tick. When the model reports the
            // USB link is not open, it shows the error task-modally and then requests close.
            if (!modelInstance_.IsUsbOpen)
            {
                ShowTaskModalMessage(USB_ACCESS_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                CloseAction();
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// 切替実行(OK)ボタンコマンド
        /// </summary>
        public DelegateCommand SwitchFunctionalModeCommand
        {
            get
            {
                // Created on first read and reused afterwards, so the view binds to a single
                // command instance.
                if (this.switchFunctionalModeCommand_ == null)
                {
                    this.switchFunctionalModeCommand_ =
                       new DelegateCommand(this.SwitchFunctionalModeExecute);
                }

                return this.switchFunctionalModeCommand_;
            }
        }

        /// <summary>
        /// 取消(Cancel)ボタンコマンド
        /// </summary>
        public DelegateCommand DeactivatedCommand
        {
            get
            {
                // Runs DeactivatedExecute, which closes the dialog unless isOwnDeactivated_ is
                // set.
                if (this.deactivatedCommand_ == null)
                {
                    this.deactivatedCommand_ =
                       new DelegateCommand(this.DeactivatedExecute);
                }

                return this.deactivatedCommand_;
            }
        }

        #endregion

        #region Const

        /// <summary>
        /// VisibilityFilePath設定変更確認要求
        /// </summary>
        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;

        /// <summary>
        /// VisibilityFilePath設定変更確認要求
        /// </summary>
        public IInteractionRequest VisibilityFileReflectRequest
        {
            get
            {
                if (this.visibilityFileReflectRequest_ == null)
                {
                    this.visibilityFileReflectRequest_ =
                        new InteractionRequest<Confirmation>();
                }

                return this.visibilityFileReflectRequest_;
            }
        }

        /// <summary>
        /// クローズ要求
        /// </summary>
        private InteractionRequest<CloseWindowNotification> closeRequest_;

        /// <summary>
        /// クローズ要求
        /// </summary>
        public IInteractionRequest CloseRequest
        {
            get
            {
                if (this.closeRequest_ == null)
                {
                    this.closeRequest_ = new InteractionRequest<CloseWindowNotification>();
                }

                return this.closeRequest_;
            }
        }

        #endregion

        #region EventMethod

        /// <summary>
        /// UsbCheck用DispatcherTimer起動
        /// </summary>
        private void StartUsbCheckTimer()
        {
            // Builds a new DispatcherTimer on each call. The one-second interval sets how quickly
            // a lost USB link leads to the error and close.
            usbCheckTimer_ = new DispatcherTimer();
            usbCheckTimer_.Tick += new EventHandler(UsbCheckTimer_Tick);
            usbCheckTimer_.Interval = new TimeSpan(0, 0, 0, 1);
            usbCheckTimer_.Start();
        }

        /// <summary>
        /// UsbCheck用タイマ停止
        /// </summary>
        private void StopUsbCheckTimer()
        {
            // The field is null when initialization returned before StartUsbCheckTimer or when the
            // timer was already stopped, so early or repeated calls just return.
            if( usbCheckTimer_ == null)
            {
                return;
            }
            // A new delegate removes the earlier subscription because delegates compare equal by
            // target and method. Nulling the field lets a later start build a fresh timer.
            usbCheckTimer_.Tick -= new EventHandler(UsbCheckTimer_Tick);
            usbCheckTimer_.Stop();
            usbCheckTimer_ = null;
        }

        /// <summary>
        /// 入力完了時の処理
        /// </summary>
        /// <param name="value">入力された値</param>
        private void InputComplete(string value)
        {
            // Input that arrives after OnClosing is dropped, so no error box appears on a closing
            // dialog.
            if (isClosing_)
            {
                return;
            }

            //アンフォーカスイベントに伝搬させない
            this.isOwnDeactivated_ = true;
            // Worked cases: "12" sets InputSwitchCode to 12. "-5" parses but fails the lower bound
            // and shows the out-of-range message. "abc" throws FormatException, and "99999999999"
            // exceeds Int32 and throws OverflowException; both show the not-an-integer message. On
            // every error the model keeps its previous value.
            try
            {
                int inputNumber = int.Parse(value);

                if (MIN_VALUE <= inputNumber &&
                   inputNumber <= MAX_VALUE)
                {
                    modelInstance_.InputSwitchCode = inputNumber;
                }
                else
                {
                    this.ShowMessage(OUT_OF_RANGE_MESSAGE,
                        VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (FormatException)
            {
                ShowMessage(INVALID_INPUT_MESSAGE,
                    VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (OverflowException)
            {
                this.ShowMessage(INVALID_INPUT_MESSAGE,
                    VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every path, so the deactivation guard is released and the OK button's
                // enabled state is re-evaluated even when the input was rejected.
                this.isOwnDeactivated_ = false;
                this.RaisePropertyChanged(() => this.IsMatch);
            }
        }

        /// <summary>
        /// 設定実行(OK)ボタンコマンドの実行メソッド
        /// </summary>
        private void SwitchFunctionalModeExecute()
        {
            //アンフォーカスイベントに伝搬させない
            this.isOwnDeactivated_ = true;

            // The steps are: read the current mode, confirm with the user, require
            // IsAvailableReboot, and in communication or normal mode refuse while the MTON signal
            // is on. Only then is the mode switched. Declining or failing the reboot check returns
            // with the dialog open; later outcomes end in CloseAction.
            try
            {
                Usb.Usb.NetworkModes currentMode = modelInstance_.GetFunctionMode();
                string displayMessage = "";
                // The confirmation text depends on the mode being left: maintenance mode asks to
                // go to communication mode, and communication mode asks to go to maintenance mode.
                switch (currentMode)
                {
                    case Usb.Usb.NetworkModes.MaintenanceMode:
                        displayMessage = SWITCH_COMMUNICATION_MODE_MESSAGE;
                        break;
                    case Usb.Usb.NetworkModes.CommunicateMode:
                        displayMessage = SWITCH_MAINTENANCE_MODE_MESSAGE;
                        break;
                }

                // Any result but OK leaves the mode unchanged. The flag is cleared by hand because
                // this return skips the reset at the end of the method.
                if (MessageBoxResult.OK !=
                    ShowMessage(displayMessage, VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OKCancel, MessageBoxImage.Exclamation))
                {
                    this.isOwnDeactivated_ = false;
                    return;
                }

                // The device is asked whether a reboot is possible only after the user agrees. A
                // refusal shows an error but keeps the dialog open.
                if (!modelInstance_.IsAvailableReboot())
                {
                    this.ShowMessage(CANT_SWITCHING_COMMUNICATION_MODE_MESSAGE,
                        VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.isOwnDeactivated_ = false;
                    return;
                }

                // MTON信号が入力されていないか確認し、入力されていたらメッセージを表示して切り替え不可とする
                if (currentMode == Usb.Usb.NetworkModes.CommunicateMode ||
                    currentMode == Usb.Usb.NetworkModes.NormalMode)
                {
                    // Unlike the reboot refusal, an active MTON signal also closes the dialog
                    // after the message.
                    if (modelInstance_.IsMTONSignalOn())
                    {
                        this.ShowMessage(
                            CANT_SWITCHING_COMMUNICATION_MODE_MTON_SIGNAL_ON_MESSAGE,
                            VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                        this.isOwnDeactivated_ = false;
                        this.CloseAction();
                        return;
                    }
                }

                // A RestartException from the switch is logged under LOG_EVENT_ID and shown as a
                // USB access error. The dialog then closes just as after a successful switch.
                try
                {
                    SwitchMode(currentMode);
                }
                catch (RestartException exception)
                {
                    Logger.ErrorException(LOG_EVENT_ID, exception);
                    ShowTaskModalMessage(USB_ACCESS_ERROR, VPH_COMMON_DIALOGTITLE,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                this.CloseAction();
            }
            catch (UsbException)
            {
                // A UsbException from any step in the outer try, including the initial mode query,
                // shows the USB error and closes the dialog.
                ShowTaskModalMessage(USB_ACCESS_ERROR, VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                this.CloseAction();
            }

            // Reached after the switch or a handled exception. The early returns above clear the
            // flag themselves.
            this.isOwnDeactivated_ = false;
        }

        /// <summary>
        /// 取消(Cancel)ボタンコマンドの実行メソッド
        /// </summary>
        private void DeactivatedExecute()
        {
            // isOwnDeactivated_ is true while this view model shows its own message boxes, whose
            // focus change would otherwise look like the user leaving the dialog. Only a
            // deactivation while the flag is false closes the dialog.
            if (!this.isOwnDeactivated_)
            {
                this.CloseAction();
            }
        }

        /// <summary>
        /// アイコンバインドデータ生成
        /// </summary>
        /// <param name="targetIcon">アイコン</param>
        private void CreateIconImage(System.Drawing.Icon targetIcon)
        {
            // Scales the given icon to 40×40 and converts it through a GDI HBITMAP into the WPF
            // BitmapSource that IconSource returns.
            System.Drawing.Icon icon = new System.Drawing.Icon(targetIcon, 40, 40);
            // GetHbitmap allocates a GDI object that the garbage collector does not free. The
            // finally block releases it with DeleteObject even if the conversion throws.
            IntPtr hBitmap = icon.ToBitmap().GetHbitmap();
            BitmapSource image;

            try
            {
                image =
                    Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap, IntPtr.Zero, Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }

            this.iconSource_ = image;
            // The bound image is set once per initialize and announced so that the view picks it
            // up.
            this.RaisePropertyChanged(() => this.IconSource);
        }

        /// <summary>
        /// モード切替
        /// </summary>
        /// <param name="currentMode">USB関連 モード定義</param>
        private void SwitchMode(Usb.Usb.NetworkModes currentMode)
        {
            // The service is fetched on each call from the ServiceFactory singleton and given this
            // view model's Connection.
            IDeviceConnectService deviceService =
                ServiceFactory.Instance.DeviceConnectService;

            // Sends the command for the opposite of currentMode. NormalMode and any other value
            // fall to the default case and send nothing; the caller closes the dialog afterwards
            // in either case.
            switch (currentMode)
            {
                case Usb.Usb.NetworkModes.MaintenanceMode:
                    deviceService.SwitchToCommunicationMode(Connection);
                    break;
                case Usb.Usb.NetworkModes.CommunicateMode:
                    deviceService.SwitchToMaintenanceMode(Connection);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// GDI's DeleteObject, used here to free the HBITMAP created in CreateIconImage.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(
            IntPtr hObject);

        #endregion

        #region Property

        /// <summary>
        /// Visibilityファイルのパス
        /// </summary>
        public string VisibilityFilePath
        {
            get
            {
                return this.modelInstance_.VisibilityFilePath;
            }
        }

        /// <summary>
        /// アイコン画像
        /// </summary>
        public BitmapSource IconSource
        {
            get
            {
                return this.iconSource_;
            }
        }

        /// <summary>
        /// 入力説明テキスト
        /// </summary>
        public string Caption
        {
            get
            {
                return this.modelInstance_.Caption;
            }
        }

        /// <summary>
        /// スイッチ番号項目名
        /// </summary>
        public string SwitchCodeCaption
        {
            get
            {
                return this.modelInstance_.SwitchCodeCaption;
            }
        }

        /// <summary>
        /// スイッチ番号テキスト
        /// </summary>
        /// <remarks>
        /// 取得処理では入力スイッチコードを文字列に変換して返却、
        /// 設定処理では入力された文字列に対して入力完了処理
        /// </remarks>
        public string InputSwitchCodeText
        {
            get
            {
                // Formats the model's integer. After a rejected entry, the text box shows the last
                // accepted number when the binding re-reads this value.
                return this.modelInstance_.InputSwitchCode.ToString();
            }
            set
            {
                // The text is not stored. InputComplete parses and validates it, and writes the
                // model only when it is in range.
                this.InputComplete(value);
            }
        }

        /// <summary>
        ///  起動ボタンキャプション
        /// </summary>
        public string ButtonCaption
        {
            get
            {
                return this.modelInstance_.ButtonCaption;
            }
        }

        /// <summary>
        /// アクティベートボタンの有効化、無効化フラグ
        /// </summary>
        public bool IsMatch
        {
            get
            {
                // True when the entered number equals the device's current switch code. For
                // example, current 1234 with input 1234 enables OK, but the 0 set on opening does
                // not.
                return this.modelInstance_.CurrentSwitchCode ==
                    this.modelInstance_.InputSwitchCode;
            }
        }

        #endregion
    }
}
