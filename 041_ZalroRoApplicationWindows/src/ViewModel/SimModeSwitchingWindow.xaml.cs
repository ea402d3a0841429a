/*
 * Backs a window that switches the device between normal and simulation mode, relaying a singleton
 * model's change notices to bindings. Initialization checks the visibility and language files, has
 * the view apply the visibility file, resets the code to 0 and starts a one-second USB check
 * timer. Entered text is parsed into the model, and IsMatch compares it with the model's current
 * code. The switch command confirms, refuses while reboot is unavailable or the MT ON signal is
 * on, then writes mode values over USB and requests the matching device mode.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Application.Usb;
using ZalroRo.Service;
using ZalroRo.Application.Windows.Model;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Xml;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// シミュレーションモード切り替え画面のViewModel
    /// </summary>
    public class SimModeSwitchingViewModel : ViewModelBase
    {
        #region 定数
        // シミュレーション切替コードの最小値
        private const Int32 MIN_VALUE = 0;
        // シミュレーション切替コードの最大値
        private const Int32 MAX_VALUE = Int32.MaxValue;

        // イベントログのイベントID
        private const Int32 LOG_EVENT_ID = 2080702;

        #region メッセージID対応の表示メッセージ
        /// <summary>
        /// These message texts are looked up from the language settings once, when the view model
        /// is constructed.
        /// </summary>
        private readonly String USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        private readonly String OUT_OF_RANGE_MESSAGE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");
        private readonly String INVALID_INPUT_MESSAGE = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        private readonly String SWITCH_SIMULATION_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarSwitchSimModeMessage");
        private readonly String SWITCH_NORMAL_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarSwitchNoramlModeMessage");
        private readonly String CANT_SWITCHING_MODE_NETWORK_ON_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchNMLSimModeNetworkOnMessage");
        private readonly String CANT_SWITCHING_MODE_MTON_SIGNAL_ON_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchNMLSimModeMTONSignalOnMessage");
        #endregion
        #endregion
        #region メンバ変数
        // モデルのインスタンス
        private SimModeSwitchingModel modelInstance_ = SimModeSwitchingModel.Instance;

        // USB IOマネージャ接続確認用タイマー
        private DispatcherTimer usbCheckTimer_;

        // 自ウィンドウ以外の画面が表示されたとき アプリケーション自体が非アクティブになる事を抑止する為の変数
        private Boolean isOwnDeactivated_;

        // ウィンドウが閉じられる処理中かのフラグ
        private Boolean isClosing_;

        // アイコン画像
        private BitmapSource iconSource_;

        #region コマンド
        // 切替コマンド
        private DelegateCommand switchSimModeCommand_;

        // 非アクティブコマンド
        private DelegateCommand deactivatedCommand_;
        #endregion

        #region Interactionリクエスト
        // 可視性ファイル適用Interactionリクエスト
        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;

        // 閉じる依頼リクエスト
        private InteractionRequest<CloseWindowNotification> closeRequest_;
        #endregion
        #endregion

        #region ネイティブメソッドの参照
        /// <summary>
        /// 指定された論理 GDI オブジェクトを削除し、オブジェクトが使用していたメモリをすべて解放すると、この関数は論理ペン、ブラシ、フォント、ビットマップ、リージョン、またはパレットに対して使用されます。
        /// </summary>
        /// <param name="hObject">論理ペン、ブラシ、フォント、ビットマップ、リージョン、またはパレットへのハンドル</param>
        /// <returns>成功時はTrue／失敗時はFalse</returns>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);
        #endregion
        #region プロパティ
        /// <summary>
        /// 可視性ファイルのパス
        /// </summary>
        public String VisibilityFilePath
        {
            get
            {
                return modelInstance_.VisibilityFilePath;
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
        /// キャプション文言
        /// </summary>
        public String Caption
        {
            get
            {
                return modelInstance_.Caption;
            }
        }

        /// <summary>
        /// シミュレーション切替コードキャプション
        /// </summary>
        public String SwitchCodeCaption
        {
            get
            {
                return modelInstance_.SwitchCodeCaption;
            }
        }

        /// <summary>
        /// 入力されたシミュレーション切替コード
        /// </summary>
        public String InputSwitchCodeText
        {
            // Reads the model's integer as text, so after OnInitialize sets it to 0 the bound text
            // is "0".
            get
            {
                // ModelInstanceではInt型を取得する事になっているが、Stringでやり取りした方が相互変換が省かれるのでこういう形になっている
                return modelInstance_.InputSwitchCode.ToString();
            }
            // Every assignment goes through InputComplete, which parses and range-checks before
            // the model is touched; invalid text leaves the model value unchanged.
            set
            {
                // ModelInstanceではInt型を取得する事になっているが、Stringでやり取りした方が相互変換が省かれるのでこういう形になっている
                InputComplete(value);
            }
        }

        /// <summary>
        /// 実行ボタンキャプション
        /// </summary>
        public String ButtonCaption
        {
            get
            {
                return modelInstance_.ButtonCaption;
            }
        }

        /// <summary>
        /// 入力データが設定データと一致しているか
        /// </summary>
        public Boolean IsMatch
        {
            get
            {
                // Recomputed on each read and not stored, so bindings see a change only when
                // IsMatch is raised, as InputComplete and OnInitialize do.
                return modelInstance_.CurrentSwitchCode == modelInstance_.InputSwitchCode;
            }
        }
        #endregion

        public SimModeSwitchingViewModel() : base()
        {
            // Model notices are re-raised under the same property name, so they reach bindings
            // only where the model's names match this class's properties.
            modelInstance_.PropertyChanged += ModelPropertyChanged;
        }


        #region WindowManager関連
        /// <summary>
        /// ウィンドウの識別情報を取得する
        /// </summary>
        protected override WindowManager.Types WindowType
        {
            get
            {
                return WindowManager.Types.SimModeSwitching;
            }
        }

        /// <summary>
        /// 画面生成時に呼ばれるメソッド
        /// </summary>
        /// <param name="parameter">スプラッシュ画面から引き継がれた引数</param>
        protected override void OnInitialize(Object parameter)
        {
            // 親以下の処理
            base.OnInitialize(parameter);

            // Either failure returns before the timer starts or AddManagedWindow runs;
            // StopUsbCheckTimer copes with the null timer on teardown.
            if (!modelInstance_.CheckVisibilityAndLanguageFile())
            {
                // ファイルが無いので終了
                this.CloseAction();
                return;
            }

            // 可視性ファイル反映
            if (!ReflectVisibilityFile())
            {
                // 可視性ファイルが適用されなかったので終了
                this.CloseAction();
                return;
            }

            // 初期化
            this.isClosing_ = false;                                      // 初期化

            // シミュレーション切替コード
            modelInstance_.InputSwitchCode = MIN_VALUE;
            // 入力テキスト
            this.RaisePropertyChanged(() => InputSwitchCodeText);

            // アイコンイメージ作成
            CreateIconImage(System.Drawing.SystemIcons.Warning);

            // キャプションを設定
            modelInstance_.SetCaption();

            // 入力データが設定データと一致しているか
            this.RaisePropertyChanged(() => IsMatch);

            // USBのアクセス状態を確認するタイマーをスタートする
            StartUsbCheckTimer();

            // Registration comes last, only after every setup step above has succeeded.
            AddManagedWindow();
        }

        private bool ReflectVisibilityFile()
        {
            bool ret = true;
            // The path is loaded into the model first, so VisibilityFilePath returns it while the
            // request is being handled.
            modelInstance_.GetVisibilityFilePath();
            Confirmation c = new Confirmation();
            // ret stays true unless the callback runs with Confirmed false before Raise returns;
            // the field is created by the VisibilityFileReflectRequest getter, so the view must
            // have read that property first.
            visibilityFileReflectRequest_.Raise(c, n => { if (!n.Confirmed) { ret = false; } });

            return ret;
        }

        /// <summary>
        /// 画面破棄時に呼ばれるメソッド
        /// </summary>
        /// <param name="parameter">スプラッシュ画面から引き継がれた引数</param>
        protected override void OnUninitialize(Object parameter)
        {
            // 画面構成データの削除
            RemoveManagedWindow();

            // 親以下の処理
            base.OnUninitialize(parameter);

            // USBのアクセス状態を確認するタイマーを止める
            StopUsbCheckTimer();
        }

        /// <summary>
        /// 閉じられた時の処理
        /// </summary>
        protected override Boolean OnClosing()
        {
            // Closing処理中フラグを立てる
            this.isClosing_ = true;
            // With isClosing_ set, later CloseAction and InputComplete calls return without
            // acting, so a close already in progress raises no second request.
            return true;
        }

        /// <summary>
        /// 閉じるアクション
        /// </summary>
        private void CloseAction()
        {
            // 2度呼び出された場合はダイアログを表示しない
            if (this.isClosing_)
            {
                // A second call while closing, for example from the timer or from deactivation,
                // returns here.
                return;
            }

            // closeRequest_ is created lazily by the CloseRequest getter, so the view must have
            // bound it; the empty callback leaves all closing work to whoever handles the request.
            var closeWindowNotification = new Common.Mvvm.Interactivity.InteractionRequest.CloseWindowNotification();
            this.closeRequest_.Raise(closeWindowNotification,
                                     (CloseWindowConfirmation) =>
                                     {
                                     });
        }
        #endregion

        #region ModelからのPropertyChangedイベント処理
        /// <summary>
        /// 抽象モデルでのプロパティ変更通知イベント
        /// </summary>
        /// <param name="sender">イベント発行元</param>
        /// <param name="e">イベント引数</param>
        private void ModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // サービス側の更新イベントを装飾して再発行
            RaisePropertyChanged(e.PropertyName);
        }
        #endregion

        #region 事象処理（一定周期）
        /// <summary>
        /// USB IOマネージャ接続確認用タイマーイベント
        /// </summary>
        /// <param name="sender">イベント発行元</param>
        /// <param name="e">イベント引数</param>
        private void UsbCheckTimer_Tick(Object sender, EventArgs e)
        {
            // USBデバイスのアクセス状態を確認する
            if (!modelInstance_.IsUsbOpen)
            {
                // The timer is stopped before the modal message so that further ticks cannot
                // repeat the error while it is on screen.
                StopUsbCheckTimer();
                ShowTaskModalMessage(USB_ACCESS_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                // USBアクセスエラーが送出されたので画面を閉じる
                this.CloseAction();
            }
        }
        #endregion

        #region EventHandler
        #region コマンド
        /// <summary>
        /// 切り替えコマンド
        /// </summary>
        public DelegateCommand SwitchSimModeCommand
        {
            get
            {
                if (switchSimModeCommand_ == null)
                {
                    // Commands are created on first read and then reused, so every binding gets
                    // the same instance.
                    switchSimModeCommand_ = new DelegateCommand(this.SwitchSimModeExecute);
                }

                return switchSimModeCommand_;
            }
        }

        /// <summary>
        /// 非アクティブコマンド
        /// </summary>
        public DelegateCommand DeactivatedCommand
        {
            get
            {
                if (deactivatedCommand_ == null)
                {
                    deactivatedCommand_ = new DelegateCommand(this.DeactivatedExecute);
                }

                return deactivatedCommand_;
            }
        }
        #endregion

        #region Interactionリクエスト
        /// <summary>
        /// 可視性ファイル適用Interactionリクエスト
        /// </summary>
        public IInteractionRequest VisibilityFileReflectRequest
        {
            get
            {
                if (visibilityFileReflectRequest_ == null)
                {
                    visibilityFileReflectRequest_ = new InteractionRequest<Confirmation>();
                }

                return visibilityFileReflectRequest_;
            }
        }

        /// <summary>
        /// 閉じる依頼リクエスト
        /// </summary>
        public IInteractionRequest CloseRequest
        {
            get
            {
                if (closeRequest_ == null)
                {
                    closeRequest_ = new InteractionRequest<CloseWindowNotification>();
                }

                return closeRequest_;
            }
        }
        #endregion
        #endregion

        #region メソッド
        /// <summary>
        /// USBのアクセス状態を確認するタイマーをスタートする
        /// </summary>
        private void StartUsbCheckTimer()
        {
            // USBのアクセス状態を確認するタイマーを作成する
            usbCheckTimer_ = new DispatcherTimer();
            // Ticks run on the UI thread's dispatcher, so the handler can show message boxes and
            // request the close directly.
            usbCheckTimer_.Tick += new EventHandler(UsbCheckTimer_Tick);
            // TimeSpan(days, hours, minutes, seconds, milliseconds) with (0, 0, 0, 1, 0) gives a
            // one-second interval, so a lost USB connection is noticed within about a second.
            usbCheckTimer_.Interval = new TimeSpan(0, 0, 0, 1, 0);
            usbCheckTimer_.Start();
        }

        /// <summary>
        /// USBのアクセス状態を確認するタイマーを止める
        /// </summary>
        private void StopUsbCheckTimer()
        {
            // USBのアクセス状態を確認するタイマーを解放する
            if (usbCheckTimer_ == null)
            {
                // This lets the stop run twice, for example from a tick and later from
                // OnUninitialize.
                return;
            }
            // Removing with a new EventHandler works because delegates for the same method and
            // target compare equal.
            usbCheckTimer_.Tick -= new EventHandler(UsbCheckTimer_Tick);
            usbCheckTimer_.Stop();
            usbCheckTimer_ = null;
        }

        /// <summary>
        /// 入力完了
        /// </summary>
        /// <param name="value">入力された値</param>
        private void InputComplete(String value)
        {
            // Closing処理中はreturn
            if (this.isClosing_)
            {
                return;
            }

            // Set while parsing so that an error message box taking focus is not treated as the
            // user leaving the window in DeactivatedExecute.
            this.isOwnDeactivated_ = true;

            // Examples: "12" stores 12; "-5" parses but fails the lower bound and shows the
            // out-of-range message; "abc" throws FormatException and "3000000000" throws
            // OverflowException, both showing the not-an-integer message. Because MAX_VALUE is
            // Int32.MaxValue, only negative numbers reach the out-of-range branch.
            try
            {
                // 入力された値が整数かチェックする
                Int32 iValue = Int32.Parse(value);
                // 入力された値が最大値と最小値の範囲か？
                if (MIN_VALUE <= iValue && iValue <= MAX_VALUE)
                {
                    // ModelInstanceにInt値を設定する
                    modelInstance_.InputSwitchCode = iValue;
                }
                else
                {
                    // 入力された値が範囲外の場合、範囲外メッセージを表示する
                    ShowMessage(OUT_OF_RANGE_MESSAGE, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (FormatException)
            {
                // 入力された値が整数でない場合、「整数で入力してください。」と表示する
                ShowMessage(INVALID_INPUT_MESSAGE, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (OverflowException)
            {
                // Int32のOverflowExceptionの場合、「整数で入力してください。」と表示する
                ShowMessage(INVALID_INPUT_MESSAGE, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every path, so the flag is cleared and IsMatch is re-evaluated even
                // after a rejected entry.
                this.isOwnDeactivated_ = false;

                // 入力データが設定データと一致しているか
                this.RaisePropertyChanged(() => IsMatch);
            }
        }

        /// <summary>
        /// シミュレーションモード切り替え
        /// </summary>
        private void SwitchSimModeExecute()
        {
            // Kept true through the confirmation and error messages so their focus changes do not
            // close the window; each early return clears it first.
            this.isOwnDeactivated_ = true;

            // currentMode is read once and used both to pick the prompt and as the argument to
            // SwitchMode, so the write goes opposite to the mode read here; a UsbException
            // anywhere below lands in the outer catch.
            try
            {
                // 現在のシミュレーションモードを取得する
                Usb.Usb.SimModes currentMode = modelInstance_.GetSimMode();

                // Modes other than Normal and Sim leave the message empty, and the OK/Cancel
                // prompt is still shown.
                String targetMessage = "";
                switch (currentMode)
                {
                    case Usb.Usb.SimModes.Normal:
                        targetMessage = SWITCH_SIMULATION_MODE_MESSAGE;
                        break;

                    case Usb.Usb.SimModes.Sim:
                        targetMessage = SWITCH_NORMAL_MODE_MESSAGE;
                        break;
                }

                // 通常⇔シミュレーションモードの切り替えでよろしいかメッセージを出す
                if (MessageBoxResult.OK != ShowMessage(targetMessage, SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                {
                    this.isOwnDeactivated_ = false;
                    // Cancel leaves the mode and the device untouched and the window open.
                    return;
                }

                // Jobリスト実行中などは切替を行わない
                if (!modelInstance_.IsAvailableReboot())
                {
                    // When IsAvailableReboot is false, the switch stops with the network-on
                    // message and the window stays open.
                    ShowMessage(CANT_SWITCHING_MODE_NETWORK_ON_MESSAGE, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.isOwnDeactivated_ = false;
                    return;
                }

                // MT ON中は切替を行わない
                if (modelInstance_.IsMTONSignalOn())
                {
                    // Unlike the reboot check, the MT ON case also closes the window after its
                    // message.
                    ShowMessage(CANT_SWITCHING_MODE_MTON_SIGNAL_ON_MESSAGE, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.isOwnDeactivated_ = false;
                    this.CloseAction();
                    return;
                }

                try
                {
                    // A RestartException from SwitchMode is logged and reported as a USB error
                    // here, and the window still closes below; a UsbException goes to the outer
                    // handler.
                    SwitchMode(currentMode);
                }
                catch (RestartException ex)
                {
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    ShowTaskModalMessage(USB_ACCESS_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                this.CloseAction();
            }
            catch (UsbException)
            {
                // USBアクセスエラーを受けたので閉じる
                ShowTaskModalMessage(USB_ACCESS_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.CloseAction();
            }

            // Reached after a completed switch or a UsbException; both paths have already
            // requested the close.
            this.isOwnDeactivated_ = false;
        }

        /// <summary>
        /// 非アクティブ状態になった時の処理
        /// </summary>
        private void DeactivatedExecute()
        {
            // A deactivation while isOwnDeactivated_ is false, such as the user clicking another
            // window, closes this window.
            if (!this.isOwnDeactivated_)
            {
                // 他画面表示の副作用で非アクティブ化した時以外はウィンドウを閉じる
                CloseAction();
            }
        }

        /// <summary>
        /// アイコンのイメージを生成する
        /// </summary>
        /// <param name="targetIcon">対象のIconオブジェクト</param>
        private void CreateIconImage(System.Drawing.Icon targetIcon)
        {
            // Iconを40x40サイズで複製
            System.Drawing.Icon iconImage = new System.Drawing.Icon(targetIcon, 40, 40);
            // アイコンからBitmapSourceを生成
            IntPtr bmp = iconImage.ToBitmap().GetHbitmap();
            BitmapSource bmpSource;
            try
            {
                // GetHbitmap returns a GDI handle that must be released with DeleteObject; the
                // finally block frees it even if the conversion throws, after the pixels are
                // copied into the BitmapSource.
                bmpSource = Imaging.CreateBitmapSourceFromHBitmap(bmp, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                //リソースの開放
                DeleteObject(bmp);
            }
            // 画像ソース
            this.iconSource_ = bmpSource;
            // Raised by hand because iconSource_ is set directly, not through a notifying setter.
            RaisePropertyChanged(() => IconSource);
        }

        /// <summary>
        /// シミュレーション切り換え用USBを書込み
        /// </summary>
        private void SwitchMode(Usb.Usb.SimModes currentMode)
        {
            IDeviceConnectService deviceService = ServiceFactory.Instance.DeviceConnectService;

            // The network mode decides the target in both branches: Advanced requests maintenance
            // mode, and any other value requests communication mode.
            Usb.Usb.NetworkModes networkMode = modelInstance_.GetFunctionMode();
            Usb.Usb usb = Usb.Usb.GetUsbObjet();

            // Any mode other than Normal or Sim writes nothing and requests no mode change.
            switch (currentMode)
            {
                // From Normal, 1 is written to address 7560 of the Norm device before the device
                // service is asked to switch.
                case Usb.Usb.SimModes.Normal:
                    // シミュレーションモード状態記録
                    usb.WriteLongData(Usb.Usb.DeviceTypes.Norm, 7560, 1);

                    // ユーティリティモード
                    if (networkMode == Usb.Usb.NetworkModes.Advanced)
                    {
                        deviceService.SwitchToMaintenanceMode(Connection);
                        break;
                    }

                    // 通常モード
                    deviceService.SwitchToCommunicationMode(Connection);
                    break;
                // From Sim, addresses 7562 and 7564 are read with the access mode check off and
                // zeroed only when non-zero, then 7560 is set to 0 before the mode request.
                case Usb.Usb.SimModes.Sim:
                    // ネットワークON変数リセット
                    if (usb.ReadLongData(Usb.Usb.DeviceTypes.Norm, 7562, Usb.Usb.AccessModeCheck.AccessModeCheckOff) != 0)
                    {
                        usb.WriteLongData(Usb.Usb.DeviceTypes.Norm, 7562, 0);
                    }
                    // リセット制御読込要求変数リセット
                    if (usb.ReadLongData(Usb.Usb.DeviceTypes.Norm, 7564, Usb.Usb.AccessModeCheck.AccessModeCheckOff) != 0)
                    {
                        usb.WriteLongData(Usb.Usb.DeviceTypes.Norm, 7564, 0);
                    }
                    // シミュレーションモード状態記録
                    usb.WriteLongData(Usb.Usb.DeviceTypes.Norm, 7560, 0);

                    // ユーティリティモード
                    if (networkMode == Usb.Usb.NetworkModes.Advanced)
                    {
                        deviceService.SwitchToMaintenanceMode(Connection);
                        break;
                    }

                    // 通常モード
                    deviceService.SwitchToCommunicationMode(Connection);
                    break;
            }
        }
        #endregion
    }
}
