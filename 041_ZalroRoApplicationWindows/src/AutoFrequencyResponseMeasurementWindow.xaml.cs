/*
 * Holds the state and start-up logic of a WPF window for automatic frequency response measurement
 * on a USB-connected servo device, with the data set, graph cursor, XML tag names and localized
 * messages that the rest of the class uses. The constructor runs several gate checks before
 * `InitializeComponent`: a duplicate-window check, an already-opened message check, a
 * bulk-transfer check and, for VPS, a firmware check. Any failing gate closes the window and
 * returns, leaving `usb` null. `Show` then displays the window only when `usb` was set, so a
 * refused window never appears. The base class gets a shared data set from
 * `CreateDataSetInstance`. It reports changes through `OnDataChanged`, which routes cursor ids and
 * plain ids to different handlers.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Model;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Service;
using ZalroRo.GraphDataConverter.FrequencyResponce;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace ZalroRo.Application.Windows
{
    public partial class AutoFrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// Declares the Win32 `MessageBoxW` entry point with Unicode marshalling. The int it
        /// returns is the id of the button the user pressed, and `uType` carries the button and
        /// icon flags.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxW(System.IntPtr hWnd, string lpText, string lpCaption, uint uType);

        /// <summary>
        /// Stays null until the constructor reaches `Usb.Usb.GetUsbObjet()`, and the VPS firmware
        /// check sets it back to null. `Show` reads it to decide whether to display the window, so
        /// it also tells whether construction passed every gate.
        /// </summary>
        private Usb.Usb usb = null;
        private GlobalVariableSet global = null;

        /// <summary> 各窓で保持しているシリーズ情報</summary>
        private string series = null;
        private int fftStatus = 0;

        private List<AutoTuningLevelSettingFile.ItemStruct> atlList_ = null;

        /// <summary> データクラス</summary>
        private RealTimeGainAdjustmentDataSet dataSet_ = null;

        private List<int> levelData = new List<int>();

        //# データ編集編集中
        private bool isEditing = false;

        //# ステータス表示用プロバイダ
        private IStatusProvider statusProvider_;

        /// <summary>
        /// A `DispatcherTimer` raises `Tick` on the dispatcher thread that created it, so its
        /// handlers can touch window controls without marshalling.
        /// </summary>
        private DispatcherTimer DataReceptionTimer;
        private int numberOfNodata = 0;
        private const int maxOfNodata = 300;
        private bool isRun = false;
        private bool isDirty = false;
        private int numberOfdata = 0;
        private int numberOfReceived = 0;
        private int numberOfMeasurement = 0;
        private int[,] readBuffer;
        private bool isFftDataValid = false;
        private GraphCursorControl cursor;
        /// <summary>
        /// Taken from the shared `Instance` at field initialisation, so this window works on the
        /// same model object as any other code using that instance.
        /// </summary>
        private RealTimeServoAdjustmentModel model_ = RealTimeServoAdjustmentModel.Instance;
        private NotchFilterPanelViewItem notchFilterVm_;

        private int validAddAmpSpeed = 0;
        private int validAddAmpOffSet = 0;
        private int validAddAmpTime = 0;
        private int validMaxAmp = 0;
        private int validMeasuringTimes = 0;

        private MultiDeltaData ampGraphData = null;
        private LogScale ampXScale = null;
        private Scale2 ampYScale = null;

        private MultiDeltaData phGraphData = null;
        private LogScale phXScale = null;
        private Scale2 phYScale = null;

        /// <summary>
        /// The collections below start out empty rather than null, so code can add to or enumerate
        /// them before any measurement has run.
        /// </summary>
        private List<FrequencyResponceMeasurementData> freqRspMesDataList = new List<FrequencyResponceMeasurementData>();

        private List<Point> ampPointList = new List<Point>();
        private List<Point> phPointList = new List<Point>();

        private List<Point> peakAmpList = new List<Point>();
        private List<Point> peakPhList = new List<Point>();

        private readonly double INVALID_JUDGMENT_RANGE = 20; // ±20

        private List<double> notchInvalidFreqList = new List<double>();

        private double responsFreq = 0;
        private double old_ResponsFreq;
        private double phaseInversionFreq = 0;
        private double old_PhaseInversionFreq;
        private double lowPassFilterFreq = 0;
        private int responsUpCount = 0;
        private int responsDownCount = 0;
        private bool responsDownFlag = false;
        private bool adjustmentCompFlag = false;
        private string logData;
        /// <summary>
        /// The `TimeSpan(days, hours, minutes, seconds, milliseconds)` overload is used here, so
        /// this value spans 992 milliseconds.
        /// </summary>
        private readonly System.TimeSpan timeSpan1000ms_ = new System.TimeSpan(0, 0, 0, 0, 992);

        private int multiInertiaCount = 0;
        private List<double> multiInertiaFreq;
        private double ampAverage = 0.0;
        private double ampStdev = 0.0;

        private bool lvDownFlag = false;
        private int lvUpVal = 0;
        private int nextNotchNo = 0;
        private double nextNotchFreq = 0;

        private int fBFilterIndex = 0;
        private double inertiaRatio = 0;
        private const double JUDGE_INERTIA_RATIO = 999999;
        private const int JUDGE_NOTCH_FILTER_COUNT = 3;
        const int WINDOW_STARUP_RETRY_COUNT = 5;
        int windowRetry = 0;
 
        private System.Windows.Threading.DispatcherTimer aTimer;
        private FrequencyResponseMeasurementDataSet ds;
        private bool showInfoFlag = true;
        private int baseTimes = 0;
        private double clockBaseTime = 0.0;
        private int analysisFreq = 0;
        private Usb.Usb.MotorTypes motorType;
        private Usb.Usb.ExtensionBordTypes extensionBoard;
        private string openXmlFile;
        private FrequencyResponceDataConverter graphDataConverter_ = null;

        private double[] amplGraphDataBuffer_ = null;
        private double[] phaseGraphDataBuffer_ = null;

        const int GAIN_0_INDEX = 0;

        const int TAB_ITEM_COUNT = 5;
        const int STEP_COUNT = 4;
        const int TAB_PARAMETER_COUNT = 8;

        /// <summary>
        /// The tab indices run 0 to 4, which matches `TAB_ITEM_COUNT` of 5: one auto-tuning-level
        /// tab followed by the four step tabs counted by `STEP_COUNT`. The row indices below run 0
        /// to 7, which matches `TAB_PARAMETER_COUNT` of 8.
        /// </summary>
        const int ATLV_TAB_INDEX = 0;
        const int STEP_1_TAB_INDEX = 1;
        const int STEP_2_TAB_INDEX = 2;
        const int STEP_3_TAB_INDEX = 3;
        const int STEP_4_TAB_INDEX = 4;

        const int STEP_1_INDEX = 0;
        const int STEP_2_INDEX = 1;
        const int STEP_3_INDEX = 2;

        const int ROW_1_INDEX = 0;
        const int ROW_2_INDEX = 1;
        const int ROW_3_INDEX = 2;
        const int ROW_4_INDEX = 3;
        const int ROW_5_INDEX = 4;
        const int ROW_6_INDEX = 5;
        const int ROW_7_INDEX = 6;
        const int ROW_8_INDEX = 7;

        const int BUFFA_OVER = 4;
        const int TIME_OUT = 5;
        const int VPH_EEPROM_TO_RAM_OFFSET = 5000;

        const string XML_TAG_GROUP = "group";
        const string XML_TAG_STEP = "step";
        const string XML_TAG_PARAMETER = "parameter";
        const string XML_TAG_AUTO_TUNING_LEVEL = "auto_tuning_level";
        const string XML_TAG_FB_FILTER_SETTING = "fb_filter_setting";

        const string XML_ATTRIBUTE_CAPTION = "caption";
        const string XML_ATTRIBUTE_NO = "no";
        const string XML_ATTRIBUTE_MIN_VALUE = "min_value";
        const string XML_ATTRIBUTE_MAX_VALUE = "max_value";
        const string XML_ATTRIBUTE_DEVICE_NO = "device_no";
        const string XML_ATTRIBUTE_UNIT = "unit";
        const string XML_ATTRIBUTE_PRECISION = "precision";
        const string XML_ATTRIBUTE_REF_PRECISION = "ref_precision";
        const string XML_ATTRIBUTE_INIT_VALUE = "init_value";
        const string XML_ATTRIBUTE_CANDIDATE = "candidate";
        const string XML_ATTRIBUTE_CANDIDATE_VALUE = "candidate_value";
        const string XML_ATTRIBUTE_RESTORE_DEVICE_ADDRESS = "device_address";
        const string XML_ATTRIBUTE_GAIN0_INIT_LV_DATA = "gain0_init_level_data";
        const string XML_ATTRIBUTE_GAIN1_INIT_LV_DATA = "gain1_init_level_data";
        const string XML_ATTRIBUTE_GAIN2_INIT_LV_DATA = "gain2_init_level_data";
        const string XML_ATTRIBUTE_GAIN3_INIT_LV_DATA = "gain3_init_level_data";
        const string XML_ATTRIBUTE_GAIN0_REF_LV_DATA = "gain_Ref_level_data";
        const string XML_ATTRIBUTE_VALUE = "value";
        const string XML_ATTRIBUTE_PEAK_LV = "peak_level";
        const string XML_ATTRIBUTE_Q = "q";

        const char PIPE = '|';
        const int REFLECTION_WAIT_TIME = 50;
        const int LOG_EVENT_ID = 20813;
        const double INIT_PEAK_RANGE = 0.05;

        private AutoFrequencyResponseMeasurementWindow.GraphSettingStruct GRAPH_SETTING;
        private AutoFrequencyResponseMeasurementWindow.DisplaySettingStruct DISPLAY_SETTING;
        private AutoFrequencyResponseMeasurementWindow.MeasurementContidionStruct MEASUREMENT_CONDITION;
        private AutoFrequencyResponseMeasurementWindow.AtTuneLvRestoreSettingStruct AT_TUNE_LV_RESTORE_SETTING;
        private AutoFrequencyResponseMeasurementWindow.AtTuneDetectionSettingStruct AT_TUNE_DETECTION_SETTING;

        private ZalroRo.DataEditingSoftware.WindowSettings.Frequency.NotchFilters notchFilter_;

        const int SWITCHING_NORMAL_MODE = -2;

        private string FILE_EXTENTION;
        private string SAVE_FILE_FILTER;
        private string FILE_FILTER;
        private string savedFilePath = "";
        private string dataFileSuffix = "";
        private string extCheckModelType = "";
        private string extCheckFunction = "";
        private List<ResourceUtility.FileType> extCheckFileTypes = new List<ResourceUtility.FileType>();
        private AsyncUpdater stepItemDeviceValuesUpdater_ = new AsyncUpdater();
        private AdjustmentMode CurrentMode = AdjustmentMode.Start;
        private readonly string SETTING_FILE = "";
        private readonly string rtgFileName = "";
        /// <summary>
        /// The standard XML declaration with UTF-8 encoding, kept as text so it can be written
        /// verbatim ahead of the generated elements.
        /// </summary>
        private const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
        private const string XML_ATTRBT_VERSION = "version";
        private const string XML_ATTRBT_AMPLITUDE = "amplitude";
        private const string XML_ATTRBT_PHASE = "phase";
        private const string XML_ATTRBT_LINECOLOR = "line_color";
        private const string XML_ATTRBT_BACKCOLOR = "background_color";
        private const string XML_ATTRBT_LINEWIDTH = "line_width";
        private const string XML_ATTRBT_GRAPH_TYPE = "graph_type";
        private const string XML_ATTRBT_FFTWINDOW = "fftwindow";
        private const string XML_ATTRBT_SEQNO = "sequence_No";
        private const string XML_ATTRBT_MEASURING_TIMES = "measuring_times";
        private const string XML_ATTRBT_DATA_COUNT = "data_count";
        private const string XML_ATTRBT_DATAFREQ = "data_freaquency";
        private const string XML_ATTRBT_RE = "re";
        private const string XML_ATTRBT_IM = "im";
        private const string XML_ATTRBT_SPEED_COMMAND = "speed_command_value";
        private const string XML_ATTRBT_SPEED_FEEDBACK = "speed_feedback_value";
        private const string XML_TAG_FREQRESP = "frequencyresponsedata";
        private const string XML_TAG_SOFTWAREINFO = "software_info";
        private const string XML_TAG_DISP_CONDITION = "disp_condition";
        private const string XML_TAG_NOTCHFILTER = "notchfilter";
        private const string XML_TAG_MEASUREMENT_COND = "measurement_condition";
        private const string XML_TAG_SPECTRUM = "spectrum";
        private const string XML_TAG_ITEM = "item";
        /// <summary>
        /// The node paths join tag names with "/" into XPath-style relative paths. For example,
        /// `NODE_PATH_Item` resolves to `frequencyresponsedata/spectrum/item`, so renaming a tag
        /// constant also changes every path built from it.
        /// </summary>
        private const string NODE_PATH_SOFTWAREINFO = XML_TAG_FREQRESP + "/" + XML_TAG_SOFTWAREINFO;
        private const string NODE_PATH_DISP_CONDITION = XML_TAG_FREQRESP + "/" + XML_TAG_DISP_CONDITION;
        private const string NODE_PATH_NOTCHFILTER = XML_TAG_FREQRESP + "/" + XML_TAG_NOTCHFILTER;
        private const string NODE_PATH_MEASUREMENT_COND = XML_TAG_FREQRESP + "/" + XML_TAG_MEASUREMENT_COND;
        private const string NODE_PATH_SPECTRUM = XML_TAG_FREQRESP + "/" + XML_TAG_SPECTRUM;
        private const string NODE_PATH_Item = XML_TAG_FREQRESP + "/" + XML_TAG_SPECTRUM + "/" + XML_TAG_ITEM;

        /// <summary>リアルタイムゲイン調整窓設定ファイル確認用フラグ</summary> 
        private bool isLoadFlg;

        #region キャプチャ処理
        /// <summary>ハードコピーボタンフラグ</summary>
        private bool captureBusy = false;
        /// <summary>ハードコピータイマー</summary> 
        System.Windows.Threading.DispatcherTimer hcopyTimer;
        #endregion

        bool errMsgFlag;

        /// <summary>リアルタイムゲイン調整窓開く寸前　Run状態</summary>
        bool oldRun = false;
        /// <summary>トルク指令フィルタ確認フラグ</summary>
        private bool trqCmdFilterFlag = false;

        int initNotchCount = 0;

        /// <summary>エラーコード #0</summary> 
        private const int ERROR_CODE_0 = 0;

        private AutoRealTimeGainAdjustmentWindow rTGAWindow;
        private int[] gainParaData;

        #region メッセージ
        /// <summary>
        /// Builds a file-dialog filter entry in the `label|pattern` form: the localized caption
        /// plus "(*.*)" is the visible label, and `*.*` after the pipe is the pattern the dialog
        /// matches.
        /// </summary>
        private readonly string ALL_FILE_FILTER = LanguageXmlSettings.getValue("commonAllFileFilter") + "(*.*)|*.*";

        #region 共通
        private readonly string MESSAGE_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
        /// <summary> USB通信エラーメッセージ　#1</summary> 
        private readonly string USB_OPEN_ERR = LanguageXmlSettings.getValue("commonUsbOpenError");
        /// <summary> USB通信エラーメッセージ　#2</summary> 
        private readonly string USB_ACCESS_ERR = LanguageXmlSettings.getValue("commonUsbAccessError");
        /// <summary> USB通信エラーメッセージ　#2</summary> 
        private readonly string MESSAGE_CONNECT_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        /// <summary> 測定状態でない</summary> 
        private readonly string START_DBGMD = LanguageXmlSettings.getValue("frequencySpectrumNotSetDevice");
        /// <summary> 不正なデータが送られてきました</summary> 
        private readonly string ILLEGAL_SPECTRUMDT = LanguageXmlSettings.getValue("frequencyResponseIllegalData");
        /// <summary>測定終了しました</summary> 
        private readonly string MEASUREMENT_END = LanguageXmlSettings.getValue("mainToolBarEndMenu");
        /// <summary> バッファオーバが発生しました</summary> 
        private readonly string BUFFEROVER_ERR = LanguageXmlSettings.getValue("frequencyResponseBufferOver");
        /// <summary> バッファエンプティが発生しました</summary> 
        private readonly string BUFFEREMP_ERR = LanguageXmlSettings.getValue("frequencySpectrumBufferEmp");
        /// <summary>周波数スイープパルス異常(500ms=[0]レコード)</summary> 
        private readonly string RESPONSE_ERR1 = LanguageXmlSettings.getValue("frequencyResponseError1");
        /// <summary>周波数スイープパルス異常(0ms=[0]レコード)</summary> 
        private readonly string RESPONSE_ERR2 = LanguageXmlSettings.getValue("frequencyResponseError2");
        /// <summary>測定失敗</summary> 
        private readonly string MEASUREMENT_FAILURE = LanguageXmlSettings.getValue("frequencySpectrumMeasurementFailure");
        /// <summary>測定中に閉じられない</summary> 
        private readonly string ONCLOSING_ERR = LanguageXmlSettings.getValue("frequencySpectrumUnClosingErr");
        /// <summary>測定中に閉じられない２</summary> 
        private readonly string ONCLOSING_ERR2 = LanguageXmlSettings.getValue("frequencySpectrumUnClosingErr2");
        /// <summary> 不正な文字方法</summary> 
        private readonly string NUMERICAL_ERR = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        /// <summary> 小数値入力不可</summary> 
        private readonly string INTEGER_ERR = LanguageXmlSettings.getValue("commonNotWholeNumber");
        /// <summary> 範囲外の整数値</summary> 
        private readonly string OUT_OF_VALUE_ERR = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");
        /// <summary>ダンプデータ確認メッセージ</summary> 
        private readonly string STACKTRACE = LanguageXmlSettings.getValue("mainToolBarStackTraceMessage");
        /// <summary>is VC2 error dialog title</summary> 
        private readonly string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        /// <summary>is VPH error dialog title </summary> 
        private readonly string VPH_COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        #endregion
 
        /// <summary>開始時ワーニングメッセージ</summary> 
        private readonly string BIGINNING_WNG_MESSEGE = LanguageXmlSettings.getValue("frequencyResponseDialogBeginning");
        private readonly string CHECK_MEASURING_FREQ_WARNING = LanguageXmlSettings.getValue("frequencyResponseCheckMesuaringFreqWarning");

        /// <summary> デバイス対応不可</summary> 
        private readonly string DEVICE_UNSUPPORTED = LanguageXmlSettings.getValue("commonFrequencyUnsupportedMessage");
        /// <summary>SettingFileMissing</summary> 
        private readonly string SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        /// <summary>SettingFileMissing2</summary> 
        private readonly string SETTING_FILE_ERROR_CRITICAL = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");
        private readonly string CLOSING_MESSAGE_VC2 = LanguageXmlSettings.getValue("frequencyResponseClosingMessage");
        private readonly string CLOSING_MESSAGE_VPS = LanguageXmlSettings.getValue("frequencyResponseClosingMessageVPS");
        private readonly string CLOSING_MESSAGE_VPH = LanguageXmlSettings.getValue("commonSwitchingNormalModeMessage");
        /// <summary>その他窓と取込測定機能を行うメッセージ</summary> 
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
        /// <summary>sscnet3接続エラー</summary> 
        private readonly string MESSAGE_SSCNET3_CONNECT_ERROR = LanguageXmlSettings.getValue("sscnet3ConnectError");
        /// <summary>mechatrolink3接続エラー</summary> 
        private readonly string MESSAGE_MECHATROLINK3_CONNECT_ERROR = LanguageXmlSettings.getValue("mechatrolink3ConnectError");
        private readonly string MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR = LanguageXmlSettings.getValue("commonExtensionBoardConnectError");
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");
        private readonly string ALREADY_MEASURED = LanguageXmlSettings.getValue("commonAlreadyMeasured");
        /// <summary> 応答データなし</summary> 
        private readonly string NON_RESPONSE_DATA = LanguageXmlSettings.getValue("frequencyResponseNONResponseData");
        /// <summary> OBDELOR バッファが、あふれそうになりました。</summary>
        private readonly string OBDELOR_DATA_BUFFER_OVER = LanguageXmlSettings.getValue("ObdeLorDataBufferOver");
        /// <summary> OBDELOR 測定データの取り込み時にタイムアウトが発生しました。</summary>
        private readonly string OBDELOR_DATA_TIMEOUT = LanguageXmlSettings.getValue("ObdeLorDataTimeout");

        /// <summary>周波数応答</summary> 
        private readonly string WINDOW_TITLE = LanguageXmlSettings.getValue("frequencyResponseTitle");
        /// <summary>周波数 [Hz]</summary> 
        private readonly string FREQENCY_HZ = LanguageXmlSettings.getValue("commonFrequencyHz");
        /// <summary>自動</summary> 
        private readonly string AUTOMATIC = LanguageXmlSettings.getValue("commonAutomatic");
        /// <summary>振幅・位相特性 [db]</summary>
        private readonly string AMP_DB = LanguageXmlSettings.getValue("frequencyResponseAmplitudeDb");
        /// <summary>振幅・位相特性 [°]</summary>
        private readonly string PHASE_DEG = LanguageXmlSettings.getValue("frequencyResponsePhaseDeg");
        #endregion

        /// <summary>探査結果判定 開始フラグ</summary>
        private System.Nullable<bool> autoTuneStatus_ = true;

        /// <summary>トルク指令フィルタ１段を確認フラグ</summary>
        private bool TrqFilter1stFlag = true;

        #region 定数

        /// <summary>表示タニ_アラーム</summary>
        private readonly string ALARM_TOOLTIP = LanguageXmlSettings.getValue("mainToolBarAlarmTooltip");
        /// <summary>表示タニ_ワーニング</summary>
        private readonly string WARNING_TOOLTIP = LanguageXmlSettings.getValue("mainToolBarWarningTooltip");
        #endregion
        #region   応答計測トルクイゲイン
        /// <summary>
        /// These two arrays are parallel by index, with four entries each: entry i pairs a start
        /// address with a count of 25. The start addresses step by 60, from 428 to 608, so any
        /// change must keep both arrays the same length and in the same order.
        /// </summary>
        private int[] gainParaStartAddress = { 428, 488, 548, 608 };
        private int[] gainParaCount = { 25, 25, 25, 25 };
        #endregion
 
        #region WindowBase 抽象メソッド
        /// <summary>
        /// オーバーライド元ではカレントディレクトリをアプリの
        /// フォルダに設定しないのでdllの呼び出し時は引数に
        /// フルパスをつける必要がある
        /// </summary>
        protected override System.Uri CtrlVisibilityFile
        {
            // Returns a new relative `Uri` on every call. Because of `UriKind.Relative`, where it
            // resolves depends on the base location the caller applies.
            get
            {
                // 共有IF
                return new System.Uri("./Visibilities/SampleVisibilities.xml", System.UriKind.Relative);
            }
        }

        /// <summary>データセットの生成</summary>
        /// <returns>ユニークなIDを割り当てたデータセット。</returns>
        protected override DataSet CreateDataSetInstance()
        {
            // ダイアログ、編集ボタン、グラフ、カーソル、のデータセットは共有化する
            ds = new FrequencyResponseMeasurementDataSet();
            // The cursor control is built on the same data set's `CursorData`, so cursor moves
            // raise change notifications on the data set this window watches. Each call replaces
            // both `ds` and `cursor` together.
            cursor = new GraphCursorControl(ds.CursorData);
            return ds;
        }

        /// <summary>データセットの初期化</summary>
        /// <param name="data">対象のデータセット。</param>
        protected override void InitializeDataSet(DataSet data)
        {
        }

        /// <summary>データが変更された場合の処理。</summary>
        /// <param name="data">対象のデータセット。</param>
        /// <param name="chgVar">変更された変数。</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {

            // The `as` casts yield null instead of throwing when the data set or the changed
            // variable has another type. A null `DataIndex` ends handling at once.
            FrequencyResponseMeasurementDataSet fr = data as FrequencyResponseMeasurementDataSet;
            DataIndex dtIdx = chgVar as DataIndex;
            if (dtIdx == null)
            {
                return;
            }
            #region データ変化

            // The id is split on underscores to pick a handler. "cursor_x" gives two parts with
            // "cursor" first, so `cursorDataChanged` receives "x". An id without an underscore
            // gives one part and goes to `dataChanged`. An id with two or more parts and a
            // different first part matches neither branch and is ignored.
            string[] ids = dtIdx.Id.Split(new char[] { '_' });
            if (ids.Length >= 2)
            {
                // カーソル
                if (ids[0] == "cursor")
                {
                    cursorDataChanged(fr, dtIdx, ids[1]);
                }
            }
            else
            {
                dataChanged(fr, dtIdx);
            }
            #endregion
        }

        #endregion

        #region インスタンス化処理
        /// <summary>
        /// AutoFrequencyResponseMeasurementWindowのコンストラクタ。
        /// </summary>
        public AutoFrequencyResponseMeasurementWindow(ConnectingDevice connection, IStatusProvider statusProvider)
        {
            // Cleared before any gate check so that every early return below leaves `usb` null,
            // which keeps `Show` from displaying a window that has already closed itself.
            usb = null;

            // The connection and status provider are stored before any check, so they are set even
            // on the paths that close the window.
            this.connection_ = connection;
            this.statusProvider_ = statusProvider;

            global = GlobalVariableSet.Instance;

            series = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SERIES) as string;

            // The viewer subclass skips this whole block, so a viewer bypasses the
            // duplicate-window, already-opened and bulk-transfer checks.
            if (!(this is AutoFrequencyResponseMeasurementViewer))
            {
                // When another window of this type is found, it is restored from minimised and
                // activated, and this new instance closes itself. Only one measurement window is
                // therefore in use at a time.
                WindowBase win = GetWindowByType(typeof(AutoFrequencyResponseMeasurementWindow), this);

                if (win != null)
                {
                    //最小化してたら、表示する
                    if (win.WindowState == WindowState.Minimized)
                    {
                        win.WindowState = WindowState.Normal;
                    }
                    //アクティブにする
                    win.Activate();
                    this.showInfoFlag = false;
                    this.Close();
                    return;
                }
                else
                {
                    // A non-empty message means the window must not open for this series; it is
                    // shown as an error and the window closes. An empty string lets construction
                    // continue.
                    string msg = GetMessageAlreadyOpend(this, series);
                    if (msg != "")
                    {
                        MessageBox.Show(msg, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                        this.showInfoFlag = false;
                        this.Close();
                        return;

                    }
                    else
                    {
                        //取り込み状態チェック
                        if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
                        {
                            MessageBox.Show(this.BULKDATA_SENDRECEIVE, this.COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            this.Close();
                            return;
                        }

                    }
                }

            }
            //---------------------------
            // デバイス接続情報
            //---------------------------
            usb = Usb.Usb.GetUsbObjet();

            this.SETTING_FILE = ".\\Resources\\";
            string folder = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());
            // VC2 and VPH use the common dialog title, while VPS uses its own. Any other series,
            // including null, keeps the title from the field initializer. A readonly field can
            // still be reassigned here because the assignment is inside the constructor.
            switch (series)
            {
                case "VC2":
                    COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
                    break;
                case "VPS":
                    COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitleVPS");
                    if (!(this is AutoFrequencyResponseMeasurementViewer) &&  usb != null)
                    {
                        try
                        {
                            // VPS devices whose software version is below 10 are refused. Clearing
                            // `usb` before `Close` keeps `Show` from displaying this instance.
                            if (usb.VPSSoftVersion() < 10)
                            {
                                MessageBox.Show(this.DEVICE_UNSUPPORTED, this.COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                                this.showInfoFlag = false;
                                usb = null;
                                this.Close();
                                return;
                            }
                        }
                        catch (UsbException)
                        { 

                        }
                        
                    }
                    break;
                case "VPH":
                    COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
                    break;

            }
            // The setting file path is the data-version folder joined with a resource file name
            // chosen for this series, for every function and motor class, and the automatic
            // frequency response GUI file type.
            this.SETTING_FILE = System.IO.Path.Combine(folder, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, series, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.GUI_AutoFrequencyResponse, ResourceUtility.MOTORCLS_ALL, "", true));
            this.rtgFileName = this.getSettingsFile();

            dataFileSuffix = global.GetValue(GlobalVariableSet.GlobalKeys.Suffix) as string;
            // `as string` yields null when the Suffix value is missing or is not a string, and
            // `Length` would then throw. The global must therefore hold a string. A non-empty
            // suffix such as "A" becomes "_A", and an empty one stays empty.
            if (dataFileSuffix.Length > 0)
            { 
                dataFileSuffix = "_" + dataFileSuffix;
            }

            this.extCheckModelType = series;
            this.extCheckFunction = ResourceUtility.FUNCTION_ALL;
            // The list is cleared before the add, so it always holds exactly one file type, the
            // frequency response data file, for the extension check against this series and all
            // functions.
            this.extCheckFileTypes.Clear();
            this.extCheckFileTypes.Add(ResourceUtility.FileType.DAT_FrequencyResponse);

            // Reached only when no gate closed the window, so a refused instance never loads its
            // XAML content.
            InitializeComponent();
        }

        public new void Show()
        {
            // The OBDELOR singleton is read before the `usb` check, and the minimise-and-hide
            // branch below does not depend on `usb`.
            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (usb != null)
            {
                // `Show` is declared with `new`, so this body runs only when the window is called
                // through this type. A call through a base-class reference goes straight to the
                // base `Show` and skips the `usb` gate.
                base.Show();
            }
            // When the OBDELOR HideAndClose count is above 3, the window is shown first, then
            // minimised and hidden, so it exists without being visible.
            if (obdeLorData != null && obdeLorData.HideAndClose > 3)
            {
                this.WindowState = WindowState.Minimized;
                this.Hide();
            }
        }

        /// <summary>
        /// 拡張子の秘匿化変更処理
        /// </summary>
        /// <returns></returns>
        protected override string getExtWindowKey()
        {
            // Returns a fixed key that is the same for every instance. The base class uses it to
            // look up the extension-hiding setting for this window's files.
            return "extCharForFrequencyResponce";
        }

        #endregion
    }
}
