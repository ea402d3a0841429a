/*
 * Drives a WPF auto-adjustment window. Most of its properties read through to the
 * AutoAdjustmentModel singleton, and the model's PropertyChanged events are re-raised here.
 * Setters pass user input to the model and refresh the movement and speed values read from the
 * device. Manual tuning starts the device run, then polls its status on timer_ while isRunning_ is
 * true. Sweep mode instead runs a state machine in AdjustmentProc on each autoAdjustTimer_ tick,
 * repeating sweeps until the measured inertia values agree, and can then hand over to a frequency
 * response window. A third timer watches the USB connection and reloads settings when it comes up.
 */
namespace ZalroRo.Application.Windows.ViewModel
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

    using ZalroRo.Application.Data;
    using ZalroRo.Application.Data.Const;
    using ZalroRo.Application.Windows.Model;
    using ZalroRo.Application.Xml;

    using ZalroRo.Common.Config;
    using ZalroRo.Common.Utility;
    using ZalroRo.Common.Windows;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    using Usb = Application.Usb.Usb;
    using ZalroRo.Application.DeviceControls;

    /// <summary>
    /// 自動調整VM
    /// </summary>
    public class AutoAdjustmentViewModel : ViewModelBase
    {
        private const int LOG_EVENT_ID = 2080703;
        /// <summary>
        /// Status index passed to GetStatusAndToolTip when a status poll fails with a UsbException,
        /// so the status area shows the text for a closed connection.
        /// </summary>
        private const int USB_CLOSE_INDEX = 8;
        /// <summary>
        /// Placeholder for the four movement and speed fields. They hold it at start and whenever
        /// the tuning mode is Sweep, which replaces any values read from the device.
        /// </summary>
        private const string INVALID_DATA = "---";      // 申し送り事項のNO247対応
        /// <summary>
        /// Wrap value for timerCount_. The counter runs 0, 1, ... 5 and back to 0, so with the
        /// short interval the running colour toggles on one tick in six.
        /// </summary>
        private const int FLASH_COUNT = 5;
        /// <summary>
        /// Pause between writing parameters and calling StartAutoTuning. It is a Thread.Sleep, so
        /// it blocks the dispatcher thread for this many milliseconds.
        /// </summary>
        private const int WAIT_TIME_SET_PARAMETER = 100;                        // パラメータの更新後の待ち時間[ms]
        /// <summary>
        /// Interval of usbCheckTimer_, which Initialize creates and starts.
        /// </summary>
        private const int REFRESH_INTERVAL = 100;                               // USB接続監視の周期[ms]

        /// <summary>
        /// Messages shown when the FB filter setting read from the device fails
        /// IsValidFBFilterSetting, and when a status poll reports an FB filter timeout after a run.
        /// </summary>
        private static readonly string FB_FILTER_RECIEVED_ERROR = LanguageXmlSettings.getValue("autoTuningFBFilterRecievedErrorMessage");
        private static readonly string FB_FILTER_TIMEOUT_ERROR = LanguageXmlSettings.getValue("autoTuningFBFilterTimeoutErrorMessage");
        private readonly string USB_OPEN_ERROR = LanguageXmlSettings.getValue("commonUsbOpenError");
        /// <summary>
        /// ボタン表示：開始
        /// </summary>
        private readonly string START_BUTTON_CONTENT = LanguageXmlSettings.getValue("autoTuningStart");
        /// <summary>
        /// ボタン表示：中断
        /// </summary>
        private readonly string QUIT_BUTTON_CONTENT = LanguageXmlSettings.getValue("autoTuningQuit");
        /// <summary>
        /// メッセージタイトル
        /// </summary>
        private readonly string MESSAGE_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        private readonly string MESSAGE_OPEN_UNSET_FBFILTER = LanguageXmlSettings.getValue("autoTuningOpenUnsetFBFilter");
        /// <summary>
        /// Status-area colours: red for error results, yellow alternating with transparent while a
        /// run is active, and transparent otherwise.
        /// </summary>
        private static readonly Brush COLOR_RED = Brushes.Red;
        private static readonly Brush COLOR_YELLOW = Brushes.Yellow;
        private static readonly Brush COLOR_DEFAULT = Brushes.Transparent;
        private List<int> OVERSPEED_ERROR = new List<int>() { 0x0068, 0x0B40 };

        /// <summary>
        /// 100ms周期でタイマーを動かすが、
        /// 実際にタイマー動作をしている時間は、100ms未満となる。
        /// 80msにしているのは、下限時間を動的に変更できないから
        /// </summary>
        private readonly TimeSpan timeSpan100ms_ = new TimeSpan(0, 0, 0, 0, 80);
        /// <summary>
        /// Long interval used by both timers while GetSafetyStatus for FrequencySpectrumWindow is
        /// false; the 80 ms span is used otherwise. SetStatusColorRunning compares timer_.Interval
        /// with the 80 ms span to choose its flashing pattern.
        /// </summary>
        private readonly TimeSpan timeSpan1000ms_ = new TimeSpan(0, 0, 0, 0, 992);

        /// <summary>
        /// Changed only by StartTimer and StopTimer. It gates status polling, makes the start
        /// button act as stop, and blocks closing. Its fall to false is also what the sweep
        /// CompWait state waits for.
        /// </summary>
        private bool isRunning_ = false;

        /// <summary>
        /// Passed to the frequency response window when the sweep Done state creates it.
        /// </summary>
        private ZalroRo.Service.IStatusProvider statusProvider_;

        /// <summary>
        /// モータ種類
        /// </summary>
        private string MotorType = "";

        /// <summary>
        /// Created on the first Done state of an ObdeLor-driven sweep and reused after that. It is
        /// closed in OnUninitialize, and also when a hardware end interrupt arrives while it
        /// exists.
        /// </summary>
        private AutoFrequencyResponseMeasurementWindow autoFreqResMeasureWin;

        /// <summary>
        /// 共通変数
        /// </summary>
        private GlobalVariableSet global;

        /// <summary>
        /// 測定用タイマー
        /// </summary>
        private DispatcherTimer timer_;
        /// <summary>
        /// Tick counter for the yellow flashing. Each tuning start resets it to 0, and only
        /// short-interval ticks advance it.
        /// </summary>
        private int timerCount_;

        /// <summary>
        /// 自動調整用タイマー
        /// </summary>
        private DispatcherTimer autoAdjustTimer_;

        #region プロパティ

        /// <summary>
        /// セレクト画面フィルタ情報
        /// </summary>
        public string VisibilityFilePath
        {
            get
            {
                return AutoAdjustmentModel.Instance.VisibilityFilePath;
            }
        }

        /// <summary>
        /// チューニングモード
        /// </summary>
        public TuningTypes TuningModeType
        {
            get
            {
                return tuningModeType_;
            }
            set
            {
                // The field is stored before the refresh below, because the Sweep check in the
                // finally block reads the new mode.
                tuningModeType_ = value;

                RaisePropertyChanged(() => TuningModeType);

                // 移動量、モータ速度の表示切り替えのためにパラメータを更新する
                string amount = MotorMovementAmountText;
                string speed = MotorSpeedText;
                string Netamount = NetworkMotorMovementAmountText;
                string Netspeed = MotorSpeedText;
                // The locals are seeded with the displayed text. If the read throws a UsbException
                // before assigning them, the finally block writes back what was already shown; the
                // failure itself is ignored.
                try
                {
                    Model.GetMotorOperationAmountAndMotorSpeed(MotorType, out amount, out speed, out Netamount, out Netspeed);
                }
                catch (ZalroRo.Application.Usb.UsbException)
                {
                }
                finally
                {
                    // In Sweep mode all four fields show INVALID_DATA whatever was read. Switching
                    // to Sweep blanks them, and switching away shows the device values again.
                    if (TuningModeType == TuningTypes.Sweep)
                    {
                        amount = AutoAdjustmentViewModel.INVALID_DATA;
                        speed = AutoAdjustmentViewModel.INVALID_DATA;
                        Netamount = AutoAdjustmentViewModel.INVALID_DATA;
                        Netspeed = AutoAdjustmentViewModel.INVALID_DATA;
                    }

                    MotorMovementAmountText = amount;
                    MotorSpeedText = speed;
                    NetworkMotorMovementAmountText = Netamount;
                    NetworkMotorSpeedText = Netspeed;
                }

                //DEBUG
                Model.writeLog(tuningModeType_.ToString(), true);                
            }
        }
        /// <summary>
        /// Sweep is the starting mode, which matches the movement and speed fields starting as
        /// INVALID_DATA.
        /// </summary>
        private TuningTypes tuningModeType_ = TuningTypes.Sweep;

        /// <summary>
        /// トルクの測定する下限[%]
        /// </summary>
        public string StartTorqueRange
        {
            get
            {
                return AutoAdjustmentModel.Instance.StartTorqueRange;
            }
        }

        /// <summary>
        /// ゲイン(KJ_SERVO_AUTO_TUNING_GAIN)
        /// </summary>
        public List<string> GainItems
        {
            get
            {
                return AutoAdjustmentModel.Instance.GainItems;
            }
        }

        /// <summary>
        /// ゲインの選択位置（変更通知をする）
        /// </summary>
        public int GainSelectedIndex
        {
            get
            {
                return gainSelectedIndex_;
            }
            set
            {
                gainSelectedIndex_ = value;
                // Only this property's own change is raised. The index is passed to
                // GetAutoTuningStatus, StartAutoTuning and LvAdjustmentByInertia.
                RaisePropertyChanged(() => GainSelectedIndex);
            }
        }
        int gainSelectedIndex_ = 0;

        /// <summary>
        /// 移動比の測定範囲
        /// </summary>
        public string MovementRateRange
        {
            get
            {
                return AutoAdjustmentModel.Instance.MovementRateRange;
            }
        }

        /// <summary>
        /// 最大トルク[%]
        /// </summary>
        public string MaxTorqueRange
        {
            get
            {
                return AutoAdjustmentModel.Instance.MaxTorqueRange;
            }
        }
 
        /// <summary>
        /// 測定する指令周波数[Hz]の下限の測定範囲下限値
        /// </summary>
        public string StartFreqRange
        {
            get
            {
                return AutoAdjustmentModel.Instance.StartFreqRange;
            }
        }
 
        /// <summary>
        /// 測定する指令周波数[Hz]の上限の測定範囲の上限値
        /// </summary>
        public string EndFreqRange
        {
            get
            {
                return AutoAdjustmentModel.Instance.EndFreqRange;
            }
        }
        
        /// <summary>
        /// 移動方向にコンボボックス。（変更通知をする）
        /// </summary>
        public List<string> DirectionItems
        {
            get
            {
                return AutoAdjustmentModel.Instance.DirectionItems;
            }
        }

        /// <summary>
        /// 移動方向にコンボボックスの選択位置（変更通知をする）
        /// </summary>
        public int DirectionSelectedIndex
        {
            get
            {
                // The index lives in the model. The setter below raises no change of its own, so
                // the UI relies on model notifications forwarded by ModelPropertyChanged.
                return Model.DirectionSelectedIndex;
            }
            set
            {
                // 移動方向が変更された場合は、「移動量」と「モータ速度」を再読み込みする 
                string amount = MotorMovementAmountText;
                string speed = MotorSpeedText;
                string Netamount = NetworkMotorMovementAmountText;
                string Netspeed = MotorSpeedText;
            
                // This call sits outside the try. An exception from SetMovementDirection leaves
                // the setter before the refresh, and the fields keep their old text.
                Model.SetMovementDirection(value);

                try
                {
                    // Same refresh as the TuningModeType setter: reread using MotorType, ignore a
                    // USB failure, and mask in Sweep mode.
                    AutoAdjustmentModel.Instance.GetMotorOperationAmountAndMotorSpeed(MotorType, out amount, out speed, out Netamount, out Netspeed);
                }
                catch (ZalroRo.Application.Usb.UsbException)
                {
                    // 失敗しても何もしない
                }
                finally
                {
                    if (TuningModeType == TuningTypes.Sweep)
                    {
                        amount = AutoAdjustmentViewModel.INVALID_DATA;
                        speed = AutoAdjustmentViewModel.INVALID_DATA;
                        Netamount = AutoAdjustmentViewModel.INVALID_DATA;
                        Netspeed = AutoAdjustmentViewModel.INVALID_DATA;
                    }

                    MotorMovementAmountText = amount;
                    MotorSpeedText = speed;
                    NetworkMotorMovementAmountText = Netamount;
                    NetworkMotorSpeedText = Netspeed;
                }
            }
        }

        /// <summary>
        /// 移動比
        /// </summary>
        public string MovementRatioText
        {
            get
            {
                return AutoAdjustmentModel.Instance.MovementRatioText;
            }
            set
            {
                string amount = MotorMovementAmountText;
                string speed = MotorSpeedText;
                string Netamount = NetworkMotorMovementAmountText;
                string Netspeed = MotorSpeedText;

                try
                {
                    // A ZalroRoException from SetMovementRatio shows the message named by its key,
                    // and the finally block still refreshes the fields. ATStartInit, the sweep
                    // states and CommandTorquePuls10 set this property too, so each of them reads
                    // the device again and may show a dialog.
                    Model.SetMovementRatio(value);
                    Model.GetMotorOperationAmountAndMotorSpeed(MotorType, out amount, out speed, out Netamount, out Netspeed);
                    // Only the motor pair is assigned inside the try; the network pair reaches the
                    // screen in the finally block.
                    MotorMovementAmountText = amount;
                    MotorSpeedText = speed;
                }
                catch (ZalroRoException ex)
                {
                    ShowErrorMessage(ex);
                }
                catch (ZalroRo.Application.Usb.UsbException)
                {
                }
                finally
                {
                    if (TuningModeType == TuningTypes.Sweep)
                    {
                        amount = AutoAdjustmentViewModel.INVALID_DATA;
                        speed = AutoAdjustmentViewModel.INVALID_DATA;
                        Netamount = AutoAdjustmentViewModel.INVALID_DATA;
                        Netspeed = AutoAdjustmentViewModel.INVALID_DATA;
                    }

                    MotorMovementAmountText = amount;
                    MotorSpeedText = speed;
                    NetworkMotorMovementAmountText = Netamount;
                    NetworkMotorSpeedText = Netspeed;
                }
            }
        }

        /// <summary>
        /// トルクの測定する下限[%]
        /// </summary>
        public string StartTorqueText
        {
            get
            {
                return AutoAdjustmentModel.Instance.StartTorqueText;
            }
            set
            {
                try
                {
                    // A validation failure shows a message box. Unlike the ratio setter, nothing
                    // is read back from the device afterwards.
                    Model.SetStartTorque(value);
                }
                catch (ZalroRoException ex)
                {
                    ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// 最大トルク[%]
        /// </summary>
        public string MaxTorqueText
        {
            get
            {
                return AutoAdjustmentModel.Instance.MaxTorqueText;
            }
            set
            {
                try
                {
                    // Besides validation messages, this setter swallows a UsbException from
                    // SetMaxTorque. The start and end frequency setters catch only
                    // ZalroRoException and let USB errors propagate.
                    Model.SetMaxTorque(value);
                }
                catch (ZalroRoException ex)
                {
                    ShowErrorMessage(ex);
                }
                catch (ZalroRo.Application.Usb.UsbException)
                {
                    // DSP通信失敗は何もしない
                }
            }
        }

        /// <summary>
        /// 測定する指令周波数[Hz]の下限
        /// </summary>
        public string StartFreqText
        {
            get
            {
                return AutoAdjustmentModel.Instance.StartFreqText;
            }
            set
            {
                try
                {
                    // An exception other than ZalroRoException goes to the caller. During a sweep
                    // that is AdjustmentProc, and the catch in AutoAdjustmentTimerHandler turns it
                    // into a failure.
                    Model.SetStartFreq(value);
                }
                catch (ZalroRoException ex)
                {
                    ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// 測定する指令周波数[Hz]の上限
        /// </summary>
        public string EndFreqText
        {
            get
            {
                return AutoAdjustmentModel.Instance.EndFreqText;
            }
            set
            {
                try
                {
                    Model.SetEndFreq(value);
                }
                catch (ZalroRoException ex)
                {
                    ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// イナーシャ比変化抑止　コンボ
        /// </summary>
        public List<string> InertiaRateItems
        {
            get
            {
                return Model.InertiaRateItems;
            }
        }

        public int InertiaRateSelectedIndex
        {
            get
            {
                return Model.InertiaRateSelectedIndex;
            }
            set
            {
                string amount = MotorMovementAmountText;
                string speed = MotorSpeedText;
                string Netamount = NetworkMotorMovementAmountText;
                string Netspeed = MotorSpeedText;

                // As in the direction setter, the model change is outside the try and only the
                // reread is protected.
                Model.SetInertiaRate(value);

                try
                {
                    AutoAdjustmentModel.Instance.GetMotorOperationAmountAndMotorSpeed(MotorType, out amount, out speed, out Netamount, out Netspeed);
                }
                catch (ZalroRo.Application.Usb.UsbException)
                {
                    // 失敗しても何もしない
                }
                finally
                {
                    if (TuningModeType == TuningTypes.Sweep)
                    {
                        amount = AutoAdjustmentViewModel.INVALID_DATA;
                        speed = AutoAdjustmentViewModel.INVALID_DATA;
                        Netamount = AutoAdjustmentViewModel.INVALID_DATA;
                        Netspeed = AutoAdjustmentViewModel.INVALID_DATA;
                    }

                    MotorMovementAmountText = amount;
                    MotorSpeedText = speed;
                    NetworkMotorMovementAmountText = Netamount;
                    NetworkMotorSpeedText = Netspeed;
                }
            }
        }

        /// <summary>
        /// FBフィルタ設定　コンボ
        /// </summary>
        public List<string> FBFilterSettingItems
        {
            get
            {
                return Model.FBFilterSettingItems;
            }
        }

        public int FBFilterSettingSelectedIndex
        {
            get
            {
                // Every read of the index raises IsEnabledFBFilter, so a binding refresh of this
                // combo also refreshes the FB filter enabled state.
                RaisePropertyChanged(() => IsEnabledFBFilter);

                return Model.FBFilterSettingSelectedIndex;
            }
            set
            {
                // Raises no change itself. The UI learns of the new index only through the model's
                // PropertyChanged, which ModelPropertyChanged forwards. ATStartInit, LoadAppConfig
                // and the USB monitor all set the index through here.
                Model.SetFBFilterSetting(value);
            }
        }

        // 回数以下略
        /// <summary>
        /// FBフィルタの回数（項目数）　コンボ
        /// </summary>
        public List<string> FBFilterOrderItems
        {
            get
            {
                return Model.FBFilterOrderItems;
            }
        }

        public int FBFilterOrderSelectedIndex
        {
            get
            {
                return Model.FBFilterOrderSelectedIndex;
            }
            set
            {
                // Order values pass straight to the model, with no validation message or device
                // refresh here.
                Model.SetFBFilterOrder(value);
            }
        }

        /// <summary>
        /// FBフィルタ周波数用の設定値[Hz]　テキスト
        /// </summary>
        public string FBFilterFrequencyText
        {
            get
            {
                return Model.FBFilterFrequencyText;
            }
            set
            {
                try
                {
                    Model.SetFBFilterFrequency(value);
                }
                catch (ZalroRoException ex)
                {
                    ShowErrorMessage(ex);
                }
            }
        }

        public string FBFilterFrequencyRange
        {
            get
            {
                return Model.FBFilterFrequencyRange;
            }
        }

        public BitmapImage DirectionImageSource
        {
            get
            {
                return AutoAdjustmentModel.Instance.DirectionImageSource;
            }
        }

        /// <summary>
        /// モータ動作量の表示値
        /// </summary>
        public string MotorMovementAmountText
        {
            get
            {
                return motorMovementAmountText_;
            }
            set
            {
                // The four movement and speed texts are plain notifying fields. Every refresh path
                // in this class writes all four together.
                motorMovementAmountText_ = value;
                RaisePropertyChanged(() => MotorMovementAmountText);
            }
        }
        private string motorMovementAmountText_ = AutoAdjustmentViewModel.INVALID_DATA;

        /// <summary>
        /// 移動量の単位　表示用
        /// </summary>
        public string MovementAmountUnitText
        {
            get
            {
                return movementAmountUnitText_;
            }
            set
            {
                movementAmountUnitText_ = value;
                RaisePropertyChanged(() => MovementAmountUnitText);
            }
        }

        public string NetworkMotorMovementAmountText
        {
            get
            {
                return networkMotorMovementAmountText_;
            }
            set
            {
                networkMotorMovementAmountText_ = value;
                RaisePropertyChanged(() => NetworkMotorMovementAmountText);
            }
        }
        private string networkMotorMovementAmountText_ = AutoAdjustmentViewModel.INVALID_DATA;

        public string NetworkMovementAmountUnitText
        {
            get
            {
                return networkMovementAmountUnitText_;
            }
            set
            {
                networkMovementAmountUnitText_ = value;
                RaisePropertyChanged(() => NetworkMovementAmountUnitText);
            }
        }
        private string movementAmountUnitText_;
        private string networkMovementAmountUnitText_;

        /// <summary>
        /// モータ速度の表示値
        /// </summary>
        public string MotorSpeedText
        {
            get
            {
                return motorSpeedText_;
            }
            set
            {
                motorSpeedText_ = value;
                RaisePropertyChanged(() => MotorSpeedText);
            }
        }
        private string motorSpeedText_ = AutoAdjustmentViewModel.INVALID_DATA;

        /// <summary>
        /// モータ速度単位　表示用
        /// </summary>
        public string SpeedUnitText
        {
            get
            {
                return speedUnitText_;
            }
            set
            {
                speedUnitText_ = value;
                RaisePropertyChanged(() => SpeedUnitText);
            }
        }
        private string speedUnitText_;

        public string NetworkMotorSpeedText
        {
            get
            {
                return networkMotorSpeedText_;
            }
            set
            {
                networkMotorSpeedText_ = value;
                RaisePropertyChanged(() => NetworkMotorSpeedText);
            }
        }
        private string networkMotorSpeedText_ = AutoAdjustmentViewModel.INVALID_DATA;

        public string NetworkSpeedUnitText
        {
            get
            {
                return networkSpeedUnitText_;
            }
            set
            {
                networkSpeedUnitText_ = value;
                RaisePropertyChanged(() => NetworkSpeedUnitText);
            }
        }
        private string networkSpeedUnitText_;

        public Visibility MotorTextForNetworkVisibility
        {
            get
            {
                return motorTextForNetworkVisibility_;
            }
            set
            {
                // Set by VisibilityChange: Visible only when the network type is "1", Collapsed
                // otherwise.
                motorTextForNetworkVisibility_ = value;
                RaisePropertyChanged(() => MotorTextForNetworkVisibility);
            }
        }
        private Visibility motorTextForNetworkVisibility_;

        public Brush StatusColor
        {
            get
            {
                return statusColor_;
            }
            set
            {
                // Written by SetStatusColor and SetStatusColorRunning. The flashing compares
                // against this current value to decide which colour comes next.
                statusColor_ = value;
                RaisePropertyChanged(() => StatusColor);
            }
        }
        private Brush statusColor_ = COLOR_DEFAULT;

        /// <summary>
        /// ステータス欄　テキスト
        /// </summary>
        public string StatusText
        {
            get
            {
                return statusText_;
            }
            set
            {
                // StatusText and StatusToolTip are filled from the model's status call in each
                // monitoring tick.
                statusText_ = value;
                RaisePropertyChanged(() => StatusText);
            }
        }
        private string statusText_;
        
        /// <summary>
        /// ステータス欄　ツールチップ
        /// </summary>
        public string StatusToolTip
        {
            get
            {
                return statusToolTip_;
            }
            set
            {
                statusToolTip_ = value;
                RaisePropertyChanged(() => StatusToolTip);
            }
        }
        private string statusToolTip_;

        /// <summary>
        /// 測定したイナーシャ（比）　テキスト
        /// </summary>
        public string InertiaText
        {
            get
            {
                return AutoAdjustmentModel.Instance.InertiaText;
            }
        }

        public string InertiaUnitText
        {
            get
            {
                return AutoAdjustmentModel.Instance.InertiaUnitText;
            }
        }

        /// <summary>
        /// 測定した粘性係数　テキスト
        /// </summary>
        public string ViscousFrictionText
        {
            get
            {
                return AutoAdjustmentModel.Instance.ViscousFrictionText;
            }
        }

        public string ViscousFrictionUnitText
        {
            get
            {
                return AutoAdjustmentModel.Instance.ViscousFrictionUnitText;
            }
        }

        /// <summary>
        /// ログ欄
        /// </summary>
        public string LogText
        {
            get
            {
                return AutoAdjustmentModel.Instance.LogText;
            }
        }

        /// <summary>
        /// 開始ボタン、中断ボタンの文言
        /// </summary>
        public string StartAndStopButtonContent
        {
            get
            {
                return startAndStopButtonContent_;
            }
            set
            {
                startAndStopButtonContent_ = value;
                RaisePropertyChanged(() => StartAndStopButtonContent);
            }
        }
        private string startAndStopButtonContent_;

        public bool DuringOperationlIsEnabled
        {
            get
            {
                return duringOperationlIsEnabled_;
            }
            set
            {
                // False while a manual or sweep run is active; AutotuningStart sets it, and the
                // end of polling restores it. IsEnabledFBFilter is raised as well because its
                // value depends on this flag.
                duringOperationlIsEnabled_ = value;
                RaisePropertyChanged(() => DuringOperationlIsEnabled);
                RaisePropertyChanged(() => IsEnabledFBFilter);
            }
        }

        private bool duringOperationlIsEnabled_ = true;

        public bool IsEnabledFBFilter
        {
            get
            {
                // The FB filter controls are editable only when the model's setting is OFF and no
                // run is active. FBFilterRecievedError forces OFF, which enables them.
                return (Model.FBFilterSetting == ZalroRo.Application.Data.Const.Status.FBFilterSetting.FBFilterSettingOFF) && DuringOperationlIsEnabled;
            }
        }

        #endregion

        #region メンバ



        private AutoAdjustmentModel Model
        {
            get
            {
                // Caches the first value of AutoAdjustmentModel.Instance. Other members read
                // Instance directly, so both paths assume it keeps returning the same object.
                if (model_ == null)
                {
                    model_ = AutoAdjustmentModel.Instance;
                }
                return model_;
            }
        }
        private AutoAdjustmentModel model_;

        #endregion

        #region コンストラクタ
        public AutoAdjustmentViewModel()
        {
            // Model notifications are re-raised under the same names. This is how read-through
            // properties such as LogText and InertiaText refresh.
            AutoAdjustmentModel.Instance.PropertyChanged += new PropertyChangedEventHandler(ModelPropertyChanged);
            timer_ = new DispatcherTimer();
            timer_.Tick += new EventHandler(AutoTuningMonitoringTimerHandler);
            // Both timers get the short 80 ms span only while the frequency spectrum window's
            // safety status is true. Each tick checks this again and resets the interval.
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.FrequencySpectrumWindow))
            {
                timer_.Interval = timeSpan1000ms_;
            }
            else
            {
                timer_.Interval = timeSpan100ms_;
            }
            autoAdjustTimer_ = new DispatcherTimer();
            autoAdjustTimer_.Tick += new EventHandler(AutoAdjustmentTimerHandler);
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.FrequencySpectrumWindow))
            {
                autoAdjustTimer_.Interval = timeSpan1000ms_;
            }
            else
            {
                autoAdjustTimer_.Interval = timeSpan100ms_;
            }
            // The connection monitor watches this object's IsOpen, and AutoAdjustmentTimerHandler
            // uses it to choose its error text.
            usb = Usb.GetUsbObjet();

            // START in case of ObdeLor of option function
            ObdeLorData data = ObdeLorData.Instance;
            if (data != null)
            {
                // An ObdeLor sequence in progress starts tuning from the constructor, before
                // OnInitialize. In Sweep mode this only sets the Start state and starts
                // autoAdjustTimer_; the first step waits for a later tick.
                if (data.NiEATstep != ObdeLorData.step.Idle)
                {
                    AutotuningStartStopExecute();
                }
            }
            // END in case of ObdeLor of option function
        }
        #endregion

        #region オーバーライド
        /// <summary>
        /// ViewModel基底クラスのプロパティ
        /// </summary>
        protected override WindowManager.Types WindowType
        {
            // Identifies this view model to WindowManager as the auto-adjustment window.
            get { return WindowManager.Types.AutoAdjustment; }
        }

        /// <summary>
        /// 開いたときにDSP通信してパラメータを取得する
        /// </summary>
        /// <param name="parameter">未使用</param>
        protected override void OnInitialize(object parameter)
        {
            //共通変数に値の更新
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoAdjustmentWindow, false);
            
            // The AutoAdjustmentWindow safety status set just above stays false while this window
            // is open. CloseAction and OnUninitialize set it back to true.
            Model.InitDeviceStatus();
            base.OnInitialize(parameter);

            try
            {
                // A failed function-restriction check closes the window at once. A UsbException
                // during the check is ignored, and opening continues.
                if(!AutoAdjustmentModel.Instance.CheckFunctionRestrictionVPH(LanguageXmlSettings.getValue("autoAdjustmentTitle")))
                {
                    CloseAction();
                    return;
                }
            }
            catch (ZalroRo.Application.Usb.UsbException)
            {
            }
            
            // Opening is refused while ParameterSettingWindow.IsWriting is true; the start button
            // applies the same check.
            if (ParameterSettingWindow.IsWriting)
            {
                string message = LanguageXmlSettings.getTranslatedValue("_@_commonWarnningParameterSend_AutoAdjustment");
                ShowErrorMessageText(message);
                CloseAction();
                return;
            }

            // CSVファイルの存在チェックと読み込み
            if (AutoAdjustmentModel.Instance.CheckVisibilityAndLanguageFile())
            {
                // Initialize runs only when the file check passes, ReadSettingFile succeeds and
                // the user confirms the file path shown through the interaction request. Every
                // other outcome closes the window.
                if (AutoAdjustmentModel.Instance.ReadSettingFile() == true)
                {
                    // ファイルパスの保管
                    AutoAdjustmentModel.Instance.GetVisibilityFilePath();

                    // 画面にファイルパスを反映する
                    Confirmation confirmation = new Confirmation();
                    // Raised through the backing field, so this relies on the view having already
                    // read VisibilityFileReflectRequest, which creates it. Initialize runs from
                    // the callback when n.Confirmed is true.
                    visibilityFileReflectRequest_.Raise(confirmation, n =>
                    {
                        if (n.Confirmed)
                        {
                            Initialize();
                        }
                        else
                        {
                            CloseAction();
                        }
                    });
                }
                else
                {
                    string message = LanguageXmlSettings.getTranslatedValue("_@_commonControlSettingFileError");
                    ShowMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    CloseAction();
                }
            }
            else
            {
                CloseAction();
            }

            //自動調整をモードレス表示にする
            AddManagedWindow();
        }

        /// <summary>
        /// 追加 : 初期表示処理
        /// </summary>
        private void Initialize()
        {
            // Restores the saved FB filter index first. The USB monitor started below can still
            // override it when it reads the device.
            LoadAppConfig();
            
            StartAndStopButtonContent = START_BUTTON_CONTENT;
            
            StatusColor = COLOR_DEFAULT;

            
            // 移動法量、モータ速度の初期前に値は網掛けに合わせて"---"にしておく
            string amount = MotorMovementAmountText;
            string speed = MotorSpeedText;
            string Netamount = NetworkMotorMovementAmountText;
            string Netspeed = MotorSpeedText;
            
            // Must run before the device read below, because it sets MotorType, which
            // GetMotorOperationAmountAndMotorSpeed receives.
            VisibilityChange();
            
            // Set here and read later by the sweep Start state for the rotor inertia, so a sweep
            // step needs Initialize to have run.
            global = GlobalVariableSet.Instance;

            // lastUsbState_ starts false, so the monitor's first tick with USB open counts as a
            // new connection and rereads the units and the FB filter index.
            usbCheckTimer_ = new System.Windows.Threading.DispatcherTimer();
            usbCheckTimer_.Interval = TimeSpan.FromMilliseconds(REFRESH_INTERVAL); //100ms
            usbCheckTimer_.Tick += usbCheckTimer_Tick;
            usbCheckTimer_.Start();                 //Usb監視を開始する
            
            try
            {
                // Reads units, movement and speed, the FB filter setting and the values kept
                // unchanged. On a UsbException the remaining reads are skipped, and
                // InitializeParameters applies defaults with the index-0 units.
                ReceiveParameters();
                AutoAdjustmentModel.Instance.GetMotorOperationAmountAndMotorSpeed(MotorType, out amount, out speed, out Netamount, out Netspeed);
                ReceiveFBFilter();

                // 調整しない定数を読み込み
                AutoAdjustmentModel.Instance.RecieveFBFilterFromRom();

            }
            catch (ZalroRo.Application.Usb.UsbException)
            {
                // DSP通信失敗は何もしない
                InitializeParameters();
            }
            finally
            {
                // Unlike the other refresh paths, this one applies no Sweep-mode masking, so
                // values read successfully are shown as read.
                MotorMovementAmountText = amount;
                MotorSpeedText = speed;
                NetworkMotorMovementAmountText = Netamount;
                NetworkMotorSpeedText = Netspeed;
                // Sweep parameters and results are reset on every open, whether or not the device
                // answered.
                Model.InitializeSweepParameters();
                Model.InitializeAutoAdjustmentResult();
            }
        }
               

        /// <summary>
        /// 閉じられた時にリソースを開放する
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnUninitialize(object parameter)
        {
            if (timer_ != null)
            {
                // Each timer is stopped before its handler is detached. A new delegate for the
                // same method and target removes the one added in the constructor.
                timer_.Stop();
                timer_.Tick -= new EventHandler(AutoTuningMonitoringTimerHandler);
            }
            if (autoAdjustTimer_ != null)
            {
                autoAdjustTimer_.Stop();
                autoAdjustTimer_.Tick -= new EventHandler(AutoAdjustmentTimerHandler);
            }

            // The USB check timer exists only once Initialize has run; a window closed during
            // OnInitialize has none.
            if (usbCheckTimer_ != null)
            {
                usbCheckTimer_.Stop();
                usbCheckTimer_.Tick -= usbCheckTimer_Tick;
            }
            
            // The frequency response window opened by the sweep Done state closes together with
            // this window.
            if(autoFreqResMeasureWin != null)
            {
                autoFreqResMeasureWin.Close();
            }

            // Restores the safety status cleared in OnInitialize and unregisters the modeless
            // window before the base cleanup.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoAdjustmentWindow, true);
            RemoveManagedWindow();
            base.OnUninitialize(parameter);
        }

        /// <summary>
        /// 初期状態にする
        /// </summary>
        private void InitializeParameters()
        {
            AutoAdjustmentModel.Instance.InitializeParameters();

            // Index 0 of each unit pair supplies the unit texts shown when the device could not be
            // read.
            MovementAmountUnitText = Model.GetMovementAmountUnitPairValue(0);
            SpeedUnitText = Model.GetSpeedUnitPairValue(0);
        }

        private void CloseAction(bool isInitialized = false)
        {
            // Restores the safety status before closing, as OnUninitialize does, so a window
            // closed during OnInitialize doesn't leave it false.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoAdjustmentWindow, true);

            base.OnClose(null);
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model's property name passes through unchanged. A model change refreshes the UI
            // only where this class has a property with the same name.
            this.RaisePropertyChanged(e.PropertyName);
        }

        private void AutoTuningMonitoringTimerHandler(object sender, EventArgs e)
        {
            //共通変数によりタイマーの周期を変更する
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.FrequencySpectrumWindow))
            {
                // The interval follows the frequency spectrum window's safety status on every
                // tick, not only at construction.
                timer_.Interval = timeSpan1000ms_;
            }
            else
            {
                timer_.Interval = timeSpan100ms_;
            }

            ProcessPowerStop();
            if (isRunning_)
            {
                string statusText = "";
                string toolTipText = "";
                bool fBFilterTimeoutFlag = false;
                // The timer is stopped, which also clears isRunning_, before the status read. Only
                // a Running result restarts it, so any other result or any exception ends polling.
                StopTimer();
                result_ = AutoAdjustmentModel.Statuses.None;
                try
                {
                    // The call also fills result_, almNo_, wngNo_ and almWngStatus. The sweep
                    // AlarmCheck state reads them after this poll has ended the run.
                    result_ = AutoAdjustmentModel.Instance.GetAutoTuningStatus(GainSelectedIndex, out statusText, out toolTipText, out fBFilterTimeoutFlag, out almNo_, out wngNo_, out almWngStatus);
                    if (AutoAdjustmentModel.Statuses.Running == result_)
                    {
                        StartTimer();
                        StartAndStopButtonContent = QUIT_BUTTON_CONTENT;
                    }
                    else
                    {
                        StopTimer();
                        StartAndStopButtonContent = START_BUTTON_CONTENT;
                        DuringOperationlIsEnabled = true;
                        // The FB filter timeout message appears only after the run has stopped and
                        // the button shows the start text again.
                        if (fBFilterTimeoutFlag)
                        {
                            ShowMessage(FB_FILTER_TIMEOUT_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                }
                catch (ZalroRo.Application.Usb.UsbException)
                {
                    // On a USB failure the status shows the USB_CLOSE_INDEX text and the UI
                    // returns to idle. result_ becomes UsbClose, which AlarmCheck treats as an
                    // error.
                    AutoAdjustmentModel.Instance.GetStatusAndToolTip(USB_CLOSE_INDEX, out statusText, out toolTipText);

                    StopTimer();
                    StartAndStopButtonContent = START_BUTTON_CONTENT;
                    DuringOperationlIsEnabled = true;
                    result_ = AutoAdjustmentModel.Statuses.UsbClose;
                }
                finally
                {
                    // Runs on every path, after the timer state has changed. This matters because
                    // the running colour reads timer_.Interval and timerCount_.
                    SetStatusColor(result_);
                    StatusText = statusText;
                    StatusToolTip = toolTipText;
                }
            }
        }

        private void ATStartInit()
        {
            // ログクリア
            Model.LogClear();
            // These values go through the property setters, so each one is validated and sent to
            // the model. The ratio setter also reads movement and speed from the device, and a
            // rejected value shows a message box in the middle of the sequence.
            StartTorqueText = "0";
            MovementRatioText = "0.10";
            StartFreqText = "0";
            EndFreqText = "400";
            MaxTorqueText = "100";
            InertiaRateSelectedIndex = 0;
            // Each sweep sequence starts with FB filter combo index 1.
            FBFilterSettingSelectedIndex = 1;
            // The run counter and the per-run histories restart with each Start state.
            sweepCount = 0;
            sweepMovementAmount.Clear();        // リストの要素を削除
            inertiaList.Clear();                // リストの要素を削除
            // sweepTorqueList is cleared together with inertiaList. Each kept inertia comes from a
            // run that first added a ratio entry, so the ratio list stays at least as long, which
            // InertiaVolatilityCheck relies on.
            sweepTorqueList.Clear();            // リストの要素を削除
        }
        /// <summary>
        /// Runs one step of the sweep state machine per autoAdjustTimer_ tick and leaves the next
        /// step in CurrnetMode. States that end with break sleep 100 ms and restart the timer;
        /// states that return early decide themselves whether it runs again. A non-empty errStr
        /// tells AutoAdjustmentTimerHandler to end the sequence, and that handler ignores the
        /// return value.
        /// </summary>
        private bool AdjustmentProc(AutoAdjustmentModel.SweepStatuses statuses, out string errStr)
        {
            // Upper run count, used only by rule a in InertiaCheck.
            int Sweep_Max = 11;     // 実質冗長な定数 
            int JudgeCount = 3;     // 停止させる場合の動作回数 要求DB(No1097)にて３回と記載あり
            // GetDiffPercentage returns a fraction, so 0.3 means the smaller value may fall as low
            // as 70% of the larger. The rule b log prints this limit as 30.
            double JudgePath = 0.3;     // Inertia0.3%以内に収まれば測定終了とする。

            // Stopped first so that a later tick can't start another step while this one is still
            // running, for example while a setter's message box is open.
            autoAdjustTimer_.Stop();
            errStr = string.Empty;

            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (obdeLorData != null)
            {
                // A hardware end interrupt ends the sequence without restarting the timer. Without
                // a frequency window, the device run is stopped (USB errors ignored) and
                // WizardStatus20 is returned; with one, that window and this one close.
                if (obdeLorData.NiEATstep == ObdeLorData.step.HardwareEndInterrupt)
                {
                    if (autoFreqResMeasureWin == null)
                    {
                        try
                        {
                            AutoAdjustmentModel.Instance.StopAutoTuning();
                        }
                        catch (ZalroRo.Application.Usb.UsbException)
                        {
                            // なにもしない
                        }
                        errStr = LanguageXmlSettings.getValue("WizardStatus20");
                    }
                    else
                    {
                        autoFreqResMeasureWin.atimer_work();
                        autoFreqResMeasureWin.Close();
                        CloseAction(false);
                    }
                    return false;
                }
            }

            // モードログの出力
            if (!ModeMatch())
                Model.writeLog(string.Format("CurrentMode = {0}", statuses.ToString()),true);

            // Start prepares and Sweep launches a run. CompWait waits for it, AlarmCheck collects
            // its result and InertiaCheck judges the values. The three inertia classes adjust
            // settings and loop back to Sweep, and Done or Failure end the sequence. None halts
            // the machine because it returns without restarting the timer.
            switch (statuses)
            {
                case AutoAdjustmentModel.SweepStatuses.None:
                    return true;
                case AutoAdjustmentModel.SweepStatuses.Start:
                    if (obdeLorData != null)
                        obdeLorData.SweepSaved = false;
                    ATStartInit();
                    if (obdeLorData != null)
                    {
                        // The direction setter writes to the model and refreshes the movement and
                        // speed fields.
                        DirectionSelectedIndex = obdeLorData.DirectionIndex;
                    }

                    //ロータイナーシャ値を取得する
                    string rInertiaF = (global.GetValue(GlobalVariableSet.GlobalKeys.RotorInertiaF) as string);        //ロータイナーシャ上位
                    string rInertiaL = (global.GetValue(GlobalVariableSet.GlobalKeys.RotorInertiaL) as string);        //ロータイナーシャ下位

                    // Built from the global high and low rotor inertia parts. The double.Parse
                    // below throws on text it can't parse, and the timer handler reports that as a
                    // failure.
                    rInertiaValue = Model.GetInertiaValue(rInertiaF, rInertiaL);

                    Model.writeLog(string.Format("sweepCount = {0}\r\n\t\t\tinertiaList.Clear()", sweepCount));
                    Model.writeLog(string.Format("rInertiaF = {0}\r\n\t\t\trInertiaL = {1}\r\n\t\t\tロータイナーシャ = {2}kgm^2", rInertiaF, rInertiaL, rInertiaValue));
                    // A rotor inertia of zero or less ends the sequence, since every inertia ratio
                    // later divides by it in the model.
                    if (double.Parse(rInertiaValue) <= 0)
                    {
                        errStr = LanguageXmlSettings.getValue("WizardSATP29NotSetting");
                        break;
                    }


                    #region Move to [0 - 13] deg
                    try
                    {
                        // Any exception from MoveLimit2 ends the sequence with WizardDataError.
                        Model.MoveLimit2();
                    }
                    catch (System.Exception)
                    {
                        errStr = LanguageXmlSettings.getValue("WizardDataError");
                        break;
                    }
                    #endregion

                    // The next tick launches the first run.
                    CurrnetMode = AutoAdjustmentModel.SweepStatuses.Sweep;
                    break;
                case AutoAdjustmentModel.SweepStatuses.Sweep:

                    #region 1st AT処理
                    // Writes the sweep settings, records the ratio in sweepTorqueList, starts the
                    // device run, and sets isRunning_ for CompWait.
                    AutotuningStart();

                    // sweepCount counts launched runs. err3Flag is reset so it reflects only the
                    // run just started.
                    sweepCount++;
                    err3Flag = false;

                    Model.writeLog(string.Format("スイープAT実行"));
                    Model.writeLog(string.Format("StartTorqueText = {0}\r\n\t\t\tMovementRatioText = {1}\r\n\t\t\tStartFreqText = {2}\r\n\t\t\tEndFreqText = {3}\r\n\t\t\tsweepCount = {4}",
                        StartTorqueText, MovementRatioText, StartFreqText, EndFreqText, sweepCount));
                    #endregion

                    // CompWait starts on the next tick; by then StartTimer has set isRunning_.
                    CurrnetMode = AutoAdjustmentModel.SweepStatuses.CompWait;

                    break;
                case AutoAdjustmentModel.SweepStatuses.CompWait:
                    // isRunning_ becomes false when a monitoring tick stops polling, so this state
                    // repeats on every tick until then.
                    if (isRunning_ == false)
                        CurrnetMode = AutoAdjustmentModel.SweepStatuses.AlarmCheck;
                    break;

                case AutoAdjustmentModel.SweepStatuses.AlarmCheck:

                    // スイープAT 完了後のネットワーク指令位置データから モータ動作量測定
                    // モータ動作量を[deg]で、代表軸に丸められた値を返す
                    string motorMovementAmmountDivUnit = Model.GetSweepMovementAmountUnit("DISC");
                    // Both amounts come back as text in deg, rounded to the representative axis. A
                    // current amount that doesn't parse ends the sequence.
                    string totalmotorMovementAmmountDivUnit = Model.GetSweepTotalMovementAmountUnit("DISC");
                    string motorMovementAmmountUnit = "deg";

                    Model.writeLog(string.Format("モータ動作量：{0} {1}", motorMovementAmmountDivUnit, motorMovementAmmountUnit));
                    Model.writeLog(string.Format("モータトータル動作量：{0} {1}", totalmotorMovementAmmountDivUnit, motorMovementAmmountUnit));
                                                                           
                    double motorMovementAmmountDouble = 0;
                    if (!double.TryParse(motorMovementAmmountDivUnit, out motorMovementAmmountDouble))
                    {
                        errStr = LanguageXmlSettings.getValue("WizardSATMotorOperatingAmount");
                        break;
                    }
                    // The movement is recorded before the alarm checks. The first entry later
                    // fixes the inertia class, and the last one drives CommandTorqueSet.
                    sweepMovementAmount.Add(motorMovementAmmountDouble);

                    #region ERROR1 / 2 / 3 / 4 / 5 処理
                    // Any alarm or warning number from the last status poll ends the sequence,
                    // with almWngStatus appended to the message when it is not empty.
                    if (almNo_ != 0)
                    {
                        errStr = LanguageXmlSettings.getValue("WizardStatus09");
                        if (!string.IsNullOrEmpty(almWngStatus))
                            errStr += almWngStatus;
                        break;
                    }

                    if (wngNo_  != 0)
                    {
                        errStr = LanguageXmlSettings.getValue("WizardStatus22");
                        if (!string.IsNullOrEmpty(almWngStatus))
                            errStr += almWngStatus;
                        break;
                    }

                    // Error3 lets processing continue with err3Flag set. Error2, Error1 and the
                    // other listed results (StopDuringOperation, UsbClose) end the sequence with
                    // their own messages.
                    string ErrStr = GetErrResultString(result_);
                    if (ErrStr != null)
                    {
                        if (result_ == AutoAdjustmentModel.Statuses.Error3)
                        {
                            err3Flag = true;
                            Model.writeLog("ERROR3は処理続行");
                        }
                        else if (result_ == AutoAdjustmentModel.Statuses.Error2)
                        {
                            Model.writeLog(ErrStr);
                            errStr = LanguageXmlSettings.getValue("WizardATSweepMovemuch");
                            break;
                        }
                        else if (result_ == AutoAdjustmentModel.Statuses.Error1)
                        {
                            Model.writeLog(ErrStr);
                            errStr = LanguageXmlSettings.getValue("WizardATSweepError1");
                            break;
                        }
                        else
                        {
                            Model.writeLog(ErrStr);
                            errStr = LanguageXmlSettings.getValue("WizardStatus09");
                            break;
                        }
                    }
                    #endregion

                    #region 以下、新しい判別ロジック
                    Model.writeLog(string.Format("sweepCount = {0}", sweepCount));
                    
                    // 新しいインナーシャを取得
                    double inertia = 0.0;
                    // InertiaText is the model's measured value after the run. A text that doesn't
                    // parse is logged, and ends the sequence unless err3Flag is set.
                    if (!double.TryParse(InertiaText, out inertia))
                    {
                        Model.writeLog(string.Format("イナーシャ値「{0}」をdoubleに変換できなかった", InertiaText));
                        inertia = 0.0;
                        // ERROR3 gives no inertia; its 0 is cleared in InertiaCheck
                        if (!err3Flag)
                        {
                            errStr = LanguageXmlSettings.getValue("WizardSweepInertiaNotMeasure");
                            break;
                        }
                    }

                    Model.writeLog(string.Format("イナーシャ値：{0}", InertiaText));
                    // Each run that reaches this point adds exactly one value, so inertiaList
                    // grows by at most one per run.
                    inertiaList.Add(inertia);
                    #endregion
                    CurrnetMode = AutoAdjustmentModel.SweepStatuses.InertiaCheck;
                    break;

                case AutoAdjustmentModel.SweepStatuses.InertiaCheck:
                    // rule a: 連続3回以上測定不能の場合
                    if ((Sweep_Max - sweepCount + inertiaList.Count) < JudgeCount)
                    {
                        // Sweep_Max - sweepCount is the runs left before 11. If those plus the
                        // values already kept can't reach JudgeCount, the sequence ends. Example:
                        // after 10 runs with one kept value, 11 - 10 + 1 = 2, which is below 3.
                        errStr = LanguageXmlSettings.getValue("WizardCantAdjustSprcifiedTimes");
                        break;
                    }

                    #region 動作量による分類
                    // Ratio of the latest inertia to the rotor inertia; at this point it is only
                    // logged.
                    double inertiaRatio = Model.GetInertiaRatio(inertiaList[inertiaList.Count - 1].ToString(),
                                            rInertiaValue);
                    Model.writeLog(string.Format("イナーシャ比：{0}", inertiaRatio));

                    // The class depends only on the first run's movement: 10 deg or more is
                    // NoInertia, 1 up to 10 is SmallInertia, below 1 is BigInertia. This state
                    // stays chosen when a rule below breaks or the judgment is None, and Done or
                    // Failure replace it.
                    if (sweepMovementAmount[0] >= 10)
                        CurrnetMode = AutoAdjustmentModel.SweepStatuses.NoInertia;
                    else if (sweepMovementAmount[0] >= 1)
                        CurrnetMode = AutoAdjustmentModel.SweepStatuses.SmallInertia;
                    else
                        CurrnetMode = AutoAdjustmentModel.SweepStatuses.BigInertia;

                    #endregion

                    #region 以下、判定ロジック1
                    // Always true here, since the Sweep state has already incremented sweepCount.
                    if (sweepCount >= 1)
                    { 
                        // rule b:前回値との差がJudgePath以上の場合はイナーシャ変動として除外
                        if (inertiaList.Count >= 2 && GetDiffPercentage(inertiaList[inertiaList.Count - 1], inertiaList[inertiaList.Count - 2]) >= JudgePath)
                        {
                            // Rule b example: a previous value of 1.0 and a latest of 1.5 give 1 -
                            // 1.0/1.5 ≈ 0.33, which is at least 0.3. All kept values are dropped,
                            // and judging starts again from the next run.
                            Model.writeLog(string.Format("イナーシャ値が前回値と{0}%以上差があった\r\n\t\t\tinertiaList.Clear()", JudgePath * 100));
                            inertiaList.Clear();
                            break;
                        }

                        // The first run's value is always discarded, so judging uses values from
                        // the second run on.
                        if (sweepCount == 1)
                        {
                            Model.writeLog("inertiaList.Clear()");
                            inertiaList.Clear();
                            break;
                        }

                        // Error3 with 3 deg or more of movement ends the sequence. With less, the
                        // Error3 value is discarded and another run follows.
                        if (sweepMovementAmount[sweepMovementAmount.Count - 1] >= 3 && err3Flag)
                        {
                            Model.writeLog(string.Format("3deg以上動作 & ERROR3"));
                            errStr = LanguageXmlSettings.getValue("WizardSweepInertiaNotMeasure");
                            break;
                        }
                        if (err3Flag) // 過去にERR3を出力して最終指示トルクが0になった場合 -> ここまでの処理でinertiaListデータは1以上
                        {
                            Model.writeLog("inertiaList.Clear()");
                            inertiaList.Clear();
                            break;
                        }

                    }
                    #endregion

                    #region デバッグ用
                    // 現状のパラメータ変化による影響について理解する まず変化の確率およびデータの値および
                    // DSPをwatchしなくても判定できないかをアルゴリズムを変更してwatchなしで実施できるようにする
                    string tmpinertiaClogStr = string.Format("Data count = {0}\r\n", inertiaList.Count);
                    // inertiaList holds at least the value added in AlarmCheck here, because every
                    // branch above that clears it breaks first. Min, Max and Average therefore
                    // never see an empty list.
                    for (int i = 0;i < inertiaList.Count; i++)
                    {
                        tmpinertiaClogStr += inertiaList[i].ToString() + " ";
                    }
                    tmpinertiaClogStr += string.Format("\r\nmin = {0} max = {1} ave = {2}", inertiaList.Min(), inertiaList.Max(), inertiaList.Average());

                    Model.writeLog(tmpinertiaClogStr);
                    #endregion

                    // Returns None until JudgeCount values are kept, then Pass or Failure
                    // depending on their spread.
                    InertiaJudgeTypes judge = InertiaPassJudgment(JudgeCount, JudgePath);
                    Model.writeLog(string.Format("judge = {0}", judge.ToString()));

                    // 測定結果が３回のうち３回ともJudgePath％以内に収まったとき
                    if (judge == InertiaJudgeTypes.Pass)
                    {
                        // 求まったイナーシャ（平均値）
                        Model.writeLog(string.Format("イナーシャ平均値：{0}", inertiaList.Average()));
                        // The average of the kept values gives the final ratio and, through
                        // LvAdjustmentByInertia, the level. If that call fails, the sequence ends
                        // with WizardFailedIniSettingInertia.
                        inertiaRatio = Model.GetInertiaRatio(inertiaList.Average().ToString(), rInertiaValue);
                        Model.writeLog(string.Format("イナーシャ比：{0}", inertiaRatio));

                        int lvNo;
                        // GainSelectedIndex and the averaged inertia go to the model, which
                        // returns the level it chose through lvNo.
                        if (Model.LvAdjustmentByInertia(GainSelectedIndex,inertiaList.Average().ToString(), out lvNo))
                        {
                            Model.writeLog(string.Format("設定Lv = {0}", lvNo));
                            CurrnetMode = AutoAdjustmentModel.SweepStatuses.Done;
                        }
                        else
                        {
                            // NG
                            errStr = LanguageXmlSettings.getValue("WizardFailedIniSettingInertia");
                        
                        }
                    }

                    //stop
                    if(judge == InertiaJudgeTypes.Failure)
                    {
                        // A spread of 0.3 or more across the kept values fails the whole sequence
                        // instead of starting the count over.
                        CurrnetMode = AutoAdjustmentModel.SweepStatuses.Failure;
                    }

                    break;

                case AutoAdjustmentModel.SweepStatuses.NoInertia:
                    
                    // NoInertia applies the same fixed settings before every further run; the
                    // start frequency keeps its last value.
                    StartTorqueText = "10";
                    MovementRatioText = "0.50";
                    EndFreqText = "400";
                    Model.writeLog(string.Format("StartTorqueText = {0}\r\nMovementRatioText = {1}\r\nEndFreqText = {2}\r\nsweepCount = {3}", 
                                StartTorqueText, MovementRatioText, EndFreqText, sweepCount));
                    CurrnetMode = AutoAdjustmentModel.SweepStatuses.Sweep;
                    break;

                case AutoAdjustmentModel.SweepStatuses.SmallInertia:
                    // On the pass after run 1, fixed settings are applied. Later passes let
                    // CommandTorqueSet raise the ratio, and an error from it ends the sequence.
                    if (sweepCount == 1)
                    {
                        StartTorqueText = "30";
                        MovementRatioText = "0.50";
                        EndFreqText = "400";

                    }
                    else
                    {
                        bool err = false;
                        if (CommandTorqueSet(sweepMovementAmount, err3Flag, out err))
                        {
                            Model.writeLog("スイープトルク変更");
                        }
                        if (err)
                        {
                            errStr = LanguageXmlSettings.getValue("WizardDataError");
                            break;
                        }


                    }
                    Model.writeLog(string.Format("StartTorqueText = {0}\r\nMovementRatioText = {1}\r\nEndFreqText = {2}\r\nsweepCount = {3}",
                                StartTorqueText, MovementRatioText, EndFreqText, sweepCount));
                    CurrnetMode = AutoAdjustmentModel.SweepStatuses.Sweep;
                    break;

                case AutoAdjustmentModel.SweepStatuses.BigInertia:
                    if (sweepCount == 1)
                    {
                        StartTorqueText = "30";
                        MovementRatioText = "0.50";
                        // BigInertia differs from SmallInertia only in the first pass's end
                        // frequency: 100 instead of 400.
                        EndFreqText = "100";
                    }
                    else
                    {
                        bool err = false;
                        if (CommandTorqueSet(sweepMovementAmount, err3Flag, out err))
                        {
                            Model.writeLog("スイープトルク変更");
                        }
                        if (err)
                        {
                            errStr = LanguageXmlSettings.getValue("WizardDataError");
                            break;
                        }
                    }
                    Model.writeLog(string.Format("StartTorqueText = {0}\r\nMovementRatioText = {1}\r\nEndFreqText = {2}\r\nsweepCount = {3}",
                                StartTorqueText, MovementRatioText, EndFreqText, sweepCount));
                    CurrnetMode = AutoAdjustmentModel.SweepStatuses.Sweep;
                    break;
                case AutoAdjustmentModel.SweepStatuses.Done:
                    // Done logs the result. With ObdeLorData it opens the frequency response
                    // window once and moves the step from AutoAdjust to Receptance, or from
                    // OpenLoop to OpenLoopRec, then waits in WaitFreqDone. Without ObdeLorData or
                    // a matching step, the timer stays stopped and the sequence halts here.
                    Model.SweepLogWrite("Sweep", statuses.ToString());

                    if (obdeLorData != null)
                    {
                        obdeLorData.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus01");
                        if (autoFreqResMeasureWin == null)
                        {
                            if (!AutoFrequencyResponseMeasurementWindow(out autoFreqResMeasureWin))
                            {
                                Model.writeLog("自動周波数応答測定画面表示失敗");
                                return false;
                            }
                        }
                        if (obdeLorData.NiEATstep == ObdeLorData.step.AutoAdjust)
                        {
                            obdeLorData.NiEATstep = ObdeLorData.step.Receptance;
                            // The step is changed before the timer restarts, so the handler's
                            // Receptance check holds the state machine from the next tick.
                            autoFreqResMeasureWin.autoStart();
                            CurrnetMode = AutoAdjustmentModel.SweepStatuses.WaitFreqDone;
                            autoAdjustTimer_.Start();
                        }
                        if (obdeLorData.NiEATstep == ObdeLorData.step.OpenLoop)
                        {
                            obdeLorData.NiEATstep = ObdeLorData.step.OpenLoopRec;
                            autoFreqResMeasureWin.autoStart();
                            CurrnetMode = AutoAdjustmentModel.SweepStatuses.WaitFreqDone;
                            autoAdjustTimer_.Start();
                        }
                    }
                    return true;

                case AutoAdjustmentModel.SweepStatuses.WaitFreqDone:
                    // Only restarts the timer. While the step is Receptance or OpenLoopRec, the
                    // timer handler returns before this method is reached.
                    autoAdjustTimer_.Start();
                    return true;

                case AutoAdjustmentModel.SweepStatuses.Failure:
                    // Closes the window after logging the failure. The returned WizardStatus13
                    // text then makes the caller run its failure handling as well.
                    Model.SweepLogWrite("Sweep", statuses.ToString());
                    errStr = LanguageXmlSettings.getValue("WizardStatus13");
                    CloseAction(false);
                    return false;
                default:
                    break;
            }
            // ATスレッドを話すまですこし間を開ける
            System.Threading.Thread.Sleep(100);

            // ATタイマー再開
            autoAdjustTimer_.Start();

            // States that broke out of the switch reach this point after a 100 ms
            // dispatcher-thread sleep and a timer restart, even when errStr is set. The caller
            // then switches the mode to Failure.
            return true;
        }

        /// <summary>
        /// Reports whether the mode matches the one seen on the last call and records the current
        /// one, so each mode change is logged once.
        /// </summary>
        bool ModeMatch()
        {
            bool flag = CurrnetMode == LastMode ? true : false;
            LastMode = CurrnetMode;
            return flag;
        }

        /// <summary>
        /// Decides how the next Small or Big inertia run changes its settings, based on the latest
        /// movement. 3 deg or more with Error3 sets err. Under 3 deg with steady inertia, the
        /// settings stay. Under 3 deg with changing inertia, the ratio is raised. Returns true only
        /// when settings were changed.
        /// </summary>
        bool CommandTorqueSet(List<double>motorMoveVal,bool err3, out bool err)
        {
            err = false;
            double motorMoveLimit = 3;          // 動かしたくない動作量
            Model.writeLog(string.Format("指令トルク設定：モータ動作量＝{0}\tERROR3＝{1}", motorMoveVal, err3Flag));
            if (motorMoveVal[motorMoveVal.Count - 1] >= motorMoveLimit & err3)
            {
                err = true;
                return false;
            }
            // InertiaVolatilityCheck runs only for movement under 3 deg. When it finds a large
            // change, it also trims inertiaList down to its latest value.
            if (motorMoveVal[motorMoveVal.Count - 1] < motorMoveLimit && InertiaVolatilityCheck()){
                return false;
            }

            if (motorMoveVal[motorMoveVal.Count - 1] < motorMoveLimit || err3)
            {

                CommandTorquePuls10();
                // The start torque is cleared after the raise, so the next CommandTorquePuls10
                // steps from the ratio instead of the torque.
                StartTorqueText = "0";

                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises the movement ratio by 0.1, capped at 1.0. A non-zero start torque is first turned
        /// into a ratio as torque × 0.01: 30 becomes 0.30, then 0.40. With torque 0, a ratio of
        /// 0.50 becomes 0.60. Ratio text that doesn't parse leaves everything unchanged.
        /// </summary>
        private void CommandTorquePuls10()
        {
            int StartTorqueInt;
            if (!int.TryParse(StartTorqueText, out StartTorqueInt))
            { 
                StartTorqueInt = 0;
            };

            double MovementRatio;
            if (double.TryParse(MovementRatioText, out MovementRatio))
            {
                if (StartTorqueInt != 0)
                {
                    MovementRatio = StartTorqueInt * 0.01;
                }

                if (MovementRatio + 0.1 <= 1.0)
                {
                    MovementRatio += 0.1;
                }
                else
                {
                    MovementRatio = 1.0;
                }
            }
            else
            {
                return;
            }

            // "F" formats with the culture's default number of decimals, such as 0.40. The setter
            // sends the value to the model and refreshes movement and speed.
            MovementRatioText = MovementRatio.ToString("F");

        }

        /// <summary>
        /// Returns true when inertia looks steady, and false with fewer than two values. If the
        /// last two recorded ratios differ, volatility is |last/previous - 1|; for example 1.08
        /// after 1.00 gives 0.08. Equal ratios count as 0. Above the 0.05 threshold, only the
        /// latest value is kept and the result is false.
        /// </summary>
        private bool InertiaVolatilityCheck(double volatilityThreshold = 0.05)
        {
            double volatility = 0.0;
            if(inertiaList.Count > 1)
            {
                // Indexes two ratio entries back. This holds because each kept inertia comes from
                // a run that added a ratio entry, and both lists are cleared together.
                if (sweepTorqueList[sweepTorqueList.Count - 1] != sweepTorqueList[sweepTorqueList.Count - 2])
                {
                    volatility = Math.Abs((inertiaList[inertiaList.Count - 1] / inertiaList[inertiaList.Count - 2]) - 1);
                }
                else { volatility = 0; }
            }
            else { return false;  }

            Model.writeLog(string.Format("イナーシャ変動率：{0}", volatility));

            // イナーシャ変動率が閾値を超えていたら：ANCハンチングの恐れ
            if (volatility > volatilityThreshold)
            {
                if (inertiaList.Count > 1)
                {
                    inertiaList.RemoveRange(0, inertiaList.Count - 1);  //最後の要素だけにする
                    Model.writeLog("最終データを残してinertiaListクリア");
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// With at least judgeDataCount values, compares the value farther from the average with
        /// the average using GetDiffPercentage. Example: 1.0, 1.0 and 1.3 average 1.1; the max side
        /// is farther, and 1 - 1.1/1.3 ≈ 0.15 is below 0.3, so the result is Pass.
        /// </summary>
        private InertiaJudgeTypes InertiaPassJudgment(int judgeDataCount, double judgePathRatio = 0.3)
        {
            double pathRatio = 0.0;

            if (inertiaList.Count >= judgeDataCount)
            {
                double min = inertiaList.Min();
                double max = inertiaList.Max();
                double ave = inertiaList.Average();

                pathRatio = ((ave - min) <= (max - ave)) ? GetDiffPercentage(max, ave) : GetDiffPercentage(min, ave);
   
            }
            else { return InertiaJudgeTypes.None; }

            return (pathRatio >= judgePathRatio) ? InertiaJudgeTypes.Failure : InertiaJudgeTypes.Pass;
        }

        /// <summary>
        /// Returns 1 minus the ratio of the smaller to the larger value, as a fraction: 2.0 and 1.5
        /// give 0.25. If either argument is zero it returns 0, which rule b and the judgment treat
        /// as no difference.
        /// </summary>
        private double GetDiffPercentage(double val1, double val2)
        {
            if(val1 != 0 && val2 != 0)
            {
                if(val1 > val2) { return (1 - val2 / val1); }
                else { return (1 - val1 / val2); }
            }
            // どちらかがゼロの場合はエラー回避のため0を返す
            // ここで呼ばれている使い方だと大きい方との差が出ればいいので問題ない
            return 0;
        }

        /// <summary>
        /// Returns the enum name of the five error results, the same set SetStatusColor paints red,
        /// and null for any other status.
        /// </summary>
        private string GetErrResultString(AutoAdjustmentModel.Statuses result)
        {
            if (result == AutoAdjustmentModel.Statuses.Error1
                    || result == AutoAdjustmentModel.Statuses.Error2
                    || result == AutoAdjustmentModel.Statuses.Error3
                    || result == AutoAdjustmentModel.Statuses.StopDuringOperation
                    || result == AutoAdjustmentModel.Statuses.UsbClose)
                return result.ToString();
            return null;
        }

        /// <summary>
        /// Drives one sweep step per tick. It first applies the ObdeLor hand-offs, then runs
        /// AdjustmentProc and turns any error text into the Failure mode.
        /// </summary>
        private void AutoAdjustmentTimerHandler(object sender, EventArgs e)
        {
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.FrequencySpectrumWindow))
            {
                autoAdjustTimer_.Interval = timeSpan1000ms_;
            }
            else
            {
                autoAdjustTimer_.Interval = timeSpan100ms_;
            }
            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (obdeLorData != null)
            {
                // While the frequency response window is measuring, ticks return here. The timer
                // keeps running, but the state machine doesn't move.
                if (obdeLorData.NiEATstep == ObdeLorData.step.Receptance
                  || obdeLorData.NiEATstep == ObdeLorData.step.OpenLoopRec)
                {
                    // 周波数応答測定の応答待ち
                    return;
                }
                // When the ObdeLor sequence finishes elsewhere, the mode becomes None and
                // CheckWindowEnd stops the timer and may close the view. The AdjustmentProc call
                // below then returns at once for None.
                if (obdeLorData.NiEATstep == ObdeLorData.step.ObdeLorOwnFinish)
                {   // NIEAT自動調整ウィンドウで終了
                    CurrnetMode = AutoAdjustmentModel.SweepStatuses.None;
                    CheckWindowEnd();
                }
                else if (obdeLorData.NiEATstep == ObdeLorData.step.FrequencyResponseFinish)
                {
                    CurrnetMode = AutoAdjustmentModel.SweepStatuses.None;
                    // CheckWindowEnd, called next, turns FinishWait into Finish.
                    obdeLorData.NiEATstep = ObdeLorData.step.FinishWait;
                    CheckWindowEnd();
                }
            }
            ProcessPowerStop();

            string statusText = string.Empty;
            // Any exception from a step, including parse and device errors, becomes a failure
            // text. It is WizardStatus13 while USB is still open, and WizardStatus14 with usbError
            // set when it is not.
            try
            {
                // 自動調整処理
                AdjustmentProc(CurrnetMode, out statusText);

            }
            catch (System.Exception ex)
            {
                Model.writeLog(ex.Message);
                if (usb.IsOpen)
                {
                    statusText = LanguageXmlSettings.getValue("WizardStatus13");
                }
                else
                {
                    statusText = LanguageXmlSettings.getValue("WizardStatus14");
                    if (obdeLorData != null)
                        obdeLorData.usbError = true;
                }
            }

            // A non-empty status text ends the sequence: the mode becomes Failure, and an active
            // ObdeLor run may be turned into a hardware end interrupt. On such an interrupt
            // CheckWindowEnd runs and the window closes at once.
            if (!string.IsNullOrEmpty(statusText))
            {
                if (obdeLorData != null)
                    obdeLorData.StatusTextBlock = statusText;
                Model.writeLog(statusText);
                CurrnetMode = AutoAdjustmentModel.SweepStatuses.Failure;
                ObdeLorErrorHappen();
                Model.SweepLogWrite("Sweep", CurrnetMode.ToString());
                if (ObdeLorInterrupt() == false)
                { 
                    CloseAction(); 
                }
            }

        }
        /// <summary>
        /// Runs CheckWindowEnd and returns false when the ObdeLor step is HardwareEndInterrupt.
        /// Returns true otherwise, including when no ObdeLorData exists.
        /// </summary>
        private bool ObdeLorInterrupt()
        {
            if (ObdeLorData.Instance != null)
            { 
                if (ObdeLorData.Instance.NiEATstep == ObdeLorData.step.HardwareEndInterrupt)
                { 
                    CheckWindowEnd();
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Turns an error into a hardware end interrupt only for an active ObdeLor run (step not
        /// Idle) whose HideAndClose is above 1. ObdeLorInterrupt then acts on it.
        /// </summary>
        private void ObdeLorErrorHappen()
        {
            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (obdeLorData != null)
            {
                if (obdeLorData.NiEATstep != ObdeLorData.step.Idle
                && obdeLorData.HideAndClose > 1)
                {
                    obdeLorData.NiEATstep = ObdeLorData.step.HardwareEndInterrupt;
                }
            }
        }

        /// <summary>
        /// ステータス表示エリアの色を変更する
        /// </summary>
        /// <param name="result">自動調整状態</param>
        private void SetStatusColor(AutoAdjustmentModel.Statuses result)
        {
            if (result == AutoAdjustmentModel.Statuses.Running)
            {
                SetStatusColorRunning();
                return;
            }

            // The same five results that GetErrResultString names turn the area red.
            if (result == AutoAdjustmentModel.Statuses.Error1
                || result == AutoAdjustmentModel.Statuses.Error2
                || result == AutoAdjustmentModel.Statuses.Error3
                || result == AutoAdjustmentModel.Statuses.StopDuringOperation
                || result == AutoAdjustmentModel.Statuses.UsbClose)
            {
                StatusColor = COLOR_RED;
            }
            else
            {
                StatusColor = COLOR_DEFAULT;
            }
        }

        /// <summary>
        /// ステータス表示エリアの色(実行中の時)を変更する
        /// </summary>
        private void SetStatusColorRunning()
        {
            // With the short interval, the colour toggles only on ticks where timerCount_ is 0,
            // which is one tick in six. With the long interval it toggles on every tick, switching
            // between yellow and transparent.
            bool flag = true;
            if(timer_.Interval == timeSpan100ms_)
            {
                flag = timerCount_ == 0;
                SetTimerCount();
                Logger.Debug(0, "タイマー回数:{0}", timerCount_);
            }

            if (flag == true)
            {
                if (StatusColor != COLOR_YELLOW)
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
        /// タイマー回数を更新する
        /// </summary>
        private void SetTimerCount()
        {
            // Counts 0, 1, ... FLASH_COUNT, then back to 0.
            if (timerCount_ == FLASH_COUNT)
            {
                timerCount_ = 0;
            }
            else
            {
                timerCount_++;
            }
        }

        private void ProcessPowerStop()
        {
        }
        #endregion
        #region USB接続監視用

        // usb
        private Usb usb;
        /// <summary>
        /// Created and started in Initialize, and stopped in OnUninitialize when it exists.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer usbCheckTimer_;
        // 前回のusb接続状態
        private bool lastUsbState_ = false;

        /// <summary>
        /// usb
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void usbCheckTimer_Tick(object sender, EventArgs e)
        {
            //USBとの接続確認用 open -> true
            if (usb.IsOpen && lastUsbState_)
            {
                //接続中　監視続ける
                lastUsbState_ = usb.IsOpen;
                return;
            }
            // Only a change from closed to open does work here. The units are reread, and the
            // drive status word read from the main control device sets the FB filter combo. USB
            // errors are ignored. The other three cases just record the state.
            if (usb.IsOpen && !lastUsbState_)
            {
                //接続した
                lastUsbState_ = usb.IsOpen;
                try
                {
                    ReceiveParameters();

                    int driveStatus = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.MainControl,
                                                        0x1D5E,
                                                        ZalroRo.Application.Usb.Usb.AccessModeCheck.Off);
                    // A read of 3 selects index 2; a read of 0 selects index 1, the same default
                    // that ATStartInit uses.
                    if (driveStatus != 0)
                    { FBFilterSettingSelectedIndex = driveStatus - 1; }
                    else
                    { FBFilterSettingSelectedIndex = 1; }
                }
                catch (ZalroRo.Application.Usb.UsbException)
                {
                    // USB通信出来なくても何もしない
                }

                return;
            }
            if (!usb.IsOpen && lastUsbState_)
            {
                //切れた
                lastUsbState_ = usb.IsOpen;
                return;
            }
            if (!usb.IsOpen && !lastUsbState_)
            {
                //あいかわらず未接続
                lastUsbState_ = usb.IsOpen;
                return;
            }
        }

        #endregion


        #region ボタン

        #region リロードコマンド

        /// <summary>
        /// 最新化ボタンの処理
        /// </summary>
        public DelegateCommand ParameterReceiveCommand
        {
            get
            {
                if (parameterReceiveCommand_ == null)
                {
                    parameterReceiveCommand_ = new DelegateCommand(ParameterReceiveExecute);
                }
                return parameterReceiveCommand_;
            }
        }
        private DelegateCommand parameterReceiveCommand_;

        /// <summary>
        /// 最新化ボタンの処理
        /// </summary>
        private void ParameterReceiveExecute()
        {
            string amount = MotorMovementAmountText;
            string speed = MotorSpeedText;
            string Netamount = NetworkMotorMovementAmountText;
            string Netspeed = MotorSpeedText;

            // Does nothing while USB is closed. Otherwise it repeats the reads that Initialize
            // does, then masks the result in Sweep mode.
            if (!AutoAdjustmentModel.Instance.IsUsbOpen)
            {
                return;
            }

            try
            {
                ReceiveParameters();
                AutoAdjustmentModel.Instance.GetMotorOperationAmountAndMotorSpeed(MotorType, out amount, out speed, out Netamount, out Netspeed);
                ReceiveFBFilter();
                // 調整しない定数を読み込み
                AutoAdjustmentModel.Instance.RecieveFBFilterFromRom();
            }
            catch (ZalroRo.Application.Usb.UsbException)
            {
                //USB通信出来なくても何もしない
            }
            finally
            {
                if (TuningModeType == TuningTypes.Sweep)
                {
                    amount = AutoAdjustmentViewModel.INVALID_DATA;
                    speed = AutoAdjustmentViewModel.INVALID_DATA;
                    Netamount = AutoAdjustmentViewModel.INVALID_DATA;
                    Netspeed = AutoAdjustmentViewModel.INVALID_DATA;
                }

                MotorMovementAmountText = amount;
                MotorSpeedText = speed;
                NetworkMotorMovementAmountText = Netamount;
                NetworkMotorSpeedText = Netspeed;
            }
        }

        /// <summary>
        /// パラメータの設定
        /// </summary>
        private void ReceiveParameters()
        {
            // 移動量の単位を表示する
            MovementAmountUnitText = Model.GetMovementAmountUnit("DISC");
            // モータ速度の単位を表示する
            SpeedUnitText = Model.GetSpeedUnit();
        }

        /// <summary>
        /// FBフィルタ設定の設定値をモデルで保持している設定値と比較しておかしかったら、メッセージを出す
        /// </summary>
        private void CheckFBFilterSetting()
        {
            // An invalid setting shows a message and forces the model setting to OFF.
            if (!Model.IsValidFBFilterSetting())
            {
                FBFilterRecievedError();
            }
        }

        /// <summary>
        /// FBフィルタのパラメータの表示をする
        /// </summary>
        private void ReceiveFBFilter()
        {
            // The setting is checked before the order and frequency are read, so they are read
            // after any forced OFF.
            CheckFBFilterSetting();
            Model.RecieveFBFilterOrderAndFrequency();
        }

        #endregion

        #region 開始・中断ボタン

        /// <summary>
        /// 開始・中断ボタンのコマンド
        /// </summary>
        public DelegateCommand StartStopCommand
        {
            get
            {
                if (startStopCommand_ == null)
                {
                    startStopCommand_ = new DelegateCommand(AutotuningStartStopExecute);
                }
                return startStopCommand_;
            }
        }
        private DelegateCommand startStopCommand_;

        /// <summary>
        /// 開始・中断ボタンの処理
        /// </summary>
        private void AutotuningStartStopExecute()
        {
            // While a run is active, Sweep mode stops only the state machine and leaves the device
            // run and its status polling alone. Other modes ask the device to stop and let the
            // next status poll reset the UI.
            if (isRunning_)
            {
                if (TuningModeType == TuningTypes.Sweep)
                {
                    autoAdjustTimer_.Stop();
                }
                else
                {
                    AutoAdjustmentModel.Instance.StopAutoTuning();
                }
                return;
            }
            string amount = MotorMovementAmountText;
            string speed = MotorSpeedText;
            string Netamount = NetworkMotorMovementAmountText;
            string Netspeed = MotorSpeedText;
            try
            {
                // A failed restriction check closes the window. A parameter write in progress
                // blocks the start with a message.
                if (!AutoAdjustmentModel.Instance.CheckFunctionRestrictionVPH(LanguageXmlSettings.getValue("autoAdjustmentTitle")))
                {
                    CloseAction(true);
                    return;
                }

                // パラメータ送信中はパラメータの再取得は行わない
                if (ParameterSettingWindow.IsWriting)
                {
                    string message = LanguageXmlSettings.getTranslatedValue("_@_autoTuningCantRunParameterSend");
                    ShowErrorMessageText(message);
                    return;
                }
                if (TuningModeType == TuningTypes.Sweep)
                {
                    // Sweep mode only sets the Start state; the first step runs on a later
                    // autoAdjustTimer_ tick.
                    CurrnetMode = AutoAdjustmentModel.SweepStatuses.Start;
                    autoAdjustTimer_.Start();
                }
                else
                {
                    // Other modes start right away, after an OK/Cancel confirmation.
                    AutotuningStart(out amount, out speed, out Netamount, out Netspeed);
                }
            }
            catch (ZalroRo.Application.Usb.UsbException)
            {
                // A USB failure returns the button and controls to idle but leaves the window
                // open.
                StopTimer();
                StartAndStopButtonContent = START_BUTTON_CONTENT;
                DuringOperationlIsEnabled = true;
                //とりあえず、画面は開いておく。
            }
            finally
            {
                // In Sweep mode the fields are blanked. Otherwise they show the values
                // AutotuningStart read, or the previous text if it never assigned them.
                if (TuningModeType == TuningTypes.Sweep)
                {
                    amount = AutoAdjustmentViewModel.INVALID_DATA;
                    speed = AutoAdjustmentViewModel.INVALID_DATA;
                    Netamount = AutoAdjustmentViewModel.INVALID_DATA;
                    Netspeed = AutoAdjustmentViewModel.INVALID_DATA;
                }
                MotorMovementAmountText = amount;
                MotorSpeedText = speed;
                NetworkMotorMovementAmountText = Netamount;
                NetworkMotorSpeedText = Netspeed;
            }
        }

        /// <summary>
        /// 自動調整開始
        /// </summary>
        private void AutotuningStart()
        {
            // Start used by the Sweep state, with no confirmation. It writes settings in order and
            // records the ratio for InertiaVolatilityCheck. Then it sets the ObdeLor start flag,
            // waits, starts the run and begins polling. double.Parse throws if MovementRatioText
            // is not a number, and the timer handler turns that into a failure.
            Model.WriteTuningType(TuningModeType);
            if (TuningModeType == TuningTypes.Sweep)
            {
                Model.WriteStartTorque();
                Model.WriteStartFreq();
                Model.WriteEndFreq();
            }
            Model.WriteParametersToDevice();
            sweepTorqueList.Add(double.Parse(MovementRatioText));
            Model.WriteFBFilter();
            AutoAdjustmentModel.Instance.WriteFBFilterToRom();
            
            AutoAdjustmentModel.Instance.ObdeLorStartFlagSet();
            
            // パラメータ更新後の待ち時間
            System.Threading.Thread.Sleep(WAIT_TIME_SET_PARAMETER);     

            Model.StartAutoTuning(GainSelectedIndex);

            // The flash counter restarts at 0, so the first short-interval running tick toggles
            // the colour.
            timerCount_ = 0;

            StartTimer();

            StartAndStopButtonContent = QUIT_BUTTON_CONTENT;
            // Editing is disabled for the run; the monitoring tick enables it again when the run
            // ends.
            DuringOperationlIsEnabled = false;
            return;
        }

        /// <summary>
        /// 自動調整開始
        /// </summary>
        /// <param name="amount">移動量</param>
        /// <param name="speed">モータ速度</param>
        /// <param name="messageValid">メッセージ表示の有無</param>
        private void AutotuningStart(out string amount,out string speed,out string Netamount,out string Netspeed, bool messageValid = true)
        {
            //FBフィルタ設定のパラメータが正常かどうかをチェック
            CheckFBFilterSetting();
            //DSPより、モータ動作量を[deg]で、代表軸に丸められた値を返す
            Model.GetMotorOperationAmountAndMotorSpeed(MotorType, out amount, out speed , out Netamount , out Netspeed ); 

            //モータ動作量、モータ速度の表示更新
            MotorMovementAmountText = amount;
            MotorSpeedText = speed;
            NetworkMotorMovementAmountText = Netamount;
            NetworkMotorSpeedText = Netspeed;

            // AlarmやErrorになった場合、レットンキー操作でオートチューニング測定実施可能です。
            // OKを押すと測定中はモータが回転します。注意ください。
            // OK　/Cancel
            MessageBoxResult result = MessageBoxResult.Cancel;

            // With messageValid false, the confirmation is skipped and treated as OK. Cancel,
            // which is also the default button, leaves the device untouched.
            if (messageValid)
            {
                string message = LanguageXmlSettings.getValue("autoTuningStartMessage");
                result = ShowMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            }
            else
            {
                result = MessageBoxResult.OK;
            }

            if (result == MessageBoxResult.OK)
            {
                Model.WriteTuningType(TuningModeType);
                if (TuningModeType == TuningTypes.Sweep)
                {
                    Model.WriteStartTorque();
                    Model.WriteStartFreq();
                    Model.WriteEndFreq();
                }
                // Same writes as the sweep start, but without a sweepTorqueList entry or the
                // ObdeLor start flag.
                Model.WriteParametersToDevice();
                
                Model.WriteFBFilter();
                AutoAdjustmentModel.Instance.WriteFBFilterToRom();
                // パラメータ数が多いので、送信待ちを入れといた方が良い
                System.Threading.Thread.Sleep(WAIT_TIME_SET_PARAMETER);

                Model.StartAutoTuning(GainSelectedIndex);

                timerCount_ = 0;
                StartTimer();

                StartAndStopButtonContent = QUIT_BUTTON_CONTENT;
                DuringOperationlIsEnabled = false;
            }
        }

        #endregion

        /// <summary>
        /// 測定用タイマーの開始
        /// </summary>
        private void StartTimer()
        {
            // isRunning_ and timer_ always change together, here and in StopTimer.
            isRunning_ = true;
            timer_.Start();
        }

        /// <summary>
        /// 測定用タイマーの停止
        /// </summary>
        private void StopTimer()
        {
            isRunning_ = false;
            timer_.Stop();
        }

        /// <summary>
        /// 共通メッセージを表示する
        /// </summary>
        /// <param name="ex">呼び出し側の例外情報を保持しているクラス</param>
        private void ShowErrorMessage(ZalroRoException ex)
        {
            // The exception carries a language key rather than text, and the key is looked up
            // here.
            string message = LanguageXmlSettings.getValue(ex.MessageKey);
            ShowMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// USB通信が出来ない場合のエラーメッセージを表示して、ViewModelを初期化する
        /// </summary>
        private void ShowUSBErrorMessage()
        {
            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// FBフィルタ設定の値が不正だったときのエラー表示
        /// </summary>
        private void FBFilterRecievedError()
        {
            ShowMessage(FB_FILTER_RECIEVED_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            // Forcing OFF also makes IsEnabledFBFilter true when no run is active.
            Model.FBFilterSetting = ZalroRo.Application.Data.Const.Status.FBFilterSetting.FBFilterSettingOFF;
        }

        /// <summary>
        /// 閉じるの時に判定する
        /// </summary>
        /// <returns>処理フロー継続フラグ</returns>
        protected override bool OnClosing()
        {
            // Closing is refused while isRunning_ is true.
            if (isRunning_)
            {
                return false;
            }
            else
            {
                // Both results of CheckAllowingToStopSelfDiagnosisMode lead to the same
                // stop-and-save steps.
                if(ZalroRo.Application.Windows.Model.AutoAdjustmentModel.Instance.CheckAllowingToStopSelfDiagnosisMode())
                {
                    if (timer_ != null)
                    {
                        StopTimer();
                    }
                    SaveAppConfig();
                    return true;
                }
                else
                {
                    if (timer_ != null)
                    {
                        StopTimer();
                    }
                    SaveAppConfig();
                    return true;
                }
            }
        }
        #endregion

        #region ESCキーコマンド
        /// <summary>
        /// ESCキーがクリックされた時のコマンド
        /// </summary>
        public DelegateCommand EscapeCommand
        {
            get
            {
                if (escapeCommand_ == null)
                {
                    escapeCommand_ = new DelegateCommand(EscapeKeyDownExecute);
                }
                return escapeCommand_;
            }
        }
        private DelegateCommand escapeCommand_;

        /// <summary>
        /// ESCキーがクリックされた時の処理
        /// </summary>
        private void EscapeKeyDownExecute()
        {
            // Stops only the device run. In Sweep mode autoAdjustTimer_ is left running.
            if (isRunning_)
            {
                AutoAdjustmentModel.Instance.StopAutoTuning();
            }
        }
        #endregion

        #region 周波数応答測定のためのウィンドウ起動
        /**
 * @brief   周波数応答測定用ウィンドウの作成
*/
        private bool AutoFrequencyResponseMeasurementWindow(out AutoFrequencyResponseMeasurementWindow window)
        {
            // Returns false with window null when Show throws, closing the half-made window. On
            // success the out value is the shown window.
            window = null;
            AutoFrequencyResponseMeasurementWindow prewindow = new AutoFrequencyResponseMeasurementWindow(this.Connection, this.statusProvider_);
            try
            {
                // 周波数応答測定ウィンドウを開く
                prewindow.Show();
            }
            catch (System.Exception)
            {
                prewindow.Close();
                return false;
            }
            window = prewindow;
            return true;
        }
        #endregion

        #region アプリケーション設定

        private void SaveAppConfig()
        {
            // The FB filter index is saved only under a name the settings already contain. Save
            // runs either way.
            if (Settings.ContainsName("FBFilterSetting"))
            {
                Settings.SetValue("FBFilterSetting", FBFilterSettingSelectedIndex);
            }

            Settings.Save();
        }

        private void LoadAppConfig()
        {
            if (Settings.ContainsName("FBFilterSetting"))
            {
                // The stored value is cast to int and used only when it indexes an existing
                // FBFilterSettingItems entry; an out-of-range value is ignored.
                int FBFilterSettingLocal = (int)Settings.GetValue("FBFilterSetting");
                if (0 <= FBFilterSettingLocal && FBFilterSettingLocal < FBFilterSettingItems.Count)
                    FBFilterSettingSelectedIndex = FBFilterSettingLocal;
            }

        }

        #endregion

        private void VisibilityChange()
        {
            // ネットワーク種別の判定
            if(DeviceSelector.Instance.GetSettingNetworkType() == "1")
            {
                // ネットワーク動作量単位、ネットワーク速度単位をモータ種類に合わせる
                MotorType = DeviceSelector.Instance.GetSettingMotorClassificationKey();
                // MotorType is set only here. It stays empty unless the network type is "1". The
                // classification "LINER" gets mm units, and any other key gets deg.
                if(MotorType == "LINER")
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
                MotorTextForNetworkVisibility = Visibility.Collapsed;
            }
        }

        #region 比較した関数 CheckWindowEnd, ObdeLorInterrupt,ErrorHappen
        private void CheckWindowEnd()
        {
            // Stops both timers and turns FinishWait into Finish. It closes the view once, either
            // when an active ObdeLor run has HideAndClose above 1 or when a hardware end interrupt
            // is set; && binds before ||, so the interrupt alone is enough.
            autoAdjustTimer_.Stop();

            // AT END
            if (isRunning_)
            {
                // AT FINISH
                StopTimer();
            }
            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (obdeLorData != null)
            {
                if (obdeLorData.NiEATstep == ObdeLorData.step.FinishWait)
                {
                    obdeLorData.NiEATstep = ObdeLorData.step.Finish;
                }

                if (obdeLorData.NiEATstep != ObdeLorData.step.Idle
                    && obdeLorData.HideAndClose > 1
                    || obdeLorData.NiEATstep == ObdeLorData.step.HardwareEndInterrupt)
                {
                    // Several paths call this method, and CloseWindowRun keeps CloseView from
                    // running twice.
                    if (!CloseWindowRun)
                    {
                        CloseWindowRun = true;
                        CloseView(false);   //Close Window 
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Set once CloseView has been requested and never cleared afterwards.
        /// </summary>
        private bool CloseWindowRun = false;

        /// <summary>
        /// Created on first read. OnInitialize raises through the backing field, so the view must
        /// have read this property before then.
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
        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;

        /// <summary>
        /// Results of the last status poll, written by AutoTuningMonitoringTimerHandler and read by
        /// the AlarmCheck state.
        /// </summary>
        private AutoAdjustmentModel.Statuses result_;
        private int almNo_ = 0;
        private int wngNo_ = 0;
        private string almWngStatus = "";


        /// <summary>
        /// Enumeration for test pass judgment
        /// </summary>
        private enum InertiaJudgeTypes
        {
            /// <summary>
            /// None means fewer than the required number of values are kept, so neither Pass nor
            /// Failure can be decided yet.
            /// </summary>
            None = 0,   // 両方通る可能性があるのでNone
            Pass = 1,
            Failure = 2,
        }


        /// <summary>
        /// Current sweep state, set by AdjustmentProc and the start button, and reset to None when
        /// the ObdeLor sequence finishes. LastMode serves only ModeMatch.
        /// </summary>
        private AutoAdjustmentModel.SweepStatuses CurrnetMode;
        private AutoAdjustmentModel.SweepStatuses LastMode;
        /// <summary>
        /// Runs launched since the last Start state; rule a and the first-pass settings read it.
        /// </summary>
        private int sweepCount = 0;
        /// <summary>
        /// Movement in deg for each run. The first entry sets the inertia class, and the last one
        /// drives CommandTorqueSet.
        /// </summary>
        private List<double> sweepMovementAmount = new List<double>();  // スイープAT時の禄入された量
        /// <summary>
        /// Rotor inertia as text from GetInertiaValue, set in the Start state and used for every
        /// inertia ratio.
        /// </summary>
        private string rInertiaValue = "";
        /// <summary>
        /// True when the latest run ended with Error3.
        /// </summary>
        private bool err3Flag = false;

        /// <summary>
        /// Kept inertia values. Rule b, the first run and Error3 clear them, InertiaVolatilityCheck
        /// trims them, and they are judged once three are kept.
        /// </summary>
        private List<double> inertiaList = new List<double>();          // イナーシャ変動を確認
        private List<double> sweepTorqueList = new List<double>();      // スイープトルク記録





    }
}
