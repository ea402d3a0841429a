/*
 * Sets up the state, the startup sequence and the command bindings of a window view model that is
 * shared through one static instance. Construction first fills fixed-size per-slot arrays and
 * lists, then loads the settings file and splits language strings into combo items. It then reads
 * test-run, S-curve, range and feedback-select values from the amplifier over USB and maps them
 * into bound properties. The USB object must be obtained before those reads, and the notch,
 * status, feedback and unit steps come after them. CreateInstance and DestroyInstance guard the
 * shared instance, and the command properties lazily wrap handler methods, with per-slot lists
 * giving each index its own command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Command;
using ZalroRo.Common.Data;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using ZalroRo.DeviceValue;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Merge;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO;
using ZalroRo.Application.DeviceControls;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Controls;
using Path = System.IO.Path;
using ZalroRo.Service.OscTest;
using ZalroRo.Application.Xml;

namespace ZalroRo.DataEditingSoftware.ViewModels.SMT
{
    public partial class SMTViewModel : ViewModelBase
    {
        #region 変数宣言 定数

        /// <summary>
        /// Color Data(チャート指令波形用)
        /// </summary>
        private readonly System.Drawing.Color[] Colors = new System.Drawing.Color[]
        {
                      // "0: CrimsonRed"
                      System.Drawing.Color.Crimson,
                      // "1: Orange"
                      System.Drawing.Color.Orange,
                      // "2: Magenta"
                      System.Drawing.Color.Magenta,
                      // "3: Gold"
                      System.Drawing.Color.Gold,
                      // "4: LimeGreen"
                      System.Drawing.Color.LimeGreen,
                      // "5: Royal Blue"
                      System.Drawing.Color.RoyalBlue,
                      // "6: Sienna"
                      System.Drawing.Color.Sienna,
                      // "7: Indigo"
                      System.Drawing.Color.Indigo
        };
        /// <summary>
        /// Color Data(オシロ用)
        /// </summary>
        private readonly System.Drawing.Color[] OscColors = new System.Drawing.Color[]
        {
                      // "0: Black"
                      System.Drawing.Color.Black,
                      // "1: Red"
                      System.Drawing.Color.Red,
                      // "2: Green"
                      System.Drawing.Color.Green,
                      // "3: Blue"
                      System.Drawing.Color.Blue
        };

        /// <summary>チェック開始メッセージ</summary>
        private readonly string MESSAGE_POSITION_CHECK_STARTING = LanguageXmlSettings.getValue("WizardCheckStartingMessage");
        /// <summary>OPEN Error</summary>
        private readonly string MESSAGE_CONNECT_ERROR = LanguageXmlSettings.getValue("commonUsbOpenError");

        /// <summary>異常メッセージ(SMT強制終了チェック)</summary>
        private readonly string CANT_CLOSE = LanguageXmlSettings.getValue("WizardCheckNotStoppedError");
        /// <summary>異常メッセージ(Vallue Reset終了チェック)</summary>
        private readonly string MESSAGE_RESET_VALUE = LanguageXmlSettings.getValue("realTimeServoCheckResetValue");
        /// <summary>変更メッセージ(pending終了チェック)</summary>
        private readonly string MESSAGE_PENDING_VALUE = LanguageXmlSettings.getValue("realTimeServoHasPendingValue");
        /// <summary>
        /// Like the other readonly message texts here, this is fetched from LanguageXmlSettings by
        /// a field initializer. It is read once per instance at construction, so a later language
        /// change shows up only after DestroyInstance and a new CreateInstance.
        /// </summary>
        private readonly string MESSAGE_REGISTER_INFO = LanguageXmlSettings.getValue("realTimeGainRegisterInfo");
        /// <summary>異常メッセージ(FBFilterサーボ設定待ちエラー)</summary>
        private readonly string MESSAGE_FBFILTER_TIMEOUT = LanguageXmlSettings.getValue("realTimeServoFBFilterTimeoutErrorMessage");
        /// <summary>STチェック テストラン Error</summary>
        private readonly string SMT_TAB_CHANGE_TEST = LanguageXmlSettings.getValue("SMTTabChangeTest");
        private readonly string SMT_TAB_CHANGE_SWITCH = LanguageXmlSettings.getValue("SMTTabChangeSwitch");
        /// <summary>
        /// The notch texts for failed set, invalid, full and failed clear are loaded together with
        /// the rest at construction.
        /// </summary>
        private readonly string SMT_FAILED_NOTCH_SET = LanguageXmlSettings.getValue("SMTFailedNotchSet");
        private readonly string SMT_INVALID_NOTCH = LanguageXmlSettings.getValue("SMTInvalidNotch");
        private readonly string SMT_FULL_NOTCH = LanguageXmlSettings.getValue("SMTFullNotch");
        private readonly string SMT_FAILED_NOTCH_CLEAR = LanguageXmlSettings.getValue("SMTFailedNotchClear");
        /// <summary>START中にCOPY</summary>
        private readonly string SMT_FAILED_NOTCH_COPY = LanguageXmlSettings.getValue("SMTFailedNotchCopy");
        private readonly string MESSAGE_CHANGE_CONFIRMATION_REAL_TIME_GAIN = LanguageXmlSettings.getValue("realTimeServoChangeConfirmationMessage");
        private readonly string SMT_TIMEOUT_STOP = LanguageXmlSettings.getValue("SMTTimeOutStop");
        private readonly string SMT_TIMEOUT_STOP2 = LanguageXmlSettings.getValue("SMTTimeOutStop2");
        /// <summary>Data保存 Error</summary>
        private readonly string SMT_SAVINGDATA_CANTSTART = LanguageXmlSettings.getValue("SMTSavingDataCantStart");
        /// <summary>Data保存 終了error</summary>
        private readonly string SMT_SAVINGDATA_CANTCLOSE = LanguageXmlSettings.getValue("SMTSavingDataCantClose");
        /// <summary>ATLv設定操作 Error</summary>
        private readonly string SMT_ATLV_SETTING_OPERATE_ERROR = LanguageXmlSettings.getValue("SMTATLvSettingOperateError");
        /// <summary>パラ設定確認メッセージ</summary>
        private readonly string SMT_SAVE_PARA_DIFF = LanguageXmlSettings.getValue("SMTSaveParaDiff");
        /// <summary>
        /// Both integer input texts are fetched once, like every other message field above.
        /// </summary>
        private readonly string INPUT_NO_INTEGER_MESSAGE = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        private readonly string INPUT_OUT_OF_RANGE_MESSAGE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");
        /// <summary>スイッチ</summary>
        private readonly string WIZARD_MEASUREMENT_SCALE_COMBO = LanguageXmlSettings.getValue("WizardMeasurementScaleCombo");
        /// <summary>タイム</summary>
        private readonly string WIZARD_MEASUREMENTTIME_COMBO = LanguageXmlSettings.getValue("WizardMeasurementTimeCombo");

        /// <summary>ON時点灯色</summary>
        private readonly System.Windows.Media.Brush On_Color = System.Windows.Media.Brushes.Yellow;
        /// <summary>OFF時色</summary>
        private readonly System.Windows.Media.Brush Off_Color = System.Windows.Media.Brushes.AliceBlue;
        
        /// <summary>
        /// Holds one InputSignal per input slot. The constructor appends MaxsigCount entries, so
        /// IS_List[i] lines up with In_Address[i], In_Bit[i] and IS_ID[i].
        /// </summary>
        public List<InputSignal> IS_List = new List<InputSignal>();
        /// <summary>リアルタイムゲイン設定データ</summary>
        public List<RealTimeData> RTD_List = new List<RealTimeData>();
        /// <summary>位置データ</summary>
        public List<Posdata> PosDataList = new List<Posdata>();
        /// <summary>PC取込みデータ</summary>
        private List<Readdata> ReadDataList = new List<Readdata>();
        /// <summary>ノッチ推定読込み・クリア時使用データ</summary>
        public List<Notchdata> Notch_List = new List<Notchdata>();
        /// <summary>ノッチフィルタ設定確認・クリア時使用データ</summary>
        public NotchFilters[] Notchfilters = new NotchFilters[4];

        /// <summary>チャタリング選択番号</summary>
        public int buttonselect = -1;

        /// <summary>モータタイプ</summary>
        private string MotorType = "";

        /// <summary>推力最大値</summary>
        private double trqmax = double.MinValue;
        /// <summary>推力最小値</summary>
        private double trqmin = double.MaxValue;
        /// <summary>位置偏差最大値</summary>
        private double posdevmax = Int32.MinValue;
        /// <summary>位置偏差最小値</summary>
        private double posdevmin = Int32.MaxValue;

        List<List<double>> AllDatalist = new List<List<double>>();

        private List<string> savedsetting = new List<string>();

        /// <summary>振動解析用データ</summary>
        public List<double[]> Resonance = new List<double[]>();

        public bool OscPositioningDraw = true;

        public bool ChartDrawRequest = true;    //OSCSTテスト中はグラフ描画しないflag

        /// <summary>
        /// The pause markers start at -1, below any list index or count, so they point at no
        /// position until assigned.
        /// </summary>
        private int pausestartindex = -1;
        private int pauseendindex = -1;
        private long pausetrimcount = -1;

        /// <summary>
        /// NaN until a position is assigned. NaN compares unequal even to itself, so a test for the
        /// unset value must use double.IsNaN rather than ==.
        /// </summary>
        public double newPosition = double.NaN;

        /// <summary>
        /// Four counters, all zero when the instance is built.
        /// </summary>
        private int[] magicount = new int[4];

        /// <summary>結果受信リスト</summary>
        private Dictionary<string, int> temprecievedDataList = new Dictionary<string, int>();
        #endregion  //#変数宣言

        #region バインディングデータ


        /// <summary>
        /// The per-slot binding arrays below have a fixed length of 40, and the constructor sets
        /// the indices below MaxsigCount. Writing an element does not notify the view, which is why
        /// the constructor raises Out_Visibility and Out_Content as whole properties.
        /// </summary>
        public string[] Out_Address
        {
            get;
            set;

        } = new string[40];
        public int[] Out_Bit
        {
            get;
            set;

        } = new int[40];
        /// <summary>
        /// default(Visibility) is Visible, so only the slots the constructor loop reaches are
        /// switched to Collapsed, and any slot at or above MaxsigCount keeps Visible.
        /// </summary>
        public Visibility[] Out_Visibility
        {
            get;
            set;
        } = new Visibility[40];
        public string[] Out_Content
        {
            get;
            set;
        } = new string[40];
        public string[] Out_Tips
        {
            get;
            set;
        } = new string[40];
        /// <summary>
        /// The elements start null, and this constructor does not assign any brush to them.
        /// </summary>
        public System.Windows.Media.Brush[] Out_color
        {
            get;
            set;
        } = new System.Windows.Media.Brush[40];

        public string[] In_Address
        {
            get;
            set;
        } = new string[40];
        public int[] In_Bit
        {
            get;
            set;
        } = new int[40];
        /// <summary>
        /// Like Out_Visibility, each element defaults to Visible until the constructor loop
        /// collapses the used slots.
        /// </summary>
        public Visibility[] In_Visibility
        {
            get;
            set;
        } = new Visibility[40];
        /// <summary>
        /// After construction IS_ID[i] equals i for each slot below MaxsigCount, so each slot
        /// carries its own index as a value.
        /// </summary>
        public int[] IS_ID
        {
            get;
            set;
        } = new int[40];

        public bool AutoCheckEnabled_ = true;
        /// <summary>
        /// The auto ZST button text starts as STARTA, and the watch button text below starts as
        /// START.
        /// </summary>
        private string AutoZSTContent_ = STARTA;

        public bool SwitchboxWatchEnable_ = true;
        private string AutoStartStopContent_ = START;


        /// <summary>
        /// Fifty entries. The constructor sets Para_ID[i] to i for 0 through 49.
        /// </summary>
        public int[] Para_ID
        {
            get;
            set;
        } = new int[50];

        /// <summary>
        /// One-time drawing starts checked, and the current gain number starts empty.
        /// </summary>
        public bool OneTimeChecked_ = true;
        public string CurrentGainNumber_ = "";

        //FFT調整 Start
        public Visibility FFTModeVisibility_ = Visibility.Collapsed;

        /// <summary>
        /// Chattering controls start collapsed, and only factory mode in the constructor makes them
        /// visible.
        /// </summary>
        public Visibility ChatteringVisibility_ = Visibility.Collapsed;
        /// <summary>
        /// The torque level is kept three ways: the entered text, the previous text in preTrqlevel
        /// and the numeric TrqLevel. They start consistent, since 1000 × 0.001 = 1.0 matches
        /// "1.000".
        /// </summary>
        private string Trqlevel_ = "1.000";
        private string preTrqlevel = "1.000";
        public double TrqLevel = 1000 * 0.001d;

        /// <summary>
        /// The frequency level follows the same pattern, with text "500", previous text "500" and
        /// numeric 500.0.
        /// </summary>
        private string Freqlevel_ = "500";
        private string preFreqlevel = "500";
        public double FreqLevel = 500d;

        /// <summary>
        /// Eight resonance candidate slots for frequency and torque text, matching the eight
        /// Notch_List entries and the eight copy and set commands.
        /// </summary>
        public string[] ResonanceCandidate
        {
            get;
            set;
        } = new string[8];
        public string[] ResonanceTrqCandidate
        {
            get;
            set;
        } = new string[8];

        /// <summary>
        /// The constructor sets Notch_ID[i] to i for 0 through 7, the same indices the resonance
        /// copy and set commands pass to their handlers.
        /// </summary>
        public int[] Notch_ID
        {
            get;
            set;
        } = new int[8];
        #endregion バインディングデータ

        #region 画面表示項目

        /// <summary>
        /// The window title text starts as TITLE.
        /// </summary>
        public string NiEATCHPTitle_ = TITLE;

        /// <summary>
        /// Initial window size is height 850 and width 1200.
        /// </summary>
        public int WindowHeight_ = 850;
        public int WindowWidth_ = 1200;
        public Visibility SettingHCPVisibility_ = Visibility.Collapsed;
        /// <summary>
        /// All three setting panels start collapsed. The constructor shows the network one only
        /// when the device reports a network type other than "0".
        /// </summary>
        public Visibility SettingVisibility_ = Visibility.Collapsed;
        public Visibility SettingNetVisibility_ = Visibility.Collapsed;

        public bool IsCheckedHCP_ = true;

        public string StartPositiondeg_ = "";
        public string UnitConvertdegmm_ = "";
        public string UnitConvertdegmmsec_ = "";
        public string StartMoveSpeeddeg_ = "";
        public string MoveValuedeg_ = "";
        public string SpeedValuedeg_ = "";

        /// <summary>
        /// Starts checked, and the constructor unchecks it when the device network type is "0".
        /// </summary>
        public bool SimultaneousSetChecked_ = true;

        //略語チャタリングSwitch 選択位置1選択時true,選択位置2選択時false
        private bool SelectPN1_ = true;

        /// <summary>トルク制限値(+-共通)</summary>
        public string TrqStop_ = "200.0";
        /// <summary>チェック回数</summary>
        public string CheckNum_ = "16";
        /// <summary>エラーした時に使用するチェック回数</summary>
        public string preCheckNum = "16";
        /// <summary>グープチェック回数</summary>
        public string CheckCount_ = "1";
        /// <summary>エラーした時に使用するグープチェック回数</summary>
        public string preCheckCount = "1";


        /// <summary>
        /// The status text starts empty.
        /// </summary>
        public string StatusText_ = "";



        /// <summary>
        /// The left and right captions start as START and CLOSE. The constructor swaps them to
        /// DECELERATION_STOP and FORCE_STOP when a check is already running on the device.
        /// </summary>
        public string LeftButton_ = START;
        public string RightButton_ = CLOSE;

        public Visibility SwithBoxStartButtonVisible_ = Visibility.Collapsed;

        public bool NotchSetClearChecked_ = true;

        /// <summary>
        /// Settings and offset controls start enabled.
        /// </summary>
        public bool SettingEnable_ = true;
        public bool OffsetEnable_ = true;


        /// <summary>
        /// The deviation target and pause captions start as SMT_DEVIATION and SMT_PAUSE.
        /// </summary>
        public string TargetDeviation_ = SMT_DEVIATION;
        public string PauseResume_ = SMT_PAUSE;

        //プログレスバー
        public Visibility ProgressVisibility_ = Visibility.Collapsed;
        /// <summary>
        /// The progress bar upper bound is 120 by default, while the bar itself starts collapsed.
        /// </summary>
        public double ProgressMax_ = 120d;

        /// <summary>
        /// Both radio choices start enabled. The constructor turns RadioSwitchBoxEnable off when
        /// the device is already running.
        /// </summary>
        private bool RadioTestrunEnable_ = true;
        private bool RadioSwitchBoxEnable_ = true;

        //略語STチェック(SwitchBoxタブ)TestRun開始前SwitchBoxのタブの要素を操作可能にする変数
        private bool SwitchBoxTabEnabled_ = true;
        //略語STチェック(SwitchBoxタブ)SwitchBox監視中SwitchBoxのタブの要素を操作可能にする変数
        private bool SwitchBoxEnabled_ = true;
        //略語STチェック(SwitchBoxタブ)SwitchBox監視開始STARTボタンが操作可能かを保持する変数
        private bool SwitchBoxStartEnabled_ = true;

        #endregion  //#画面表示項目

        #region コンストラクタ

        /// <summary>
        /// Builds the instance in a fixed order. It initialises slots and notch entries, loads the
        /// settings file and fills the combo items. It then reads the amplifier over USB, refreshes
        /// the notches and status, and sets the feedback selection, units and network options.
        /// Last, it applies run-state defaults and adjusts the controls when the device is already
        /// running.
        /// </summary>
        public SMTViewModel()
        {
            // For each slot below MaxsigCount, this hides the output and input, clears both
            // addresses, adds a fresh InputSignal and records the slot index.
            for (int i = 0; i < MaxsigCount; i++)
            {
                Out_Visibility[i] = Visibility.Collapsed;
                Out_Address[i] = "";
                In_Visibility[i] = Visibility.Collapsed;
                In_Address[i] = "";
                IS_List.Add(new InputSignal());
                IS_ID[i] = i;

            }
            // Para_ID holds the values 0 through 49 after this loop.
            for (int i = 0; i < 50; i++)
            {
                Para_ID[i] = i;
            }
            // Adds eight notch entries with ids 0 through 7, so Notch_List[i] pairs with
            // Notch_ID[i].
            for (var i = 0; i < 8; i++)
            {
                Notch_List.Add(new Notchdata());
                Notch_ID[i] = i;
            }
            // ReadSettingFile runs after the slot arrays are reset, so the loop above cannot
            // overwrite what it writes. The two notifications then make the bound arrays refresh
            // as a whole.
            ReadSettingFile();
            RaisePropertyChanged(() => Out_Visibility);
            RaisePropertyChanged(() => Out_Content);

            MakeReadData();
            // The USB object has to be in place here, before the amplifier reads below.
            usb = Application.Usb.Usb.GetUsbObjet();

            CheckPositionList = new ObservableCollection<CheckPositiondataset>();

            // Each combo source is one language string split on '|', giving one entry per item.
            // RealTimeGainSelect reuses the WIZARDSEL_SELECT text.
            SELSelectitem = LanguageXmlSettings.getValue(WIZARDSEL_SELECT).Split('|');
            StartPositem = LanguageXmlSettings.getValue(P604_1_CANDIDATE).Split('|');
            Directionitem = LanguageXmlSettings.getValue(P604_2_CANDIDATE).Split('|');
            NetSelScurveitem = LanguageXmlSettings.getValue(SMT_NET_SEL_SCURVE_COMBO).Split('|');
            Filtersettingitem = LanguageXmlSettings.getValue(P342_1_CANDIDATE).Split('|');

            RealTimeGainSelect = LanguageXmlSettings.getValue(WIZARDSEL_SELECT).Split('|');

            //途中のスイッチ|タイムが混ざっている箇所は分割してひとさじだけ使用
            Scaleswitch = WIZARD_MEASUREMENT_SCALE_COMBO.Replace(PER,"").Split('|');
            // Drops everything up to and including the first '|', removes SEC and splits the rest
            // on '|'. For "a|5X|10X" with SEC equal to "X" this gives ["5", "10"]. With no '|',
            // IndexOf returns -1, so the substring starts at 0 and the whole string is kept.
            Timeswitch = WIZARD_MEASUREMENTTIME_COMBO.Substring(WIZARD_MEASUREMENTTIME_COMBO.IndexOf('|') + 1).Replace(SEC, "").Split('|');

            // These offset choices are fixed and do not come from the language file.
            Offsetswitch = new string[] { "Invalid", "Left", "Center", "Right" };

            //AutoZST
            SSitem = SMT_AUTOZST_SS_COMBO.Split('|');
            // The AutoZST speed and time combos are split on '|' in the same way.
            Timeitem = SMT_AUTOZST_TIME_COMBO.Split('|');

            WindowSizeitem = SMT_WINDOW_SIZE_COMBO.Split('|');
            // Index 2 selects the third window-size entry.
            WindowSizeIndex = 2;

            //テストラン設定読込
            int[] readData = new int[14];
            // Reads seven values of the test-run block into readData. The buffer has room for 14,
            // but only indices 0 to 6 are used below.
            usb.ReadLongData(Application.Usb.Usb.DeviceTypes.Amplifier, TestRunRAMTopNum, 7, readData, Application.Usb.Usb.AccessModeCheck.Check);
            // readData[0] packs four fields by position. The ones digit is the start position, and
            // the part below FB_FILTER_RECIEVED_INTERVAL divided by 10 is the direction. The part
            // below FB_FILTER_TIMEOUT divided by FB_FILTER_RECIEVED_INTERVAL is the SEL index. The
            // part above FB_FILTER_TIMEOUT divided by StimeMAX becomes the stop time, formatted
            // with F3.
            SELSelectIndex = readData[0] % FB_FILTER_TIMEOUT / FB_FILTER_RECIEVED_INTERVAL;
            StartPosIndex = readData[0] % 10;
            DirectionIndex = readData[0] % FB_FILTER_RECIEVED_INTERVAL / 10;
            Stoptime = (readData[0] / FB_FILTER_TIMEOUT / StimeMAX).ToString(F3);
            // The next four values are shown as raw integers.
            StartPosition = readData[1].ToString();
            MoveValue = readData[2].ToString();
            SpeedValue = readData[3].ToString();
            StartMoveSpeed = readData[4].ToString();
            // Times are stored in tenths, so a raw 25 becomes 2.5 before it is formatted with F1.
            Acctime = (readData[5] / 10d).ToString(F1);
            Dectime = (readData[6] / 10d).ToString(F1);

            // Reuses readData for two S-curve values. Index 0 feeds StimeTwo and index 1 feeds
            // StimeOne, the reverse of their names' order. The later entries still hold earlier
            // data but are not read.
            usb.ReadLongData(Application.Usb.Usb.DeviceTypes.Amplifier, SshapeRAMTopNum, 2, readData, Application.Usb.Usb.AccessModeCheck.Check);
            StimeTwo = (readData[0] / 10d).ToString(F1);
            StimeOne = (readData[1] / 10d).ToString(F1);
            // Single-value reads for the PE1 and PNR1 ranges, formatted with F0.
            PE1Range = usb.ReadLongData(Application.Usb.Usb.DeviceTypes.Amplifier, PE1RAMNum, Application.Usb.Usb.AccessModeCheck.Check).ToString(F0);
            PNR1Range = usb.ReadLongData(Application.Usb.Usb.DeviceTypes.Amplifier, PNR1RAMNum, Application.Usb.Usb.AccessModeCheck.Check).ToString(F0);

            // Outside factory mode, ChatteringVisibility keeps its Collapsed default.
            if (SoftManage.FactoryMode)
            {
                ChatteringVisibility = Visibility.Visible;
            }

            // The notch filters, notch reception and status are refreshed only after the USB
            // object exists and the test-run values are set.
            SetNotchFilters();

            NotchReception();

            Update_Status();

            // The raw feedback selection goes into the backing field. FBEnabled is decided before
            // the decrement: FBselect equal to 1 enables it, and any other value disables it.
            FBselect_ = usb.ReadLongData(Application.Usb.Usb.DeviceTypes.Amplifier, FBselectNum, Application.Usb.Usb.AccessModeCheck.Check);
            if (FBselect == 1)
            {
                FBEnabled = true;
            }
            else
            {
                FBEnabled = false;
            }
            // Turns the raw value into a zero-based selection, so a raw 1 becomes 0. The change is
            // made on the field rather than through FBselect, so it is announced explicitly next.
            FBselect_--;

            RaisePropertyChanged(() => FBselect);

            // The motor classification picks the units: LINER uses MM, and any other key uses DEG.
            MotorType = DeviceSelector.Instance.GetSettingMotorClassificationKey();

            if (MotorType == LINER)
            {
                UnitSet(MM);
            }
            else
            {
                UnitSet(DEG);
            }

            //ネットワーク対応機種のみ表示
            if (DeviceSelector.Instance.GetSettingNetworkType() != "0")
            {
                // A network type other than "0" shows the network settings. For "0" the panel
                // stays collapsed and simultaneous setting is turned off.
                SettingNetVisibility = Visibility.Visible;
            }
            else
            {
                SimultaneousSetChecked = false;
            }

            // Run-state defaults: both indices start at 0, AutotimeIndex at 18, no stop is
            // requested, and the oscilloscope and FFT are marked as cleared.
            StartIndex = 0;
            EndIndex = 0;
            AutotimeIndex = 18;		//初期選択あたり
            Stopflag = StopMode.Nothing;
            oscclear = true;
            fftclear = true;

            //ObserbleCollecyion<T>に対する変更を同じデータソースにバインドされているすべてのコントロールで同時に参照できる
            BindingOperations.EnableCollectionSynchronization(CheckPositionList, new object());

            // If the device already reports a running check, the captions become the stop actions.
            // Switch-box watching, its tab and its radio choice are disabled.
            if (this.IsRunningFromDevice())
            {
                //チェック実行中要素変更
                LeftButton = DECELERATION_STOP;
                RightButton = FORCE_STOP;
                SwitchboxWatchEnable = false;
                SwitchBoxTabEnabled = false;
                RadioSwitchBoxEnable = false;
            }
        }


        
        /// <summary>
        /// SMTViewModel（SMTWindow用ViewModelClass）生成
        /// </summary>
        /// <param name="existsInstance">インスタンス存在フラグ受取変数</param>
        /// <returns>インスタンス（自身）</returns>
        public static SMTViewModel CreateInstance(out bool existsInstance)
        {
            // existsInstance tells the caller whether an instance was already alive before this
            // call. Only the first call after start or after DestroyInstance runs the constructor
            // and its device reads.
            existsInstance = (Instance != null);

            if (Instance == null)
            {
                Instance = new SMTViewModel();
            }

            return Instance;
        }
        /// <summary>
        /// SMTViewModel（SMTWindow用ViewModelClass）破棄
        /// </summary>
        public static void DestroyInstance()
        {
            if (Instance != null)
            {
                // OnUninitialize(null) runs on the old instance before the reference is dropped.
                // The next CreateInstance builds a new one and reads the device again.
                Instance.OnUninitialize(null);
            }

            Instance = null;
        }
        #endregion  //#コンストラクタ

        #region コマンド

        /// <summary>
        /// Created on first access and then reused, so the view binds to the same request object
        /// every time.
        /// </summary>
        public IInteractionRequest SaveFileRequest
        {
            get
            {
                if (this.saveFileRequest_ == null)
                {
                    this.saveFileRequest_ = new InteractionRequest<SelectSaveFileNotification>();
                }

                return this.saveFileRequest_;
            }
        }


        /// <summary>
        /// One command per input slot, MaxsigCount in all, built on first access. labelIndex is
        /// copied inside the loop because a for-loop variable is shared by every iteration.
        /// Capturing i directly would make every command call InLeftClick with the final value,
        /// MaxsigCount.
        /// </summary>
        public List<ICommand> InLeftClickCommand
        {
            get
            {
                if (this.InLeftClickCommand_ == null)
                {
                    this.InLeftClickCommand_ = new List<ICommand>();

                    for (Int32 i = 0; i < MaxsigCount; i++)
                    {
                        Int32 labelIndex = i;
                        this.InLeftClickCommand_.Add(new DelegateCommand(() => { InLeftClick(labelIndex); }));
                    }
                }

                return this.InLeftClickCommand_;
            }
        }


        /// <summary>
        /// Uses the same per-slot pattern for right clicks, calling InRightClick with the slot's
        /// own copied index.
        /// </summary>
        public List<ICommand> InRightClickCommand
        {
            get
            {
                if (this.InRightClickCommand_ == null)
                {
                    this.InRightClickCommand_ = new List<ICommand>();

                    for (Int32 i = 0; i < MaxsigCount; i++)
                    {
                        Int32 labelIndex = i;
                        this.InRightClickCommand_.Add(new DelegateCommand(() => { InRightClick(labelIndex); }));
                    }
                }

                return this.InRightClickCommand_;
            }
        }
        /// <summary>
        /// The mouse-up counterpart of the left-click list, built the same way with a per-iteration
        /// index copy.
        /// </summary>
        public List<ICommand> InLeftClickUpCommand
        {
            get
            {
                if (this.InLeftClickUpCommand_ == null)
                {
                    this.InLeftClickUpCommand_ = new List<ICommand>();

                    for (Int32 i = 0; i < MaxsigCount; i++)
                    {
                        Int32 labelIndex = i;
                        this.InLeftClickUpCommand_.Add(new DelegateCommand(() => { InLeftClickUp(labelIndex); }));
                    }
                }

                return this.InLeftClickUpCommand_;
            }
        }

        /// <summary>
        /// The single commands below follow one pattern: the DelegateCommand is made on the first
        /// get and cached. Repeated bindings therefore share one instance and its handler.
        /// </summary>
        public ICommand ButtonTabTestCommand
        {
            get
            {
                if (this.ButtonTabTestCommand_ == null)
                {
                    this.ButtonTabTestCommand_ = new DelegateCommand(this.TabTest);
                }

                return this.ButtonTabTestCommand_;
            }
        }

        public ICommand ButtonTabSwitchCommand
        {
            get
            {
                if (this.ButtonTabSwitchCommand_ == null)
                {
                    this.ButtonTabSwitchCommand_ = new DelegateCommand(this.TabSwitch);
                }

                return this.ButtonTabSwitchCommand_;
            }
        }

        public ICommand ButtonTabRealCommand
        {
            get
            {
                if (this.ButtonTabRealCommand_ == null)
                {
                    this.ButtonTabRealCommand_ = new DelegateCommand(this.TabReal);
                }

                return this.ButtonTabRealCommand_;
            }
        }

        /// <summary>
        /// The oscilloscope positioning and realtime views each get their own cached command.
        /// </summary>
        public ICommand OscPositioningCommand
        {
            get
            {
                if (this.OscPositioningCommand_ == null)
                {
                    this.OscPositioningCommand_ = new DelegateCommand(this.OscPositioning);
                }

                return this.OscPositioningCommand_;
            }
        }



        public ICommand OscRealtimeCommand
        {
            get
            {
                if (this.OscRealtimeCommand_ == null)
                {
                    this.OscRealtimeCommand_ = new DelegateCommand(this.OscRealtime);
                }

                return this.OscRealtimeCommand_;
            }
        }

        public ICommand DataEvaluationCommand
        {
            get
            {
                if (this.DataEvaluationCommand_ == null)
                {
                    this.DataEvaluationCommand_ = new DelegateCommand(this.DataEvaluation);
                }

                return this.DataEvaluationCommand_;
            }
        }

        public ICommand DataAnalysisCommand
        {
            get
            {
                if (this.DataAnalysisCommand_ == null)
                {
                    this.DataAnalysisCommand_ = new DelegateCommand(this.DataAnalysis);
                }

                return this.DataAnalysisCommand_;
            }
        }

        public ICommand ButtonStartCommand
        {
            get
            {
                if (this.ButtonStartCommand_ == null)
                {
                    this.ButtonStartCommand_ = new DelegateCommand(this.Start);
                }

                return this.ButtonStartCommand_;
            }
        }

        public ICommand ButtonCloseXCommand
        {
            get
            {
                if (this.ButtonCloseXCommand_ == null)
                {
                    // The close button is bound to CloseandForceStop rather than to a plain close.
                    this.ButtonCloseXCommand_ = new DelegateCommand(this.CloseandForceStop);
                }

                return this.ButtonCloseXCommand_;
            }
        }

        public ICommand AutoStartStopCommand
        {
            get
            {
                if (this.AutoStartStopCommand_ == null)
                {
                    // Starting and stopping switch-box watching share this single command, bound
                    // to WatchStartStop.
                    this.AutoStartStopCommand_ = new DelegateCommand(this.WatchStartStop);
                }

                return this.AutoStartStopCommand_;
            }
        }
        public ICommand AutoZSTCommand
        {
            get
            {
                if (this.AutoZSTCommand_ == null)
                {
                    this.AutoZSTCommand_ = new DelegateCommand(this.AutoZST);
                }

                return this.AutoZSTCommand_;
            }
        }

        public ICommand OscSaveCommand
        {
            get
            {
                if (this.OscSaveCommand_ == null)
                {
                    this.OscSaveCommand_ = new DelegateCommand(this.OscSave);
                }

                return this.OscSaveCommand_;
            }
        }

        /// <summary>
        /// The three draw-mode commands for one-time, average and min/max each call their own draw
        /// method.
        /// </summary>
        public ICommand ButtonOneTimeCommand
        {
            get
            {
                if (this.ButtonOneTimeCommand_ == null)
                {
                    this.ButtonOneTimeCommand_ = new DelegateCommand(this.OneTimeDraw);
                }

                return this.ButtonOneTimeCommand_;
            }
        }
        public ICommand ButtonAverageCommand
        {
            get
            {
                if (this.ButtonAverageCommand_ == null)
                {
                    this.ButtonAverageCommand_ = new DelegateCommand(this.AverageDraw);
                }

                return this.ButtonAverageCommand_;
            }
        }
        public ICommand ButtonMinMaxCommand
        {
            get
            {
                if (this.ButtonMinMaxCommand_ == null)
                {
                    this.ButtonMinMaxCommand_ = new DelegateCommand(this.MinMaxDraw);
                }

                return this.ButtonMinMaxCommand_;
            }
        }
        /// <summary>
        /// The oscilloscope pause command is bound to OscPause.
        /// </summary>
        public ICommand ButtonOscPauseCommand
        {
            get
            {
                if (this.ButtonOscPauseCommand_ == null)
                {
                    this.ButtonOscPauseCommand_ = new DelegateCommand(this.OscPause);
                }

                return this.ButtonOscPauseCommand_;
            }
        }
        public ICommand ParaSaveCommand
        {
            get
            {
                if (this.ParaSaveCommand_ == null)
                {
                    this.ParaSaveCommand_ = new DelegateCommand(this.ParaSave);
                }

                return this.ParaSaveCommand_;
            }
        }
        /// <summary>
        /// RAMtoROM and ROMtoRAM have no Command suffix but are cached the same way. They call
        /// RAMtoROMWrite and ROMtoRAMWrite.
        /// </summary>
        public ICommand RAMtoROM
        {
            get
            {
                if (this.RAMtoROM_ == null)
                {
                    this.RAMtoROM_ = new DelegateCommand(this.RAMtoROMWrite);
                }

                return this.RAMtoROM_;
            }
        }
        public ICommand ROMtoRAM
        {
            get
            {
                if (this.ROMtoRAM_ == null)
                {
                    this.ROMtoRAM_ = new DelegateCommand(this.ROMtoRAMWrite);
                }

                return this.ROMtoRAM_;
            }
        }

        public ICommand ButtonResonanceClearCommand
        {
            get
            {
                if (this.ButtonResonanceClearCommand_ == null)
                {
                    this.ButtonResonanceClearCommand_ = new DelegateCommand(this.ResonanceClear);
                }

                return this.ButtonResonanceClearCommand_;
            }
        }
        /// <summary>
        /// Each LostFocus command wraps the handler of the same name, here LostFocusStartPosition.
        /// </summary>
        public ICommand LostFocusStartPositionCommand
        {
            get
            {
                if (this.LostFocusStartPositionCommand_ == null)
                {
                    this.LostFocusStartPositionCommand_ = new DelegateCommand(this.LostFocusStartPosition);
                }

                return this.LostFocusStartPositionCommand_;
            }
        }

        /// <summary>
        /// Eight copy commands, one per resonance candidate, each capturing its own labelIndex for
        /// ResonanceCopyWork.
        /// </summary>
        public List<ICommand> ResonanceCopyClickCommand
        {
            get
            {
                if (this.ResonanceCopyClickCommand_ == null)
                {
                    this.ResonanceCopyClickCommand_ = new List<ICommand>();

                    for (Int32 i = 0; i < 8; i++)
                    {
                        Int32 labelIndex = i;
                        this.ResonanceCopyClickCommand_.Add(new DelegateCommand(() => { ResonanceCopyWork(labelIndex); }));
                    }
                }

                return this.ResonanceCopyClickCommand_;
            }
        }
        /// <summary>
        /// Eight set commands that match the copy list and pass their index to ResonanceSetWork.
        /// </summary>
        public List<ICommand> ResonanceSetClickCommand
        {
            get
            {
                if (this.ResonanceSetClickCommand_ == null)
                {
                    this.ResonanceSetClickCommand_ = new List<ICommand>();

                    for (Int32 i = 0; i < 8; i++)
                    {
                        Int32 labelIndex = i;
                        this.ResonanceSetClickCommand_.Add(new DelegateCommand(() => { ResonanceSetWork(labelIndex); }));
                    }
                }

                return this.ResonanceSetClickCommand_;
            }
        }
        /// <summary>
        /// The constructor runs NotchReception directly, and this command exposes the same method
        /// to the view.
        /// </summary>
        public ICommand NotchReceptionCommand
        {
            get
            {
                if (this.NotchReceptionCommand_ == null)
                {
                    this.NotchReceptionCommand_ = new DelegateCommand(this.NotchReception);
                }

                return this.NotchReceptionCommand_;
            }
        }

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

        /// <summary>
        /// The last of the LostFocus commands, wrapping LostFocusTrqStop.
        /// </summary>
        public ICommand LostFocusTrqStopCommand
        {
            get
            {
                if (this.LostFocusTrqStopCommand_ == null)
                {
                    this.LostFocusTrqStopCommand_ = new DelegateCommand(this.LostFocusTrqStop);
                }

                return this.LostFocusTrqStopCommand_;
            }
        }
        #endregion  //#コマンド
    }
}
