/*
 * Holds the constants, limits, XML attribute names, device and register numbers, state fields and
 * bindable properties of a WPF view model derived from ViewModelBase, which raises change
 * notifications through RaisePropertyChanged. The range-checked text inputs (start position,
 * speeds, move amount, times, torque stop, deviation ranges, check number and count) share one
 * pattern: each setter passes the new text, its backing field, a previous-value field, a minimum,
 * a maximum and a format string to CheckInputRange, and notifies only when that call returns true.
 * StartPosIndex switches two visibility properties on or off. NetSelScurveIndex and
 * SimultaneousSetChecked call WriteSimultaneousSet(-1) when RadioTabRealChecked is true. Stopflag
 * keeps its previous value on each write, and IsMeasuring is true while measuringTask_ is
 * non-null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Command;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using ZalroRo.DeviceCommunication;
using ZalroRo.GraphDataConverter;  
using ZalroRo.Service.IOData;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Status;
using DataSet = ZalroRo.Common.Data.DataSet;

namespace ZalroRo.DataEditingSoftware.ViewModels.SMT

{
    public partial class SMTViewModel : ViewModelBase
    {
        #region Enum
        #endregion

        #region Constant
        /// <summary>
        /// Because these are const enum values, they can serve directly as case labels in a switch
        /// on Usb.DeviceTypes as well as in ordinary comparisons.
        /// </summary>
        private const Usb.DeviceTypes RDevicetype = Usb.DeviceTypes.R;   // リモート
        private const Usb.DeviceTypes DDevicetype = Usb.DeviceTypes.D;   // ディスプレイ
        private const Usb.DeviceTypes XDevicetype = Usb.DeviceTypes.X;   // コントローラー

        private const string NO_DATA = "---";                           // デバイス取得不可時の値
        private const char SPLIT = '|';                                   // 文字列区切り記号
        private const String BLANK = "";                                   // ブランク文字列
        private const String DOT = ".";                                    // 小数点(ドット文字列)
        private const String SUFFIX_NEGATIVE = "*";                        // 登録値大小比較結果の接尾語（負）

        /// <summary>
        /// 書式指定：浮動小数点数（固定小数点表記,小数部n桁）
        /// </summary>
        private const string F0 = "f0";
        /// <summary>
        /// Fixed-point format strings for numeric ToString: F3 turns 1.5 into "1.500" and F1 turns
        /// 500 into "500.0". The default strings below carry the same number of decimals as the
        /// format their setter uses, e.g. stoptimeDEF "1.000" with F3 and AccDecTimeDEF "500.0"
        /// with F1.
        /// </summary>
        private const string F1 = "f1";
        private const string F2 = "f2";
        private const string F3 = "f3";
        private const string F4 = "f4";                                     // 分析用

        /// <summary>
        /// D3 works only on integral types and left-pads with zeros to at least three digits, so 7
        /// becomes "007" while 1234 stays "1234"; passing it to a double's ToString throws
        /// FormatException.
        /// </summary>
        private const string D3 = "D3";

        private const int maxLength = 12;

        //200130
        // 起動点
        private const String StartdistanceDEF = "0";
        /// <summary>
        /// These bounds equal int.MinValue and int.MaxValue, so StartPosition accepts any Int32
        /// value, negatives included.
        /// </summary>
        private const int StartdistanceMIN = -2147483648;
        private const int StartdistanceMAX = +2147483647;

        /// <summary>
        /// The default "10000" lies inside the 0 to 2,000,000,000 range that the StartMoveSpeed
        /// setter enforces; the setter itself does not apply this default.
        /// </summary>
        private const String StartMovementSpeedDEF = "10000";
        private const int StartMovementSpeedMIN = 0;
        private const int StartMovementSpeedMAX = +2000000000;

        /// <summary>
        /// The lower bound is 0, so MoveValue rejects negative amounts, unlike StartPosition which
        /// allows them; the upper bound is int.MaxValue.
        /// </summary>
        private const String distanceDEF = "0";
        private const int distanceTextMIN = 0;
        private const int distanceMAX = +2147483647;

        private const String speedDEF = "0";
        private const int speedMIN = 0;
        private const int speedMAX = +2000000000;


        /// <summary>
        /// Time limits are doubles, so fractional input such as "0.5" is within range; the maximum
        /// 999.999 has three decimals to match the F3 format the Stoptime setter passes.
        /// </summary>
        private const String stoptimeDEF = "1.000";
        private const double stoptimeMIN = 0.0;
        private const double stoptimeMAX = +999.999;

        private const String AccDecTimeDEF = "500.0";
        private const double AccDecTimeMIN = 0.0;
        private const double AccDecTimeMAX = +99999.9;

        private const String StimeDEF = "5.0";
        private const double StimeMIN = 0.0;
        private const double StimeMAX = +1000.0;

        private const String TrqStopDEF = "200.0";
        private const double TrqStopMIN = 0.0;
        private const double TrqStopMAX = +300.0;

        /// <summary>
        /// Shared lower bound for both PE1Range and PNR1Range; there is no common maximum, each of
        /// the two setters takes its own upper bound from PNRangeMAX or PNRRangeMAX.
        /// </summary>
        private const String DeviationRangeDEF = "10";
        private const int DeviationRangeMIN = 0;


        /// <summary>
        /// PE1Range is capped at eight nines (99,999,999), while PNR1Range may reach int.MaxValue
        /// (2,147,483,647).
        /// </summary>
        private const int PNRangeMAX = 99999999;
        private const int PNRRangeMAX = +2147483647;

        /// <summary>
        /// CheckNum accepts 1 to 360 and CheckCount 1 to 9999; both have a minimum of 1, so zero is
        /// outside range for either.
        /// </summary>
        private const String CheckNumDEF = "16";
        private const int CheckNumMIN = 1;
        private const int CheckNumMAX = +360;

        private const String CheckCountDEF = "1";
        private const int CheckCountMIN = 1;
        private const int CheckCountMAX = +9999;

        /// <summary>
        /// The minimum 0.001 is non-zero, so a level of 0 is below range, and the default "1.000"
        /// uses three decimals like the limit.
        /// </summary>
        private const String TrqlevelDEF = "1.000";
        private const double TrqlevelMIN = 0.001;
        private const double TrqlevelMAX = +100.0;

        /// <summary>
        /// Frequency default "500" sits within the 50 to 2000 integer range.
        /// </summary>
        private const String FreqDEF = "500";
        private const int FreqMIN = 50;
        private const int FreqMAX = 2000;

        private const int DefFilterWidth = 20;  // フィルタ幅
        private const int DefFilterDepth = 0;

        private const int MaxsigCount = 40; //正弦波フィルタ最大値
        private const int MaxrealCount = 50; //リアルタイム調整 機能設定 最大値
        private const int MaxResonanceCount = 8; //リアルタイム調整 共振抑制 最大値
        private const int MaxNotchCount = 4; //リアルタイム調整 ノッチ最大値

        // 200130
        private const int EEPROM_TO_RAM_OFFSET = 5000;
        private const int FB_FILTER_RECIEVED_INTERVAL = 100; // FB_FILTERのデバイス受信間隔
        private const int FB_FILTER_TIMEOUT = 1000; // FB_FILTERとデバイスで通信する際のタイムアウトミリ秒

        // ＦＦＴ計算用バッファサイズ
        private const int fftdata = 4096;//FFT計算用バッファサイズ

        // ファイル書込みエラーメッセージのキー
        private const string MSG_KEY_WRITE_ERR = "commonCanNotWriteFileErrorMessage";
        #endregion

        #region "XML"
        // DRAW
        private const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
        // パラメータ関連
        private const string XML_START_TAG = "<parameters>";
        /// <summary>
        /// Must stay paired with XML_START_TAG; text written between them is enclosed in a single
        /// parameters element after XML_HEADER.
        /// </summary>
        private const string XML_END_TAG = "</parameters>";

        // パラメータ関連
        private const string XML_UNIT_SUB_SERIES_ENG = "sub_series_en";
        /// <summary>
        /// Only the string value takes part in any XML matching, so the constant name can change
        /// freely but the text "controler" cannot without changing which attribute is read or
        /// written.
        /// </summary>
        private const string XML_UNIT_VERSION = "controler";
        private const string XML_UNIT_OUTPUT_CAPACITY = "capacity";
        private const string XML_UNIT_SJ_NO = "sj_no";
        private const string XML_UNIT_SERIES_ENG = "series_en";
        private const string XML_UNIT_FUNCTION_ENG = "function_en";
        private const string XML_UNIT_MOTOR_NO = "motor_no";
        /// <summary>
        /// Unlike the other keys, this attribute name contains a hyphen and capitals; XML names are
        /// case-sensitive, so the exact spelling matters.
        /// </summary>
        private const string XML_UNIT_DEVKEY = "Dev-Key";
        private const string XML_MOTOR_CLASSIFICATION_ENG = "classification_en";
        private const string XML_UNIT_POWER_TYPE_ENG = "power_type_en";

        /// <summary>
        /// Element names, as opposed to the attribute names defined above and below.
        /// </summary>
        private const string XML_DEVICE_TAG = "device";
        private const string XML_MOTOR_TAG = "motor";

        private const string CAPTION = "caption";
        private const string TOOLTIP = "tooltip";
        private const string DEVICE_D_ADDRESS = "device_d_address";
        private const string DEVICE_X_ADDRESS = "device_x_address";

        private const string READ_BIT = "read_bit";
        private const string IS_ITALIC = "is_Italic";
        private const string UPDATES_FB_FILTER = "updates_fb_filter";
        // get_set 追加　200217
        private const string READ_ONLY = "read_only";
        private const string BUTTON_VISIBLE = "button_Visible";

        private const string COMBO = "combo";
        private const string USELESS = "Useless";

        private const string CHECKSYNC = "CheckSync";
        private const string LOWGAIN = "LowGain";
        private const string NOTGAIN = "not_gain";

        private const string PARAMETER_NO = "parameter_no";  // >=0
        private const string START_POSITION = "start_pos";
        private const string END_POSITION = "end_pos";
        private const string DEVICE_NO = "device_no";             // -1:未設定
        private const string INIT_VALUE = "init_value";
        private const string MIN_VALUE = "min_value";
        private const string MAX_VALUE = "max_value";
        private const string PRECISION = "precision";
        private const string REF_PRECISION = "ref_precision";

        private const string UNIT = "unit";
        private const string CANDIDATE = "candidate";
        private const string MESSAGE = "message";
        private const string REF_UNIT = "ref_unit";
        private const string VALUE_TYPE = "value_type";         // 0(10進)、1(16進)
        private const string CANDIDATE_VALUE = "candidate_value";
        private const string VALUE = "value";
        private const string NAME = "name";
        private const string SIGNAL_TYPE = "signal_type";     // D|X
        private const string SIGNAL_LOGIC_BOUNDARY = "signal_logic_boundary";     // 出力信号論理しきい値

        private const string HIDDEN = "hidden";         // 表示用（Trueなら表示する）
        private const string EDITABLE = "editable";      // 表示用（Trueなら表示する）
        private const string GROUP = "group";           // グループ番号
        private const string REFLECTION = "reflection";

        /// <summary>
        /// Composite format for one attribute with a trailing space, so several results can be
        /// concatenated: string.Format(FOMAT_PARAMETER_ATTR, PARAMETER_NO, 5) yields
        /// parameter_no="5" followed by a space.
        /// </summary>
        private const string FOMAT_PARAMETER_ATTR = "{0}=\"{1}\" ";
        private const string INDEX_NO = "index_no";     // 共通表示領域IndexNo
        private const string ZERO_STR = "0";
        private const string TRUE = "true";

        //SMT追加　ここから
        private const string MOTOR_NO = "P000";  // 2019/08/27  モーター番号
        private const string FBFilter_PNum = "P342";
        //モーター電流波形RAMの格納先
        private const int MaxCurrentRAMNum = 5026; //UU 25.6KHz

        //S字・FBE設定用RAM格納先
        private const int SshapeRAMTopNum = 5358;

        //PN,PNR,指令状態のRAM格納先
        private const int TestRunRAMTopNum = 6208;
        private const int PE1RAMNum = 6306;
        private const int PNR1RAMNum = 6322;

        //自己調整モード変更
        private const int SelfModeChangeNum = 900;
        //自己調整モード動作(ビット0)
        private const int SelfModeOperationNum = 901;
        //自己調整モード状態
        private const int SelfModeStatusNum = 902;

        // 共振抑制ノッチフィルタ用
        private const int ObdeLorFlagNum = 937;    //共振抑制

        //リアルタイム調整戻し用
        private const int TuningLvDevicenum = 960;

        //FBFILTER選択切替
        private const int FBselectNum = 7518;

        // テスト運転
        private const int TestRunSignalNum = 21070;
        private const int TestRunTimeOutNum = 21071;
        private const int TestRunCountNum = 21072;

        //タブ位置調整
        // 出力データ
        private const int PNID = 207;
        private const int PNRID = 229;

        #endregion
        #region "Private Member Variables"
        /// <summary>
        /// USBステータス管理
        /// </summary>
        private Usb usb;
        /// <summary>
        /// 前回FLASH書込みを行った時のUSBステータスを保持するフラグ
        /// 保持情報：[True]USBオープン中, [False]USBオープン前
        /// </summary>
        private bool isPrevUsbOpen_;

        /// <summary>
        /// 測定周期停止(前回値)
        /// </summary>
        private StopMode preStopflag;
        /// <summary>
        /// 測定周期停止(今値)
        /// </summary>
        private StopMode stopflag_;

        /// <summary>
        /// グラフ設定情報
        /// </summary>
        private MeasurementConditionViewItem condition_;

        private StatusProvider statusProvider_;
        private List<DeviceStatus> statusInfoList_;
        private List<DeviceStatus> deviceStatusList_;
        private List<AlarmWarningStatus> alarmStatusList_;
        private List<AlarmWarningStatus> warningStatusList_;
        private List<AlarmWarningStatus> notificationStatusList_;
        private List<DeviceStatus> encoderStatusList_;
        private List<DeviceStatus> motorStatusList_;

        private GraphDataQueue graphDataQueue_;
        private GraphIODataQueue graphIODataQueue_;

        // 測定中データリスト
        public MultiDeltaDataList MeasuringDataList;
        public MultiIODataList MeasuringIODataList;
        public MultiDeltaDataList MeasuringDataListPause;

        /// <summary>測定タスク</summary>
        private IOscTestscope measuringTask_;
        /// <summary>測定データリスト</summary>
        private List<MeasurementData> measuredDataList_;
        /// <summary>外部入出力信号測定データリスト</summary>
        private List<MeasurementIOData> measuredIODataList_;
        private int outputDataSize_;      //  costdown
        private int recievedDataSize_;
        private int measurementDataSize_;

        private GraphData graphData_;
        private GraphIOData graphIOData_;
        private DataSet data_;

        // ### SMT用 add
        private int index = 0;              //  for文用 index
        private int currentIndex = 0;       //  test run 用 index
        private int loopcount = 0;          //  test run 用 周期数

        private int startindex = 0;
        private int endindex = 0;
        private int seq = 0;
        private bool firstflag;         //  初回動作確認
        private bool wareflag;
        private int waretimes = 0;

        // 200218 from here
        private int loadcnt;            // 負荷平均算出用 為 = 現測定長
        private double loadsum;         // 負荷平均加算用 = sum
        private bool lastdata = false;  // 負荷平均算出用前回値格納後、算出処理開始フラグ
                                        // 200218 to here

        private double convert;


        private bool autoZSTflag = false;   // オートゼロスタート時のオシロ自動停止防止用
        private int cyclecount = 0;
        public ZalroRo.DataEditingSoftware.WindowSettings.OscTest.Oscilloscope OscData;
        private int OscDataMaxCount = 0;

        public int posarea;
        public int startindexpublic;
        public int endindexpublic;
        public bool endWindow;
        private bool PositionSet = false;
        public bool OscPosDrawRequest;

        public long trimcount = 0;
        public long TimeCount = 0;
        public int OscCount = 0;

        //負荷平均オーバー防止。一時停止中はデータを取得しない。
        public bool pauseupdate = false;

        private int Acctimeindex;
        private int Dectimeindex;
        private int StimeTwoindex;
        private int StimeOneindex;
        private int Inertiaindex;
        private int ATLvindex;
        private bool trqstopflag = false;
        private bool Communicatioflag = false;

        public bool oscclear = false;
        public bool fftclear = false;

        public double currentPosition = 0;

        //オシロスコープ停止時の位置粗動算出用コードを書き込む
        public bool positionCalcStop = false;
        private double DataResolution;

        // 200129 fromhere
        public double MaxSpeed = 0;
        /// <summary>
        /// Declared uint, so the stored maximum cannot be negative.
        /// </summary>
        public uint MaxDeviation = 0;
        // 200129 tohere

        //アラームクリアの無視フラグ
        private bool AlmIgnoreflag;

        //弦波フィルタ最大値で扱うPeakを保持する
        private double[] PeakDatasLinear;
        // (1) 性能・特性基本設定画面
        /// <summary>パラメータ設定画面</summary>
        private ParameterSettingWindow paramsWin;

        /// <summary>
        /// FB filter設定の選択
        /// </summary>
        private int FBFilterSettingSelection;
        // 保存中フラグ
        private bool saving;
        private bool ParaReceive = false;   //起動時のパラメーター読み込みが完了した場合
        #endregion
        #region "Public Variables"
        // 実装位置調整機能用
        private ObservableCollection<CheckPositiondataset> CheckPositionList_;
        /// <summary>
        /// Replacing the whole collection raises a change notification here; adds and removes on
        /// the existing collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<CheckPositiondataset> CheckPositionList
        {
            get { return CheckPositionList_; }
            set
            {
                CheckPositionList_ = value;
                RaisePropertyChanged(() => CheckPositionList);
            }
        }


        /// <summary>
        /// Auto-property with no change notification: if the array is replaced after the view has
        /// bound to it, the view is not told, so it should be assigned before binding reads it.
        /// </summary>
        public string[] SELSelectitem { get; set; }
        /// <summary>
        /// Public backing field: assigning it directly bypasses the SELSelectIndex setter and
        /// raises no notification.
        /// </summary>
        public int SELSelectIndex_;

        // 起動点
        public int StartPosIndex_;
        /// <summary>
        /// Public backing field of StartPosition; writing it directly skips both the range check
        /// and the notification in the setter.
        /// </summary>
        public string StartPosition_;
        /// <summary>
        /// Passed by ref together with StartPosition_ into CheckInputRange, so that call can update
        /// it as well.
        /// </summary>
        public string preStartPosition;

        // 運転方向
        public int DirectionIndex_;
        
        // 起動点
        public string[] StartPositem { get; set; }

        /// <summary>
        /// Plain notifying property: store the value, then raise the change for the bound view.
        /// </summary>
        public string NiEATCHPTitle
        {
            get { return NiEATCHPTitle_; }
            set
            {
                NiEATCHPTitle_ = value;
                RaisePropertyChanged(() => NiEATCHPTitle);
            }
        }
        /// <summary>
        /// WindowHeight and WindowWidth notify separately, so a size change made through both
        /// produces two notifications.
        /// </summary>
        public int WindowHeight
        {
            get { return WindowHeight_; }
            set
            {
                WindowHeight_ = value;
                RaisePropertyChanged(() => WindowHeight);
            }
        }
        public int WindowWidth
        {
            get { return WindowWidth_; }
            set
            {
                WindowWidth_ = value;
                RaisePropertyChanged(() => WindowWidth);
            }
        }
        /// <summary>
        /// No equality check, so setting the same index again still raises a notification.
        /// </summary>
        public int SELSelectIndex
        {
            get { return SELSelectIndex_; }
            set
            {
                SELSelectIndex_ = value;
                RaisePropertyChanged(() => SELSelectIndex);
            }
        }
        /// <summary>
        /// Stores the index, updates the two visibility properties (each raising its own
        /// notification), then raises StartPosIndex last. Example: 0 (ABS) shows both panels, 1
        /// (INC) shows only SettingVisibility.
        /// </summary>
        public int StartPosIndex
        {
            get { return StartPosIndex_; }
            set
            {
                StartPosIndex_ = value;
                // Casting an int to an enum never throws, so any integer reaches the switch;
                // values with no named member fall to the default branch.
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
                    // Invalid (-1) shares the default branch, so -1 and an undefined index such as
                    // 2 both collapse both panels.
                    case StartPosSelect.Invalid:
                    default:
                        SettingHCPVisibility = Visibility.Collapsed;
                        SettingVisibility = Visibility.Collapsed;
                        break;
                }
                RaisePropertyChanged(() => StartPosIndex);
            }
        }
        /// <summary>
        /// Visible only through the ABS case of StartPosIndex, but it can also be set directly.
        /// </summary>
        public Visibility SettingHCPVisibility
        {
            get { return SettingHCPVisibility_; }
            set { SettingHCPVisibility_ = value; RaisePropertyChanged(() => SettingHCPVisibility); }
        }
        /// <summary>
        /// Visible for both ABS and INC; collapsed only for Invalid or undefined indexes.
        /// </summary>
        public Visibility SettingVisibility
        {
            get { return SettingVisibility_; }
            set { SettingVisibility_ = value; RaisePropertyChanged(() => SettingVisibility); }
        }

        /// <summary>
        /// Not touched by StartPosIndex; it changes only when assigned.
        /// </summary>
        public Visibility SettingNetVisibility
        {
            get { return SettingNetVisibility_; }
            set { SettingNetVisibility_ = value; RaisePropertyChanged(() => SettingNetVisibility); }
        }
        public bool IsCheckedHCP
        {
            get { return IsCheckedHCP_; }
            set { IsCheckedHCP_ = value; RaisePropertyChanged(() => IsCheckedHCP); }
        }

        // 運転方向
        public string[] Directionitem { get; set; }
        public int DirectionIndex
        {
            get { return DirectionIndex_; }
            set
            {
                DirectionIndex_ = value;
                RaisePropertyChanged(() => DirectionIndex);
            }
        }
        /// <summary>
        /// Range is the full Int32 span with F0, i.e. whole numbers without decimals.
        /// </summary>
        public string StartPosition
        {
            get { return StartPosition_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref StartPosition_, ref preStartPosition, StartdistanceMIN, StartdistanceMAX, F0))
                {
                    // When CheckInputRange returns false, no change notification is raised from
                    // this setter.
                    RaisePropertyChanged(() => StartPosition);
                }
            }
        }


        /// <summary>
        /// Unlike StartPosition, this setter stores any string unchecked and always notifies.
        /// </summary>
        public string StartPositiondeg
        {
            get { return StartPositiondeg_; }
            set { StartPositiondeg_ = value; RaisePropertyChanged(() => StartPositiondeg); }
        }

        public string UnitConvertdegmm
        {
            get { return UnitConvertdegmm_; }
            set { UnitConvertdegmm_ = value; RaisePropertyChanged(() => UnitConvertdegmm); }
        }
        public string UnitConvertdegmmsec
        {
            get { return UnitConvertdegmmsec_; }
            set { UnitConvertdegmmsec_ = value; RaisePropertyChanged(() => UnitConvertdegmmsec); }
        }


        public string StartMoveSpeed_;
        public string preStartMoveSpeed;
        /// <summary>
        /// Checked against 0 to 2,000,000,000 with F0; the same upper bound as SpeedValue.
        /// </summary>
        public string StartMoveSpeed
        {
            get { return StartMoveSpeed_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref StartMoveSpeed_, ref preStartMoveSpeed, StartMovementSpeedMIN, StartMovementSpeedMAX, F0))
                {
                    RaisePropertyChanged(() => StartMoveSpeed);
                }
            }
        }


        public string StartMoveSpeeddeg
        {
            get { return StartMoveSpeeddeg_; }
            set { StartMoveSpeeddeg_ = value; RaisePropertyChanged(() => StartMoveSpeeddeg); }
        }

        public string MoveValue_;
        public string preMoveValue;
        /// <summary>
        /// Range is 0 to int.MaxValue with F0, so a negative amount fails the check.
        /// </summary>
        public string MoveValue
        {
            get { return MoveValue_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref MoveValue_, ref preMoveValue, distanceTextMIN, distanceMAX, F0))
                {
                    RaisePropertyChanged(() => MoveValue);
                }
            }
        }

        public string MoveValuedeg
        {
            get { return MoveValuedeg_; }
            set { MoveValuedeg_ = value; RaisePropertyChanged(() => MoveValuedeg); }
        }

        public string SpeedValue_;
        public string preSpeedValue;
        /// <summary>
        /// Uses speedMIN/speedMAX, which have the same values as the start-speed limits but are
        /// separate constants, so changing one pair leaves the other as it is.
        /// </summary>
        public string SpeedValue
        {
            get { return SpeedValue_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref SpeedValue_, ref preSpeedValue, speedMIN, speedMAX, F0))
                {
                    RaisePropertyChanged(() => SpeedValue);
                }
            }
        }

        public string SpeedValuedeg
        {
            get { return SpeedValuedeg_; }
            set { SpeedValuedeg_ = value; RaisePropertyChanged(() => SpeedValuedeg); }
        }

        public string Stoptime_;
        public string preStoptime;
        /// <summary>
        /// Checked against 0.0 to 999.999 with F3, three decimals.
        /// </summary>
        public string Stoptime
        {
            get { return Stoptime_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref Stoptime_, ref preStoptime, stoptimeMIN, stoptimeMAX, F3))
                {
                    RaisePropertyChanged(() => Stoptime);
                }
            }
        }

        public string Acctime_;
        public string preAcctime;
        /// <summary>
        /// Acctime and Dectime share AccDecTimeMIN/MAX (0.0 to 99999.9) and F1, so changing those
        /// constants affects both.
        /// </summary>
        public string Acctime
        {
            get { return Acctime_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref Acctime_, ref preAcctime, AccDecTimeMIN, AccDecTimeMAX, F1))
                {
                    RaisePropertyChanged(() => Acctime);
                }
            }
        }

        public string Dectime_;
        public string preDectime;
        public string Dectime
        {
            get { return Dectime_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref Dectime_, ref preDectime, AccDecTimeMIN, AccDecTimeMAX, F1))
                {
                    RaisePropertyChanged(() => Dectime);
                }
            }
        }

        public string StimeOne_;
        public string preStimeOne;
        /// <summary>
        /// StimeOne and StimeTwo share StimeMIN/MAX (0.0 to 1000.0) and F1.
        /// </summary>
        public string StimeOne
        {
            get { return StimeOne_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref StimeOne_, ref preStimeOne, StimeMIN, StimeMAX, F1))
                {
                    RaisePropertyChanged(() => StimeOne);
                }
            }
        }

        public string StimeTwo_;
        public string preStimeTwo;
        public string StimeTwo
        {
            get { return StimeTwo_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref StimeTwo_, ref preStimeTwo, StimeMIN, StimeMAX, F1))
                {
                    RaisePropertyChanged(() => StimeTwo);
                }
            }
        }
        // ネットワーク通信
        // SCurve 選択
        public string[] NetSelScurveitem { get; set; }
        public int NetSelScurveIndex_;

        /// <summary>
        /// Order is store, notify, then write. Because there is no equality check, reselecting the
        /// same index while both flags are true writes again.
        /// </summary>
        public int NetSelScurveIndex
        {
            get { return NetSelScurveIndex_; }
            set
            {
                NetSelScurveIndex_ = value;
                RaisePropertyChanged(() => NetSelScurveIndex);

                // 同時設定チェックあり、リアルタイム調整画面の場合は即時反映
                if (SimultaneousSetChecked && RadioTabRealChecked)
                {
                    // Both SimultaneousSetChecked and RadioTabRealChecked must be true; otherwise
                    // only the index changes and nothing is written.
                    WriteSimultaneousSet(-1);
                }
            }
        }
        /// <summary>
        /// Only a true value can trigger a write, and only when RadioTabRealChecked is also true;
        /// clearing the check writes nothing.
        /// </summary>
        public bool SimultaneousSetChecked
        {
            get { return SimultaneousSetChecked_; }
            set
            {
                SimultaneousSetChecked_ = value;
                RaisePropertyChanged(() => SimultaneousSetChecked);

                // チェックが入ったら、リアルタイム調整画面の場合は即時反映
                if (value && RadioTabRealChecked)
                {
                    WriteSimultaneousSet(-1);
                }
            }
        }

        // 位置決め時間
        public bool SelectPN1
        {
            get { return SelectPN1_; }
            set
            {
                SelectPN1_ = value;
                RaisePropertyChanged(() => SelectPN1);
            }
        }
        /// <summary>
        /// Private backing field, unlike the public ones of most properties here.
        /// </summary>
        private bool SelectPNR1_;
        public bool SelectPNR1
        {
            get { return SelectPNR1_; }
            set
            {
                SelectPNR1_ = value;
                RaisePropertyChanged(() => SelectPNR1);
            }
        }

        public string PE1Range_;
        public string prePE1Range;
        /// <summary>
        /// Checked against 0 to PNRangeMAX (99,999,999) with F0.
        /// </summary>
        public string PE1Range
        {
            get { return PE1Range_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref PE1Range_, ref prePE1Range, DeviationRangeMIN, PNRangeMAX, F0))
                {
                    RaisePropertyChanged(() => PE1Range);
                }
            }
        }

        public string PNR1Range_;
        public string prePNR1Range;
        /// <summary>
        /// Checked against 0 to PNRRangeMAX (int.MaxValue) with F0.
        /// </summary>
        public string PNR1Range
        {
            get { return PNR1Range_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref PNR1Range_, ref prePNR1Range, DeviationRangeMIN, PNRRangeMAX, F0))
                {
                    RaisePropertyChanged(() => PNR1Range);
                }
            }
        }

        public bool IsCheckCycleStop_;
        /// <summary>
        /// Public backing field; direct writes skip notification.
        /// </summary>
        public bool IsCheckCycleStop
        {
            get { return IsCheckCycleStop_; }
            set
            {
                IsCheckCycleStop_ = value;
                RaisePropertyChanged(() => IsCheckCycleStop);
            }
        }
        public bool IsCheckTrqStop_;
        public bool IsCheckTrqStop
        {
            get { return IsCheckTrqStop_; }
            set
            {
                IsCheckTrqStop_ = value;
                RaisePropertyChanged(() => IsCheckTrqStop);
            }
        }
        public string preTrqStop;
        /// <summary>
        /// Torque stop level is checked against 0.0 to 300.0 with one decimal (F1).
        /// </summary>
        public string TrqStop
        {
            get { return TrqStop_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref TrqStop_, ref preTrqStop, TrqStopMIN, TrqStopMAX, F1))
                {
                    RaisePropertyChanged(() => TrqStop);
                }
            }
        }

        /// <summary>
        /// Checked against 1 to 360 with F0; 0 or 361 fails the check.
        /// </summary>
        public string CheckNum
        {
            get { return CheckNum_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref CheckNum_, ref preCheckNum, CheckNumMIN, CheckNumMAX, F0))
                {
                    RaisePropertyChanged(() => CheckNum);
                }
            }
        }

        /// <summary>
        /// Checked against 1 to 9999 with F0.
        /// </summary>
        public string CheckCount
        {
            get { return CheckCount_; }
            set
            {
                // 入力チェックのため、Nullel参照としてパラメータを渡す
                // 渡した先の関数でパラメータ=nullとなる可能性あり
                if (CheckInputRange(value, ref CheckCount_, ref preCheckCount, CheckCountMIN, CheckCountMAX, F0))
                {
                    RaisePropertyChanged(() => CheckCount);
                }
            }
        }

        /// <summary>
        /// Plain notifying string for status display; no validation.
        /// </summary>
        public string StatusText
        {
            get { return StatusText_; }
            set
            {
                StatusText_ = value;
                RaisePropertyChanged(() => StatusText);
            }
        }

        public string LeftButton
        {
            get { return LeftButton_; }
            set
            {
                LeftButton_ = value;
                RaisePropertyChanged(() => LeftButton);
            }
        }

        // Filterタブ
        public int EvaluationIndex_;
        /// <summary>
        /// These are public fields, so writes here bypass any notifying property that wraps them.
        /// </summary>
        public Visibility TabSettingVisibility_;
        public Visibility TestRunButtonsVisible_;
        public bool DisPlaySettingEnable_;
        private int spdIndex_ = 6;  //  --------    Enable制御用   反射 R000 リアルタイム調整の回転指令生成４のバッファ数
        private int trqIndex_ = 16; // --------     Enable判定用   反射 R010 ダイレクト系FF
        private int devIndex_ = 1;  // --------     Enable判定用   反射 P408 目標速度到達信号
        private int timeIndex_ = 6; // --------     Enable判定用   反射 P409 (内部)脈動低減機能
        private int OffsetIndex_ = 1;

        /// <summary>
        /// Public fields backing enable and visibility state; assign through their properties to
        /// notify the view.
        /// </summary>
        public bool PauseResumeEnable_;
        public bool OscSaveEnable_;
        public Visibility SaveVisibility_;
        public double ProgressValue_;
        // オシロスコープのコントロール群
        private int TabIndex_;
        private int TabRealIndex_;
        private bool RadioTabSwitchChecked_;
        private bool RadioTabRealChecked_;
        /// <summary>
        /// StartIndex_ and EndIndex_ are public; the state fields startindexpublic and
        /// endindexpublic are separate fields, not aliases.
        /// </summary>
        public int StartIndex_;
        public int EndIndex_;
        public bool AutoloopChecked_;
        public bool AutoZSTChecked_;

        // 2019/08/28  オートループ,オートゼロ 禁止の条件
        public bool AutoloopEnabled_;
        public bool AutoZSTEnabled_;
        public bool AutoZSTCommandEnabled_;

        public bool TenTimeChecked_;
        public bool SynchroChecked_;
        private int FBselect_;
        public bool FBEnabled_;
        private int FBFilterselect_;

        // リアルタイム調整用
        private int TrqFilterselect_;
        /// <summary>
        /// Public backing fields for real-time adjustment selections; direct writes raise no
        /// notification.
        /// </summary>
        public int RealTimeGainSelectIndex_;
        public Visibility TuningModeVisibility_;
        public int WindowSizeIndex_;

        // 保存ダイアログ
        private InteractionRequest<SelectSaveFileNotification> saveFileRequest_;

        #endregion

        #region "Command"
        // [Command] パラメータ差分表示
        private List<ICommand> InLeftClickCommand_;
        private List<ICommand> InRightClickCommand_;
        private List<ICommand> InLeftClickUpCommand_;


        //Delegate
        private DelegateCommand ButtonTabTestCommand_;
        private DelegateCommand ButtonTabSwitchCommand_;       //  DelegateCommand追加
        private DelegateCommand ButtonTabRealCommand_;
        private DelegateCommand OscPositioningCommand_;
        private DelegateCommand OscRealtimeCommand_;
        private DelegateCommand DataEvaluationCommand_;
        private DelegateCommand DataAnalysisCommand_;

        private DelegateCommand ButtonStartCommand_;
        private DelegateCommand ButtonCloseXCommand_;
        private DelegateCommand AutoStartStopCommand_;
        private DelegateCommand AutoZSTCommand_;
        private DelegateCommand OscSaveCommand_;
        private DelegateCommand ButtonOneTimeCommand_;
        private DelegateCommand ButtonAverageCommand_;
        private DelegateCommand ButtonMinMaxCommand_;
        private DelegateCommand ButtonOscPauseCommand_;

        private DelegateCommand ParaSaveCommand_;
        private DelegateCommand RAMtoROM_;
        private DelegateCommand ROMtoRAM_;

        //------------- NiEATコマンド　ここから
        private List<ICommand> ResonanceCopyClickCommand_;
        private List<ICommand> ResonanceSetClickCommand_;
        private DelegateCommand ButtonResonanceClearCommand_;
        private DelegateCommand NotchReceptionCommand_;
        //--------------NiEATコマンド　ここまで　　

        //-------------実装位置調整　ここから
        private DelegateCommand LostFocusStartPositionCommand_;
        /// <summary>
        /// One command per range-checked input by name (StartPosition through CheckCount), plus two
        /// named for Trqlevel and Freqlevel.
        /// </summary>
        private DelegateCommand LostFocusStartMoveSpeedCommand_;
        private DelegateCommand LostFocusMoveValueCommand_;
        private DelegateCommand LostFocusSpeedValueCommand_;
        private DelegateCommand LostFocusStoptimeCommand_;
        private DelegateCommand LostFocusAcctimeCommand_;
        private DelegateCommand LostFocusDectimeCommand_;
        private DelegateCommand LostFocusStimeOneCommand_;
        private DelegateCommand LostFocusStimeTwoCommand_;
        private DelegateCommand LostFocusTrqStopCommand_;

        private DelegateCommand LostFocusPE1RangeCommand_;
        private DelegateCommand LostFocusPNR1RangeCommand_;
        private DelegateCommand LostFocusCheckNumCommand_;
        private DelegateCommand LostFocusCheckCountCommand_;
        private DelegateCommand LostFocusTrqlevelCommand_;
        private DelegateCommand LostFocusFreqlevelCommand_;
        //------------- 実装位置調整　ここまで
        #endregion
        #region "StartPosSelect"
        private enum StartPosSelect        //  起動点選択
        {
            /// <summary>
            /// The explicit -1 lets StartPosIndex map "no selection" to this member.
            /// </summary>
            Invalid = -1,
            ABS = 0,            // 絶対位置制御
            /// <summary>
            /// Takes the value 1 implicitly, following ABS = 0, so reordering members would change
            /// which index means INC.
            /// </summary>
            INC,            // 増分位置制御
        }
        #endregion
        #region "Public Properties"
        /// <summary>
        /// 測定周期停止フラグ（設定時に前回値を保持）
        /// </summary>
        private StopMode Stopflag
        {
            // Private property; callers inside the class should assign through it rather than to
            // stopflag_ so the previous value is recorded.
            get { return stopflag_; }
            set
            {
                // Must run before stopflag_ is overwritten; in the other order both fields would
                // hold the new value. Setting the same mode twice makes preStopflag equal to the
                // current mode.
                preStopflag = stopflag_;
                stopflag_ = value;
            }
        }

        /// <summary>
        /// Reads through condition_, which must be assigned before this is read or a
        /// NullReferenceException is thrown.
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList
        {
            get { return condition_.ChannelList; }
        }

        /// <summary>
        /// Same precondition as ChannelList: condition_ must be non-null.
        /// </summary>
        public MeasurementSettingViewItem Measurement
        {
            get { return condition_.Measurement; }
        }

        /// <summary>
        /// Getter only; no change notification for Data is raised here, so a view is not told when
        /// data_ is replaced.
        /// </summary>
        public DataSet Data
        {
            get { return data_; }
        }

        /// <summary>
        /// Derived solely from measuringTask_; nothing here raises a notification when the task is
        /// set or cleared.
        /// </summary>
        public bool IsMeasuring
        {
            get { return measuringTask_ != null; }
        }
        #endregion
    }
}
