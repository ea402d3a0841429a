/*
 * Compares a parent window's parameters, program or indirect data with one of four targets:
 * initial values, the connected device, a chosen file, or (for parameters only) the device's ROM
 * against its RAM. Most paths rebuild compareDataSet through SetCompareDataGrid, build a target
 * list, scale it to matching resolutions, merge both lists in a comparedWithData overload and show
 * the differing rows with a comparedResultDraw overload. Parameter device reads run as a task:
 * LongStatusRecieved fills recievedDataList, and a TaskStopped handler finishes the work on the
 * dispatcher. Range errors arrive through errParameterNo, which OutOfValueChangedHandler sets
 * while it is attached to an item. Results stay in three fields that printing and CSV output read.
 */
using ZalroRo.Application.Controls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Resource;
using ZalroRo.Service;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// CompareWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareWindow : WindowBase
    {
        /// <summary>
        /// USB object last fetched by a compare path. GetCandidateIndexFromDevice reads through
        /// this field, not through a fresh GetUsbObjet call. So a path must assign it before it
        /// calls GetPrecisionFromDevice or GetUnitIndexFromDevice, as the device-compare button
        /// does before either is reached.
        /// </summary>
        private Usb.Usb usb;
        /// <summary>
        /// Settings window that opened this one. Its runtime type (parameter, program or
        /// indirect-data window) selects the branch taken by every compare button, by printing, by
        /// CSV output and by getFileValue.
        /// </summary>
        private WindowBase parentWindow;
        /// <summary>
        /// Source side of the comparison. SetCompareDataGrid replaces it from the parent's current
        /// data set, so a compare that rebuilds it starts from the values the parent holds at that
        /// moment.
        /// </summary>
        private CompareDataSet compareDataSet;
        /// <summary>
        /// Carries the file names, column headers and last result list to the Printer. It is
        /// replaced by an empty instance when a chosen compare file cannot be loaded.
        /// </summary>
        private CompareDataSet resultDataSet = new CompareDataSet();
        private ParameterSettingDataSet paramData;
        private ProgramSettingDataSet programData;
        private IndirectDataSettingDataSet indirectData;
        /// <summary>
        /// Last comparison result for each data kind. printButton_Click hands the list for the
        /// parent's kind to the printer, and the CSV output methods write it row by row. Each stays
        /// null until a comparison of that kind has produced a result.
        /// </summary>
        private List<CompareDataSet.ParameterDataGridItem> paramResultItemList;
        private List<CompareDataSet.ProgramDataGridItem> programResultItemList;
        private List<CompareDataSet.IndirectDataGridItem> indirectResultItemList;
        private DataEditSoftLog desLog = DataEditSoftLog.Instance;
        private GlobalVariableSet global = GlobalVariableSet.Instance;
        /// <summary>
        /// Progress window of the running parameter read task. ReadDeviceValue opens it,
        /// LongStatusRecieved updates its value, and the stop and error handlers close it.
        /// </summary>
        private ProgressReportWindow progress;
        /// <summary>
        /// Number of distinct addresses queued by CreateReadParameterTask. LongStatusRecieved
        /// divides by it to scale the progress bar, and ResetReadMembar sets it back to zero so the
        /// next task counts from zero.
        /// </summary>
        private int totalReceivedParameterNum;
        /// <summary>
        /// Device series that selects the USB checks and the setting file names; the constructors
        /// fill it from the global store.
        /// </summary>
        private string currentDeviceSeries = "";
        /// <summary>
        /// Lists of the ROM-against-RAM comparison. The ROM read writes into RomItemList.
        /// RamItemList starts as a copy of the ROM results, and the RAM read then writes into it.
        /// </summary>
        private List<CompareDataSet.ParameterDataGridItem> RomItemList;
        private List<CompareDataSet.ParameterDataGridItem> RamItemList;
        /// <summary>
        /// Read task of the parameter read in progress. ReadDeviceValue attaches its events;
        /// ResetReadMembar and the TaskStopped handlers detach them.
        /// </summary>
        protected IReadParameterTask readParameterTask_;
        public IReadParameterTask ReadParameterTask { get { return readParameterTask_; } }
        /// <summary>
        /// Name of the parent's file. It appears in titles, in print data and as the source column
        /// header of the CSV output.
        /// </summary>
        private string originalFileName = "";
        /// <summary>
        /// Captions and messages looked up in the language settings once, when the window object is
        /// created.
        /// </summary>
        private readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
        private readonly string ERROR_DIALOG_MESSAGE = LanguageXmlSettings.getValue("commonUsbAccessError");
        private readonly string WINDOW_TITLE = LanguageXmlSettings.getValue("compareDataTitle");
        private readonly string GLOBAL_ERROR_MESSAGE = LanguageXmlSettings.getValue("compareGlobalErrorText");
        private readonly string GLOBAL_ERROR_MESSAGE_2 = LanguageXmlSettings.getValue("compareGlobalErrorText_2");
        private readonly string SETTING_UNIT_ERROR_MESSAGE = LanguageXmlSettings.getValue("commonSettingUnit");
        private readonly string COMMAND_UNIT_ERROR_MESSAGE = LanguageXmlSettings.getValue("commonCommandUnit");
        private readonly string MASTER_SETTING_UNIT_ERROR_MESSAGE = LanguageXmlSettings.getValue("commonMasterSettingUnit");
        private readonly string COMPARE_NO_DIFFERENCE = LanguageXmlSettings.getValue("compareNoDifferenceDialogText");
        private readonly string PARAM_TITLE = LanguageXmlSettings.getValue("commonParameter");
        private readonly string PROGRAM_TITLE = LanguageXmlSettings.getValue("commonProgram");
        private readonly string INDIRECT_TITLE = LanguageXmlSettings.getValue("commonIndirectData");
        private readonly string COMPARE_DIFFERENCE_PARM_MESSAGE = LanguageXmlSettings.getValue("compareDifferenceParameter");
        private readonly string COMPARE_DIFFERENCE_PROG_MESSAGE = LanguageXmlSettings.getValue("compareDifferenceProgram");
        private readonly string COMPARE_DIFFERENCE_INDI_MESSAGE = LanguageXmlSettings.getValue("compareDifferenceIndirect");
        private readonly string SETTING_FILE_NO_REQUIRED_ITEM_ERROR = LanguageXmlSettings.getValue("parameterSettingFileNoRequiredItemError");
        private readonly string COMPARE_NO_MECHATROLINK3 = LanguageXmlSettings.getValue("compareNoMechatrokink3Text");
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");
        private readonly string USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        private readonly string FILTER_CSV = LanguageXmlSettings.getValue("commonCSVFileFilter");
        static private readonly string HEADER_INITIAL_VALUE = LanguageXmlSettings.getValue("commonInitialValue");
        static private readonly string HEADER_DEVICE = LanguageXmlSettings.getValue("compareDeviceHeader");
        static private readonly string HEADER_ROM_AREA = LanguageXmlSettings.getValue("compareRomArea");
        static private readonly string HEADER_RAM_AREA = LanguageXmlSettings.getValue("compareRamArea");
        private readonly string CSV_HEADER_PARAM = LanguageXmlSettings.getValue("commonParameter") + LanguageXmlSettings.getValue("commonComparison");
        private readonly string CSV_HEADER_PROGRAM = LanguageXmlSettings.getValue("commonProgram") + LanguageXmlSettings.getValue("commonComparison");
        private readonly string CSV_HEADER_INDIRECT = LanguageXmlSettings.getValue("commonIndirectData") + LanguageXmlSettings.getValue("commonComparison");
        private readonly string CSV_PARAM_SETVALUE = LanguageXmlSettings.getValue("commonSettingValue");
        static private readonly string CSV_PARAM_NUMBER = LanguageXmlSettings.getValue("commonNumber");
        static private readonly string CSV_PARAM_ITEM = LanguageXmlSettings.getValue("commonItem");
        private readonly string CSV_PROGRAM_ADDRESS = LanguageXmlSettings.getValue("commonADRHeader");
        private readonly string CSV_PROGRAM_COMMAND = LanguageXmlSettings.getValue("commonCMDHeader");
        private readonly string CSV_PROGRAM_ARG0 = "Arg0";
        private readonly string CSV_PROGRAM_ARG1 = "Arg1";
        private readonly string CSV_PROGRAM_ARG2 = "Arg2";
        private readonly string CSV_PROGRAM_ARG3 = "Arg3";
        private readonly string CSV_PROGRAM_ARG4 = "Arg4";
        private readonly string CSV_PROGRAM_ARG5 = "Arg5";
        private readonly string CSV_PROGRAM_ARG6 = "Arg6";
        private readonly string CSV_PROGRAM_ARG7 = "Arg7";
        private readonly string CSV_INDIRECT_COMMENT = LanguageXmlSettings.getValue("commonCOMMENTHeader");
        static private readonly string CSV_PARAM_UNIT = LanguageXmlSettings.getValue("commonUnit");
        /// <summary>
        /// Header row joining the number, item, ROM, RAM and unit captions with commas. Static
        /// field initializers run in text order, so the static captions it uses must stay declared
        /// above it.
        /// </summary>
        private static readonly string CSV_HEADER_ROM_AND_RAM = $"{CSV_PARAM_NUMBER},{CSV_PARAM_ITEM},{HEADER_ROM_AREA},{HEADER_RAM_AREA},{CSV_PARAM_UNIT}";
        /// <summary>
        /// Bare name of the last chosen compare file, without its folder. It is used in titles and
        /// as the target header for file comparisons.
        /// </summary>
        private string comparedFileName = "";
        private string defaultExt_ = string.Empty;
        private string fileFilter_ = string.Empty;
        /// <summary>
        /// Path chosen in the CSV save dialog; saveFile writes to it.
        /// </summary>
        private string saveFilePath = "";
        /// <summary>
        /// Command resolution. InitializeDataSet parses it from the global setting. The device
        /// program compare replaces it with the resolution read from the device, and getFileValue
        /// with the resolution of a loaded program file. The device program compare uses it to
        /// rescale setting-unit arguments.
        /// </summary>
        private double commandUnit = 0.01;
        /// <summary>
        /// Setting-unit index of the program being compared against. It is -1 until a device read
        /// or a loaded program file supplies one, and the program merge passes it to each
        /// argument's GetHeader.
        /// </summary>
        private int prgTrgSettingUnitIndex_ = -1;
        /// <summary>
        /// Master command resolution used to rescale master-unit arguments read from the device.
        /// Only getFileValue changes it from its start value of 0.01.
        /// </summary>
        private double masterCommandUnit = 0.01;
        /// <summary>
        /// Caption of the current comparison target. Each compare button copies it from the compare
        /// data set's captions; the ROM-against-RAM compare sets it to the literal romAndRam. The
        /// CSV output later uses it to pick the target header.
        /// </summary>
        private string comparedTarget = "";
        /// <summary>
        /// Target captions taken from the parameter or indirect-data control in SetCompareDataGrid.
        /// The indirect draw and ConvertToOutputTargetName compare against them to tell which
        /// target is shown.
        /// </summary>
        private string comparedTargetInit = "";
        private string comparedTargetDevice = "";
        private string comparedTargetFile = "";
        /// <summary>
        /// Values received from the read task, keyed by device address string. Entries are added
        /// with Dictionary.Add, which throws on a repeated key, so the dictionary is cleared before
        /// each task starts and again in ResetReadMembar.
        /// </summary>
        private Dictionary<string, int> recievedDataList = new Dictionary<string, int>();
        private const string BLANK = "";
        private const string DASH = "-";
        private const string COMMA = ",";
        private const string PERIOD = "..";
        /// <summary>
        /// Parameter numbers matched against an item's ParameterNo, RefPrecision or an argument's
        /// UnitRef. SETTING_UNIT and COMMAND_UNIT hold the same number, so a check on either one
        /// matches the same items.
        /// </summary>
        private const string RANGE_PRECISION = "P160";
        private const string SETTING_UNIT = "P161";
        private const string COMMAND_UNIT = "P161";
        private const string MASTER_SETTING_UNIT = "P800";
        private const string MASTER_COMMAND_UNIT = "P801";
        private const string PARAMETER_NO = "parameter_no";
        private const string DEVICE_NO = "device_no";
        private const string UNIT = "unit";
        private const string REF_UNIT = "ref_unit";
        private const string PRECISION = "precision";
        private const string REF_PRECISION = "ref_precision";
        private const string VALUE_TYPE = "value_type";
        private const string MIN_VALUE = "min_value";
        private const string MAX_VALUE = "max_value";
        private const string CANDIDATE = "candidate";
        private const string CANDIDATE_VALUE = "candidate_value";
        private const string VALUE = "value";
        private const string NAME = "name";
        private const string INIT_VALUE = "init_value";
        private const string SIGNAL_TYPE = "signal_type";
        private const string SIGNAL_LOGIC_BOUNDARY = "signal_logic_boundary";
        private const string START_POSITION = "start_pos";
        private const string END_POSITION = "end_pos";
        private const string HIDDEN = "hidden";
        private const string GROUP = "group";
        private const string REFLECTION = "reflection";
        private const string COMMENT = "comment";
        private const string GLOBAL_SETTING_UNIT_INIT = "mm";
        private const string GLOBAL_MASTER_SETTING_UNIT_INIT = "mm";
        private const int USB_MAX_GET_COUNT = 14;
        private const string ABSOLUTE_HIDDEN_CONTENT = "128";
        private const string DEVICE_SETTING_CANDIDATE = "mm|deg|inch";
        /// <summary>
        /// Number of program rows read from the device; getProgramDeviceValue reads them in pairs
        /// and advances its progress bar by two per pair.
        /// </summary>
        private const int PROGRAM_MAX_ROW = 256;
        private const string PROGRAM_COMMAND_NOP = "NOP";
        private const string INDIRECT_NO = "indirect_no";
        private const int LOG_EVENT_ID = 1060005;
        /// <summary>
        /// Appended to a candidate caption when the received value is at or above the item's
        /// nonzero signal-logic boundary.
        /// </summary>
        private const string SUFFIX_NEGATIVE = "*";
        /// <summary>
        /// Fallback read-task intervals, used when the communication speed settings cannot be read
        /// or parsed.
        /// </summary>
        private const int INIT_QUIET_INTERVAL = 30;
        private const int INIT_RUSH_INTERVAL = 150;

        private const string EXTENTION_CSV = ".csv";
        private const string CSV_HEADER = "NAME";
        private const string SHIFT_JIS = "Shift_JIS";
        private const string FILE_VERSION_1 = "0.0.0.9";
        private const string FILE_VERSION_2 = "0.0.0.10";

        /// <summary>
        /// Selects the TaskStopped handler that ReadDeviceValue attaches. The modes are a device
        /// compare, the ROM read of the ROM-against-RAM compare, and that compare's RAM read.
        /// </summary>
        public enum CompareMode
        {
            CompareToDeviceGetRam = 1,
            CompareRomAndRamGetRom = 2,
            CompareRomAndRamGetRam = 3,
        }
        /// <summary>
        /// Target kind passed to the parameter merge and draw. Initial and File also change how
        /// RemoveNotCompareData treats the motor number.
        /// </summary>
        public enum CompareTargets
        {
            Initial = 0,
            Device = 1,
            File = 2,
            RomAndRam = 3
        }
        /// <summary>
        /// None until WindowBaseLoaded picks a type from the parent. The same value is then used
        /// both to register and to unregister this window with WindowManager.
        /// </summary>
        private WindowManager.Types windowType_ = WindowManager.Types.None;
        /// <summary>
        /// Property name reported by the last out-of-range event; empty means no pending error.
        /// Filling code checks it after assigning an item's values and clears it. A value left
        /// uncleared would mark the next item as an error too.
        /// </summary>
        private string errParameterNo = "";

        /// <summary>
        /// 比較元プログラムの設定単位
        /// </summary>
        private int PrgSrcSettingUnitIndex
        {
            get
            {
                // Stays -1 unless the parent is a program window, in which case that window's
                // OrgSettingUnit is returned. The program controls receive this as the source
                // setting-unit index.
                int index = -1;
                ProgramSettingWindow programWindow = parentWindow as ProgramSettingWindow;
                if (programWindow != null)
                {
                    index = programWindow.OrgSettingUnit;
                }
                return index;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareWindow()
        {
            InitializeComponent();
            // The series defaults to VC2. It changes only when the global store holds a string
            // under the current-series key; a value of any other type is ignored.
            currentDeviceSeries = "VC2";
            if (global.Contains(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries)
                && global.GetValueType(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries) == typeof(string))
            {
                currentDeviceSeries = global.GetValue(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries) as string;
            }
        }

        /// <summary>
        /// Main constructor. It stores the connection, reads the series as the parameterless
        /// constructor does, and takes the file filter and extension for the compare-file dialog
        /// from initInfo. It then builds the first grid from the data set handed over by the
        /// parent.
        /// </summary>
        public CompareWindow(ConnectingDevice connection, CompareWindowInitInfo initInfo)
        {
            // Stored before InitializeComponent. The read task and the temporary parameter window
            // created in getFileValue both use this connection.
            connection_ = connection;
            InitializeComponent();
            currentDeviceSeries = "VC2";
            if (global.Contains(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries)
                && global.GetValueType(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries) == typeof(string))
            {
                currentDeviceSeries = global.GetValue(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries) as string;
            }

            Title = WINDOW_TITLE;

            // The parent decides the data kind for the life of this window; no other code
            // reassigns this field.
            parentWindow = initInfo.ParentWindow;
            fileFilter_ = initInfo.FileFilter;
            defaultExt_ = initInfo.DefaultExt;
            resultDataSet = new CompareDataSet();
            // Builds compareDataSet and the initial grid control from the data handed over in
            // initInfo, not from a fresh GetDataSet call.
            SetCompareDataGrid(parentWindow, initInfo.DataSet);

            // The ROM-against-RAM button is collapsed unless the parent is a parameter window,
            // because only parameters have that comparison path.
            SetCompareRomAndRamDataButtonVisibility(parentWindow);
        }

        /// <summary>
        /// Rebuilds compareDataSet and the grid control from the parent's data set, choosing the
        /// branch by the window's type. Compare paths call it first so that earlier results and any
        /// edits made in the parent are replaced. A window of any other type leaves the fields and
        /// the grid unchanged.
        /// </summary>
        private void SetCompareDataGrid(WindowBase window, DataSet data)
        {
            if (window is ParameterSettingWindow)
            {
                // data is expected to be a ParameterSettingDataSet here; the next statement reads
                // its item list.
                paramData = data as ParameterSettingDataSet;
                //初期化の時compareDataSetにディープコピー
                compareDataSet = new CompareDataSet(paramData.DataGridItemList);
                originalFileName = paramData.FileNameInCompare;
                CompareParamDataUserControl cpduc = new CompareParamDataUserControl(compareDataSet, true);

                // Target captions come from the freshly built parameter control, so later draw and
                // CSV code can tell which target is on screen.
                comparedTargetInit = cpduc.ComparedTargetInit;
                comparedTargetDevice = cpduc.ComparedTargetDevice;
                comparedTargetFile = cpduc.ComparedTargetFile;

                compareGrid.Children.Clear();
                compareGrid.Children.Add(cpduc);
            }
            else if (window is ProgramSettingWindow)
            {
                programData = data as ProgramSettingDataSet;
                //初期化の時compareDataSetにディープコピー
                compareDataSet = new CompareDataSet(programData.DataGridItemList, programData.DataGridCommandList);
                originalFileName = programData.FileNameInCompare;
                // The program control also receives the parent's setting-unit index. No captions
                // are read here; the program path compares against the caption properties of
                // CompareDataSet instead.
                CompareProgramDataUserControl cpduc = new CompareProgramDataUserControl(compareDataSet, originalFileName, true, PrgSrcSettingUnitIndex);
                compareGrid.Children.Clear();
                compareGrid.Children.Add(cpduc);
            }
            else if (window is IndirectDataSettingWindow)
            {
                indirectData = data as IndirectDataSettingDataSet;
                //初期化の時compareDataSetにディープコピー
                compareDataSet = new CompareDataSet(indirectData.DataGridItemList);
                originalFileName = indirectData.FileNameInCompare;
                CompareIndirectDataUserControl cpduc = new CompareIndirectDataUserControl(compareDataSet, originalFileName, true);

                comparedTargetInit = cpduc.ComparedTargetInit;
                comparedTargetDevice = cpduc.ComparedTargetDevice;
                comparedTargetFile = cpduc.ComparedTargetFile;

                compareGrid.Children.Clear();
                compareGrid.Children.Add(cpduc);
                // Each time this branch runs the width is set to 500, which also undoes any resize
                // made by the user.
                Width = 500;
            }
        }

        /// <summary>
        /// Dataset生成処理。
        /// </summary>
        /// <returns>生成したDataset</returns>
        protected override DataSet CreateDataSetInstance()
        {
            return new CompareDataSet();
        }

        /// <summary>
        /// Data set 初期化処理
        /// </summary>
        /// <param name="data">初期化対象DataSet</param>
        protected override void InitializeDataSet(DataSet data)
        {
            // If the global value is missing or not numeric, TryParse sets commandUnit to 0, not
            // to its 0.01 start value.
            double.TryParse(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.CommandUnit), out commandUnit);
        }

        /// <summary>
        /// Dataset内Data 変更後処理。
        /// </summary>
        /// <param name="data">Data Set</param>
        /// <param name="chgVar">変更対象Data</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
        }

        /// <summary>
        /// 画面上Control 変更前処理。
        /// </summary>
        /// <param name="data">data set</param>
        /// <param name="chgCtrl">変更対象Control</param>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {
        }

        /// <summary>
        /// 入力可能文字リスト取得キー取得処理。
        /// </summary>
        /// <returns>
        /// 入力可能文字Node追加アプリケーションリソースKey。
        /// </returns>
        protected override string getExtWindowKey()
        {
            return "extCharForCompare";
        }

        /// <summary>
        /// Visibility設定情報定義XmlURIを取得。
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            // Relative URI of the visibility settings XML that the base window reads.
            get { return new Uri("./Visibilities/CompareWindowVisibilities.xml", UriKind.Relative); }
        }

        /// <summary>
        /// 機能別によWindow上呈示内容を制御する機能番号を取得します。
        /// </summary>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// GUI情報リソースファイルのファイルタイプを返します。
        /// </summary>
        /// <returns>GUI情報リソースファイルのファイルタイプ</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_CompareData;
        }

        /// <summary>
        /// VIS情報リソースファイルのファイルタイプを返します。
        /// </summary>
        /// <returns>VIS情報リソースファイルのファイルタイプ</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_CompareData;
        }

        /// <summary>
        /// Returns the type chosen in WindowBaseLoaded, or None before the window has loaded.
        /// </summary>
        protected override WindowManager.Types WindowType()
        {
            return windowType_;
        }

        // Eventhandlers

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused while the window is disabled, which is the state held during
            // device reads, so the running task and its handlers still find the window and its
            // progress window in place.
            if (!IsEnabled)
            {
                e.Cancel = true;
                return;
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// ウィンドウ初期表示時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowBaseLoaded(object sender, RoutedEventArgs e)
        {
            // Registers the window with WindowManager under a type that matches the parent.
            // WindowBaseClosed needs the serialNumber_ returned here to unregister the same entry.
            if (this.parentWindow is ParameterSettingWindow)
            {
                windowType_ = WindowManager.Types.ParameterCompare;
                WindowManager.Instance.AddManagedWindow(windowType_, new ViewModel.WindowStatus(this), out serialNumber_);
                // Only the parameter comparison fits its width to the bottom grid, whose columns
                // have been laid out by the time the window has loaded.
                SetWindowSizeForParameter();
            }
            else if (this.parentWindow is ProgramSettingWindow)
            {
                windowType_ = WindowManager.Types.ProgramCompare;
                WindowManager.Instance.AddManagedWindow(windowType_, new ViewModel.WindowStatus(this), out serialNumber_);
            }
            else if (this.parentWindow is IndirectDataSettingWindow)
            {
                windowType_ = WindowManager.Types.IndirectDataCompare;
                WindowManager.Instance.AddManagedWindow(windowType_, new ViewModel.WindowStatus(this), out serialNumber_);
            }
        }

        /// <summary>
        /// ウィンドウが閉じられた時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowBaseClosed(object sender, EventArgs e)
        {
            // Unregisters with the same type and serial used at load; if the parent matched no
            // type, windowType_ is still None.
            WindowManager.Instance.RemoveManagedWindow(windowType_, serialNumber_);
        }

        /// <summary>
        /// CSV出力
        /// </summary>
        private void outputCsvButton_Click(object sender, RoutedEventArgs e)
        {
            // Asks for a CSV path and remembers its folder as the current directory. It writes the
            // current results through saveFile, then records the saved name and last write time in
            // resultDataSet for later printing.
            string destPath = "";
            string destFileName = "";

            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            sfd.DefaultExt = EXTENTION_CSV;
            sfd.Filter = FILTER_CSV;
            sfd.RestoreDirectory = true;

            if (showFileDialog(sfd) == System.Windows.Forms.DialogResult.OK)
            {
                saveFilePath = sfd.FileName;
                destFileName = System.IO.Path.GetFileName(saveFilePath);
                // The folder is what remains after the file name text is removed from the full
                // path.
                destPath = saveFilePath.Replace(destFileName, "");
                Settings.SetValue("currentdirectory", destPath, true);
                saveFile();
                //変更したsaveFilePathから保存したファイル名の更新&最終更新日時取得
                string[] paths = saveFilePath.Split('\\');
                // The last write time is read after saveFile returns; splitting the path on
                // backslashes gives the bare file name as the last element.
                DateTime file_date = System.IO.File.GetLastWriteTime(saveFilePath);
                resultDataSet.FileName = paths[paths.Length - 1];
                resultDataSet.SaveDate = file_date.ToString();
            }
        }

        /// <summary>
        /// 印刷処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies the file names, the target caption and the result list for the parent's kind
            // into resultDataSet, then hands it to the Printer together with the parent window.
            resultDataSet.OriginalFileName = originalFileName;
            resultDataSet.ComparedFileName = comparedFileName;
            resultDataSet.ComparedTarget = comparedTarget;
            if (parentWindow is ParameterSettingWindow)
            {
                resultDataSet.ParamDataGridItemList = paramResultItemList;
            }
            else if (parentWindow is ProgramSettingWindow)
            {
                resultDataSet.ProgramDataGridItemList = programResultItemList;
            }
            else if(parentWindow is IndirectDataSettingWindow)
            {
                resultDataSet.IndirectDataGridItemList = indirectResultItemList;
            }
            Printer printer = new Printer(resultDataSet, parentWindow);
            printer.PrintOut(this);
        }

        /// <summary>
        /// 比較対象の数値をグローバルの精度の値にする(必ず文字列の値を返す)
        /// </summary>
        /// <param name="value">比較対象の数値</param>
        /// <param name="precision">分解能</param>
        /// <returns>分解能精度変換後の値</returns>
        private string ValuePrecision(string value, string precision)
        {
            // Multiplies value by precision and formats it with as many decimals as precision has
            // after its point. Example: value 150 with precision 0.01 gives 1.5, formatted F2 as
            // 1.50. If either string fails to parse, value is returned unchanged.
            string rt = value;
            try
            {
                double dValue = double.Parse(value);
                double dPrecision = double.Parse(precision);
                // A precision without a point, such as 1, gives format F0 with no decimals.
                int index = precision.IndexOf('.');
                string form = "F0";
                if (index == -1)
                {
                    form = "F0";
                }
                else
                {
                    form = "F" + precision.Substring(index + 1).Length;
                }
                dValue = dValue * dPrecision;

                rt = dValue.ToString(form);
            }
            catch
            {
                //何もしない
            }
            return rt;
        }

        /// <summary>
        /// 比較対象の数値をデバイスの精度の値にする(必ず文字列の値を返す)
        /// </summary>
        /// <param name="value">比較対象の数値</param>
        /// <param name="precision">分解能</param>
        /// <returns>分解能精度変換後の値</returns>
        private string ValuePrecisionReverse(string value, string precision)
        {
            // Multiplies value by 10 raised to the number of decimals in precision, so 1.5 with
            // precision 0.01 gives 150. Only the count of decimals matters: 0.05 also scales by
            // 100. Precision is parsed only so that a non-numeric one falls to the catch, which
            // returns value unchanged.
            string rt = value;
            try
            {
                double dValue = double.Parse(value);
                double dPrecision = double.Parse(precision);
                int index = precision.IndexOf('.');
                int indexCnt = 0;
                if (index == -1)
                {
                    indexCnt = 0;
                }
                else
                {
                    indexCnt = precision.Substring(index + 1).Length;
                }
                dValue = dValue * Math.Pow(10, indexCnt);

                rt = dValue.ToString();
            }
            catch
            {
                //何もしない
            }
            return rt;
        }

        /// <summary>
        /// 初期データ比較
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void compareInitDataButton_Click(object sender, RoutedEventArgs e)
        {
            //ターゲットのみ変更して、比較時にソースに合わせて比較する
            comparedTarget = compareDataSet.ComparedTargetInit;
            // Initial-value comparison. For parameters, the target copies the parent's items with
            // their initial values. For programs it is the standard program file of the series.
            // For indirect data it is the initial values again. Each branch then merges and draws
            // through the overloads for its kind.
            if (this.parentWindow is ParameterSettingWindow)
            {
                //親に設定されたデータ構造体を取得
                ParameterSettingDataSet Psds = ((this.parentWindow as ParameterSettingWindow).GetDataSet() as ParameterSettingDataSet);

                // The grid is rebuilt from the parent's current data first, so compareDataSet
                // holds fresh source items before any copy is taken.
                SetCompareDataGrid(this.parentWindow, Psds);

                // Item numbered COMMAND_UNIT taken from the parent's data set with the extra
                // arguments 3 and 3. Its InitValue becomes the precision for items that refer to
                // SETTING_UNIT.
                ParameterSettingDataSet.DataGridItem settingUnit = Psds.GetDataGridItem(COMMAND_UNIT, 3, 3);
                // compareItems is the target list: a copy of the source items whose Value fields
                // are set to initial values below, leaving the source list itself unchanged.
                List<CompareDataSet.ParameterDataGridItem> compareItems = compareDataSet.CompareParamDataListCopy(compareDataSet.ParamDataGridItemList);
                string orgSettingUnit;
                string orgMasterUnit;
                // orgSettingUnit and orgMasterUnit receive the current Value of the COMMAND_UNIT
                // and MASTER_COMMAND_UNIT items in the copy, or an empty string when an item is
                // absent. They are used below to round the results.
                GetSettingAndMasterCommandUnit(compareItems, out orgSettingUnit, out orgMasterUnit);
                //比較するデータ同士の分解能の精度を現在の設定単位に合わせる(設定単位のみ)
                string beforeSettingUnit = "1";
                string afterSettingUnit = "1";

                // Format patterns are derived by turning every 1 into 0. Precision 0.01 gives
                // 0.00, so values are printed with two decimals.
                string beforeSettingUnitForm = "0";
                string afterSettingUnitForm = "0";

                beforeSettingUnit = settingUnit.InitValue;
                beforeSettingUnitForm = beforeSettingUnit.Replace("1", "0");

                // Items that refer to MASTER_COMMAND_UNIT take the current master value, not its
                // initial value, as their precision.
                afterSettingUnit = orgMasterUnit;
                afterSettingUnitForm = afterSettingUnit.Replace("1", "0");

                // Indexes of compareItems and the source list line up because one is a copy of the
                // other.
                for (int i = 0; i < compareDataSet.ParamDataGridItemList.Count; i++)
                {
                    // The out-of-range handler is attached only while this item is filled, so
                    // errParameterNo reflects this item's assignments alone.
                    compareItems[i].InputOutOfValue += OutOfValueChangedHandler;
                    // Starts as the source item's initial value and becomes the target's displayed
                    // compare value.
                    string deviceValue = compareDataSet.ParamDataGridItemList[i].InitValue;

                    // 候補がないとき
                    if (string.IsNullOrEmpty(compareItems[i].Candidate))
                    {
                        // 分解能がないとき
                        if (string.IsNullOrEmpty(compareItems[i].RefPrecision))
                        {
                            // Items with neither candidates nor a precision reference take the
                            // initial value as it is.
                            compareItems[i].Value = deviceValue;
                        }
                        // 分解能があるとき
                        else
                        {
                            // Precision becomes the initial setting unit or the current master
                            // unit, formatted with the matching pattern. Any other reference keeps
                            // 1.0 formatted with the setting-unit pattern; for example 1.0 with
                            // pattern 0.00 gives 1.00.
                            double afterPrecision = 1.0;
                            string strFormat = beforeSettingUnitForm;
                            if (compareItems[i].RefPrecision == SETTING_UNIT)
                            {
                                afterPrecision = double.Parse(beforeSettingUnit);
                                strFormat = beforeSettingUnitForm;
                            }
                            else if (compareItems[i].RefPrecision == MASTER_COMMAND_UNIT)
                            {
                                afterPrecision = double.Parse(afterSettingUnit);
                                strFormat = afterSettingUnitForm;
                            }
                            // Precision is replaced before Value is assigned, so Value is set
                            // while the item already carries the new precision.
                            compareItems[i].Precision = afterPrecision.ToString(strFormat);
                            compareItems[i].Value = compareItems[i].InitValue;
                        }
                    }
                    else
                    {
                        // Items with candidates take the initial value directly, whatever
                        // precision they refer to.
                        compareItems[i].Value = deviceValue;
                    }

                    //範囲外エラーのHandlerが呼ばれた
                    if (!string.IsNullOrEmpty(errParameterNo))
                    {
                        // errParameterNo is set when one of the assignments above fired the
                        // out-of-range event. The display then shows the initial value as a whole
                        // number of precision steps in parentheses, and the item is flagged as a
                        // target error.
                        compareItems[i].ReadingFile = true;
                        //精度があるとき
                        if (!string.IsNullOrEmpty(compareItems[i].RefPrecision))
                        {
                            // Example: initial value 1.5 with precision 0.01 gives Round(150) =
                            // 150, shown as (150).
                            double orgValue = double.Parse(compareItems[i].InitValue);
                            double precision = double.Parse(compareItems[i].Precision);
                            double val = Math.Round((orgValue / precision));
                            deviceValue = val.ToString();
                        }
                        //表示値にエラー表示
                        deviceValue = "(" + deviceValue + ")";

                        compareItems[i].IsTrgError = true;

                        // Cleared at once so the next item starts with no pending error.
                        errParameterNo = "";
                    }
                    // Without an error, this is the plain initial value chosen above.
                    compareItems[i].CompareValue = deviceValue;
                    // Detached before the next item, so later assignments to this item do not
                    // report into errParameterNo.
                    compareItems[i].InputOutOfValue -= OutOfValueChangedHandler;
                }
                // Merges the parent's items (source) with compareItems (target). Only rows that
                // differ, or that exist on one side only, are kept.
                List<CompareDataSet.ParameterDataGridItem> comparedItem = comparedWithData(compareItems, CompareTargets.Initial);

                // The results are copied and their OriginalValue rounded to the current units.
                // With equal old and new units, each conversion divides, rounds and multiplies by
                // the same unit: 1.234 with unit 0.01 becomes 1.23.
                paramResultItemList = compareDataSet.CompareParamDataListCopy(comparedItem);
                paramResultItemList = ConvertToNewPrecision(paramResultItemList, orgSettingUnit, orgSettingUnit);
                paramResultItemList = ConvertToNewMasterPrecision(paramResultItemList, orgMasterUnit, orgMasterUnit);
                comparedResultDraw(paramResultItemList, CompareTargets.Initial);

                // Print data gets the initial-value header only when there is at least one
                // difference.
                if (paramResultItemList.Count() > 0)
                {
                    SetPrintData(resultDataSet, originalFileName, HEADER_INITIAL_VALUE);
                }
            }
            else if (this.parentWindow is ProgramSettingWindow)
            {
                // The program target is the standard program file of the current series.
                // getFileValue loads it the same way as a file the user has chosen.
                string path,fileName;
                fileName = ResourceUtility.GetFileName(
                    ResourceUtility.FileName.Setting,
                    currentDeviceSeries,
                    ResourceUtility.FUNCTION_AUTO,
                    ResourceUtility.FileType.STD_Program,
                    ResourceUtility.MOTORCLS_ALL);
                path = Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion()),fileName);

                // getFileValue also sets prgTrgSettingUnitIndex_, commandUnit and
                // masterCommandUnit from the loaded file, and the merge below uses them. It
                // returns null when loading fails.
                CompareDataSet masterData = getFileValue(path);
                List<CompareDataSet.ProgramDataGridItem> srcItem = compareDataSet.CompareProgramDataListCopy(masterData.ProgramDataGridItemList);
                // Program merge by command address. prgTrgSettingUnitIndex_ picks the argument
                // headers for rows that differ.
                List<CompareDataSet.ProgramDataGridItem> comparedItem = comparedWithData(srcItem, prgTrgSettingUnitIndex_);
                programResultItemList = compareDataSet.CompareProgramDataListCopy(comparedItem);

                // 書き込み対象コマンド分解能のデータセットを作る
                CompareDataSet trgPrgCompareDataSet = new CompareDataSet();
                // A separate data set carries the results and the initial-value caption. The
                // program draw picks its title by comparing this caption with the set's own
                // captions.
                trgPrgCompareDataSet.ProgramDataGridItemList = programResultItemList;
                trgPrgCompareDataSet.ComparedTarget = trgPrgCompareDataSet.ComparedTargetInit;

                comparedResultDraw(trgPrgCompareDataSet);

                if (programResultItemList.Count() > 0)
                {
                    // Saved-file data are cleared, so a later print does not show the name and
                    // date of an earlier CSV save.
                    resultDataSet.FileName = "";
                    resultDataSet.SaveDate = "";
                }
            }
            else if (this.parentWindow is IndirectDataSettingWindow)
            {
                // The indirect branch rebuilds the grid from the parent and fills its target copy
                // from initial values, with a range check on each item.
                IndirectDataSettingWindow prntWin = (this.parentWindow as IndirectDataSettingWindow);

                SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());

                List<CompareDataSet.IndirectDataGridItem> compareItems = compareDataSet.CompareIndirectDataListCopy(compareDataSet.IndirectDataGridItemList, true);
                for (int i = 0; i < compareDataSet.IndirectDataGridItemList.Count; i++)
                {
                    // Handler attached per item, so only this item's assignments can set
                    // errParameterNo.
                    compareItems[i].InputOutOfValue += OutOfValueChangedHandler;
                    string deviceValue = compareDataSet.IndirectDataGridItemList[i].InitValue;

                    // The compare value is the source initial value; in the error case below only
                    // Value is replaced.
                    compareItems[i].CompareValue = deviceValue;

                    #region 範囲チェックの初期化
                    // Value is assigned here while the handler is attached, so an out-of-range
                    // value sets errParameterNo. The font is reset to black for the normal case.
                    compareItems[i].Value = deviceValue;
                    compareItems[i].ErrorFontCollor = Brushes.Black;
                    #endregion

                    //範囲外エラーのHandlerが呼ばれた
                    if (!string.IsNullOrEmpty(errParameterNo))
                    {
                        // IsInputDataCheck is switched off while the parenthesised step count is
                        // written and the font turns red, then switched back on. Example: 2.5 with
                        // precision 0.1 shows (25).
                        compareItems[i].IsInputDataCheck = false;
                        //範囲外エラー
                        double orgValue = double.Parse(compareDataSet.IndirectDataGridItemList[i].InitValue);
                        double precision = double.Parse(compareDataSet.IndirectDataGridItemList[i].Precision);
                        double val = Math.Round((orgValue / precision));
                        compareItems[i].Value = "(" + val.ToString() + ")";
                        compareItems[i].ErrorFontCollor = Brushes.Red;
                        errParameterNo = "";
                        compareItems[i].IsInputDataCheck = true;
                    }
                    compareItems[i].InputOutOfValue -= OutOfValueChangedHandler;
                }

                // Indirect merge with comment comparison off. The result is copied before drawing
                // against the current target caption.
                indirectResultItemList = compareDataSet.CompareIndirectDataListCopy(comparedWithData(compareItems, false), true);
                comparedResultDraw(indirectResultItemList, comparedTarget);

                if (indirectResultItemList.Count() > 0)
                {
                    resultDataSet.FileName = "";
                    resultDataSet.SaveDate = "";
                }
            }
        }

        void OutOfValueChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //範囲外エラーが起こったとき
            errParameterNo = e.PropertyName;
        }

        /// <summary>
        /// デバイスデータ比較
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void compareDeviceDataButton_Click(object sender, RoutedEventArgs e)
        {
            // The device caption is chosen before the connection check, so it stays set even if
            // the check fails and nothing is read.
            comparedTarget = compareDataSet.ComparedTargetDevice;
            // ret stays null, and nothing is read, when a check fails or the series is none of
            // VC2, VPH or VPS; true lets the read below run.
            bool? ret = null;
            if (currentDeviceSeries == "VC2" || currentDeviceSeries == "VPH")
            {
                // VC2 and VPH need an open port. A parameter set marked IsMechatroLink3 also needs
                // that extension board.
                usb = Usb.Usb.GetUsbObjet();
                if(!usb.IsOpen)
                {
                    ShowUsbErrorMessage(usb.IsOpenReason);
                }
                else if (this.parentWindow is ParameterSettingWindow)
                {
                    if (paramData.IsMechatroLink3)
                    {
                        try
                        {
                            // ExtensionBordType queries the device; any exception it throws is
                            // caught below and reported as a signal read failure.
                            if (usb.ExtensionBordType() == Usb.Usb.ExtensionBordTypes.MechatrolinkIII_1Axis)
                            {
                                ret = true;
                            }
                            else
                            {
                                ret = null;
                                ////MechatroLink3に対応していません
                                MessageBox.Show(COMPARE_NO_MECHATROLINK3, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        catch
                        {
                            ret = null;
                            ////信号の取得に失敗しました。
                            MessageBox.Show(ERROR_DIALOG_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        ret = true;
                    }
                }
                else
                {
                    ret = true;
                }
            }
            else if (currentDeviceSeries == "VPS")
            {
                //USBの初期化
                usb = Usb.Usb.GetUsbObjet();
                if (!usb.IsOpen)
                {
                    // VPS reports each close reason with its own message; the series-mismatch
                    // reason has a separate text.
                    if (usb.IsOpenReason == Usb.Usb.USBCloseReason.CannotConnect)
                    {
                        ////信号の取得に失敗しました。
                        MessageBox.Show(ERROR_DIALOG_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if (usb.IsOpenReason == Usb.Usb.USBCloseReason.LannozaOPT8Or3)
                    {
                        //現在選択している機種と機種コードが異なります。確認してください。
                        MessageBox.Show(COMMON_DIFF_SERIES_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        //信号の取得に失敗しました。
                        MessageBox.Show(ERROR_DIALOG_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    ret = true;
                }
            }

            if (ret != null && ((bool)ret))
            {
                // Communication is marked as on before any branch reads from the device.
                CommunicationToDeviceOn();
                if (this.parentWindow is ParameterSettingWindow)
                {
                    try
                    {
                        // Starts the asynchronous parameter read; only a UsbException thrown while
                        // starting it is caught here.
                        CompareParameterToDeviceData();
                    }
                    catch (UsbException)
                    {
                        ShowCommonUsbAccessErrorMessage(this);
                    }
                }
                else if (this.parentWindow is ProgramSettingWindow)
                {
                    //デバイスNOに合わせてデータを取得する
                    try
                    {
                        // Synchronous program read and compare; a UsbException that escapes it is
                        // logged and reported.
                        CompareProgramToDeviceData();
                    }
                    catch (UsbException ex)
                    {
                        Logger.ErrorException(LOG_EVENT_ID, ex);
                        ShowCommonUsbAccessErrorMessage(this);
                    }
                }
                else if (this.parentWindow is IndirectDataSettingWindow)
                {
                    //デバイスNOに合わせてデータを取得する
                    List<int> values = new List<int>();

                    IndirectDataSettingWindow prntWin = (this.parentWindow as IndirectDataSettingWindow);

                    // Rebuilds compareDataSet and the indirectData field from the parent;
                    // GetIndirectDeviceValue reads that field.
                    SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());

                    List<CompareDataSet.IndirectDataGridItem> compareItems =
                        compareDataSet.CompareIndirectDataListCopy(compareDataSet.IndirectDataGridItemList, true);

                    try
                    {
                        // The window is disabled during the synchronous read so it can be neither
                        // closed nor used; finally enables it again even when the read throws.
                        this.IsEnabled = false; /* Diable even window activation prog. */
                        values = GetIndirectDeviceValue();

                        // null means the read hit a USB error, which GetIndirectDeviceValue has
                        // already reported. Communication is switched off and the compare stops.
                        if (values == null)
                        {
                            CommunicationToDeviceOff();
                            return;
                        }
                    }
                    finally
                    {
                        this.IsEnabled = true;
                    }

                    // Command resolution read from the device. It scales the value put through the
                    // range check, while CompareValue uses each row's own precision.
                    double precisionParameterValue = GetPrecisionFromDevice();

                    // Handlers are attached to all items before any value is set and detached
                    // after the loop, unlike the per-item wiring of the initial compare.
                    for (int i = 0; i < compareDataSet.IndirectDataGridItemList.Count; i++)
                    {
                        compareItems[i].InputOutOfValue += OutOfValueChangedHandler;
                    }

                    for (int rowIndex = 0; rowIndex < compareDataSet.IndirectDataGridItemList.Count; rowIndex++)
                    {
                        CompareDataSet.IndirectDataGridItem dataGridItem = compareDataSet.IndirectDataGridItemList[rowIndex];
                        CompareDataSet.IndirectDataGridItem compareItem = compareItems[rowIndex];
                        // values follow the row order of indirectData, from which compareDataSet
                        // was built, so rowIndex refers to the same row in both.
                        int value = values[rowIndex];
                        // This local hides the commandUnit field and holds the row's own
                        // precision.
                        double commandUnit = 1.0d;

                        // Rows whose precision does not parse get no device value and keep the
                        // values of the copy.
                        if (double.TryParse(dataGridItem.Precision, out commandUnit))
                        {
                            // Raw device integer times the row's precision; for example raw 1234
                            // with precision 0.01 gives 12.34.
                            double readValue = ReflectCommandUnit(value, commandUnit);
                            compareItem.CompareValue = readValue.ToString();

                            //比較モード範囲外時の処理
                            //精度情報だけ、グローバルを使用する
                            double tmpVal = ReflectCommandUnit(value, precisionParameterValue);
                            // For the range check, precision and value both come from the device
                            // resolution. The precision is written without trailing zeros, using
                            // at most fifteen decimals.
                            compareItem.SetPrecision(precisionParameterValue.ToString("0.###############"));
                            compareItem.Value = tmpVal.ToString();
                            compareItem.ErrorFontCollor = Brushes.Black;
                            // On a range error the raw integer is shown in parentheses in both
                            // columns, in red at size 10.
                            if (!string.IsNullOrEmpty(errParameterNo))
                            {
                                string strTmpVal = string.Format("({0})", value);
                                compareItem.CompareValue = strTmpVal;
                                compareItem.IsInputDataCheck = false;
                                compareItem.Value = strTmpVal;
                                compareItem.IsInputDataCheck = true;
                                compareItem.ErrorFontCollor = Brushes.Red;
                                compareItem.ErrorFontSize = 10;
                                errParameterNo = "";
                            }
                        }
                    }
                    for (int i = 0; i < compareDataSet.IndirectDataGridItemList.Count; i++)
                    {
                        compareItems[i].InputOutOfValue -= OutOfValueChangedHandler;
                    }
                    // Merge without comment comparison. When rows exist, their OriginalValue is
                    // rounded to each row's own precision before drawing.
                    indirectResultItemList = compareDataSet.CompareIndirectDataListCopy(comparedWithData(compareItems, false), true);

                    if (indirectResultItemList.Count() > 0)
                    {
                        // The indirect overload ignores both precision arguments and uses each
                        // item's Precision.
                        indirectResultItemList = ConvertToNewPrecision(indirectResultItemList, 
                            indirectResultItemList[0].Precision, 
                            indirectResultItemList[0].Precision); 
                    }

                    comparedResultDraw(indirectResultItemList, comparedTargetDevice);

                    if (indirectResultItemList.Count() > 0)
                    {
                        resultDataSet.FileName = "";
                        resultDataSet.SaveDate = "";
                    }
                }
                // Reached once the read is done for the program and indirect paths. For parameters
                // it runs right after the read task has started, because that task completes later
                // through its TaskStopped handler.
                CommunicationToDeviceOff();
            }
        }

        /// <summary>
        /// Reads the program stored in the device and compares it with the parent's program. Device
        /// arguments are rescaled from the parent's resolutions to the device's, merged by command
        /// address, then rounded back to the parent's resolutions for drawing. USB errors from the
        /// unit and resolution reads are left for the caller.
        /// </summary>
        private void CompareProgramToDeviceData()
        {
            //親に設定されたデータ構造体を取得
            ProgramSettingWindow prntWin = (this.parentWindow as ProgramSettingWindow);

            // Fresh source rows from the parent; compareItems below starts as their copy but is
            // replaced by the device rows.
            SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());

            //対象分解能を保存
            double orgCommandUnit = prntWin.CommandUnit;
            // The parent's resolutions are kept before any device read, as the base for rescaling
            // arguments.
            double orgMasterCommandUnit = prntWin.MasterCommandUnit;

            List<CompareDataSet.ProgramDataGridItem> compareItems =
                compareDataSet.CompareProgramDataListCopy(compareDataSet.ProgramDataGridItemList); 

            // プログラム設定単位
            int indexPrgSettingUnit = GetUnitIndexFromDevice();
            // A negative index means the device value matched no candidate, so the previous target
            // index is kept.
            if (0 <= indexPrgSettingUnit)
            {
                prgTrgSettingUnitIndex_ = indexPrgSettingUnit;
            }

            // コマンド分解能
            commandUnit = GetPrecisionFromDevice();

            //デバイス領域からプログラムデータを取得
            try         
            {
                /* Disable even window activation prog. */
                this.IsEnabled = false;
                // compareItems becomes the device rows. If a USB error occurs,
                // getProgramDeviceValue reports it and returns the rows read so far, and the
                // comparison goes on with them.
                compareItems = getProgramDeviceValue();
            }
            finally
            {
                this.IsEnabled = true;
            }

            // Each row's command font and its arguments' values, colours and sizes are copied into
            // the Compare* and ErrorFont* fields, which the merge reads as the target side.
            for (int i = 0; i < compareItems.Count; i++)
            {
                Brush commFontColor = compareItems[i].ErrorFontCollorCommand;
                double commSize = compareItems[i].ErrorFontSizeCommand;
                {
                    string value = compareItems[i].Name;
                    string value0 = compareItems[i].Arg0.Value;
                    Brush value0FontColor = compareItems[i].Arg0.FontCollor;
                    double value0Size = compareItems[i].Arg0.FontSize;
                    string value1 = compareItems[i].Arg1.Value;
                    Brush value1FontColor = compareItems[i].Arg1.FontCollor;
                    double value1Size = compareItems[i].Arg1.FontSize;
                    string value2 = compareItems[i].Arg2.Value;
                    Brush value2FontColor = compareItems[i].Arg2.FontCollor;
                    double value2Size = compareItems[i].Arg2.FontSize;
                    string value3 = compareItems[i].Arg3.Value;
                    Brush value3FontColor = compareItems[i].Arg3.FontCollor;
                    double value3Size = compareItems[i].Arg3.FontSize;
                    string value4 = compareItems[i].Arg4.Value;
                    Brush value4FontColor = compareItems[i].Arg4.FontCollor;
                    double value4Size = compareItems[i].Arg4.FontSize;
                    string value5 = compareItems[i].Arg5.Value;
                    Brush value5FontColor = compareItems[i].Arg5.FontCollor;
                    double value5Size = compareItems[i].Arg5.FontSize;
                    string value6 = compareItems[i].Arg6.Value;
                    Brush value6FontColor = compareItems[i].Arg6.FontCollor;
                    double value6Size = compareItems[i].Arg6.FontSize;
                    string value7 = compareItems[i].Arg7.Value;
                    Brush value7FontColor = compareItems[i].Arg7.FontCollor;
                    double value7Size = compareItems[i].Arg7.FontSize;

                    compareItems[i].ErrorFontCollorCommand = commFontColor;
                    compareItems[i].ErrorFontSizeCommand = commSize;
                    compareItems[i].CompareCommand = value;
                    compareItems[i].CompareArg0 = value0;
                    compareItems[i].ErrorFontCollorArg0 = value0FontColor;
                    compareItems[i].ErrorFontSizeArg0 = value0Size;
                    compareItems[i].CompareArg1 = value1;
                    compareItems[i].ErrorFontCollorArg1 = value1FontColor;
                    compareItems[i].ErrorFontSizeArg1 = value1Size;
                    compareItems[i].CompareArg2 = value2;
                    compareItems[i].ErrorFontCollorArg2 = value2FontColor;
                    compareItems[i].ErrorFontSizeArg2 = value2Size;
                    compareItems[i].CompareArg3 = value3;
                    compareItems[i].ErrorFontCollorArg3 = value3FontColor;
                    compareItems[i].ErrorFontSizeArg3 = value3Size;
                    compareItems[i].CompareArg4 = value4;
                    compareItems[i].ErrorFontCollorArg4 = value4FontColor;
                    compareItems[i].ErrorFontSizeArg4 = value4Size;
                    compareItems[i].CompareArg5 = value5;
                    compareItems[i].ErrorFontCollorArg5 = value5FontColor;
                    compareItems[i].ErrorFontSizeArg5 = value5Size;
                    compareItems[i].CompareArg6 = value6;
                    compareItems[i].ErrorFontCollorArg6 = value6FontColor;
                    compareItems[i].ErrorFontSizeArg6 = value6Size;
                    compareItems[i].CompareArg7 = value7;
                    compareItems[i].ErrorFontCollorArg7 = value7FontColor;
                    compareItems[i].ErrorFontSizeArg7 = value7Size;

                    // 1010はデバイスから取得した分解能に合わせる
                    double tmpVal = 0;
                    // Only the first seven arguments are rescaled. A value is divided by the
                    // parent's unit, then multiplied by the device's unit: 15 with parent unit 1
                    // and device unit 0.1 gives 1.5.
                    for (int coomandIndex = 0; coomandIndex < 7; ++coomandIndex)
                    {
                        // COMMAND_UNIT holds the same number as SETTING_UNIT, so this branch
                        // matches setting-unit arguments.
                        if (compareItems[i].Arguments[coomandIndex].UnitRef == COMMAND_UNIT)
                        {
                            if (double.TryParse(compareItems[i].Arguments[coomandIndex].Value, out tmpVal))
                            {
                                tmpVal /= orgCommandUnit;
                                compareItems[i].Arguments[coomandIndex].Precision = commandUnit;
                                compareItems[i].Arguments[coomandIndex].Value = (tmpVal * commandUnit).ToString("0.###############"); 
                            }
                        }
                        else if (compareItems[i].Arguments[coomandIndex].UnitRef == MASTER_SETTING_UNIT)
                        {
                            // Master arguments use the masterCommandUnit field, which stays 0.01
                            // unless getFileValue has loaded a program file.
                            if (double.TryParse(compareItems[i].Arguments[coomandIndex].Value, out tmpVal))
                            {
                                tmpVal /= orgMasterCommandUnit;
                                compareItems[i].Arguments[coomandIndex].Precision = masterCommandUnit;
                                compareItems[i].Arguments[coomandIndex].Value = (tmpVal * masterCommandUnit).ToString("0.###############");
                            }
                        }
                    }
                }
            }

            // Merge against the device rows; the copy keeps the results apart from the merge's
            // working lists.
            List<CompareDataSet.ProgramDataGridItem> comparedItem = comparedWithData(compareItems, prgTrgSettingUnitIndex_);
            programResultItemList = compareDataSet.CompareProgramDataListCopy(comparedItem);
            CompareDataSet trgPrgCompareDataSet = new CompareDataSet();
            trgPrgCompareDataSet.ProgramDataGridItemList = programResultItemList;
            trgPrgCompareDataSet.ComparedTarget = trgPrgCompareDataSet.ComparedTargetDevice;
            // Both conversions use the parent's resolution as old and new unit. They round the
            // setting-unit and master-unit arguments of the results to whole steps of that
            // resolution.
            trgPrgCompareDataSet.ProgramDataGridItemList =
                ConvertToNewPrecision(trgPrgCompareDataSet.ProgramDataGridItemList, orgCommandUnit.ToString("0.###############"), orgCommandUnit.ToString("0.###############"));
            trgPrgCompareDataSet.ProgramDataGridItemList =
                ConvertToNewMasterPrecision(trgPrgCompareDataSet.ProgramDataGridItemList, orgMasterCommandUnit.ToString("0.###############"), orgMasterCommandUnit.ToString("0.###############"));

            // The data set carries the device caption, so the program draw shows the device title.
            comparedResultDraw(trgPrgCompareDataSet);

            if (programResultItemList.Count() > 0)
            {
                resultDataSet.FileName = "";
                resultDataSet.SaveDate = "";
            }
        }

        /// <summary>
        /// targetListをoldPrecisionからnewPrecisionの精度へ変換する。
        /// </summary>
        /// <param name="targetList"></param>
        /// <param name="oldPrecision"></param>
        /// <param name="newPrecision"></param>
        /// <returns></returns>
        private List<CompareDataSet.ParameterDataGridItem> ConvertToNewPrecision(List<CompareDataSet.ParameterDataGridItem> targetList, string oldPrecision, string newPrecision)
        {
            // Rescales the OriginalValue of items that refer to SETTING_UNIT: divide by the old
            // unit, round to whole steps, multiply by the new unit, and format with the new unit's
            // pattern. Example: 1.237 from 0.01 to 0.1 gives Round(123.7) = 124 steps, printed as
            // 12.4 with pattern 0.0.
            double oldDbl = 1.0;
            // A precision string that does not parse makes TryParse set the factor to 0, not 1.0.
            double.TryParse(oldPrecision, out oldDbl);
            double newDbl = 1.0;
            double.TryParse(newPrecision, out newDbl);
            string strFormat = newPrecision.Replace("1", "0");
            foreach (var target in targetList)
            {
                if (target.RefPrecision == SETTING_UNIT)
                {
                    double val = 0.0;
                    // Items whose OriginalValue is not numeric, such as empty or parenthesised
                    // error text, are left as they are.
                    if (double.TryParse(target.OriginalValue, out val))
                    {
                        val = Math.Round(val / (double)oldDbl);
                        val *= newDbl;
                        target.OriginalValue = val.ToString(strFormat);
                    }
                }
            }
            return targetList;
        }

        /// <summary>
        /// Same rescaling as the setting-unit overload above, applied to items that refer to
        /// MASTER_COMMAND_UNIT.
        /// </summary>
        private List<CompareDataSet.ParameterDataGridItem> ConvertToNewMasterPrecision(List<CompareDataSet.ParameterDataGridItem> targetList, string oldPrecision, string newPrecision)
        {
            double oldDbl = 1.0;
            double.TryParse(oldPrecision, out oldDbl);
            double newDbl = 1.0;
            double.TryParse(newPrecision, out newDbl);
            string strFormat = newPrecision.Replace("1", "0");
            foreach (var target in targetList)
            {
                if (target.RefPrecision == MASTER_COMMAND_UNIT)
                {
                    double val = 0.0;
                    if (double.TryParse(target.OriginalValue, out val))
                    {
                        val = Math.Round(val / (double)oldDbl);
                        val *= newDbl;
                        target.OriginalValue = val.ToString(strFormat);
                    }
                }
            }
            return targetList;
        }

        /// <summary>
        /// Program version. Each argument tied to SETTING_UNIT is rescaled by dividing, rounding
        /// and multiplying. The new unit is stored as its Precision, and the value is written with
        /// default formatting, so trailing zeros are not kept.
        /// </summary>
        private List<CompareDataSet.ProgramDataGridItem> ConvertToNewPrecision(List<CompareDataSet.ProgramDataGridItem> targetList, string oldPrecision, string newPrecision)
        {
            double oldDbl = 1.0;
            double.TryParse(oldPrecision, out oldDbl);
            double newDbl = 1.0;
            double.TryParse(newPrecision, out newDbl);
            string strFormat = newPrecision.Replace("1", "0");
            
            foreach (var target in targetList)
            {
                for (int i = 0; i < target.Arguments.Count; ++i)
                {
                    if (target.Arguments[i].UnitRef == SETTING_UNIT)
                    {
                        double val = 0.0;
                        if (double.TryParse(target.Arguments[i].Value
                            ,out val))
                        {
                            val = Math.Round(val / (double)oldDbl);
                            val *= newDbl;
                            target.Arguments[i].Precision = newDbl;
                            target.Arguments[i].Value = val.ToString();
                        }

                    }
                }
            }

            return targetList;
        }

        /// <summary>
        /// Same as the program overload above, for arguments tied to MASTER_SETTING_UNIT.
        /// </summary>
        private List<CompareDataSet.ProgramDataGridItem> ConvertToNewMasterPrecision(List<CompareDataSet.ProgramDataGridItem> targetList, string oldPrecision, string newPrecision)
        {
            double oldDbl = 1.0;
            double.TryParse(oldPrecision, out oldDbl);
            double newDbl = 1.0;
            double.TryParse(newPrecision, out newDbl);
            string strFormat = newPrecision.Replace("1", "0");
            
            foreach (var target in targetList)
            {
                for (int i = 0; i < target.Arguments.Count; ++i)
                {
                    if (target.Arguments[i].UnitRef == MASTER_SETTING_UNIT)
                    {
                        double val = 0.0;
                        if (double.TryParse(target.Arguments[i].Value
                            , out val))
                        {
                            val = Math.Round(val / (double)oldDbl);
                            val *= newDbl;
                            target.Arguments[i].Precision = newDbl;
                            target.Arguments[i].Value = val.ToString();
                        }
                    }
                }
            }

            return targetList;
        }

        /// <summary>
        /// targetListの値を各項目自身の精度に整える。
        /// </summary>
        /// <param name="targetList"></param>
        /// <param name="oldPrecision"></param>
        /// <param name="newPrecision"></param>
        /// <returns></returns>
        private List<CompareDataSet.IndirectDataGridItem> ConvertToNewPrecision(List<CompareDataSet.IndirectDataGridItem> targetList, string oldPrecision, string newPrecision)
        {
            // Indirect version. It ignores both precision arguments and rounds each item's
            // OriginalValue to whole steps of its own Precision: 3.14159 with precision 0.01 gives
            // 314 steps, printed as 3.14.
            double commDbl = 1.0;
            double newDbl = 1.0;
            string strFormat = "";
            foreach (var target in targetList)
            {
                double.TryParse(target.Precision, out commDbl);
                double.TryParse(target.Precision, out newDbl);
                // The pattern turns each 1 into 0, so precision 0.01 prints two decimals.
                strFormat = target.Precision.Replace("1", "0");
                double val = 0.0;
                if (double.TryParse(target.OriginalValue, out val))
                {
                    val = Math.Round(val / (double)commDbl);
                    val *= newDbl;
                    target.OriginalValue = val.ToString(strFormat);
                }
            }
            return targetList;
        }

        /// <summary>
        /// 比較したソース側のパラメータリストから対象設定単位と対象マスター単位を取得する
        /// </summary>
        /// <param name="parentParameterList"></param>
        /// <param name="cmdUnit"></param>
        /// <param name="masterCmdUnti"></param>
        private void GetSettingAndMasterCommandUnit(List<CompareDataSet.ParameterDataGridItem> parentParameterList, out string cmdUnit, out string masterCmdUnti)
        {
            // Scans for the COMMAND_UNIT and MASTER_COMMAND_UNIT items and returns their Value.
            // When a number repeats, the last matching item wins; a missing one yields an empty
            // string.
            cmdUnit = "";
            masterCmdUnti = "";
            foreach (var item in parentParameterList)
            {
                //設定単位
                if (item.ParameterNo == COMMAND_UNIT)
                {
                    cmdUnit = item.Value;
                }
                else if (item.ParameterNo == MASTER_COMMAND_UNIT)
                {
                    masterCmdUnti = item.Value;
                }
            }
        }

        /// <summary>
        /// 比較ファイル選択ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void compareFileDataButton_Click(object sender, RoutedEventArgs e)
        {
            // File comparison. getFileValue loads the chosen file as the target. On success, the
            // branch for the parent's kind merges and draws it. On failure the title, buttons and
            // print data are reset. Any exception in this path is shown in a message box.
            comparedTarget = compareDataSet.ComparedTargetFile;
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            ofd.FileName = "";

            string filename = "";
            string recentDir = "";
            try
            {
                ofd.RestoreDirectory = true;

                // A null originalFileName becomes empty before later title concatenation.
                if (this.originalFileName == null)
                {
                    this.originalFileName = "";
                }

                // Filter and default extension come from the parent through initInfo, so the
                // dialog offers the parent's file type.
                ofd.Filter = this.fileFilter_;
                ofd.DefaultExt = this.defaultExt_;

                if (showFileDialog(ofd) == System.Windows.Forms.DialogResult.OK)
                {
                    //比較ファイル名を保存
                    string[] strRets = ofd.FileName.Split('\\');
                    // Keeps only the last path part; titles and the file target header use it.
                    comparedFileName = strRets[strRets.Length - 1];
                    //最後に参照したファイルパスを記憶
                    string fullpath = ofd.FileName;
                    filename = System.IO.Path.GetFileName(fullpath);
                    recentDir = fullpath.Replace(filename, "");
                    // The chosen folder is stored as the current directory setting.
                    Settings.SetValue("currentdirectory", recentDir, true);

                    // getFileValue returns null when the file cannot be parsed or its content is
                    // rejected.
                    CompareDataSet fileData = getFileValue(ofd.FileName);

                    if (fileData != null)
                    {
                        if (this.parentWindow is ParameterSettingWindow)
                        {
                            ParameterSettingWindow prntWin = (this.parentWindow as ParameterSettingWindow);

                            // The grid is rebuilt from the parent first, so the source items are
                            // the parent's current values.
                            SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());

                            // The file's items are the target; they are copied before the merge
                            // filters and modifies the list.
                            List<CompareDataSet.ParameterDataGridItem> srcItem = compareDataSet.CompareParamDataListCopy(fileData.ParamDataGridItemList);

                            string orgSettingUnit;
                            string orgMasterUnit;
                            // The parent's current setting and master units are used below to
                            // round the results.
                            GetSettingAndMasterCommandUnit(compareDataSet.ParamDataGridItemList, out orgSettingUnit, out orgMasterUnit);

                            string srcSettingUnit;
                            string srcMasterUnit;
                            GetSettingAndMasterCommandUnit(srcItem, out srcSettingUnit, out srcMasterUnit);
                            //距離精度
                            List<CompareDataSet.ParameterDataGridItem> comparedItem = comparedWithData(srcItem, CompareTargets.File);
                            // Copied and rounded to the parent's units, as in the initial-value
                            // comparison.
                            paramResultItemList = compareDataSet.CompareParamDataListCopy(comparedItem);
                            paramResultItemList = ConvertToNewPrecision(paramResultItemList, orgSettingUnit, orgSettingUnit);
                            paramResultItemList = ConvertToNewMasterPrecision(paramResultItemList, orgMasterUnit, orgMasterUnit);
                            comparedResultDraw(paramResultItemList, CompareTargets.File);

                            if (paramResultItemList.Count() > 0)
                            {
                                // The print data gets the compared file's name as its target
                                // header.
                                SetPrintData(resultDataSet, originalFileName, comparedFileName);
                            }
                        }
                        else if (this.parentWindow is ProgramSettingWindow)
                        {
                            //親に設定されたデータ構造体を取得
                            ProgramSettingWindow prntWin = (this.parentWindow as ProgramSettingWindow);

                            // Rebuilds the source rows from the parent before the file rows are
                            // merged against them.
                            SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());

                            //対象分解能を保存
                            double orgCommandUnit = prntWin.CommandUnit;
                            // The parent's resolutions are the units to which the results are
                            // rounded below.
                            double orgMasterCommandUnit = prntWin.MasterCommandUnit;

                            List<CompareDataSet.ProgramDataGridItem> srcItem = compareDataSet.CompareProgramDataListCopy(fileData.ProgramDataGridItemList);
                            //書き込み対象プログラム精度
                            List<CompareDataSet.ProgramDataGridItem> comparedItem = comparedWithData(srcItem, prgTrgSettingUnitIndex_);
                            // getFileValue has already reset prgTrgSettingUnitIndex_ from the
                            // loaded file; the merge used it for argument headers.
                            programResultItemList = compareDataSet.CompareProgramDataListCopy(comparedItem);

                            // 書き込み対象コマンド分解能のデータセットを作る
                            CompareDataSet trgPrgCompareDataSet = new CompareDataSet();
                            trgPrgCompareDataSet.ProgramDataGridItemList = programResultItemList;
                            // The file caption also makes the program draw pass the compared file
                            // name to its control.
                            trgPrgCompareDataSet.ComparedTarget = trgPrgCompareDataSet.ComparedTargetFile;

                            // Rounding to whole steps of the parent's resolutions, as in the
                            // device program compare.
                            trgPrgCompareDataSet.ProgramDataGridItemList = 
                                ConvertToNewPrecision(trgPrgCompareDataSet.ProgramDataGridItemList, orgCommandUnit.ToString("0.###############"), orgCommandUnit.ToString("0.###############"));
                            trgPrgCompareDataSet.ProgramDataGridItemList =
                                ConvertToNewMasterPrecision(trgPrgCompareDataSet.ProgramDataGridItemList, orgMasterCommandUnit.ToString("0.###############"), orgMasterCommandUnit.ToString("0.###############"));

                            comparedResultDraw(trgPrgCompareDataSet);

                            if (programResultItemList.Count() > 0)
                            {
                                resultDataSet.FileName = "";
                                resultDataSet.SaveDate = "";
                            }
                        }
                        else if (this.parentWindow is IndirectDataSettingWindow)
                        {
                            IndirectDataSettingWindow prntWin = (this.parentWindow as IndirectDataSettingWindow);

                            SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());

                            // The file rows are copied with the flag false and merged without
                            // comment comparison. The results are copied with true and rounded to
                            // each row's own precision.
                            List<CompareDataSet.IndirectDataGridItem> srcItem = compareDataSet.CompareIndirectDataListCopy(fileData.IndirectDataGridItemList, false);
                            List<CompareDataSet.IndirectDataGridItem> comparedItem = comparedWithData(srcItem, false);

                            indirectResultItemList = compareDataSet.CompareIndirectDataListCopy(comparedItem, true);

                            if (indirectResultItemList.Count() > 0)
                            {
                                indirectResultItemList = ConvertToNewPrecision(indirectResultItemList,
                                indirectResultItemList[0].Precision,
                                indirectResultItemList[0].Precision);
                            }

                            comparedResultDraw(indirectResultItemList, comparedTargetFile);

                            if (indirectResultItemList.Count() > 0)
                            {
                                resultDataSet.FileName = "";
                                resultDataSet.SaveDate = "";
                            }
                        }
                    }
                    else
                    {
                        // Failure path: the title loses any file name, print and CSV output are
                        // disabled, and print data are replaced by an empty set before the grid is
                        // rebuilt from the parent.
                        Title = WINDOW_TITLE;
                        printButton.IsEnabled = false;
                        outputCsvButton.IsEnabled = false;

                        resultDataSet = new CompareDataSet();

                        if (this.parentWindow is ParameterSettingWindow)
                        {
                            ParameterSettingWindow prntWin = (this.parentWindow as ParameterSettingWindow);

                            SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());
                        }
                        else if (this.parentWindow is ProgramSettingWindow)
                        {
                            //親に設定されたデータ構造体を取得
                            ProgramSettingWindow prntWin = (this.parentWindow as ProgramSettingWindow);

                            SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());
                        }
                        else if (this.parentWindow is IndirectDataSettingWindow)
                        {
                            IndirectDataSettingWindow prntWin = (this.parentWindow as IndirectDataSettingWindow);

                            SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog, the loading or the merge is shown with its
                // message in a message box.
                MessageBox.Show(ex.Message, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// ROM内比較
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void compareRomAndRamDataButton_Click(object sender, RoutedEventArgs e)
        {
            //USBの初期化
            Usb.Usb romRamUsb = Usb.Usb.GetUsbObjet();
            // Requires an open USB port. Any close reason is reported and nothing is read; the
            // comparison itself then runs asynchronously.
            if (!romRamUsb.IsOpen)
            {
                ShowUsbErrorMessage(romRamUsb.IsOpenReason);
                return;
            }
            CompareParameterRomAndRam();
        }

        /// <summary>
        /// Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 間接データ取得
        /// </summary>
        /// <returns>DevicaValue ここでnullが来たら、処理を中断するとき。</returns>
        private List<int> GetIndirectDeviceValue()
        {
            // Reads one long value per row of indirectData, in row order, while a progress window
            // counts the rows. A USB error shows a message and returns null, which callers treat
            // as cancellation. The progress window is closed in every case.
            List<int> retValue = new List<int>();
            /* Get indirect data prog. */

            Usb.Usb.DeviceTypes devType;
            int devNo;
            ProgressReportWindow progress = new ProgressReportWindow(
                0,
                indirectData.DataGridItemList.Count,
                this,
                Visibility.Visible);
            progress.Value = 0;
            progress.ProgressMessagge = LanguageXmlSettings.getValue("compareVPHReceiveIndirectData");
            progress.Show();

            usb = Usb.Usb.GetUsbObjet();

            try
            {
                foreach (IndirectDataSettingDataSet.DataGridItem item in indirectData.DataGridItemList)
                {
                    // The row's device code is split into device type and number, the form
                    // ReadLongData takes.
                    Usb.Usb.SplitDeviceCode(item.DeviceNo, out devType, out devNo);
                    int value = usb.ReadLongData(devType, devNo);
                    retValue.Add(value);
                    // Advances one step per row, up to the row count set as the progress maximum.
                    progress.Value++;
                }
            }
            catch (UsbException)
            {
                MessageBox.Show(ERROR_DIALOG_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                retValue = null;
            }
            finally
            {
                progress.Close();
            }
            return retValue;
        }

        /// <summary>
        /// コマンド単位反映(計算式は今後変更するかもしれない)
        /// </summary>
        /// <param name="val"></param>
        /// <param name="cmdUnit"></param>
        /// <returns></returns>
        private double ReflectCommandUnit(int val, double cmdUnit)
        {
            // Scales a raw device integer by a unit; for example 250 × 0.1 = 25.
            return val * cmdUnit;
        }

        /// <summary>
        /// 分解能候補の値をデバイスから取得する
        /// </summary>
        /// <returns></returns>
        private double GetPrecisionFromDevice()
        {
            // Reads the command resolution from the device. The COMMAND_UNIT setting node supplies
            // a '|'-separated candidate list, candidate values and a device number. The index of
            // the device's value among the candidate values selects the candidate. Returns 1.0
            // when the node is missing or no candidate matches.
            double ret = 1.0;
            double retOrg = 1.0;
            GlobalVariableSet gvs = GlobalVariableSet.Instance;
            string deviceSeries = gvs.GetValue(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries) as string;
            string deviceMotorCls = gvs.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;

            // The setting node is looked up for the global series and motor class, with the extra
            // argument "3".
            XmlNode precisionNode = ParameterSettingWindow.GetParameterNode(deviceSeries, deviceMotorCls, COMMAND_UNIT, null, null, "3");
            if (precisionNode == null)
            {
                return retOrg;
            }
            // 候補
            string candi = LanguageXmlSettings.getTranslatedValue(precisionNode.Attributes[CANDIDATE]);
            List<double> candiList = null;
            // Example: candidates "1|0.1|0.01" become the list 1, 0.1, 0.01, and index 2 then
            // selects 0.01.
            StringManipulations.ToDoubleValueList(candi, out candiList, '|');
            // 候補値
            string candiValue = LanguageXmlSettings.getTranslatedValue(precisionNode.Attributes[CANDIDATE_VALUE]);
            // No.
            string devAdd = LanguageXmlSettings.getTranslatedValue(precisionNode.Attributes[DEVICE_NO]);
            // 3 is passed on as both range arguments of ResolutValue when the device value is
            // read.
            int index = GetCandidateIndexFromDevice(devAdd, candiValue, 3);

            // An index outside the candidate list, including -1, keeps the 1.0 default.
            if (0 <= index && index < candiList.Count)
            {
                ret = candiList[index];
            }
            return ret;
        }

        /// <summary>
        /// プログラムデータ値取得
        /// </summary>
        private List<CompareDataSet.ProgramDataGridItem> getProgramDeviceValue()
        {
            // Reads PROGRAM_MAX_ROW rows from the device, two per USB call. Each command becomes a
            // compare row through the parent's EncodeProgramCommand, using definitions loaded from
            // the edit-program settings and the standard program file. Rows that do not encode are
            // skipped, and the rest get consecutive command addresses. A USB error shows a message
            // and returns the rows read so far.
            List<Usb.Usb.ProgramCommand> commands = new List<Usb.Usb.ProgramCommand>();
            List<CompareDataSet.ProgramDataGridItem> itemList = new List<CompareDataSet.ProgramDataGridItem>();

            /* Get program data prog. */
            ProgressReportWindow progress = new ProgressReportWindow(
                0,
                PROGRAM_MAX_ROW,
                this,
                Visibility.Visible);
            progress.Value = 0;
            progress.ProgressMessagge = LanguageXmlSettings.getValue("compareVPHReceiveProgramData");
            progress.Show();

            try
            {
                usb = Usb.Usb.GetUsbObjet();
                //対象となるDataSetを取得
                ProgramSettingWindow prntWin = (this.parentWindow as ProgramSettingWindow);
                // A fresh data set receives the command definitions and the standard program that
                // EncodeProgramCommand needs.
                ProgramSettingDataSet prgDs = new ProgramSettingDataSet();

                string dataVersion = GlobalVariableSet.getDataVersion();
                string path = Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(dataVersion)
                    , ResourceUtility.GetFileName(
                        ResourceUtility.FileName.Setting,
                        currentDeviceSeries,
                        ResourceUtility.FUNCTION_AUTO,
                        ResourceUtility.FileType.GUI_EditProgram,
                        ResourceUtility.MOTORCLS_ALL));
                prntWin.readSettingFile(path, prgDs);

                path = Path.Combine(
                    GlobalVariableSet.getMergedSTDRelativePath(dataVersion), 
                    ResourceUtility.GetFileName(
                        ResourceUtility.FileName.Setting,
                        currentDeviceSeries,
                        ResourceUtility.FUNCTION_AUTO,
                        ResourceUtility.FileType.STD_Program,
                        ResourceUtility.MOTORCLS_ALL));
                OpenProgramFile(path, prgDs);

                int commandAddress = 0;
                for (int i = 0; i < PROGRAM_MAX_ROW; i += 2)
                {
                    // Each call reads two commands starting at 2000 + i × 10, so pairs start at
                    // 2000, 2020, 2040 and so on. commands[0] is row i and commands[1] is row i +
                    // 1.
                    commands = usb.readProgramCode(2000 + i * 10);
                    CompareDataSet.ProgramDataGridItem command1 = new CompareDataSet.ProgramDataGridItem();
                    CompareDataSet.ProgramDataGridItem command2 = new CompareDataSet.ProgramDataGridItem();

                    // EncodeProgramCommand runs twice per command, once to test for null and once
                    // to get the row that CopyFrom copies.
                    if (prntWin.EncodeProgramCommand(i, commands[0], prgDs, true) != null)
                    {
                        command1.CopyFrom(prntWin.EncodeProgramCommand(i, commands[0], prgDs, true), false);
                        command1.CommandAddress = commandAddress;
                        itemList.Add(command1);
                        // commandAddress counts encoded rows only, so it equals the row number
                        // only while no earlier row was skipped.
                        commandAddress++;
                    }

                    if (prntWin.EncodeProgramCommand(i + 1, commands[1], prgDs, true) != null)
                    {
                        command2.CopyFrom(prntWin.EncodeProgramCommand(i + 1, commands[1], prgDs, true), false);
                        command2.CommandAddress = commandAddress;
                        itemList.Add(command2);
                        commandAddress++;
                    }

                    // Two rows per iteration, so the bar reaches PROGRAM_MAX_ROW after the last
                    // pair.
                    progress.Value += 2;
                }

                prgDs.IsDirty = false;
            }
            catch (UsbException)
            {
                MessageBox.Show(ERROR_DIALOG_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                progress.Close();
            }

            return itemList;
        }

        /// <summary>
        /// 比較ファイル値取得
        /// </summary>
        private CompareDataSet getFileValue(string comparedFilePath)
        {
            // Loads a compare file for the parent's kind into a new CompareDataSet. Program files
            // open through a temporary program window and are scaled to the parent's resolutions.
            // Parameter files open through a temporary parameter window. Indirect files open
            // through a temporary indirect-data window. Returns null when opening fails, or after
            // an error message on any exception.
            CompareDataSet ret = new CompareDataSet();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // The file is parsed as XML first, so a non-XML file reaches the catch before any
                // temporary window is created.
                xmlDoc.Load(comparedFilePath);
                XmlNodeList parameterNodes;
                if (this.parentWindow is ProgramSettingWindow)
                {
                    //親に設定されたデータ構造体を取得
                    ProgramSettingWindow prntWin = (this.parentWindow as ProgramSettingWindow);

                    //比較対象の現在の分解能を保存
                    double orgCommandUnit = prntWin.CommandUnit;
                    // The parent's resolutions are the units to which the file's direct arguments
                    // are converted.
                    double orgMasterCommandUnit = prntWin.MasterCommandUnit;

                    // ファイルの比較ではprgTrgSettingUnitIndex_は再設定する

                    bool isSucceed = true;
                    ProgramSettingDataSet comPrgDs = new ProgramSettingDataSet();
                    // A separate program window, closed at the end of this branch, loads the file
                    // instead of the parent window.
                    ProgramSettingWindow comPrgWin = new ProgramSettingWindow();

                    string dataVersion = GlobalVariableSet.getDataVersion();
                    string path = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(dataVersion);

                    string filePath = Path.Combine(path,
                        ResourceUtility.GetFileName(
                            ResourceUtility.FileName.Setting,
                            currentDeviceSeries,
                            ResourceUtility.FUNCTION_AUTO,
                            ResourceUtility.FileType.GUI_EditProgram,
                            ResourceUtility.MOTORCLS_ALL));
                    bool ret2 = comPrgWin.readSettingFile(filePath, comPrgDs);

                    // The chosen file is set on the temporary window before one of the open calls
                    // below reads it.
                    comPrgWin.SetFile(comparedFilePath);

                    path = GlobalVariableSet.getMergedSTDRelativePath(dataVersion);
                    path = Path.Combine(path,
                            ResourceUtility.GetFileName(
                            ResourceUtility.FileName.Setting,
                            currentDeviceSeries,
                            ResourceUtility.FUNCTION_AUTO,
                            ResourceUtility.FileType.STD_Program,
                            ResourceUtility.MOTORCLS_ALL));

                    // The standard program file opens through OpenDefaultFile; any other file
                    // opens through OpenProgramFile.
                    if (comparedFilePath == path)
                    {
                        if (!comPrgWin.OpenDefaultFile(comPrgDs, true))
                        {
                            isSucceed = false;
                        }
                    }
                    else
                    {
                        if (!comPrgWin.OpenProgramFile(comPrgDs, true))
                        {
                            isSucceed = false;
                        }
                    }

                    if (isSucceed)
                    {
                        // 比較対象のプログラム単位を再設定する。
                        prgTrgSettingUnitIndex_ = comPrgWin.OrgSettingUnit;
                        // On success the fields used by the program merge and the device rescaling
                        // take the file's unit index and resolutions.
                        commandUnit = comPrgWin.CommandUnit;
                        masterCommandUnit = comPrgWin.MasterCommandUnit;

                        // Built from the file's items and command list, in the same way
                        // SetCompareDataGrid builds the source from the parent.
                        ret = new CompareDataSet(comPrgDs.DataGridItemList, comPrgDs.DataGridCommandList);

                        for (int i = 0; i < ret.ProgramDataGridItemList.Count; i++)
                        {
                            string cmd = ret.ProgramDataGridItemList[i].Name;
                            string explanation = ret.ProgramDataGridItemList[i].Explanation;

                            List<string> valueList = new List<string>();
                            // Each direct argument is converted from its own precision to the
                            // parent's resolutions and stored as the row's compare arguments.
                            // valueList must hold at least nine entries, since indexes 0 to 8 are
                            // read below.
                            valueList = ConvertCmpValueToCompareOrgValue(ret.ProgramDataGridItemList[i],
                                                orgCommandUnit, orgMasterCommandUnit);

                            ret.ProgramDataGridItemList[i].CompareCommand = cmd;
                            ret.ProgramDataGridItemList[i].CompareArg0 = valueList[0];
                            ret.ProgramDataGridItemList[i].CompareArg1 = valueList[1];
                            ret.ProgramDataGridItemList[i].CompareArg2 = valueList[2];
                            ret.ProgramDataGridItemList[i].CompareArg3 = valueList[3];
                            ret.ProgramDataGridItemList[i].CompareArg4 = valueList[4];
                            ret.ProgramDataGridItemList[i].CompareArg5 = valueList[5];
                            ret.ProgramDataGridItemList[i].CompareArg6 = valueList[6];
                            ret.ProgramDataGridItemList[i].CompareArg7 = valueList[7];
                            ret.ProgramDataGridItemList[i].CompareArg8 = valueList[8];
                            ret.ProgramDataGridItemList[i].CompareComment = explanation;
                        }
                    }
                    else
                    {
                        ret = null;
                    }

                    comPrgWin.ResetIsDirty();
                    comPrgWin.Close();
                }
                else if (this.parentWindow is ParameterSettingWindow)
                {
                    // Parent's current resolutions: the COMMAND_UNIT item with StartPos 3, the
                    // MASTER_COMMAND_UNIT item and the RANGE_PRECISION item. A missing item keeps
                    // 1.0; an unparseable value becomes 0. These locals hide the fields of the
                    // same names.
                    double commandUnit = 1.0;
                    double masterCommandUnit = 1.0;
                    double rangePrecision = 1.0;

                    foreach (ParameterSettingDataSet.DataGridItem item in ((this.parentWindow as ParameterSettingWindow).GetDataSet() as ParameterSettingDataSet).DataGridItemList)
                    {
                        if (item.ParameterNo == COMMAND_UNIT && item.StartPos == 3)
                        {
                            double.TryParse(item.Value, out commandUnit);
                        }

                        if (item.ParameterNo == MASTER_COMMAND_UNIT)
                        {
                            double.TryParse(item.Value, out masterCommandUnit);
                        }

                        if (item.ParameterNo == RANGE_PRECISION)
                        {
                            double.TryParse(item.Value, out rangePrecision);
                        }
                        
                    }                   

                    // Version taken from the software_info node. Any failure, such as a missing
                    // node or attribute, keeps the default string.
                    string fileVersion = "0.0.0.0";
                    try
                    {
                        fileVersion = LanguageXmlSettings.getTranslatedValue(xmlDoc.SelectSingleNode("parameters/software_info").Attributes["version"]);
                    }
                    catch { }

                    //対象XMLノード群を取得する。
                    parameterNodes = xmlDoc.GetElementsByTagName("parameter");

                    // A temporary parameter window created with the same connection parses the
                    // parameter nodes. A false result from SetNodeListToDataSet makes the whole
                    // result null.
                    ParameterSettingWindow Psw = new ParameterSettingWindow(connection_, false, false, false, false, false);
                    Psw.SetFile(comparedFilePath);
                    if (Psw.SetNodeListToDataSet(parameterNodes, fileVersion, true))
                    {
                        ParameterSettingDataSet fileParamData = (Psw.GetDataSet() as ParameterSettingDataSet);
                        foreach (ParameterSettingDataSet.DataGridItem item in fileParamData.DataGridItemList)
                        {
                            CompareDataSet.ParameterDataGridItem cItem = new CompareDataSet.ParameterDataGridItem();
                            // The handler is attached while cItem's fields are assigned, so
                            // errParameterNo can only come from this item.
                            cItem.InputOutOfValue += OutOfValueChangedHandler;

                            cItem.ParameterNo = item.ParameterNo;
                            cItem.DeviceNo = item.DeviceNo;
                            cItem.Name = item.Name;
                            cItem.Candidate = item.Candidate;
                            cItem.CandidateValue = item.CandidateValue;
                            cItem.Unit = item.Unit;
                            cItem.RefUnit = item.RefUnit;
                            cItem.RefPrecision = item.RefPrecision;
                            cItem.OrgMinValue = item.OrgMinValue;
                            cItem.MinValue = item.MinValue;
                            cItem.OrgMaxValue = item.OrgMaxValue;
                            cItem.MaxValue = item.MaxValue;
                            cItem.OrgValue = item.OrgValue;
                            cItem.SignalType = item.SignalType;
                            cItem.SignalLogicBoundary = item.SignalLogicBoundary;
                            cItem.Precision = item.Precision;
                            cItem.Value = item.Value;
                            cItem.ValueType = item.ValueType;

                            // On a range error the file value is shown as a whole number of
                            // precision steps in parentheses, and the item is flagged as a target
                            // error.
                            if (!string.IsNullOrEmpty(errParameterNo))
                            {
                                string val = item.Value;
                                if (!string.IsNullOrEmpty(item.RefPrecision))
                                {
                                    double orgValue = double.Parse(item.Value);
                                    double precision = double.Parse(item.Precision);
                                    val = Math.Round((orgValue / precision)).ToString();
                                }
                                //表示値にエラー表示
                                cItem.CompareValue = "(" + val + ")";

                                cItem.IsTrgError = true;

                                errParameterNo = "";
                            }
                            else if (string.IsNullOrEmpty(item.Candidate))
                            {
                                //候補がないとき
                                if (string.IsNullOrEmpty(item.RefPrecision))
                                {
                                    //分解能がないとき
                                    cItem.CompareValue = item.Value;
                                    // Items of value type hex are shown through hexFormatString.
                                    if (item.ValueType == "hex")
                                    {
                                        cItem.CompareValue = item.hexFormatString(cItem.CompareValue);
                                    }
                                }
                                else
                                {
                                    // A value with a precision reference is turned into steps and
                                    // multiplied by the parent's matching resolution. Example: 1.5
                                    // at precision 0.1 gives 15 steps, shown as 0.15 with a
                                    // setting unit of 0.01. Any other reference leaves
                                    // CompareValue unset.
                                    double orgValue = double.Parse(item.Value);
                                    double precision = double.Parse(item.Precision);
                                    double val = Math.Round((orgValue / precision));
                                    if (item.RefPrecision == SETTING_UNIT)
                                    {
                                        cItem.CompareValue = (val*commandUnit).ToString();
                                    }
                                    else if (item.RefPrecision == MASTER_COMMAND_UNIT)
                                    {
                                        cItem.CompareValue = (val * masterCommandUnit).ToString();
                                    }
                                    else if (item.RefPrecision == RANGE_PRECISION)
                                    {
                                        cItem.CompareValue = (val * rangePrecision).ToString();
                                    }
                                }
                            }
                            else
                            {
                                // Candidate items keep their value text as compare value.
                                cItem.CompareValue = item.Value;
                            }

                            cItem.Hidden = item.Hidden;
                            cItem.InitValue = item.InitValue;
                            cItem.StartPos = item.StartPos;
                            cItem.EndPos = item.EndPos;
                            cItem.Group = item.Group;
                            cItem.Reflection = item.Reflection;

                            // Detached before the item joins the result, so later changes to it do
                            // not report into errParameterNo.
                            cItem.InputOutOfValue -= OutOfValueChangedHandler;
                            ret.ParamDataGridItemList.Add(cItem);
                        }
                    }
                    else
                    {
                        ret = null;
                    }
                    (Psw.GetDataSet() as ParameterSettingDataSet).IsDirty = false;
                    Psw.Close();

                }
                else
                {
                    double commandUnit = 1.0;
                    // Indirect branch. The parent's first row precision is the resolution applied
                    // to every file value, so the parent must have at least one row.
                    double.TryParse((((this.parentWindow as IndirectDataSettingWindow).GetDataSet() as IndirectDataSettingDataSet).DataGridItemList[0]).Precision, out commandUnit);

                    IndirectDataSettingWindow Idsw = new IndirectDataSettingWindow();
                    Idsw.SetFile(comparedFilePath);

                    // The temporary indirect window opens the file; false is passed to
                    // OpenFileByCompareWindow.
                    bool isSucceed = Idsw.OpenFileByCompareWindow(false);

                    if (isSucceed)
                    {
                        // The indirectData field is replaced by the file's data here; the next
                        // SetCompareDataGrid call restores it from the parent.
                        indirectData = Idsw.GetDataSet() as IndirectDataSettingDataSet;
                        indirectData.IsDirty = false;
                    }

                    if (isSucceed)
                    {
                        foreach (IndirectDataSettingDataSet.DataGridItem item in indirectData.DataGridItemList)
                        {
                            CompareDataSet.IndirectDataGridItem cItem = new CompareDataSet.IndirectDataGridItem();
                            cItem.InputOutOfValue += OutOfValueChangedHandler;

                            cItem.ParameterNo = item.ParameterNo;
                            cItem.DeviceNo = item.DeviceNo;
                            cItem.Name = item.Name;
                            cItem.UnitCandidate = item.UnitCandidate;
                            cItem.UnitCandidateValue = item.UnitCandidateValue;
                            cItem.SetUnit(item.Unit);
                            cItem.RefUnit = item.RefUnit;
                            cItem.Precision = item.Precision;
                            cItem.RefPrecision = item.RefPrecision;
                            cItem.Candidate = item.Candidate;
                            cItem.InitValue = item.InitValue;
                            cItem.MinValue = item.MinValue;
                            cItem.MaxValue = item.MaxValue;
                            cItem.Value = item.Value;

                            // Each file value becomes whole steps of its own precision, times the
                            // parent's resolution. Example: 2.5 at 0.5 gives 5 steps, shown as 0.5
                            // with a parent resolution of 0.1.
                            double orgValue = double.Parse(item.Value);
                            double precision = double.Parse(item.Precision);
                            double val = Math.Round((orgValue / precision));

                            if (string.IsNullOrEmpty(errParameterNo))
                            {
                                cItem.CompareValue = (val * commandUnit).ToString();
                                cItem.ErrorFontCollor = Brushes.Black;
                            }
                            else
                            {
                                // On a range error, Value shows the step count in parentheses and
                                // red, while CompareValue keeps the file text.
                                cItem.IsInputDataCheck = false;
                                cItem.Value = "(" + val.ToString() + ")";
                                cItem.CompareValue = item.Value;
                                cItem.ErrorFontCollor = Brushes.Red;
                                errParameterNo = "";
                                cItem.IsInputDataCheck = true;
                            }
                            cItem.Comment = item.Comment;

                            cItem.InputOutOfValue -= OutOfValueChangedHandler;
                            ret.IndirectDataGridItemList.Add(cItem);
                        }
                    }
                    else
                    {
                        ret = null;
                    }
                    Idsw.Close();
                }
            }
            catch
            {
                MessageBox.Show(LanguageXmlSettings.getValue("commonDialogErrorReadXml"), DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Builds one display string per argument of a program row. An EmptyArgument gives an empty
        /// string. Selectable, non-direct and non-numeric arguments keep their text. A numeric
        /// direct argument tied to SETTING_UNIT or MASTER_SETTING_UNIT becomes steps of its
        /// precision times refPre or refMasterPre. Example: 2.5 at precision 0.01 is 250 steps;
        /// with refPre 0.1 it becomes 25.
        /// </summary>
        private List<string> ConvertCmpValueToCompareOrgValue(CompareDataSet.ProgramDataGridItem item,
            double refPre, double refMasterPre)
        {
            List<string> rt = new List<string>();
            double tmpVal = 0;
            double dVal = 0;
            // コマンドを比較対象の分解能に計算して再設定
            for (int i = 0; i < item.Arguments.Count; ++i)
            {
                // No unitのとき
                if (item.Arguments[i] is ProgramSettingDataSet.EmptyArgument)
                {
                    // A blank keeps the list aligned with Arguments, so index k still belongs to
                    // argument k.
                    rt.Add(BLANK);
                    continue;
                }
                //Selectableの時の処理
                if (item.Arguments[i] is ProgramSettingDataSet.SelectableArgument)
                {
                    rt.Add(item.Arguments[i].Value);
                    continue;
                }
                //direct指令の時のみ処理
                if (item.Arguments[i].ValueType != "direct")
                {
                    rt.Add(item.Arguments[i].Value);
                    continue;
                }
                if (double.TryParse(item.Arguments[i].Value, out dVal))
                {
                    dVal = double.Parse(item.Arguments[i].Value);
                    tmpVal = Math.Round(dVal / (double)item.Arguments[i].Precision);
                    if (item.Arguments[i].UnitRef == SETTING_UNIT)
                    {
                        //対象ファイルの分解能
                        rt.Add((tmpVal * refPre).ToString());
                    }
                    else if (item.Arguments[i].UnitRef == MASTER_SETTING_UNIT)
                    {
                        rt.Add((tmpVal * refMasterPre).ToString());
                    }
                    else
                    {
                        // A numeric direct argument tied to neither unit keeps its text unchanged.
                        rt.Add(item.Arguments[i].Value);
                    }
                }
                else
                {
                    //数値変換できない指令はそのまま
                    rt.Add(item.Arguments[i].Value);
                }

            }
            return rt;
        }

        /// <summary>
        /// パラメータの比較
        /// </summary>
        /// <param name="targetDataList"></param>
        /// <param name="target"></param>
        private List<CompareDataSet.ParameterDataGridItem> comparedWithData(List<CompareDataSet.ParameterDataGridItem> targetDataList, CompareTargets target)
        {
            //デバイスNo順にしてあるので
            List<CompareDataSet.ParameterDataGridItem> ret = new List<CompareDataSet.ParameterDataGridItem>();

            // Parameter merge. Both lists are filtered, then walked together in order of the
            // number after the first character of ParameterNo. Equal numbers whose OrgValue
            // differs add the source row with both values. A lower source number adds a
            // source-only row; a lower target number adds a target-only row and moves on. Both
            // lists must already be sorted by that number.
            List<CompareDataSet.ParameterDataGridItem> comAry = compareDataSet.CompareParamDataListCopy(compareDataSet.ParamDataGridItemList);

            // Filtering removes items from the caller's target list itself, not from a copy.
            RemoveNotCompareData(comAry, targetDataList, target);

            if (targetDataList.Count > 0)
            {
                // retry is the index of the first target item not yet consumed; each inner loop
                // starts there.
                int retry = 0;
                //以下DataGrid用の成形を行なう
                for (int i = 0; i < comAry.Count; i++)
                {
                    bool matched = false;
                    for (int n = retry; n < targetDataList.Count; n++)
                    {
                        // Example: P012 and P12 both give 12 and are paired. A number that does
                        // not parse counts as 0.
                        String paraA = comAry[i].ParameterNo.Substring(1);
                        String paraB = targetDataList[n].ParameterNo.Substring(1);
                        int iParaA = 0;
                        int iParaB = 0;

                        int.TryParse(paraA, out iParaA);
                        int.TryParse(paraB, out iParaB);

                        if (iParaA == iParaB)
                        {
                            // OrgValue is truncated to int before comparing, so 1.4 and 1.9 count
                            // as equal.
                            int targetVal = (int)comAry[i].OrgValue;
                            int srcVal = (int)targetDataList[n].OrgValue;
                            if (targetVal != srcVal)
                            {
                                // The source row object itself is added, its display fields are
                                // overwritten, and the target's error flag is copied onto it.
                                ret.Add(comAry[i]);
                                ret[ret.Count - 1].OriginalValue = GetParameterDisplayValue(comAry[i]);
                                ret[ret.Count - 1].CompareValue = GetParameterDisplayValue(targetDataList[n]);
                                ret[ret.Count - 1].IsTrgError = targetDataList[n].IsTrgError;
                            }
                            // Equal numbers consume the target item whether or not the values
                            // differed.
                            matched = true;
                            retry++;
                            break;
                        }
                        else if (iParaA < iParaB)
                        {
                            // A source-only row does not advance retry, so the same target item is
                            // compared again with the next source row.
                            ret.Add(comAry[i]);
                            int retIndex = ret.Count - 1;
                            ret[retIndex].OriginalValue = GetParameterDisplayValue(comAry[i]);
                            ret[retIndex].CompareValue = string.Empty;
                            matched = true;
                            break;
                        }
                        else if (iParaA > iParaB)
                        {
                            // Target-only rows do not leave the inner loop, so several can be
                            // added before the current source row is placed.
                            ret.Add(targetDataList[n]);
                            //最後の要素
                            ret[ret.Count - 1].OriginalValue = string.Empty;
                            ret[ret.Count - 1].CompareValue = GetParameterDisplayValue(targetDataList[n]);
                            ret[ret.Count - 1].IsTrgError = targetDataList[n].IsTrgError;

                            retry++;
                        }
                    }
                    // Once every target item has been used, a source row that the merge did not
                    // place is added here with an empty compare value.
                    if (retry >= targetDataList.Count)
                    {
                        // matched is false only when the inner loop ran out of target items
                        // without placing this source row.
                        if (!matched)
                        {
                            ret.Add(comAry[i]);
                            string val = "";
                            ret[ret.Count - 1].CompareValue = val;
                        }
                    }
                }
                // Target items left after the last source row are added as target-only rows.
                for (int n = retry; n < targetDataList.Count; n++)
                {
                    // Target items left after the last source row are added with an empty original
                    // value.
                    ret.Add(targetDataList[n]);
                    ret[ret.Count - 1].OriginalValue = string.Empty;
                    ret[ret.Count - 1].CompareValue = GetParameterDisplayValue(targetDataList[n]);
                    ret[ret.Count - 1].IsTrgError = targetDataList[n].IsTrgError;
                }
            }
            return ret;
        }

        /// <summary>
        /// ソースとターゲット関係なく、コンペア設定でフィルターでかける
        /// </summary>
        /// <param name="srcItemList"></param>
        /// <param name="trgItemList"></param>
        /// <param name="target"></param>
        private void RemoveNotCompareData(List<CompareDataSet.ParameterDataGridItem> srcItemList, List<CompareDataSet.ParameterDataGridItem> trgItemList, CompareTargets target)
        {
            // Both lists are filtered with each item's IsComparison rule for the current motor
            // class. For an initial-value compare with a special source motor, the target is
            // filtered as INIT_SPECIAL_MOTOR. For a file compare, the motor number is dropped
            // unless both sides are special motors. A null or empty target list leaves both lists
            // unchanged.
            if (trgItemList == null || trgItemList.Count <= 0) return;

            string srcMotorCls = global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            // Motor numbers come from each side's own P000 item, so a side without one passes an
            // empty number.
            string srcMotorNo = GetMotorNo(srcItemList);
            string trgMotorNo = GetMotorNo(trgItemList);

            // 初期とモータ番号＝特別モータ番号ならば、対象側にモータ番号、ファイルとモータ番号＝対象側にモータ番号
            if (target == CompareTargets.Initial && CompareDataSet.ParameterDataGridItem.IsSpecialMotor(srcMotorNo))
            {
                trgMotorNo = CompareDataSet.ParameterDataGridItem.INIT_SPECIAL_MOTOR;                
            }else if (target == CompareTargets.File)
            {
                if (!CompareDataSet.ParameterDataGridItem.IsSpecialMotor(srcMotorNo) || !CompareDataSet.ParameterDataGridItem.IsSpecialMotor(trgMotorNo))
                {
                    // どちらかが特別モータでなければ、モータ番号を条件にしない
                    srcMotorNo = string.Empty;
                    trgMotorNo = string.Empty;
                }
            }

            // コンペア設定でパラメータリストをフィルタリングする
            RemoveNotCompareData(srcItemList, srcMotorCls, srcMotorNo);
            RemoveNotCompareData(trgItemList, srcMotorCls, trgMotorNo);
        }

        private void RemoveNotCompareData(List<CompareDataSet.ParameterDataGridItem> paramItemList, string motorClassification, string motorNo) 
        {
            // Removes, in place, every item whose IsComparison returns false for the given class
            // and number.
            paramItemList.RemoveAll(
                cpi => cpi.IsComparison(motorClassification, motorNo) == false);
        }

        private string GetMotorNo(List<CompareDataSet.ParameterDataGridItem> paramItemList)
        {
            string rtn = string.Empty;
            // Motor number is the Value of the P000 item, or empty when there is none.
            CompareDataSet.ParameterDataGridItem cpi = paramItemList.Find(i => i.ParameterNo == "P000");

            if (cpi != null)
                rtn = cpi.Value;

            return rtn;

        }

        /// <summary>
        /// 比較結果から整形して、表示用文字列を返す
        /// </summary>
        /// <param name="cmpPrmItem"></param>
        /// <returns></returns>
        private string GetParameterDisplayValue(CompareDataSet.ParameterDataGridItem cmpPrmItem)
        {
            // 通常は値をそのままもっていく
            // エラーの場合のみ特殊加工を行う
            string dspVal = cmpPrmItem.Value;

            // Either error flag replaces the display with OrgValue in parentheses, for example
            // (1500). A null Value with no error gives an empty string.
            if(cmpPrmItem.IsSrcError){
                dspVal = string.Format("({0})", cmpPrmItem.OrgValue);
            }
            if(cmpPrmItem.IsTrgError){
                dspVal = string.Format("({0})", cmpPrmItem.OrgValue);
            }

            if (dspVal == null)
                dspVal = string.Empty;

            return dspVal;
        }

        /// <summary>
        /// プログラムの比較
        /// </summary>
        /// <param name="targetDataList"></param>
        /// <param name="trgUnitIndex"></param>
        private List<CompareDataSet.ProgramDataGridItem> comparedWithData(List<CompareDataSet.ProgramDataGridItem> targetDataList, int trgUnitIndex)
        {
            // Program merge by command address, walked like the parameter merge. For equal
            // addresses, a different command name adds the source row with the target command;
            // otherwise the first differing argument adds it. An added row then gets all eight
            // target arguments, headers, fonts and comment. One-sided rows have the other side
            // blanked, and NOP rows are not added one-sided at the end.
            List<CompareDataSet.ProgramDataGridItem> ret =
                new List<CompareDataSet.ProgramDataGridItem>();
            List<CompareDataSet.ProgramDataGridItem> comAry =
                compareDataSet.CompareProgramDataListCopy(compareDataSet.ProgramDataGridItemList);

            // An empty target list returns no rows at all, even when the source has commands.
            if (targetDataList.Count > 0)
            {
                int retry = 0;
                //以下DataGrid用の成形を行なう
                for (int i = 0; i < comAry.Count; i++)
                {
                    bool isComDifference = false;
                    bool isEquals = false;

                    for (int n = retry; n < targetDataList.Count; n++)
                    {
                        int srcAdd = comAry[i].CommandAddress;
                        int trgAdd = targetDataList[n].CommandAddress;

                        // The target side is read from its Compare* fields, while the source side
                        // is read from Name and the argument values.
                        if (srcAdd == trgAdd)
                        {
                            //コマンド名
                            if (!comAry[i].Name.Equals(targetDataList[n].CompareCommand))
                            {
                                ret.Add(comAry[i]);
                                string trgCommand = targetDataList[n].CompareCommand;
                                ret[ret.Count - 1].CompareCommand = trgCommand;

                                isComDifference = true;
                            }

                            // Numeric comparison makes 1.0 and 1 equal. When either side does not
                            // parse, the text is compared, so an empty argument against 0 counts
                            // as different.
                            double[] srcArg = new double[9];
                            double[] trgArg = new double[9];
                            //数値比較のため変換を行なう
                            #region Arg0
                            if(double.TryParse(comAry[i].Arg0.Value, out srcArg[0])
                                && double.TryParse(targetDataList[n].CompareArg0, out trgArg[0]))
                            {
                                // !isComDifference keeps a row from being added twice: only the
                                // first difference adds it, and that difference's font is copied
                                // onto the source argument.
                                if (srcArg[0] != trgArg[0] && !isComDifference)
                                {
                                    comAry[i].Arg0.FontCollor = targetDataList[n].Arg0.FontCollor;
                                    comAry[i].Arg0.FontSize = targetDataList[n].Arg0.FontSize;

                                    ret.Add(comAry[i]);

                                    isComDifference = true;
                                }
                            }
                            else if (!comAry[i].Arg0.Value.Equals(targetDataList[n].CompareArg0)
                                && !isComDifference)
                            {
                                comAry[i].Arg0.FontCollor = targetDataList[n].Arg0.FontCollor;
                                comAry[i].Arg0.FontSize = targetDataList[n].Arg0.FontSize;

                                ret.Add(comAry[i]);

                                isComDifference = true;
                            }
                            #endregion Arg0

                            #region Arg1
                            if (double.TryParse(comAry[i].Arg1.Value, out srcArg[1])
                                && double.TryParse(targetDataList[n].CompareArg1, out trgArg[1]))
                            {
                                if (srcArg[1] != trgArg[1] && !isComDifference)
                                {
                                    comAry[i].Arg1.FontCollor = targetDataList[n].Arg1.FontCollor;
                                    comAry[i].Arg1.FontSize = targetDataList[n].Arg1.FontSize;

                                    ret.Add(comAry[i]);

                                    isComDifference = true;
                                }
                            }
                            else if (!comAry[i].Arg1.Value.Equals(targetDataList[n].CompareArg1)
                                && !isComDifference)
                            {
                                comAry[i].Arg1.FontCollor = targetDataList[n].Arg1.FontCollor;
                                comAry[i].Arg1.FontSize = targetDataList[n].Arg1.FontSize;

                                ret.Add(comAry[i]);

                                isComDifference = true;
                            }
                            #endregion Arg1

                            #region Arg2
                            if (double.TryParse(comAry[i].Arg2.Value, out srcArg[2])
                                && double.TryParse(targetDataList[n].CompareArg2, out trgArg[2]))
                            {
                                if (srcArg[2] != trgArg[2] && !isComDifference)
                                {
                                    comAry[i].Arg2.FontCollor = targetDataList[n].Arg2.FontCollor;
                                    comAry[i].Arg2.FontSize = targetDataList[n].Arg2.FontSize;

                                    ret.Add(comAry[i]);

                                    isComDifference = true;
                                }
                            }
                            else if (!comAry[i].Arg2.Value.Equals(targetDataList[n].CompareArg2)
                                && !isComDifference)
                            {
                                comAry[i].Arg2.FontCollor = targetDataList[n].Arg2.FontCollor;
                                comAry[i].Arg2.FontSize = targetDataList[n].Arg2.FontSize;

                                ret.Add(comAry[i]);

                                isComDifference = true;
                            }
                            #endregion Arg2

                            #region Arg3
                            if (double.TryParse(comAry[i].Arg3.Value, out srcArg[3])
                                && double.TryParse(targetDataList[n].CompareArg3, out trgArg[3]))
                            {
                                if (srcArg[3] != trgArg[3] && !isComDifference)
                                {
                                    comAry[i].Arg3.FontCollor = targetDataList[n].Arg3.FontCollor;
                                    comAry[i].Arg3.FontSize = targetDataList[n].Arg3.FontSize;

                                    ret.Add(comAry[i]);

                                    isComDifference = true;
                                }
                            }
                            else if (!comAry[i].Arg3.Value.Equals(targetDataList[n].CompareArg3)
                                && !isComDifference)
                            {
                                comAry[i].Arg3.FontCollor = targetDataList[n].Arg3.FontCollor;
                                comAry[i].Arg3.FontSize = targetDataList[n].Arg3.FontSize;

                                ret.Add(comAry[i]);

                                isComDifference = true;
                            }
                            #endregion Arg3

                            #region Arg4
                            if (double.TryParse(comAry[i].Arg4.Value, out srcArg[4])
                                && double.TryParse(targetDataList[n].CompareArg4, out trgArg[4]))
                            {
                                if (srcArg[4] != trgArg[4] && !isComDifference)
                                {
                                    comAry[i].Arg4.FontCollor = targetDataList[n].Arg4.FontCollor;
                                    comAry[i].Arg4.FontSize = targetDataList[n].Arg4.FontSize;

                                    ret.Add(comAry[i]);

                                    isComDifference = true;
                                }
                            }
                            else if (!comAry[i].Arg4.Value.Equals(targetDataList[n].CompareArg4)
                                && !isComDifference)
                            {
                                comAry[i].Arg4.FontCollor = targetDataList[n].Arg4.FontCollor;
                                comAry[i].Arg4.FontSize = targetDataList[n].Arg4.FontSize;

                                ret.Add(comAry[i]);

                                isComDifference = true;
                            }
                            #endregion Arg4

                            #region Arg5
                            if (double.TryParse(comAry[i].Arg5.Value, out srcArg[5])
                                && double.TryParse(targetDataList[n].CompareArg5, out trgArg[5]))
                            {
                                if (srcArg[5] != trgArg[5] && !isComDifference)
                                {
                                    comAry[i].Arg5.FontCollor = targetDataList[n].Arg5.FontCollor;
                                    comAry[i].Arg5.FontSize = targetDataList[n].Arg5.FontSize;

                                    ret.Add(comAry[i]);

                                    isComDifference = true;
                                }
                            }
                            else if (!comAry[i].Arg5.Value.Equals(targetDataList[n].CompareArg5)
                                && !isComDifference)
                            {
                                comAry[i].Arg5.FontCollor = targetDataList[n].Arg5.FontCollor;
                                comAry[i].Arg5.FontSize = targetDataList[n].Arg5.FontSize;

                                ret.Add(comAry[i]);

                                isComDifference = true;
                            }
                            #endregion Arg5

                            #region Arg6
                            if (double.TryParse(comAry[i].Arg6.Value, out srcArg[6])
                                && double.TryParse(targetDataList[n].CompareArg6, out trgArg[6]))
                            {
                                if (srcArg[6] != trgArg[6] && !isComDifference)
                                {
                                    comAry[i].Arg6.FontCollor = targetDataList[n].Arg6.FontCollor;
                                    comAry[i].Arg6.FontSize = targetDataList[n].Arg6.FontSize;

                                    ret.Add(comAry[i]);

                                    isComDifference = true;
                                }
                            }
                            else if (!comAry[i].Arg6.Value.Equals(targetDataList[n].CompareArg6)
                                && !isComDifference)
                            {
                                comAry[i].Arg6.FontCollor = targetDataList[n].Arg6.FontCollor;
                                comAry[i].Arg6.FontSize = targetDataList[n].Arg6.FontSize;

                                ret.Add(comAry[i]);

                                isComDifference = true;
                            }
                            #endregion Arg6

                            #region Arg7
                            if (double.TryParse(comAry[i].Arg7.Value, out srcArg[7])
                                && double.TryParse(targetDataList[n].CompareArg7, out trgArg[7]))
                            {
                                if (srcArg[7] != trgArg[7] && !isComDifference)
                                {
                                    comAry[i].Arg7.FontCollor = targetDataList[n].Arg7.FontCollor;
                                    comAry[i].Arg7.FontSize = targetDataList[n].Arg7.FontSize;

                                    ret.Add(comAry[i]);

                                    isComDifference = true;
                                }
                            }
                            else if (!comAry[i].Arg7.Value.Equals(targetDataList[n].CompareArg7)
                                && !isComDifference)
                            {
                                comAry[i].Arg7.FontCollor = targetDataList[n].Arg7.FontCollor;
                                comAry[i].Arg7.FontSize = targetDataList[n].Arg7.FontSize;

                                ret.Add(comAry[i]);

                                isComDifference = true;
                            }
                            #endregion Arg7

                            // isEquals records that this address matched with no difference; the
                            // end-of-target handling below reads it.
                            if (!isComDifference)
                            {
                                isEquals = true;
                                
                            }
                            else
                            {
                                //2010項目から追加された9キーについて
                                for (int k = 0; k < 8; ++k)
                                {
                                    // Copies the target's argument value, its header for
                                    // trgUnitIndex, and its font into the last added row, which is
                                    // this source row.
                                    var arg = targetDataList[n].Arguments[k];
                                    var str = arg.Value;

                                    var header = arg.GetHeader(trgUnitIndex);
                                    switch (k) 
                                    {
                                        case 0:
                                            ret[ret.Count - 1].CompareArg0 = str;
                                            ret[ret.Count - 1].HeaderArg0 = header;
                                            ret[ret.Count - 1].ErrorFontCollorArg0 = targetDataList[n].Arg0.FontCollor;
                                            ret[ret.Count - 1].ErrorFontSizeArg0 = targetDataList[n].Arg0.FontSize;
                                            break;
                                        case 1:
                                            ret[ret.Count - 1].CompareArg1 = str;
                                            ret[ret.Count - 1].HeaderArg1 = header;
                                            ret[ret.Count - 1].ErrorFontCollorArg1 = targetDataList[n].Arg1.FontCollor;
                                            ret[ret.Count - 1].ErrorFontSizeArg1 = targetDataList[n].Arg1.FontSize;
                                            break;
                                        case 2:
                                            ret[ret.Count - 1].CompareArg2 = str;
                                            ret[ret.Count - 1].HeaderArg2 = header;
                                            ret[ret.Count - 1].ErrorFontCollorArg2 = targetDataList[n].Arg2.FontCollor;
                                            ret[ret.Count - 1].ErrorFontSizeArg2 = targetDataList[n].Arg2.FontSize;
                                            break;
                                        case 3:
                                            ret[ret.Count - 1].CompareArg3 = str;
                                            ret[ret.Count - 1].HeaderArg3 = header;
                                            ret[ret.Count - 1].ErrorFontCollorArg3 = targetDataList[n].Arg3.FontCollor;
                                            ret[ret.Count - 1].ErrorFontSizeArg3 = targetDataList[n].Arg3.FontSize;
                                            break;
                                        case 4:
                                            ret[ret.Count - 1].CompareArg4 = str;
                                            ret[ret.Count - 1].HeaderArg4 = header;
                                            ret[ret.Count - 1].ErrorFontCollorArg4 = targetDataList[n].Arg4.FontCollor;
                                            ret[ret.Count - 1].ErrorFontSizeArg4 = targetDataList[n].Arg4.FontSize;
                                            break;
                                        case 5:
                                            ret[ret.Count - 1].CompareArg5 = str;
                                            ret[ret.Count - 1].HeaderArg5 = header;
                                            ret[ret.Count - 1].ErrorFontCollorArg5 = targetDataList[n].Arg5.FontCollor;
                                            ret[ret.Count - 1].ErrorFontSizeArg5 = targetDataList[n].Arg5.FontSize;
                                            break;
                                        case 6:
                                            ret[ret.Count - 1].CompareArg6 = str;
                                            ret[ret.Count - 1].HeaderArg6 = header;
                                            ret[ret.Count - 1].ErrorFontCollorArg6 = targetDataList[n].Arg6.FontCollor;
                                            ret[ret.Count - 1].ErrorFontSizeArg6 = targetDataList[n].Arg6.FontSize;
                                            break;
                                        case 7:
                                            ret[ret.Count - 1].CompareArg7 = str;
                                            ret[ret.Count - 1].HeaderArg7 = header;
                                            ret[ret.Count - 1].ErrorFontCollorArg7 = targetDataList[n].Arg7.FontCollor;
                                            ret[ret.Count - 1].ErrorFontSizeArg7 = targetDataList[n].Arg7.FontSize;
                                            break;
                                        case 8:
                                            ret[ret.Count - 1].CompareArg8 = str;
                                            ret[ret.Count - 1].HeaderArg8 = header;
                                            ret[ret.Count - 1].ErrorFontCollorArg8 = targetDataList[n].Arg8.FontCollor;
                                            ret[ret.Count - 1].ErrorFontSizeArg8 = targetDataList[n].Arg8.FontSize;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                // Command font and comment come from the target row.
                                ret[ret.Count - 1].ErrorFontCollorCommand = targetDataList[n].FontCollor;
                                ret[ret.Count - 1].ErrorFontSizeCommand = targetDataList[n].FontSize;

                                string commen = targetDataList[n].Explanation;
                                ret[ret.Count - 1].CompareComment = commen;
                            }

                            // The target item is consumed whether or not a difference was found.
                            retry++;
                            break;
                        }
                        else if (srcAdd < trgAdd)
                        {
                            // Source-only row: its target columns are blanked and retry does not
                            // advance.
                            ret.Add(comAry[i]);

                            ret[ret.Count - 1].CompareCommand = BLANK;
                            ret[ret.Count - 1].CompareArg0 = BLANK;
                            ret[ret.Count - 1].CompareArg1 = BLANK;
                            ret[ret.Count - 1].CompareArg2 = BLANK;
                            ret[ret.Count - 1].CompareArg3 = BLANK;
                            ret[ret.Count - 1].CompareArg4 = BLANK;
                            ret[ret.Count - 1].CompareArg5 = BLANK;
                            ret[ret.Count - 1].CompareArg6 = BLANK;
                            ret[ret.Count - 1].CompareArg7 = BLANK;
                            ret[ret.Count - 1].CompareArg8 = BLANK;
                            ret[ret.Count - 1].CompareComment = BLANK;

                            break;
                        }
                        else if (srcAdd > trgAdd)
                        {
                            // Target-only row: the target object itself is added and its source
                            // fields are blanked. Its Compare* values and fonts are then read and
                            // assigned again.
                            ret.Add(targetDataList[n]);

                            ret[ret.Count - 1].Name = BLANK;
                            ret[ret.Count - 1].Arg0.Value = BLANK;
                            ret[ret.Count - 1].Arg1.Value = BLANK;
                            ret[ret.Count - 1].Arg2.Value = BLANK;
                            ret[ret.Count - 1].Arg3.Value = BLANK;
                            ret[ret.Count - 1].Arg4.Value = BLANK;
                            ret[ret.Count - 1].Arg5.Value = BLANK;
                            ret[ret.Count - 1].Arg6.Value = BLANK;
                            ret[ret.Count - 1].Arg7.Value = BLANK;
                            ret[ret.Count - 1].Arg8.Value = BLANK;
                            ret[ret.Count - 1].Explanation = BLANK;

                            string cmd = targetDataList[n].CompareCommand;
                            string arg0 = targetDataList[n].CompareArg0;
                            Brush arg0FontCol = targetDataList[n].Arg0.FontCollor;
                            double arg0Size = targetDataList[n].Arg0.FontSize;
                            string arg1 = targetDataList[n].CompareArg1;
                            Brush arg1FontCol = targetDataList[n].Arg1.FontCollor;
                            double arg1Size = targetDataList[n].Arg1.FontSize;
                            string arg2 = targetDataList[n].CompareArg2;
                            Brush arg2FontCol = targetDataList[n].Arg2.FontCollor;
                            double arg2Size = targetDataList[n].Arg2.FontSize;
                            string arg3 = targetDataList[n].CompareArg3;
                            Brush arg3FontCol = targetDataList[n].Arg3.FontCollor;
                            double arg3Size = targetDataList[n].Arg3.FontSize;
                            string arg4 = targetDataList[n].CompareArg4;
                            Brush arg4FontCol = targetDataList[n].Arg4.FontCollor;
                            double arg4Size = targetDataList[n].Arg4.FontSize;
                            string arg5 = targetDataList[n].CompareArg5;
                            Brush arg5FontCol = targetDataList[n].Arg5.FontCollor;
                            double arg5Size = targetDataList[n].Arg5.FontSize;
                            string arg6 = targetDataList[n].CompareArg6;
                            Brush arg6FontCol = targetDataList[n].Arg6.FontCollor;
                            double arg6Size = targetDataList[n].Arg6.FontSize;
                            string arg7 = targetDataList[n].CompareArg7;
                            Brush arg7FontCol = targetDataList[n].Arg7.FontCollor;
                            double arg7Size = targetDataList[n].Arg7.FontSize;

                            string arg8 = targetDataList[n].CompareArg8;
                            Brush arg8FontCol = targetDataList[n].Arg8.FontCollor;
                            double arg8Size = targetDataList[n].Arg8.FontSize;

                            string commen = targetDataList[n].CompareComment;

                            ret[ret.Count - 1].CompareCommand = cmd;
                            ret[ret.Count - 1].CompareArg0 = arg0;
                            ret[ret.Count - 1].ErrorFontCollorArg0 = arg0FontCol;
                            ret[ret.Count - 1].ErrorFontSizeArg0 = arg0Size;
                            ret[ret.Count - 1].CompareArg1 = arg1;
                            ret[ret.Count - 1].ErrorFontCollorArg1 = arg1FontCol;
                            ret[ret.Count - 1].ErrorFontSizeArg1 = arg1Size;
                            ret[ret.Count - 1].CompareArg2 = arg2;
                            ret[ret.Count - 1].ErrorFontCollorArg2 = arg2FontCol;
                            ret[ret.Count - 1].ErrorFontSizeArg2 = arg2Size;
                            ret[ret.Count - 1].CompareArg3 = arg3;
                            ret[ret.Count - 1].ErrorFontCollorArg3 = arg3FontCol;
                            ret[ret.Count - 1].ErrorFontSizeArg3 = arg3Size;
                            ret[ret.Count - 1].CompareArg4 = arg4;
                            ret[ret.Count - 1].ErrorFontCollorArg4 = arg4FontCol;
                            ret[ret.Count - 1].ErrorFontSizeArg4 = arg4Size;
                            ret[ret.Count - 1].CompareArg5 = arg5;
                            ret[ret.Count - 1].ErrorFontCollorArg5 = arg5FontCol;
                            ret[ret.Count - 1].ErrorFontSizeArg5 = arg5Size;
                            ret[ret.Count - 1].CompareArg6 = arg6;
                            ret[ret.Count - 1].ErrorFontCollorArg6 = arg6FontCol;
                            ret[ret.Count - 1].ErrorFontSizeArg6 = arg6Size;
                            ret[ret.Count - 1].CompareArg7 = arg7;
                            ret[ret.Count - 1].ErrorFontCollorArg7 = arg7FontCol;
                            ret[ret.Count - 1].ErrorFontSizeArg7 = arg7Size;

                            ret[ret.Count - 1].CompareArg8 = arg8;
                            ret[ret.Count - 1].ErrorFontCollorArg8 = arg8FontCol;
                            ret[ret.Count - 1].ErrorFontSizeArg8 = arg8Size;
                            
                            ret[ret.Count - 1].CompareComment = commen;

                            retry++;
                            isEquals = false;
                        }
                    }
                    // After the last target is consumed: if this row matched exactly, the next
                    // source row is added as source-only unless it is a NOP. Otherwise, this row
                    // is added as source-only when no difference was found for it and it is not a
                    // NOP.
                    if (retry >= targetDataList.Count)
                    {
                        if (isEquals)
                        {
                            if (i < comAry.Count - 1)
                            {
                                if (!comAry[i + 1].Name.Equals(PROGRAM_COMMAND_NOP))
                                {
                                    ret.Add(comAry[i + 1]);

                                    ret[ret.Count - 1].CompareCommand = BLANK;
                                    ret[ret.Count - 1].CompareArg0 = BLANK;
                                    ret[ret.Count - 1].CompareArg1 = BLANK;
                                    ret[ret.Count - 1].CompareArg2 = BLANK;
                                    ret[ret.Count - 1].CompareArg3 = BLANK;
                                    ret[ret.Count - 1].CompareArg4 = BLANK;
                                    ret[ret.Count - 1].CompareArg5 = BLANK;
                                    ret[ret.Count - 1].CompareArg6 = BLANK;
                                    ret[ret.Count - 1].CompareArg7 = BLANK;
                                    ret[ret.Count - 1].CompareArg8 = BLANK;
                                    ret[ret.Count - 1].CompareComment = BLANK;
                                }
                            }
                        }
                        else if (i < comAry.Count && !isComDifference)
                        {
                            if (!comAry[i].Name.Equals(PROGRAM_COMMAND_NOP))
                            {
                                ret.Add(comAry[i]);

                                ret[ret.Count - 1].CompareCommand = BLANK;
                                ret[ret.Count - 1].CompareArg0 = BLANK;
                                ret[ret.Count - 1].CompareArg1 = BLANK;
                                ret[ret.Count - 1].CompareArg2 = BLANK;
                                ret[ret.Count - 1].CompareArg3 = BLANK;
                                ret[ret.Count - 1].CompareArg4 = BLANK;
                                ret[ret.Count - 1].CompareArg5 = BLANK;
                                ret[ret.Count - 1].CompareArg6 = BLANK;
                                ret[ret.Count - 1].CompareArg7 = BLANK;
                                ret[ret.Count - 1].CompareArg8 = BLANK;
                                ret[ret.Count - 1].CompareComment = BLANK;
                            }
                        }
                    }
                    else if (i >= comAry.Count - 1)
                    {
                        // When the source rows end first, the remaining non-NOP target rows become
                        // new target-only rows at their own addresses. Only their first two
                        // arguments get fonts copied.
                        for (int k = retry; k < targetDataList.Count; k++)
                        {
                            int trgAdd = targetDataList[k].CommandAddress;
                            string trgCommand = targetDataList[k].CompareCommand;
                            string trgArg0 = targetDataList[k].CompareArg0;
                            Brush trgArg0FontCol = targetDataList[k].Arg0.FontCollor;
                            double trgArg0Size = targetDataList[k].Arg0.FontSize;
                            string trgArg1 = targetDataList[k].CompareArg1;
                            Brush trgArg1FontCol = targetDataList[k].Arg1.FontCollor;
                            double trgArg1Size = targetDataList[k].Arg1.FontSize;
                            string trgArg2 = targetDataList[k].CompareArg2;
                            string trgArg3 = targetDataList[k].CompareArg3;
                            string trgArg4 = targetDataList[k].CompareArg4;
                            string trgArg5 = targetDataList[k].CompareArg5;
                            string trgArg6 = targetDataList[k].CompareArg6;
                            string trgArg7 = targetDataList[k].CompareArg7;
                            string trgArg8 = targetDataList[k].CompareArg8;

                            string trgCommen = targetDataList[k].CompareComment;

                            if (!trgCommand.Equals(PROGRAM_COMMAND_NOP))
                            {
                                CompareDataSet.ProgramDataGridItem cItem = new CompareDataSet.ProgramDataGridItem();

                                cItem.CommandAddress = trgAdd;
                                cItem.Name = BLANK;
                                cItem.Arg0.Value = BLANK;
                                cItem.Arg1.Value = BLANK;
                                cItem.Arg2.Value = BLANK;
                                cItem.Arg3.Value = BLANK;
                                cItem.Arg4.Value = BLANK;
                                cItem.Arg5.Value = BLANK;
                                cItem.Arg6.Value = BLANK;
                                cItem.Arg7.Value = BLANK;
                                cItem.Arg8.Value = BLANK;
                                cItem.Explanation = BLANK;

                                cItem.CompareCommand = trgCommand;
                                cItem.CompareArg0 = trgArg0;
                                cItem.ErrorFontCollorArg0 = trgArg0FontCol;
                                cItem.ErrorFontSizeArg0 = trgArg0Size;
                                cItem.CompareArg1 = trgArg1;
                                cItem.ErrorFontCollorArg1 = trgArg1FontCol;
                                cItem.ErrorFontSizeArg1 = trgArg1Size;
                                cItem.CompareArg2 = trgArg2;
                                cItem.CompareArg3 = trgArg3;
                                cItem.CompareArg4 = trgArg4;
                                cItem.CompareArg5 = trgArg5;
                                cItem.CompareArg6 = trgArg6;
                                cItem.CompareArg7 = trgArg7;
                                cItem.CompareArg8 = trgArg8;

                                cItem.CompareComment = trgCommen;

                                ret.Add(cItem);

                                retry++;
                            }

                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 間接データの比較
        /// </summary>
        /// <param name="targetDataList"></param>
        /// <param name="isCompareComment"></param>
        private List<CompareDataSet.IndirectDataGridItem> comparedWithData(List<CompareDataSet.IndirectDataGridItem> targetDataList, bool isCompareComment)
        {
            // Indirect merge by the number after the first two characters of ParameterNo, walked
            // like the parameter merge. Equal numbers compare raw integer values, or the Value
            // text if reading raw values throws. A differing row gets the target scaled to a
            // precision, and with isCompareComment a differing comment also adds the row.
            // One-sided rows get the other value empty.
            List<CompareDataSet.IndirectDataGridItem> ret =
                new List<CompareDataSet.IndirectDataGridItem>();
            List<CompareDataSet.IndirectDataGridItem> comAry =
                compareDataSet.CompareIndirectDataListCopy(compareDataSet.IndirectDataGridItemList, true);

            // An empty target list returns no rows, even when the source has items.
            if (targetDataList.Count == 0)
            {
                return ret;
            }

            int retry = 0;

            //以下DataGrid用の成形を行なう
            for (int i = 0; i < comAry.Count; i++)
            {
                CompareDataSet.IndirectDataGridItem iDsDgi = comAry[i];
                bool matched = false;

                for (int n = retry; n < targetDataList.Count; n++)
                {
                    CompareDataSet.IndirectDataGridItem iDsDgiComp = targetDataList[n];
                    string orgValue = iDsDgi.Value;
                    string compValue = iDsDgiComp.Value;

                    // Example: 05 after the two leading characters gives 5. A number that does not
                    // parse counts as 0.
                    string strParaA = iDsDgi.ParameterNo.Substring(2);
                    string strParaB = iDsDgiComp.ParameterNo.Substring(2);
                    int iParaA = 0;
                    int iParaB = 0;

                    int.TryParse(strParaA, out iParaA);
                    int.TryParse(strParaB, out iParaB);

                    if (iParaA == iParaB)
                    {
                        bool differ = false;
                        try
                        {
                            int orgValueInt = iDsDgi.GetRawValue();
                            int compValueInt = iDsDgiComp.GetRawValue();
                            differ = orgValueInt != compValueInt;
                        }
                        catch (Exception ex)
                        {
                            // When raw values cannot be read, the exception is logged and the two
                            // Value strings are compared as text.
                            Logger.InformationException(LOG_EVENT_ID, ex);
                            differ = orgValue != compValue;
                        }

                        if (differ)
                        {
                            iDsDgi.OriginalValue = orgValue;
                            int compInt = iDsDgiComp.GetRawValue();
                            // The target's own precision is used only when its RefUnit is
                            // SETTING_UNIT; otherwise the source row's precision scales the
                            // target's raw value. Example: raw 125 with 0.1 and pattern 0.0 gives
                            // 12.5.
                            string compPrecision = iDsDgiComp.Precision;
                            if (iDsDgiComp.RefUnit != SETTING_UNIT)
                            {
                                compPrecision = iDsDgi.Precision;
                            }
                            double compDbl;
                            double.TryParse(compPrecision, out compDbl);
                            string form = compPrecision.Replace("1", "0");
                            compValue = (compInt * compDbl).ToString(form);
                            iDsDgi.CompareValue = compValue;
                            iDsDgi.ErrorFontCollor = iDsDgiComp.ErrorFontCollor;
                            iDsDgi.ErrorFontSize = iDsDgiComp.ErrorFontSize;
                            ret.Add(iDsDgi);
                        }

                        // With comment comparison on, a row whose value and comment both differ is
                        // added a second time here.
                        if (isCompareComment && 
                            iDsDgi.Comment != 
                             iDsDgiComp.Comment)
                        {
                            iDsDgi.OriginalValue = orgValue;
                            iDsDgi.CompareValue = compValue;
                            iDsDgi.CompareComment = iDsDgiComp.CompareComment;
                            iDsDgi.ErrorFontCollor = iDsDgiComp.ErrorFontCollor;
                            iDsDgi.ErrorFontSize = iDsDgiComp.ErrorFontSize;
                            ret.Add(iDsDgi);
                        }
                        matched = true;
                        retry++;
                        break;
                    }
                    else if (iParaA < iParaB)
                    {
                        // Source-only row; retry stays, so the same target is tried with the next
                        // source row.
                        iDsDgi.CompareValue = string.Empty;
                        ret.Add(iDsDgi);
                        matched = true;
                        break;
                    }
                    else if (iParaA > iParaB)
                    {
                        // Target-only row keeps its own value as compare value and consumes the
                        // target item.
                        iDsDgiComp.OriginalValue = string.Empty;
                        iDsDgiComp.CompareValue = compValue;
                        ret.Add(iDsDgiComp);
                        retry++;
                    }
                }
                // A source row the merge did not place is added with an empty compare value once
                // all targets are consumed, in the same way as the parameter merge.
                if (retry >= targetDataList.Count)
                {
                    // A source row never placed by the inner loop is added with an empty compare
                    // value once all targets are consumed.
                    if (!matched)
                    {
                        CompareDataSet.IndirectDataGridItem cItem = comAry[i];
                        cItem.CompareValue = string.Empty;
                        ret.Add(cItem);
                    }
                }
            }
            // Target items left after the last source row are added as target-only rows.
            for (int n = retry; n < targetDataList.Count; n++)
            {
                // Remaining target rows show their own Value as compare value.
                CompareDataSet.IndirectDataGridItem trgItem = targetDataList[n];
                trgItem.OriginalValue = string.Empty;
                trgItem.CompareValue = trgItem.Value;
                ret.Add(trgItem);
            }
            return ret;
        }

        /// <summary>
        /// Replaces the grid with a fresh parameter control and sets the title and column headers
        /// for the target kind. It then reports the number of differing rows, or that there are
        /// none. Print and CSV output are enabled only when rows exist. Nothing happens unless the
        /// parent is a parameter window.
        /// </summary>
        private void comparedResultDraw(List<CompareDataSet.ParameterDataGridItem> dataGridItemList,
            CompareTargets compareTarget)
        {
            if (this.parentWindow is ParameterSettingWindow)
            {
                CompareParamDataUserControl cpduc = new CompareParamDataUserControl(compareDataSet, false);
                compareGrid.Children.Clear();
                compareGrid.Children.Add(cpduc);
                if (compareTarget == CompareTargets.Initial)
                {
                    Title = WINDOW_TITLE + "-" + originalFileName + "-" + PARAM_TITLE + LanguageXmlSettings.getValue("compareInitValue");

                    cpduc.DataGridRedraw(dataGridItemList, originalFileName, HEADER_INITIAL_VALUE);
                }
                else if (compareTarget == CompareTargets.Device)
                {
                    Title = WINDOW_TITLE + "-" + originalFileName + "-" + PARAM_TITLE + LanguageXmlSettings.getValue("compareDevice");

                    cpduc.DataGridRedraw(dataGridItemList, originalFileName, HEADER_DEVICE);
                }
                else if (compareTarget == CompareTargets.File)
                {
                    Title = WINDOW_TITLE + "-" + originalFileName + "-" + comparedFileName;

                    cpduc.DataGridRedraw(dataGridItemList, originalFileName, comparedFileName);
                }
                else if (compareTarget == CompareTargets.RomAndRam)
                {
                    // ROM-against-RAM sets its own title and uses the ROM and RAM area captions as
                    // headers.
                    ComparedResultDraw(cpduc, dataGridItemList);
                }


                if (dataGridItemList.Count > 0)
                {
                    MessageBox.Show(string.Format(COMPARE_DIFFERENCE_PARM_MESSAGE, dataGridItemList.Count), DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
                    printButton.IsEnabled = true;
                    outputCsvButton.IsEnabled = true;
                }
                else
                {
                    printButton.IsEnabled = false;
                    outputCsvButton.IsEnabled = false;

                    MessageBox.Show(COMPARE_NO_DIFFERENCE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Program draw. The title is chosen by comparing resultData's target caption with its own
        /// init, device and file captions. A caption that matches none still gets the count message
        /// but draws no rows.
        /// </summary>
        private void comparedResultDraw(CompareDataSet resultData)
        {
            CompareProgramDataUserControl cpduc = new CompareProgramDataUserControl(compareDataSet, originalFileName, false, PrgSrcSettingUnitIndex);
            compareGrid.Children.Clear();
            compareGrid.Children.Add(cpduc);
            if (resultData.ComparedTarget.Equals(resultData.ComparedTargetInit))
            {
                Title = WINDOW_TITLE + "-" + originalFileName + "-" + PROGRAM_TITLE + LanguageXmlSettings.getValue("compareInitValue");
                cpduc.DataGridReDraw(resultData);
            }
            else if (resultData.ComparedTarget.Equals(resultData.ComparedTargetDevice))
            {
                Title = WINDOW_TITLE + "-" + originalFileName + "-" + PROGRAM_TITLE + LanguageXmlSettings.getValue("compareDevice");
                cpduc.DataGridReDraw(resultData);
            }
            else if (resultData.ComparedTarget.Equals(resultData.ComparedTargetFile))
            {
                Title = WINDOW_TITLE + "-" + originalFileName + "-" + comparedFileName;
                // Only the file comparison passes the compared file name on to the control.
                cpduc.ComparedFileName = comparedFileName;
                cpduc.DataGridReDraw(resultData);
            }

            if (resultData.ProgramDataGridItemList.Count > 0)
            {
                MessageBox.Show(string.Format(COMPARE_DIFFERENCE_PROG_MESSAGE, resultData.ProgramDataGridItemList.Count), DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
                printButton.IsEnabled = true;
                outputCsvButton.IsEnabled = true;
            }
            else
            {
                printButton.IsEnabled = false;
                outputCsvButton.IsEnabled = false;

                MessageBox.Show(COMPARE_NO_DIFFERENCE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void comparedResultDraw(List<CompareDataSet.IndirectDataGridItem> dataGridItemList,
            string comparedTarget)
        {
            // Indirect draw. The comparedTarget parameter is matched against the captions read
            // from the indirect control in SetCompareDataGrid. The comment column is shown for
            // every target.
            CompareIndirectDataUserControl cIdduc = new CompareIndirectDataUserControl(compareDataSet, originalFileName, false);
            compareGrid.Children.Clear();
            compareGrid.Children.Add(cIdduc);
            if (comparedTarget.Equals(comparedTargetInit))
            {
                Title = WINDOW_TITLE + "-" + originalFileName + "-" + INDIRECT_TITLE + LanguageXmlSettings.getValue("compareInitValue");
                cIdduc.SetCommentVisibility(true);
                cIdduc.DataGridReDraw(dataGridItemList, comparedTargetInit);
            }
            else if (comparedTarget.Equals(comparedTargetDevice))
            {
                Title = WINDOW_TITLE + "-" + originalFileName + "-" + INDIRECT_TITLE + LanguageXmlSettings.getValue("compareDevice");
                cIdduc.SetCommentVisibility(true);
                cIdduc.DataGridReDraw(dataGridItemList, comparedTargetDevice);
            }
            else if (comparedTarget.Equals(comparedTargetFile))
            {
                Title = WINDOW_TITLE + "-" + originalFileName + "-" + comparedFileName;
                cIdduc.ComparedFileName = comparedFileName;
                cIdduc.SetCommentVisibility(true);
                cIdduc.DataGridReDraw(dataGridItemList, comparedTargetFile);
            }

            if (dataGridItemList.Count > 0)
            {
                MessageBox.Show(string.Format(COMPARE_DIFFERENCE_INDI_MESSAGE, dataGridItemList.Count), DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
                printButton.IsEnabled = true;
                outputCsvButton.IsEnabled = true;
            }
            else
            {
                printButton.IsEnabled = false;
                outputCsvButton.IsEnabled = false;
                MessageBox.Show(COMPARE_NO_DIFFERENCE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// ファイル保存処理
        /// </summary>
        private void saveFile()
        {
            // Writes the current result list for the parent's kind to saveFilePath as CSV. The
            // writer is disposed by using, and any exception is logged and reported.
            try
            {
                using (var writer = new CsvWriter(saveFilePath))
                {
                    if (parentWindow is ParameterSettingWindow)
                    {
                        OutputParameter(comparedTarget, writer);
                    }
                    else if (parentWindow is ProgramSettingWindow)
                    {
                        OutputProgram(writer);
                    }
                    else if (parentWindow is IndirectDataSettingWindow)
                    {
                        OutputIndirectData(comparedTarget, writer);
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.ErrorException(LOG_EVENT_ID, exc);
                MessageBox.Show(LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage")
                    , DIALOG_TITLE
                    , MessageBoxButton.OK
                    , MessageBoxImage.Error); 
            }
        }

        #region 出力用メソッド
        /// <summary>
        /// Parameter CSV: a NAME record, then a header row with number, item, source and target
        /// captions and unit, then one row per result. The literal romAndRam switches both captions
        /// to the ROM and RAM area headers.
        /// </summary>
        private void OutputParameter(string targetType, CsvWriter writer)
        {
            writer.WriteRecord(NAME, CSV_HEADER_PARAM);

            var srcHeader = originalFileName;
            var trgHeader = ConvertToOutputTargetName(targetType);
            if (targetType == "romAndRam")
            {
                srcHeader = HEADER_ROM_AREA;
                trgHeader = HEADER_RAM_AREA;
            }
            writer.WriteRecord(
                CSV_PARAM_NUMBER,
                CSV_PARAM_ITEM,
                srcHeader,
                trgHeader,
                CSV_PARAM_UNIT);

            foreach (var item in paramResultItemList)
            {
                writer.WriteColumn(item.ParameterNo);
                writer.WriteColumn(item.Name);
                writer.WriteColumn(item.OriginalValue);
                writer.WriteColumn(item.CompareValue);
                writer.WriteColumn(item.ViewUnit);
                writer.WriteNewRow();
            }
        }

        /// <summary>
        /// Program CSV. The header names the address, command, eight arguments and comment for the
        /// source, then the same for the target. Each row writes the source columns, then the
        /// Compare* columns.
        /// </summary>
        private void OutputProgram(CsvWriter writer)
        {
            writer.WriteRecord(NAME, CSV_HEADER_PROGRAM);
            writer.WriteRecord(
                CSV_PROGRAM_ADDRESS,
                CSV_PROGRAM_COMMAND,
                CSV_PROGRAM_ARG0,
                CSV_PROGRAM_ARG1,
                CSV_PROGRAM_ARG2,
                CSV_PROGRAM_ARG3,
                CSV_PROGRAM_ARG4,
                CSV_PROGRAM_ARG5,
                CSV_PROGRAM_ARG6,
                CSV_PROGRAM_ARG7,
                CSV_INDIRECT_COMMENT,
                CSV_PROGRAM_COMMAND,
                CSV_PROGRAM_ARG0,
                CSV_PROGRAM_ARG1,
                CSV_PROGRAM_ARG2,
                CSV_PROGRAM_ARG3,
                CSV_PROGRAM_ARG4,
                CSV_PROGRAM_ARG5,
                CSV_PROGRAM_ARG6,
                CSV_PROGRAM_ARG7,
                CSV_INDIRECT_COMMENT);

            foreach (var item in programResultItemList)
            {
                writer.WriteColumn(item.CommandAddress);
                writer.WriteColumn(item.Name);
                writer.WriteColumn(item.Arg0.Value);
                writer.WriteColumn(item.Arg1.Value);
                writer.WriteColumn(item.Arg2.Value);
                writer.WriteColumn(item.Arg3.Value);
                writer.WriteColumn(item.Arg4.Value);
                writer.WriteColumn(item.Arg5.Value);
                writer.WriteColumn(item.Arg6.Value);
                writer.WriteColumn(item.Arg7.Value);
                writer.WriteColumn(item.Explanation);
                writer.WriteColumn(item.CompareCommand);
                writer.WriteColumn(item.CompareArg0);
                writer.WriteColumn(item.CompareArg1);
                writer.WriteColumn(item.CompareArg2);
                writer.WriteColumn(item.CompareArg3);
                writer.WriteColumn(item.CompareArg4);
                writer.WriteColumn(item.CompareArg5);
                writer.WriteColumn(item.CompareArg6);
                writer.WriteColumn(item.CompareArg7);
                writer.WriteColumn(item.CompareComment);
                writer.WriteNewRow();
            }
        }

        /// <summary>
        /// Indirect CSV: like the parameter output, with a comment column added to the header and
        /// to every row.
        /// </summary>
        private void OutputIndirectData(string targetType, CsvWriter writer)
        {
            writer.WriteRecord(NAME, CSV_HEADER_INDIRECT);
            writer.WriteRecord(
                CSV_PARAM_NUMBER,
                CSV_PARAM_ITEM,
                originalFileName,
                ConvertToOutputTargetName(targetType),
                CSV_PARAM_UNIT,
                CSV_INDIRECT_COMMENT);

            foreach (var item in indirectResultItemList)
            {
                writer.WriteColumn(item.ParameterNo);
                writer.WriteColumn(item.Name);
                writer.WriteColumn(item.OriginalValue);
                writer.WriteColumn(item.CompareValue);
                writer.WriteColumn(item.Unit);
                writer.WriteColumn(item.Comment);
                writer.WriteNewRow();
            }
        }

        /// <summary>
        /// Maps the caption in comparedTarget to the target column header: initial value, device,
        /// or the compared file name. A caption that matches none gives an empty string.
        /// </summary>
        private string ConvertToOutputTargetName(string targetType)
        {
            if (targetType == comparedTargetInit)
                return HEADER_INITIAL_VALUE;
            if (targetType == comparedTargetDevice)
                return HEADER_DEVICE;
            if (targetType == comparedTargetFile)
                return comparedFileName;
            return string.Empty;
        }

        #endregion 出力用メソッド

        /// <summary>
        /// Loads the program at path into prgDs through a new program window, which first reads the
        /// edit-program settings. Returns compare rows built from prgDs, or null on an
        /// XmlException.
        /// </summary>
        private List<CompareDataSet.ProgramDataGridItem> OpenProgramFile(string path, ProgramSettingDataSet prgDs)
        {
            List<CompareDataSet.ProgramDataGridItem> retList =
                new List<CompareDataSet.ProgramDataGridItem>();
            try
            {
                ProgramSettingWindow prgSettingWindow = new ProgramSettingWindow();

                string dataVersion = GlobalVariableSet.getDataVersion();
                string tmpPath = Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(dataVersion),
                    ResourceUtility.GetFileName(
                        ResourceUtility.FileName.Setting,
                        currentDeviceSeries,
                        ResourceUtility.FUNCTION_AUTO,
                        ResourceUtility.FileType.GUI_EditProgram,
                        ResourceUtility.MOTORCLS_ALL));
                prgSettingWindow.readSettingFile(tmpPath, prgDs);

                prgSettingWindow.SetFile(path);
                prgSettingWindow.OpenProgramFile(prgDs, false);
                retList = SetNodeListToDataSet(prgDs, retList);
            }
            catch (XmlException)
            {
                retList = null;
            }
            return retList;
        }

        /// <summary>
        /// Appends one row per command of prgDs to retList, with the command name, nine argument
        /// values and explanation in the Compare* fields, and returns the same list.
        /// </summary>
        private List<CompareDataSet.ProgramDataGridItem> SetNodeListToDataSet(ProgramSettingDataSet prgDs,
            List<CompareDataSet.ProgramDataGridItem> retList)
        {
            foreach (ProgramSettingDataSet.CommandDataGridItem item in prgDs.DataGridItemList)
            {
                CompareDataSet.ProgramDataGridItem cItem =
                    new CompareDataSet.ProgramDataGridItem();

                cItem.CompareCommand = item.Name;
                cItem.CompareArg0 = item.Arg0.Value;
                cItem.CompareArg1 = item.Arg1.Value;
                cItem.CompareArg2 = item.Arg2.Value;
                cItem.CompareArg3 = item.Arg3.Value;
                cItem.CompareArg4 = item.Arg4.Value;
                cItem.CompareArg5 = item.Arg5.Value;
                cItem.CompareArg6 = item.Arg6.Value;
                cItem.CompareArg7 = item.Arg7.Value;
                cItem.CompareArg8 = item.Arg8.Value;
                cItem.CompareComment = item.Explanation;

                retList.Add(cItem);
            }
            return retList;
        }
        /// <summary>
        /// グローバル変数の値を文字列で取得する
        /// </summary>
        public string GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            // Returns the stored value only when it is a string; a missing key or another type
            // gives an empty string.
            string rt = "";
            if (global.Contains(key)
                && global.GetValueType(key) == typeof(string))
            {
                rt = global.GetValue(key) as string;
            }

            return rt;
        }

        /// <summary>
        /// デバイス設定単位をPrecision情報から取得する
        /// </summary>
        /// <returns></returns>
        private int GetUnitIndexFromDevice()
        {
            // Reads the setting-unit index from the device through the SETTING_UNIT node, passing
            // 2 where the resolution read passes 3. Returns -1 when the node is missing or the
            // value matches no candidate.
            string deviceSeries = global.GetValue(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries) as string;
            string deviceMotorCls = global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;

            XmlNode precisionNode = ParameterSettingWindow.GetParameterNode(deviceSeries, deviceMotorCls, SETTING_UNIT, null, null, "2");
            if (precisionNode == null)
            {
                return -1;
            }

            // No.
            string devAdd = LanguageXmlSettings.getTranslatedValue(precisionNode.Attributes[DEVICE_NO]);
            // 候補値
            string candiValue = LanguageXmlSettings.getTranslatedValue(precisionNode.Attributes[CANDIDATE_VALUE]);
            return GetCandidateIndexFromDevice(devAdd, candiValue, 2);
        }

        /// <summary>
        /// デバイスから候補値のindexを取得する
        /// </summary>
        /// <param name="deviceAddress"></param>
        /// <param name="candidateValue"></param>
        /// <param name="digit"></param>
        /// <returns></returns>
        private int GetCandidateIndexFromDevice(string deviceAddress, string candidateValue, int digit)
        {
            // Reads the long value at deviceAddress, extracts a value with ResolutValue using
            // digit for both range arguments, and returns its index in the '|'-separated
            // candidateValue list. Returns -1 for a digit of zero or less, an address that does
            // not split, or a value not in the list. Example: candidate values 0|1|2 and an
            // extracted 1 give 1.
            if (digit <= 0) return -1;

            Usb.Usb.DeviceTypes deviceType;
            int deviceNo = 0;
            if (!Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceNo))
            {
                return -1;
            }
            // Uses the usb field, so the caller must have assigned it.
            int retData = usb.ReadLongData(deviceType, deviceNo);

            int val = StringManipulations.ResolutValue(retData.ToString(), digit, digit);


            List<int> candiList = null;
            StringManipulations.ToIntValueList(candidateValue, out candiList, '|');

            return candiList.IndexOf(val);
        }

        /// <summary>
        /// Window初期表示時のサイズの取得
        /// </summary>
        private void SetWindowSizeForParameter()
        {
            //Window見栄え調整用Gridのwidth
            ColumnDefinitionCollection ccs = bottomGrid.ColumnDefinitions;
            //余白
            double otherWidth = 50;

            // Width is the actual widths of the first and third columns of the bottom grid plus a
            // 50-pixel margin; ActualWidth is set once layout has run, which is the case when
            // Loaded fires.
            double w1 = ccs[0].ActualWidth + ccs[2].ActualWidth + otherWidth;

            MinWidth = w1;
            Width = MinWidth;
        }


        /// <summary>
        /// USBエラーメッセージの表示
        /// </summary>
        /// <param name="reason"></param>
        private void ShowUsbErrorMessage(Usb.Usb.USBCloseReason reason)
        {
            // Only the series-mismatch reason has its own message; every other reason shows the
            // general read failure text.
            if (reason == Usb.Usb.USBCloseReason.LannozaOPT8Or3)
            {
                //現在選択している機種と機種コードが異なります。確認してください。
                MessageBox.Show(COMMON_DIFF_SERIES_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                ////信号の取得に失敗しました。
                MessageBox.Show(ERROR_DIALOG_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// パラメータ 現在値の比較
        /// </summary>
        private void CompareParameterToDeviceData()
        {
            //CompareDataSetにデバイスから取得した情報を書き込む。
            ParameterSettingWindow prntWin = (this.parentWindow as ParameterSettingWindow);

            // Rebuilds the grid, disables the window and starts the device read. The comparison
            // finishes in TaskStoppedDeviceGetRam, which enables the window again.
            SetCompareDataGrid(this.parentWindow, prntWin.GetDataSet());

            List<CompareDataSet.ParameterDataGridItem> cItem =
                compareDataSet.CompareParamDataListCopy(compareDataSet.ParamDataGridItemList); //ディープコピー

            this.IsEnabled = false;

            CompareMode compareMode = CompareMode.CompareToDeviceGetRam;
            string message = LanguageXmlSettings.getValue("compareVPHReceiveParameter");
            GetDeviceValues(cItem, compareMode, true, message);
        }

        /// <summary>
        /// パラメータ ROM vs RAMの比較
        /// </summary>
        private void CompareParameterRomAndRam()
        {
            // romAndRam is a literal caption, not one of the control captions; OutputParameter
            // checks for it to choose the ROM and RAM headers.
            comparedTarget = "romAndRam";
            var window = this.parentWindow as ParameterSettingWindow;

            //CompareDataSetにデバイスから取得した情報を書き込む。
            var data = ((this.parentWindow as ParameterSettingWindow).GetDataSet() as ParameterSettingDataSet);

            SetCompareDataGrid(window, data);

            this.IsEnabled = false;
            // RomItemList refers to compareDataSet's own item list, so the ROM read writes into
            // it. The later merge copies its source from those values.
            RomItemList = compareDataSet.ParamDataGridItemList;
            GetDeviceValues(RomItemList, true);
        }

        private void SetCompareRomAndRamDataButtonVisibility(Window parentWindow)
        {
            if (!(parentWindow is ParameterSettingWindow))
            {
                compareRomAndRamDataButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// デバイスの値を取得
        /// </summary>
        /// <param name="itemList">比較対象Item</param>
        /// <returns>取得成功 or USBエラー</returns>
        private bool GetDeviceValues(List<CompareDataSet.ParameterDataGridItem> itemList, bool isRom)
        {
            // Picks the ROM or RAM read mode and progress text, then starts the read.
            string message = LanguageXmlSettings.getValue("compareReceiveParameterRom");
            var mode = CompareMode.CompareRomAndRamGetRom;
            if (!isRom)
            {
                mode = CompareMode.CompareRomAndRamGetRam;
                message = LanguageXmlSettings.getValue("compareReceiveParameterRam");
            }

            return GetDeviceValues(itemList, mode, isRom, message);
        }

        /// <summary>
        /// Starts the read with a fresh error dictionary and returns the start result; results
        /// arrive in the TaskStopped handler chosen for compareMode.
        /// </summary>
        private bool GetDeviceValues(
            List<CompareDataSet.ParameterDataGridItem> itemList,
            CompareMode compareMode,
            bool isRom,
            string progressMessage)
        {
            bool recvContinueFlg = false;

            // Read Parameter Task実行かける
            bool ret = ReadDeviceValue<CompareDataSet.ParameterDataGridItem>(
                this,
                itemList,
                Usb.Usb.GetUsbObjet(),
                false,
                out recvContinueFlg,
                new Dictionary<ParameterSettingDataSet.DataGridItem, string>(),
                compareMode,
                progressMessage,
                isRom
                );

            return ret;
        }

        /// <summary>
        /// Marks communication as on, disables the window, and creates the read task. It attaches
        /// the error and status handlers plus the stop handler chosen by compareMode, clears
        /// earlier values, shows a progress window and starts the task. It returns true once
        /// started; the comparison completes in the stop handler.
        /// </summary>
        public bool ReadDeviceValue<T>(
            Window win,
            List<T> paramItemList,
            Usb.Usb usb,
            bool isConfirmContinue,
            out bool recvContinueFlg,
            Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic,
            CompareMode compareMode,
            string progressMessage = "",
            bool isRom = true)
            where T : ParameterSettingDataSet.DataGridItem
        {
            recvContinueFlg = false;
            SetCommunicationState();

            /* Disable even window activation process. */
            // DoEvents を使わないために必要
            this.IsEnabled = false;


            // The task must exist before handlers are attached; totalReceivedParameterNum is
            // counted while the task is built.
            readParameterTask_ = CreateReadParameterTask(isRom);

            readParameterTask_.ConnectionError += new ConnectionErrorEventHandler(ConnectionError);
            readParameterTask_.LongStatusRecieved += LongStatusRecieved;
            if (compareMode == CompareMode.CompareToDeviceGetRam)
            {
                readParameterTask_.TaskStopped += new TaskStoppedEventHandler(TaskStoppedDeviceGetRam);
            }
            else if (compareMode == CompareMode.CompareRomAndRamGetRam)
            {
                readParameterTask_.TaskStopped += new TaskStoppedEventHandler(TaskStoppedRomRamGetRam);
            }
            else if (compareMode == CompareMode.CompareRomAndRamGetRom)
            {
                readParameterTask_.TaskStopped += new TaskStoppedEventHandler(TaskStoppedRomRamGetRom);
            }
            // Cleared before starting, because received values are added with Dictionary.Add,
            // which throws on a key already present.
            recievedDataList.Clear();


            // With no message, the progress window is created collapsed.
            Visibility vis = Visibility.Collapsed;
            if (!string.IsNullOrEmpty(progressMessage))
            {
                vis = Visibility.Visible; 
            }
            progress = new ProgressReportWindow(
                win,
                vis);
            progress.ProgressMessagge = progressMessage;
            progress.Value = 0;
            progress.Show();

            // ここでEnableが戻ってしまうので、再設定する
            /* Disable even window activation process. */
            // DoEvents を使わないために必要
            this.IsEnabled = false;

            readParameterTask_.Start();

            return true;
        }

        /// <summary>
        /// Task生成
        /// </summary>
        /// <param name="isRom"></param>
        /// <returns></returns>
        private IReadParameterTask CreateReadParameterTask(bool isRom)
        {
            //CompareDataSetにデバイスから取得した情報を書き込む。
            ParameterSettingDataSet readDataSet = 
                (this.parentWindow as ParameterSettingWindow).GetDataSet() as ParameterSettingDataSet;

            // Builds the read task. Each distinct device address of the parent's parameters gets
            // one Long memory range; a RAM address is the ROM number plus 5000. Intervals come
            // from the communication_speed nodes of the edit-parameter settings for the series and
            // motor class, falling back to 30 and 150 on any error.
            IProvideUnitService usv = ServiceFactory.Instance.GetService<IProvideUnitService>(connection_);
            List<MemoryRange> rangeList = new List<MemoryRange>();
            string beforeDevAddress = "";
            // Only consecutive repeats are removed, because each address is compared with the
            // previous one. Several items in a row sharing one device number are read once.
            for (int readDataSetIndex = 0; readDataSetIndex < readDataSet.DataGridItemList.Count; readDataSetIndex++)
            {
                DeviceAddress deviceAddress =
                    new DeviceAddress(readDataSet.DataGridItemList[readDataSetIndex].DeviceNo);

                int devNo = 0;
                if (!isRom)
                {
                    // ROMのデバイス番号に5000足したデバイスNOからＲＡＭを読む。
                    devNo = ConvertToRamDeviceNo(deviceAddress.DeviceNo);
                }
                else
                {
                    devNo = deviceAddress.DeviceNo;
                }

                deviceAddress = new DeviceAddress(
                    DeviceAddress.GetAddress(deviceAddress.DeviceType, devNo));

                //重複分を除く
                if (deviceAddress.Address != beforeDevAddress)
                {
                    MemoryRange memoryRange = new MemoryRange(deviceAddress, DeviceValueTypes.Long);
                    rangeList.Add(memoryRange);
                    beforeDevAddress = deviceAddress.Address;
                    // Counts each queued range; LongStatusRecieved divides by this total.
                    ++totalReceivedParameterNum;
                }
            }

            IReadParameterService service = ServiceFactory.Instance.GetService<IReadParameterService>(connection_);
            int quietInterval = 0;
            int rushInterval = 0;
            try
            {
                string motorCls = getMotorClassification();

                GlobalVariableSet gvs = GlobalVariableSet.Instance;
                string deviceSeries = "";
                if (gvs.Contains(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries)
                    && gvs.GetValueType(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries) == typeof(string))
                {
                    deviceSeries = gvs.GetValue(GlobalVariableSet.GlobalKeys.CurrentDeviceSeries) as string;
                }

                string path = ResourceUtility.GetFileName(
                    ResourceUtility.FileName.Setting,
                    deviceSeries,
                    ResourceUtility.FUNCTION_AUTO,
                    ResourceUtility.FileType.GUI_EditParameter,
                    motorCls);

                path = System.IO.Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(
                    GlobalVariableSet.getDataVersion()), path);
                XmlNodeList nodes = XmlDocuments.GetXmlDocument(path).GetElementsByTagName("communication_speed");

                // With several communication_speed nodes, the last node's attributes win.
                foreach (var node in nodes)
                {
                    XmlAttributeCollection aches = ((XmlNode)node).Attributes;

                    CommandsItem comItem = new CommandsItem();

                    foreach (XmlAttribute att in aches)
                    {
                        if (att.Name == "quiet_interval")
                        {
                            quietInterval = int.Parse(LanguageXmlSettings.getTranslatedValue(att));
                        }
                        else if (att.Name == "rush_interval")
                        {
                            rushInterval = int.Parse(LanguageXmlSettings.getTranslatedValue(att));
                        }
                    }
                }
            }
            catch (Exception)
            {
                //XMLの読み込みに失敗
                quietInterval = INIT_QUIET_INTERVAL;
                rushInterval = INIT_RUSH_INTERVAL;
            }

            return service.CreateTask(quietInterval, rushInterval, rangeList.Count, usv.CreateUnitMemory(), rangeList);
        }

        /// <summary>
        /// ROM vsRAMで、ROMを取得し終わった時発生するイベント。
        /// RAMのデータを取得する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskStoppedRomRamGetRom(object sender, TaskStoppedEventArgs e)
        {
            // The work is queued to the window's dispatcher because it touches the window, its
            // controls and the progress window. Received values are matched to parent rows and
            // written into RomItemList; candidate failures are marked. The ROM handlers are then
            // removed, and the RAM read starts on a copy of the ROM results.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var window = this.parentWindow as ParameterSettingWindow;
                paramData = (window.GetDataSet() as ParameterSettingDataSet);

                var errorItemDic = new Dictionary<ParameterSettingDataSet.DataGridItem, string>();

                //受取データの出力
                foreach (var data in recievedDataList)
                {
                    for (int i = 0; i < paramData.DataGridItemList.Count; i++)
                    {
                        int orgNum = 0;
                        int dataNum = 0;
                        // Rows and received keys are matched by the number after the first
                        // character; for example A0100 and A100 both give 100.
                        int.TryParse(paramData.DataGridItemList[i].DeviceNo.Substring(1), out orgNum);
                        int.TryParse(data.Key.Substring(1), out dataNum);

                        if (orgNum == dataNum)
                        {
                            // The row index i is also used in RomItemList, so that list must keep
                            // the parent's row order.
                            convertRecieveData(RomItemList, paramData.DataGridItemList, data, i, errorItemDic);
                            break;
                        }
                    }
                }
                // Rows whose candidate lookup failed are reset and flagged as source errors.
                SetErrorParameterItem(RomItemList, errorItemDic);

                progress.Close();
                ResetReadMembar();
                readParameterTask_.TaskStopped -= new TaskStoppedEventHandler(TaskStoppedRomRamGetRom);

                //ROMの値をそのままRAMのdataset値に代入してデバイスを取得する
                RamItemList = compareDataSet.CompareParamDataListCopy(RomItemList);
                // Starting the RAM read from this handler chains the two reads; the window stays
                // disabled in between.
                GetDeviceValues(RamItemList, false);
            }));
        }

        /// <summary>
        /// ROM vsRAMでRAMを取得し終わった時発生するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskStoppedRomRamGetRam(object sender, TaskStoppedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var window = this.parentWindow as ParameterSettingWindow;
                paramData = (window.GetDataSet() as ParameterSettingDataSet);

                var errorItemDic = new Dictionary<ParameterSettingDataSet.DataGridItem, string>();

                //受取データの出力
                foreach (var data in recievedDataList)
                {
                    for (int i = 0; i < paramData.DataGridItemList.Count; i++)
                    {
                        int orgNum = 0;
                        int dataNum = 0;
                        int.TryParse(paramData.DataGridItemList[i].DeviceNo.Substring(1), out orgNum);
                        int.TryParse(data.Key.Substring(1), out dataNum);
                        // RAM addresses were shifted by 5000 when the task was built, so the
                        // offset is removed before matching. Received 5100 matches row 100.
                        dataNum = dataNum - ConvertToRamDeviceNo(0);

                        if (orgNum == dataNum)
                        {
                            convertRecieveData(RamItemList, paramData.DataGridItemList, data, i, errorItemDic);
                            break;
                        }
                    }
                }
                SetErrorParameterItem(RamItemList, errorItemDic);

                progress.Close();
                ResetReadMembar();
                readParameterTask_.TaskStopped -= new TaskStoppedEventHandler(TaskStoppedRomRamGetRam);
                // Merges the RAM items, as target, against a copy of compareDataSet's items, which
                // hold the ROM values.
                paramResultItemList = comparedWithData(RamItemList, CompareTargets.RomAndRam);

                // The chain ends here, so communication is released and the window enabled again.
                ReleaseCommunicationState();
                this.IsEnabled = true;

                comparedResultDraw(paramResultItemList, CompareTargets.RomAndRam);
                if (0 < paramResultItemList.Count())
                {
                    SetPrintData(resultDataSet, HEADER_ROM_AREA, HEADER_RAM_AREA);
                }

            }));
        }

        /// <summary>
        /// Device comparison completion. A copy of the parent's items is filled with the received
        /// values and failed candidates are marked. The copy is merged and drawn; then the handlers
        /// are removed, communication is released and the window is enabled again.
        /// </summary>
        private void TaskStoppedDeviceGetRam(object sender, TaskStoppedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ParameterSettingWindow prntWin = (this.parentWindow as ParameterSettingWindow);
                paramData = (prntWin.GetDataSet() as ParameterSettingDataSet);

                var errorItemDic = new Dictionary<ParameterSettingDataSet.DataGridItem, string>();

                List<CompareDataSet.ParameterDataGridItem> cAry =
                    compareDataSet.CompareParamDataListCopy(compareDataSet.ParamDataGridItemList);

                //受取データの出力
                foreach (var data in recievedDataList)
                {
                    for (int i = 0; i < paramData.DataGridItemList.Count; i++)
                    {
                        int orgNum = 0;
                        int dataNum = 0;
                        int.TryParse(paramData.DataGridItemList[i].DeviceNo.Substring(1), out orgNum);
                        int.TryParse(data.Key.Substring(1), out dataNum);

                        if (orgNum == dataNum)
                        {
                            // Converted values go into the copy cAry, which then serves as the
                            // merge target.
                            convertRecieveData(cAry, paramData.DataGridItemList, data, i, errorItemDic);
                            break;
                        }
                    }
                }
                SetErrorParameterItem(cAry, errorItemDic);

                progress.Close();

                List<CompareDataSet.ParameterDataGridItem> comparedData = comparedWithData(cAry, CompareTargets.Device);

                paramResultItemList = compareDataSet.CompareParamDataListCopy(comparedData);

                // Drawn before the handlers are removed, while the window is still disabled.
                comparedResultDraw(paramResultItemList, CompareTargets.Device);

                ResetReadMembar();
                readParameterTask_.TaskStopped -= new TaskStoppedEventHandler(TaskStoppedDeviceGetRam);

                ReleaseCommunicationState();
                this.IsEnabled = true;
                errorItemDic.Clear();

                if (paramResultItemList.Count() > 0)
                {
                    SetPrintData(resultDataSet, originalFileName, HEADER_DEVICE);
                }

            }));
        }

        /// <summary>
        /// 値受取発生時に呼ばれるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void LongStatusRecieved(object sender, StatusRecievedEventArgs<int> args)
        {
            // Adds each received address and value to recievedDataList; a repeated address makes
            // Dictionary.Add throw.
            for (int i = 0; i < args.statusList.Count; i++)
            {
                string devNo = args.addressList[i].Address;
                int devVal = args.statusList[i];
                recievedDataList.Add(devNo, devVal);
            }
            // The count is captured before the progress update is queued. Example: 50 of 200
            // addresses with a maximum of 100 shows 25.
            int receivedParameterNum = recievedDataList.Count;

            //プログレスバーの表示
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                progress.Value = (receivedParameterNum * progress.Maximum / totalReceivedParameterNum);
            }));
        }
        #region イベント復元の削除
        /// <summary>
        /// Detaches the error and status handlers and resets the received values and the total;
        /// each stop handler detaches itself. A new delegate removes the old one because delegates
        /// for the same method and target compare equal.
        /// </summary>
        private void ResetReadMembar()
        {
            readParameterTask_.ConnectionError -= new ConnectionErrorEventHandler(this.ConnectionError);
            readParameterTask_.LongStatusRecieved -= LongStatusRecieved;

            recievedDataList.Clear();
            totalReceivedParameterNum = 0;
        }
        #endregion

        #region DataSet用受取データ変換
        /// <summary>
        /// 受取データをデータセットに対応する形式にして、比較用データセットに代入
        /// </summary>
        /// <param name="trgItemList"></param>
        /// <param name="ParameterItemList"></param>
        /// <param name="pair"></param>
        /// <param name="firstIndex"></param>
        /// <param name="errorItemDic"></param>
        private void convertRecieveData(List<CompareDataSet.ParameterDataGridItem> trgItemList,
            List<ParameterSettingDataSet.DataGridItem> ParameterItemList,
            KeyValuePair<string, int> pair, int firstIndex,
            Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            // Converts one received long into display values in the target list at firstIndex.
            // Items with nonzero start and end positions are sub-fields: consecutive rows sharing
            // the first row's device number are each converted from their own slice. Otherwise the
            // whole value is scaled by precision, shown as hex, passed to SetDeviceValueToItem, or
            // turned into a candidate caption.
            double data = 0.0;
            ParameterSettingDataSet.DataGridItem firstItem = ParameterItemList[firstIndex];
            //コイルスイッチ
            string DCEValue = "";
            //コイルスイッチの0,1入力
            int startPos = firstItem.StartPos;
            int endPos = firstItem.EndPos;
            if (startPos != 0 && endPos != 0)
            {
                int i = 0;
                string nextDevNo;
                string firstDevNo = firstItem.DeviceNo;

                do
                {
                    ParameterSettingDataSet.DataGridItem currItem = ParameterItemList[firstIndex + i];
                    // The slice is taken from the received value's decimal text with this row's
                    // start and end positions.
                    int val = StringManipulations.ResolutValue(pair.Value.ToString(), currItem.StartPos, currItem.EndPos);
                    //候補がある時は候補値で変換
                    if (!string.IsNullOrEmpty(currItem.Candidate))
                    {
                        // At or above a nonzero signal-logic boundary, the caption is looked up
                        // for value minus boundary and gets the * suffix. Boundary 100 and value
                        // 103 show the caption of 3 followed by *.
                        if (val >= currItem.SignalLogicBoundary && currItem.SignalLogicBoundary != 0)
                        {
                            // The target-list item is what GetCoiceItem records in errorItemDic;
                            // SetErrorParameterItem later looks up that same item.
                            currItem = trgItemList[firstIndex + i];
                            trgItemList[firstIndex + i].Value =
                                GetCoiceItem(currItem, val - currItem.SignalLogicBoundary, errorItemDic) + SUFFIX_NEGATIVE;
                        }
                        else
                        {
                            currItem = trgItemList[firstIndex + i];
                            DCEValue = GetCoiceItem(currItem, val, errorItemDic);
                            // An empty caption means the lookup failed and was recorded, so the
                            // row keeps its earlier value.
                            if (DCEValue != "")
                            {
                                trgItemList[firstIndex + i].Value = DCEValue;
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(currItem.Precision))
                        {
                            double tmpDouble = 0.0;
                            if (!double.TryParse(currItem.Precision, out tmpDouble))
                            {
                                // An unparseable precision stops the whole conversion of this
                                // value, so later sub-rows stay unconverted.
                                return;
                            }
                            data = val * tmpDouble;
                        }
                        else
                        {
                            data = val;
                        }
                        currItem = trgItemList[firstIndex + i];
                        trgItemList[firstIndex + i].Value = data.ToString();
                        ParameterSettingWindow.SetDeviceValueToItem(currItem, data.ToString(), val, errorItemDic);
                    }

                    //次のものとアドレスが同じならば次も取得
                    nextDevNo = (firstIndex + i + 1 < ParameterItemList.Count) ? ParameterItemList[firstIndex + i + 1].DeviceNo : null;
                    // The loop continues while the next row has the same device number and stops
                    // at the end of the list.
                    i++;
                } while (firstDevNo == nextDevNo);
            }
            else
            {
                // Whole-value case with a precision: for example 1234 × 0.01 = 12.34.
                if (!string.IsNullOrEmpty(firstItem.Precision))
                {
                    double tmpDouble = 0.0;
                    if (!double.TryParse(firstItem.Precision, out tmpDouble))
                    {
                        return;
                    }
                    firstItem = trgItemList[firstIndex];
                    data = pair.Value * tmpDouble;
                    trgItemList[firstIndex].Value = data.ToString();
                    ParameterSettingWindow.SetDeviceValueToItem(firstItem, data.ToString(), pair.Value, errorItemDic);
                }
                else
                {
                    //16進数
                    if (firstItem.ValueType == "hex")
                    {
                        // Hex text uses uppercase digits, so 255 becomes FF. The row is updated
                        // only when this differs from the parent's value.
                        string value = pair.Value.ToString("X");
                        if (firstItem.Value != value)
                        {
                            firstItem = trgItemList[firstIndex];
                            trgItemList[firstIndex].Value = value;
                            ParameterSettingWindow.SetDeviceValueToItem(firstItem, data.ToString(), pair.Value, errorItemDic);
                        }
                    }
                    else if (firstItem.CandidatePairDic.Count == 0)
                    {
                        firstItem = trgItemList[firstIndex];
                        ParameterSettingWindow.SetDeviceValueToItem(firstItem, pair.Value.ToString(), pair.Value, errorItemDic);
                    }
                    //候補がある時は候補値で変換
                    if (firstItem.CandidatePairDic.Count != 0)
                    {
                        // This candidate check runs after the branches above, so hex rows with
                        // candidate pairs also get a caption.
                        if (pair.Value >= firstItem.SignalLogicBoundary && firstItem.SignalLogicBoundary != 0)
                        {
                            firstItem = trgItemList[firstIndex];
                            //負論理表示
                            trgItemList[firstIndex].Value = GetCoiceItem(firstItem, pair.Value - firstItem.SignalLogicBoundary, errorItemDic) + SUFFIX_NEGATIVE;
                        }
                        else
                        {
                            //正論理表示
                            firstItem = trgItemList[firstIndex];
                            DCEValue = GetCoiceItem(firstItem, pair.Value, errorItemDic);
                            if (DCEValue != "")
                            {
                                trgItemList[firstIndex].Value = DCEValue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the candidate caption for value, or an empty string after recording the item and
        /// value in errorItemDic. Dictionary.Add throws if the same item fails twice in one pass.
        /// </summary>
        private string GetCoiceItem(
            ParameterSettingDataSet.DataGridItem item,
            int value,
            Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            string strRet = "";
            string name = string.Empty;
            if (item.GetCandidateCaption(value, out name, null) == StringManipulations.CandidateResults.COMPLETED)
            {
                strRet = name;
            }
            else
            {
                errorItemDic.Add(item, value.ToString());
            }
            return strRet;
        }

        /// <summary>
        /// ReadTaskの通信エラー発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void ConnectionError(object sender, ConnectionErrorEventArgs args)
        {
            // Stops the task and detaches its error and status handlers. Then, on the dispatcher,
            // it closes the progress window, reports the failure, releases communication and
            // enables the window again.
            args.Stop = true;

            ResetReadMembar();

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                progress.Close();

                //信号の取得に失敗しました。
                ShowTaskModalMessage(USB_ACCESS_ERROR, DIALOG_TITLE, (uint)MessageBoxButton.OK | (uint)MessageBoxImage.Error);

                ReleaseCommunicationState();
                this.IsEnabled = true;
            }));
        }
        #endregion

        /// <summary>
        /// RAMへ切り変えて読む場合にどれくらいはデバイスNｏを進めればいいか。
        /// </summary>
        /// <param name="deviceNo"></param>
        private static int ConvertToRamDeviceNo(int deviceNo)
        {
            // RAM device number is the ROM number plus 5000, so 120 becomes 5120;
            // ConvertToRamDeviceNo(0) yields the offset itself.
            return deviceNo + 5000;
        }

        /// <summary>
        /// Marks this window as unsafe in the global status and turns communication on.
        /// ReleaseCommunicationState reverses both and is called from the final stop handlers and
        /// from the error handler.
        /// </summary>
        private void SetCommunicationState()
        {
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.CompareWindow, false);
            CommunicationToDeviceOn();
        }

        private void ReleaseCommunicationState()
        {
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.CompareWindow, true);
            CommunicationToDeviceOff();
        }

        /// <summary>
        /// 候補がない時にonにする
        /// </summary>
        /// <param name="itemList"></param>
        /// <param name="errorItemDic"></param>
        private void SetErrorParameterItem(List<CompareDataSet.ParameterDataGridItem> itemList,
            Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            // Rows whose candidate lookup failed are reset to InitValue, keep the received number
            // as OrgValue and get IsSrcError. Every other row gets IsSrcError cleared.
            // GetParameterDisplayValue then shows a flagged row as the number in parentheses.
            foreach (var item in itemList)
            {
                bool data = false;

                if (errorItemDic.ContainsKey(item))
                {
                    item.Value = item.InitValue;

                    string orgValue = errorItemDic[item];
                    double dbVal = 0;
                    if (double.TryParse(orgValue, out dbVal))
                    {
                        item.OrgValue = dbVal;
                    }
                    data = true;
                }

                item.IsSrcError = data;
            }
        }

        /// <summary>
        /// ROM-against-RAM title, with the ROM and RAM area captions as column headers.
        /// </summary>
        private void ComparedResultDraw(CompareParamDataUserControl cpduc, List<CompareDataSet.ParameterDataGridItem> resultList)
        {
            Title = WINDOW_TITLE + "-" + originalFileName + "-" + PARAM_TITLE + LanguageXmlSettings.getValue("compareRomAndRam");
            cpduc.DataGridRedraw(resultList, HEADER_ROM_AREA, HEADER_RAM_AREA);
        }

        #region 初期表示用
        /// <summary>
        /// Clears the saved file name and date and sets the print column headers.
        /// </summary>
        private void SetPrintData(CompareDataSet dataset, string srcHeader, string trgHeader)
        {
            dataset.FileName = string.Empty;
            dataset.SaveDate = string.Empty;
            dataset.SrcHeader = srcHeader;
            dataset.TrgHeader = trgHeader;
        }
        #endregion 初期表示用
    }
}
