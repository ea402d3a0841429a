/*
 * Drives the test-run (auto-tuning) window. Its bound properties pass user edits to the
 * AutoTuningModel singleton and recompute the motor travel and speed texts, restoring the previous
 * texts when the model rejects a value or USB access fails. OnInitialize checks the version
 * restriction, the parameter-writing state and the setting files, then asks for confirmation
 * before Initialize loads saved settings, reads the device and starts a USB watch timer. The start
 * command writes parameters and the FB filter to the device and starts the monitoring timer. Each
 * tick of that timer queries the run status, flashes or colours the status area and restores the
 * idle UI when the run ends. isRunning_ and timer_ change together through StartTimer and
 * StopTimer, and MotorType must be set by VisibilityChange before any recalculation.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Windows.Model;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Config;
using ZalroRo.Service;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// 試運転画面のViewModelクラス
    /// </summary>
    public class AutoTuningViewModel : ViewModelBase
    {
        #region メンバー定数

        /// <summary>
        /// Event id passed to Logger.ErrorException when the device restart in OnClosing throws
        /// RestartException.
        /// </summary>
        private const int LOG_EVENT_ID = 2080701;               // ログ出力用イベントＩＤ
        /// <summary>
        /// Status index handed to Model.GetStatusAndToolTip when a USB exception interrupts a
        /// monitoring tick, so the status area gets the USB-closed text and tool tip.
        /// </summary>
        private const int USB_CLOSE_INDEX = 8;                  // USBクローズ状態のインデックス

        /// <summary>
        /// Shown by FBFilterRecievedError when the model reports the FB filter setting as not
        /// valid; static, so it is resolved from the language settings once per type.
        /// </summary>
        private static readonly string FB_FILTER_RECIEVED_ERROR
            = LanguageXmlSettings.getValue("autoTuningFBFilterRecievedErrorMessage");         // FBフィルタの設定値読込エラー時メッセージ
        /// <summary>
        /// Shown by the monitoring tick when the status query ends in a non-running result with its
        /// preparing flag still set.
        /// </summary>
        private static readonly string FB_FILTER_TIMEOUT_ERROR
            = LanguageXmlSettings.getValue("autoTuningFBFilterTimeoutErrorMessage");          // FBフィルタの設定値書き込みタイムアウトエラー時メッセージ

        /// <summary>
        /// Initial text of the four travel and speed display fields, kept until a successful
        /// recalculation replaces it.
        /// </summary>
        private const string INVALID_DATA = "---";              // データ不正時のダミーデータ

        /// <summary>
        /// SetStatusColor uses red for the three error results, for a stop during the run and for a
        /// closed USB connection.
        /// </summary>
        private static readonly System.Windows.Media.Brush COLOR_RED = System.Windows.Media.Brushes.Red;                   // 赤色
        /// <summary>
        /// While a run is active, SetStatusColorRunning alternates this brush with COLOR_DEFAULT to
        /// make the status area flash.
        /// </summary>
        private static readonly System.Windows.Media.Brush COLOR_YELLOW = System.Windows.Media.Brushes.Yellow;             // 黄色
        private static readonly System.Windows.Media.Brush COLOR_DEFAULT = System.Windows.Media.Brushes.Transparent;        // 背景色（既定）

        /// <summary>
        /// SetTimerCount cycles timerCount_ through 0 to FLASH_COUNT, six values. At the 80 ms
        /// interval the status colour therefore toggles once every 6 ticks, about 480 ms.
        /// </summary>
        private const int FLASH_COUNT = 5;                      // 点滅間隔
        /// <summary>
        /// Milliseconds the calling thread sleeps between writing the parameters and writing the FB
        /// filter in AutotuningStart.
        /// </summary>
        private const int WAIT_TIME_SET_PARAMETER = 100;        // パラメータ書込み待機時間
        private const int REFRESH_INTERVAL = 100;               // TIMER_100 → 100ms

        /// <summary>
        /// Short monitoring interval, used while the frequency spectrum safety status is true.
        /// SetStatusColorRunning compares timer_.Interval to this exact value to decide whether to
        /// slow the flashing.
        /// </summary>
        private readonly System.TimeSpan timeSpan100mm_ = new System.TimeSpan( 0, 0, 0, 0, 80 );       // 80ms
        /// <summary>
        /// Long monitoring interval, used when that safety status is false. At this rate the status
        /// colour toggles on every running tick.
        /// </summary>
        private readonly System.TimeSpan timeSpan1000mm_ = new System.TimeSpan( 0, 0, 0, 0, 992 );     // 992ms

        #endregion

        #region メンバー変数

        /// <summary>
        /// Motor classification key, set only by VisibilityChange when the network type is "1".
        /// Every GetMotorOperationAmountAndMotorSpeed call receives it, so it stays empty if that
        /// branch never runs.
        /// </summary>
        private string MotorType = "";                          // モータの種類(キャッシュ)

        /// <summary>
        /// Backing fields for the displayed travel. They are written through their properties so
        /// each change raises PropertyChanged.
        /// </summary>
        private string motorMovementAmountText_ = INVALID_DATA; // モータの移動量
        private string networkMotorMovementAmountText_ = INVALID_DATA; // ネットワークのモータの移動量
        /// <summary>
        /// True from StartTimer until StopTimer. It gates the work of each monitoring tick, turns
        /// the start command into a stop request and blocks closing of the window.
        /// </summary>
        private bool isRunning_;                                // 試運転処理実行中フラグ

        /// <summary>
        /// Title and text of the information box that the USB watch tick shows when the device
        /// reports an unset FB filter setting after a reconnect.
        /// </summary>
        private string messageTitle
            = ZalroRo.Application.Xml.LanguageXmlSettings.getValue( "softwereNameInfomation" );
        private string messageOpenUnsetFBFilter
            = ZalroRo.Application.Xml.LanguageXmlSettings.getValue( "autoTuningOpenUnsetFBFilter" );     // FBフィルタの設定値を読みなおすかの確認メッセージ

        /// <summary>
        /// Created in the constructor but started only by StartTimer. Its interval is chosen from
        /// the safety status at construction and again on every tick.
        /// </summary>
        private DispatcherTimer timer_;                         // 監視用タイマ
        /// <summary>
        /// Reset to 0 when a run starts, so the first Running tick at the short interval toggles
        /// the colour at once.
        /// </summary>
        private int timerCount_;                                // 点滅カウント

        private readonly string USB_OPEN_ERROR
            = LanguageXmlSettings.getValue( "commonUsbOpenError" );       // USB未接続時エラーメッセージ
        private readonly string START_BUTTON_CONTENT
            = LanguageXmlSettings.getValue( "autoTuningStart" );          // スタートボタンの文言
        private readonly string QUIT_BUTTON_CONTENT
            = LanguageXmlSettings.getValue( "autoTuningQuit" );           // 終了ボタンの文言

        /// <summary>
        /// The gain index lives in this view model rather than the model, and is passed to
        /// StartAutoTuning and to every status query.
        /// </summary>
        private int gainSelectedIndex_;                         // ゲインの選択インデックス
        private string motorSpeedText_ = INVALID_DATA;          // モータスピード
        private string networkMotorSpeedText_ = INVALID_DATA;   // ネットワークのモータスピード
        private string movementAmountUnitText_;                 // モータの値の単位
        private string networkMovementAmountUnitText_;          // ネットワークのモータの値の単位

        private string speedUnitText_;                          // スピードの値の単位
        private string networkSpeedUnitText_;                   // ネットワークのスピードの値の単位

        /// <summary>
        /// Set to Visible or Collapsed by VisibilityChange, depending on the network type.
        /// </summary>
        private Visibility motorTextForNetworkVisibility_;      // ネットワークのモータ値表示可否

        private Brush statusColor_
            = COLOR_DEFAULT;
        private string statusText_;                             // ステータス表示内容
        private string statusToolTip_;                          // ステータスツールチップ

        private string startAndStopButtonContent_;              // ボタン上の文言

        /// <summary>
        /// Starts true. AutotuningStart sets it false when a run begins, and every path that ends a
        /// run or recovers from a USB failure sets it back to true.
        /// </summary>
        private bool duringOperationlIsEnabled_ = true;        // ゲイン、動作方向コンボボックス、試運転スタート、終了ボタン以外の入力を可とするか

        /// <summary>
        /// Filled on first access by the Model property.
        /// </summary>
        private AutoTuningModel model_;                         // モデルインスタンスをキャッシュ

        /// <summary>
        /// USBアクセスクラス
        /// </summary>
        Usb.Usb usb;


        /// <summary>
        /// Created and started in Initialize. Its tick compares usb.IsOpen with lastUsbState_ to
        /// detect a new connection.
        /// </summary>
        private DispatcherTimer usbCheckTimer_;

        /// <summary>
        /// USB通信が正常な状態であったか
        /// </summary>
        private bool lastUsbState_;

        /// <summary>
        /// ビジィビリティファイル反映メッセージを出すか
        /// </summary>
        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;

        /// <summary>
        /// Each command is created on the first read of its property and reused afterwards.
        /// </summary>
        private DelegateCommand parameterReceiveCommand_;       // パラメータ受信コマンド
        private DelegateCommand startStopCommand_;              // 試運転スタート/停止コマンド
        private DelegateCommand escapeCommand_;                 // 試運転停止コマンド

        #endregion

        #region プロパティ

        /// <summary>
        /// パラメータ設定ウィンドウのビジィビリティファイルパスを取得
        /// </summary>
        public string VisibilityFilePath { get { return Model.VisibilityFilePath; } }

        /// <summary>
        /// ゲインプルダウン要素リストを取得する
        /// </summary>
        public List<string> GainItems
        {
            get { return Model.GainItems; }
        }

        /// <summary>
        /// ゲインプルダウン選択インデックスを設定・取得する
        /// </summary>
        public int GainSelectedIndex
        {
            // The getter returns the locally stored index, not a model value.
            get { return gainSelectedIndex_; }
            set
            {
                // The model is not told here; the index reaches the model only as an argument when
                // a run starts or its status is queried.
                gainSelectedIndex_ = value;
                RaisePropertyChanged( () => GainSelectedIndex );
            }
        }

        /// <summary>
        /// 移動比率の値の範囲
        /// </summary>
        public string MovementRateRange
        {
            get { return Model.MovementRateRange; }
        }

        /// <summary>
        /// 最大トルク値の値の範囲
        /// </summary>
        public string MaxTorqueRange
        {
            get { return Model.MaxTorqueRange; }
        }

        /// <summary>
        /// 移動方向プルダウン要素リストを取得する
        /// </summary>
        public List<string> DirectionItems
        {
            get { return Model.DirectionItems; }
        }

        /// <summary>
        /// 移動方向プルダウン選択インデックスを
        /// 設定・取得する
        /// </summary>
        public int DirectionSelectedIndex
        {
            get
            {
                return Model.DirectionSelectedIndex;
            }
            // SetMovementDirection runs outside the try, so an exception from it leaves the setter
            // before any display text changes.
            set
            {
                // 移動方向を変えたら表示されているモータの移動量、モータの移動速度を変える
                var motorMovementAmountBackup = MotorMovementAmountText;
                var motorSpeedBackup = MotorSpeedText;
                var networkMotorMovementAmountBackup = NetworkMotorMovementAmountText;
                var networkMotorSpeedTextBackup = NetworkMotorSpeedText;

                // The new direction is stored first so the recalculation below already uses it.
                Model.SetMovementDirection( value );

                try
                {
                    // The four locals are the out targets. After a successful call they hold the
                    // new texts; if the call throws, they keep whatever was assigned before the
                    // failure.
                    Model.GetMotorOperationAmountAndMotorSpeed(MotorType, out motorMovementAmountBackup, out motorSpeedBackup, out networkMotorMovementAmountBackup, out networkMotorSpeedTextBackup );
                }
                catch ( Usb.UsbException ex )
                {
                    // メッセージ表示なしで何もせず処理終了
                    return;
                }
                finally
                {
                    // A return inside the catch still runs this finally, so the display always
                    // ends up showing the four locals.
                    MotorMovementAmountText = motorMovementAmountBackup;
                    MotorSpeedText = motorSpeedBackup;

                    NetworkMotorMovementAmountText = networkMotorMovementAmountBackup;
                    NetworkMotorSpeedText = networkMotorSpeedTextBackup;
                }

            }
        }

        /// <summary>
        /// 移動比率
        /// </summary>
        public string MovementRatioText
        {
            get { return Model.MovementRatioText; }
            // Unlike DirectionSelectedIndex, the model setter here is inside the try, so a
            // rejected ratio becomes a dialog instead of an exception leaving the setter.
            set
            {
                var motorMovementAmountBackup = MotorMovementAmountText;
                var motorSpeedBackup = MotorSpeedText;
                var networkMotorMovementAmountBackup = NetworkMotorMovementAmountText;
                var networkMotorSpeedTextBackup = NetworkMotorSpeedText;

                try
                {
                    // An invalid ratio throws ZalroRoException here, before the recalculation.
                    // The message is shown and the display values are written back unchanged.
                    Model.SetMovementRatio( value );

                    // Reached only when the ratio was accepted. The two primary texts are
                    // published here and again in the finally, which also publishes the network
                    // texts.
                    Model.GetMotorOperationAmountAndMotorSpeed(MotorType, out motorMovementAmountBackup, out motorSpeedBackup, out networkMotorMovementAmountBackup, out networkMotorSpeedTextBackup );

                    MotorMovementAmountText = motorMovementAmountBackup;
                    MotorSpeedText = motorSpeedBackup;
                }
                catch ( ZalroRoException ex )
                {
                    ShowErrorMessage( ex );
                }
                catch ( Usb.UsbException ex )
                {
                    // メッセージ表示なしで何もせず処理終了
                }
                finally
                {
                    MotorMovementAmountText = motorMovementAmountBackup;
                    MotorSpeedText = motorSpeedBackup;

                    NetworkMotorMovementAmountText = networkMotorMovementAmountBackup;
                    NetworkMotorSpeedText = networkMotorSpeedTextBackup;
                }

            }
        }

        /// <summary>
        /// 最大トルク値値
        /// </summary>
        public string MaxTorqueText
        {
            get { return Model.MaxTorqueText; }
            // Follows the same pattern as MovementRatioText, except all four texts are published
            // only in the finally. If SetMaxTorque throws, the recalculation is skipped and the
            // old texts are written back.
            set
            {
                var motorMovementAmountText = MotorMovementAmountText;
                var motorSpeedText = MotorSpeedText;
                var networkMotorMovementAmountText = NetworkMotorMovementAmountText;
                var networkMotorSpeedText = NetworkMotorSpeedText;

                try
                {
                    Model.SetMaxTorque( value );

                    Model.GetMotorOperationAmountAndMotorSpeed(MotorType, out motorMovementAmountText, out motorSpeedText, out networkMotorMovementAmountText, out networkMotorSpeedText );
                }
                catch ( ZalroRoException ex )
                {
                    ShowErrorMessage( ex );
                }
                catch ( Usb.UsbException ex )
                {
                    // メッセージ表示なしで何もせず処理終了
                }
                finally
                {
                    MotorMovementAmountText = motorMovementAmountText;
                    MotorSpeedText = motorSpeedText;

                    NetworkMotorMovementAmountText = networkMotorMovementAmountText;
                    NetworkMotorSpeedText = networkMotorSpeedText;
                }
            }
        }

        /// <summary>
        /// 慣性モーメント倍率プルダウン要素リストを取得する
        /// </summary>
        public List<string> InertiaRateItems
        {
            get { return Model.InertiaRateItems; }
        }

        /// <summary>
        /// 慣性モーメント倍率プルダウン選択インデックスを
        /// 設定・取得する
        /// </summary>
        public int InertiaRateSelectedIndex
        {
            get
            {
                return Model.InertiaRateSelectedIndex;
            }
            // Behaves like DirectionSelectedIndex: the model setter runs outside the try, and a
            // USB failure in the recalculation keeps the previous display.
            set
            {
                // 慣性モーメント倍率を変えたら表示されているモータの移動量、モータの移動速度を変える
                var motorMovementAmountBackup = MotorMovementAmountText;
                var motorSpeedBackup = MotorSpeedText;
                var networkMotorMovementAmountBackup = NetworkMotorMovementAmountText;
                var networkMotorSpeedTextBackup = NetworkMotorSpeedText;

                Model.SetInertiaRate( value );

                try
                {
                    Model.GetMotorOperationAmountAndMotorSpeed(MotorType, out motorMovementAmountBackup, out motorSpeedBackup, out networkMotorMovementAmountBackup, out networkMotorSpeedTextBackup );
                }
                catch ( Usb.UsbException ex )
                {
                    // メッセージ表示なしで何もせず処理終了
                    return;
                }
                finally
                {
                    MotorMovementAmountText = motorMovementAmountBackup;
                    MotorSpeedText = motorSpeedBackup;
                    NetworkMotorMovementAmountText = networkMotorMovementAmountBackup;
                    NetworkMotorSpeedText = networkMotorSpeedTextBackup;
                }
            }
        }

        /// <summary>
        /// FBフィルタの設定プルダウン要素リストを取得する
        /// </summary>
        public List<string> FBFilterSettingItems
        {
            get { return Model.FBFilterSettingItems; }
        }

        /// <summary>
        /// FBフィルタの設定プルダウン選択インデックスを
        /// 設定・取得する
        /// </summary>
        public int FBFilterSettingSelectedIndex
        {
            get
            {
                // Every read of the index also notifies bindings to re-read IsEnabledFBFilter, so
                // the enabled state follows the setting whenever this index is refreshed.
                RaisePropertyChanged( () => IsEnabledFBFilter );
                return Model.FBFilterSettingSelectedIndex;
            }
            set
            {
                // Raises no notification itself. Any refresh relies on the model raising
                // PropertyChanged, which ModelPropertyChanged forwards under the same name.
                Model.SetFBFilterSetting( value );
            }
        }

        /// <summary>
        /// FBフィルタの次数プルダウン要素リストを取得する
        /// </summary>
        public List<string> FBFilterOrderItems
        {
            get { return Model.FBFilterOrderItems; }
        }

        /// <summary>
        /// FBフィルタの次数プルダウン選択インデックスを
        /// 設定・取得する
        /// </summary>
        public int FBFilterOrderSelectedIndex
        {
            get
            {
                return Model.FBFilterOrderSelectedIndex;
            }
            set
            {
                // Same as the FB filter setting: the value goes straight to the model with no
                // local notification.
                Model.SetFBFilterOrder( value );
            }
        }

        /// <summary>
        /// FBフィルタの周波数を取得・設定
        /// </summary>
        public string FBFilterFrequencyText
        {
            set
            {
                // A rejected frequency only shows a message; nothing is restored here, and the
                // getter returns whatever the model holds.
                try
                {
                    Model.SetFBFilterFrequency( value );
                }
                catch ( ZalroRoException ex )
                {
                    ShowErrorMessage( ex );
                }
            }
            get
            {
                return Model.FBFilterFrequencyText;
            }
        }

        /// <summary>
        /// FBフィルタの周波数の値の範囲
        /// </summary>
        public string FBFilterFrequencyRange
        {
            get { return Model.FBFilterFrequencyRange; }
        }


        /// <summary>
        /// 方向のアニメーションを表示する
        /// </summary>
        public BitmapImage DirectionImageSource
        {
            // Reads the singleton directly instead of the cached Model. This class never raises a
            // change for it, so updates can only come from the model's forwarded PropertyChanged
            // events.
            get { return AutoTuningModel.Instance.DirectionImageSource; }
        }

        /// <summary>
        /// モータの移動量表示テキストを設定・取得する
        /// </summary>
        public string MotorMovementAmountText
        {
            get { return motorMovementAmountText_; }
            set
            {
                // These plain setters raise PropertyChanged on every assignment, even for an
                // unchanged value, so the republishing in the finally blocks always refreshes the
                // bindings.
                motorMovementAmountText_ = value;
                RaisePropertyChanged( () => MotorMovementAmountText );
            }
        }

        /// <summary>
        /// モータの移動量の単位テキストを設定・取得する
        /// </summary>
        public string MovementAmountUnitText
        {
            get { return movementAmountUnitText_; }
            set
            {
                movementAmountUnitText_ = value;
                RaisePropertyChanged( () => MovementAmountUnitText );
            }
        }

        /// <summary>
        /// ネットワークで使うモータの移動量表示テキストを設定・取得する
        /// </summary>
        public string NetworkMotorMovementAmountText
        {
            get { return networkMotorMovementAmountText_; }
            set
            {
                networkMotorMovementAmountText_ = value;
                RaisePropertyChanged( () => NetworkMotorMovementAmountText );
            }
        }

        /// <summary>
        /// ネットワークで使うモータの移動量の単位テキストを設定・取得する
        /// </summary>
        public string NetworkMovementAmountUnitText
        {
            get { return networkMovementAmountUnitText_; }
            set
            {
                networkMovementAmountUnitText_ = value;
                RaisePropertyChanged( () => NetworkMovementAmountUnitText );
            }
        }

        /// <summary>
        /// モータの移動スピード表示テキストを設定・取得する
        /// </summary>
        public string MotorSpeedText
        {
            get { return motorSpeedText_; }
            set
            {
                motorSpeedText_ = value;
                RaisePropertyChanged( () => MotorSpeedText );
            }
        }

        /// <summary>
        /// モータの移動スピードの単位テキストを設定・取得する
        /// </summary>
        public string SpeedUnitText
        {
            get { return speedUnitText_; }
            set
            {
                speedUnitText_ = value;
                RaisePropertyChanged( () => SpeedUnitText );
            }
        }

        /// <summary>
        /// ネットワークで使うモータの移動スピード表示テキストを設定・取得する
        /// </summary>
        public string NetworkMotorSpeedText
        {
            get { return networkMotorSpeedText_; }
            set
            {
                networkMotorSpeedText_ = value;
                RaisePropertyChanged( () => NetworkMotorSpeedText );
            }
        }

        /// <summary>
        /// ネットワークで使うモータの移動スピードの単位テキストを設定・取得する
        /// </summary>
        public string NetworkSpeedUnitText
        {
            get { return networkSpeedUnitText_; }
            set
            {
                networkSpeedUnitText_ = value;
                RaisePropertyChanged( () => NetworkSpeedUnitText );
            }
        }

        /// <summary>
        /// ネットワークで使うモータの移動テキストの表示可否を設定・取得する。
        /// </summary>
        public Visibility MotorTextForNetworkVisibility
        {
            get { return motorTextForNetworkVisibility_; }
            set
            {
                motorTextForNetworkVisibility_ = value;
                RaisePropertyChanged( () => MotorTextForNetworkVisibility );
            }
        }

        /// <summary>
        /// 正常処理中の色切り替え用プロパティ
        /// </summary>
        public Brush StatusColor
        {
            // The brushes are shared framework instances, so SetStatusColorRunning can compare
            // this value with them by reference.
            get { return statusColor_; }
            set
            {
                statusColor_ = value;
                RaisePropertyChanged( () => StatusColor );
            }
        }

        /// <summary>
        /// ステータス表示文言を設定・取得する
        /// </summary>
        public string StatusText
        {
            get { return statusText_; }
            set
            {
                statusText_ = value;
                RaisePropertyChanged( () => StatusText );
            }
        }

        /// <summary>
        /// ステータスのツールチップを設定・取得する
        /// </summary>
        public string StatusToolTip
        {
            get { return statusToolTip_; }
            set
            {
                statusToolTip_ = value;
                RaisePropertyChanged( () => StatusToolTip );
            }
        }

        /// <summary>
        /// 慣性モーメント値
        /// </summary>
        public string InertiaText
        {
            // These four result values come straight from the singleton; their change
            // notifications arrive only through ModelPropertyChanged.
            get { return AutoTuningModel.Instance.InertiaText; }
        }

        /// <summary>
        /// 慣性モーメント単位
        /// </summary>
        public string InertiaUnitText
        {
            get { return AutoTuningModel.Instance.InertiaUnitText; }
        }

        /// <summary>
        /// 粘性摩擦値
        /// </summary>
        public string ViscousFrictionText
        {
            get { return AutoTuningModel.Instance.ViscousFrictionText; }
        }

        /// <summary>
        /// 粘性摩擦単位
        /// </summary>
        public string ViscousFrictionUnitText
        {
            get { return AutoTuningModel.Instance.ViscousFrictionUnitText; }
        }

        /// <summary>
        /// 試運転スタートボタンの文言を設定・取得する
        /// </summary>
        public string StartAndStopButtonContent
        {
            get { return startAndStopButtonContent_; }
            set
            {
                startAndStopButtonContent_ = value;
                RaisePropertyChanged( () => StartAndStopButtonContent );
            }
        }

        /// <summary>
        /// ゲイン、動作方向コンボボックス、試運転スタート、終了ボタン以外の入力可否状態を取得・設定する
        /// </summary>
        public bool DuringOperationlIsEnabled
        {
            set
            {
                duringOperationlIsEnabled_ = value;
                // IsEnabledFBFilter depends on this flag, so it is notified as well.
                RaisePropertyChanged( () => DuringOperationlIsEnabled );
                RaisePropertyChanged( () => IsEnabledFBFilter );
            }
            get
            {
                return duringOperationlIsEnabled_;
            }
        }

        /// <summary>
        /// FBフィルタの入力可否状態を取得する
        /// </summary>
        public bool IsEnabledFBFilter
        {
            get
            {
                // For example, with the setting OFF and no run active this is true; any other
                // setting, or an active run, gives false.
                return ( Model.FBFilterSetting == Data.Const.Status.FBFilterSetting.FBFilterSettingOFF && DuringOperationlIsEnabled );
            }
        }

        /// <summary>
        /// モデルインスタンスを設定・取得する
        /// </summary>
        private AutoTuningModel Model
        {
            get
            {
                // The first access stores AutoTuningModel.Instance, and later reads return that
                // stored reference.
                if ( model_ == null ) {
                    model_ = AutoTuningModel.Instance;
                }
                return model_;
            }
        }

        /// <summary>
        /// The request is created on the first read of this getter. OnInitialize raises it through
        /// the field, so the getter must have been read before then.
        /// </summary>
        public IInteractionRequest VisibilityFileReflectRequest
        {
            get
            {
                if ( visibilityFileReflectRequest_ == null )
                {
                    visibilityFileReflectRequest_ = new InteractionRequest<Confirmation>();
                }

                return visibilityFileReflectRequest_;
            }
        }

        /// <summary>
        /// viewタイプ情報を設定・取得する
        /// </summary>
        protected override WindowManager.Types WindowType { get { return WindowManager.Types.AutoTuning; } }

        #endregion

        #region コンストラクタ

        /// <summary> もっとも簡易的なコンストラクタ </summary>
        public AutoTuningViewModel() : base()
        {
            // プロパティ変更イベント参加
            AutoTuningModel.Instance.PropertyChanged += ModelPropertyChanged;

            // The timer is only created and wired here; StartTimer starts it when a run begins.
            timer_ = new DispatcherTimer();
            timer_.Tick += AutoTuningMonitoringTimerHandler;
            // 安全状態により実行するタイマ間隔を切り替える
            if ( !GlobalVariableSet.GetSafetyStatus( GlobalVariableSet.WindowType.FrequencySpectrumWindow ) )
            {
                // A false safety status selects 992 ms and a true one selects 80 ms. The tick
                // handler repeats this choice, so the interval follows later changes.
                timer_.Interval = timeSpan1000mm_;
            }
            else
            {
                timer_.Interval = timeSpan100mm_;
            }

            // The USB object is fetched once; the USB watch tick reads its IsOpen and calls
            // ReadWordData on it.
            usb = Usb.Usb.GetUsbObjet();
        }

        #endregion

        #region アクション
        #region 独自定義アクション
        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void OnInitialize( object parameter )
        {
            // 現在表示画面インデックス更新
            GlobalVariableSet.SetSafetyStatus( GlobalVariableSet.WindowType.AutoTuningWindow, false );

            // 自己診断カウントアップ
            AutoTuningModel.Instance.SelfDiagNosisCountUp();

            // デバイス状態を初期化する
            Model.InitDeviceStatus();

            // The base initialization runs after the model has reset the device status.
            base.OnInitialize( parameter );

            //バージョン制御
            try
            {
                // A false result closes the window through CloseAction(false), which also undoes
                // the self-diagnosis count-up above. A USB exception during the check is ignored
                // and initialization continues.
                if ( 
                    !AutoTuningModel.Instance.CheckFunctionRestrictionVPH(
                        ZalroRo.Application.Xml.LanguageXmlSettings.getValue( "autoTuningTitle" ) )
                    )
                {
                    CloseAction();
                    return;
                }
            }
            catch ( Usb.UsbException )
            {
                // 何もせず続行
            }

            // パラメータ設定ウィンドウでパラメータ送信中の場合はエラー
            if ( ParameterSettingWindow.IsWriting )
            {
                // パラメータの送信中には試運転を実行できない
                string message
                     = LanguageXmlSettings.getTranslatedValue( "_@_commonWarnningParameterSend_Autotuning" );
                // The window closes right after this message, and AddManagedWindow is skipped
                // because of the return.
                ShowErrorMessageText( message );

                // 閉じるボタンが使用できるようにする
                CloseAction();
                return;
            }

            // ビジィビリティファイル・言語ファイル読み込み処理
            if ( AutoTuningModel.Instance.CheckVisibilityAndLanguageFile() )
            {
                // 制御設定ファイルの読み込みに成功したときの処理
                if ( AutoTuningModel.Instance.ReadSettingFile() )
                {
                    // Fetches the visibility file path that VisibilityFilePath exposes, before the
                    // confirmation is shown.
                    AutoTuningModel.Instance.GetVisibilityFilePath();

                    var confirmation = new Confirmation();
                    // Initialize runs only from this callback, when the user confirms; declining
                    // closes the window.
                    visibilityFileReflectRequest_.Raise( confirmation, (n) =>
                    {
                        if ( n.Confirmed )
                            Initialize();
                        else
                        {
                            CloseAction();
                        }
                    } );
                }
                else
                {
                    //制御設定ファイル読み込み失敗
                    string message
                        = LanguageXmlSettings.getTranslatedValue( "_@_commonControlSettingFileError" );
                    // A failed control-setting read shows an error and closes the window, but
                    // execution continues to AddManagedWindow below.
                    ShowMessage( message,
                        VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand );
                    CloseAction();
                }
            }
            else
            {
                CloseAction();
            }

            // Reached after all three branches of the file check, including those that called
            // CloseAction, but not after the early returns above.
            AddManagedWindow();
        }

        /// <summary>
        /// 初期化呼び出し
        /// </summary>
        private void Initialize()
        {
            // 前回閉じたときの設定ファイルを読み込む
            LoadAppConfig();

            // スタートボタンの文言を初期化する
            StartAndStopButtonContent = START_BUTTON_CONTENT;


            // ステータスの色を初期化する
            StatusColor = COLOR_DEFAULT;

            // 移動量、速度を初期化する。
            var motorMovementAmountBackup = MotorMovementAmountText;
            var motorSpeedBackup = MotorSpeedText;
            var networkMotorMovementAmountBackup = NetworkMotorMovementAmountText;
            var networkMotorSpeedTextBackup = NetworkMotorSpeedText;

            // Must run before the recalculation in the try, because it sets MotorType and the
            // network unit texts.
            VisibilityChange();

            // USB接続監視を開始する
            usbCheckTimer_ = new DispatcherTimer( );
            // The single-argument TimeSpan constructor counts ticks, so this interval is 100
            // ticks, which is 10 microseconds.
            usbCheckTimer_.Interval = new System.TimeSpan( 100 );
            usbCheckTimer_.Tick += usbCheckTimer_Tick;
            // lastUsbState_ starts false, so the first watch tick that finds USB open takes the
            // reconnect path and reads the parameters and FB filter setting again.
            usbCheckTimer_.Start();

            // Order inside the try: parameters and unit texts first, then travel and speed, then
            // FB filter validity, order and frequency, then the ROM read. A USB failure at any
            // step skips the steps after it.
            try
            {
                // デバイスからパラメータを受け取る
                ReceiveParameters();
                
                // 移動量、速度を取得する
                AutoTuningModel.Instance.GetMotorOperationAmountAndMotorSpeed(MotorType, out motorMovementAmountBackup, out motorSpeedBackup, out networkMotorMovementAmountBackup, out networkMotorSpeedTextBackup );

                // FBフィルタ周辺の処理
                RecieveFBFilter();

                AutoTuningModel.Instance.RecieveFBFilterFromRom();
            }

            catch ( Usb.UsbException ex )
            {
                // On USB failure the model parameters are reset and the unit texts are taken from
                // pair index 0.
                InitializeParameters();
            }
            finally
            {
                MotorMovementAmountText = motorMovementAmountBackup;
                MotorSpeedText = motorSpeedBackup;

                NetworkMotorMovementAmountText = networkMotorMovementAmountBackup;
                NetworkMotorSpeedText = networkMotorSpeedTextBackup;

                // The run result is reset whether or not the device could be read.
                AutoTuningModel.Instance.InitializeAutoTuningResult();
            }
        }

        /// <summary>
        /// 閉じるアクション
        /// </summary>
        protected override void OnUninitialize( object parameter )
        {
            // タイマーを停止する
            if ( timer_ != null )
            {
                // Unsubscribing stops any queued or later tick from reaching this instance's
                // handler.
                timer_.Stop();
                timer_.Tick -= AutoTuningMonitoringTimerHandler;
            }

            // USB接続確認タイマーを停止する
            if ( usbCheckTimer_ != null )
            {
                usbCheckTimer_.Stop();
                usbCheckTimer_.Tick -= usbCheckTimer_Tick;
            }

            // 自己診断モードで使用していれば周辺を復元する
            AutoTuningModel.Instance.SelfDiagnosisCountDown();

            // 現在表示画面インデックス更新
            GlobalVariableSet.SetSafetyStatus( GlobalVariableSet.WindowType.AutoTuningWindow, true );

            // This runs after the self-diagnosis count-down and the safety status reset to true.
            RemoveManagedWindow();

            base.OnUninitialize( parameter );
        }
        
        /// <summary>
        /// パラメータを初期化
        /// </summary>
        private void InitializeParameters()
        {
            // 移動量・速度を初期化
            Model.InitializeParameters();

            // Pair index 0 supplies the default units used when the device cannot be read.
            this.MovementAmountUnitText = Model.GetMovementAmountUnitPairValue( 0 );
            this.SpeedUnitText          = Model.GetSpeedUnitPairValue( 0 );
        }

        /// <summary>
        /// 終了
        /// </summary>
        /// <param name="isInitialized">初期化が成功したか</param>
        private void CloseAction(bool isInitialized = false)
        {
            // 成功以外は自己診断カウントダウン
            if (!isInitialized) {
                // 自己診断モードで使用していれば周辺を復元する
                AutoTuningModel.Instance.SelfDiagnosisCountDown();
            }

            // 現在表示画面インデックス更新
            GlobalVariableSet.SetSafetyStatus( GlobalVariableSet.WindowType.AutoTuningWindow, true );

            // OnClose is called only after the safety status for this window has been set back to
            // true.
            OnClose( null );
        }

        /// <summary>
        /// モデル変更ハンドラ
        /// </summary>
        /// <param name="e">イベント引数</param>
        private void ModelPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // モデルの変更をそのままビューに反映する
            RaisePropertyChanged( e.PropertyName );
        }

        /// <summary>
        /// 試運転監視タイマータイムアウトハンドラ
        /// </summary>
        /// <param name="e">イベント引数</param>
        private void AutoTuningMonitoringTimerHandler( object sender, System.EventArgs e )
        {
            // 安全STOP状態により処理を変更
            if ( !GlobalVariableSet.GetSafetyStatus( GlobalVariableSet.WindowType.FrequencySpectrumWindow ) )
            {
                // The interval is re-evaluated on every tick, so a change in the frequency
                // spectrum safety status takes effect on the next tick.
                timer_.Interval = timeSpan1000mm_;
            }
            else
            {
                timer_.Interval = timeSpan100mm_;
            }

            ProcessPowerStop();

            // Ticks do real work only while a run is active.
            if ( isRunning_ )
            {
                string statusText = "";
                string statusToolTip = "";
                var preparing = false;

                // The timer is stopped and isRunning_ cleared before the status query. Only a
                // Running result restarts it, so any other result or exception leaves the run
                // marked finished.
                StopTimer();

                // タイマー停止からステータスを色に反映するまでの間
                // エラー発生時に処理要求が残ることを防ぐために初期化する
                var autoTuningResult = AutoTuningModel.Statuses.None;
                try
                {
                    // The gain index chosen at start is sent with every query. The out values
                    // supply the status text, its tool tip and the preparing flag used below.
                    autoTuningResult = Model.GetAutoTuningStatus(gainSelectedIndex_, out statusText, out statusToolTip, out preparing);
                    if ( AutoTuningModel.Statuses.Running == autoTuningResult )
                    {
                        StartTimer();
                        StartAndStopButtonContent = QUIT_BUTTON_CONTENT;
                    }
                    else
                    {
                        StopTimer();
                        StartAndStopButtonContent = START_BUTTON_CONTENT;
                        DuringOperationlIsEnabled = true;

                        // A finished run still in preparation gets the FB filter timeout message,
                        // after the buttons and inputs are restored.
                        if ( preparing )
                        {
                            ShowMessage(FB_FILTER_TIMEOUT_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand );
                        }
                    }
                }
                catch( Usb.UsbException ex )
                {
                    // After a USB failure, the closed-connection text is fetched without touching
                    // the device, and the UI returns to the idle state.
                    Model.GetStatusAndToolTip( USB_CLOSE_INDEX, out statusText, out statusToolTip );
                    StopTimer();
                    StartAndStopButtonContent = START_BUTTON_CONTENT;
                    DuringOperationlIsEnabled = true;

                    autoTuningResult = AutoTuningModel.Statuses.UsbClose;
                }
                finally
                {
                    // Runs in every case. If something other than UsbException is thrown, the
                    // result is still None, so the colour becomes transparent before the exception
                    // propagates.
                    SetStatusColor( autoTuningResult );
                    StatusText = statusText;

                    // ステータスのtootTipを表示する
                    StatusToolTip = statusToolTip;
                }
            }
        }

        /// <summary>
        /// ステータスの色を切り替える
        /// </summary>
        /// <param name="result">試運転処理結果</param>
        private void SetStatusColor( AutoTuningModel.Statuses result )
        {
            // Running flashes the status area, the listed failure results turn it red, and
            // anything else clears it.
            switch ( result )
            {
                case AutoTuningModel.Statuses.Running:    
                    // 試運転処理中
                    SetStatusColorRunning();
                    break;
                case AutoTuningModel.Statuses.Error1:       // エラー１発生
                case AutoTuningModel.Statuses.Error2:       // エラー２発生
                case AutoTuningModel.Statuses.Error3:       // エラー３発生
                case AutoTuningModel.Statuses.StopDuringOperation:      // 試運転処理中停止検出
                case AutoTuningModel.Statuses.UsbClose:    // USBが切断されている

                    StatusColor = COLOR_RED;
                    break;
                // Covers None, normal completion and any status not listed above.
                default:                    // 試運転正常終了
                    StatusColor = COLOR_DEFAULT;
                    break;

            }
        }

        /// <summary>
        /// 試運転処理実行中のステータスを黄色に点滅させる
        /// </summary>
        private void SetStatusColorRunning()
        {
            bool isChangeStatus = true;

            // Throttling applies only when the interval is exactly the 80 ms value. At the 992 ms
            // interval, isChangeStatus stays true and the colour toggles on every call.
            if (timer_.Interval == timeSpan100mm_)
            {
                // 短い間隔でタイマイベントが発生する場合は
                // カウントが一巡するごとにステータス色変更
                isChangeStatus = ( timerCount_ == 0 );

                // カウント数を更新
                SetTimerCount();

                // Logs the counter after it has been advanced.
                Logger.Debug(0, "タイマー回数:{0}", timerCount_ );
            }

            if ( isChangeStatus )
            {
                // Compared by reference with the shared yellow brush. Any other brush, such as
                // transparent or red, turns yellow on the next toggle.
                if ( StatusColor != COLOR_YELLOW )
                {
                    StatusColor = COLOR_YELLOW;
                }
                else
                {
                    StatusColor = COLOR_DEFAULT;
                }
            }
        }

        /// <summary>
        /// タイマーのカウント値を更新
        /// </summary>
        private void SetTimerCount()
        {
            // Trace: 0 becomes 1, and so on up to 5, which resets to 0. Six calls make one cycle,
            // and only the call that sees 0 toggles the colour.
            if ( timerCount_ == FLASH_COUNT )
            {
                // 最大値まで到達したら初期化
                timerCount_ = 0;
            }
            else
            {
                // カウントアップ
                timerCount_ ++;
            }
        }

        /// <summary>
        /// 電源遮断時の処理
        /// </summary>
        private void ProcessPowerStop()
        {
        }

        /// <summary>
        /// USB接続監視タイマーハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void usbCheckTimer_Tick( object sender, System.EventArgs e )
        {
            // Four-way transition on the current and the last seen connection state. Only a change
            // from closed to open does any work, and each branch records the current state.
            if ( usb.IsOpen && lastUsbState_ )
            {
                // 接続中なら何もしない
                lastUsbState_ = usb.IsOpen;
                return;
            }

            // The saved state is updated before the reads, so a USB failure below does not cause
            // another attempt until the connection closes and reopens.
            if ( usb.IsOpen && ! lastUsbState_ )
            {
                // 非接続から接続になったら設定ファイルの値で更新する

                lastUsbState_ = usb.IsOpen;

                try
                {
                    // 開いたらパラメータ受信
                    ReceiveParameters();

                    // FBフィルタの設定値読み込み
                    int fBFilterSetting = usb.ReadWordData( Usb.Usb.DeviceTypes.RAM, 7518, Usb.Usb.AccessModeCheck.CheckMode2 );
                    // Nonzero device values are one-based: a device value of 2 selects index 1.
                    // Zero means no setting is stored, so the user is told and index 0 is used.
                    if ( fBFilterSetting != 0 )
                    {
                        // Assigning through the property passes the value to
                        // Model.SetFBFilterSetting.
                        FBFilterSettingSelectedIndex = fBFilterSetting - 1;
                    }
                    else
                    {
                        // This box is modal, so the tick handler waits here until the user
                        // dismisses it.
                        MessageBox.Show( messageOpenUnsetFBFilter, messageTitle, MessageBoxButton.OK, MessageBoxImage.Information );
                        FBFilterSettingSelectedIndex = 0;
                    }
                }
                catch ( Usb.UsbException )
                {
                    // メッセージ表示なしで何もせず処理終了
                }

                return;
            }

            // A lost connection only records the new state; the run and the display are left as
            // they are.
            if ( ! usb.IsOpen && lastUsbState_ )
            {
                // 接続中から非接続になった時
                lastUsbState_ = usb.IsOpen;
                return;
            }

            // While the connection stays closed, nothing is read.
            if ( ! usb.IsOpen && ! lastUsbState_ )
            {
                // 非接続中なら何もしない
                lastUsbState_ = usb.IsOpen;
                return;
            }
        }

        #endregion

        #region パラメータ受取りボタンアクション
        /// <summary>
        /// パラメータ受取りボタンのアクションを取得する
        /// </summary>
        public DelegateCommand ParameterReceiveCommand
        {
            get
            {
                if ( parameterReceiveCommand_ == null )
                {
                    // The command has no CanExecute, so the button is always enabled; USB state is
                    // checked inside the handler.
                    parameterReceiveCommand_ = new DelegateCommand( ParameterReceiveExecute );
                }
                return parameterReceiveCommand_;
            }
        }

        /// <summary>
        /// パラメータ受取りボタンの実処理
        /// </summary>
        private void ParameterReceiveExecute()
        {
            // 移動量、速度を初期化する。
            var motorMovementAmountBackup = MotorMovementAmountText;
            // The locals start as the current texts, so a declined or failed receive writes the
            // same texts back.
            var motorSpeedBackup = MotorSpeedText;

            var networkMotorMovementAmountBackup = NetworkMotorMovementAmountText;
            var networkMotorSpeedBackup = NetworkMotorSpeedText;

            // USBがつながっていない時はメッセージを表示
            if ( !AutoTuningModel.Instance.IsUsbOpen )
            {
                // The connection is checked before any dialog. The return comes before the try, so
                // the finally does not run and the display is untouched.
                ShowUSBErrorMessage();
                return;
            }

            try
            {
                // パラメータ取得要求を出すか確認
                string message
                            = LanguageXmlSettings.getValue( "autoTuningOperationParameterReceiveMessage" );
                MessageBoxResult result = ShowMessage( message,
                                    VPH_COMMON_DIALOGTITLE, MessageBoxButton.YesNo, MessageBoxImage.Question );
                // Only Yes reads the device. Any other answer leaves the locals as they were, and
                // the finally republishes them unchanged.
                if ( result == MessageBoxResult.Yes )
                {
                    // ユーザが「はい」を押した場合のみ、パラメータ取得処理・移動量、スピード取得
                    ReceiveParameters();
                    AutoTuningModel.Instance.GetMotorOperationAmountAndMotorSpeed(MotorType, out motorMovementAmountBackup, out motorSpeedBackup, out networkMotorMovementAmountBackup, out networkMotorSpeedBackup );
                    RecieveFBFilter();

                    AutoTuningModel.Instance.RecieveFBFilterFromRom();
                }
            }

            catch ( Usb.UsbException ex )
            {
                // The message is the same one used when USB was never open.
                ShowUSBErrorMessage();
            }

            finally
            {
                // Runs after both success and failure, publishing new or unchanged texts.
                MotorMovementAmountText = motorMovementAmountBackup;
                MotorSpeedText = motorSpeedBackup;

                NetworkMotorMovementAmountText = networkMotorMovementAmountBackup;
                NetworkMotorSpeedText = networkMotorSpeedBackup;
            }
        }

        /// <summary>
        /// パラメータをデバイスから受け取る
        /// </summary>
        private void ReceiveParameters()
        {
            // Reads the device first, then derives the unit texts from the freshly read
            // parameters.
            Model.ReceiveParameters();

            MovementAmountUnitText
                = Model.GetMovementAmountUnit();
            SpeedUnitText
                = Model.GetSpeedUnit();
        }

        /// <summary>
        /// FBフィルタの値が正しいか確認する
        /// </summary>
        private void CheckFBFilterSetting()
        {
            // On an invalid setting, FBFilterRecievedError shows a dialog and sets the model's FB
            // filter setting to OFF.
            if ( !Model.IsValidFBFilterSetting() )
            {
                FBFilterRecievedError();
            }
        }

        /// <summary>
        /// FBフィルタ周りの処理
        /// </summary>
        private void RecieveFBFilter()
        {
            // The validity check comes first and may reset the setting to OFF before the order and
            // frequency are read.
            CheckFBFilterSetting();
            Model.RecieveFBFilterOrderAndFrequency();
        }

        #endregion

        #region 試運転スタートボタンアクション
        /// <summary>
        /// 試運転スタートボタンのアクションを取得する
        /// </summary>
        public DelegateCommand StartStopCommand
        {
            get
            {
                if ( startStopCommand_ == null )
                {
                    startStopCommand_ = new DelegateCommand( AutotuningStartStopExecute );
                }
                return startStopCommand_;
            }
        }

        /// <summary>
        /// 試運転スタートボタンの実処理
        /// </summary>
        private void AutotuningStartStopExecute()
        {
            // While running, the button acts as a stop request. The UI stays in the running state
            // until a monitoring tick sees a non-running status.
            if ( isRunning_ )
            {
                // 処理中なら試運転停止要求を出して終了する
                AutoTuningModel.Instance.StopAutoTuning();

                return;
            }

            // 移動量、速度を初期化する。
            var motorMovementAmountBackup = MotorMovementAmountText;
            var motorSpeedTextBackup = MotorSpeedText;

            var networkMotorMovementAmountBackup = NetworkMotorMovementAmountText;
            var networkMotorSpeedTextBackup = NetworkMotorSpeedText;

            try
            {
                // バージョン制限
                if (
                    !Model.CheckFunctionRestrictionVPH(
                        ZalroRo.Application.Xml.LanguageXmlSettings.getValue( "autoTuningTitle" ) )
                    )
                {
                    // Passing true skips the self-diagnosis count-down in CloseAction.
                    CloseAction( true );
                    return;
                }

                // パラメータ設定ウィンドウでパラメータ送信中の場合はエラー
                if ( ParameterSettingWindow.IsWriting )
                {
                    // パラメータの送信中には試運転を実行できない
                    string message
                         = LanguageXmlSettings.getTranslatedValue( "_@_autoTuningCantRunParameterSend" );
                    // Unlike in OnInitialize, the window stays open here; only the start is
                    // refused.
                    ShowErrorMessageText( message );

                    return;
                }

                // AutotuningStart writes the recalculated texts into these locals, so the finally
                // republishes them even when a later step throws.
                AutotuningStart(     out motorMovementAmountBackup,     out motorSpeedTextBackup,
                                 out networkMotorMovementAmountBackup, out networkMotorSpeedTextBackup );
            }

            catch ( Usb.UsbException ex )
            {
                // A USB failure anywhere in the start sequence, including after StartTimer,
                // returns the UI to the idle state.
                StopTimer();

                StartAndStopButtonContent = START_BUTTON_CONTENT;
                DuringOperationlIsEnabled = true;

                ShowUSBErrorMessage();
            }

            finally
            {
                // 再描画
                MotorMovementAmountText = motorMovementAmountBackup;
                // Republishes the texts whether the run started, was cancelled or failed.
                MotorSpeedText = motorSpeedTextBackup;

                NetworkMotorMovementAmountText = networkMotorMovementAmountBackup;
                NetworkMotorSpeedText = networkMotorSpeedTextBackup;
            }
        }

        /// <summary>
        /// 試運転を開始する
        /// </summary>
        /// <param name="amount">モータの移動量を更新する</param>
        /// <param name="speed">モータの移動スピードを更新する</param>
        private void AutotuningStart( out string amount, out string speed, out string Netamount, out string Netspeed )
        {
            // FBフィルタの設定値が正しいか
            CheckFBFilterSetting();

            // Travel and speed are recalculated and shown before the confirmation dialog, so the
            // dialog appears over current values.
            Model.GetMotorOperationAmountAndMotorSpeed(MotorType, out amount, out speed, out Netamount, out Netspeed );
            MotorMovementAmountText = amount;
            MotorSpeedText = speed;
            NetworkMotorMovementAmountText = Netamount;
            NetworkMotorSpeedText = Netspeed;

            string message = LanguageXmlSettings.getValue( "autoTuningStartMessage" );
            // Cancel is the default button, so confirming needs an explicit OK.
            MessageBoxResult result = ShowMessage( message,
                                VPH_COMMON_DIALOGTITLE,
                                MessageBoxButton.OKCancel,
                                MessageBoxImage.Warning,
                                MessageBoxResult.Cancel );

            // OK なら試運転開始
            if ( result == MessageBoxResult.OK )
            {
                // パラメータ設定
                Model.WriteParametersToDevice();

                // デバイス側が値を受け入れる時間を設ける
                System.Threading.Thread.Sleep( WAIT_TIME_SET_PARAMETER );

                // FBフィルタの設定値書き込み
                Model.WriteFBFilter();

                // The ROM write goes through the singleton directly, after the FB filter write
                // through the cached model.
                AutoTuningModel.Instance.WriteFBFilterToRom();

                // The gain index sent here is the same one later sent with each status query.
                Model.StartAutoTuning( gainSelectedIndex_ );

                // A zero counter makes the first Running tick at the short interval toggle the
                // colour.
                timerCount_ = 0;

                // From here on, the monitoring tick owns the run state.
                StartTimer();

                StartAndStopButtonContent = QUIT_BUTTON_CONTENT;
                // Disabling inputs also disables the FB filter inputs through IsEnabledFBFilter.
                DuringOperationlIsEnabled = false;
            }
        }
        #endregion

        #region タイマー処理
        /// <summary>
        /// 試運転監視タイマーを開始する
        /// </summary>
        private void StartTimer()
        {
            // isRunning_ is set before the timer starts and cleared in StopTimer, so the two
            // always change together.
            isRunning_ = true;
            timer_.Start();

        }

        /// <summary>
        /// 試運転監視タイマーを停止する
        /// </summary>
        private void StopTimer()
        {
            isRunning_ = false;
            timer_.Stop();
        }
        #endregion

        #region エラーメッセージの表示
        /// <summary>
        /// 指定されたエラーメッセージを表示する
        /// </summary>
        /// <param name="ex">例外</param>
        private void ShowErrorMessage( ZalroRoException ex )
        {
            // The exception carries a language key, not a text, and the key is looked up here.
            string message
                = LanguageXmlSettings.getValue( ex.MessageKey );
            ShowMessage( message,
                VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand );
        }

        /// <summary>
        /// USBエラーメッセージを表示
        /// </summary>
        private void ShowUSBErrorMessage()
        {
            // Uses the task-modal variant of the message box, unlike the other errors in this
            // class.
            ShowTaskModalMessage( USB_OPEN_ERROR,
                    VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand );
        }

        /// <summary>
        /// FBフィルタの値が正しくないときのエラー
        /// </summary>
        private void FBFilterRecievedError()
        {
            // ダイアログ表示
            ShowMessage(FB_FILTER_RECIEVED_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand );

            // FBフィルタの設定を無効に戻す
            Model.FBFilterSetting = Data.Const.Status.FBFilterSetting.FBFilterSettingOFF;
        }

        #endregion

        #region ウィンドウを閉じる条件

        /// <summary>
        /// 閉じるボタンの処理を制御する
        /// </summary>
        /// <returns>処理を終了するかどうかのフラグ</returns>
        protected override bool OnClosing()
        {
            // 試運転中なら何もしない
            if ( isRunning_ )
            {
                // Returning false keeps the window open while a run is active.
                return false;
            }

            // 自己診断モードになっていないなら終了
            if ( !AutoTuningModel.Instance.CheckAllowingToStopSelfDiagnosisMode() )
            {
                // When the check returns false, the window closes without a confirmation or device
                // restart, after saving settings.
                if ( timer_ != null )
                {
                    StopTimer();
                }
                SaveAppConfig();
                return true;
            }

            // 停止確認
            string message
                    = LanguageXmlSettings.getValue( "autoTuningQuitMessage" );
            // Closing from here on requires OK and a device restart check.
            MessageBoxResult result = ShowMessage( message,
                                VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning );

            if ( result != MessageBoxResult.OK )
            {
                // 停止指示でなければ何もしない
                return false;
            }

            // デバイスコネクトが通信可能か判定する
            if ( ! CheckDeviceRestart() )
            {
                // If the device cannot be restarted, the window stays open.
                return false;
            }

            // デバイス再起動で自己診断モードを解除
            try
            {
                // Restarts the device over the inherited Connection.
                ServiceFactory.Instance.DeviceConnectService.Restart( Connection );
            }
            catch ( RestartException ex )
            {
                // A failed restart is logged and reported, but the window still closes.
                Logger.ErrorException( LOG_EVENT_ID, ex );
                ShowUSBErrorMessage();
            }

            if ( timer_ != null )
            {
                // The timer is stopped and the settings saved on both successful close paths.
                StopTimer();
            }
            SaveAppConfig();
            return true;
        }
        #endregion

        #region 試運転停止条件

        /// <summary>
        /// エスケープキーを押したときの処理
        /// </summary>
        public DelegateCommand EscapeCommand
        {
            get
            {
                if ( escapeCommand_ == null )
                {
                    escapeCommand_ = new DelegateCommand( EscapeKeyDownExecute );
                }
                return escapeCommand_;
            }
        }

        /// <summary>
        /// エスケープキーを押したときの実処理
        /// </summary>
        private void EscapeKeyDownExecute()
        {
            // 試運転中なら停止要求を出す
            if ( isRunning_ )
            {
                // Escape has no effect when no run is active.
                AutoTuningModel.Instance.StopAutoTuning();
            }
        }
        #endregion
        #endregion

        #region ユーザー情報保持
        /// <summary>
        /// 設定ファイルの保存のみ行う
        /// </summary>
        private void SaveAppConfig()
        {
            // FBフィルタの設定値を設定ファイルに必要なら保存する
            if ( Settings.ContainsName( "FBFilterSetting" ) )
            {
                // The value is written only when the key already exists; otherwise Save runs with
                // the settings unchanged.
                Settings.SetValue( "FBFilterSetting", FBFilterSettingSelectedIndex, false );
            }

            Settings.Save();
        }

        /// <summary>
        /// 設定ファイルの読み込みのみ行う
        /// </summary>
        private void LoadAppConfig()
        {
            // FBフィルタの設定値を設定ファイルに必要なら読み込む
            if ( Settings.ContainsName( "FBFilterSetting" ) )
            {
                // The stored value is cast to int before the range check.
                int fbFilterSetting = (int)Settings.GetValue( "FBFilterSetting" );
                // For example, with three items, stored values 0 to 2 are applied and 3 or -1 are
                // ignored, leaving the model's current setting.
                if (0 <= fbFilterSetting && fbFilterSetting < FBFilterSettingItems.Count) 
                {
                    FBFilterSettingSelectedIndex = fbFilterSetting;
                }
            }
        }
        #endregion


        /// <summary>
        /// Sets MotorType and the network units, and shows or hides the network travel and speed
        /// fields.
        /// </summary>
        private void VisibilityChange()
        {
            // ネットワークの種類と
            // モータのタイプによって表示要素を変更する
            string networkType = DeviceSelector.Instance.GetSettingNetworkType();
            // Only network type "1" reads the motor classification and shows the network fields.
            if ( networkType == "1" )
            {
                // モータのタイプを取得する。
                MotorType = DeviceSelector.Instance.GetSettingMotorClassificationKey();
                // "LINER" selects millimetre units; every other key selects degree units.
                if ( MotorType == "LINER" )
                {
                    NetworkMovementAmountUnitText = "mm";
                    NetworkSpeedUnitText = "mm/sec";
                }
                else
                {
                    NetworkMovementAmountUnitText = "deg";
                    NetworkSpeedUnitText = "deg/sec";
                }
                MotorTextForNetworkVisibility = Visibility.Visible;
            }
            else
            {
                // MotorType is not changed in this branch, so it keeps its previous value.
                MotorTextForNetworkVisibility = Visibility.Collapsed;
            }
        }
    }
}
