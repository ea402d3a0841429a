/*
 * Measures a frequency spectrum from a USB device, plots it on a logarithmic frequency axis with a
 * peak-hold trace and two cursors, and saves or reloads it as XML. Opening the window reads the
 * settings XML into specDataStruct, fills the combo boxes and queries the device; a
 * FrequencySpectrumViewer loads a file instead. Start configures the device and the buffers, and a
 * BackgroundWorker polls until a frame is complete. The completion handler on the UI thread then
 * copies, converts, draws and restarts, until stop clears isRun. Every path that marks the window
 * as measuring must release that global state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;

using ZalroRo.Application.Controls;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using ZalroRo.Common.Config;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Spectrum;
using ZalroRo.DataEditingSoftware.IOData.Frequency;
using ZalroRo.DataEditingSoftware.IOData.Frequency.Spectrum;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.GraphDataConverter;
using ZalroRo.GraphDataConverter.FrequencySpectrum;
using ZalroRo.SystemCommon;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Xml;
using ZalroRo.Resource;
using System.Reflection;

namespace ZalroRo.Application.Windows
{
	/// <summary>
	/// FrequencySpectrumWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class FrequencySpectrumWindow : WindowBase
	{
		/// <summary>
		/// USB wrapper shared by the application. It stays null when the constructor bails out
		/// early, and Show, OnClosing and myClose test it for null to tell a window that never
		/// fully opened from a working one.
		/// </summary>
		ZalroRo.Application.Usb.Usb usb;

		private GlobalVariableSet global = ZalroRo.Application.Data.GlobalVariableSet.Instance;
		/// <summary>
		/// Starts as "VC2" and is replaced by the global DeviceSeries value only when that value is
		/// a string. It picks the branch for device checks, settings keys (suffix A, B or C), file
		/// dialog filters and extension checks.
		/// </summary>
		private string currentDeviceSeries = "";

		private ZalroRo.Service.IStatusProvider statusProvider_;

		private System.Windows.Threading.DispatcherTimer DataReceptionTimer = null;

		/// <summary>
		/// Counts consecutive reads that found the receive FIFO empty. Any successful read resets
		/// it to 0, and reaching maxOfNodata (100) makes myThreadRunSub report timeOut instead of
		/// bufferEmpty.
		/// </summary>
		private int numberOfNodata;
		private const int maxOfNodata = 100;

		/// <summary>
		/// True while measuring should go on. The UI thread writes it (start click, stopRun,
		/// myClose) and the background worker reads it in its loop, so clearing it is how a running
		/// frame loop is told to finish.
		/// </summary>
		private bool isRun;
		/// <summary>
		/// Set when a measurement starts and cleared after a successful save. printButton_Click
		/// uses it to decide whether the saved file's name and time still describe what is on
		/// screen.
		/// </summary>
		private bool isDirty;

		/// <summary>
		/// Notch filter settings as last written by Write_Xmlfile. Printing compares the current
		/// notch filter output with it to detect changes made after the last save.
		/// </summary>
		private ZalroRo.DataEditingSoftware.IOData.Frequency.NotchFilters savedNotchFilterData_;
		/// <summary>
		/// Analysis frequency read from the device, with 10000 before any read.
		/// CreateMeasurementFrequencyComboBox derives the selectable maximum frequencies from it,
		/// and CheckAnalysisFrequency and CheckDeviceInformation compare later device readings
		/// against it.
		/// </summary>
		private int analysisFreq  = 10000;
		private string savedFilePath = "";
		/// <summary>
		/// Suffix from the global Suffix value, with "_" prepended when it is not empty (suffix "X"
		/// becomes "_X"). The save dialog's filter format string receives it twice.
		/// </summary>
		private string dataFileSuffix = "";
		/// <summary>
		/// Samples per frame, taken from the selected Frequency's RecieveDataCount in
		/// spectrumSetting, or set to the item count when a file is read. It sizes readBuffer and
		/// saveBuffer and ends the polling loop.
		/// </summary>
		private int numberOfdata;
		/// <summary>
		/// Running sample count that SpectrumReceive updates by reference. A frame is complete once
		/// it reaches numberOfdata, and it is reset to 0 before each frame starts.
		/// </summary>
		private int numberOfReceived;
		private int numberOfMeasurement;
		/// <summary>
		/// readBuffer receives the frame in progress, while saveBuffer holds the last completed
		/// frame that is drawn, handed to the data set and saved. recveEnd copies one into the
		/// other and then gives readBuffer a fresh array.
		/// </summary>
		private int[] readBuffer;
		private int[] saveBuffer;
		/// <summary>
		/// drawGraph draws only an empty panel until this is true. It becomes true after the first
		/// completed frame or a successful file load, and Loaded clears it for a measuring window.
		/// </summary>
		private bool isfftSumBufferValid;
		BackgroundWorker background;
		/// <summary>
		/// True from the moment DoWork starts until backgroundCompleted finishes. A start click
		/// made while it is still true is refused, so two workers never poll the device at once.
		/// </summary>
		bool isBackgroundRun;

		/// <summary>
		/// grahpData holds the current spectrum and grahpDataP the peak-hold trace. setGraphArea
		/// creates both with logarithmic X, and drawGraph clears and refills them on every redraw.
		/// </summary>
		private MultiDeltaData grahpData;
		private MultiDeltaData grahpDataP;

		private LogScale xScale;
		private Scale2 yScale;

		private FrequencySpectrumDataSet ds;
		/// <summary>
		/// selectedTargetType follows the measurement combo box at any time. currentTargetType is
		/// copied from it when a run starts and is applied to the data set after each frame, so
		/// changing the combo box mid-run does not change the running target.
		/// </summary>
		private FrequencySpectrumDataSet.TargetTypes selectedTargetType;
		private FrequencySpectrumDataSet.TargetTypes currentTargetType;
		/// <summary>
		/// Maximum frequency parsed from the frequency combo box text when a run starts.
		/// spectrumSetting divides it by the frame count to get the spacing between frequency bins.
		/// </summary>
		private double currentMaxFrequency;
		/// <summary>
		/// Time resolution per data point for the selected frequency entry. It is passed to
		/// SpectrumSetting and, together with clockBaseTime, sets how long the worker sleeps after
		/// an empty read.
		/// </summary>
		private int baseTimes;
		/// <summary>
		/// Minimum cycle computed from the analysis frequency by CalculateFrequencyMinCycle.
		/// getDeviceInfomation sets it to 100.0 first, and myThreadRun truncates it to int when
		/// computing the sleep time.
		/// </summary>
		private double clockBaseTime;

		ZalroRo.Application.Usb.Usb.MotorTypes motorType;
		ZalroRo.Application.Usb.Usb.ExtensionBordTypes extensionBoard;
		/// <summary>
		/// Model type, function and file type list passed to CheckInputFile when a file is opened,
		/// so only frequency spectrum data files for the current series are accepted.
		/// </summary>
		private String extCheckModelType = "";
	    private String extCheckFunction = "";
        List<ResourceUtility.FileType> extCheckFileTypes = new List<ResourceUtility.FileType>();

		/// <summary>
		/// Wraps the data set's cursor data and the cursor panel. It is created together with ds in
		/// CreateDataSetInstance and is also the source of the selected cursor (A, B or none).
		/// </summary>
		private GraphCursorControlForPeak cursor;

		/// <summary>
		/// Notch filter panel view model, created in InitializeNotchFilter during OnInitialized.
		/// Loaded, measurement completion, printing and saving all call into it, so they depend on
		/// OnInitialized having reached that point.
		/// </summary>
		NotchFilterPanelViewItem notchFilterVm_;

		/// <summary>
		/// Path of the file a viewer should show. SetFile stores it, and Loaded reads it, so
		/// SetFile must be called before the window loads.
		/// </summary>
		private string openXmlFile;

		/// <summary>
		/// These localized texts are looked up through LanguageXmlSettings once per instance, as
		/// field initializers that run before the constructor body.
		/// </summary>
		readonly string ALL_FILE_FILTER = LanguageXmlSettings.getValue("commonAllFileFilter") + "(*.*)|*.*";

	    readonly string WINDOW_TITLE = LanguageXmlSettings.getValue("frequencySpectrumTitleHeader");
	    readonly string USB_OPEN_ERR = LanguageXmlSettings.getValue("commonUsbOpenError");
	    readonly string USB_ACCESS_ERR = LanguageXmlSettings.getValue("commonUsbAccessError");
	    readonly string START_DBGMD = LanguageXmlSettings.getValue("frequencySpectrumNotSetDevice");
	    readonly string ILLEGAL_SPECTRUMDT = LanguageXmlSettings.getValue("frequencySpectrumIllegalSpevtrumDt");
	    readonly string START_MEASUREMENT_FAILURE = LanguageXmlSettings.getValue("frequencySpectrumMeasurementError");
	    readonly string MEASUREMENT_END = LanguageXmlSettings.getValue("mainToolBarEndMenu");
	    readonly string BUFFEROVER_ERR = LanguageXmlSettings.getValue("frequencySpectrumBufferOver");
	    readonly string BUFFEREMP_ERR = LanguageXmlSettings.getValue("frequencySpectrumBufferEmp");
	    readonly string MEASUREMENT_FAILURE = LanguageXmlSettings.getValue("frequencySpectrumMeasurementFailure");
	    readonly string MEASUREMENT_RESTART_FAILURE = LanguageXmlSettings.getValue("frequencySpectrumMeasurementRestartFailure");
	    readonly string ONCLOSING_ERR = LanguageXmlSettings.getValue("frequencySpectrumUnClosingErr");
	    readonly string FREQENCY_HZ = LanguageXmlSettings.getValue("commonFrequencyHz");
	    readonly string LINEAR_LABEL_TORQ = LanguageXmlSettings.getValue("frequencySpectrumLinearTorqLabel");
	    readonly string LINEAR_LABEL_VELOCITY = LanguageXmlSettings.getValue("frequencySpectrumLinearVelocityLabel");
	    readonly string LINEAR_LABEL_DEVIATION = LanguageXmlSettings.getValue("frequencySpectrumLinearDeviationLabel");
	    readonly string LINEAR_LABEL_INH = LanguageXmlSettings.getValue("frequencySpectrumLinearINHLabel");
	    readonly string LOG_LABEL_TORQ = LanguageXmlSettings.getValue("frequencySpectrumLogTorqLabel");
	    readonly string LOG_LABEL_VELOCITY = LanguageXmlSettings.getValue("frequencySpectrumLogVelocityLabel");
	    readonly string LOG_LABEL_DEVIATION = LanguageXmlSettings.getValue("frequencySpectrumLogDeviationLabel");
	    readonly string LOG_LABEL_INH = LanguageXmlSettings.getValue("frequencySpectrumLogINHLabel");
	    readonly string PEAK = LanguageXmlSettings.getValue("frequencySpectrumPeak");
	    readonly string AUTOMATIC = LanguageXmlSettings.getValue("commonAutomatic");
	    readonly string STACKTRACE = LanguageXmlSettings.getValue("mainToolBarStackTraceMessage");
	    readonly string BIGINNING_WNG_MESSEGE = LanguageXmlSettings.getValue("frequencySpectrumDialogBeginning");
	    readonly string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
	    readonly string VPH_COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
	    readonly string OPEN_FILE_ERR = LanguageXmlSettings.getValue("commonOpenFileError");
	    readonly string COMMON_CANNNOT_WRITE_FILE_ERROR = LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");
	    readonly string CHECK_FREQ_WARNING = LanguageXmlSettings.getValue("frequencySpectrumCheckFreqWarning");
	    readonly string COMMON_NO_REQUIRED_ITEM_SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");
	    readonly string COMMON_CONTROL_SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
	    readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");
	    readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
	    readonly string RUNNING_OSCILLO = LanguageXmlSettings.getValue("frequencySpectrumRunningOscilloscop");
	    readonly string RUNNING_AUTONOTCH = LanguageXmlSettings.getValue("frequencySpectrumRunningAutoNotch");
	    readonly string MESSAGE_SSCNET3_CONNECT_ERROR = LanguageXmlSettings.getValue("sscnet3ConnectError");
	    readonly string MESSAGE_MECHATROLINK3_CONNECT_ERROR = LanguageXmlSettings.getValue("mechatrolink3ConnectError");
	    readonly string ALREADY_MEASURED = LanguageXmlSettings.getValue("commonAlreadyMeasured");

        /// <summary>
        /// Event id passed to every Logger call in this window.
        /// </summary>
        const int LOG_EVENT_ID = 2816;

		/// <summary>
		/// Win32 MessageBox flags used with MessageBoxW. MB_TASKMODAL with a zero owner handle
		/// makes the box modal to all top-level windows of the calling thread, and MB_ICONERROR
		/// shows the error icon.
		/// </summary>
		private const uint MB_TASKMODAL = 0x2000;
		private const uint MB_ICONERROR = 0x10;

		/// <summary>
		/// Direct Win32 MessageBoxW import. It is used for USB and receive errors, which are shown
		/// with a zero owner handle instead of through the WPF MessageBox.
		/// </summary>
		[DllImport("User32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
		private static extern int MessageBoxW(IntPtr hWnd, string lpText, string lpCaption, uint uType);

		/// <summary>
		/// graph_setting values. frameColor is the raw text, fftwindow is an index checked against
		/// 0 to 3, and frequencyRange is the half-width of the peak search in decades (log10
		/// units), which defaults to INIT_PEAK_RANGE.
		/// </summary>
		private struct GraphSetting
		{
			public string frameColor;
			public Color frmCol;
			public int fftwindow;
			public double frequencyRange;
		}

		/// <summary>
		/// Amplitude choices. content_caption holds one scale value per combo entry, where -1 means
		/// automatic scaling, caption holds the texts shown, and init_content_no is the initially
		/// selected index.
		/// </summary>
		private struct Amplitude
		{
			public int[] content_caption;
			public string[] caption;
			public int init_content_no;
		}

		/// <summary>
		/// Line colors. value holds "R,G,B" texts that SetColorRgb turns into value_color at the
		/// same index, caption holds the combo texts, and initial_value is the starting index.
		/// </summary>
		private struct LineColor
		{
			public string[] value;
			public Color[] value_color;
			public string[] caption;
			public int initial_value;
		}

		private struct BackgroundColor
		{
			public string[] value;
			public Color[] value_color;
			public string[] caption;
			public int initial_value;
		}

		/// <summary>
		/// Line thickness codes, each checked against 0 to 2 and mapped to a line type through
		/// lineTypeDictionary.
		/// </summary>
		private struct Thickness
		{
			public int[] content_caption;
			public string[] caption;
			public int init_content_no;
		}

		/// <summary>
		/// Graph type choices, read from "code,unit" pairs. content_caption holds the code (0
		/// linear, 1 logarithmic after graphTypeDictionary) and content_caption_unit the text after
		/// the comma.
		/// </summary>
		private struct ScreenSwitch
		{
			public int[] content_caption;
			public string[] content_caption_unit;
			public string[] caption;
			public int init_content_no;
		}

		private struct DisplaySetting
		{
			public Amplitude amplitude;
			public LineColor linecolor;
			public BackgroundColor backg;
			public Thickness thick;
			public ScreenSwitch screenswitch;
		}

		/// <summary>
		/// Measurement targets. The codes are checked against 0 to 3, and
		/// selectionForMeasurementComboBox_SelectionChanged maps them through targetTypeDictionary.
		/// </summary>
		private struct MeasurementTarget
		{
			public int[] content_caption;
			public string[] caption;
			public int init_content_no;
		}

		private struct MeasurementSetting
		{
			public MeasurementTarget measurementTarget;
			public List<Frequency> Frequencies;
		}

		/// <summary>
		/// Everything ReadWindowSettingFile gathers from the settings file: graph options, display
		/// combo contents, measurement targets with the frequency list, and the notch filter
		/// configuration.
		/// </summary>
		private struct SpectrumDataStruct
		{
			public GraphSetting graphSetting;
			public DisplaySetting displaySetting;
			public MeasurementSetting measurementSetting;
			public ZalroRo.DataEditingSoftware.WindowSettings.Frequency.NotchFilters NotchFilter;
		}

		private SpectrumDataStruct specDataStruct;

	    /// <summary>
	    /// Restarted at the start of every frame. myThreadRunSub compares its elapsed time with
	    /// stopWatchTime to make dummy reads during the first 40 ms, and stops it at the first real
	    /// read.
	    /// </summary>
	    private Stopwatch stopWatch;
	    private long stopWatchTime;

        /// <summary>
        /// Tag and attribute names of the saved spectrum XML. Write_Xmlfile and Read_Xmlfile both
        /// use these constants, so a name changed here changes the file format in both directions.
        /// </summary>
        const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
        const string XML_ATTRBT_VERSION = "version";
        const string XML_ATTRBT_AMPLITUDE = "amplitude";
        const string XML_ATTRBT_FREQUENCY = "frequency";
        const string XML_ATTRBT_LINECOLOR = "line_color";
        const string XML_ATTRBT_BACKCOLOR = "background_color";
        const string XML_ATTRBT_LINEWIDTH = "line_width";
        const string XML_ATTRBT_GRAPH_TYPE = "graph_type";
	    const string XML_ATTRBT_FFTWINDOW = "fftwindow";
		const string XML_ATTRBT_TARGET_TYPE = "target_type";
        const string XML_ATTRBT_RATED_VALUE = "rated_value";
        const string XML_ATTRBT_DATA_COUNT = "data_count";
        const string XML_ATTRBT_BASEFREQ = "base_freaquency";
        const string XML_ATTRBT_DATAFREQ = "data_freaquency";
        const string XML_ATTRBT_RE = "re";
        const string XML_ATTRBT_IM = "im";
        const string XML_ATTRBT_VALUE = "receive_value";
        const string XML_ATTRBT_SEQNO = "sequence_No";
        const string XML_ATTRBT_PEAKA = "PeakA_value";
        const string XML_ATTRBT_PEAKB = "PeakB_value";
        const string XML_TAG_SPECTRUMDT = "spectrumdata";
        const string XML_TAG_SOFTWARE_INFO = "software_info";
        const string XML_TAG_DISP_CONDITION = "disp_condition";
        const string XML_TAG_SPECTRUM = "spectrum";
        const string XML_TAG_ITEM = "item";
        /// <summary>
        /// XPath paths from the spectrumdata root, used with SelectSingleNode and SelectNodes when
        /// a file is read.
        /// </summary>
        const string NODE_PATH_SOFTWARE_INFO = XML_TAG_SPECTRUMDT + "/" + XML_TAG_SOFTWARE_INFO;
        const string NODE_PATH_DISP_CONDITION = XML_TAG_SPECTRUMDT + "/" + XML_TAG_DISP_CONDITION;
        const string NODE_PATH_SPECTRUM = XML_TAG_SPECTRUMDT + "/" + XML_TAG_SPECTRUM;
        const string NODE_PATH_Item = XML_TAG_SPECTRUMDT + "/" + XML_TAG_SPECTRUM + "/" + XML_TAG_ITEM ;

        const string OLD_FILE_FFTWINDOW = "方形窓|ハミング窓|ハニング窓|ブラックマン窓" ;
		const string OLD_FILE_TARGET_TYPE = "トルク|速度||偏差";

		/// <summary>
		/// Serves two purposes: the default peak search half-width in decades, and the 5% margin
		/// that setScrollSpan adds above and below the data range.
		/// </summary>
		const double INIT_PEAK_RANGE = 0.05;

		/// <summary>
		/// While true, freqSelectionComboBox_SelectionChanged returns at once. It is set around
		/// programmatic rebuilding or setting of the frequency combo box so that baseTimes is not
		/// recomputed in the middle of those changes.
		/// </summary>
		bool isEditing;

		/// <summary>
		/// Outcome of one read or of a whole worker pass. Only bufferOver, timeOut and fatal make
		/// checkRecveError stop the run.
		/// </summary>
		enum readStatus
		{
			normal,      // 正常
			receveEnd,   // 受信完了
			receveCanceled,  // 受信キャンセル
			bufferEmpty, // 受信バッファ空
			bufferOver,  // 受信バッファオーバー
			timeOut,     // タイムアウト
			fatal        // USB通信エラー
		}

		/// <summary>
		/// Written by the worker thread in myThreadRun and read on the UI thread by checkRecveError
		/// after the worker has completed.
		/// </summary>
		readStatus threadStatus;

		/// <summary>
		/// Maps colour names found in saved files to colours. Write_Xmlfile writes
		/// Color.ToString(), which gives the "#AARRGGBB" form (red is "#FFFF0000"), and that form
		/// is the first key for each colour. The Japanese and English names are also accepted on
		/// read.
		/// </summary>
		private static Dictionary<string, Color> UseColorDic = new Dictionary<string, Color> { 
			{Colors.Red.ToString(), Colors.Red},{"赤", Colors.Red}, {"Red", Colors.Red},
			{Colors.Green.ToString(), Colors.Green},{"緑", Colors.Green}, {"Green", Colors.Green},
			{Colors.Blue.ToString(),  Colors.Blue},{"青", Colors.Blue}, {"Blue",  Colors.Blue},
			{Colors.Yellow.ToString(),Colors.Yellow},{"黄",Colors.Yellow}, {"Yellow",Colors.Yellow},
			{Colors.Cyan.ToString(),  Colors.Cyan},{"水",  Colors.Cyan}, {"Light Blue",  Colors.Cyan},
			{Colors.Purple.ToString(),Colors.Purple},{"紫",Colors.Purple}, {"Purple",Colors.Purple},
			{Colors.Black.ToString(), Colors.Black},{"黒", Colors.Black}, {"Black", Colors.Black},
			{Colors.White.ToString(), Colors.White},{"白", Colors.White}, {"White", Colors.White},
			{"橙", Colors.Orange}, {"Orange", Colors.Orange}, {Colors.Orange.ToString(), Colors.Orange}
		};
		/// <summary>
		/// Maps line type texts to LineTypes. The enum's own ToString form, which Write_Xmlfile
		/// produces, is the first key, and display names are also accepted.
		/// </summary>
		private static Dictionary<string, FrequencySpectrumDataSet.LineTypes> UseLineTypeDic = new Dictionary<string, FrequencySpectrumDataSet.LineTypes> { 
			{FrequencySpectrumDataSet.LineTypes.Bold_Line.ToString(), FrequencySpectrumDataSet.LineTypes.Bold_Line},{"太 線", FrequencySpectrumDataSet.LineTypes.Bold_Line},{"Bold line", FrequencySpectrumDataSet.LineTypes.Bold_Line},
			{FrequencySpectrumDataSet.LineTypes.Thick_Yarn_Line.ToString(), FrequencySpectrumDataSet.LineTypes.Thick_Yarn_Line},{"極太線",FrequencySpectrumDataSet.LineTypes.Thick_Yarn_Line}, {"Thick yarn line",FrequencySpectrumDataSet.LineTypes.Thick_Yarn_Line},
			{FrequencySpectrumDataSet.LineTypes.Thin_Line.ToString(),   FrequencySpectrumDataSet.LineTypes.Thin_Line},{"細 線",  FrequencySpectrumDataSet.LineTypes.Thin_Line},{"Thin line",  FrequencySpectrumDataSet.LineTypes.Thin_Line}
		};
		/// <summary>
		/// Maps graph type texts, either enum names or display names, to GraphTypes for
		/// Read_Xmlfile.
		/// </summary>
		private static Dictionary<string, FrequencySpectrumDataSet.GraphTypes> UseGraphTypeDic = new Dictionary<string, FrequencySpectrumDataSet.GraphTypes> { 
			{FrequencySpectrumDataSet.GraphTypes.Linear.ToString(), FrequencySpectrumDataSet.GraphTypes.Linear},{"リニア", FrequencySpectrumDataSet.GraphTypes.Linear},{"Linear", FrequencySpectrumDataSet.GraphTypes.Linear},
			{FrequencySpectrumDataSet.GraphTypes.Logarithm.ToString(), FrequencySpectrumDataSet.GraphTypes.Logarithm},{"対  数",FrequencySpectrumDataSet.GraphTypes.Logarithm}, {"Logarithm",FrequencySpectrumDataSet.GraphTypes.Logarithm}
		};
		/// <summary>
		/// Maps target type texts, either enum names or display names, to TargetTypes for
		/// Read_Xmlfile.
		/// </summary>
		private static Dictionary<string, FrequencySpectrumDataSet.TargetTypes> UseTargetTypeDic = new Dictionary<string, FrequencySpectrumDataSet.TargetTypes> { 
			{FrequencySpectrumDataSet.TargetTypes.Torque.ToString(), FrequencySpectrumDataSet.TargetTypes.Torque},{"トルク", FrequencySpectrumDataSet.TargetTypes.Torque},{"Torque", FrequencySpectrumDataSet.TargetTypes.Torque},
			{FrequencySpectrumDataSet.TargetTypes.Speed.ToString(), FrequencySpectrumDataSet.TargetTypes.Speed},{"速度",FrequencySpectrumDataSet.TargetTypes.Speed}, {"Speed",FrequencySpectrumDataSet.TargetTypes.Speed},
			{FrequencySpectrumDataSet.TargetTypes.Deviation.ToString(), FrequencySpectrumDataSet.TargetTypes.Deviation},{"偏差",FrequencySpectrumDataSet.TargetTypes.Deviation}, {"Deviation",FrequencySpectrumDataSet.TargetTypes.Deviation},
			{FrequencySpectrumDataSet.TargetTypes.INH.ToString(), FrequencySpectrumDataSet.TargetTypes.INH},{"INH", FrequencySpectrumDataSet.TargetTypes.INH}
		};

		private static Dictionary<int, Color> graphColorDictionary = new Dictionary<int, Color> { 
			{0, Colors.Red},{1, Colors.Green} ,
			{2, Colors.Blue},{3, Colors.Yellow} ,
			{4, Colors.Cyan},{5, Colors.Magenta} };

		private static Dictionary<int, Color> graphAreaColorDictionary = new Dictionary<int, Color> { 
			{0, Colors.White},{1, Colors.Black} };

		/// <summary>
		/// Setting code to LineTypes value. setIntComboBox also treats the keys as combo indexes
		/// for its reverse lookup.
		/// </summary>
		private static Dictionary<int, int> lineTypeDictionary = new Dictionary<int, int> { 
			{0, (int)FrequencySpectrumDataSet.LineTypes.Thin_Line}, {1, (int)FrequencySpectrumDataSet.LineTypes.Bold_Line}, {2, (int)FrequencySpectrumDataSet.LineTypes.Thick_Yarn_Line}};

		/// <summary>
		/// Setting code to GraphTypes value: 0 for Linear, 1 for Logarithm.
		/// </summary>
		private static Dictionary<int, int> graphTypeDictionary = new Dictionary<int, int> { 
			{0, (int)FrequencySpectrumDataSet.GraphTypes.Linear}, {1, (int)FrequencySpectrumDataSet.GraphTypes.Logarithm}};

		/// <summary>
		/// Measurement target code to TargetTypes value: 0 Torque, 1 Speed, 2 INH, 3 Deviation. It
		/// is used by the measurement combo handler and by setIntComboBox.
		/// </summary>
		private static Dictionary<int, int> targetTypeDictionary = new Dictionary<int, int> { 
			{0, (int)FrequencySpectrumDataSet.TargetTypes.Torque}, {1, (int)FrequencySpectrumDataSet.TargetTypes.Speed}, {2, (int)FrequencySpectrumDataSet.TargetTypes.INH}, {3, (int)FrequencySpectrumDataSet.TargetTypes.Deviation}};

		/// <summary>
		/// Both are keyed by frequency combo index and rebuilt by
		/// CreateMeasurementFrequencyComboBox. They are static, so every instance of this class
		/// (viewers included) shares the same two dictionaries.
		/// </summary>
		private static Dictionary<int, int> maxFrequencyDictionary = new Dictionary<int, int>();
		private static Dictionary<int, int> baseTimesDictionary = new Dictionary<int, int>();

		/// <summary>
		/// Linear and logarithmic versions of saveBuffer produced by graphDataConverter_, which
		/// fills them by reference. A null value means that scale has not been converted for the
		/// current data yet.
		/// </summary>
		private double[] linearGraphData_ = null;
		private double[] logGraphData_ = null;

        /// <summary>
        /// Peak-hold values per bin, kept for both scales at once. Null means no peak has been
        /// captured. They are reset at every start and by ClearPeakButton, and Read_Xmlfile
        /// restores them from a file.
        /// </summary>
        double[] PeakDatasLinear;
        double[] PeakDatasLog;

		/// <summary>
		/// Converter sized for one data set: FFT window type, half the sample count and the rated
		/// value. It is disposed before being recreated in spectrumSetting, and disposed again in
		/// OnClosed.
		/// </summary>
		private FrequencySpectrumDataConverter graphDataConverter_;

		/// <summary>
		/// Decides whether this window may exist before building the UI. Every early exit closes
		/// the window and leaves usb null, so Show will not display it.
		/// </summary>
		public FrequencySpectrumWindow(ZalroRo.Service.ConnectingDevice connection, ZalroRo.Service.IStatusProvider statusProvider)
		{
			connection_ = connection;
			statusProvider_ = statusProvider;
			
			currentDeviceSeries = "VC2";
            if (global.Contains(GlobalVariableSet.GlobalKeys.DeviceSeries) &&
                global.GetValueType(GlobalVariableSet.GlobalKeys.DeviceSeries) == typeof(String))
            {
				currentDeviceSeries = (String)global.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries);
			}
			
			// Only a measuring window is restricted; FrequencySpectrumViewer instances skip these
			// checks and several can be open at once.
			if (!(this is FrequencySpectrumViewer))
			{
				usb = null;

				// If a measuring window is already open it is restored and brought forward, and
				// this new instance closes itself.
				WindowBase instance = GetWindowByType(typeof(FrequencySpectrumWindow), this);
				if (instance != null)
				{
					if (instance.WindowState == WindowState.Minimized)
					{
						instance.WindowState = WindowState.Normal;
					}
					instance.Activate();
					Close();
					return;
				}

				// GetMessageAlreadyOpend returns an empty string when nothing conflicts; any other
				// text is shown as the reason for refusing to open.
				string messageAlreadyMsg = GetMessageAlreadyOpend(this, currentDeviceSeries);
				if(messageAlreadyMsg != "")
				{
					MessageBox.Show(messageAlreadyMsg, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
					Close();
					return;
				}

                // A false safety status for the bulk send/receive window means it is in use, and
                // this window does not open alongside it.
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
                {
                    MessageBox.Show(BULKDATA_SENDRECEIVE, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    Close();
					return;
				}
			}

			// Assigned for viewers too, which is what allows a viewer's Show to display it.
			usb = ZalroRo.Application.Usb.Usb.GetUsbObjet();
			// VPS devices report a software version, and versions below 10 are refused. Any
			// exception while reading it is ignored, so the window still opens when the version
			// cannot be read.
			if(!(this is FrequencySpectrumViewer) && currentDeviceSeries == "VPS")
			{
				try
				{
					if(usb.VPSSoftVersion() < 10)
					{
					    MessageBox.Show(LanguageXmlSettings.getValue("commonFrequencyUnsupportedMessage"), COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
						usb = null;
						Close();
						return;
					}
				}
				catch
				{
				}
			}

			// The worker is wired up before InitializeComponent, so its handlers exist before any
			// UI event can start a measurement.
			InitializeBackgoundWorker();

	        dataFileSuffix = global.GetValue(GlobalVariableSet.GlobalKeys.Suffix) as string;
	        if (0 < dataFileSuffix.Length)
	        {
	            dataFileSuffix = "_" + dataFileSuffix;
	        }

			// Only files of the frequency spectrum data type for the current series pass
			// CheckInputFile.
			extCheckModelType = currentDeviceSeries;
			extCheckFunction = ResourceUtility.FUNCTION_ALL;
			extCheckFileTypes.Clear();
			extCheckFileTypes.Add(ResourceUtility.FileType.DAT_FrequencySpectrum);

			InitializeComponent();
		}

		/// <summary>
		/// Hides the base Show so that a window whose constructor bailed out (usb null) is never
		/// displayed. Because it is declared with new, a call made through a WindowBase reference
		/// still reaches the base Show.
		/// </summary>
		public new void Show()
		{
			if (usb != null)
			{
				base.Show();
			}
		}

		protected override Uri CtrlVisibilityFile
		{
			get { return (new Uri("./Visibilities/SampleVisibilities.xml", UriKind.Relative)); }
		}

		protected override string getExtWindowKey()
		{
			return "extCharForFrequencySpectrum";
		}

		#region WindowBase portion

		/// <summary>
		/// Creates ds and the cursor wrapper around its CursorData. Every later use of ds and
		/// cursor relies on the base class having called this first.
		/// </summary>
		protected override ZalroRo.Common.Data.DataSet CreateDataSetInstance()
		{
			ds = new FrequencySpectrumDataSet();
			cursor = new GraphCursorControlForPeak(ds.CursorData);

			return ds;
		}

		protected override WindowManager.Types WindowType()
		{
			return WindowManager.Types.FrequencySpectrum;
		}

		protected override void InitializeDataSet(ZalroRo.Common.Data.DataSet data)
		{
		}

		/// <summary>
		/// Routes data set change notifications. An id with an underscore whose first part is
		/// "cursor" refreshes the cursor panel, any other underscored id is ignored, and ids
		/// without an underscore go to dataChanged.
		/// </summary>
		protected override void OnDataChanged(ZalroRo.Common.Data.DataSet data, object chgVar)
		{
			FrequencySpectrumDataSet dataSet = data as FrequencySpectrumDataSet;
			DataIndex chgIndex = chgVar as DataIndex;

			if (chgIndex == null)
			{
				return;
			}

			string[] indexStr = chgIndex.Id.Split('_');
			if (2 <= indexStr.Length)
			{
				if (indexStr[0].Equals("cursor"))
				{
					cursorDataChanged(dataSet, chgIndex, indexStr[1]);
				}
				return;
			}
							
			dataChanged(dataSet, chgIndex);
		}

		/// <summary>
		/// Applies one data set property change to the UI. An id ending in "2" (such as
		/// "GraphColor2") is treated as the same property with both false, which skips moving the
		/// matching combo box and only updates the graph.
		/// </summary>
		private void dataChanged(FrequencySpectrumDataSet cd, DataIndex dataIndex)
		{
			String id = dataIndex.Id;
			bool both = true;
			if (id.Substring(id.Length - 1, 1) == "2")
			{
				both = false;
				id = id.Substring(0, id.Length - 1);
			}
			switch (id)
			{
				case "ScaleString":
					if (both)
					{
						setAmplitudeSelectionComboBox(cd);
					}

					drawGraph();
					break;
				case "GraphColor":
					if (both)
					{
						// Selects the first configured line colour equal to the new colour; if
						// none matches, the combo keeps its current selection.
						for (int colorId = 0; colorId < specDataStruct.displaySetting.linecolor.value_color.Count(); colorId++)
						{
							if (specDataStruct.displaySetting.linecolor.value_color[colorId].Equals(cd.GraphColor))
							{
								colorSelectionComboBox.SelectedIndex = colorId;
								break;
							}
						}
					}
           
					// Trace 0 of group 0 is the live spectrum; the peak trace (index 1) keeps its
					// own colour.
					graphPanel[0][0].Attribute.Color = ds.GraphColor;
					RedrawGraphPanel();
					break;
				case "GraphAreaColor":
					if (both)
					{
						for (int colorId = 0; colorId < specDataStruct.displaySetting.backg.value_color.Count(); colorId++)
						{
							if (specDataStruct.displaySetting.backg.value_color[colorId].Equals(cd.GraphAreaColor))
							{
								backgroundSelectionComboBox.SelectedIndex = colorId;
								break;
							}
						}
					}

					usb.DebugLogging("GraphAreaColor " + ds.GraphAreaColor.ToString());
					graphPanel.GraphBackground = ds.GraphAreaColor;
					RedrawGraphPanel();
					break;

				case "LineType":
					if (both)
					{
						setIntComboBox(thicknessSelectionComboBox, lineTypeDictionary, (int)cd.LineType);
					}

					// Thin, bold and thick lines map to widths of 1, 2 and 3.
					switch (ds.LineType)
					{
						case FrequencySpectrumDataSet.LineTypes.Thin_Line:
							graphPanel[0][0].Attribute.Thickness = 1.0;
							break;
						case FrequencySpectrumDataSet.LineTypes.Bold_Line:
							graphPanel[0][0].Attribute.Thickness = 2.0;
							break;
						case FrequencySpectrumDataSet.LineTypes.Thick_Yarn_Line:
							graphPanel[0][0].Attribute.Thickness = 3.0;
							break;
					}

					RedrawGraphPanel();
					break;
				case "GraphType":
					if (both)
					{
						setIntComboBox(screenSwitchSelectionComboBox, graphTypeDictionary, (int)cd.GraphType);
					}

					// Both labels combine the target name with the unit for the current scale, so
					// they change whenever the graph type changes.
					measuringObjectLabel.Content = ds.TargetTypeString + "[" + ds.AmplitudeUnit + "]";
					UseLastData.Content = ds.TargetTypeString + "[" + ds.AmplitudeUnit + "]";
					freqPeakLabel.Content = PEAK + "[" + ds.AmplitudeUnit + "]";

					// Fills in a missing conversion before drawing. When linear is chosen and the
					// linear array is null it is built; otherwise a null log array is built. Both
					// arrays are built per frame in recveEnd, so this mostly matters right after
					// the buffers are reset.
					if (this.graphDataConverter_ != null && this.saveBuffer != null)
					{
						if (this.linearGraphData_ == null && ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
						{
							this.graphDataConverter_.ToLinearGraphData(this.saveBuffer, ref this.linearGraphData_);
						}
						else if(this.logGraphData_ == null)
						{
							this.graphDataConverter_.ToLogGraphData(this.saveBuffer, ref this.logGraphData_);
						}
					}

					setScaleLabel();
					drawGraph();
					break;
				case "TargetType":
					if (both)
					{
						setIntComboBox(selectionForMeasurementComboBox, targetTypeDictionary, (int)cd.TargetType);
					}

					measuringObjectLabel.Content = ds.TargetTypeString + "[" + ds.AmplitudeUnit + "]";
					UseLastData.Content = ds.TargetTypeString + "[" + ds.AmplitudeUnit + "]";
					freqPeakLabel.Content = PEAK + "[" + ds.AmplitudeUnit + "]";
					break;
				case "MaxFrequency":
					if (both)
					{
						setIntComboBox(freqSelectionComboBox, maxFrequencyDictionary, (int)cd.MaxFrequency);
					}

					break;
			}
		}

		/// <summary>
		/// Keeps the amplitude combo consistent with the data set. Auto scale selects the entry
		/// whose code is -1. A fixed scale selects the entry equal to ScaleValue, and if there is
		/// none it falls back to the -1 entry and turns auto scale on; for example, codes
		/// [-1,10,50] with ScaleValue 20 select index 0 and switch to auto.
		/// </summary>
		private void setAmplitudeSelectionComboBox(FrequencySpectrumDataSet cd)
		{
			ComboBox cb = amplitudeSelectionComboBox;
			if (cd.IsAutoScale)
			{
				for (int amp = 0; amp < specDataStruct.displaySetting.amplitude.content_caption.Length; amp++)
				{
					if (specDataStruct.displaySetting.amplitude.content_caption[amp] == -1)
					{
						cb.SelectedIndex = amp;
						break;
					}
				}
			}
			else
			{
				int result = 0;
				for (int amp = 0; amp < specDataStruct.displaySetting.amplitude.content_caption.Length; amp++)
				{
					if (specDataStruct.displaySetting.amplitude.content_caption[amp] == cd.ScaleValue)
					{
						cb.SelectedIndex = amp;
						result = 1;
						break;
					}
				}

				if (result == 0)
				{
					for (int amp = 0; amp < specDataStruct.displaySetting.amplitude.content_caption.Length; amp++)
					{
						if (specDataStruct.displaySetting.amplitude.content_caption[amp] == -1)
						{
							cb.SelectedIndex = amp;
							cd.SetIsAutoScale(true);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reverse lookup that returns the first key whose value equals sel and uses that key as
		/// the combo index, or index 0 when nothing matches. For example, lineTypeDictionary with
		/// (int)Bold_Line selects index 1.
		/// </summary>
		private void setIntComboBox(ComboBox comboBox, Dictionary<int, int> dic, int sel)
		{
			foreach (int key in dic.Keys)
			{
				if (dic[key] == sel)
				{
					comboBox.SelectedIndex = key;
					return;
				}
			}

			comboBox.SelectedIndex = 0;
		}

		/// <summary>
		/// Recomputes every cursor colour and value whichever cursor field changed; the id and
		/// subId are not used.
		/// </summary>
		private void cursorDataChanged(FrequencySpectrumDataSet cd, DataIndex dataIndex, string subId)
		{
			cursor.SetColors();
			cursor.SetValues();
		}

		protected override void OnControlChanged(ZalroRo.Common.Data.DataSet data, Control chgCtrl)
		{
		}

		#endregion WindowBase portion

        private const string SPECTRUM_SETTING_FILE = "FrequencySpectrum";

		/// <summary>
		/// Parses the settings XML into specDataStruct and returns 0 for success, -1 when an
		/// element has none of its key attributes, -2 for an unparsable or out-of-range value, and
		/// -9 for any exception, including a failure of FrequencySpectrumReader. -1 is only set
		/// while the result is still 0, but a later error code overwrites any earlier one, so the
		/// last error found is returned.
		/// </summary>
		protected int ReadWindowSettingFile()
		{
			int rslt = 0;   // 戻り値
			int flg = 0;    // 読み取り検査フラグ

			try
			{
				// Starts from a fresh structure with the default peak range, so an absent
				// frequencyRange attribute leaves 0.05.
				specDataStruct = new SpectrumDataStruct();
				specDataStruct.graphSetting = new GraphSetting();
				specDataStruct.graphSetting.frequencyRange = INIT_PEAK_RANGE;
                string path = getSettingsFile();

                XmlDocument xdoc = XmlDocuments.GetXmlDocument(path);

				// グラフ設定
				foreach (XmlNode xnod_ngs in xdoc.GetElementsByTagName("graph_setting"))
				{
					foreach (XmlAttribute xatt_ngs in xnod_ngs.Attributes)
					{
						switch (xatt_ngs.Name)
						{
							case "frameColor":
								specDataStruct.graphSetting.frameColor = LanguageXmlSettings.getTranslatedValue(xatt_ngs);
								// A frame colour text that is not a valid "R,G,B" triple marks the
								// file as invalid (-2).
								if (SetColorRgb(specDataStruct.graphSetting.frameColor, ref specDataStruct.graphSetting.frmCol) < 0)
								{
									rslt = -2;
								}
								break;
							case XML_ATTRBT_FFTWINDOW:
								{
									string str = LanguageXmlSettings.getTranslatedValue(xatt_ngs);
	                                int iVal;
	                                if (Int32.TryParse(str, out iVal))
	                                {
	                                    int value = 0;
	                                    // fftwindow must be 0 to 3. A value outside that range
	                                    // gives -2, and the checked value from CheckMinMaxValue is
	                                    // stored either way.
	                                    if (!ZalroRo.Common.Utility.CheckValue.CheckMinMaxValue(iVal, 0, 3, 0, out value)) { rslt = -2; }
	                                    specDataStruct.graphSetting.fftwindow = value;
	                                }
	                                else
	                                {
	                                    rslt = -2;
	                                }
								}
								break;

							case "frequencyRange":
								{
									string str = LanguageXmlSettings.getTranslatedValue(xatt_ngs);
	                                double rVal;
									if (Double.TryParse(str, out rVal))
									{
	                                    double value = 0.0;
	                                    // frequencyRange is accepted from 0 to 100 decades, with
	                                    // INIT_PEAK_RANGE as the fallback passed to the check.
	                                    if (!ZalroRo.Common.Utility.CheckValue.CheckMinMaxDoubleValue(rVal, 0.0, 100.0, INIT_PEAK_RANGE, out value)) { rslt = -2; }
										specDataStruct.graphSetting.frequencyRange = value;

									}
									else
									{
										rslt = -2;
									}
								}
								break;
						}
					}

					specDataStruct.graphSetting.frmCol = new Color();
					specDataStruct.graphSetting.frmCol.A = 255;
					specDataStruct.graphSetting.frmCol.R = (byte)specDataStruct.graphSetting.frameColor[0];
					specDataStruct.graphSetting.frmCol.G = (byte)specDataStruct.graphSetting.frameColor[1];
					specDataStruct.graphSetting.frmCol.B = (byte)specDataStruct.graphSetting.frameColor[2];
				}

				// Each substructure is reset before parsing, so an element missing from the file
				// leaves its arrays null.
				specDataStruct.displaySetting = new DisplaySetting();
				specDataStruct.displaySetting.amplitude = new Amplitude();
				specDataStruct.displaySetting.linecolor = new LineColor();
				specDataStruct.displaySetting.backg = new BackgroundColor();
				specDataStruct.displaySetting.thick = new Thickness();
				specDataStruct.displaySetting.screenswitch = new ScreenSwitch();

				// 表示設定
				foreach (XmlNode xnod_ds in xdoc.GetElementsByTagName("display_setting"))
				{
					foreach (XmlNode xndch_ds in xnod_ds.ChildNodes)
					{
						switch (xndch_ds.Name)
						{
							case XML_ATTRBT_AMPLITUDE:
								// flg records which attributes were present: 0x01 content_caption,
								// 0x02 caption, 0x04 init_content_no. -1 is reported only when
								// none of them was present, so an element holding only caption
								// (flg 0x02) still passes.
								flg = 0x00;
								foreach (XmlAttribute xatrib in xndch_ds.Attributes)
								{
									switch (xatrib.Name)
									{
										case "content_caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												// '|'-separated scale values, one per combo entry,
												// where -1 marks the automatic entry. A text that is
												// not a number gives -2, and that slot is left at 0.
												string[] strList = str.Split('|');
												specDataStruct.displaySetting.amplitude.content_caption = new int[strList.Count()];

												for (int loopCount = 0; loopCount < strList.Count(); loopCount++)
												{
													int iVal;
													if (Int32.TryParse(strList[loopCount], out iVal))
													{
														specDataStruct.displaySetting.amplitude.content_caption[loopCount] = iVal;
													}
													else
													{
														rslt = -2;
													}
												}
												flg |= 0x01;
												break;
											};
										case "caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												specDataStruct.displaySetting.amplitude.caption = str.Split('|');
												flg |= 0x02;
												break;
											};
										case "init_content_no":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
                                                int iVal;
                                                if (Int32.TryParse(str, out iVal))
                                                {
                                                    // A negative starting index is stored as 0 and
                                                    // flagged as -2; this pattern repeats for every
                                                    // init_content_no and initial_value below.
                                                    if (0 <= iVal)
                                                    {
                                                        specDataStruct.displaySetting.amplitude.init_content_no = iVal;
                                                    }
                                                    else
                                                    {
                                                        specDataStruct.displaySetting.amplitude.init_content_no = 0;
                                                        rslt = -2;
                                                    }
                                                }
                                                else
                                                {
                                                    rslt = -2;
                                                }
												flg |= 0x04;
												break;
											};
									}
								}
								if (rslt == 0 && (flg & (0x01 | 0x02 | 0x04)) == 0) rslt = -1;
								break;

							// For the line colour element only value and caption set bits, so
							// initial_value alone does not prevent -1.
							case XML_ATTRBT_LINECOLOR:
								flg = 0x00;
								foreach (XmlAttribute xatrib in xndch_ds.Attributes)
								{
									switch (xatrib.Name)
									{
										case "value":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												specDataStruct.displaySetting.linecolor.value = str.Split('|');
												int cnt = specDataStruct.displaySetting.linecolor.value.Count();
												specDataStruct.displaySetting.linecolor.value_color = new Color[cnt];
												for (int loopCount = 0; loopCount < cnt; loopCount++)
												{
													// Each '|'-separated entry must be "R,G,B". A
													// channel outside 0 to 255 or a part that is not a
													// number flags -2, and an entry with fewer than
													// three parts throws, which the outer catch turns
													// into -9.
													if (SetColorRgb(specDataStruct.displaySetting.linecolor.value[loopCount], ref specDataStruct.displaySetting.linecolor.value_color[loopCount]) < 0)
													{
														rslt = -2;
													}
												}

												flg |= 0x01;
												break;
											};
										case "caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												specDataStruct.displaySetting.linecolor.caption = str.Split('|');
												flg |= 0x02;
												break;
											};
										case "initial_value":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
                                                int iVal;
                                                if (Int32.TryParse(str, out iVal))
                                                {
                                                    if (0 <= iVal)
                                                    {
                                                        specDataStruct.displaySetting.linecolor.initial_value = iVal;
                                                    }
                                                    else
                                                    {
                                                        specDataStruct.displaySetting.linecolor.initial_value = 0;
                                                        rslt = -2;
                                                    }
                                                }
                                                else
                                                {
                                                    rslt = -2;
                                                }
												break;
											};
									}
								}
								if (rslt == 0 && (flg & (0x01 | 0x02)) == 0) rslt = -1;
								break;

							case XML_ATTRBT_BACKCOLOR:
								flg = 0x00;
								foreach (XmlAttribute xatrib in xndch_ds.Attributes)
								{
									switch (xatrib.Name)
									{
										case "value":
											{
												{
													String str = LanguageXmlSettings.getTranslatedValue(xatrib);
													specDataStruct.displaySetting.backg.value = str.Split('|');
													int cnt = specDataStruct.displaySetting.backg.value.Count();
													specDataStruct.displaySetting.backg.value_color = new Color[cnt];
													for (int loopCount = 0; loopCount < cnt; loopCount++)
													{
														if (SetColorRgb(specDataStruct.displaySetting.backg.value[loopCount], ref specDataStruct.displaySetting.backg.value_color[loopCount]) < 0)
														{
															rslt = -2;
														}
													}

													flg |= 0x01;
													break;
												};
											}
										case "caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												specDataStruct.displaySetting.backg.caption = str.Split('|');
												flg |= 0x02;
												break;
											};
										case "initial_value":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
                                                int iVal;
                                                if (Int32.TryParse(str, out iVal))
                                                {
                                                    if (0 <= iVal)
                                                    {
                                                        specDataStruct.displaySetting.backg.initial_value = iVal;
                                                    }
                                                    else
                                                    {
                                                        specDataStruct.displaySetting.backg.initial_value = 0;
                                                        rslt = -2;
                                                    }
                                                }
                                                else
                                                {
                                                    rslt = -2;
                                                }
												break;
											};
									}
								}
								if (rslt == 0 && (flg & (0x01 | 0x02)) == 0) rslt = -1;
								break;

							case "thickness":
								flg = 0x00;
								foreach (XmlAttribute xatrib in xndch_ds.Attributes)
								{
									switch (xatrib.Name)
									{
										case "content_caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												string[] strList = str.Split('|');
												specDataStruct.displaySetting.thick.content_caption = new int[strList.Count()];

												for (int loopCount = 0; loopCount < strList.Count(); loopCount++)
												{
	                                                int iVal;
	                                                if (Int32.TryParse(strList[loopCount], out iVal))
	                                                {
	                                                    int value = 0;
	                                                    // Thickness codes outside 0 to 2 flag -2, and the
	                                                    // checked value is stored.
	                                                    if (!ZalroRo.Common.Utility.CheckValue.CheckMinMaxValue(iVal, 0, 2, 0, out value)) { rslt = -2; }
	                                                    specDataStruct.displaySetting.thick.content_caption[loopCount] = value;
	                                                }
	                                                else
	                                                {
	                                                    rslt = -2;
	                                                }
												}
												flg |= 0x01;
												break;
											};
										case "caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												specDataStruct.displaySetting.thick.caption = str.Split('|');
												flg |= 0x02;
												break;
											};
										case "init_content_no":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
                                                int iVal;
                                                if (Int32.TryParse(str, out iVal))
                                                {
                                                    if (0 <= iVal)
                                                    {
                                                        specDataStruct.displaySetting.thick.init_content_no = iVal;
                                                    }
                                                    else
                                                    {
                                                        specDataStruct.displaySetting.thick.init_content_no = 0;
                                                        rslt = -2;
                                                    }
                                                }
                                                else
                                                {
                                                    rslt = -2;
                                                }
												flg |= 0x04;
												break;
											};
									}
								}
								if (rslt == 0 && (flg & (0x01 | 0x02 | 0x04)) == 0) rslt = -1;
								break;

							case "screen_switch":
								flg = 0x00;
								foreach (XmlAttribute xatrib in xndch_ds.Attributes)
								{
									switch (xatrib.Name)
									{
										case "content_caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												string[] strList = str.Split('|');
												specDataStruct.displaySetting.screenswitch.content_caption = new int[strList.Count()];
												specDataStruct.displaySetting.screenswitch.content_caption_unit = new string[strList.Count()];

												for (int loopCount = 0; loopCount < strList.Count(); loopCount++)
												{
													// Each '|' entry is "code,unit"; for example "0,a"
													// stores code 0 and unit "a". An entry without a
													// comma throws on indivValue[1], and the outer catch
													// turns that into -9.
													string[] indivValue = strList[loopCount].Split(',');
                                                    int iVal;
                                                    if (Int32.TryParse(indivValue[0], out iVal))
                                                    {
                                                        int value = 0;
                                                        if (!ZalroRo.Common.Utility.CheckValue.CheckMinMaxValue(iVal, 0, 2, 0, out value)) { rslt = -2; }

                                                        specDataStruct.displaySetting.screenswitch.content_caption[loopCount] = value;
                                                    }
                                                    else
                                                    {
                                                        rslt = -2;
                                                    }
													specDataStruct.displaySetting.screenswitch.content_caption_unit[loopCount] = indivValue[1];
												}
												flg |= 0x01;
												break;
											};
										case "caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												specDataStruct.displaySetting.screenswitch.caption = str.Split('|');
												flg |= 0x02;
												break;
											};
										case "init_content_no":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
                                                int iVal;
                                                if (Int32.TryParse(str, out iVal))
                                                {
                                                    if (0 <= iVal)
                                                    {
                                                        specDataStruct.displaySetting.screenswitch.init_content_no = iVal;
                                                    }
                                                    else
                                                    {
                                                        specDataStruct.displaySetting.screenswitch.init_content_no = 0;
                                                        rslt = -2;
                                                    }
                                                }
                                                else
                                                {
                                                    rslt = -2;
                                                }
												flg |= 0x04;
												break;
											};
									}
								}
								if (rslt == 0 && (flg & (0x01 | 0x02 | 0x04)) == 0) rslt = -1;
								break;
						}
					}
				}

				specDataStruct.measurementSetting = new MeasurementSetting();
				specDataStruct.measurementSetting.measurementTarget = new MeasurementTarget();

				// 計測条件
				foreach (XmlNode xnod_ms in xdoc.GetElementsByTagName("measurement_setting"))
				{
					foreach (XmlNode xndch_ds in xnod_ms.ChildNodes)
					{
						switch (xndch_ds.Name)
						{
							case "measurement_target":
								flg = 0x00;

								foreach (XmlAttribute xatrib in xndch_ds.Attributes)
								{
									switch (xatrib.Name)
									{
										case "content_caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												string[] strList = str.Split('|');
												specDataStruct.measurementSetting.measurementTarget.content_caption = new int[strList.Count()];

												for (int loopCount = 0; loopCount < strList.Count(); loopCount++)
												{
	                                                int iVal;
	                                                if (Int32.TryParse(strList[loopCount], out iVal))
	                                                {
	                                                    int value = 0;
	                                                    // Measurement target codes are checked against 0 to
	                                                    // 3; an out-of-range code flags -2.
	                                                    if (!ZalroRo.Common.Utility.CheckValue.CheckMinMaxValue(iVal, 0, 3, 0, out value)) { rslt = -2; }
	                                                    specDataStruct.measurementSetting.measurementTarget.content_caption[loopCount] = iVal;
	                                                }
	                                                else
	                                                {
	                                                    rslt = -2;
	                                                }
												}
												flg |= 0x01;
												break;
											};
										case "caption":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
												specDataStruct.measurementSetting.measurementTarget.caption = str.Split('|');
												flg |= 0x02;
												break;
											};
										case "init_content_no":
											{
												String str = LanguageXmlSettings.getTranslatedValue(xatrib);
                                                int iVal;
                                                if (Int32.TryParse(str, out iVal))
                                                {
                                                    if (0 <= iVal)
                                                    {
                                                        specDataStruct.measurementSetting.measurementTarget.init_content_no = iVal;
                                                    }
                                                    else
                                                    {
                                                        specDataStruct.measurementSetting.measurementTarget.init_content_no = 0;
                                                        rslt = -2;
                                                    }
                                                }
                                                else
                                                {
                                                    rslt = -2;
                                                }
												flg |= 0x04;
												break;
											};
									}
								}
								if (rslt == 0 && (flg & (0x01 | 0x02 | 0x04)) == 0) rslt = -1;
								break;
						}
					}
				}

				// The frequency list and notch filter settings are read from the same file through
				// FrequencySpectrumReader. Its ZalroRoException is logged and turned into -9 here,
				// and any other exception reaches the outer catch, which also returns -9.
				try
				{
					FrequencySpectrum fsSettings = FrequencySpectrumReader.LoadSettingsFile(path);
					specDataStruct.measurementSetting.Frequencies = fsSettings.Condition.FrequencyList;
					specDataStruct.NotchFilter = fsSettings.NotchFilterList;
				}
				catch (ZalroRo.SystemCommon.ZalroRoException ex)
				{
					Logger.ErrorException(LOG_EVENT_ID, ex);
					rslt = -9;
				}

				for (int loopCnt = 0; loopCnt < specDataStruct.displaySetting.amplitude.content_caption.Count(); loopCnt++)
				{

				}
				for (int loopCnt = 0; loopCnt < specDataStruct.displaySetting.linecolor.value.Count(); loopCnt++)
				{

				}
				for (int loopCnt = 0; loopCnt < specDataStruct.displaySetting.backg.value.Count(); loopCnt++)
				{

				}
				for (int loopCnt = 0; loopCnt < specDataStruct.displaySetting.thick.content_caption.Count(); loopCnt++)
				{

				}
				for (int loopCnt = 0; loopCnt < specDataStruct.displaySetting.screenswitch.content_caption.Count(); loopCnt++)
				{

				}
				for (int loopCnt = 0; loopCnt < specDataStruct.measurementSetting.measurementTarget.content_caption.Count(); loopCnt++)
				{

				}
			}
			catch
			{
				// Any exception during parsing, such as a missing file or malformed XML, ends up
				// as -9.
				rslt = -9;
			}

			return rslt;
		}

		/// <summary>
		/// Parses "R,G,B" into color_val with alpha 255, returning 0 or -1. A channel outside 0 to
		/// 255 becomes 0 and returns -1; a part that is not a number leaves that channel unchanged
		/// and returns -1. For example, "255,128,0" gives R=255, G=128, B=0 and returns 0, while
		/// "300,0,0" gives R=0 and returns -1. Fewer than three parts throws
		/// IndexOutOfRangeException.
		/// </summary>
		protected int SetColorRgb(string attr_str, ref Color color_val)
		{
            int iVal;
            int rslt = 0;
			color_val.A = 255;

			string[] strRGB = attr_str.Split(',');
            if (Int32.TryParse(strRGB[0], out iVal))
            {
                if (iVal < 0 || iVal > 255)
                {
                    color_val.R = 0;
                    rslt = -1;
                }
                else
                {
                    color_val.R = (byte)iVal;
                }
            }
            else
            {
                rslt = -1;
            }

            if (Int32.TryParse(strRGB[1], out iVal))
            {
                if (iVal < 0 || iVal > 255)
                {
                    color_val.G = 0;
                    rslt = -1;
                }
                else
                {
                    color_val.G = (byte)iVal;
                }
            }
            else
            {
                rslt = -1;
            }

            if (Int32.TryParse(strRGB[2], out iVal))
            {
                if (iVal < 0 || iVal > 255)
                {
                    color_val.B = 0;
                    rslt = -1;
                }
                else
                {
                    color_val.B = (byte)iVal;
                }
            }
            else
            {
                rslt = -1;
            }

			return rslt;
		}

		/// <summary>
		/// Runs after the XAML is built. It reads the settings file, hooks events, fills the combo
		/// boxes, sets up the notch filter and buffers, and for a measuring window reads the
		/// device. Each settings error code shows its own message and closes the window.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			int errFlg = ReadWindowSettingFile();
			if (errFlg == -1)
		{
                MessageBox.Show(COMMON_NO_REQUIRED_ITEM_SETTING_FILE_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				Close();
				return;
			}
			if (errFlg == -2)
			{
                MessageBox.Show(COMMON_CONTROL_SETTING_FILE_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				Close();
				return;
			}
			if (errFlg < 0)
			{
                MessageBox.Show(OPEN_FILE_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				Close();
				return;
			}

			// UnQuoteControlHeader comes from the base class and is applied to the whole content
			// before any control is filled.
			UnQuoteControlHeader(Content as FrameworkElement);

			this.SourceInitialized += new EventHandler(WindowBase_SourceInitialized);
			this.Loaded += new RoutedEventHandler(WindowBase_Loaded);

			FrequencySpectrumDataSet data = this.Data as FrequencySpectrumDataSet;
			data.CursorData.CursorInitialize(3);
			cursor.Initialize(cursorGrid, data.CursorData, 0);
			data.CursorData.SyncValues();

			graphPanel.GraphMouseLeftDown += GraphMouseLeftButtonDown;

			// setGraphArea must succeed before the combo boxes are filled below, because their
			// SelectionChanged handlers use grahpData, yScale and the graph cursors.
			try
			{
				setGraphArea();
			}
			catch (Exception ex)
			{
                MessageBox.Show(ex.Message, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				Close();
			}

			// Handlers are attached before any SelectedIndex is set, so the initial selections
			// below already flow through them into ds.
			saveAsButton.Click += new System.Windows.RoutedEventHandler(saveAsButton_Click);
			printButton.Click += new System.Windows.RoutedEventHandler(printButton_Click);
			captureButton.Click += new System.Windows.RoutedEventHandler(captureButton_Click);

			amplitudeSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(amplitudeSelectionComboBox_SelectionChanged);
			colorSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(colorSelectionComboBox_SelectionChanged);
			backgroundSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(backgroundSelectionComboBox_SelectionChanged);
			thicknessSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(thicknessSelectionComboBox_SelectionChanged);
			screenSwitchSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(screenSwitchSelectionComboBox_SelectionChanged);
			selectionForMeasurementComboBox.SelectionChanged += new SelectionChangedEventHandler(selectionForMeasurementComboBox_SelectionChanged);
			freqSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(freqSelectionComboBox_SelectionChanged);

			beginningAndStopButton.IsRunningPropertyChangedEventHandler += new EventHandler(beginningAndStopButton_Click);

			closeButton.Click += new RoutedEventHandler(closeButton_Click);

			cursorASelectionButton.Click += new RoutedEventHandler(cursorASelectionButton_Click);
			cursorBSelectionButton.Click += new RoutedEventHandler(cursorBSelectionButton_Click);
			leftMovementButton.Click += new RoutedEventHandler(leftMovementButton_Click);
			rightMovementButton.Click += new RoutedEventHandler(rightMovementButton_Click);
			toggleButtonPeakSet.Click += new RoutedEventHandler(toggleButtonPeakSet_Click);
			leftMovementButton.Delay = 200;
			rightMovementButton.Delay = 200;
			leftMovementButton.Interval = 1;
			rightMovementButton.Interval = 1;
			
            UseLastData.Checked += new RoutedEventHandler(UseLastData_Checked);
			UsePeakData.Checked += new RoutedEventHandler(UsePeakData_Checked);
			HidePeakCheckBox.Click += new RoutedEventHandler(HidePeakCheckBox_Click);
			ClearPeakButton.Click += new RoutedEventHandler(ClearPeakButton_Click);

			// Each combo box gets its captions and then its starting index; setting SelectedIndex
			// raises SelectionChanged, which pushes the initial choice into ds.
			foreach (string disp in specDataStruct.displaySetting.amplitude.caption)
			{
				amplitudeSelectionComboBox.Items.Add(disp);
			}

			amplitudeSelectionComboBox.SelectedIndex = specDataStruct.displaySetting.amplitude.init_content_no;
			foreach (string disp in specDataStruct.displaySetting.linecolor.caption)
			{
				colorSelectionComboBox.Items.Add(disp);
			}

			colorSelectionComboBox.SelectedIndex = specDataStruct.displaySetting.linecolor.initial_value;
			foreach (string disp in specDataStruct.displaySetting.backg.caption)
			{
				backgroundSelectionComboBox.Items.Add(disp);
			}

			backgroundSelectionComboBox.SelectedIndex = specDataStruct.displaySetting.backg.initial_value;
			foreach (string disp in specDataStruct.displaySetting.thick.caption)
			{
				thicknessSelectionComboBox.Items.Add(disp);
			}

			thicknessSelectionComboBox.SelectedIndex = specDataStruct.displaySetting.thick.init_content_no;
			foreach (string disp in specDataStruct.displaySetting.screenswitch.caption)
			{
				screenSwitchSelectionComboBox.Items.Add(disp);
			}

			screenSwitchSelectionComboBox.SelectedIndex = specDataStruct.displaySetting.screenswitch.init_content_no;
			foreach (string disp in specDataStruct.measurementSetting.measurementTarget.caption)
			{
				selectionForMeasurementComboBox.Items.Add(disp);
			}

			selectionForMeasurementComboBox.SelectedIndex = specDataStruct.measurementSetting.measurementTarget.init_content_no;

			// The starting mode: peak search on click, cursors reading the last frame, and peak
			// selection disabled until peaks exist.
			toggleButtonPeakSet.IsChecked = true;
			UseLastData.IsChecked = true;
			SelectPeakButton.IsEnabled = false;

			// ノッチフィルタ初期化
			InitializeNotchFilter(this.specDataStruct.NotchFilter);

			// The placeholder buffers must exist before the device is queried, since later steps
			// may redraw.
			InitializeBuffer();

			// Only a measuring window touches the device. Viewers skip this whole block and get
			// their data from a file in Loaded.
			if (!(this is FrequencySpectrumViewer))
			{
				usb.IsDebugMode = false;

				try
				{
					// The device must report the series this window was opened for. VC2 reads its
					// extension board, motor type and analysis frequency from the device. VPS uses
					// a fixed 5000. VPH reads the frequency and updates the notch gain number. Any
					// other combination closes the device and zeroes the frequency.
					ZalroRo.Application.Usb.Usb.SeriesTypes deviceSeriert = usb.SeriesType(ZalroRo.Application.Usb.Usb.AccessModeCheck.MESUREMENT);
					if (((currentDeviceSeries == "VC2") && (deviceSeriert == ZalroRo.Application.Usb.Usb.SeriesTypes.VC2)) ||
						((currentDeviceSeries == "VPS") && (deviceSeriert == ZalroRo.Application.Usb.Usb.SeriesTypes.VCZ)))
					{
						extensionBoard = ZalroRo.Application.Usb.Usb.ExtensionBordTypes.No;
						if (currentDeviceSeries == "VC2")
						{
							extensionBoard = usb.ExtensionBordType();
							motorType = usb.MotorType(ZalroRo.Application.Usb.Usb.SeriesTypes.VC2);
							analysisFreq = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.DeviceD, 0x100E, ZalroRo.Application.Usb.Usb.AccessModeCheck.MESUREMENT);
							// An analysis frequency of 0 together with either of the two listed
							// extension boards shows a connection error for that board and closes
							// the window.
							if (analysisFreq == 0)
							{
								if (extensionBoard == ZalroRo.Application.Usb.Usb.ExtensionBordTypes.ExtensionBordS3)
								{
                                    MessageBox.Show(MESSAGE_SSCNET3_CONNECT_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
									Close();
								}
								else if (extensionBoard == ZalroRo.Application.Usb.Usb.ExtensionBordTypes.MECHATROLINK_III)
								{
                                    MessageBox.Show(MESSAGE_MECHATROLINK3_CONNECT_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
									Close();
								}
							}
						}
						else
						{
							motorType = usb.MotorType(ZalroRo.Application.Usb.Usb.SeriesTypes.VCZ);
							analysisFreq = 5000;
						}
					}
					else if((currentDeviceSeries == "VPH") && (deviceSeriert == ZalroRo.Application.Usb.Usb.SeriesTypes.VPH))
					{
						analysisFreq = usb.ReciveAnalysisFrequency();
						extensionBoard = ZalroRo.Application.Usb.Usb.ExtensionBordTypes.No;
						notchFilterVm_.UpdateCurrentGainNo();
					}
					else
					{
						usb.CloseDevice();
						extensionBoard = ZalroRo.Application.Usb.Usb.ExtensionBordTypes.No;
						motorType = ZalroRo.Application.Usb.Usb.MotorTypes.NOT_MOTORLESS;
						analysisFreq = 0;
					}
				}
				catch (ZalroRo.Application.Usb.UsbException)
				{
                    MessageBox.Show(USB_OPEN_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
					extensionBoard = ZalroRo.Application.Usb.Usb.ExtensionBordTypes.No;
					motorType = ZalroRo.Application.Usb.Usb.MotorTypes.NOT_MOTORLESS;
				}

                // Loads the device's current notch filter values into the panel once the device
                // has been identified.
                notchFilterVm_.RecieveNotchFilterCommand.Execute(null);
			}
		}

		/// <summary>
		/// Allocates 32-sample placeholder buffers and hands them to the data set, so the data set
		/// has a valid spectrum before the first real measurement.
		/// </summary>
		private void InitializeBuffer()
		{
			// 初期化
			int initializeBufferSize = 32;
			readBuffer = new int[initializeBufferSize];
			saveBuffer = new int[initializeBufferSize];
			ds.SetSpectrumData(saveBuffer, saveBuffer.GetLength(0));
		}

		/// <summary>
		/// Builds the notch filter view model from the settings file's configuration and the shared
		/// cursor data; the panel is read-only for viewer instances.
		/// </summary>
		private void InitializeNotchFilter(ZalroRo.DataEditingSoftware.WindowSettings.Frequency.NotchFilters notchFilters)
		{
            notchFilterVm_ = new NotchFilterPanelViewItem();
            NotchFilterPanelViewItemInitInfo info = new NotchFilterPanelViewItemInitInfo()
            {
                Config = notchFilters,
                CursorData = ds.CursorData,
				Connection = connection_,
				Messenger = this,
				StatusProvider = statusProvider_,
				IsReadOnly = (this is FrequencySpectrumViewer),
            };

            notchFilterVm_.Initialize(info);
			notchFilterPanel.DataContext = notchFilterVm_;
		}
		
		private void WindowBase_SourceInitialized(object sender, EventArgs e)
		{
		}

		private void InitializeTitle()
		{
			Title = WINDOW_TITLE;
		}
		
		/// <summary>
		/// Final setup once the window is shown. A viewer applies fixed rated values and loads its
		/// file, closing on any read error. A measuring window sets defaults, reads device
		/// information and restores the last saved combo selections for its series. Both then place
		/// cursors at the notch filter's lowest frequency and register the window.
		/// </summary>
		private void WindowBase_Loaded(object sender, RoutedEventArgs e)
		{
			if (this is FrequencySpectrumViewer)
			{
				// The fixed rated values work out to 4096/√2 ≈ 2896.3 for torque and 18750/√2 ≈
				// 13258.3 for speed; INH and deviation use 100.
				ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.Torque, 4096.0 / Math.Sqrt(2.0));
				ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.Speed, 18750.0 / Math.Sqrt(2.0));
				ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.INH, 100.0);
				ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.Deviation, 100.0);
			

				try
				{
					this.Read_Xmlfile(openXmlFile);
				}
				catch (Exception ex)
				{
					Logger.ErrorException(LOG_EVENT_ID, ex);
					ShowErrorMessage(this.OPEN_FILE_ERR);
					this.Close();
					return;
				}

                Title += "- " + System.IO.Path.GetFileName(this.openXmlFile);

				// isEditing keeps the frequency combo's SelectionChanged handler from running
				// while its text is set to the file's maximum frequency.
				this.isEditing = true;
				freqSelectionComboBox.Text = ds.MaxFrequency.ToString();
				this.isEditing = false;

				setScaleLabel();
				closeButton.Focus();
			}
			else
			{
				// The order matters: setDefault writes ds from the settings file's starting
				// indexes, and the LoadAppconfig methods then override them with stored indexes
				// where those are valid.
				beginningAndStopButton.InitDispaly();
				getDeviceInfomation();
				setDefault();
				// Nothing is drawn until the first frame completes.
				isfftSumBufferValid = false;

                if (currentDeviceSeries == "VC2")
				{
					LoadAppconfigVC2();
				}
                else if (currentDeviceSeries == "VPS")
				{
					LoadAppconfigVPS();
				}
				else if (currentDeviceSeries == "VPH")
				{
					LoadAppconfigVPH();
				}
			}

			// カーソル表示位置の初期値(ノッチフィルターの下限周波数)
			double x = Math.Log10(notchFilterVm_.MinFrequency.Model.Value);
			// The cursor X axis is logarithmic, so the location is log10 of the frequency; for
			// example, a minimum of 10 Hz puts both cursors at x = 1.0.
			graphPanel.GetCursor(0).Location = new System.Windows.Point(x, 0.0);
			graphPanel.GetCursor(1).Location = new System.Windows.Point(x, 0.0);

			isRun = false;
			// The serial number received here is what OnClosed uses to unregister the window.
			WindowManager.Instance.AddManagedWindow(WindowManager.Types.FrequencySpectrum, new WindowStatus(this), out serialNumber_);
		}

		private void InitUsbForDebugMode()
		{
			usb.IsDebugMode = false;
			if (!usb.IsOpen)
			{
				DeviceAccessError();
			}
		}

		/// <summary>
		/// Asks whether to continue without a device. On OK it switches the USB wrapper to debug
		/// device 1 and writes two blocks of default parameters to it.
		/// </summary>
		private void DeviceAccessError()
		{
            if (MessageBox.Show(START_DBGMD, COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
			{
				usb.IsDebugMode = true;
				usb.SetDebugDevice(1);

				int[] setWkDt1 = { 2000, 200, 1800, 50 };	// 全てのパラメータのデフォルト値から取得した値	
				int[] setWkDt2 = { 1300,  40,    0,    0, 0, 0 };	// 慣性同定モードに関するデフォルト値から取得								

				usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.DeviceD, 0x1042, setWkDt1.Length, setWkDt1);
				usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.DeviceD, 0x107E, setWkDt2.Length, setWkDt2);
			}
		}

		/// <summary>ダイアログの初期化を行います。</summary>
		private void setDefault()
		{
			// Turns the settings file's starting indexes into data set values. Amplitude code -1
			// becomes "Auto" and any other code becomes its number as text, for example "50".
			// Unrecognised codes fall back to a thin line, a linear graph and torque.
			if (specDataStruct.displaySetting.amplitude.content_caption[specDataStruct.displaySetting.amplitude.init_content_no] == -1)
			{
				ds.ScaleString = "Auto";
			}
			else
			{
				ds.ScaleString = specDataStruct.displaySetting.amplitude.content_caption[specDataStruct.displaySetting.amplitude.init_content_no].ToString();
			}

			ds.GraphColor = specDataStruct.displaySetting.linecolor.value_color[specDataStruct.displaySetting.linecolor.initial_value];
			ds.GraphAreaColor = specDataStruct.displaySetting.backg.value_color[specDataStruct.displaySetting.backg.initial_value];
			switch (specDataStruct.displaySetting.thick.content_caption[specDataStruct.displaySetting.thick.init_content_no])
			{
				case 0:
					ds.LineType = FrequencySpectrumDataSet.LineTypes.Thin_Line;
					break;
				case 1:
					ds.LineType = FrequencySpectrumDataSet.LineTypes.Bold_Line;
					break;
				case 2:
					ds.LineType = FrequencySpectrumDataSet.LineTypes.Thick_Yarn_Line;
					break;
				default:
					ds.LineType = FrequencySpectrumDataSet.LineTypes.Thin_Line;
					break;
			}

			switch (specDataStruct.displaySetting.screenswitch.content_caption[specDataStruct.displaySetting.screenswitch.init_content_no])
			{
				case 0:
					ds.GraphType = FrequencySpectrumDataSet.GraphTypes.Linear;
					break;
				case 1:
					ds.GraphType = FrequencySpectrumDataSet.GraphTypes.Logarithm;
					break;
				default:
					ds.GraphType = FrequencySpectrumDataSet.GraphTypes.Linear;
					break;
			}

			switch (specDataStruct.measurementSetting.measurementTarget.content_caption[specDataStruct.measurementSetting.measurementTarget.init_content_no])
			{
				case 0:
					ds.TargetType = FrequencySpectrumDataSet.TargetTypes.Torque;
					graphPanel[0].YScale.Label = LINEAR_LABEL_TORQ;
					break;
				case 1:
					ds.TargetType = FrequencySpectrumDataSet.TargetTypes.Speed;
					graphPanel[0].YScale.Label = LINEAR_LABEL_VELOCITY;
					break;
				case 2:
					ds.TargetType = FrequencySpectrumDataSet.TargetTypes.Deviation;
					graphPanel[0].YScale.Label = LINEAR_LABEL_DEVIATION;
					break;
				case 3:
					ds.TargetType = FrequencySpectrumDataSet.TargetTypes.INH;
					graphPanel[0].YScale.Label = LINEAR_LABEL_DEVIATION;
					break;
				default:
					ds.TargetType = FrequencySpectrumDataSet.TargetTypes.Torque;
					graphPanel[0].YScale.Label = LINEAR_LABEL_TORQ;
					break;
			}

			// The settings index 0 to 3 is cast directly to FftWindowTypes.
			this.ds.FftWindowType = (FftWindowTypes)specDataStruct.graphSetting.fftwindow;

		}

		/// <summary>機種情報を取得します。</summary>
		private void getDeviceInfomation()
		{
			// Applies the fixed rated values, re-reads the analysis frequency and rebuilds the
			// frequency list. A USB failure is only logged, and the previous analysisFreq is kept.
			ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.Torque, 4096.0 / Math.Sqrt(2.0));
			ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.Speed, 18750.0 / Math.Sqrt(2.0));
			ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.INH, 100.0);
			ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.Deviation, 100.0);

			// Placeholder only; CreateMeasurementFrequencyComboBox replaces it with the value
			// derived from the analysis frequency.
			clockBaseTime = 100.0;

			try
			{
				analysisFreq = usb.ReciveAnalysisFrequency();
			}
			catch (ZalroRo.Application.Usb.UsbException ex)
			{
				Logger.ErrorException(LOG_EVENT_ID, ex);
			}

			CreateMeasurementFrequencyComboBox(analysisFreq);
		}

		/// <summary>
		/// Rebuilds the frequency combo box and both index dictionaries from the settings file's
		/// frequency list, converting each entry's time resolution into a maximum frequency for the
		/// given analysis frequency. It keeps the previous index, or picks the last entry when none
		/// was selected, then updates ds.MaxFrequency and baseTimes for that index.
		/// </summary>
		private void CreateMeasurementFrequencyComboBox(int analisysFrequency)
		{
			clockBaseTime = ZalroRo.Application.Usb.Usb.CalculateFrequencyMinCycle(analisysFrequency);
			List<Frequency> frequency = specDataStruct.measurementSetting.Frequencies;
			maxFrequencyDictionary.Clear();
			baseTimesDictionary.Clear();
			// isEditing is on while the items are cleared and refilled, so the intermediate
			// SelectionChanged events do not reset baseTimes.
			isEditing = true;

		    int selectedIndex = freqSelectionComboBox.SelectedIndex;
		    if (selectedIndex < 0)
		    {
		        selectedIndex = frequency.Count - 1;
		    }

			freqSelectionComboBox.Items.Clear();
			for (int index = 0; index < frequency.Count; index++)
			{
			    int timeResolution = frequency[index].TimeResolutionPerData;
			    baseTimesDictionary.Add(index, timeResolution);

			    int fValue = ZalroRo.Application.Usb.Usb.CalculateMeasurementFrequency(analisysFrequency, timeResolution);
				maxFrequencyDictionary.Add(index, fValue);
				freqSelectionComboBox.Items.Add(fValue);
			}
			freqSelectionComboBox.SelectedIndex = selectedIndex;

			ds.MaxFrequency = maxFrequencyDictionary[selectedIndex];

			isEditing = false;
			baseTimes = baseTimesDictionary[selectedIndex];
		}

		/// <summary>グラフ領域を設定します。</summary>
		private void setGraphArea()
		{
			// Sets up the graph panel: a logarithmic X axis, a linear Y axis, one scroll group
			// with two traces (index 0 live, index 1 brown peak hold) and four cursors. Cursors 0
			// and 1 are the A/B circles, and 2 and 3 are the orange squares that mark the peak
			// search range.
			grahpData = new ZalroRo.Common.Graph.Lib.MultiDeltaData();
			grahpData.IsLogX = true;

			grahpDataP = new ZalroRo.Common.Graph.Lib.MultiDeltaData();
			grahpDataP.IsLogX = true;

			xScale = new LogScale();
			xScale.Div = 10;
			xScale.MaxScaleDiv = 10;
			xScale.MinScaleSpan = 45;
			xScale.ScaleTextWidth = 28;
			xScale.Label = FREQENCY_HZ;
			xScale.Start = 0.0;
			// log10(10000) = 4, so the X axis initially spans four decades, 1 Hz to 10 kHz;
			// SyncXScale changes the span per run.
			xScale.Span = Math.Log10(10000.0);

			yScale = new Scale2();
			yScale.Div = 10;
			yScale.MaxScaleDiv = 10;
			yScale.MinScaleSpan = 0.0 ;
			yScale.ScaleTextWidth = 40;  
			yScale.Label = LINEAR_LABEL_TORQ;

			yScale.Start = -2.0;
			yScale.Span = 20;
			yScale.DoCalTick = false;
			yScale.IsLastTickLabelVisible = false;

			graphPanel.Initialize(xScale, yScale);

			ScrollGroup group = new ScrollGroup(xScale, yScale);
			graphPanel.Add(group);

			// グラフパネル初期化
			DataGraph graph = new DataGraph(grahpData);
			graphPanel[0].Add(graph);
			graphPanel[0][0].Attribute.Color = Colors.Red;
			graphPanel[0][0].Attribute.Thickness = 1.0;
			graphPanel[0][0].Attribute.LineType = ZalroRo.Common.Graph.Lib.GraphAttribute.LineTypes.Solid;
			
			// ピークホールド
			DataGraph graph1 = new DataGraph(grahpDataP);
			graphPanel[0].Add(graph1);
			graphPanel[0][1].Attribute.Color = Colors.Brown;
			graphPanel[0][1].Attribute.Thickness = 1.0;
			graphPanel[0][1].Attribute.LineType = ZalroRo.Common.Graph.Lib.GraphAttribute.LineTypes.Solid;
			
			yScale.DirectionType = ZalroRo.Common.Graph.Lib.Scale.DirectionTypes.DirectionLEFT;

			// スケール再帰計算
			graphPanel.LayoutScale();

			// Cursor indexes follow the order of AddCursor: 0 and 1 are the circles for A and B, 2
			// and 3 the squares for the peak range; other methods fetch them by these indexes.
			Symbol attr1 = new Symbol(Symbol.SymbolTypes.SymbolCircle);
			attr1.Attribute.Color = Colors.Lime;
			ZalroRo.Common.Graph.Lib.GraphCursor cursor1 = new ZalroRo.Common.Graph.Lib.GraphCursor(attr1, graphPanel[0]);

			graphPanel.AddCursor(cursor1);

			attr1.Attribute.Color = Colors.Cyan;
			cursor1 = new ZalroRo.Common.Graph.Lib.GraphCursor(attr1, graphPanel[0]);
			graphPanel.AddCursor(cursor1);  

			Symbol attr2 = new Symbol(Symbol.SymbolTypes.SymbolSquare);
			attr2.Attribute.Color = Colors.Orange;
			ZalroRo.Common.Graph.Lib.GraphCursor cursor2 = new ZalroRo.Common.Graph.Lib.GraphCursor(attr2, graphPanel[0]);

			graphPanel.AddCursor(cursor2);

			attr2.Attribute.Color = Colors.Orange;
			cursor2 = new ZalroRo.Common.Graph.Lib.GraphCursor(attr2, graphPanel[0]);
			graphPanel.AddCursor(cursor2);
		}

		/// <summary>スケールのラベルを切り替えます。</summary>
		private void setScaleLabel()
		{
			string label = this.yScale.Label;
			if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
			{
				switch (ds.TargetType)
				{
					case FrequencySpectrumDataSet.TargetTypes.Torque:
						label = LINEAR_LABEL_TORQ;
						break;
					case FrequencySpectrumDataSet.TargetTypes.Speed:
						label = LINEAR_LABEL_VELOCITY;
						break;
					case FrequencySpectrumDataSet.TargetTypes.Deviation:
						label = LINEAR_LABEL_DEVIATION;
						break;
					case FrequencySpectrumDataSet.TargetTypes.INH:
						label = LINEAR_LABEL_INH;
						break;
				}
			}
			else
			{
				switch (ds.TargetType)
				{
					case FrequencySpectrumDataSet.TargetTypes.Torque:
						label = LOG_LABEL_TORQ;
						break;
					case FrequencySpectrumDataSet.TargetTypes.Speed:
						label = LOG_LABEL_VELOCITY;
						break;
					case FrequencySpectrumDataSet.TargetTypes.Deviation:
						label = LOG_LABEL_DEVIATION;
						break;
					case FrequencySpectrumDataSet.TargetTypes.INH:
						label = LOG_LABEL_INH;
						break;
				}
			}
			this.yScale.Label = label;
		}
		
		/// <summary>Usbがロックされているときにメッセージを表示します。</summary>
		private void errorInUsbLock()
		{
            MessageBox.Show(string.Format(ALREADY_MEASURED, getLockWindowName()), COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>Usbをロックしているオブジェクトを文字列表現で取得します。</summary>
		/// <returns>Usbをロックしているオブジェクト型の文字列</returns>
		private string getLockWindowName()
		{
			return usb.LockObject.GetType().Name;
		}

		/// <summary>Usbロックを解除します。</summary>
		private void usbUnLock()
		{
			// Releases this window's measuring lock on the USB wrapper; it does nothing when usb
			// is null.
			if (this.usb != null)
			{
				usb.MesureringEnd(this);
			}
		}

		/// <summary>
		/// Prepares one run. The device is configured with the time resolution and target, then the
		/// frame buffers, bin spacing, peak state and converter are reset for the selected
		/// frequency entry. A false return from SpectrumSetting means another object holds the USB
		/// lock. A UsbException with a nonzero status is reported as unusable spectrum data, and
		/// one with status 0 as an access error.
		/// </summary>
		private bool spectrumSetting(int baseTimes, int targetType)
		{
			try
			{
				if (!usb.SpectrumSetting(this, baseTimes, targetType))
				{
					this.errorInUsbLock();
					return false;
				}
			}
			catch (ZalroRo.Application.Usb.UsbException ex)
			{
				if (ex.StatusCode != 0)
				{
					MessageBox.Show(ILLEGAL_SPECTRUMDT, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				}

				beginningAndStopButton.IsRunning = false;
				return false;
			}

			numberOfMeasurement = 0;

			int frameCount = 0; // フレーム数の初期化
			// The frame count is half the receive count. For example, 2048 samples give 1024
			// frames, and with a 5000 Hz maximum the bin spacing is 5000/1024 ≈ 4.883 Hz.
			CalcBufferSize(this.freqSelectionComboBox.SelectedIndex, out this.numberOfdata, out frameCount);

			readBuffer = new int[numberOfdata];
			saveBuffer = new int[numberOfdata];
			ds.SetSpectrumData(saveBuffer, saveBuffer.GetLength(0));
			grahpData.Clean();

			double cycleFreq = currentMaxFrequency / frameCount; //   周波数(=分析周波数/シーケンス数)の計算
			grahpData.DeltaX = cycleFreq;
			// Both traces start at one bin spacing instead of 0, because 0 cannot be placed on the
			// logarithmic X axis.
			grahpData.StartX = cycleFreq;
			grahpDataP.DeltaX = cycleFreq;
			grahpDataP.StartX = cycleFreq;

			numberOfNodata = 0;

			// Both converted arrays are dropped and the converter is rebuilt for the new sample
			// count and the target's rated value.
			linearGraphData_ = null;
			logGraphData_ = null;
			DisposeGraphDataConverter();

			ds.TargetType = (FrequencySpectrumDataSet.TargetTypes)targetType;

			graphDataConverter_ = FrequencySpectrumDataConverter.CreateInstance(this.ds.FftWindowType, (this.numberOfdata / 2), ds.CurrentRatedValue);

			return true;
		}

		/// <summary>
		/// Reads the receive count from the selected frequency entry and returns half of it as the
		/// frame count; an index outside the list throws.
		/// </summary>
		private void CalcBufferSize(int selIndex, out int receiveBufferSize, out int bufferSize)
		{
			Frequency freq = this.specDataStruct.measurementSetting.Frequencies[selIndex];
			receiveBufferSize = freq.RecieveDataCount;
			bufferSize = receiveBufferSize / 2;
		}

		/// <summary>
		/// Stores the current combo indexes under the "A" keys used for VC2. A key is written only
		/// if it already exists in Settings.
		/// </summary>
		private void SaveAppconfigVC2()
		{
			// 表示設定
			if (Settings.ContainsName("SpectrumAmplitudeA")) Settings.SetValue("SpectrumAmplitudeA", amplitudeSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumLineColorA")) Settings.SetValue("SpectrumLineColorA", colorSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumGraphAreaColorA")) Settings.SetValue("SpectrumGraphAreaColorA", backgroundSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumLineTypeA")) Settings.SetValue("SpectrumLineTypeA", thicknessSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumGraphTypeA")) Settings.SetValue("SpectrumGraphTypeA", screenSwitchSelectionComboBox.SelectedIndex);
			// 計測条件
			if (Settings.ContainsName("SpectrumMesurementA")) Settings.SetValue("SpectrumMesurementA", selectionForMeasurementComboBox.SelectedIndex);
			if (Settings.ContainsName("FreqSpectrumA")) Settings.SetValue("FreqSpectrumA", freqSelectionComboBox.SelectedIndex);

			Settings.Save();
		}
		
		/// <summary>
		/// The same as SaveAppconfigVC2 for the "B" keys used for VPS.
		/// </summary>
		private void SaveAppconfigVPS()
		{
			// 表示設定
			if (Settings.ContainsName("SpectrumAmplitudeB")) Settings.SetValue("SpectrumAmplitudeB", amplitudeSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumLineColorB")) Settings.SetValue("SpectrumLineColorB", colorSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumGraphAreaColorB")) Settings.SetValue("SpectrumGraphAreaColorB", backgroundSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumLineTypeB")) Settings.SetValue("SpectrumLineTypeB", thicknessSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumGraphTypeB")) Settings.SetValue("SpectrumGraphTypeB", screenSwitchSelectionComboBox.SelectedIndex);
			// 計測条件
			if (Settings.ContainsName("SpectrumMesurementB")) Settings.SetValue("SpectrumMesurementB", selectionForMeasurementComboBox.SelectedIndex);
			if (Settings.ContainsName("FreqSpectrumB")) Settings.SetValue("FreqSpectrumB", freqSelectionComboBox.SelectedIndex);

			Settings.Save();
		}

		/// <summary>
		/// The same for the "C" keys; myClose uses it for every series other than VC2 and VPS.
		/// </summary>
		private void SaveAppconfigVPH()
		{
			// 表示設定
			if (Settings.ContainsName("SpectrumAmplitudeC")) Settings.SetValue("SpectrumAmplitudeC", amplitudeSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumLineColorC")) Settings.SetValue("SpectrumLineColorC", colorSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumGraphAreaColorC")) Settings.SetValue("SpectrumGraphAreaColorC", backgroundSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumLineTypeC")) Settings.SetValue("SpectrumLineTypeC", thicknessSelectionComboBox.SelectedIndex);
			if (Settings.ContainsName("SpectrumGraphTypeC")) Settings.SetValue("SpectrumGraphTypeC", screenSwitchSelectionComboBox.SelectedIndex);
			// 計測条件
			if (Settings.ContainsName("SpectrumMesurementC")) Settings.SetValue("SpectrumMesurementC", selectionForMeasurementComboBox.SelectedIndex);
			if (Settings.ContainsName("FreqSpectrumC")) Settings.SetValue("FreqSpectrumC", freqSelectionComboBox.SelectedIndex);
			
			Settings.Save();
		}

		/// <summary>
		/// Restores VC2 combo indexes that CheckComboBoxIndex accepts. Each assignment raises the
		/// combo's SelectionChanged handler, so ds follows; the frequency index updates baseTimes
		/// because isEditing is false at this point.
		/// </summary>
		private void LoadAppconfigVC2()
		{
			int selectInedx = -1;
			// 表示設定
			if (Settings.ContainsName("SpectrumAmplitudeA"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumAmplitudeA");
				if (WindowBase.CheckComboBoxIndex(amplitudeSelectionComboBox, selectInedx))
				{
					amplitudeSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumLineColorA"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumLineColorA");
				if (WindowBase.CheckComboBoxIndex(colorSelectionComboBox, selectInedx))
				{
					colorSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumGraphAreaColorA"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumGraphAreaColorA");
				if (WindowBase.CheckComboBoxIndex(backgroundSelectionComboBox, selectInedx))
				{
					backgroundSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumLineTypeA"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumLineTypeA");
				if (WindowBase.CheckComboBoxIndex(thicknessSelectionComboBox, selectInedx))
				{
					thicknessSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumGraphTypeA"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumGraphTypeA");
				if (WindowBase.CheckComboBoxIndex(screenSwitchSelectionComboBox, selectInedx))
				{
					screenSwitchSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			// 計測条件
			if (Settings.ContainsName("SpectrumMesurementA"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumMesurementA");
				if (WindowBase.CheckComboBoxIndex(selectionForMeasurementComboBox, selectInedx))
				{
					selectionForMeasurementComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("FreqSpectrumA"))
			{
				selectInedx = (int)Settings.GetValue("FreqSpectrumA");
				if (WindowBase.CheckComboBoxIndex(freqSelectionComboBox, selectInedx))
				{
					freqSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
		}

		/// <summary>
		/// The same restore for VPS from the "B" keys.
		/// </summary>
		private void LoadAppconfigVPS()
		{
			int selectInedx = -1;
			// 表示設定
			if (Settings.ContainsName("SpectrumAmplitudeB"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumAmplitudeB");
				if (WindowBase.CheckComboBoxIndex(amplitudeSelectionComboBox, selectInedx))
				{
					amplitudeSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumLineColorB"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumLineColorB");
				if (WindowBase.CheckComboBoxIndex(colorSelectionComboBox, selectInedx))
				{
					colorSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumGraphAreaColorB"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumGraphAreaColorB");
				if (WindowBase.CheckComboBoxIndex(backgroundSelectionComboBox, selectInedx))
				{
					backgroundSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumLineTypeB"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumLineTypeB");
				if (WindowBase.CheckComboBoxIndex(thicknessSelectionComboBox, selectInedx))
				{
					thicknessSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumGraphTypeB"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumGraphTypeB");
				if (WindowBase.CheckComboBoxIndex(screenSwitchSelectionComboBox, selectInedx))
				{
					screenSwitchSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			// 計測条件
			if (Settings.ContainsName("SpectrumMesurementB"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumMesurementB");
				if (WindowBase.CheckComboBoxIndex(selectionForMeasurementComboBox, selectInedx))
				{
					selectionForMeasurementComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("FreqSpectrumB"))
			{
				selectInedx = (int)Settings.GetValue("FreqSpectrumB");
				if (WindowBase.CheckComboBoxIndex(freqSelectionComboBox, selectInedx))
				{
					freqSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
		}

		/// <summary>
		/// The same restore for VPH from the "C" keys.
		/// </summary>
		private void LoadAppconfigVPH()
		{
			int selectInedx = -1;
			// 表示設定
			if (Settings.ContainsName("SpectrumAmplitudeC"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumAmplitudeC");
				if (WindowBase.CheckComboBoxIndex(amplitudeSelectionComboBox, selectInedx))
				{
					amplitudeSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumLineColorC"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumLineColorC");
				if (WindowBase.CheckComboBoxIndex(colorSelectionComboBox, selectInedx))
				{
					colorSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumGraphAreaColorC"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumGraphAreaColorC");
				if (WindowBase.CheckComboBoxIndex(backgroundSelectionComboBox, selectInedx))
				{
					backgroundSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumLineTypeC"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumLineTypeC");
				if (WindowBase.CheckComboBoxIndex(thicknessSelectionComboBox, selectInedx))
				{
					thicknessSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("SpectrumGraphTypeC"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumGraphTypeC");
				if (WindowBase.CheckComboBoxIndex(screenSwitchSelectionComboBox, selectInedx))
				{
					screenSwitchSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
			// 計測条件
			if (Settings.ContainsName("SpectrumMesurementC"))
			{
				selectInedx = (int)Settings.GetValue("SpectrumMesurementC");
				if (WindowBase.CheckComboBoxIndex(selectionForMeasurementComboBox, selectInedx))
				{
					selectionForMeasurementComboBox.SelectedIndex = selectInedx;
				}
			}
			if (Settings.ContainsName("FreqSpectrumC"))
			{
				selectInedx = (int)Settings.GetValue("FreqSpectrumC");
				if (WindowBase.CheckComboBoxIndex(freqSelectionComboBox, selectInedx))
				{
					freqSelectionComboBox.SelectedIndex = selectInedx;
				}
			}
		}

		/// <summary>測定開始・終了ボタンを押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void beginningAndStopButton_Click(object sender, EventArgs e)
		{
			SwitchingButtonUserControl control = sender as SwitchingButtonUserControl;

            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.OscilloscopeWindow))
            {
                MessageBox.Show(RUNNING_OSCILLO, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                control.IsRunning = false;
                return;
            }

            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.AutoNotchFilterWindow))
            {
                MessageBox.Show(RUNNING_AUTONOTCH, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                control.IsRunning = false;
                return;
            }

			peakRangeVisOff();
			
			// Marks this window as measuring for the other windows before any device access; each
			// return path below must call ReleaseFrequencySpectrumMesurementState.
			SetFrequencySpectrumMesurementState();
			
			if (!usb.IsOpen) // VC2接続ができない場合はエラーメッセージを表示
			{
				// The closing reason picks the message: a series mismatch gets its own text, and
				// every other reason is reported as an access error.
				if(usb.IsOpenReason == ZalroRo.Application.Usb.Usb.USBCloseReason.UsbAccessNG)
				{
					MessageBoxW(IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
				}
				else if (usb.IsOpenReason == ZalroRo.Application.Usb.Usb.USBCloseReason.DIFF_SERIES)
				{
					MessageBoxW(IntPtr.Zero, COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
				}
				else
				{
					MessageBoxW(IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
				}
				control.IsRunning = false;
				ReleaseFrequencySpectrumMesurementState();
				return;
			}

			// VPSの場合は互換性の確認を行う
            if((currentDeviceSeries == "VPS") && (usb.VPSSoftVersion() < 10))
			{
                MessageBox.Show(LanguageXmlSettings.getValue("commonFrequencyUnsupportedMessage"), COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				control.IsRunning = false;
				ReleaseFrequencySpectrumMesurementState();
				return;
			}

			try
			{		
				if (usb.IsOpen)
				{
					ZalroRo.Application.Usb.Usb.SeriesTypes deviceSeriest = usb.SeriesType(ZalroRo.Application.Usb.Usb.AccessModeCheck.MESUREMENT);
					if (global.Contains(GlobalVariableSet.GlobalKeys.DeviceSeries))
					{
						string currentSeries = global.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;
						if (((currentSeries == "VC2") && (deviceSeriest == ZalroRo.Application.Usb.Usb.SeriesTypes.VC2)) ||
						   ((currentSeries == "VPS") && (deviceSeriest == ZalroRo.Application.Usb.Usb.SeriesTypes.VCZ)))
						{
							// The device's extension board, analysis frequency or motor type no
							// longer match what the window read. The measurement is not started:
							// OK adopts the new values, clears the graph and hides the cursors,
							// Cancel keeps the old ones, and the user must press start again
							// either way.
							if (!CheckDeviceInformation())
							{
								int readAnalysisFreq = 5000;
								ZalroRo.Application.Usb.Usb.ExtensionBordTypes readExtensionBoard = extensionBoard;
								if (currentDeviceSeries == "VC2")
								{
									readAnalysisFreq = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.DeviceD, 0x100E, ZalroRo.Application.Usb.Usb.AccessModeCheck.MESUREMENT);
									readExtensionBoard = usb.ExtensionBordType();
								}

								// An analysis frequency of 0 together with that extension board is
								// reported as a connection error instead of a settings change.
								if ((readAnalysisFreq == 0) && (readExtensionBoard == ZalroRo.Application.Usb.Usb.ExtensionBordTypes.ExtensionBordS3))
								{
                                    MessageBox.Show(MESSAGE_SSCNET3_CONNECT_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
									control.IsRunning = false;
									ReleaseFrequencySpectrumMesurementState();
									return;
								}
	
                                if (MessageBoxResult.OK == MessageBox.Show(CHECK_FREQ_WARNING, COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
								{
									if (currentDeviceSeries == "VC2")
									{
										extensionBoard = readExtensionBoard;
										motorType = usb.MotorType(ZalroRo.Application.Usb.Usb.SeriesTypes.VC2);
										analysisFreq = readAnalysisFreq;
									}
									else
									{
										motorType = usb.MotorType(ZalroRo.Application.Usb.Usb.SeriesTypes.VCZ);
										analysisFreq = 5000;
									}
									getDeviceInfomation();
		
									grahpData.Clean();
									numberOfNodata = 0;

									// カーソル非表示
									ds.CursorData.CursorValidA = false;		// カーソルAを非表示
									graphPanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
									ds.CursorData.CursorValidB = false;		// カーソルBを非表示
									graphPanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
									
									drawGraph();
								}

								control.IsRunning = false;
								ReleaseFrequencySpectrumMesurementState();
								return;
							}
						}
						else if ((currentSeries == "VPH") && (deviceSeriest == ZalroRo.Application.Usb.Usb.SeriesTypes.VPH))
						{
							// For VPH, CheckAnalysisFrequency returns true only when the device
							// frequency is unchanged; on any change the start is abandoned,
							// whether or not the user accepted the new frequency.
							if (!CheckAnalysisFrequency())
							{
								control.IsRunning = false;
								ReleaseFrequencySpectrumMesurementState();
								return;
							}

							notchFilterVm_.UpdateCurrentGainNo();
						}
						else
						{
                            MessageBox.Show(COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
							control.IsRunning = false;
							ReleaseFrequencySpectrumMesurementState();
							return;
						}
					}
					else
					{
						control.IsRunning = false;
						ReleaseFrequencySpectrumMesurementState();
						return;
					}
				}
				else
				{
					MessageBoxW(IntPtr.Zero, USB_OPEN_ERR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
					control.IsRunning = false;
					ReleaseFrequencySpectrumMesurementState();
					return;
				}
			}
			catch (ZalroRo.Application.Usb.UsbException)
			{
				MessageBoxW(IntPtr.Zero, USB_OPEN_ERR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
				control.IsRunning = false;
				ReleaseFrequencySpectrumMesurementState();
				return;
			}

			isRun = control.IsRunning;
			if (isRun)
			{
				// A worker from the previous frame may still be finishing in backgroundCompleted;
				// starting now would run two workers, so the request is dropped.
				if (isBackgroundRun)
				{
					isRun = false;
					control.IsRunning = isRun;
					ReleaseFrequencySpectrumMesurementState();
					return;
				}
				
				Logger.Information(LOG_EVENT_ID, "measurement start button click");
				InitializeTitle();

				usb.DebugLogging("Start");
				// The target and maximum frequency are frozen for the whole run; later combo
				// changes take effect only at the next start.
				currentTargetType = selectedTargetType;
				currentMaxFrequency = double.Parse(freqSelectionComboBox.Text);

				if (!this.spectrumSetting(baseTimes, (int)currentTargetType))
				{
					control.IsRunning = false;
					isRun = control.IsRunning;
					ReleaseFrequencySpectrumMesurementState();
					return;
				}

				// Clearing the peak arrays makes drawGraph seed the peaks from the first frame of
				// this run.
				this.PeakDatasLinear = null;
				this.PeakDatasLog = null;

				this.SyncXScale(currentMaxFrequency);
				this.SuppressControlInRunning(false);

				isDirty = true;
				// startMesurering creates the stopwatch that the worker reads, so it must run
				// before RunWorkerAsync.
				startMesurering();
				background.RunWorkerAsync();
			}
			else
			{
				Logger.Information(LOG_EVENT_ID, "measurement end button click");
				// The worker loop does not check CancellationPending; it ends because stopRun sets
				// isRun to false, and backgroundCompleted then stops the device.
				background.CancelAsync();
				stopRun();
				usb.DebugLogging("測定停止_END");
			}
		}

		/// <summary>
		/// Starts one frame on the device, resets the received count and starts a fresh stopwatch
		/// whose initial reading becomes the dummy-read reference. A USB failure shows an error and
		/// ends the run through stopRun.
		/// </summary>
		private void startMesurering()
		{
			try
			{
				usb.SpectrumStart();
				numberOfReceived = 0;

				stopWatch = new Stopwatch();
				stopWatch.Start();

				stopWatchTime = stopWatch.ElapsedMilliseconds;
			}
			catch (ZalroRo.Application.Usb.UsbException)
			{
				usb.DebugLogging("測定開始の失敗");
				MessageBoxW(IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
				stopRun();
			}
		}

		/// <summary>
		/// Stops the spectrum measurement on the device; USB errors here are ignored because the
		/// run is ending anyway.
		/// </summary>
		private void stopMesurering()
		{
			try
			{
				usb.SpectrumStop();
			}
			catch (ZalroRo.Application.Usb.UsbException)
			{
			}
		}

		/// <summary>
		/// Returns the window to its idle state. The bin spacing and last frame go into ds for
		/// saving, cursor A is placed on the highest point above the notch filter's lowest
		/// frequency, the controls are re-enabled, and the USB lock and measuring state are
		/// released.
		/// </summary>
		private void stopRun()
		{
			isRun = false;
			beginningAndStopButton.IsRunning = isRun;
			ds.FreqBase = grahpData.DeltaX;
			ds.SetSpectrumData(saveBuffer, saveBuffer.GetLength(0));
			this.syncCursorDisplay();
			this.SetCursorHighestLowerBoundFrequencyArea();
			this.SuppressControlInRunning(true);

			usbUnLock();
			ReleaseFrequencySpectrumMesurementState();
		}

		/// <summary>
		/// A changed analysis frequency is detected when the drop-down closes; USB errors are only
		/// logged.
		/// </summary>
		private void freqSelectionComboBox_DropDownClosed(object sender, EventArgs e)
        {
			try
			{
				CheckAnalysisFrequency();
			}
			catch (ZalroRo.Application.Usb.UsbException ex)
			{
				Logger.ErrorException(LOG_EVENT_ID, ex);
			}
		}

		#region BackgroundWorker処理

		/// <summary>
		/// Progress reports and cancellation are enabled, but the progress handler does nothing and
		/// the loop stops on isRun, not on cancellation.
		/// </summary>
		private void InitializeBackgoundWorker()
		{
			background = new BackgroundWorker();
			background.WorkerReportsProgress = true;
			background.WorkerSupportsCancellation = true;

			background.DoWork += new DoWorkEventHandler(backgroundWork);
			background.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundCompleted);
			background.ProgressChanged += new ProgressChangedEventHandler(backgroundProgress);
		}

		/// <summary>
		/// Runs on a thread-pool thread. It marks the worker busy and returns the final readStatus
		/// as an int in e.Result.
		/// </summary>
		private void backgroundWork(object sender, DoWorkEventArgs e)
		{
			isBackgroundRun = true;
			myThreadRun();
			e.Result = (int)threadStatus;
		}

		/// <summary>
		/// Polls until a frame is complete or isRun becomes false. An empty FIFO sleeps tmpT ms and
		/// retries, any other non-normal status ends the pass with that status, and a complete
		/// frame breaks out. For example, baseTimes 40 with clockBaseTime 100 gives 10*40*100/1000
		/// = 40 ms, while baseTimes 4 with clockBaseTime 62.5 (truncated to 62) gives 2 ms, which
		/// is raised to 10.
		/// </summary>
		private void myThreadRun()
		{
			threadStatus = readStatus.normal;

			int tmpT = 10 * baseTimes * (int)clockBaseTime / 1000;
			if (tmpT < 10)
			{
				tmpT = 10;
			}

			while (isRun)
			{
				readStatus sts = myThreadRunSub();

				if (sts == readStatus.bufferEmpty)
				{
					Thread.Sleep(tmpT);
				}
				else if (sts != readStatus.normal)
				{
					threadStatus = sts;
					return;
				}
				else if (numberOfReceived >= numberOfdata)
				{
					break;
				}
			}

			// Still running after the loop means the frame completed; isRun cleared by stop means
			// the pass was cancelled.
			if (isRun)
			{
				threadStatus = readStatus.receveEnd;
			}
			else
			{
				threadStatus = readStatus.receveCanceled;
			}
		}
		
		/// <summary>
		/// Makes one read attempt and classifies the result. For the first 40 ms of a frame it
		/// reads into a scratch buffer and discards the data. After that it stops the stopwatch,
		/// which freezes the elapsed time above 40 ms so every later call reads into readBuffer. It
		/// is also called from backgroundCompleted on the UI thread.
		/// </summary>
		private readStatus myThreadRunSub()
		{
			try
			{
				usb.DebugLogging("Thread_RECV_stopWatchTime = " + stopWatchTime.ToString() + "Thread_RECV_ElapsedMilli" + stopWatch.ElapsedMilliseconds);
				usb.DebugLogging("Thread_RECV_MILLISEC = " + (Math.Abs(stopWatchTime - stopWatch.ElapsedMilliseconds)));

				if (Math.Abs(stopWatchTime - stopWatch.ElapsedMilliseconds) <= 40) // モニタ区間変換前にはダミーリードを1回だけ行う
				{
					try
					{
						int tmpRecveNumber = 0;
						int[] tmpReadBuffer = new int[numberOfdata];
						usb.SpectrumReceive(ref tmpRecveNumber, numberOfdata - 1, tmpReadBuffer);
						usb.DebugLogging("Thread_RECV_DUMMY_READ ");
					}
					catch
					{
						return readStatus.fatal;
					}

					return readStatus.normal;
				}
				else
				{
					stopWatch.Stop();
					int state = usb.SpectrumReceive(ref numberOfReceived, (numberOfdata - 1), readBuffer);

					if ((state & 0x10) != 0)				// 受信FIFOオーバーフローエラー検出なら受信バッファオーバーを返す
					{
						return readStatus.bufferOver;
					}

					if ((state & 0x20) != 0)				// 受信FIFO読み出しデータなしエラー検出なら受信バッファ空を返す
					{
						numberOfNodata++;
						if (numberOfNodata >= maxOfNodata)		// 回数判定
						{
							return readStatus.timeOut;
						}
						return readStatus.bufferEmpty;
					}

					// Any read that is neither overflow nor empty resets the consecutive-empty
					// counter.
					numberOfNodata = 0;
				}
			}
			catch (ZalroRo.Application.Usb.UsbException)
			{
				return readStatus.fatal;
			}

			return readStatus.normal;
		}

		/// <summary>進捗が報告された時の処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void backgroundProgress(object sender, ProgressChangedEventArgs e)
		{
		}

		/// <summary>
		/// Raised on the UI thread after the worker ends. It first reads up to 30 more times until
		/// a read is not normal, then stops the device and reports any receive error. If isRun is
		/// still true it takes the completed frame through recveEnd, which starts the next frame.
		/// The notch gain selection is refreshed in every case.
		/// </summary>
		private void backgroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
			usb.DebugLogging("SPC backgroundCompleted");
			// モニタ区間中の処理
			for (int i = 0; i < 30; i++)
			{
				readStatus sts = myThreadRunSub();
				if (sts != readStatus.normal)
				{
					break;
				}
			}

			// 測定を停止する
			stopMesurering();
			usb.DebugLogging("SPC backgroundCompleted StopMesurering END");

			// Cleared only after the device has been stopped, so a start click cannot slip in
			// while the extra reads are running.
			isBackgroundRun = false;

			if (e.Error != null)
			{
				this.checkRecveError();
				notchFilterVm_.SelectCurrentGain();
			}
			else if (e.Cancelled)
			{
				this.checkRecveError();
				notchFilterVm_.SelectCurrentGain();
			}
			else
			{
				this.checkRecveError();

				int result = (int)e.Result;

				if (isRun)		// 受信正常終了
				{
					recveEnd();
					notchFilterVm_.SelectCurrentGain();
				}
				else		// 受信異常終了
				{
					notchFilterVm_.SelectCurrentGain();
				}
			}
		}

		/// <summary>受信状態のチェック</summary>
		private void checkRecveError()
		{
			switch(this.threadStatus)
			{
			case readStatus.bufferOver:
				usb.DebugLogging("Buffer_Over");
				MessageBoxW(IntPtr.Zero, BUFFEROVER_ERR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
				stopRun();
				break;
			case readStatus.timeOut:
				usb.DebugLogging("Time_Out");
				MessageBoxW(IntPtr.Zero, BUFFEREMP_ERR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
				stopRun();
				break;
			case readStatus.fatal:
				usb.DebugLogging("Lost_Of_Contact");
				MessageBoxW(IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
				stopRun();
				break;
			}
			notchFilterVm_.UpdateCurrentGainNo();
		}

		/// <summary>受信完了時の処理を行う</summary>
		private void recveEnd()
		{
			this.isfftSumBufferValid = true;
				numberOfMeasurement++;
				usb.DebugLogging("測定 " + numberOfMeasurement.ToString() + " 回目 終了");

			for (int idx = 0; idx < numberOfdata; idx++)
			{
				saveBuffer[idx] = readBuffer[idx];
			}

			readBuffer = new int[numberOfdata];
			ds.SetTargetType(currentTargetType);
			ds.SetMaxFrequency(currentMaxFrequency);

			setScaleLabel();

			this.graphDataConverter_.ToLinearGraphData(this.saveBuffer, ref this.linearGraphData_);
			this.graphDataConverter_.ToLogGraphData(this.saveBuffer, ref this.logGraphData_);

			drawGraph();
				
				// 測定再開 start
				usb.DebugLogging("測定再開 " + numberOfMeasurement.ToString());

			numberOfReceived = 0;
			numberOfNodata = 0;
				startMesurering();
				background.RunWorkerAsync();
				// 測定再開 end
		}
		#endregion

		private double vecLen2D(double x, double y)
		{
			return Math.Sqrt((x * x) + (y * y));
		}

		/// <summary>グラフをPanelに表示させます。</summary>
		private void drawGraph()
		{
			if (grahpData == null)
			{
				return;
			}

			grahpData.Clean();
			grahpDataP.Clean();

			// Before the first completed frame or file load, only an empty panel is drawn.
			if (saveBuffer == null || !this.isfftSumBufferValid)
			{
				graphPanel.Draw();
				return;
			}

			double[] graphData = null;

			if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
			{
				graphData = this.linearGraphData_;
			}
			else
			{
				graphData = this.logGraphData_;
			}

			foreach (var data in graphData)
			{
				grahpData.Add(data);
			}
			if (this.PeakDatasLinear == null && isRun)
			{
				this.PeakDatasLinear = new double[graphData.Count()];
				this.PeakDatasLog = new double[graphData.Count()];
				for (int idx = 0; idx < this.PeakDatasLinear.Count(); idx++)
				{
					PeakDatasLinear[idx] = linearGraphData_[idx];
				}

				for (int idx = 0; idx < this.PeakDatasLinear.Count(); idx++)
				{
					PeakDatasLog[idx] = logGraphData_[idx];
				}
				if (!this.HidePeakCheckBox.IsChecked.Value)
				{
					if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
					{
						for (int idx = 0; idx < graphData.Count(); idx++)
						{

							grahpDataP.Add(PeakDatasLinear[idx]);
						}
					}
					else
					{
						for (int idx = 0; idx < graphData.Count(); idx++)
						{

							grahpDataP.Add(PeakDatasLog[idx]);
						}
					}
				}
			}
			else if(this.PeakDatasLinear != null)
			{
				for (int idx = 0; idx < graphData.Count(); idx++)
				{
					if (this.PeakDatasLinear[idx] < this.linearGraphData_[idx])
					{
						this.PeakDatasLinear[idx] = this.linearGraphData_[idx];
					}
					if (this.PeakDatasLog[idx] < this.logGraphData_[idx])
					{
						this.PeakDatasLog[idx] = this.logGraphData_[idx];
					}
				}
				if (!this.HidePeakCheckBox.IsChecked.Value)
				{
					if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
					{
						for (int idx = 0; idx < graphData.Count(); idx++)
						{

							grahpDataP.Add(this.PeakDatasLinear[idx]);
						}
					}
					else
					{
						for (int idx = 0; idx < graphData.Count(); idx++)
						{

							grahpDataP.Add(this.PeakDatasLog[idx]);
						}
					}
				}
			}

			setScrollSpan();
			graphPanel.Draw();
		}

		/// <summary>グラフを再描画する。</summary>
		private void RedrawGraphPanel()
		{
			graphPanel.Draw();
		}

		/// <summary>ピーク保持、プロットを取り込んだスクロール範囲を再設定します。</summary>
		private void setScrollSpan()
		{
			double max = 1e020;
			double min = -1e020;
			double v;
			int i;
			System.Windows.Point p;

			for (i = 0; i < grahpData.Count; i++)
			{
				p = grahpData[i];
				v = p.Y;
				if (max > v) max = v;
				if (min < v) min = v;
			}
			for (i = 0; i < grahpDataP.Count; i++)
			{
				p = grahpDataP[i];
				v = p.Y;
				if (max > v) max = v;
				if (min < v) min = v;
			}
			
			double abs = min - max;
			if (ds.IsAutoScale)
			{
				if(abs <= 0)
				{
					yScale.SetScaleAndScroll(max, min, 1, mesurementsScrollBar);
				}
				else
				{
					yScale.SetScaleAndScroll(max - (INIT_PEAK_RANGE * abs), min + (INIT_PEAK_RANGE * abs), 1, mesurementsScrollBar);
				}
			}
			else
			{
				double span = abs * 1.1;
				if (span > 0)
				{
					double rt = yScaleSpan() / span;
					yScale.SetScaleAndScroll(max - (INIT_PEAK_RANGE * abs), min + (INIT_PEAK_RANGE * abs), rt, mesurementsScrollBar);
				}
				else
				{
					mesurementsScrollBar.ViewportSize = 1;
					mesurementsScrollBar.Minimum = 1;
					mesurementsScrollBar.Maximum = -1;
				}
			}
		}

		/// <summary>
		/// Sets the X span to the number of decades needed to reach freqValue, dividing by 10 while
		/// the quotient stays above 1. For example, 5000 goes 500, 50, 5 and then stops at 0.5,
		/// giving a span of 4 (up to 10 kHz), while 20000 gives 5.
		/// </summary>
		private void SyncXScale(double freqValue)
		{
			int nDigit = 1;
			while ((freqValue / (10 - 0)) > 1)
			{
				freqValue /= 10;
				nDigit++;
			}
			xScale.Span = nDigit;
		}

		/// <summary>FrequencySpectrumDataConverter を破棄します。</summary>
		private void DisposeGraphDataConverter()
		{
			if (this.graphDataConverter_ != null)
			{
				this.graphDataConverter_.Dispose();
				this.graphDataConverter_ = null;
			}
		}

		/// <summary>閉じるボタンを押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			if (isRun)
			{
				MessageBoxW(IntPtr.Zero, ONCLOSING_ERR, COMMON_DIALOGTITLE, MB_TASKMODAL | MB_ICONERROR);
			}
			else
			{
				this.myClose();
				this.Close();
			}
		}

		/// <summary>クロージング時の処理を行います。</summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (this.usb == null)
			{
				base.OnClosing(e);
				return;
			}

			try
			{
				if (isRun)
				{
                    MessageBox.Show(ONCLOSING_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
					e.Cancel = true;
				}
				else
				{
					// The safety state is set for the length of the save and unlock and is
					// released in finally unless a run is active. Any exception during close is swallowed.
					this.SetFrequencySpectrumMesurementState();
					base.OnClosing(e);
					this.myClose();
				}
			}
			catch
			{
			}
			finally
			{
				if (!isRun)
				{
					this.ReleaseFrequencySpectrumMesurementState();
				}
			}
		}

		/// <summary>クローズ時の処理を行います。</summary>
		/// <param name="e">クローズ処理に伴うイベントの引数を格納しているオブジェクト</param>
		protected override void OnClosed(EventArgs e)
		{
			WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.FrequencySpectrum, this.serialNumber_);
			this.DisposeGraphDataConverter();
			base.OnClosed(e);
		}

		/// <summary>
		/// Shared shutdown for the close button and OnClosing. It ends any run, releases the USB
		/// lock and measuring state, flushes the debug log, stores the combo selections for a
		/// measuring window, and unloads the graph panel. A null usb returns at once, which leaves
		/// windows that never opened untouched.
		/// </summary>
		private void myClose()
		{
			if (this.usb == null)
			{
				return;
			}
			
			isRun = false;
			if (DataReceptionTimer != null)
			{
				DataReceptionTimer.Stop();
			}
			usbUnLock();
			ReleaseFrequencySpectrumMesurementState();

			if (this.usb != null) usb.FlushDebugLog();

			if (!(this is FrequencySpectrumViewer))
			{
                if (currentDeviceSeries == "VC2")
				{
					SaveAppconfigVC2();
				}
                else if (currentDeviceSeries == "VPS")
				{
					SaveAppconfigVPS();
				}
				else
				{
					SaveAppconfigVPH();
				}
			}

			graphPanel.UnloadPanel();
		}

		/// <summary>ファイルを保存を凝集押下した時の処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void saveAsButton_Click(object sender, RoutedEventArgs e)
		{
			System.IO.Stream stream;
			String dspFileName = "";
			String dspSavedPath = "";

			var dialog = new System.Windows.Forms.SaveFileDialog();
			dialog.DefaultExt = ResourceUtility.GetExtension(currentDeviceSeries, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.DAT_FrequencySpectrum, ResourceUtility.MOTORCLS_ALL, "", true);
			if (currentDeviceSeries == "VC2")
			{
				dialog.Filter = string.Format(LanguageXmlSettings.getValue("frequencySpectrumSaveFileFilterVC2"), dataFileSuffix, dataFileSuffix);
			}
			else if (currentDeviceSeries == "VPS")
			{
				dialog.Filter = string.Format(LanguageXmlSettings.getValue("frequencySpectrumSaveFileFilterVPS"), dataFileSuffix, dataFileSuffix);
			}
			else if (currentDeviceSeries == "VPH")
			{
				dialog.Filter = string.Format(LanguageXmlSettings.getValue("frequencySpectrumSaveFileFilterVPH"), dataFileSuffix, dataFileSuffix);
			}
			else { return; }
			dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal); 
			dialog.RestoreDirectory = true;

			if (this.showFileDialog(dialog).Equals(System.Windows.Forms.DialogResult.OK))
			{
				try
				{
					stream = dialog.OpenFile();

					if (stream != null)
					{
						this.Write_Xmlfile(stream);
						stream.Close();
						savedFilePath = dialog.FileName;
	                    Title = WINDOW_TITLE + " -" + System.IO.Path.GetFileName(savedFilePath);
						this.isDirty = false;
						dspFileName = System.IO.Path.GetFileName(savedFilePath);
						// Removing the file name from the full path leaves the folder; for
						// example, "dir\a.dat" becomes "dir\".
						dspSavedPath = savedFilePath.Replace(dspFileName, "");
                        Settings.SetValue("currentdirectory", dspSavedPath, true);
					}
				}
				catch
				{
                    MessageBox.Show(COMMON_CANNNOT_WRITE_FILE_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
		}

		/// <summary>印刷を押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void printButton_Click(object sender, RoutedEventArgs e)
		{
			this.graphPanel.IsOpenGL = false;
			this.grahpData.IsPointInfancide = true;
			drawGraph();
			string fileName = "";
			string filePath = "";
			peakRangeVisOff();

			GraphPanel graphPanelCopy = graphPanel.CopyForPrint();
			graphPanelCopy.GraphBackground = Colors.White;

			// Here isSaved ends up true when there are unsaved changes: either a measurement ran
			// since the save, or the notch filter output differs from what was last written.
			bool isSaved = isDirty;
			if(!isSaved)
			{
			    FrequencySpectrumData data = new FrequencySpectrumData();
				notchFilterVm_.ToOutputData(ref data);
				isSaved = !data.NotchFilter.Equals(this.savedNotchFilterData_);
			}

			if (!savedFilePath.Equals("") && !isSaved)
			{
				fileName = System.IO.Path.GetFileName(savedFilePath);
				filePath = System.IO.File.GetLastWriteTime(savedFilePath).ToString();
			}
			else if (this.openXmlFile != null)
			{
				fileName = System.IO.Path.GetFileName(this.openXmlFile);
				filePath = System.IO.File.GetLastWriteTime(this.openXmlFile).ToString();
			}

			PrintNotchFilterItem[] items = ds.PrintNotchItems;
			notchFilterVm_.ToPrintData(ref items);

			Printer printer = new Printer(ds, graphPanelCopy, fileName, filePath);
			printer.PrintOut(this);

			peakRangeVisOn();
			this.graphPanel.IsOpenGL = true;
			this.grahpData.IsPointInfancide = false;
			drawGraph();
		}

		/// <summary>ハードコピーを押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void captureButton_Click(object sender, RoutedEventArgs e)
		{
			graphPanel.HardCopy();
		}

		/// <summary>スケールが変更した時の処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void amplitudeSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			if (comboBox.SelectedIndex != -1)
			{
				if (specDataStruct.displaySetting.amplitude.content_caption[comboBox.SelectedIndex] == -1)
				{
					ds.SetIsAutoScale(true);
				}
				else
				{
					ds.SetScaleValue(specDataStruct.displaySetting.amplitude.content_caption[comboBox.SelectedIndex]);
					yScale.Span = yScaleSpan();
					this.resetGraphScale();

					ds.SetIsAutoScale(false);
				}
			}
			else
			{
				ds.SetIsAutoScale(true);
			}
		}

		/// <summary>
		/// The fixed Y span is ten times the selected scale value.
		/// </summary>
		private double yScaleSpan()
		{
			return ds.ScaleValue * 10.0;
		}
		
		/// <summary>
		/// Recomputes the scroll range, then derives the Y start from the scrollbar position. For
		/// example, a viewport of 50 with a value of 10 gives a start of -60.
		/// </summary>
		private void resetGraphScale()
        {
			setScrollSpan();
			yScale.Start = -mesurementsScrollBar.ViewportSize - mesurementsScrollBar.Value;
		}

		
		/// <summary>マウスでスクロールバーを任意の指摘で止めた時の処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void mesurementsScrollBar_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
		{
			System.Windows.Controls.Primitives.ScrollBar me = sender as System.Windows.Controls.Primitives.ScrollBar;
			yScale.Start = -me.ViewportSize - me.Value;
			drawGraph();
		}

		/// <summary>表示色が変更した時の処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void colorSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int selectedIndex = (sender as ComboBox).SelectedIndex;
			if (selectedIndex != -1)
			{
				ds.SetGraphColor(specDataStruct.displaySetting.linecolor.value_color[selectedIndex]);
			}
			else
			{
				ds.SetGraphColor(specDataStruct.displaySetting.linecolor.value_color[0]);
			}
		}

		private void backgroundSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int selectedIndex = (sender as ComboBox).SelectedIndex;
			if (selectedIndex != -1)
			{
				ds.SetGraphAreaColor(specDataStruct.displaySetting.backg.value_color[selectedIndex]);
			}
			else
			{
				ds.SetGraphAreaColor(specDataStruct.displaySetting.backg.value_color[0]);
			}
		}

		/// <summary>
		/// A thickness code that lineTypeDictionary does not know resets the combo to index 0,
		/// which raises this handler again, and the line falls back to thin.
		/// </summary>
		private void thicknessSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			int selectedIndex = comboBox.SelectedIndex;
			if (selectedIndex != -1)
			{
				if (lineTypeDictionary.ContainsKey(specDataStruct.displaySetting.thick.content_caption[selectedIndex]))
				{
					ds.SetLineType((FrequencySpectrumDataSet.LineTypes)lineTypeDictionary[
						specDataStruct.displaySetting.thick.content_caption[selectedIndex]]);
				}
				else
				{
					comboBox.SelectedIndex = 0;
					ds.SetLineType(FrequencySpectrumDataSet.LineTypes.Thin_Line);
				}
			}
			else
			{
				ds.SetLineType(FrequencySpectrumDataSet.LineTypes.Thin_Line);
			}
		}

		/// <summary>
		/// Applies the chosen graph type, with an unknown code falling back to linear. It then
		/// rescales, hides the peak range markers and moves the cursors onto the new trace values.
		/// </summary>
		private void screenSwitchSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			int selectedIndex = comboBox.SelectedIndex;
			if (selectedIndex != -1)
			{
				if (graphTypeDictionary.ContainsKey(specDataStruct.displaySetting.screenswitch.content_caption[selectedIndex]))
				{
					ds.SetGraphType((FrequencySpectrumDataSet.GraphTypes)graphTypeDictionary[
						specDataStruct.displaySetting.screenswitch.content_caption[selectedIndex]]);
				}
				else
				{
					comboBox.SelectedIndex = 0;
					ds.SetGraphType(FrequencySpectrumDataSet.GraphTypes.Linear);
				}
			}
			else
			{
				comboBox.SelectedIndex = 0;
				ds.SetLineType(FrequencySpectrumDataSet.LineTypes.Thin_Line);
			}
			
			this.resetGraphScale();
			this.peakRangeVisOff();
			this.syncCursorDisplay();
		}

		/// <summary>
		/// Remembers the chosen target for the next run and shows it in the label at once; an
		/// unknown code falls back to torque.
		/// </summary>
		private void selectionForMeasurementComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = sender as ComboBox;
			int selectedIndex = comboBox.SelectedIndex;
			if (selectedIndex != -1)
			{
				if (targetTypeDictionary.ContainsKey(specDataStruct.measurementSetting.measurementTarget.content_caption[selectedIndex]))
				{
					selectedTargetType = (FrequencySpectrumDataSet.TargetTypes)targetTypeDictionary[
						specDataStruct.measurementSetting.measurementTarget.content_caption[selectedIndex]];
				}
				else
				{
					comboBox.SelectedIndex = 0;
					selectedTargetType = FrequencySpectrumDataSet.TargetTypes.Torque;
				}
			}
			else
			{
				comboBox.SelectedIndex = 0;
				selectedTargetType = FrequencySpectrumDataSet.TargetTypes.Torque;
			}
			ds.TargetType = selectedTargetType;

			UseLastData.Content = ds.TargetTypeString + "[" + ds.AmplitudeUnit + "]";
		}

		/// <summary>
		/// Updates baseTimes for the chosen frequency entry, with an index missing from the
		/// dictionary reset to 0. The maximum frequency itself is read from the combo text when a
		/// run starts.
		/// </summary>
		private void freqSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (isEditing)
			{
				return;
			}

			ComboBox comboBox = sender as ComboBox;
			int selectedIndex = comboBox.SelectedIndex;
			if (!maxFrequencyDictionary.ContainsKey(selectedIndex))
			{
				selectedIndex = 0;
				comboBox.SelectedIndex = 0;
			}

			baseTimes = baseTimesDictionary[selectedIndex];
		}

		/// <summary>カーソルのAを押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void cursorASelectionButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			peakRangeVisOff();
			cursor.SelectionChangeA();
			syncCursorDisplay();
		}

		/// <summary>カーソルのBを押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void cursorBSelectionButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			peakRangeVisOff();
			cursor.SelectionChangeB();
			syncCursorDisplay();
		}

		/// <summary>左側水平方向移動を押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void leftMovementButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			peakRangeVisOff();
			moveCursor(-1);
		}

		/// <summary>右側水平方向移動を押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void rightMovementButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			peakRangeVisOff();
			moveCursor(1);
		}

		/// <summary>ピーク設定ボタンを押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void toggleButtonPeakSet_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			peakRangeVisOff();
			RedrawGraphPanel();
		}

		/// <summary>ピークの範囲を示すカーソルを非表示にします。</summary>
		private void peakRangeVisOff()
		{
			ZalroRo.Common.Graph.Lib.GraphCursor leftRangePeakCursor = graphPanel.GetCursor(2);
			ZalroRo.Common.Graph.Lib.GraphCursor rightRangePeakCursor = graphPanel.GetCursor(3);
			leftRangePeakCursor.Visible = false;
			rightRangePeakCursor.Visible = false;
		}

		/// <summary>ピークの範囲を示すカーソルを表示にします。</summary>
		private void peakRangeVisOn()
		{
			ZalroRo.Common.Graph.Lib.GraphCursor leftRangePeakCursor = graphPanel.GetCursor(2);
			ZalroRo.Common.Graph.Lib.GraphCursor rightRangePeakCursor = graphPanel.GetCursor(3);
			leftRangePeakCursor.Visible = true;
			rightRangePeakCursor.Visible = true;
		}

		/// <summary>グラフパネルイベントで、マウスの左ボタンが押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void GraphMouseLeftButtonDown(object sender, GraphEventArgs e)
        {
			if (isRun)
			{
				return;
			}

			if (grahpData.Count <= 0)
			{
				return;
			}

			int selNo = 0;
			switch (cursor.SelectedCursor)
			{
				case selectedCursorTypes.selectedCursorA:
					selNo = 0;
					break;
				case selectedCursorTypes.selectedCursorB:
					selNo = 1;
					break;
				default:
					return;
			}
			ZalroRo.Common.Graph.Lib.GraphCursor selCursor = graphPanel.GetCursor(selNo);
			// The click position comes back in logarithmic X, and getLinerXPoint converts it to
			// hertz.
			Point selCursorPnt = getLinerXPoint(selCursor, e.DeviceLocation);
			
			if (toggleButtonPeakSet.IsChecked == true)
			{
				double PeakRangeValue = 0.0;
				PeakRangeValue = specDataStruct.graphSetting.frequencyRange;
	
				double maxXLog = Math.Log10(selCursorPnt.X);
				double minXLog = maxXLog - PeakRangeValue;
				maxXLog = maxXLog + PeakRangeValue;

				double minX = Math.Pow(10.0, minXLog);
				double maxX = Math.Pow(10.0, maxXLog);

				ZalroRo.Common.Graph.Lib.GraphCursor minPeakCursor = graphPanel.GetCursor(2);
				ZalroRo.Common.Graph.Lib.GraphCursor maxPeakCursor = graphPanel.GetCursor(3);
				minPeakCursor.Location = cursorLocation(new Point(minX, 0.0));
				maxPeakCursor.Location = cursorLocation(new Point(maxX, 0.0));
				minPeakCursor.Visible = true;
				maxPeakCursor.Visible = true;

				// Without captured peaks only the last frame can be searched, so the radio
				// selection is forced back to it.
				if (this.PeakDatasLinear == null)
				{
					UseLastData.IsChecked = true;
				}
				System.Windows.Point[] graphParameterPoints;
				if(UseLastData.IsChecked.Value)
				{
					graphParameterPoints = getRangeDataPoint(minX, maxX);
				}
				else
				{
					graphParameterPoints = getRangeDataPointfromPeak(minX, maxX);
				}

				// If no data point lies inside the range, the cursor is left where it was; only
				// the range markers have moved.
				if (graphParameterPoints.Count() == 0)
				{
					return;
				}

				double maxValue = graphParameterPoints[0].Y;
				int tmpI = 0;
				for(int index = 0; index < graphParameterPoints.Count(); index++)
				{
					if(graphParameterPoints[index].Y > maxValue)
					{
						maxValue = graphParameterPoints[index].Y;
						tmpI = index;
					}
				}

				List<int> maxIndexes = new List<int>();
				for (int index = 0; index < graphParameterPoints.Count(); index++)
				{
					if (graphParameterPoints[index].Y == graphParameterPoints[tmpI].Y)
					{
						maxIndexes.Add(index);
					}
				}
				if (maxIndexes.Count() > 1)
				{
					List<double> permues = new List<double>();
					for (int index = 0; index < maxIndexes.Count(); index++)
					{
						permues.Add(Math.Abs(selCursorPnt.X - graphParameterPoints[maxIndexes[index]].X));
					}
					double min = permues[0];
					int tmpIndex = 0;
					for (int index = 0; index < permues.Count(); index++)
					{
						if (permues[index] < min)
						{
							min = permues[index];
							tmpIndex = index;
						}
					}

					tmpI = maxIndexes[tmpIndex];
				}

				// Cursor values are [0] the current trace value, [1] the frequency and [2] the
				// peak value. When there are no peaks, the peak slot repeats the current value.
				double[] graphCursorData = new double[3];

				int idx = grahpData.GetIndexFromX(graphParameterPoints[tmpI].X);

				if (UseLastData.IsChecked.Value)
				{
					graphCursorData[0] = graphParameterPoints[tmpI].Y;
					graphCursorData[1] = graphParameterPoints[tmpI].X;
					if (this.PeakDatasLinear != null)
					{
						if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
						{
							graphCursorData[2] = PeakDatasLinear[idx];
						}
						else
						{
							graphCursorData[2] = PeakDatasLog[idx];
						}
					}
					else
					{
						graphCursorData[2] = graphCursorData[0];
					}
				}
				else
				{
					graphCursorData[0] = grahpData[idx].Y;
					graphCursorData[1] = graphParameterPoints[tmpI].X;
					graphCursorData[2] = graphParameterPoints[tmpI].Y;
				}

				ds.CursorData.CursorSetValues(selNo, graphCursorData);
				syncCursorDisplay();
			}
			else
			{
				// Without peak search the cursor snaps to the data point nearest the click.
				System.Windows.Point md_P = getDataPoint(selCursorPnt.X);
				selCursor.Location = cursorLocation(md_P);
				int idx = grahpData.GetIndexFromX(selCursorPnt.X);
				double[] graphCursorData = new double[3];

				graphCursorData[0] = md_P.Y;
				graphCursorData[1] = md_P.X;
				if (this.PeakDatasLinear != null)
				{
					if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
					{
						graphCursorData[2] = PeakDatasLinear[idx];
					}
					else
					{
						graphCursorData[2] = PeakDatasLog[idx];
					}
				}
				else
				{
					graphCursorData[2] = graphCursorData[0];
				}

				ds.CursorData.CursorSetValues(selNo, graphCursorData);
				syncCursorDisplay();
			}

			RedrawGraphPanel();
		}

		/// <summary>グラフの周波数、測定値のデータの取得</summary>
		private System.Windows.Point[] getRangeDataPoint(double minX, double maxX)
		{
			int fromIndex = grahpData.GetIndexFromX(minX);
			if (grahpData[fromIndex].X < minX)
				fromIndex++;

			int toIndex = grahpData.GetIndexFromX(maxX);
			if (grahpData[toIndex].X > maxX)
				toIndex--;
			System.Windows.Point[] graphPoints = new System.Windows.Point[toIndex - fromIndex + 1];
			for (var index = fromIndex; index <= toIndex; index++)
			{
				graphPoints[index - fromIndex] = grahpData[index];
			}
			return graphPoints;
		}
		/// <summary>グラフの周波数、ピーク＋測定値のデータの取得</summary>
		private System.Windows.Point[] getRangeDataPointfromPeak(double minX, double maxX)
		{
			int fromIndex = grahpData.GetIndexFromX(minX);
			if (grahpData[fromIndex].X < minX)
				fromIndex++;

			int toIndex = grahpData.GetIndexFromX(maxX);
			if (grahpData[toIndex].X > maxX)
				toIndex--;
			System.Windows.Point[] graphPoints = new System.Windows.Point[toIndex - fromIndex + 1];
			if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
			{
				for (var index = fromIndex; index <= toIndex; index++)
				{
					graphPoints[index - fromIndex].X = grahpData[index].X;
					graphPoints[index - fromIndex].Y = this.PeakDatasLinear[index];
				}
			}
			else
			{
				for (var index = fromIndex; index <= toIndex; index++)
				{
					graphPoints[index - fromIndex].X = grahpData[index].X;
					graphPoints[index - fromIndex].Y = this.PeakDatasLog[index];
				}
			}
			return graphPoints;
		}
		
		/// <summary>カーソル指定のグラフの周波数、測定値のデータを設定</summary>
		private void syncCursorDisplay()
		{
			if (graphPanel.GetCursor(1) == null)
			{
				return;
			}
			
			if (grahpData.Count <= 0)
			{
				ds.CursorData.CursorValidA = false;
				ds.CursorData.CursorValidB = false;
				cursor.SelectedCursor = selectedCursorTypes.selectedCursorNone;
				RedrawGraphPanel();
				return;
			}
			
			double[,] values;
			ds.CursorData.CursorGetAllValues(out values);
			graphPanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
			if (ds.CursorData.CursorValidA)
			{
				System.Windows.Point md_P = getDataPoint(values[1, 0]);
				values[0, 0] = md_P.Y;
				int idx = grahpData.GetIndexFromX(values[1, 0]);
				if (this.PeakDatasLinear != null)
				{
					if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
					{
						values[2, 0] = PeakDatasLinear[idx];
					}
					else
					{
						values[2, 0] = PeakDatasLog[idx];
					}
				}
				else
				{
					values[2, 0] = values[0, 0];
				}

				if(UseLastData.IsChecked.Value)
				{
					graphPanel.GetCursor(0).Location = cursorLocation(md_P);
				}
				else
				{
					md_P.Y = values[2, 0];
					graphPanel.GetCursor(0).Location = cursorLocation(md_P);
				}
			}

			graphPanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
			if (ds.CursorData.CursorValidB)
			{
				System.Windows.Point md_P = getDataPoint(values[1, 1]);
				values[0, 1] = md_P.Y;
				int idx = grahpData.GetIndexFromX(values[1, 1]);
				if (this.PeakDatasLinear != null)
				{
					if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
					{
						values[2, 1] = PeakDatasLinear[idx];
					}
					else
					{
						values[2, 1] = PeakDatasLog[idx];
					}
				}
				else
				{
					values[2, 1] = values[0, 1];
				}
				if (UseLastData.IsChecked.Value)
				{
					graphPanel.GetCursor(1).Location = cursorLocation(md_P);
				}
				else
				{
					md_P.Y = values[2, 1];
					graphPanel.GetCursor(1).Location = cursorLocation(md_P);
				}
			}

			ds.CursorData.CursorSetAllValues(values);
			RedrawGraphPanel();
		}

		/// <summary>選択カーソル(カーソルAもしくはカーソルB)を最も周波数が低い方の振幅上に表示</summary>
		private void SetCursorHighestLowerBoundFrequencyArea()
		{
			double freqMinValue = this.notchFilterVm_.MinFrequency.Model.Value;
			ZalroRo.Common.Graph.Lib.GraphCursor selCursor = this.graphPanel.GetCursor(0);
			int idx = grahpData.GetIndexFromX(freqMinValue);
			Point maxPoint = (idx < 0) ? new Point() : grahpData[idx];
			for (int i = idx; i < grahpData.Count; i++)
			{
				Point iPoint = grahpData[i];
				if (maxPoint.Y < iPoint.Y)
				{
					maxPoint = iPoint;
					idx = i;
				}
			}

			double[] graphCursorData = new double[3];

			graphCursorData[0] = maxPoint.Y;
			graphCursorData[1] = maxPoint.X;

			if (idx < 0)
			{
				graphCursorData[2] = maxPoint.Y;
			}
			else if(this.PeakDatasLinear != null)
			{
				if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
				{
					graphCursorData[2] = PeakDatasLinear[idx];
				}
				else
				{
					graphCursorData[2] = PeakDatasLog[idx];
				}
			}
			else
			{
				graphCursorData[2] = graphCursorData[0];
			}

			ds.CursorData.CursorSetValues(0, graphCursorData);
			selCursor.Location = cursorLocation(maxPoint);

			this.RedrawGraphPanel();

			cursor.SelectSingleAB(true, false);

			this.syncCursorDisplay();
		}

		/// <summary>指定の位置にカーソルを移動</summary>
		private void moveCursor(int value)
		{
			int selNo = 0;
			switch (cursor.SelectedCursor)
			{
				case selectedCursorTypes.selectedCursorA:
					selNo = 0;
					break;
				case selectedCursorTypes.selectedCursorB:
					selNo = 1;
					break;
				default:
					return;
			}

			double curX = ds.CursorData.CursorGetValue(1, selNo);
			int idx = grahpData.GetIndexFromX(curX);
			idx += value;
			if (idx < 0)
			{
				idx = 0;
			}
			else if (idx >= grahpData.Count)
			{
				idx--;
			}
			System.Windows.Point md_P = grahpData[idx];

			double[] graphCursorData = new double[3];

			graphCursorData[0] = md_P.Y;
			graphCursorData[1] = md_P.X;
			if (this.PeakDatasLinear != null) 
			{
				if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)
				{
					graphCursorData[2] = PeakDatasLinear[idx];
				}
				else
				{
					graphCursorData[2] = PeakDatasLog[idx];
				}
			}
			else
			{
				graphCursorData[2] = graphCursorData[0];
			}

			if (!UseLastData.IsChecked ?? true)
			{
				md_P.Y = graphCursorData[2];
			}
			ds.CursorData.CursorSetValues(selNo, graphCursorData);
			graphPanel.GetCursor(selNo).Location = cursorLocation(md_P);
			RedrawGraphPanel();
		}

		/// <summary>指定位置のデータを取得</summary>
		private System.Windows.Point getDataPoint(double posX)
		{
			int idx = grahpData.GetIndexFromX(posX);
			return grahpData[idx];
		}

		/// <summary>グラフ(対数)のカーソルの位置用のポイントを返す</summary>
		private System.Windows.Point cursorLocation(System.Windows.Point dataPoint)
		{
			double tmpX = dataPoint.X;
			if (tmpX >= 1.0)
			{
				tmpX = Math.Log10(tmpX);
			}
			else
			{
				tmpX = 0.0;
			}
			return new Point(tmpX, dataPoint.Y);
		}

		/// <summary>指定したカーソルから対数のスケールのX値を用いて実際のポイント(角度と回転数)を返す</summary>
		private System.Windows.Point getLinerXPoint(ZalroRo.Common.Graph.Lib.GraphCursor cursor, System.Windows.Point devicePoint)
		{
			System.Windows.Point logCoordinatePoint = cursor.GraphPoint(devicePoint);
			double tmpX = Math.Pow(10.0, logCoordinatePoint.X);
			return new Point(tmpX, logCoordinatePoint.Y);
		}

		/// <summary>指定したカーソルから対数のスケールのX値を用いてデバイスポインを返す</summary>
		private System.Windows.Point getDeviceXPoint(ZalroRo.Common.Graph.Lib.GraphCursor cursor, System.Windows.Point dataPoint)
		{
			return cursor.DevicePoint(dataPoint);
		}

		/// <summary>ピーク設定で表示範囲を表示しないチェックボックスをクリックした時の処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void HidePeakCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if(this.HidePeakCheckBox.IsChecked.Value)
			{
				UseLastData.IsChecked = true;
				if (!this.isRun)
				{
					SelectPeakButton.IsEnabled = false;
				}
			}
			else
			{
				if (!this.isRun && this.PeakDatasLinear != null)
				{
					SelectPeakButton.IsEnabled = true;
				}
			}
			if (!this.isRun)
			{
				this.drawGraph();
			}
		}

		/// <summary>ピーク設定でピーク値クリアボタンを押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void ClearPeakButton_Click(object sender, RoutedEventArgs e)
		{
			this.PeakDatasLinear = null;
			this.PeakDatasLog = null;
			UseLastData.IsChecked = true;
			SelectPeakButton.IsEnabled = false;

			if (this is FrequencySpectrumViewer)
			{
				this.ClearPeakButton.IsEnabled = false;
				HidePeakCheckBox.IsChecked = false;
				HidePeakCheckBox.IsEnabled = false;
			}

			if (!this.isRun)
			{
				this.syncCursorDisplay();
				this.drawGraph();
			}
		}

		/// <summary>カーソルA、Bのデータ取得を前回のデータで押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void UseLastData_Checked(object sender, RoutedEventArgs e)
		{
			this.syncCursorDisplay();
		}

		/// <summary>カーソルA、Bのデータ取得をピークのデータで押下したときの処理を行います。</summary>
		/// <param name="sender">イベントの発生元</param>
		/// <param name="e">イベント データを格納しているイベント データ</param>
		private void UsePeakData_Checked(object sender, RoutedEventArgs e)
		{
			this.syncCursorDisplay();
		}

		/// <summary>
		/// Writes the spectrum file: a software_info element with the assembly version,
		/// disp_condition with the display settings, the notch filter elements, the spectrum items
		/// and the motor setting info, all under a spectrumdata root in UTF-8 without a byte order
		/// mark. The stream writer closes the stream. The written notch settings are kept for
		/// printing's change check.
		/// </summary>
		private void Write_Xmlfile(System.IO.Stream stream)
		{
			System.Text.Encoding entxt = new System.Text.UTF8Encoding(false);
			System.IO.StreamWriter xsw = new System.IO.StreamWriter(stream, entxt);

			xsw.WriteLine(XML_HEADER);

			FrequencySpectrumDataSet d = (FrequencySpectrumDataSet)this.Data;

			xsw.WriteLine("<" + XML_TAG_SPECTRUMDT + ">");
			// ソフトバーション番号ないから取ってくる
			System.Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
			// The version written is the executing assembly's version.
			xsw.WriteLine("  " + string.Format("<{0} {1}=\"{2}\" />", XML_TAG_SOFTWARE_INFO, XML_ATTRBT_VERSION, assemblyVersion.ToString()));
			// Colours and enums are written with ToString, which matches the first key for each
			// entry in the lookup dictionaries that Read_Xmlfile uses.
			xsw.WriteLine("  " + string.Format("<{0} {1}=\"{2}\" {3}=\"{4}\" {5}=\"{6}\" {7}=\"{8}\" {9}=\"{10}\" {11}=\"{12}\" {13}=\"{14}\" {15}=\"{16}\" />", XML_TAG_DISP_CONDITION,
				XML_ATTRBT_AMPLITUDE, d.ScaleString,
				XML_ATTRBT_FREQUENCY, d.MaxFrequency,
				XML_ATTRBT_LINECOLOR, d.GraphColor,
				XML_ATTRBT_BACKCOLOR, d.GraphAreaColor,
				XML_ATTRBT_LINEWIDTH, d.LineType,
				XML_ATTRBT_GRAPH_TYPE, d.GraphType,
				XML_ATTRBT_FFTWINDOW, d.FftWindowTypeText,
				XML_ATTRBT_TARGET_TYPE, d.TargetType
				));

			// ノッチフィルタの出力 XmlSerializerを使用して置き換える
			FrequencySpectrumData fs = null;
			string[] ns = null;
			// The notch filter is written by serializing a FrequencySpectrumData with
			// XmlSerializer. On failure the saved notch copy is cleared and the exception is
			// rethrown to saveAsButton_Click.
			try
			{
				fs = new FrequencySpectrumData();
				notchFilterVm_.ToOutputData(ref fs);
				using (StringWriter sw = new StringWriter())
				{
					XmlSerializer ser = new XmlSerializer(typeof(FrequencySpectrumData));
					ser.Serialize(sw, fs);
					Regex r = new Regex("" + Environment.NewLine + ""); //改行文字で分割するための正規表現を指定
					ns = r.Split(sw.ToString());
				}

			}
			catch (Exception ex)
			{
				Logger.ErrorException(LOG_EVENT_ID, ex);
				savedNotchFilterData_ = null;
				throw;
			}

			for (int index = 2; index < ns.Length - 1; index++)
			{
				xsw.WriteLine(ns[index]);
			}
			
			// data_count is written as the sample count minus one, and base_freaquency is the bin
			// spacing.
			xsw.WriteLine("  " + string.Format("<{0} {1}=\"{2}\" {3}=\"{4}\" {5}=\"{6}\" >", XML_TAG_SPECTRUM,
				XML_ATTRBT_RATED_VALUE, d.CurrentRatedValue,
				XML_ATTRBT_DATA_COUNT, (d.DataCountOriginal - 1), 
				XML_ATTRBT_BASEFREQ, d.FreqBase
				)); 
			int nIndex = 0;
			// With peaks, the first half of the items also carry both peak arrays; with 2048
			// samples, items 0 to 1023 have PeakA/PeakB and items 1024 to 2047 carry only the
			// value.
			if(this.PeakDatasLinear != null)
			{
				for (; nIndex < d.DataCountOriginal / 2; nIndex++)
				{
					xsw.WriteLine("    " + string.Format("<{0} {1}=\"{2}\" {3}=\"{4}\" {5}=\"{6}\" {7}=\"{8}\" />", XML_TAG_ITEM,
						XML_ATTRBT_SEQNO, nIndex,
						XML_ATTRBT_VALUE, d.GetDataOriginal(nIndex),
						XML_ATTRBT_PEAKA, PeakDatasLinear[nIndex],
						XML_ATTRBT_PEAKB, PeakDatasLog[nIndex]
						));
				}
			}
			for (; nIndex < d.DataCountOriginal; nIndex++)
			{
				xsw.WriteLine("    " + string.Format("<{0} {1}=\"{2}\" {3}=\"{4}\" />", XML_TAG_ITEM,
					XML_ATTRBT_SEQNO, nIndex,
					XML_ATTRBT_VALUE, d.GetDataOriginal(nIndex)
					));
			}
			xsw.WriteLine("  </" + XML_TAG_SPECTRUM + ">");

			xsw.WriteLine("  " + GetMotorSettingInfo());

			xsw.WriteLine("</" + XML_TAG_SPECTRUMDT + ">");
			xsw.Close();

			savedNotchFilterData_ = fs.NotchFilter;
		}

		/// <summary>
		/// Loads a saved spectrum into a viewer. It hides measuring, applies the display settings
		/// with dictionary fallbacks, loads the notch filters, rebuilds the sample buffer and any
		/// peaks by sequence number, and then converts and draws as after a measurement. Parse
		/// failures throw, and Loaded reports them and closes the window.
		/// </summary>
		private void Read_Xmlfile(string xmlFilePath)
		{
			beginningAndStopButton.Visibility = Visibility.Hidden;		// 測定開始・停止ボタンの非表示
			measurementCondGp.IsEnabled = false;				// 計測条件の無効化
			freqSelectionComboBox.IsEditable = true;

			XmlDocument xdoc = new XmlDocument();
			// With no resolver, loading does not fetch any external resource the file refers to.
			xdoc.XmlResolver = null;
			double peakFreqBase = 0.0;
			FrequencySpectrumDataSet d = (FrequencySpectrumDataSet)this.Data;

			if (xmlFilePath != null)
			{
				xdoc.Load(xmlFilePath);

				XmlNode xd_no1 = xdoc.SelectSingleNode(NODE_PATH_SOFTWARE_INFO);
				if (xd_no1 != null)
				{
					string version_strVal = LanguageXmlSettings.getTranslatedValue(xd_no1.Attributes[XML_ATTRBT_VERSION]);
				}

				XmlNode xd_no2 = xdoc.SelectSingleNode(NODE_PATH_DISP_CONDITION);
				if (xd_no2 != null)
				{
					// An unparsable maximum frequency aborts the load. isEditing keeps the
					// frequency combo's SelectionChanged handler from running while the value is
					// applied.
					double freq = 0.0;
					d.ScaleString = LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_AMPLITUDE]);
					if(!double.TryParse(LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_FREQUENCY]), out freq))
					{
						throw new Exception();
					}
					isEditing = true;
					d.MaxFrequency = freq;
					isEditing = false;
					
					if (UseColorDic.ContainsKey(LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_LINECOLOR])))
					{
						d.GraphColor = UseColorDic[LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_LINECOLOR])];
					}
					else
					{
						// An unknown name falls back to whichever value enumeration of the
						// dictionary yields first; the same fallback repeats for the background,
						// line type, graph type and target below.
						foreach(var color in UseColorDic.Values)
						{
							d.GraphColor = color;
							break;
						}
					}

					if (UseColorDic.ContainsKey(LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_BACKCOLOR])))
					{
						d.GraphAreaColor = UseColorDic[LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_BACKCOLOR])];
					}
					else
					{
						foreach (var color in UseColorDic.Values)
						{
							d.GraphAreaColor = color;
							break;
						}
					}

					if (UseLineTypeDic.ContainsKey(LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_LINEWIDTH])))
					{
						d.LineType = UseLineTypeDic[LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_LINEWIDTH])];
					}
					else
					{
						foreach (var lineType in UseLineTypeDic.Values)
						{
							d.LineType = lineType;
							break;
						}
					}

					if (UseGraphTypeDic.ContainsKey(LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_GRAPH_TYPE])))
					{
						d.GraphType = UseGraphTypeDic[LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_GRAPH_TYPE])];
					}
					else
					{
						foreach (var graphType in UseGraphTypeDic.Values)
						{
							d.GraphType = graphType;
							break;
						}
					}

                    string fftWindow = string.Empty;
                    ZalroRo.Common.Xml.XmlReaderUtility.GetTargetAttribute(xd_no2, XML_ATTRBT_FFTWINDOW, out fftWindow, "");
                    ds.SetFftWindowType(fftWindow);

					if (UseTargetTypeDic.ContainsKey(LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_TARGET_TYPE])))
					{
						d.TargetType = UseTargetTypeDic[LanguageXmlSettings.getTranslatedValue(xd_no2.Attributes[XML_ATTRBT_TARGET_TYPE])];
					}
					else
					{
						foreach (var targetType in UseTargetTypeDic.Values)
						{
							d.TargetType = targetType;
							break;
						}
					}
				}

				// ノッチフィルタの入力
				try
				{
					// The whole document is deserialized as FrequencySpectrumData to get the notch
					// filter settings; a failure is logged and rethrown.
					System.Xml.Serialization.XmlSerializer ser = new XmlSerializer(typeof(FrequencySpectrumData));
					using (StringReader sr = new StringReader(xdoc.OuterXml))
					{
						FrequencySpectrumData inputData = (FrequencySpectrumData)ser.Deserialize(sr);
						notchFilterVm_.ReflectFromInputData(inputData);
					}
				}
				catch (Exception ex)
				{
					Logger.ErrorException(LOG_EVENT_ID, ex);
					throw;
				}

				// グラフデータ
				XmlNode xd_no3 = xdoc.SelectSingleNode(NODE_PATH_SPECTRUM);
				if (xd_no3 != null)
				{
					// The rated value and base frequency are required here; double.Parse throws on
					// a missing or malformed attribute.
					d.CurrentRatedValue = double.Parse(LanguageXmlSettings.getTranslatedValue(xd_no3.Attributes[XML_ATTRBT_RATED_VALUE]));
					int count = 0;
					count = int.Parse(LanguageXmlSettings.getTranslatedValue(xd_no3.Attributes[XML_ATTRBT_DATA_COUNT]));
					peakFreqBase = double.Parse(LanguageXmlSettings.getTranslatedValue(xd_no3.Attributes[XML_ATTRBT_BASEFREQ]));
				}

				// 測定結果
				XmlNodeList xd_no4 = xdoc.SelectNodes(NODE_PATH_Item);
				if (xd_no4.Count > 0)
				{
					int[] tmpBuffer = new int[xd_no4.Count];
					int seqNo = 0;
					int val = 0;
					double peakVal = 0.0;
					double logPeakVal = 0.0;
					// A PeakA attribute on the first item means the file holds peaks in its first
					// half, matching Write_Xmlfile. Each value is stored by its sequence number,
					// so item order does not matter, but a sequence number beyond the item count
					// throws.
					if (xd_no4[0].Attributes[XML_ATTRBT_PEAKA] != null)
					{
						SelectPeakButton.IsEnabled = true;
						this.PeakDatasLinear = new double[xd_no4.Count];
						this.PeakDatasLog = new double[xd_no4.Count];
						for (int i = 0; i < xd_no4.Count / 2; i++)
						{
							XmlNode tmp = xd_no4[i];
							if ((!int.TryParse(LanguageXmlSettings.getTranslatedValue(tmp.Attributes[XML_ATTRBT_VALUE]), out val)) ||
								(!int.TryParse(LanguageXmlSettings.getTranslatedValue(tmp.Attributes[XML_ATTRBT_SEQNO]), out seqNo)) ||
								(!double.TryParse(LanguageXmlSettings.getTranslatedValue(tmp.Attributes[XML_ATTRBT_PEAKA]), out peakVal)) ||
								(!double.TryParse(LanguageXmlSettings.getTranslatedValue(tmp.Attributes[XML_ATTRBT_PEAKB]), out logPeakVal)))
							{
								throw new Exception();
							}
							tmpBuffer[seqNo] = val;
							PeakDatasLinear[seqNo] = peakVal;
							PeakDatasLog[seqNo] = logPeakVal;
						}
						for (int i = xd_no4.Count / 2; i < xd_no4.Count; i++)
						{
							XmlNode tmp = xd_no4[i];
							if ((!int.TryParse(LanguageXmlSettings.getTranslatedValue(tmp.Attributes[XML_ATTRBT_VALUE]), out val)) ||
								(!int.TryParse(LanguageXmlSettings.getTranslatedValue(tmp.Attributes[XML_ATTRBT_SEQNO]), out seqNo)))
							{
								throw new Exception();
							}
							tmpBuffer[seqNo] = val;
						}
					}
					else
					{
						for (int i = 0; i < xd_no4.Count; i++)
						{
							XmlNode tmp = xd_no4[i];
							if ((!int.TryParse(LanguageXmlSettings.getTranslatedValue(tmp.Attributes[XML_ATTRBT_VALUE]), out val)) ||
								(!int.TryParse(LanguageXmlSettings.getTranslatedValue(tmp.Attributes[XML_ATTRBT_SEQNO]), out seqNo)))
							{
								throw new Exception();
							}
							tmpBuffer[seqNo] = val;
						}
					}

					// The base frequency is both the first X and the spacing of the traces, and
					// cursor A starts at the first bin with zero values.
					d.FreqBase = peakFreqBase;
					this.saveBuffer = tmpBuffer;

					double[] graphCursorData = new double[3];

					graphCursorData[0] = 0.0;
					graphCursorData[1] = d.FreqBase;
					graphCursorData[2] = 0.0;
					grahpData.StartX = d.FreqBase;
					grahpDataP.StartX = d.FreqBase;
					d.CursorData.CursorSetValues(0, graphCursorData);

					numberOfdata = xd_no4.Count;
					d.SetSpectrumData(tmpBuffer, tmpBuffer.GetLength(0));
					// The converter is built as for a measurement with half the sample count, and
					// both scales are converted so the display can switch scale.
					this.graphDataConverter_ = FrequencySpectrumDataConverter.CreateInstance(ds.FftWindowType, tmpBuffer.Length /2, ds.CurrentRatedValue);
					this.graphDataConverter_.ToLinearGraphData(this.saveBuffer, ref this.linearGraphData_);
					this.graphDataConverter_.ToLogGraphData(this.saveBuffer, ref this.logGraphData_);
					
					SyncXScale(d.MaxFrequency);

					// Marks the data as one completed measurement so drawGraph will draw it.
					numberOfMeasurement = 1;	//測定回数

					grahpData.DeltaX = ds.FreqBase;
					grahpDataP.DeltaX = ds.FreqBase;

					isfftSumBufferValid = true;

					drawGraph();
				}
			}
		}

		/// <summary>
		/// Shows an open dialog filtered for the series (VPH has no old-format entry) and returns
		/// the chosen path only if CheckInputFile accepts it, remembering its folder; otherwise it
		/// returns null, which it also does at once for an unknown series.
		/// </summary>
		public string SelectFile()
		{
			String retStr = null;
			String dspFileName = "";
			String dspSavedPath = "";
			System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
			dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);   
			dialog.DefaultExt = ResourceUtility.GetExtension(currentDeviceSeries, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.DAT_FrequencySpectrum, ResourceUtility.MOTORCLS_ALL, "", true);
			if(currentDeviceSeries == "VC2")
			{
				dialog.Filter = LanguageXmlSettings.getValue("frequencySpectrumLoadFileFilterVC2") + "|" + LanguageXmlSettings.getValue("frequencySpectrumOldFileFilter") + "|" + ALL_FILE_FILTER;
			}
			else if (currentDeviceSeries == "VPS")
			{
				dialog.Filter = LanguageXmlSettings.getValue("frequencySpectrumLoadFileFilterVPS") + "|" + LanguageXmlSettings.getValue("frequencySpectrumOldFileFilter") + "|" + ALL_FILE_FILTER;
			}
			else if (currentDeviceSeries == "VPH")
			{
				dialog.Filter = LanguageXmlSettings.getValue("frequencySpectrumLoadFileFilterVPH") + "|" + ALL_FILE_FILTER;
			}
			else { return retStr; }
			dialog.RestoreDirectory = true;
			if (this.showFileDialog(dialog).Equals(System.Windows.Forms.DialogResult.OK))
			{
				if (this.CheckInputFile(dialog.FileName))
				{
					retStr = dialog.FileName;
					dspFileName = System.IO.Path.GetFileName(retStr);
					dspSavedPath = retStr.Replace(dspFileName, "");
					Settings.SetValue("currentdirectory", dspSavedPath, true);
				}
			}
			return retStr;
		}

		/// <summary>
		/// Opens each dropped file in a new viewer and closes the viewer again if it did not end up
		/// visible, for example when its load failed.
		/// </summary>
		protected override void OnDropFile(string file)
        {
			FrequencySpectrumViewer f = new FrequencySpectrumViewer();
			if(file != null && !file.Equals(""))
			{
				f.SetFile(file);
				f.Show();
			}
			if(!f.IsVisible)
			{
				f.Close();
			}
		}

		/// <summary>
		/// Checks a file against this window's model type, function and file type list, using the
		/// "not a frequency spectrum file" message.
		/// </summary>
		public override bool CheckInputFile(string filePath)
		{
			return CheckInputFile(filePath, extCheckModelType, extCheckFunction, extCheckFileTypes, VPH_COMMON_DIALOGTITLE, "commonNonFrequencySpectrumFileError", false);
		}

		/// <summary>開く画面からファイルパスを受け取る。</summary>
		/// <param name="xmlFilePath">xmlファイルのパス</param>
		public void SetFile(string xmlFilePath)
		{
			this.openXmlFile = xmlFilePath;
		}

		/// <summary>ファイルを開く</summary>
		public void OpenFile()
		{

		}

		/// <summary>計測中のコントロール制限一斉実施3</summary>
		private void SuppressControlInRunning( bool status )
		{
			dispConditionGp.IsEnabled = status; 
			measurementCondGp.IsEnabled = status; 
			notchFilterPanel.IsEnabled = status;
			cursorASelectionButton.IsEnabled = status;
			cursorBSelectionButton.IsEnabled = status;
			leftMovementButton.IsEnabled = status;
			rightMovementButton.IsEnabled = status;
			toggleButtonPeakSet.IsEnabled = status;
			if(!status || ( status && HidePeakCheckBox.IsChecked.Value))
				UseLastData.IsChecked = true;
			SelectPeakButton.IsEnabled = status;
			saveAsButton.IsEnabled = status;
			printButton.IsEnabled = status;
			captureButton.IsEnabled = status;
			closeButton.IsEnabled = status;
		}

		/// <summary>計測中に選択した軸数・分析周波数・拡張ボードの有無が変更されているかを確認します。</summary>
		private bool CheckDeviceInformation()
		{
			bool rslt = true;
			try
			{
				if (currentDeviceSeries == "VC2")
				{
					if (extensionBoard != usb.ExtensionBordType())
					{
						rslt = false;
					}
					if (analysisFreq != usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.DeviceD, 0x100E, ZalroRo.Application.Usb.Usb.AccessModeCheck.MESUREMENT))
					{
						rslt = false;
					}
				}

				ZalroRo.Application.Usb.Usb.MotorTypes readMotorType = ZalroRo.Application.Usb.Usb.MotorTypes.NOT_MOTORLESS;
				if (currentDeviceSeries == "VC2")
				{
					readMotorType = usb.MotorType(ZalroRo.Application.Usb.Usb.SeriesTypes.VC2);
				}
				else if (currentDeviceSeries == "VPS")
				{
					readMotorType = usb.MotorType(ZalroRo.Application.Usb.Usb.SeriesTypes.VCZ);
				}
				else
				{
					readMotorType = this.motorType;
				}
				if (motorType != readMotorType)
				{
					rslt = false;
				}
			}
			catch (ZalroRo.Application.Usb.UsbException)
			{
				rslt = true;
			}

			return rslt;
		}

		/// <summary>受信データの振幅範囲が選択した機能で測定出来ない範囲にあるかどうかを確認します。</summary>
		private bool CheckAnalysisFrequency()
		{
			int reciveAnalysisFreq = usb.ReciveAnalysisFrequency();
			if (reciveAnalysisFreq == this.analysisFreq)
			{
				return true;
			}
            if (ShowMessage(this.CHECK_FREQ_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
			{
				return false;
			}
			analysisFreq = reciveAnalysisFreq;
			CreateMeasurementFrequencyComboBox(reciveAnalysisFreq);
			ClearGraph();
			
			return false;
		}

		/// <summary>
		/// Empties both traces, returns the buffers to the 32-sample placeholder, hides both
		/// cursors and redraws.
		/// </summary>
		private void ClearGraph()
		{
			grahpData.Clean();
			grahpDataP.Clean();
			numberOfNodata = 0;
			InitializeBuffer();

			// カーソル非表示
			ds.CursorData.CursorValidA = false;		// カーソルAを非表示
			graphPanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
			ds.CursorData.CursorValidB = false;		// カーソルBを非表示
			graphPanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
							
			drawGraph();
		}

        /// <summary>
        /// These tell the base class which function and which GUI and visibility resource types
        /// belong to this window.
        /// </summary>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_FrequencySpectrum;
        }
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_FrequencySpectrum;
        }

		/// <summary>
		/// Marks this window as measuring for the other windows' safety checks and turns device
		/// communication on; ReleaseFrequencySpectrumMesurementState undoes both and must follow on
		/// every path.
		/// </summary>
		private void SetFrequencySpectrumMesurementState()
		{
			ZalroRo.Application.Data.GlobalVariableSet.SetSafetyStatus(ZalroRo.Application.Data.GlobalVariableSet.WindowType.FrequencySpectrumWindow, false);
			this.CommunicationToDeviceOn();
		}

		private void ReleaseFrequencySpectrumMesurementState()
		{
			ZalroRo.Application.Data.GlobalVariableSet.SetSafetyStatus(ZalroRo.Application.Data.GlobalVariableSet.WindowType.FrequencySpectrumWindow, true);
			this.CommunicationToDeviceOff();
		}
	}
}
