/*
 * Runs a self-diagnosis test motion on a USB-connected device, captures its waveforms and derives
 * torque-band settings from them. The constructor loads the test setup into bound text fields,
 * whose setters keep a clamped copy in each pre field; Writetestdata sends those copies when a run
 * starts. StartMeasuring starts self-diagnosis and an oscilloscope task whose events fill queues
 * that VMTimerEvent drains into the sample lists. Adjust fits a correction scale and filter
 * offsets, the slider and filter selection rebuild the band through UpdateLPF, and UpdateOscData
 * turns the lists into chart series while LockUpdate holds UpdateLPF off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;
using ZalroRo.Application.DeviceControls;
using MeasurementCondition = ZalroRo.Service.Oscilloscope.MeasurementCondition;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// 堅牢性試験ウィザード ViewModel
    /// </summary>
    public class ObdeLorCollisionStopViewModel : ViewModelBase
    {
        #region 定数
        // 記号
        private static readonly string WIZARDSEL_SELECT = "WizardSEL_Select";
        /// <summary>
        /// Language keys whose values are '|'-separated lists; the constructor splits each one with
        /// SPLIT to fill the candidate arrays of the start-position mode, direction and S-curve
        /// combos.
        /// </summary>
        private static readonly string P604_1_CANDIDATE = "parameter.A_DISC_candidate_P604.1";
        private static readonly string P604_2_CANDIDATE = "parameter.A_DISC_candidate_P604.2";
        private static readonly string SMT_NET_SEL_SCURVE_COMBO = "SMTNetSelScurveCombo";
        // 区切り文字
        private const char SPLIT = '|';

        //リソースキー
        private static readonly string START = LanguageXmlSettings.getValue("commonStart");						//開始
        private static readonly string COMMON_STOP = LanguageXmlSettings.getValue("commonStop");				//停止
        private static readonly string STARTA = LanguageXmlSettings.getValue("commonStartA");					//開始 (Auto)
        private static readonly string COMMON_STOPA = LanguageXmlSettings.getValue("commonStopA");				//停止 (Auto)
        private static readonly string CYCLE_STOP = LanguageXmlSettings.getValue("WizardCheckCycleStopRequest");	//ファインストップ
        private static readonly string DECELERATION_STOP = LanguageXmlSettings.getValue("WizardCheckDeceleration");	//急停止
        private static readonly string FORCE_STOP = LanguageXmlSettings.getValue("WizardCheckForced");			//強制停止
        private static readonly string CLOSE = LanguageXmlSettings.getValue("commonCloseX");                    //閉じる

        /// <summary>
        /// Status texts shown in StatusText; Update_Status passes the running and stopped ones to
        /// string.Format with the run count read from word 984 as the only argument.
        /// </summary>
        private readonly string RUNNING = LanguageXmlSettings.getValue("testOperationStatusRunning");          // 動作中
        private readonly string CYCLE_RUNNING = LanguageXmlSettings.getValue("testOperationStatusCycleStopRunning"); // ファインストップ動作中
        private readonly string CYCLE_STOPPED = LanguageXmlSettings.getValue("testOperationStatusCycleStopped"); // ファインストップ
        private readonly string STOP = LanguageXmlSettings.getValue("testOperationStatusStop");                // 急停止
        private readonly string FORCE_STOPPED = LanguageXmlSettings.getValue("testOperationStatusForcedStop"); // 強制停止
        private readonly string USB_CLOSE = LanguageXmlSettings.getValue("testOperationStatusUsbClose");        // --
        private readonly string CANT_CLOSE = LanguageXmlSettings.getValue("WizardCollisionNotCloseRunningError");  // 停止してからウィンドウを閉じて下さい
        private readonly string CANT_CLOSE2 = LanguageXmlSettings.getValue("WizardCollisionCloseSoftReset");    // ｿﾌﾄﾘｾｯﾄ処理が終わってからウィンドウを閉じて下さい
        private readonly string SMT_TIMEOUT_STOP = LanguageXmlSettings.getValue("SMTTimeOutStop");              //  ﾀｲﾑｱｳﾄ停止しました
        private readonly string SMT_TIMEOUT_STOP2 = LanguageXmlSettings.getValue("SMTTimeOutStop2");            //  ﾀｲﾑｱｳﾄ停止しました。停止指令を再送します
        private readonly string NOT_SET_INERTIA = LanguageXmlSettings.getValue("WizardCollisionNotSetInertia"); //　慣性モーメントが設定されていません。
        private readonly string MESSAGE_POSITION_CHECK_STARTING = LanguageXmlSettings.getValue("WizardCollisionStartingMessage"); // 停止位置チェック動作を開始します。
        private readonly string WIZARD_COLLISION_CHECKSTARTING_MESSAGE = LanguageXmlSettings.getValue("WizardCollisionCheckStartingMessage"); //テストランを開始しますが、よろしいですか。
        private readonly string WIZARD_COLLISION_WRITE_PARA = LanguageXmlSettings.getValue("WizardCollisionWritePara");    // パラメータを書き込みます。よろしいですか
        private readonly string WIZARD_COLLISION_CONFIRMATION_MESSAGE = LanguageXmlSettings.getValue("WizardCollisionConfirmationMessage");    // パラメータをRAMに書き込んでいます。\nROMにも書き込みますか？
        private readonly string WIZARD_COLLISION_CLEAR_MESSAGE = LanguageXmlSettings.getValue("WizardCollisionClearMessage"); // 推力補正値関連のパラメータをクリアします。よろしいですか。
        private readonly string WIZARD_COLLISION_CANT_SWITCH_COMMUNICATIONMODE_MESSAGE = LanguageXmlSettings.getValue("WizardCollisionCantSwitchCommunicationModeMessage"); // 機械のネットワークの初期化処理中ですので、メンテナンスモードの切替ができませんでした。
        private readonly string WIZARD_COLLISION_SWITCH_MAINTENANCEMODE_MESSAGE = LanguageXmlSettings.getValue("WizardCollisionSwitchMaintenanceModeMessage"); // メンテナンスモードに切替えます。よろしいですか
        private readonly string MESSAGE_CONNECT_ERROR = LanguageXmlSettings.getValue("commonUsbOpenError"); //USB通信中にエラーが発生しました。ケーブルの接続状態を確認し、再度起動してください。

        /// <summary>
        /// Compared with the motor classification key from DeviceSelector in the constructor and in
        /// Update_Status; only an exact match selects the length unit and the linear-scale
        /// conversion, and every other key gets the angle unit and the 360-based conversion.
        /// </summary>
        private static readonly string LINER = "LINER"; // リニアモータ（mm系）
        private static readonly string MM = LanguageXmlSettings.getValue("settings.common_unit_mm");            // 長さの単位 ミリメータ
        private static readonly string DEG = LanguageXmlSettings.getValue("settings.common_unit_deg");           // 角度の単位

        /// <summary>
        /// Removed from the measurement-time combo text in the constructor so the remaining entries
        /// parse as plain numbers in TimeIndex, PositionLimit and UpdateOscData.
        /// </summary>
        private static readonly string SEC = LanguageXmlSettings.getValue("commonSec");// s
        private readonly string WIZARD_MEASUREMENTTIME_COMBO = LanguageXmlSettings.getValue("WizardMeasurementTimeCombo"); // 時間
        #endregion

        #region 定数
        /// <summary>
        /// R is used for the test setup, S-curve, inertia and tuning blocks, D for self-diagnosis
        /// control, status and alarm words, and X only for bit 4, which StartPostionTest sets and
        /// WatchStop clears.
        /// </summary>
        private const Usb.DeviceTypes RDevicetype = Usb.DeviceTypes.DeviceR;
        private const Usb.DeviceTypes DDevicetype = Usb.DeviceTypes.DeviceD;
        private const Usb.DeviceTypes XDevicetype = Usb.DeviceTypes.DeviceX;
        private const string ZERO_STR = "0";
        private const string NO_DATA = "---";
        private const string BLANK = "";
        private const string DOT = ".";
        private const string SUFFIX_NEGATIVE = "*";
        // 書式
        private const string F0 = "f0";
        private const string F1 = "f1";
        private const string F2 = "f2";
        private const string F3 = "f3";
        private const string F4 = "f4";
        private const string D3 = "D3"; // 左0埋め文字列処理 D+桁数

        #region 数値の入力可能な文字数
        /// <summary>
        /// CheckInputRange refuses any text longer than 12 characters, so a setter call with such
        /// text leaves both the field and its pre copy unchanged and raises no notification.
        /// </summary>
        private const int maxLength = 12;
        #endregion

        #region デバイス番号
        private const int LongdeviceId = 98;        // 2ワード長デバイス
        /// <summary>
        /// Id searched for in each channel's MeasuringTargetList; ConfirmMeasurementCondition
        /// forces the first three channels onto the target with this id.
        /// </summary>
        private const int WorddeviceId = 99;        // 1ワードデバイス
        /// <summary>
        /// Read addresses used by the constructor; Writetestdata sends the same fields to R 1208
        /// and R 358.
        /// </summary>
        private const int SshapeRAMTopNum = 5358;   //S字加減速時間 先頭デバイス
        private const int TestRunRAMTopNum = 6208;  // 堅牢性試験 先頭デバイス
        private const int C009num = 18;             // +-方向最大出力値
        private const int SelfModeChangeNum = 900;  // 自己診断モード切替(エンドユーザー設定）
        private const int SelfModeOperationNum = 901;// 自己診断モード運転（エンドユーザー設定）
        private const int SelfModeStatusNum = 902;  // 自己診断モード状態番号（エンドユーザー設定）
        /// <summary>
        /// Set to 1 in StartPostionTest just after self-diagnosis mode is started and before the
        /// timeout and repeat count are written.
        /// </summary>
        private const int ObdeLorFlagNum = 937;
        /// <summary>
        /// Written by ChangeNetWorkMode with 4 or 5; StartMeasuring writes 5 before reopening the
        /// USB link.
        /// </summary>
        private const int TuningLvDevicenum = 960;  // チューニングレベルデバイス
        private const int FBselectNum = 7518;       // ２慣性・DOB用ラフチューニング　FB検出器選択指令
        private const int TestRunSignalNum = 21070; // 堅牢性試験No353:運転実行信号
        private const int TestRunTimeOutNum = 21071;// 堅牢性試験No358:タイムアウト時間
        private const int TestRunCountNum = 21072;  // 堅牢性試験No354:往復回数
        #endregion
        #region 入力する数値の範囲
        private const string StartdistanceDEF = "0";
        /// <summary>
        /// Full int range, so for start position only int.TryParse in the lost-focus check can
        /// reject a value.
        /// </summary>
        private const int StartdistanceMIN = -2147483648;
        private const int StartdistanceMAX = 2147483647;
        private const string StartMovementSpeedDEF = "10000";
        private const int StartMovementSpeedMIN = 0;
        private const int StartMovementSpeedMAX = 2000000000;
        private const string distanceDEF = "0";
        private const int distanceTextMIN = 0;
        private const int distanceMAX = 2147483647;
        private const string speedDEF = "0";
        private const int speedMIN = 0;
        private const int speedMAX = 2000000000;
        /// <summary>
        /// Three decimals matter: Writetestdata strips the point, so "1.000" becomes 1000 before it
        /// is multiplied by 1000 into the packed first test word.
        /// </summary>
        private const string stoptimeDEF = "1.000";
        private const double stoptimeMIN = 0.000;
        private const double stoptimeMAX = 999.999;
        /// <summary>
        /// Formatted to one decimal, so the value sent is in tenths: "500.0" goes out as 5000 and
        /// the constructor divides by 10 on the way in.
        /// </summary>
        private const string AccDecTimeDEF = "500.0";
        private const double AccDecTimeMIN = 0.0;
        private const double AccDecTimeMAX = 99999.9;
        /// <summary>
        /// Same one-decimal rule as the acceleration times: "5.0" is sent as 50.
        /// </summary>
        private const string StimeDEF = "5.0";
        private const double StimeMIN = 0.0;
        private const double StimeMAX = 1000.0;
        /// <summary>
        /// Formatted with f0 on focus loss, so int.Parse in StartPostionTest receives a whole
        /// number; "2.6" becomes "3".
        /// </summary>
        private const string MoveCountDEF = "0";
        private const double MoveCountMIN = 0.0;
        private const double MoveCountMAX = 99.0;
        #endregion
        #endregion

        #region 変数
        private Usb usb;
        /// <summary>
        /// Last link state seen by Update_Status; only the change from closed to open triggers
        /// reading the network mode and scale factors and rebuilding the capture conditions.
        /// </summary>
        private bool isPrevUsbOpen_ = false;
        public WindowSettings.Oscilloscope.Oscilloscope OscData;   // 波形観測条件
        /// <summary>
        /// IsMeasuring is a null test on this field; InitializeMeasuringTask supplies it and
        /// OnMeasuringStopped and OnMeasuringError detach its handlers and null it.
        /// </summary>
        private IOscilloscope measuringTask_;       // 自動設定の波形取込み用
        private MeasurementConditionViewItem condition_;       // 波形観測用
        private StatusProvider statusProvider_;
        public MultiIODataList MeasuringIODataList;
        private GraphData graphData_;
        private GraphIOData graphIOData_;
        private GraphDataQueue graphDataQueue_;
        private GraphIODataQueue graphIODataQueue_;
        /// <summary>
        /// Queue capacity, one more than the storable size the oscilloscope service reports;
        /// recievedDataSize_ counts received samples up to this value and no further.
        /// </summary>
        private int outputDataSize_;
        private int recievedDataSize_;
        public bool endWindow = false;
        /// <summary>
        /// Chart x-step per sample: the data resolution value times 0.001, so a resolution of 2
        /// gives 0.002 per sample.
        /// </summary>
        private double DataResolution;
        /// <summary>
        /// Raw data resolution value, used as the time step in every exp(-interval / constant)
        /// filter coefficient.
        /// </summary>
        private double interval;
        /// <summary>
        /// Band limits read in tenths from C009num; UpdateLPF caps the plus band at plusmax and
        /// floors the minus band at minusmax.
        /// </summary>
        private double plusmax;
        private double minusmax;
        /// <summary>
        /// Running filter states for the theoretical and measured values during non-realtime
        /// capture; StartMeasuringMove resets both to 0.
        /// </summary>
        private double preTh;
        private double preTr;
        /// <summary>
        /// Left edge of the visible chart window; PositionLimit rounds it to four decimals and
        /// TimeIndex shifts it when the window width changes.
        /// </summary>
        public double currentPosition = 0;
        /// <summary>
        /// Set true after UpdateLPF finishes and after a window-width change; cleared while
        /// UpdateLPF rebuilds the lists and while UpdateOscData draws a live capture.
        /// </summary>
        public bool OscPosDrawRequest;
        // 波形グラフ用
        private readonly System.Drawing.Color[] OscColors = new System.Drawing.Color[]{System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Blue};
        // 堅牢性試験のパラメータ用
        public List<double> TheoryList = new List<double>();
        public List<double> TorqueList = new List<double>();
        public List<double> LPFPlusList = new List<double>();
        public List<double> LPFTorqueList = new List<double>();
        public List<double> LPFMinusList = new List<double>();
        public List<double> MarginPlusList = new List<double>();
        public List<double> MarginMinusList = new List<double>();
        /// <summary>
        /// Units per device count, computed when the link opens; InputdataConvertDeg multiplies by
        /// it.
        /// </summary>
        private double convert;
        private bool Communicatioflag = false;
        /// <summary>
        /// When true, TimeIndex changes leave currentPosition where it is.
        /// </summary>
        public bool positionCalcStop = false;
        /// <summary>
        /// True while StartPostionTest writes the setup and starts the run, so an alarm shown by
        /// Update_Status in that span does not call CheckStopMeasurement.
        /// </summary>
        private bool AlmIgnoreflag = false;
        /// <summary>
        /// When true, the next UpdateOscData call draws only placeholder points and clears the
        /// flag.
        /// </summary>
        public bool oscclear = false;
        /// <summary>
        /// Largest magnitude seen on the main chart and on the margin chart; both start at 0 and
        /// only grow, and UpdateOscData passes them through Sabayomi as axis maxima.
        /// </summary>
        private double Ymax;
        private double subYmax;
        /// <summary>
        /// Tsp, Inertia and Nm2prc1 are the factors VMTimerEvent applies to each differenced
        /// position sample to get the theoretical value.
        /// </summary>
        private double Tsp;
        private double Inertia;
        private double Nm2prc1;
        /// <summary>
        /// First-order filter coefficients with th2 = 1 - th1; StartPostionTest sets them from a
        /// fixed constant of 0.5 for non-realtime runs and FilterIndex from the selected filter
        /// entry.
        /// </summary>
        private double th1;
        private double th2;
        private string MotorType = "";
        /// <summary>
        /// One entry per candidate filter from Adjust: { constant, largest positive deviation,
        /// largest negative deviation as a positive number }.
        /// </summary>
        private List<double[]> ans = new List<double[]>();
        /// <summary>
        /// Previous float sample, so VMTimerEvent can difference consecutive samples;
        /// StartPostionTest resets it to 0, so the first theoretical value comes from the whole
        /// first sample.
        /// </summary>
        private double zenkaiti;
        /// <summary>
        /// Set in FilterIndex; slider position n gives band offsets highoffset + n * step and
        /// lowoffset + n * step.
        /// </summary>
        private double step;
        private double highoffset;
        private double lowoffset;
        /// <summary>
        /// True while UpdateOscData reads the lists; UpdateLPF polls it every 10 ms and only
        /// rebuilds the lists once it is false.
        /// </summary>
        bool LockUpdate;
        /// <summary>
        /// True for runs started by TestStart; selects the realtime channel set, the
        /// device-computed band in VMTimerEvent and skips the local recomputation in UpdateLPF.
        /// </summary>
        bool Realtime;
        public double SliderMax { get; set; } = 30;
        public double SliderSmall { get; set; } = 1;
        public double SliderLarge { get; set; } = 1;

        /// <summary>
        /// True during the mode switch in StartMeasuring; OnClosing refuses to close while it is
        /// set.
        /// </summary>
        bool SoftResetRun = false;
        #endregion

        #region プロパティ
        // 波形観測用
        public MeasurementSettingViewItem Measurement
        {
            // condition_ is created in OscConditionIni, so reading these before OnInitialize has
            // run dereferences null.
            get => this.condition_.Measurement;
        }
        public List<ChannelSettingViewModel> ChannelList
        {
            get => this.condition_.ChannelList;
        }
        /// <summary>
        /// 波形取込み中か
        /// </summary>
        public bool IsMeasuring
        {
            get => this.measuringTask_ != null;
        }
        #region 設定
        public bool SettingEnable_ = true;
        public bool SettingEnable
        {
            get => this.SettingEnable_;
            set
            {
                this.SettingEnable_ = value;
                RaisePropertyChanged(() => this.SettingEnable);
            }
        }

        // 運転方向の設定
        public string[] SELSelectitem { get; set; }
        public int SELSelectIndex_;
        /// <summary>
        /// Sent as the hundreds digit of the first test word and used by StartPostionTest to pick
        /// the inertia address 5462 + index * 60.
        /// </summary>
        public int SELSelectIndex
        {
            get => this.SELSelectIndex_;
            set
            {
                this.SELSelectIndex_ = value;
                RaisePropertyChanged(() => this.SELSelectIndex);
            }
        }

        // 停止位置モードの設定
        public string[] StartPositem { get; set; }
        public int StartPosIndex_;
        public int StartPosIndex
        {
            get => StartPosIndex_;
            set
            {
                StartPosIndex_ = value;
                // ABS shows both the settings and the HCP check, INC shows only the settings, and
                // any other value, including Invalid (0), hides both; CheckHcp also runs only for
                // ABS.
                switch ((StartPosSelect)value)
                {
                    case StartPosSelect.ABS:
                        SettingHCPVisibility = Visibility.Visible;
                        SettingVisibility = Visibility.Visible;
                        break;
                    case StartPosSelect.INC:
                        SettingHCPVisibility = Visibility.Collapsed;
                        SettingVisibility = Visibility.Visible;
                        break;
                    default:
                        SettingHCPVisibility = Visibility.Collapsed;
                        SettingVisibility = Visibility.Collapsed;
                        break;
                }

                RaisePropertyChanged(() => this.StartPosIndex);
            }
        }

        // 非常停止（HCP）チェック
        public Visibility SettingHCPVisibility_ = Visibility.Collapsed;
        public Visibility SettingHCPVisibility
        {
            get => this.SettingHCPVisibility_;
            set
            {
                this.SettingHCPVisibility_ = value;
                RaisePropertyChanged(() => this.SettingHCPVisibility);
            }
        }

        // 設定
        public Visibility SettingVisibility_ = Visibility.Collapsed;
        public Visibility SettingVisibility
        {
            get => this.SettingVisibility_;
            set
            {
                this.SettingVisibility_ = value;
                RaisePropertyChanged(() => this.SettingVisibility);
            }
        }
        public Visibility SettingNetVisibility_ = Visibility.Collapsed;
        public Visibility SettingNetVisibility
        {
            get => this.SettingNetVisibility_;
            set
            {
                this.SettingNetVisibility_ = value;
                RaisePropertyChanged(() => this.SettingNetVisibility);
            }
        }
        public bool IsCheckedHCP_ = true;
        public bool IsCheckedHCP
        {
            get => this.IsCheckedHCP_;
            set
            {
                this.IsCheckedHCP_ = value;
                RaisePropertyChanged(() => this.IsCheckedHCP);
            }
        }

        // 動作方向の設定
        public string[] Directionitem { get; set; }
        public int DirectionIndex_;
        /// <summary>
        /// Sent as the tens digit of the first test word.
        /// </summary>
        public int DirectionIndex
        {
            get => this.DirectionIndex_;
            set
            {
                this.DirectionIndex_ = value;
                RaisePropertyChanged(() => this.DirectionIndex);
            }
        }

        // 開始位置
        public string StartPosition_;
        public string StartPosition
        {
            get => this.StartPosition_;
            set
            {
                // Each keystroke stores the raw text in StartPosition_ and a clamped copy in
                // preStartPosition; the raw text may stay out of range until focus leaves, and
                // Writetestdata sends the clamped copy.
                if (CheckInputRange(value, ref this.StartPosition_, ref this.preStartPosition, StartdistanceMIN, StartdistanceMAX))
                {
                    this.RaisePropertyChanged(() => this.StartPosition);
                }
            }
        }

        // 開始位置_度
        public string StartPositiondeg_ = BLANK;
        public string StartPositiondeg
        {
            get => this.StartPositiondeg_;
            set
            {
                this.StartPositiondeg_ = value;
                RaisePropertyChanged(() => this.StartPositiondeg);
            }
        }

        // 戻り位置
        public string preStartPosition;

        // mm/deg
        public string UnitConvertdegmm_ = BLANK;
        /// <summary>
        /// Unit label set once by UnitSet; UnitConvertdegmmsec gets the same label with "/s"
        /// appended.
        /// </summary>
        public string UnitConvertdegmm
        {
            get => this.UnitConvertdegmm_;
            set
            {
                this.UnitConvertdegmm_ = value;
                RaisePropertyChanged(() => this.UnitConvertdegmm);
            }
        }

        // mm/deg_sec
        public string UnitConvertdegmmsec_ = BLANK;
        public string UnitConvertdegmmsec
        {
            get => this.UnitConvertdegmmsec_;
            set
            {
                this.UnitConvertdegmmsec_ = value;
                RaisePropertyChanged(() => this.UnitConvertdegmmsec);
            }
        }


        // 移動速度_設定値
        public string StartMoveSpeed_;
        public string StartMoveSpeed
        {
            get => this.StartMoveSpeed_;
            set
            {
                // Speeds share the same pattern: raw text kept, clamped copy in preStartMoveSpeed,
                // int range checked on focus loss.
                if (CheckInputRange(value, ref this.StartMoveSpeed_, ref this.preStartMoveSpeed, StartMovementSpeedMIN, StartMovementSpeedMAX))
                {
                    this.RaisePropertyChanged(() => this.StartMoveSpeed);
                }
            }
        }

        // 移動速度_設定値_度
        public string StartMoveSpeeddeg_ = BLANK;
        public string StartMoveSpeeddeg
        {
            get => this.StartMoveSpeeddeg_;
            set
            {
                this.StartMoveSpeeddeg_ = value;
                RaisePropertyChanged(() => this.StartMoveSpeeddeg);
            }
        }


        // 戻り移動速度
        public string preStartMoveSpeed;

        // 長さ
        public string MoveValue_;
        public string MoveValue
        {
            get => this.MoveValue_;
            set
            {
                if (CheckInputRange(value, ref this.MoveValue_, ref this.preMoveValue, distanceTextMIN, distanceMAX))
                {
                    this.RaisePropertyChanged(() => this.MoveValue);
                }
            }
        }

        // 長さ_度
        public string MoveValuedeg_ = BLANK;
        public string MoveValuedeg
        {
            get => this.MoveValuedeg_;
            set
            {
                this.MoveValuedeg_ = value;
                RaisePropertyChanged(() => this.MoveValuedeg);
            }
        }

        // 戻り長さ
        public string preMoveValue;

        // 試験速度
        public string SpeedValue_;
        public string SpeedValue
        {
            get => this.SpeedValue_;
            set
            {
                if (CheckInputRange(value, ref this.SpeedValue_, ref this.preSpeedValue, speedMIN, speedMAX))
                {
                    this.RaisePropertyChanged(() => this.SpeedValue);
                }
            }
        }

        // 試験速度_度
        public string SpeedValuedeg_ = BLANK;
        public string SpeedValuedeg
        {
            get => this.SpeedValuedeg_;
            set
            {
                this.SpeedValuedeg_ = value;
                RaisePropertyChanged(() => this.SpeedValuedeg);
            }
        }

        // 戻り試験速度
        public string preSpeedValue;

        // 停止時間
        public string Stoptime_;
        public string Stoptime
        {
            get => this.Stoptime_;
            set
            {
                // Passes f3 so the clamped copy keeps three decimals, matching what Writetestdata
                // expects when it strips the point.
                if (CheckInputRange(value, ref this.Stoptime_, ref this.preStoptime, stoptimeMIN, stoptimeMAX, F3))
                {
                    this.RaisePropertyChanged(() => this.Stoptime);
                }
            }
        }

        // 戻り停止時間
        public string preStoptime;

        // 加速時間
        public string Acctime_;
        public string Acctime
        {
            get => this.Acctime_;
            set
            {
                // f1 keeps one decimal in the clamped copy; Writetestdata strips the point to send
                // tenths.
                if (CheckInputRange(value, ref this.Acctime_, ref this.preAcctime, AccDecTimeMIN, AccDecTimeMAX, F1))
                {
                    this.RaisePropertyChanged(() => this.Acctime);
                }
            }
        }

        // 戻り加速時間
        public string preAcctime;

        // 減速時間
        public string Dectime_;
        public string Dectime
        {
            get => this.Dectime_;
            set
            {
                if (CheckInputRange(value, ref this.Dectime_, ref this.preDectime, AccDecTimeMIN, AccDecTimeMAX, F1))
                {
                    this.RaisePropertyChanged(() => this.Dectime);
                }
            }
        }

        // 戻り減速時間
        public string preDectime;

        // S字加減速時間１
        public string StimeOne_;
        public string StimeOne
        {
            get => this.StimeOne_;
            set
            {
                // Both S-curve times use the one-decimal format and are sent as tenths to R 358 by
                // Writetestdata.
                if (CheckInputRange(value, ref this.StimeOne_, ref this.preStimeOne, StimeMIN, StimeMAX, F1))
                {
                    this.RaisePropertyChanged(() => this.StimeOne);
                }
            }
        }

        // 戻りS字加速度
        public string preStimeOne;

        // S字加減速時間２
        public string StimeTwo_;
        public string StimeTwo
        {
            get => this.StimeTwo_;
            set
            {
                if (CheckInputRange(value, ref this.StimeTwo_, ref this.preStimeTwo, StimeMIN, StimeMAX, F1))
                {
                    this.RaisePropertyChanged(() => this.StimeTwo);
                }
            }
        }

        // 戻りS字減速度
        public string preStimeTwo;

        // Net S字選択
        public string[] NetSelScurveitem { get; set; }
        public int NetSelScurveIndex_;
        /// <summary>
        /// Selects the network S-curve address 1646 + index * 20 that Writetestdata also writes
        /// when SimultaneousSetChecked is true; index 2 gives 1686.
        /// </summary>
        public int NetSelScurveIndex
        {
            get => this.NetSelScurveIndex_;
            set
            {
                this.NetSelScurveIndex_ = value;
                RaisePropertyChanged(() => this.NetSelScurveIndex);
            }
        }

        // Net S字同時設定
        public bool SimultaneousSetChecked_ = true;
        /// <summary>
        /// When true, Writetestdata copies the S-curve time 1 value to the selected network S-curve
        /// address as well.
        /// </summary>
        public bool SimultaneousSetChecked
        {
            get => this.SimultaneousSetChecked_;
            set
            {
                this.SimultaneousSetChecked_ = value;
                RaisePropertyChanged(() => this.SimultaneousSetChecked);
            }
        }

        // 往復運転
        public bool IsCheckCycleStop_ = false;
        /// <summary>
        /// Chooses the label StartPostionTest puts on the left button; StopTestOperation then reads
        /// that label to decide which stop to send.
        /// </summary>
        public bool IsCheckCycleStop
        {
            get => this.IsCheckCycleStop_;
            set
            {
                this.IsCheckCycleStop_ = value;
                RaisePropertyChanged(() => this.IsCheckCycleStop);
            }
        }

        // 確認・調整画面に遷移するタブのインデックス
        private int TabIndex_;
        /// <summary>
        /// Adjust sets this to 1 after computing the filter candidates.
        /// </summary>
        public int TabIndex
        {
            get => this.TabIndex_;
            set
            {
                this.TabIndex_ = value;
                RaisePropertyChanged(() => this.TabIndex);
            }
        }

        // 往復回数
        public string MoveCount_ = ZERO_STR;
        /// <summary>
        /// Sent to TestRunCountNum by StartPostionTest.
        /// </summary>
        public string MoveCount
        {
            get => this.MoveCount_;
            set
            {
                if (CheckInputRange(value, ref this.MoveCount_, ref this.preMoveCount, MoveCountMIN, MoveCountMAX))
                {
                    this.RaisePropertyChanged(() => this.MoveCount);
                }
            }
        }

        // 戻り往復回数
        public string preMoveCount = ZERO_STR;

        // ボタンの状態表示
        public string StatusText_ = "";
        public string StatusText
        {
            get => this.StatusText_;
            set
            {
                this.StatusText_ = value;
                RaisePropertyChanged(() => this.StatusText);
            }
        }

        // ボタンの文字列
        public string LeftButton_ = START;
        /// <summary>
        /// The text doubles as state: StopTestOperation compares it with CYCLE_STOP, and
        /// Update_Status resets it to START when the run stops or an alarm appears.
        /// </summary>
        public string LeftButton
        {
            get => this.LeftButton_;
            set
            {
                this.LeftButton_ = value;
                RaisePropertyChanged(() => this.LeftButton);
            }
        }

        public string RightButton_ = CLOSE;
        /// <summary>
        /// CloseandForceStop compares this text with CLOSE to choose between closing the window and
        /// forcing a stop.
        /// </summary>
        public string RightButton
        {
            get => this.RightButton_;
            set
            {
                this.RightButton_ = value;
                RaisePropertyChanged(() => this.RightButton);
            }
        }
        public bool AdjustEnable_ = false;
        /// <summary>
        /// Enabled by WatchStop only after a non-realtime run; StartPostionTest disables it.
        /// </summary>
        public bool AdjustEnable
        {
            get => this.AdjustEnable_;
            set
            {
                this.AdjustEnable_ = value;
                RaisePropertyChanged(() => this.AdjustEnable);
            }
        }
        public bool Step1Enable_ = true;
        /// <summary>
        /// Step flags: StartPostionTest clears Step2 and either Step3 (non-realtime) or Step1
        /// (realtime); Adjust enables Step2 and Step3; WatchStop and link loss enable Step1.
        /// </summary>
        public bool Step1Enable
        {
            get => this.Step1Enable_;
            set
            {
                this.Step1Enable_ = value;
                RaisePropertyChanged(() => this.Step1Enable);
            }
        }
        public bool Step2Enable_ = false;
        public bool Step2Enable
        {
            get => this.Step2Enable_;
            set
            {
                this.Step2Enable_ = value;
                RaisePropertyChanged(() => this.Step2Enable);
            }
        }
        public bool Step3Enable_ = false;
        public bool Step3Enable
        {
            get => this.Step3Enable_;
            set
            {
                this.Step3Enable_ = value;
                RaisePropertyChanged(() => this.Step3Enable);
            }
        }


        StopMode preStopflag;
        StopMode stopflag_ = StopMode.Nothing;
        /// <summary>
        /// Each assignment shifts the old value into preStopflag, so assigning Nothing twice in a
        /// row clears both.
        /// </summary>
        StopMode Stopflag
        {
            get => this.stopflag_;
            set
            {
                this.preStopflag = this.stopflag_;
                this.stopflag_ = value;
            }
        }
        /// <summary>
        /// Codes written to word 901; StartPostionTest writes ForceStop before TestRun, and
        /// StopTestOperation sends CycleStop or DecelerationStop.
        /// </summary>
        public enum SelfOperation { ForceStop = 0, TestRun = 5, CycleStop = 998, DecelerationStop = 999,}
        /// <summary>
        /// Values read from word 902; IsRunningFromDevice treats only Run as running, and
        /// Update_Status handles Stop and MidwayStop the same way.
        /// </summary>
        public enum SelfStatus { NotExecute = 0, Run = 1,  Stop = 2, MidwayStop = 11, }
        public enum StartPosSelect { Invalid = 0, ABS = 1, INC = 2, }
        public enum StopMode { DecelerationStop, CycleStop, ForceStop, Nothing, }

        private int timeIndex_ = 0;
        public int TimeIndex
        {
            get => this.timeIndex_;
            set
            {
                // Keeps the right edge of the window fixed: with currentPosition 1000, old width
                // 500 and new width 200, the edge 1500 gives a new left position of 1300.
                if (positionCalcStop == false)
                {
                    double pos = currentPosition + double.Parse(Timeswitch[timeIndex_]);
                    newPosition = pos - double.Parse(Timeswitch[value]);
                    currentPosition = newPosition;
                }
                this.timeIndex_ = value;
                OscPosDrawRequest = true;
                RaisePropertyChanged(() => this.TimeIndex);
            }
        }
        public string[] Timeswitch { get; set; }
        public string[] Filteritem_ { get; set; }
        /// <summary>
        /// Filled by Adjust with each candidate constant formatted f2; FilterIndex and WriteData
        /// parse the selected entry back to a number.
        /// </summary>
        public string[] Filteritem
        {
            get => this.Filteritem_;
            set
            {
                this.Filteritem_ = value;
                RaisePropertyChanged(() => this.Filteritem);
            }
        }
        private int FilterIndex_ = 0;
        public int FilterIndex
        {
            get => this.FilterIndex_;
            set
            {
                this.FilterIndex_ = value;

                // Requires ans to have been filled by Adjust; the offsets are rounded up to one
                // decimal, so a deviation of 3.21 gives 3.3.
                double[] item = ans[value];
                step = 0;
                highoffset = Math.Ceiling(item[1]*10) /10;
                lowoffset = Math.Ceiling(item[2]*10) /10;
                double max = lowoffset;
                if(highoffset > lowoffset)
                {
                    max = highoffset;
                }
                // The larger offset is raised to at least 10 so the slider always spans a usable
                // range.
                if(max < 10)
                {
                    max = 10;
                }
                // The top slider position stays at or under 300: for max 200, step is (300 - 200)
                // / 30 = 3.33 and 200 + 30 * 3.33 = 300; for max 100, step is 100 / 30 and the top
                // is 200.
                if(max*2 > 300)
                {
                    step = (300 - max) / 30;
                }
                else
                {
                    step = max / 30;
                }
                // Picks the first slider position whose offset added to the base exceeds 5, capped
                // at 30: with step 0.667, position 7 gives 4.67 and position 8 gives 5.33, so the
                // slider starts at 8.
                int cnt = 0;
                for (; cnt < 30; cnt++)
                {
                    if (cnt * step > 5) { break; }
                }
                // Recomputes the filter coefficients from the selected constant; these are the th1
                // and th2 that UpdateLPF uses for its recomputation.
                double LPF = double.Parse(Filteritem[value]);
                th1 = Math.Exp(-(interval / LPF));
                th2 = 1 - th1;

                // Setting the slider recomputes TorquePlus and TorqueMinus and starts UpdateLPF,
                // so the band is rebuilt on every filter change.
                SliderValue = cnt;
                RaisePropertyChanged(() => this.FilterIndex);
            }
        }
        public double SliderMin { get; set; }
        public DoubleCollection SliderTicks { get; set; }
        private double SliderValue_ = 0;
        public double SliderValue
        {
            get => this.SliderValue_;
            set
            {
                this.SliderValue_ = value;
                // Band offsets grow linearly with the slider; the TorquePlus and TorqueMinus
                // setters then cap each at 300.
                TorquePlus = (highoffset + (SliderValue * step)).ToString(F1);
                TorqueMinus = (lowoffset + (SliderValue * step)).ToString(F1);
                UpdateLPF();
                RaisePropertyChanged(() => this.SliderValue);
            }
        }
        public string TorquePlus_ = string.Empty;
        public string TorquePlus
        {
            get => this.TorquePlus_;
            set
            {
                // Any value above 300 is replaced by "300"; double.Parse throws on text that is
                // not a number.
                if (double.Parse(value) > 300)
                {
                    value = 300.ToString();
                }
                this.TorquePlus_ = value;
                RaisePropertyChanged(() => this.TorquePlus);
            }
        }
        public string TorqueMinus_ = string.Empty;
        public string TorqueMinus
        {
            get => this.TorqueMinus_;
            set
            {
                if (double.Parse(value) > 300)
                {
                    value = 300.ToString();
                }
                this.TorqueMinus_ = value;
                RaisePropertyChanged(() => this.TorqueMinus);
            }
        }
        public string TorqueCorrection_ = string.Empty;
        public string TorqueCorrection
        {
            get => this.TorqueCorrection_;
            set
            {
                // Clamped to -100..100; UpdateLPF and WriteData read it as a percentage, so 12.5
                // means a factor of 1.125.
                if (double.Parse(value) > 100)
                {
                    value = 100.ToString();
                }
                else if(double.Parse(value) < -100)
                {
                    value = (-100).ToString();
                }
                this.TorqueCorrection_ = value;
                RaisePropertyChanged(() => this.TorqueCorrection);
            }
        }


        /// <summary>
        /// Scratch value used by TimeIndex; it is written back into currentPosition straight away.
        /// </summary>
        public double newPosition = double.NaN;

        public ICommand LostFocusStartPositionCommand
        {
            get
            {
                // Each command is created on first access and reused afterwards; the lost-focus
                // commands all delegate to the matching LostFocus method.
                if (this.LostFocusStartPositionCommand_ == null)
                {
                    this.LostFocusStartPositionCommand_ = new DelegateCommand(this.LostFocusStartPosition);
                }
                return this.LostFocusStartPositionCommand_;
            }
        }
        private DelegateCommand LostFocusStartPositionCommand_;
        public ICommand LostFocusStartMoveSpeedCommand
        {
            get
            {
                if (this.LostFocusStartMoveSpeedCommand_ == null)
                {
                    this.LostFocusStartMoveSpeedCommand_ = new DelegateCommand(this.LostFocusStartMoveSpeed);
                }
                return this.LostFocusStartMoveSpeedCommand_;
            }
        }
        private DelegateCommand LostFocusStartMoveSpeedCommand_;
        public ICommand LostFocusMoveValueCommand
        {
            get
            {
                if (this.LostFocusMoveValueCommand_ == null)
                {
                    this.LostFocusMoveValueCommand_ = new DelegateCommand(this.LostFocusMoveValue);
                }
                return this.LostFocusMoveValueCommand_;
            }
        }
        private DelegateCommand LostFocusMoveValueCommand_;
        public ICommand LostFocusSpeedValueCommand
        {
            get
            {
                if (this.LostFocusSpeedValueCommand_ == null)
                {
                    this.LostFocusSpeedValueCommand_ = new DelegateCommand(this.LostFocusSpeedValue);
                }
                return this.LostFocusSpeedValueCommand_;
            }
        }
        private DelegateCommand LostFocusSpeedValueCommand_;
        public ICommand LostFocusStoptimeCommand
        {
            get
            {
                if (this.LostFocusStoptimeCommand_ == null)
                {
                    this.LostFocusStoptimeCommand_ = new DelegateCommand(this.LostFocusStoptime);
                }
                return this.LostFocusStoptimeCommand_;
            }
        }
        private DelegateCommand LostFocusStoptimeCommand_;
        public ICommand LostFocusAcctimeCommand
        {
            get
            {
                if (this.LostFocusAcctimeCommand_ == null)
                {
                    this.LostFocusAcctimeCommand_ = new DelegateCommand(this.LostFocusAcctime);
                }
                return this.LostFocusAcctimeCommand_;
            }
        }
        private DelegateCommand LostFocusAcctimeCommand_;
        public ICommand LostFocusDectimeCommand
        {
            get
            {
                if (this.LostFocusDectimeCommand_ == null)
                {
                    this.LostFocusDectimeCommand_ = new DelegateCommand(this.LostFocusDectime);
                }
                return this.LostFocusDectimeCommand_;
            }
        }
        private DelegateCommand LostFocusDectimeCommand_;

        public ICommand LostFocusStimeOneCommand
        {
            get
            {
                if (this.LostFocusStimeOneCommand_ == null)
                {
                    this.LostFocusStimeOneCommand_ = new DelegateCommand(this.LostFocusStimeOne);
                }
                return this.LostFocusStimeOneCommand_;
            }
        }
        private DelegateCommand LostFocusStimeOneCommand_;
        public ICommand LostFocusStimeTwoCommand
        {
            get
            {
                if (this.LostFocusStimeTwoCommand_ == null)
                {
                    this.LostFocusStimeTwoCommand_ = new DelegateCommand(this.LostFocusStimeTwo);
                }
                return this.LostFocusStimeTwoCommand_;
            }
        }
        private DelegateCommand LostFocusStimeTwoCommand_;
        public ICommand LostFocusMoveCountCommand
        {
            get
            {
                if (this.LostFocusMoveCountCommand_ == null)
                {
                    this.LostFocusMoveCountCommand_ = new DelegateCommand(this.LostFocusMoveCount);
                }
                return this.LostFocusMoveCountCommand_;
            }
        }
        private DelegateCommand LostFocusMoveCountCommand_;

        public ICommand ButtonStartCommand
        {
            get
            {
                if (this.ButtonStartCommand_ == null)
                {
                    // Start runs a non-realtime capture (flag false), while ButtonTestCommand runs
                    // TestStart with flag true.
                    this.ButtonStartCommand_ = new DelegateCommand(this.Start);
                }
                return this.ButtonStartCommand_;
            }
        }
        private DelegateCommand ButtonStartCommand_;
        public ICommand ButtonCloseXCommand
        {
            get
            {
                if (this.ButtonCloseXCommand_ == null)
                {
                    // Bound to the right button, whose text decides whether this closes the window
                    // or forces a stop.
                    this.ButtonCloseXCommand_ = new DelegateCommand(this.CloseandForceStop);
                }
                return this.ButtonCloseXCommand_;
            }
        }
        private DelegateCommand ButtonCloseXCommand_;
        public ICommand ButtonAdjustCommand
        {
            get
            {
                if (this.ButtonAdjustCommand_ == null)
                {
                    // Adjust either offers to clear stored values when nothing has been captured
                    // or computes the correction and filter candidates.
                    this.ButtonAdjustCommand_ = new DelegateCommand(this.Adjust);
                }
                return this.ButtonAdjustCommand_;
            }
        }
        private DelegateCommand ButtonAdjustCommand_;
        public ICommand ButtonTestCommand
        {
            get
            {
                if (this.ButtonTestCommand_ == null)
                {
                    this.ButtonTestCommand_ = new DelegateCommand(this.TestStart);
                }
                return this.ButtonTestCommand_;
            }
        }
        private DelegateCommand ButtonTestCommand_;
        public ICommand ButtonSendCommand
        {
            get
            {
                if (this.ButtonSendCommand_ == null)
                {
                    // Send asks for confirmation and writes the current band settings to the block
                    // at R 380.
                    this.ButtonSendCommand_ = new DelegateCommand(this.Send);
                }
                return this.ButtonSendCommand_;
            }
        }
        private DelegateCommand ButtonSendCommand_;
        #endregion
        #endregion


        #region 初期処理 / 終了処理
        /// <summary>
        /// Single shared instance; CreateInstance builds it on demand and DestroyInstance
        /// uninitializes it and clears this field.
        /// </summary>
        public static ObdeLorCollisionStopViewModel Instance = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ObdeLorCollisionStopViewModel()
        {
            // デバイス通信設定
            this.usb = Usb.GetUsbObjet();

            // 各欄の候補を設定
            SELSelectitem = LanguageXmlSettings.getValue(WIZARDSEL_SELECT).Split(SPLIT);
            // The candidate lists come from language settings, so their lengths set the valid
            // range of each bound index.
            StartPositem = LanguageXmlSettings.getValue(P604_1_CANDIDATE).Split(SPLIT);
            Directionitem = LanguageXmlSettings.getValue(P604_2_CANDIDATE).Split(SPLIT);
            NetSelScurveitem = LanguageXmlSettings.getValue(SMT_NET_SEL_SCURVE_COMBO).Split(SPLIT);
            // Drops everything up to and including the first '|', removes the seconds text and
            // splits the rest; a value shaped "label|1s|2s" with "s" as the seconds text gives
            // ["1", "2"].
            Timeswitch = WIZARD_MEASUREMENTTIME_COMBO.Substring(WIZARD_MEASUREMENTTIME_COMBO.IndexOf(SPLIT)+1).Replace(SEC,BLANK).Split(SPLIT);

            // 初期値を取得

            int[] value = new int[14];
            // 堅牢性試験で使う選択
            usb.ReadLongData(RDevicetype, TestRunRAMTopNum, 7, value);
            // Unpacks the first test word: 1000211 gives start-position mode 1, direction 1,
            // selection 2, and a stop time of 1000211 / 1000 = 1000 (integer division) divided by
            // 1000.0, shown as "1.000". The later assignments go through the range-checking
            // setters, so the pre copies are filled too.
            this.SELSelectIndex = (value[0] % 1000) / 100;
            this.StartPosIndex = (value[0] % 10) ;
            this.DirectionIndex = (value[0] % 100) / 10;
            // 停止時間
            Stoptime = (value[0] / 1000 / StimeMAX).ToString(F3);
            // 開始位置
            StartPosition = value[1].ToString(); 
            // 長さ
            MoveValue = value[2].ToString(); 
            // 試験速度
            SpeedValue = value[3].ToString(); 
            // 移動速度
            StartMoveSpeed = value[4].ToString(); 
            // 加速時間
            Acctime = ((double)value[5]/10).ToString(F1); 
            // 減速時間
            Dectime = ((double)value[6] / 10).ToString(F1); 

            // S字パターンの値をもってくる
            usb.ReadLongData(RDevicetype, SshapeRAMTopNum, 2, value);
            // S時間2
            StimeTwo = ((double)value[0] / 10).ToString(F1);
            // S時間1
            StimeOne = ((double)value[1] / 10).ToString(F1);

            // Two longs in tenths; for example 3000 and -3000 give plusmax 300.0 and minusmax
            // -300.0 for the band caps in UpdateLPF.
            usb.ReadLongData(DDevicetype, C009num, 2, value);
            plusmax = (double)value[0] / 10;
            minusmax = (double)value[1] / 10;
            // 往復回数
            MoveCount = MoveCountDEF;
            // スライダーの目盛り
            SliderTicks = new DoubleCollection(Enumerable.Range(0, 30).Select(i => (double)i));

            // Picks the unit label shown next to the converted position and speed fields.
            MotorType = DeviceSelector.Instance.GetSettingMotorClassificationKey();
            if (MotorType == LINER)
            {
                UnitSet(MM);
            }
            else
            {
                UnitSet(DEG);
            }

            // Makes the first chart update draw only placeholder points.
            oscclear = true;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void OnInitialize(object parameter)
        {
            // Loads the oscilloscope settings, with a file named "default" plus the same extension
            // in the same folder as the fallback, then builds the capture conditions from them.
            string path = MakeSettingFilePath();
            this.OscData = OscilloscopeReader.LoadSettingsFile(path, Path.Combine(Path.GetDirectoryName(path), "default" + Path.GetExtension(path)));
            OscConditionIni();
        }

        /// <summary>
        /// ウィンドウを閉じる前の確認処理
        /// </summary>
        /// <returns>閉じてよいかどうか</returns>
        protected override bool OnClosing()
        {
            // Closing is refused while a capture task exists or while the mode switch is running.
            if (IsMeasuring)
            {
                MessageBox.Show(CANT_CLOSE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if (SoftResetRun)
            {
                MessageBox.Show(CANT_CLOSE2, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            List<int[]> diff;
            try
            {
                // Compares the six longs at R 380 and R 5380; a read failure closes the window
                // without prompting.
                diff = CheckROMRAMdiff();
            }
            catch
            {
                DestroyInstance();
                return true;
            }
            if (diff != null)
            {
                // Yes copies the R 5380 values into R 380, No restores R 5380 from R 380, and
                // Cancel keeps the window open; a write failure also keeps it open.
                MessageBoxResult result = MessageBox.Show(WIZARD_COLLISION_CONFIRMATION_MESSAGE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.Yes || result == MessageBoxResult.No)
                {
                    try
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            WriteLongDatas(diff, true);
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            WriteLongDatas(diff, false);
                        }
                    }
                    catch
                    {
                        MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // The singleton is released only on paths that allow the close.
            DestroyInstance();
            return true;
        }

        public static ObdeLorCollisionStopViewModel CreateInstance()
        {
            if (Instance == null)
            {
                // Later calls return the same instance until DestroyInstance clears it.
                Instance = new ObdeLorCollisionStopViewModel();
            }
            return Instance;
        }
        public static void DestroyInstance()
        {
            if (Instance != null)
            {
                // Calls OnUninitialize on the existing instance before dropping it; a call with no
                // instance only resets the field.
                Instance.OnUninitialize(null);
            }
            Instance = null;
        }

        /// <summary>
        /// {プロパティ}Setで独自処理するプロパティのプロパティ値を入力値の範囲をチェックして、必要に応じて制限する関数
        /// </summary>
        /// <param name="value">セッターの引数</param>
        /// <param name="hiding">隠し変数</param>
        /// <param name="pre">制限する値</param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns>入力可能かどうか</returns>
        private bool CheckInputRange(string value, ref string hiding, ref string pre, double min, double max, string fx = F0)
        {
            // Stores the raw text and, when it parses, a copy clamped into [min, max] and
            // formatted with fx: Acctime "123456" keeps the raw text and sets preAcctime to
            // "99999.9". Text that does not parse leaves pre unchanged, and the method still
            // returns true so the field updates.
            if (value.Length > maxLength)
            {
                //値の入力を許可しない
                return false;
            }
            hiding = value;
            if (double.TryParse(value, out double args))
            {
                if (args > max)
                {
                    pre = max.ToString(fx);
                }
                else if (args < min)
                {
                    pre = min.ToString(fx);
                }
                else
                {
                    pre = args.ToString(fx);
                }
            }
            return true;
        }

        /// <summary>
        /// 始動位置から往復回数のLostFocusの処理をまとめたもの
        /// </summary>
        /// <param name="prop">LostFocusを捉えたプロパティ値</param>
        /// <param name="pre">戻り値用の変数</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <returns>プロパティ値</returns>
        string CheckLostFocusRangeInt(string prop, string pre, int min, int max)
        {
            // Reverts to the last clamped copy when the text is not an int or is out of range:
            // StartMoveSpeed "3000000000" fails int.TryParse, and CheckInputRange had set the copy
            // to "2000000000", so that value is shown.
            if (!int.TryParse(prop, out int value))
            {
                prop = pre;
            }
            else if (value < min || value > max)
            {
                prop = pre;
            }
            else
            {
                prop = value.ToString();
            }
            return prop;
        }

        /// <summary>
        /// 試験時間から往復回数のLostFocusの処理をまとめたもの
        /// </summary>
        /// <param name="prop">LostFocusを捉えたプロパティ値</param>
        /// <param name="pre">戻り値用の変数</param>
        /// <param name="min">最小値</param>
        /// <param name="max">最大値</param>
        /// <returns>プロパティ値</returns>
        string CheckLostFocusRangeDouble(string prop, string pre, double min, double max, string fx)
        {
            // Like the int check but reformats a valid value with fx, so Stoptime "1.5" becomes
            // "1.500".
            if (!double.TryParse(prop, out double value))
            {
                prop = pre;
            }
            else if (value < min || value > max)
            {
                prop = pre;
            }
            else
            {
                prop = value.ToString(fx);
            }
            return prop;
        }


        /// <summary>
        /// StartPosition のLostFocus処理
        /// </summary>
        private void LostFocusStartPosition(){
            // Assigning through the property runs CheckInputRange again, which refreshes
            // preStartPosition from the accepted text.
            this.StartPosition = CheckLostFocusRangeInt(this.StartPosition, this.preStartPosition, StartdistanceMIN, StartdistanceMAX);
        }

        /// <summary>
        /// StartMoveSpeed のLostFocus処理
        /// </summary>
        private void LostFocusStartMoveSpeed()
        {
            this.StartMoveSpeed = CheckLostFocusRangeInt(this.StartMoveSpeed, this.preStartMoveSpeed, StartMovementSpeedMIN, StartMovementSpeedMAX);
        }

        /// <summary>
        /// MoveValue のLostFocus処理
        /// </summary>
        private void LostFocusMoveValue()
        {
            this.MoveValue = CheckLostFocusRangeInt(this.MoveValue, this.preMoveValue, distanceTextMIN, distanceMAX);
        }

        /// <summary>
        /// SpeedValue のLostFocus処理
        /// </summary>
        private void LostFocusSpeedValue()
        {
            this.SpeedValue = CheckLostFocusRangeInt(this.SpeedValue, this.preSpeedValue, speedMIN, speedMAX);
        }

        /// <summary>
        /// Stoptime のLostFocus処理
        /// </summary>
        private void LostFocusStoptime()
        {
            this.Stoptime = CheckLostFocusRangeDouble(this.Stoptime, this.preStoptime, stoptimeMIN, stoptimeMAX, F3);
        }

        /// <summary>
        /// Acctime のLostFocus処理
        /// </summary>
        private void LostFocusAcctime()
        {
            this.Acctime = CheckLostFocusRangeDouble(this.Acctime, this.preAcctime, AccDecTimeMIN, AccDecTimeMAX, F1);
        }

        /// <summary>
        /// Dectime のLostFocus処理
        /// </summary>
        private void LostFocusDectime()
        {
            this.Dectime = CheckLostFocusRangeDouble(this.Dectime, this.preDectime, AccDecTimeMIN, AccDecTimeMAX, F1);
        }

        /// <summary>
        /// StimeOne のLostFocus処理
        /// </summary>
        private void LostFocusStimeOne()
        {
            this.StimeOne = CheckLostFocusRangeDouble(this.StimeOne, this.preStimeOne, StimeMIN, StimeMAX, F1);
        }

        /// <summary>
        /// StimeTwo のLostFocus処理
        /// </summary>
        private void LostFocusStimeTwo()
        {
            this.StimeTwo = CheckLostFocusRangeDouble(this.StimeTwo, this.preStimeTwo, StimeMIN, StimeMAX, F1);
        }

        /// <summary>
        /// MoveCount のLostFocus処理
        /// </summary>
        private void LostFocusMoveCount()
        {
            // Uses the double check with f0, so fractional counts within 0..99 are rounded to
            // whole numbers.
            this.MoveCount = CheckLostFocusRangeDouble(this.MoveCount, this.preMoveCount, MoveCountMIN, MoveCountMAX, F0);
        }

        /// <summary>
        /// 開始ボタンをクリックしたときの処理
        /// 堅牢性試験機能を動作させる
        /// </summary>
        private void Start()
        {
            // StartMeasuring is async void, so this returns at the first await and any later error
            // shows up only as a message box.
            StartMeasuring(false);
        }

        private void TestStart()
        {
            StartMeasuring(true);
        }

        /// <summary>
        /// 閉じるorX ボタンをクリックしたときの処理
        /// ウィンドウを閉じる
        /// </summary>
        private void CloseandForceStop()
        {
            // The right button shows CLOSE whenever no run is active; any other text means a run
            // is in progress and this forces it to stop and ends the capture.
            if (RightButton == CLOSE)
            {
                base.CloseView();
                return;
            }
            // Stopflag must be set before the stop is sent so that Update_Status shows the
            // forced-stop text once the device reports stopped.
            Stopflag = StopMode.ForceStop;
            ForceStopExecute();
            WatchStop();
        }

        //1ボタンをクリックしたときの処理
        private void Adjust()
        {
            // With no captured torque samples this only offers to clear the stored values, and
            // only when word 600 (the code AbnormalStopCaption shows) is 440, 441, 3562 or 3563; a
            // read failure returns quietly.
            if(TorqueList.Count == 0)
            {
                try
                {
                    int write = usb.ReadWordData(DDevicetype, 600);
                    if (write != 440 && write != 441 && write != 3562 && write != 3563)
                    {
                        return;
                    }
                }
                catch
                {
                    return;
                }
                MessageBoxResult result = MessageBox.Show(WIZARD_COLLISION_CLEAR_MESSAGE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.YesNo,MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        WriteClearDatas();
                    }
                    catch
                    {
                        MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                return;
            }
            // Searches the scale s that minimizes sum((Theory * s - Torque)^2), keyed by k with s
            // = (k + 1000) / 1000; with Inertia 0 the search is skipped and the correction stays
            // 0.
            Dictionary<int, double> dic = new Dictionary<int, double>();
            int min = 0;
            if (Inertia != 0)
            {
                double sum = 0;
                for (int i = 0; i < TheoryList.Count; i++)
                {
                    sum += Math.Pow(TheoryList[i] - TorqueList[i], 2);
                }
                // Coarse pass: keys -1000 to 1000 in steps of 100, that is s from 0.0 to 2.0 in
                // steps of 0.1.
                for (int i = 0; i < 21; i++)
                {
                    double s = i * 0.1;
                    sum = 0;
                    for (int j = 0; j < TheoryList.Count; j++)
                    {
                        sum += Math.Pow(TheoryList[j] * s - TorqueList[j], 2);
                    }
                    dic.Add(i * 100 - 1000, sum);
                }
                double pmin = dic.Values.Min();
                // Ties go to the first key added with the minimum sum.
                KeyValuePair<int, double> minEntry = dic.FirstOrDefault(c => c.Value == pmin);
                min = minEntry.Key;
                // Medium pass: keys within 100 of the best in steps of 10; ContainsKey skips keys
                // already evaluated so Add never sees a duplicate.
                for (int i = 0; i < 21; i++)
                {
                    if (!dic.ContainsKey(i * 10 + min - 100))
                    {
                        double s = (double)(i * 10 + min - 100 + 1000) / StimeMAX;
                        sum = 0;
                        for (int j = 0; j < TheoryList.Count; j++)
                        {
                            sum += Math.Pow(TheoryList[j] * s - TorqueList[j], 2);
                        }
                        dic.Add(i * 10 + min - 100, sum);
                    }
                }
                pmin = dic.Values.Min();
                minEntry = dic.FirstOrDefault(c => c.Value == pmin);
                min = minEntry.Key;
                // Fine pass: keys within 10 of the best in steps of 1; with a best key of 125 the
                // correction becomes 12.5, a scale of 1.125.
                for (int i = 0; i <= 20; i++)
                {
                    if (!dic.ContainsKey(i + min - 10))
                    {
                        double s = (double)(i + min - 10 + 1000) / StimeMAX;
                        sum = 0;
                        for (int j = 0; j < TheoryList.Count; j++)
                        {
                            sum += Math.Pow(TheoryList[j] * s - TorqueList[j], 2);
                        }
                        dic.Add(i + min - 10, sum);
                    }
                }
                pmin = dic.Values.Min();
                minEntry = dic.FirstOrDefault(c => c.Value == pmin);
                min = minEntry.Key;
            }
            TorqueCorrection = ((double)min / 10).ToString(F1);

            // Each value is used as the time constant in exp(-interval / value), so a larger value
            // gives a smoother, slower filter.
            double[] frequency = { 0.5, 1.0, 2.0, 3.0, 5.0, 8.0, 10.0, 20.0, 30.0, 50.0, 80.0, 99.99 };
            ans.Clear();
            for (int i = 0; i < frequency.Length; i++)
            {
                double cutoffFrequency = frequency[i];
                List<double> resultTheory = new List<double>();
                List<double> resultTorque = new List<double>();
                double t = Math.Exp(-(interval / cutoffFrequency));
                double p = 1 - t;
                // Both filters are seeded with their own first sample so the output starts without
                // a step from zero; TheoryList[0] throws when the list is empty.
                double prev = TheoryList[0];
                for (int j = 0; j < TheoryList.Count; j++)
                {
                    prev = prev * t + TheoryList[j] * p;
                    // The filtered theoretical value is scaled by the fitted factor, for example 1
                    // + 125 / 1000 = 1.125.
                    resultTheory.Add(prev * (1 + (double)min / StimeMAX));
                }
                prev = TorqueList[0];
                for (int j = 0; j < TorqueList.Count; j++)
                {
                    prev = prev * t + TorqueList[j] * p;
                    resultTorque.Add(prev);
                }
                // pos tracks the largest torque-minus-theory difference and neg the smallest; a
                // sample that raises pos is not compared against neg.
                double pos = int.MinValue;
                double neg = int.MaxValue;
                for (int j = 0; j < resultTheory.Count; j++)
                {
                    if (resultTorque[j] - resultTheory[j] > pos)
                    {
                        pos = resultTorque[j] - resultTheory[j];
                        continue;
                    }
                    if (resultTorque[j] - resultTheory[j] < neg)
                    {
                        neg = resultTorque[j] - resultTheory[j];
                    }
                }
                // The negative deviation is stored as a positive number so FilterIndex can treat
                // both offsets alike.
                double[] this_ans = { cutoffFrequency, pos, -neg };
                ans.Add(this_ans);
            }
            List<string> list = new List<string>();
            // Defaults to the last candidate whose average offset exceeds 10, or to the first when
            // none does.
            int defaultFilterIndex = 0;
            for (int i = 0; i < ans.Count; i++)
            {
                list.Add(ans[i][0].ToString(F2));
                if ((ans[i][1] + ans[i][2])/2 > 10)
                {
                    defaultFilterIndex = i;
                }
            }
            // Filteritem must be set before FilterIndex, because the FilterIndex setter parses
            // Filteritem[value].
            Filteritem = list.ToArray();
            FilterIndex = defaultFilterIndex;
            Step2Enable = true;
            Step3Enable = true;
            TabIndex = 1;
        }


        /// <summary>
        /// async void: it waits while UpdateOscData holds LockUpdate, so a rebuild never overlaps a
        /// chart read done under that lock.
        /// </summary>
        private async void UpdateLPF()
        {
            while (LockUpdate)
            {
                await Task.Delay(10);
            }
            OscPosDrawRequest = false;
            // In realtime the band lists come from the device in VMTimerEvent, so only the write
            // to the device happens.
            if (!Realtime)
            {
                double LPFTheory = 0;
                double LPFTorque = 0;
                LPFPlusList.Clear();
                LPFTorqueList.Clear();
                LPFMinusList.Clear();
                MarginPlusList.Clear();
                MarginMinusList.Clear();
                double pMax = double.Parse(TorquePlus);
                double mMax = double.Parse(TorqueMinus);
                Ymax = 0;
                subYmax = 0;
                // The correction percentage becomes a factor: 12.5 gives 1.125.
                double c = 1 + (double.Parse(TorqueCorrection) / 100);
                for (int i = 0; i < TheoryList.Count; i++)
                {
                    // Each pass restarts both filters from 0 with the current th1 and th2, unlike
                    // the seeded filters in Adjust.
                    LPFTheory = LPFTheory * th1 + TheoryList[i] * th2;
                    LPFTorque = LPFTorque * th1 + TorqueList[i] * th2;
                    double jj = LPFTheory * c;
                    double p = jj + pMax;
                    double m = jj - mMax;
                    // The plus band is capped at plusmax and the minus band floored at minusmax;
                    // for plusmax 300 and a computed plus value of 320, 300 is stored.
                    if (plusmax < p)
                    {
                        p = plusmax;
                    }
                    if (minusmax > m)
                    {
                        m = minusmax;
                    }
                    LPFPlusList.Add(p);
                    LPFMinusList.Add(m);
                    LPFTorqueList.Add(LPFTorque);
                    // Ymax takes the band first, then the filtered torque, as a candidate for the
                    // chart's axis maximum.
                    if (Ymax < p)
                    {
                        Ymax = p;
                    }
                    else if (Ymax < -m)
                    {
                        Ymax = -m;
                    }
                    if (Ymax < LPFTorque)
                    {
                        Ymax = LPFTorque;
                    }
                    else if (Ymax < -LPFTorque)
                    {
                        Ymax = -LPFTorque;
                    }
                    // Margins are distances to the band: plus band minus torque and torque minus
                    // minus band, both positive while the torque stays inside.
                    p -= LPFTorque;
                    m = LPFTorque - m;
                    MarginPlusList.Add(p);
                    MarginMinusList.Add(m);
                    if (subYmax < p)
                    {
                        subYmax = p;
                    }
                    if (subYmax < m)
                    {
                        subYmax = m;
                    }
                }
            }
            // Writes the current settings to R 5380 without showing errors, so every slider or
            // filter change reaches the device immediately.
            WriteData(false, false);

            OscPosDrawRequest = true;
        }

        private void Send()
        {
            // The write happens only when the device is present and the user confirms with OK;
            // Cancel is the default button.
            if (usb.CheckDevice())
            {
                MessageBoxResult result = MessageBox.Show(WIZARD_COLLISION_WRITE_PARA, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
                if (result == MessageBoxResult.OK)
                {
                    WriteData(true, true);
                }
            }
            else
            {
                MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns null when all six pairs match; otherwise returns every pair, not only the
        /// differing ones, so WriteLongDatas can write the whole block at once.
        /// </summary>
        private List<int[]> CheckROMRAMdiff()
        {
            int chk = 6;
            int[] Rom = new int[chk];
            int[] Ram = new int[chk];
            usb.ReadLongData(RDevicetype, 380, chk, Rom);
            usb.ReadLongData(RDevicetype, 5380, chk, Ram);
            for(int i = 0; i < chk; i++)
            {
                if(Rom[i] != Ram[i])
                {
                    List<int[]> address = new List<int[]>();
                    for (int j = 0; j < chk; j++)
                    {
                        // Each entry is { R 380 address, R 5380 address, value at 380, value at
                        // 5380 }; addresses step by 2 per long, so entry 1 is { 382, 5382, ... }.
                        int[] ad = new int[] { 380 + j * 2, 5380 + j * 2, Rom[j], Ram[j] };
                        address.Add(ad);
                    }
                    return address;
                }
            }
            return null;
        }

        private void WriteLongDatas(List<int[]> Rdev, bool ToROM = false)
        {
            try
            {
                int[] data1 = new int[6];
                if (ToROM)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        // ToROM copies the 5380 values into 380; otherwise the 380 values are
                        // written back into 5380. Rdev must hold six entries in address order.
                        data1[i] = Rdev[i][3];
                    }
                    usb.WriteLongData(RDevicetype, Rdev[0][0], data1.Length, data1);
                }
                else
                {
                    for (int i = 0; i < 6; i++)
                    {
                        data1[i] = Rdev[i][2];
                    }
                    usb.WriteLongData(RDevicetype, Rdev[0][1], data1.Length, data1);
                }
            }
            catch
            {
                throw;
            }
        }

        private void WriteClearDatas()
        {
            try
            {
                // Clears the three band values and the next long and sets both filter entries to
                // 50, the value WriteData sends for a filter entry of "0.50".
                int[] data1 = new int[6] { 0, 0, 0, 0, 50, 50 };
                usb.WriteLongData(RDevicetype, 5380, data1.Length, data1);
            }
            catch
            {
                throw;
            }
        }

        private void WriteData(bool ToROM = false, bool message = false)
        {
            try
            {
                // Layout: TorquePlus, TorqueMinus and TorqueCorrection in tenths, the current
                // value at R 5386 passed through unchanged, then the selected filter constant in
                // hundredths twice; "12.3" becomes 123 and "0.50" becomes 50.
                int[] data1 = new int[6] { (int)(double.Parse(TorquePlus) * 10), (int)(double.Parse(TorqueMinus) * 10), (int)(double.Parse(TorqueCorrection) * 10), usb.ReadLongData(RDevicetype, 5386), (int)(double.Parse(Filteritem[FilterIndex]) * 100) , (int)(double.Parse(Filteritem[FilterIndex]) * 100) };
                if (ToROM)
                {
                    usb.WriteLongData(RDevicetype, 380, data1.Length, data1);
                }
                else
                {
                    usb.WriteLongData(RDevicetype, 5380, data1.Length, data1);
                }
            }
            catch
            {
                // With message false, as in UpdateLPF, a failed write is silently ignored.
                if (message)
                {
                    MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion


        #region 波形観測
        /// <summary>
        /// 波形取込みを開始する
        /// </summary>
        private async void StartMeasuring(bool flag)
        {
            try
            {
                // Value 1 in word 224 requires a confirmed switch to maintenance mode before the
                // run; any other value goes straight on.
                switch (usb.ReadWordData(DDevicetype, 224))
                {
                    case 1:
                        if (MessageBox.Show(WIZARD_COLLISION_SWITCH_MAINTENANCEMODE_MESSAGE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                        {
                            int state = usb.ReadWordData(DDevicetype, 979);

                            // A value of 1 in word 979 refuses the switch and shows the
                            // network-initialization message.
                            if (state == 1)
                            {
                                MessageBox.Show(WIZARD_COLLISION_CANT_SWITCH_COMMUNICATIONMODE_MESSAGE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            // Set before the switch so OnClosing refuses to close while the link
                            // is being reopened.
                            SoftResetRun = true;

                            ChangeNetWorkMode(false);
                            await Task.Delay(1000);
                            int openCnt = 0, cnt = 0;
                            // Up to 100 attempts 10 ms apart; each successful ReOpenDevice
                            // increments openCnt and the loop ends at the twelfth success, since
                            // openCnt must already exceed 10. Failures and exceptions just count
                            // as attempts.
                            while (cnt < 100)
                            {
                                try
                                {
                                    if (usb.ReOpenDevice())
                                    {
                                            if (openCnt > 10)
                                            {
                                                break;
                                            }
                                            openCnt++;
                                        
                                    }
                                }
                                catch { }
                                await Task.Delay(10);
                                cnt++;
                            }
                            state = usb.ReadWordData(DDevicetype, 979);
                        }
                        else
                        {
                            return;
                        }
                        break;
                    case 2:
                        break;
                }
            }
            catch
            {
                // Any device error during the check or the switch resets the flag and aborts the
                // run.
                SoftResetRun = false;
                MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            SoftResetRun = false;
            // Must be set before StartTestOperation, because ConfirmMeasurementCondition and
            // VMTimerEvent read it to choose channels and processing.
            Realtime = flag;
            if (flag)
            {
                try
                {
                    // A realtime run needs the current band and filter settings in R 5380 before
                    // it starts; this is the same layout WriteData uses.
                    int[] data1 = new int[6] { (int)(double.Parse(TorquePlus) * 10), (int)(double.Parse(TorqueMinus) * 10), (int)(double.Parse(TorqueCorrection) * 10), usb.ReadLongData(RDevicetype, 5386), (int)(double.Parse(Filteritem[FilterIndex]) * 100), (int)(double.Parse(Filteritem[FilterIndex]) * 100) };
                    usb.WriteLongData(RDevicetype, 5380, data1.Length, data1);
                }
                catch
                {
                    MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            // The communication indicator is turned on only when the run actually started.
            if (StartTestOperation())
            {
                CommunicationToDeviceOn();
            }
        }
        private void ChangeNetWorkMode(bool tonet)
        {
            if (tonet)
            {
                // True writes 4, false writes 5; StartMeasuring uses only false.
                usb.WriteLongData(DDevicetype, TuningLvDevicenum, 4);
            }
            else
            {
                usb.WriteLongData(DDevicetype, TuningLvDevicenum, 5);
            }
        }
        /// <summary>
        /// 波形観測で使用する設定ファイルまでの相対パスを組み立てる
        /// </summary>
        /// <returns>作製した設定ファイルのパス</returns>
        private static string MakeSettingFilePath()
        {
            // The file name depends on the driver series and motor classification, and the folder
            // on the data version.
            GlobalVariableSet global = GlobalVariableSet.Instance;
            string productCode = global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
            string serialNo = global.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey);

            string oscName = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, productCode, ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.GUI_Oscilloscope, serialNo);
            return Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()), oscName);
        }

        /// <summary>
        /// 波形取込みの条件を時期化する
        /// </summary>
        private void OscConditionIni()
        {
            this.condition_ = new MeasurementConditionViewItem();
            // The channel list must be cleared before Initialize fills it.
            this.condition_.ChannelList.Clear();    //初期化前にリストをクリアしなければならない

            this.condition_.ConnectingDevice = Connection;
            this.condition_.UnitProvider = ProvideCommonUnit();
            this.condition_.Initialize(this.OscData);
            // 取込み条件を設定する
            WindowSettings.Oscilloscope.MeasurementCondition oscCondition = this.OscData.Condition;
            // Copies storage time, empty interval and wait coefficient into the service condition,
            // then applies the channel setup.
            InitializeMeasurementCondition(oscCondition, this.condition_);
            if (TheoryList == null)
            {
                DataResolution = this.Measurement.DataResolution.Value * (0.001);
            }
        }

        /// <summary>
        /// デバイス情報から単位系情報クラスを組み立て、返す。
        /// </summary>
        /// <returns>デバイス情報から組み立てた単位系情報クラス。</returns>
        private UnitProvider ProvideCommonUnit()
        {
            // Built from the current Connection, the same one the capture task uses.
            return MeasurementConditionViewItem.ProvideCommonUnit(Connection);
        }

        /// <summary>
        /// 電子ギア情報ウィザードの動作を開始する
        /// </summary>
        private bool StartTestOperation()
        {
            // Pressing start while the device reports a run (word 902 = 1) acts as a stop button:
            // it stops the run and the capture and returns false.
            try
            {
                if (usb.IsOpen)
                {
                    if (IsRunningFromDevice())
                    {
                        StopTestOperation();
                        WatchStop();
                        return false;
                    }

                    return StartPostionTest();
                }
            }
            catch { }
            // Reached when the link is closed or any call throws; the error is shown and nothing
            // starts.
            MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        private bool StartPostionTest()
        {
            // A failed HCP check re-enables the settings and aborts before any write.
            if (CheckHcp() == false)
            {
                this.SettingEnable = true;
                return false;
            }
            string messsage = MESSAGE_POSITION_CHECK_STARTING;
            if (Realtime)
            {
                messsage = WIZARD_COLLISION_CHECKSTARTING_MESSAGE;
            }
            // Inertia address per selection: index 2 reads R 5582. A zero adds a warning prefix to
            // the confirmation; cancelling either prompt aborts.
            Inertia = usb.ReadLongData(RDevicetype, 5462 + SELSelectIndex * 60);
            MessageBoxResult result;
            if (Inertia == 0)
            {
                result = MessageBox.Show(NOT_SET_INERTIA + messsage, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
                if (result != MessageBoxResult.OK)
                {
                    this.SettingEnable = true;
                    return false;
                }

            }
            else
            {
                result = MessageBox.Show(messsage, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            }
            if (result == MessageBoxResult.OK)
            {
                // Locks the steps that would change data mid-run: non-realtime also locks step 3
                // and realtime locks step 1.
                AdjustEnable = false;
                Step2Enable = false;
                if (!Realtime)
                {
                    Step3Enable = false;
                }
                else
                {
                    Step1Enable = false;
                }

                Ymax = 0;
                subYmax = 0;

                // 現在の入力欄の値を取得して反映させる。
                Writetestdata();
                // Held true until the run command is sent so an alarm shown during startup does
                // not stop the capture that WatchStart just began.
                AlmIgnoreflag = true;
                WatchStart();
                // The word at D 2002 holds float bits; reinterpreting the int bytes as a single
                // gives Tsp without numeric conversion.
                int value = usb.ReadLongData(DDevicetype, 2002);
                byte[] binary = BitConverter.GetBytes(value);
                Tsp = BitConverter.ToSingle(binary, 0); // convert single

                value = usb.ReadLongData(DDevicetype, 3110);
                binary = BitConverter.GetBytes(value);
                Nm2prc1 = (BitConverter.ToSingle(binary, 0) / 10f); // convert single

                // The R 5320 value is a decimal exponent: a stored inertia of 500 with exponent 2
                // becomes 5.00.
                value = usb.ReadLongData(RDevicetype, 5320);
                Inertia = Inertia * Math.Pow(0.1, value) ;
                // Non-realtime runs use a fixed time constant of 0.5 for the live filter;
                // FilterIndex replaces it only after Adjust.
                if (!Realtime)
                {
                    double Cof = 0.5;
                    th1 = Math.Exp(-(interval / Cof));
                    th2 = 1 - th1;
                }
                zenkaiti = 0;
                TheoryList.Clear();
                TorqueList.Clear();
                //必要な自己診断用制御を追加
                usb.StartSelfDiagnosisMode("D900", -1);
                usb.WriteWordData(DDevicetype, ObdeLorFlagNum, 1);
                usb.WriteWordData(DDevicetype, TestRunTimeOutNum, 5000);
                usb.WriteLongData(DDevicetype, TestRunCountNum, int.Parse(this.MoveCount));
                if (IsCheckCycleStop)
                {
                    LeftButton = CYCLE_STOP;
                }
                else
                {
                    LeftButton = DECELERATION_STOP;
                }
                RightButton = FORCE_STOP;

                //書き込んだ情報を元にコマンド送信
                System.Threading.Thread.Sleep(10);
                // The run command is sent only when word 900 reads 1: writing ForceStop before
                // TestRun clears any earlier operation, and X bit 4 is set afterwards.
                if (usb.ReadWordData(DDevicetype, SelfModeChangeNum) == 1)
                {
                    usb.WriteWordData(DDevicetype, SelfModeOperationNum, (int)SelfOperation.ForceStop);
                    usb.WriteWordData(DDevicetype, SelfModeOperationNum, (int)SelfOperation.TestRun);
                    usb.WriteBitData(XDevicetype, 4, true);
                }
                System.Threading.Thread.Sleep(100);
                AlmIgnoreflag = false;
                return true;
            }

            this.SettingEnable = true;
            return false;
        }

        private void Writetestdata()
        {
            // Each field is overwritten with its clamped copy first, so the packed values match
            // what the user sees.
            Stoptime = preStoptime;
            StartPosition = preStartPosition;
            MoveValue = preMoveValue;
            SpeedValue = preSpeedValue;
            StartMoveSpeed = preStartMoveSpeed;
            Acctime = preAcctime;
            Dectime = preDectime;
            StimeTwo = preStimeTwo;
            StimeOne = preStimeOne;
            // First word packs stop time, selection, direction and mode: "1.000", 2, 1, 1 give
            // 1000 * 1000 + 200 + 10 + 1 = 1000211. Removing the point from other fields turns
            // "500.0" into 5000; each index must be 0..9 to fit its digit.
            int[] data = new int[7] { int.Parse(this.Stoptime.Replace(DOT,BLANK)) * 1000 + SELSelectIndex * 100 + DirectionIndex * 10 + StartPosIndex, int.Parse(this.StartPosition.Replace(DOT, BLANK)), int.Parse(this.MoveValue.Replace(DOT, BLANK)), int.Parse(this.SpeedValue.Replace(DOT, BLANK)), int.Parse(this.StartMoveSpeed.Replace(DOT, BLANK)), int.Parse(this.Acctime.Replace(DOT, BLANK)), int.Parse(this.Dectime.Replace(DOT, BLANK)) };
            // 堅牢性試験で使う選択
            usb.WriteLongData(RDevicetype, 1208, data.Length, data);
            data[0] = int.Parse(this.StimeTwo.Replace(DOT, BLANK));
            data[1] = int.Parse(this.StimeOne.Replace(DOT, BLANK));
            // Reuses the array: data[0] is S-curve time 2 and data[1] S-curve time 1, the order
            // the constructor reads from R 5358.
            usb.WriteLongData(RDevicetype, 358, 2, data);
            if (SimultaneousSetChecked)
            {
                // Writes only S-curve time 1 to the selected network S-curve address.
                usb.WriteLongData(RDevicetype, 1646 + NetSelScurveIndex * 20, data[1]);
            }

        }

        /// <summary>
        /// 停止ボタンをクリックしたときの処理
        /// 動作中のテストモードを停止する
        /// </summary>
        private void StopTestOperation()
        {
            // The first press under cycle stop sends 998 and relabels the button, so a second
            // press sends the deceleration stop 999.
            if (LeftButton == CYCLE_STOP)
            {
                Stopflag = StopMode.CycleStop;
                CycleStop();
                LeftButton = DECELERATION_STOP;
            }
            else
            {
                Stopflag = StopMode.DecelerationStop;
                DecelerationStop();
            }
        }

        public void DecelerationStop()
        {
            usb.WriteWordData(DDevicetype, SelfModeOperationNum, 999);
        }

        public void CycleStop()
        {
            usb.WriteWordData(DDevicetype, SelfModeOperationNum, 998);
        }

        private void ForceStopExecute()
        {
            usb.WriteWordData(DDevicetype, SelfModeOperationNum, (int)SelfOperation.ForceStop);
        }

        /// <summary>
        /// 自己診断モードの状態を取得する
        /// </summary>
        /// <returns>稼働中か否か</returns>
        private bool IsRunningFromDevice()
        {
            if (usb.IsOpen)
            {
                try
                {
                    // Only 1 counts as running; a read error waits 100 ms and reports not running.
                    return (usb.ReadWordData(DDevicetype, SelfModeStatusNum) == 1) ? true : false;
                }
                catch
                {
                    System.Threading.Thread.Sleep(100);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #region WATCH 波形取り込み

        /// <summary>
        /// 擬似波形観測の開始を受け付ける
        /// </summary>
        private void WatchStart()
        {
            // Starts the capture before the settings are locked, and sets oscclear so the first
            // redraw is blank.
            StartMeasuringMove();
            this.SettingEnable = false;
            oscclear = true;
        }


        /// <summary>
        /// 擬似波形観測の停止を受け付ける
        /// </summary>
        private void WatchStop()
        {
            // The X bit is cleared on a best-effort basis; the capture stops and the settings
            // unlock regardless, and adjustment is offered only after a non-realtime run.
            try
            {
                usb.WriteBitData(XDevicetype, 4, false);
            }
            catch { }
            StopMeasuring();
            this.SettingEnable = true;
            Step1Enable = true;
            if (!Realtime)
            {
                AdjustEnable = true;
            }
        }

        /// <summary>
        /// 波形取り込み開始
        /// </summary>
        private void StartMeasuringMove()
        {
            // TheoryList gets a new instance, while TorqueList is cleared in StartPostionTest; the
            // drawn lists are emptied here.
            TheoryList = new List<double>();
            LPFPlusList.Clear();
            LPFTorqueList.Clear();
            LPFMinusList.Clear();
            MarginPlusList.Clear();
            MarginMinusList.Clear();
            MeasuringIODataList = new MultiIODataList();
            // Eight IO data lists; VMTimerEvent adds IO channel j to list j, so IO samples with
            // more than eight channels would overrun.
            for (int i = 0; i < 8; i++)
            {
                MeasuringIODataList.Add(new MultiIOData());
            }
            // 現在の取込み条件を確認する
            this.ConfirmMeasurementCondition(this.condition_);
            // 取り込んだデータ用の変数の初期化を行う
            this.InitializeMeasuringData();

            // 最大保存可能サイズを計算し、格納するキューの作成を行う
            int infinitySize = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).Condition.CalculateInfinityStorableSize();
            // The queues are created after InitializeMeasuringData has nulled them, so the order
            // of these calls matters.
            this.outputDataSize_ = infinitySize + 1;
            this.graphDataQueue_ = new GraphDataQueue(this.outputDataSize_, true);
            this.graphIODataQueue_ = new GraphIODataQueue(this.outputDataSize_, true);

            // グラフデータ保存用のインスタンスを生成しておく
            this.graphData_ = new GraphData();
            this.graphIOData_ = new GraphIOData();

            // ステータスプロバイダの作成
            this.statusProvider_ = new StatusProvider(this.Connection);
            // A ServiceException leaves the status provider null, and InitializeMeasuringTask then
            // skips the status memory lists.
            try
            {
                this.statusProvider_.Initialize();
            }
            catch (ServiceException)
            {
                this.statusProvider_ = null;
            }

            // Stops and detaches any earlier task before a new one is created, so no handlers stay
            // attached twice.
            StopMeasuring();
            OnMeasuringStopped(null, null);

            this.measuringTask_ = this.InitializeMeasuringTask();
            // Assigning twice sets both Stopflag and preStopflag to Nothing.
            Stopflag = StopMode.Nothing;
            Stopflag = StopMode.Nothing;
            // Both resolution values are refreshed here because ConfirmMeasurementCondition may
            // have changed the channel setup.
            DataResolution = this.Measurement.DataResolution.Value * (0.001);
            interval = Measurement.DataResolution.Value;
            preTh = 0;
            preTr = 0;
            Ymax = 0;
            this.measuringTask_.Start(); 
            // Blocks the calling thread about 200 ms after starting the task.
            for (int i = 0; i < 20; i++)
            {
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// 取込み条件の設定
        /// </summary>
        /// <param name="initCondition">現在のウィンドウ設定</param>
        /// <param name="item">設定項目種の取り纏め</param>
        private void InitializeMeasurementCondition(WindowSettings.Oscilloscope.MeasurementCondition initCondition,
            MeasurementConditionViewItem item){
            // The oscilloscope service condition is shared per Connection, so these values affect
            // every task created from it.
            MeasurementCondition oscCondition = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).Condition;
            oscCondition.MaxStorageTime = initCondition.MaxStorageTime;
            oscCondition.EmptyInterval = initCondition.EmptyInterval;
            oscCondition.WaitIntervalCoefficient = initCondition.WaitIntervalCoefficient;
            this.ConfirmMeasurementCondition(item);
        }

        /// <summary>
        /// 波形取込み用のタスクを生成する
        /// </summary>
        /// <returns>タスクのインスタンス</returns>
        private IOscilloscope InitializeMeasuringTask()
        {
            // All five events are hooked here; OnMeasuringStopped and OnMeasuringError unhook the
            // same five.
            IOscilloscope measuringTask = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).CreateTask(0, 0);
            measuringTask.ConnectionError += new ConnectionErrorEventHandler(OnConnectionError);
            measuringTask.DataRecieved += new DataRecievedEventHandler(OnDataRecieved);
            measuringTask.IODataRecieved += new DataRecievedEventHandler(OnIODataRecieved);
            measuringTask.OscilloError += new OscilloErrorEventHandler(OnMeasuringError);
            measuringTask.TaskStopped += new TaskStoppedEventHandler(OnMeasuringStopped);
            IProvideUnitService unitService = ServiceFactory.Instance.GetService<IProvideUnitService>(Connection);
            measuringTask.UnitMemory = unitService.CreateUnitMemory();
            if (this.statusProvider_ != null)
            {
                measuringTask.DeviceStatusMemoryList = this.statusProvider_.CreateDeviceMemoryList();
                measuringTask.AlarmStatusMemoryList = this.statusProvider_.CreateAlarmMemoryList();
                measuringTask.EncoderStatusMemoryList = this.statusProvider_.CreateEncoderMemoryList();
                measuringTask.MotorStatusMemoryList = this.statusProvider_.CreateMotorMemoryList();
                measuringTask.DeviceSupportMemory = this.statusProvider_.CreateDeviceSupportMemory();
                measuringTask.AlarmSupportMemory = this.statusProvider_.CreateAlarmSupportMemory();
                measuringTask.EncoderSupportMemory = this.statusProvider_.CreateEncoderSupportMemory();
                measuringTask.MotorSupportMemory = this.statusProvider_.CreateMotorSupportMemory();
            }
            return measuringTask;
        }

        /// <summary>
        /// 取込み条件の確認
        /// </summary>
        /// <param name="conditionItem">チャネル設定と共通設定の取り纏め</param>
        private void ConfirmMeasurementCondition(MeasurementConditionViewItem conditionItem){
            // Rebuilds the service's channel list from scratch: resolution, measuring time and
            // infinite mode come from the common settings, then one channel condition per entry in
            // ChannelList.
            MeasurementCondition oscCondition = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).Condition;
            MeasurementSettingViewItem commonItem = conditionItem.Measurement;
            //データ分解能(ms),データ分解能(デバイス値)
            oscCondition.DataResolution = commonItem.DataResolution.Value;
            oscCondition.DeviceDataResolution = commonItem.DataResolution.DeviceValue;
            //取込時間
            oscCondition.MeasuringTime = commonItem.MeasurementTime.Value;
            //無制限測定設定
            oscCondition.IsInfinityMeasuring = !(commonItem.IsLimitedMeasurementTime);

            oscCondition.ClearChannelCondition();

            for (int i = 0; i < conditionItem.ChannelList.Count; i++)
            {
                MeasuringTargetViewItem target = conditionItem.ChannelList[i].ActualMeasuringTarget;
                // Channels 0..2 are forced onto the one-word target with full scale 32767, and
                // their device number depends on the run type; later channels keep their
                // configured target.
                if (i < 3)
                {
                    target = conditionItem.ChannelList[i].MeasuringTargetList[SearchIndex(conditionItem.ChannelList[i].MeasuringTargetList, WorddeviceId)];
                    target.DeviceValue = 32767;
                    // Realtime runs read device numbers 16232, 16236 and 16234, non-realtime runs
                    // 11752, 11753 and 11756, as labelled in the cases.
                    if (Realtime)
                    {
                        switch (i)
                        {
                            case 0://速度フィードバック
                                target.DeviceNoValue = 16232;
                                break;
                            case 1://現在位置フィードバック後
                                target.DeviceNoValue = 16236;
                                break;
                            case 2://速度指令値
                                target.DeviceNoValue = 16234;
                                break;
                        }
                    }
                    else
                    {
                        switch (i)
                        {
                            case 0:// フィードバック位置偏差
                                target.DeviceNoValue = 11752;
                                break;
                            case 1:// 推定外乱
                                target.DeviceNoValue = 11753;
                                break;
                            case 2:// 速度フィードバック
                                target.DeviceNoValue = 11756;
                                break;
                        }
                    }
                    // The chosen target is also written back to the view item so the displayed
                    // device number and full scale match what is captured.
                    conditionItem.ChannelList[i].MeasuringTarget = target;
                    conditionItem.ChannelList[i].ActualMeasuringTarget.DeviceNo = target.DeviceNoValue.ToString();
                    conditionItem.ChannelList[i].ActualMeasuringTarget.DisplayMaxValueText = target.DeviceValue.ToString();
                }
                ChannelMeasurmentCondition channelCondition = new ChannelMeasurmentCondition();
                //チャネル
                channelCondition.IsValid = conditionItem.ChannelList[i].IsValid;
                //測定対象
                channelCondition.DeviceAddress = target.DeviceAddress;
                //フルスケール
                channelCondition.MaxValue = target.DeviceValue;
                //ワード属性
                channelCondition.IsWordAccess = target.IsWordAccess;
                oscCondition.AddChannelCondition(channelCondition);
            }

            this.IOsettingToDdata();
        }
        /// <summary>
        /// Returns 0 when no target has the id, so the first target in the list is used.
        /// </summary>
        private int SearchIndex(List<MeasuringTargetViewItem> item, int id)
        {
            for (int i = 0; i < item.Count; i++)
            {
                if (item[i].Id == id)
                {
                    return i;
                }
            }
            return 0;
        }

        private void IOsettingToDdata()
        {
            MeasurementCondition oscCondition = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).Condition;
            // 外部入出力設定
            oscCondition.IOchdevice.Clear();
            // Channel 3's device address without its first character is read as hex: "X1A" gives
            // 26. Then 160 is added, zeros pad the list to the length of selectedIndexCh, and one
            // extra zero follows; a length of 4 gives [26, 160, 0, 0, 0].
            oscCondition.IOchdevice.Add(Convert.ToInt32(ChannelList[3].MeasuringTarget.Target.DeviceAddress.Substring(1), 16));
            oscCondition.IOchdevice.Add(160);
            while (oscCondition.IOchdevice.Count != (ChannelList[3].selectedIndexCh.Length))
            {
                oscCondition.IOchdevice.Add(0);
            }
            oscCondition.IOchdevice.Add(0);
        }


        /// <summary>
        /// 波形取込みデータの初期化
        /// </summary>
        private void InitializeMeasuringData()
        {
            // Nulls the queues and graph buffer; StartMeasuringMove creates new ones afterwards.
            this.recievedDataSize_ = 0;
            this.graphDataQueue_ = null;
            this.graphIODataQueue_ = null;

            this.graphData_ = null;
        }

        //非常停止のチェックをいれる
        bool CheckHcp()
        {
            // Runs only with the HCP box checked in ABS mode; bit 3 (mask 8) of word 207 must be
            // set, so 0x0C passes and 0x04 blocks the run.
            if (IsCheckedHCP && StartPosIndex == (int)StartPosSelect.ABS)
            {
                int value = usb.ReadWordData(DDevicetype, 207);
                int bi = 1 << 3;
                int hcp_flg = value & bi;
                if (hcp_flg == 0)
                {
                    ShowErrorMessage("WizardCheckCantRunBecauseHCPOff");
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 初期化処理
        /// </summary>
        private void UnitSet(string unit)
        {
            // The speed label is the unit with "/s" appended.
            UnitConvertdegmm = unit;
            UnitConvertdegmmsec = unit + "/s";
        }
        #endregion
        #endregion
        /// <summary>
        /// Refreshes status on every call, then moves queued samples into the lists while
        /// capturing; returns early when either queue is empty.
        /// </summary>
        public void VMTimerEvent()
        {
            Update_Status();

            // 擬似波形の更新
            if (IsMeasuring)
            {
                // Takes the smaller of the two queue counts so waveform and IO samples are
                // dequeued in pairs.
                int length = graphDataQueue_.DataCount;
                if (length > graphIODataQueue_.DataCount)
                {
                    length = graphIODataQueue_.DataCount;
                }
                if (length == 0)
                {
                    return;
                }
                try
                {
                    double[] data;

                    if (!Realtime)
                    {
                        double value;
                        for (int i = 0; i < length; i++)
                        {
                            data = graphDataQueue_.Dequeue().ChannelDataList;
                            // Channel 0 holds the 32-bit value combined in ConvertToGraphData; its
                            // bits are read as a float.
                            float t = BitConverter.ToSingle(BitConverter.GetBytes((int)data[0]), 0);
                            // Differencing consecutive samples: previous 10.0 and current 10.4
                            // give 0.4, which is then divided by Tsp and by 2 and multiplied by
                            // Inertia and Nm2prc1.
                            value = t - zenkaiti;
                            zenkaiti = t;
                            value /= Tsp;
                            value /= 2;
                            value *= Inertia;
                            value *= Nm2prc1;
                            TheoryList.Add(value);
                            preTh = preTh * th1 + value * th2;
                            // The plotted theoretical value is truncated toward zero to one
                            // decimal: 3.27 gives 3.2 and -3.27 gives -3.2.
                            LPFPlusList.Add((int)(preTh * 10) / 10.0);
                            if (Ymax < preTh)
                            {
                                Ymax = preTh;
                            }
                            else if (Ymax < -preTh)
                            {
                                Ymax = -preTh;
                            }
                            // Channel 2 divided by 10 is the measured torque.
                            value = (data[2] / 10);
                            TorqueList.Add(value);
                            preTr = preTr * th1 + value * th2;
                            LPFTorqueList.Add(preTr);
                            if (Ymax < preTr)
                            {
                                Ymax = preTr;
                            }
                            else if (Ymax < -preTr)
                            {
                                Ymax = -preTr;
                            }
                        }
                    }
                    else
                    {
                        // In realtime the device sends the plus band, the torque and the minus
                        // band on channels 0..2, all in tenths, so every value is divided by 10
                        // and margins are computed directly.
                        double p, m;
                        for (int i = 0; i < length; i++)
                        {
                            data = graphDataQueue_.Dequeue().ChannelDataList;
                            for (int j = 0; j < data.Length; j++)
                            {
                                data[j] /= 10;
                            }
                            TheoryList.Add(data[0]);
                            LPFPlusList.Add(data[0]);
                            LPFTorqueList.Add(data[1]);
                            LPFMinusList.Add(data[2]);
                            if (Ymax < data[0])
                            {
                                Ymax = data[0];
                            }
                            else if (Ymax < -data[2])
                            {
                                Ymax = -data[2];
                            }
                            p = data[0] - data[1];
                            m = data[1] - data[2];
                            MarginPlusList.Add(p);
                            MarginMinusList.Add(m);
                            if (subYmax < p)
                            {
                                subYmax = p;
                            }
                            if (subYmax < m)
                            {
                                subYmax = m;
                            }
                        }
                    }

                    // IO samples are appended per channel; a failure here or above is swallowed
                    // and the next call continues.
                    for (int i = 0; i < length; i++)
                    {
                        data = graphIODataQueue_.Dequeue().ChannelDataList;
                        for (int j = 0; j < data.Length; j++)
                        {
                            MeasuringIODataList[j].Add(data[j]);
                        }
                    }
                }
                catch { }

                // A closed link ends the capture state and unlocks the settings.
                if (!this.usb.IsOpen)
                {
                    //最後にいろいろな表示を変える。
                    this.CommunicationToDeviceOff();
                    SettingEnable = true;
                    Step1Enable = true;
                }
            }
        }

        #region イベントハンドラ
        private void OnDataRecieved(object sender, DataRecievedEventArgs e)
        {
            MeasurementData receivedData = e.RecievedData;
            ConvertToGraphData(this.graphData_, receivedData);
            // The count stops at outputDataSize_.
            if (this.recievedDataSize_ < this.outputDataSize_)
            {
                this.recievedDataSize_++;
            }
            // The same graphData_ buffer is filled and enqueued on every event.
            this.graphDataQueue_.Enqueue(this.graphData_);
        }

        private void OnIODataRecieved(object sender, DataRecievedEventArgs e)
        {
            MeasurementIOData receivedData = e.RecievedIOData;
            ConvertToGraphData(this.graphIOData_, receivedData);

            this.graphIODataQueue_.Enqueue(this.graphIOData_);
        }

        /// <summary>
        /// 波形取込みの停止
        /// </summary>
        private void OnMeasuringError(object sender, OscilloErrorEventArgs e)
        {
            // On a capture error the task is stopped and fully detached, so IsMeasuring turns
            // false.
            this.StopMeasuring();

            if (this.measuringTask_ == null)
            {
                return;
            }
            this.measuringTask_.ConnectionError -= new ConnectionErrorEventHandler(OnConnectionError);
            this.measuringTask_.DataRecieved -= new DataRecievedEventHandler(OnDataRecieved);
            this.measuringTask_.IODataRecieved -= new DataRecievedEventHandler(OnIODataRecieved);
            this.measuringTask_.OscilloError -= new OscilloErrorEventHandler(OnMeasuringError);
            this.measuringTask_.TaskStopped -= new TaskStoppedEventHandler(OnMeasuringStopped);
            this.measuringTask_ = null;

            //デバイス通信のアイコンを一時停止
            this.CommunicationToDeviceOff();

            try
            {
                // If the device still runs, a stop is sent along with the second timeout message;
                // otherwise only the first is shown.
                if (IsRunningFromDevice())
                {
                    MessageBox.Show(SMT_TIMEOUT_STOP2, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                    StopTestOperation();
                }
                else
                {
                    MessageBox.Show(SMT_TIMEOUT_STOP, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                WatchStop();
                // Busy-waits until the device no longer reports running or the link closes; errors
                // end the wait silently.
                while (IsRunningFromDevice())
                {
                    if (!this.usb.IsOpen) { break; }
                }
            }
            catch { }
        }

        private void OnMeasuringStopped(object sender, TaskStoppedEventArgs e)
        {
            // Also called with nulls from StartMeasuringMove and CheckStopMeasurement to tear down
            // the current task.
            this.StopMeasuring();

            if (this.measuringTask_ == null)
            {
                return;
            }
            this.measuringTask_.ConnectionError -= new ConnectionErrorEventHandler(OnConnectionError);
            this.measuringTask_.DataRecieved -= new DataRecievedEventHandler(OnDataRecieved);
            this.measuringTask_.IODataRecieved -= new DataRecievedEventHandler(OnIODataRecieved);
            this.measuringTask_.OscilloError -= new OscilloErrorEventHandler(OnMeasuringError);
            this.measuringTask_.TaskStopped -= new TaskStoppedEventHandler(OnMeasuringStopped);
            this.measuringTask_ = null;


            //デバイス通信のアイコンを一時停止
            this.CommunicationToDeviceOff();
        }

        private void ConvertToGraphData(GraphData graphData, MeasurementData measurementData)
        {

            short[] receivedData = measurementData.ChannelDataList;
            for (int i = 0; i < receivedData.Length; i++)
            {
                MeasuringTargetViewItem target = ChannelList[i].ActualMeasuringTarget;
                // In non-realtime mode channels 0 and 1 form one 32-bit value: low word 0x0000
                // becomes "0000" after padding, high word 0x3F80 gives "3f80", and "3f800000"
                // parses to 1065353216. Channel 1 is then skipped and no value is written for it.
                if (i == 0 && Realtime == false)
                {
                    string hex = Convert.ToString(receivedData[i], 16);
                    while (hex.Length != 4) { hex = '0' + hex; }
                    hex = Convert.ToString(receivedData[i + 1], 16) + hex;
                    graphData.ChannelDataList[i] = Int32.Parse(hex, NumberStyles.HexNumber);
                    i = i + 1;
                }
                else
                {
                    // Every other channel is scaled by its target's ToGraphValue.
                    graphData.ChannelDataList[i] = target.ToGraphValue(receivedData[i]);
                }
            }
        }

        private void ConvertToGraphData(GraphIOData graphData, MeasurementIOData measurementData)
        {

            short[] receivedData = measurementData.ChannelDataList;
            for (int i = 0; i < receivedData.Length; i++)
            {
                // IO channels are copied unscaled.
                graphData.ChannelDataList[i] = receivedData[i];
            }
        }

        /// <summary>
        /// 擬似波形取込みの停止
        /// </summary>
        private void StopMeasuring()
        {
            if (this.measuringTask_ != null)
            {
                // Does nothing when no task is attached.
                this.measuringTask_.Stop();
            }
        }

        #endregion

        #region pre public

        private void Update_Status()
        {
            try
            {
                if (usb.IsOpen)
                {
                    // Only on the change from closed to open: reads the network mode, the position
                    // scale factors and rebuilds the capture conditions.
                    if (!isPrevUsbOpen_)
                    {
                        Usb.NetworkModes networkMode;
                        if (usb.IsFunctionRestrictionVPH(out networkMode))
                        {
                            if (Usb.NetworkModes.Netmode == networkMode)
                            {
                                Communicatioflag = true;
                            }
                            else
                            {
                                Communicatioflag = false;
                            }
                        }
                        else
                        {
                            Communicatioflag = false;
                        }
                        int move, plus, feed, ippai;
                        double linearScaleResolution;

                        // Factors for the conversion; R 5328 overrides R 5122 as the
                        // per-revolution count unless it is 0.
                        move = usb.ReadLongData(RDevicetype, 5324);          //回転位置補正用分子を取る
                        plus = usb.ReadLongData(RDevicetype, 5326);                    //回転位置補正用分母を取る
                        ippai = usb.ReadLongData(RDevicetype, 5328);
                        if (ippai == 0)
                        {
                            feed = usb.ReadLongData(RDevicetype, 5122);             //1回転選択数を取る
                        }
                        else
                        {
                            feed = ippai;
                        }


                        // Rotary: 360 / feed * plus / move, so feed 3600 with plus and move of 1
                        // gives 0.1 per count and 1000 counts show as "100.00". Linear: scale
                        // resolution / 1000 / feed * plus / move.
                        if (MotorType == "LINER")
                        {
                            linearScaleResolution = usb.ReadLongData(RDevicetype, 5034); //リニアスケール分解能を取る
                            convert = linearScaleResolution / 1000 / feed * plus / move;
                        }
                        else
                        {
                            convert = 360.0 / feed * plus / move; //deg

                        }

                        if (this.Connection != null)
                        {
                            //現在のデバイス状態等から波形取得情報表示用の計算値を取得して
                            OscConditionIni();
                        }
                        usb.UpdateSelfDiagnosisMode();
                    }

                    // The converted texts follow the raw field text, so they change with every
                    // keystroke.
                    StartPositiondeg = InputdataConvertDeg(StartPosition);
                    StartMoveSpeeddeg = InputdataConvertDeg(StartMoveSpeed);
                    MoveValuedeg = InputdataConvertDeg(MoveValue);
                    SpeedValuedeg = InputdataConvertDeg(SpeedValue);

                    // A nonzero word 600 shows as an alarm caption, resets the buttons and stops
                    // the capture unless AlmIgnoreflag is set.
                    string msg = AbnormalStopCaption();
                    if (msg != BLANK)
                    {
                        LeftButton = START;
                        RightButton = CLOSE;
                        StatusText = msg;
                        if (AlmIgnoreflag == false)
                        {
                            CheckStopMeasurement();
                        }
                    }
                    else
                    {
                        int count;
                        count = usb.ReadLongData(DDevicetype, 984);
                        switch ((SelfStatus)usb.ReadLongData(DDevicetype, SelfModeStatusNum))
                        {
                            case SelfStatus.NotExecute:
                                LeftButton = START;
                                RightButton = CLOSE;
                                StatusText = "";

                                break;
                            case SelfStatus.Run:

                                // After a cycle-stop request followed by a second press, Stopflag
                                // is DecelerationStop and preStopflag CycleStop, so the text is
                                // left as it was.
                                if (Stopflag == StopMode.CycleStop)
                                {
                                    StatusText = string.Format(CYCLE_RUNNING, count);
                                }
                                else if (preStopflag == StopMode.CycleStop)
                                {
                                    // 動作中がサイクルストップ (動作回数後にstop) の場合、
                                    // 動作中にサイクルストップ要求を入れた場合に表示が乱れないように処理を追加する
                                }
                                else
                                {
                                    StatusText = string.Format(RUNNING, count);
                                }
                                break;
                            case SelfStatus.Stop:

                            // Stop and MidwayStop share this branch; a stop with no request
                            // recorded (Nothing) shows the deceleration-stop text.
                            case SelfStatus.MidwayStop:

                                LeftButton = START;
                                RightButton = CLOSE;
                                switch (Stopflag)
                                {
                                    case StopMode.DecelerationStop:
                                    case StopMode.Nothing:
                                        StatusText = string.Format(STOP, count);
                                        break;
                                    case StopMode.CycleStop:
                                        StatusText = string.Format(CYCLE_STOPPED, count);
                                        break;
                                    case StopMode.ForceStop:
                                        StatusText = string.Format(FORCE_STOPPED, count);
                                        break;
                                }
                                //波形取得の停止
                                CheckStopMeasurement();
                                break;
                        }
                    }
                    isPrevUsbOpen_ = true;
                }
                else
                {
                    // A closed link resets the stop mode, buttons and step flags and stops the
                    // capture.
                    StatusText = USB_CLOSE;
                    Stopflag = StopMode.Nothing;
                    LeftButton = START; 
                    RightButton = CLOSE;
                    SettingEnable = true;
                    Step1Enable = true;
                    isPrevUsbOpen_ = false;

                    StopMeasuring();

                    //デバイス通信のアイコンを一時停止
                    CommunicationToDeviceOff();
                }
            }
            catch
            {
                // Any device error is handled like a closed link.
                StatusText = USB_CLOSE;
                Stopflag = StopMode.Nothing;
                LeftButton = START;
                RightButton = CLOSE;
                SettingEnable = true;
                Step1Enable = true;
                isPrevUsbOpen_ = false;

                StopMeasuring();

                //デバイス通信のアイコンを一時停止
                CommunicationToDeviceOff();
            }
        }

        /// <summary>
        /// Text that does not parse gives an empty string rather than a converted value.
        /// </summary>
        private string InputdataConvertDeg(string input)
        {
            if (double.TryParse(input, out double value))
            {
                double o = convert * value;//deg
                return o.ToString(F2);
            }
            return BLANK;
        }

        private string AbnormalStopCaption()
        {
            // 0 means no caption; up to 999 the code is three decimal digits (12 gives "AL.012"),
            // above that it is hex with a dot before the last digit (4096 gives "AL.100.0").
            int value = usb.ReadWordData(DDevicetype, 600);
            if (value == 0)
            {
                return BLANK;
            }

            string cap;
            if (value <= 999)
            {
                cap = value.ToString("000");
            }
            else
            {
                cap = value.ToString("X");
                cap = cap.Insert(cap.Length - 1, DOT);
            }
            return "AL." + cap;
        }

        /// <summary>
        /// 動作の中断している場合の表示と自己診断モードの機能指令を停止状態に切り替える
        /// </summary>
        private void CheckStopMeasurement()
        {
            // Ends the capture when a task is still running or the link has closed; otherwise does
            // nothing.
            if ((this.measuringTask_ != null) && this.measuringTask_.IsRunning ||
                !this.usb.IsOpen)
            {
                WatchStop();
                CommunicationToDeviceOff();
                SettingEnable = true;
                Step1Enable = true;
                OnMeasuringStopped(null, null);
            }
        }
        #endregion

        #region OscPos
        /// <summary>
        /// Clamps the window's left edge: with 1000 samples at a step of 1 and a window of 100, the
        /// upper limit is 900 and the lower 700, so 500 becomes 700. When the data is shorter than
        /// the window, the lower limit is the negative gap.
        /// </summary>
        public double PositionLimit(double position)
        {
            if (TheoryList.Count == 0)
            {
                return 0;
            }

            double w = double.Parse(Timeswitch[TimeIndex]);
            double msec = DataResolution * TheoryList.Count;
            double rimit = msec - w;
            if (rimit > 0)
            {
                rimit = msec - 300;
                if (rimit < 0)
                {
                    rimit = 0;
                }
            }
            if (msec - w < position)
            {
                position = msec - w;
            }
            else if (position < rimit)
            {
                position = rimit;
            }
            currentPosition = Math.Round(position, 4, MidpointRounding.AwayFromZero);
            return currentPosition;
        }

        public double CalcRate(System.Windows.Forms.DataVisualization.Charting.Axis axis)
        {
            // Axis units per pixel of the visible range, from the view ends and their pixel
            // positions.
            double minVal = axis.ScaleView.ViewMinimum;
            double maxVal = axis.ScaleView.ViewMaximum;

            double minValPixelPos = axis.ValueToPixelPosition(minVal);
            double maxValPixelPos = axis.ValueToPixelPosition(maxVal);

            return (maxVal - minVal) / (maxValPixelPos - minValPixelPos);
        }
        #endregion

        #region Osc
        public double[] UpdateOscData(Series[] series, Series[] subseries,double oscpos)
        {
            double pos;
            // Number of samples in the selected window, for example 100 / 0.002 = 50000.
            int move = (int)(double.Parse(Timeswitch[TimeIndex]) / DataResolution);
            int countup;
            countup = CalcCountUp(move);
            for (int idx = 0; idx < series.Length; idx++)
            {
                series[idx] = new Series();
                series[idx].ChartType = SeriesChartType.FastLine;
                series[idx].Color = OscColors[idx];
            }
            for (int idx = 0; idx < subseries.Length; idx++)
            {
                subseries[idx] = new Series();
                subseries[idx].ChartType = SeriesChartType.FastLine;
            }
            subseries[0].Color = OscColors[0];
            subseries[1].Color = OscColors[2];
            LockUpdate = true;
            // The first call after oscclear is set draws only placeholder points.
            if (oscclear || LPFPlusList.Count == 0)
            {
                oscclear = false;
            }
            else
            {
                int loopend = LPFPlusList.Count;
                int start;
                // While capturing, the window shows the last move samples.
                if (IsMeasuring)
                {
                    start = LPFPlusList.Count - move;
                    if (start < 0)
                    {
                        start = 0;
                    }
                }
                else
                {
                    // After a capture the window starts at oscpos, shifted left when it would run
                    // past the data.
                    long bel = (long)(oscpos / DataResolution);
                    if (bel + move > loopend)
                    {
                        bel = loopend - move;
                    }
                    start = (int)bel;
                    if (start < 0)
                    {
                        start = 0;
                    }

                    loopend = start + move;
                }
                // The start is aligned down to a multiple of the decimation step, and the end is
                // extended by two steps and then capped at the list length.
                start = start / countup * countup;
                loopend += countup * 2;
                if (loopend > LPFPlusList.Count)
                {
                    loopend = LPFPlusList.Count;
                }

                for (int i = start; i < loopend; i += countup)
                {
                    pos = DataResolution * i;

                    series[0].Points.AddXY(pos, LPFPlusList[i]);
                    series[1].Points.AddXY(pos, LPFTorqueList[i]);
                    // Minus band and margins are drawn only once LPFMinusList holds more than 10
                    // entries.
                    if (LPFMinusList.Count > 10)
                    {
                        series[2].Points.AddXY(pos, LPFMinusList[i]);
                        subseries[0].Points.AddXY(pos, MarginPlusList[i]);
                        subseries[1].Points.AddXY(pos, MarginMinusList[i]);
                    }
                }
                // While capturing, the window is pinned to the newest data via the largest allowed
                // position.
                if (IsMeasuring)
                {
                    oscpos = PositionLimit(double.MaxValue);
                    OscPosDrawRequest = false;
                }
                else
                {
                    oscpos = PositionLimit(oscpos);
                }
            }
            // Placeholder points keep the chart drawable when nothing was added; series needs at
            // least three entries and subseries two.
            if (series[0].Points.Count == 0)
            {
                series[0].Points.AddXY(0, 0);
                series[1].Points.AddXY(0, 0);
                series[2].Points.AddXY(0, 0);
            }
            if (subseries[0].Points.Count == 0)
            {
                subseries[0].Points.AddXY(0, 0);
                subseries[1].Points.AddXY(0, 0);
            }
            LockUpdate = false;
            // Returns the window position and the rounded-up maxima for the main and margin axes.
            return new double[] { oscpos, Sabayomi(Ymax), Sabayomi(subYmax) };
        }

        /// <summary>
        /// Rounds up to one more than the leading digit after a 10% margin: 23 becomes 25.3, then
        /// 2.53 times 10^1, giving 30; 0 becomes 0.99, then 9.9 times 10^-1, giving 1.0.
        /// </summary>
        private double Sabayomi(double value)
        {
            if (value == 0)
            {
                value = 0.9;
            }
            int cou = 0;
            value *= 1.1;
            while (value < 1.0)
            {
                if (value < 1.0)
                {
                    value *= 10;
                    cou--;
                }
            }
            while (value > 10.0)
            {
                if (value > 10.0)
                {
                    value /= 10;
                    cou++;
                }
            }
            value = (int)value + 1;
            value *= Math.Pow(10, cou);
            return value;
        }

        /// <summary>
        /// Decimation step: 1 up to 5000 samples, otherwise size / 2500, so 12000 gives 4.
        /// </summary>
        private int CalcCountUp(int size)
        {
            int up = 1;
            if (size > 5000)
            {
                up = size / 2500;
            }
            return up;
        }
        #endregion
    }
}
