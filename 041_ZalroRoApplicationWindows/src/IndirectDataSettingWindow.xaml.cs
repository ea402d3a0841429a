/*
 * Edits a table of indirect data values, each row carrying a device address, unit, increment,
 * range, name and comment, loaded from XML files and exchanged with a USB device. Setup reads the
 * P161 unit candidate lists from the parameter setting file, then builds rows from the standard
 * indirect file. Opening a user file later overwrites those rows by position, and
 * UpdateSettingAndCommandUnit rescales the shown values by each row's increment. Device transfers
 * move values in chunks of 14 plus 13 unit words, under global safety flags that also block
 * closing. The cccLock and reinput flags coordinate edit commits across the grid's key, mouse and
 * scroll handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml;

using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;

using ApplicationSettings = ZalroRo.Application.Data.GlobalVariableSet;
using XmlDocuments = ZalroRo.Common.Xml.XmlDocuments;

namespace ZalroRo.Application.Windows
{
    // IndirectDataSettingWindow.xaml の相互作用ロジック
    public partial class IndirectDataSettingWindow : WindowBase, ICreateWithNewFile
    {
        #region メンバ変数

        // ディレクトリ
        private string filePathSTD = "";
        /// <summary>
        /// Full path of the file this window is tied to. It is empty for an untitled table, after
        /// setup, and when LoadIndirectDataNameFromDevice finds a different name on the device.
        /// saveButton_Click overwrites this path directly when it is set.
        /// </summary>
        private string filePath = "";
        /// <summary>
        /// Name shown after WINDOW_TITLE. WindowBase_Loaded fills it with the untitled text plus
        /// fileExt and dataFileSuffix when it is empty. SaveIndirectDataNameToDevice falls back to
        /// it when filePath is empty.
        /// </summary>
        private string fileName = "";

        // ファイルフィルター

        private string openFileFilter = "";
        /// <summary>
        /// Built once in the constructor by formatting the indirectDataSaveFileFilter text with
        /// series, controller, extension and suffix; SelectSaveFile reads it.
        /// </summary>
        private string saveFileFilter = "";
        /// <summary>
        /// A dot plus the extension from CreateExtension. It is the DefaultExt of both file dialogs
        /// and ends generated file names, before dataFileSuffix.
        /// </summary>
        private string fileExt = "";
        /// <summary>
        /// Either empty or an underscore followed by the FileSuffix setting. It is appended after
        /// fileExt, so names end like Untitled.ext_S.
        /// </summary>
        private string dataFileSuffix = "";

        // 間接値ファイル種別　読込みファイル判定
        private bool isSettingFile = true;

        /// <summary>
        /// Model type, function and accepted file types that CheckInputFile passes to the base
        /// check. The constructor sets them to DeviceSeriesEng, the driver function key and
        /// DAT_IndirectData.
        /// </summary>
        private string extCheckModelType = "";
        private string extCheckFunction = "";
        private List<ResourceUtility.FileType> extCheckFileTypes = new List<ResourceUtility.FileType>();

        /// <summary>
        /// Current setting unit text. The Set methods below keep it paired with settingUnitValue_,
        /// its index in settingUnitsList_, and SaveIndirectDataFile writes that index to unit_data.
        /// </summary>
        private string settingUnit_ = "";
        /// <summary>
        /// Current command unit text. UpdateSettingAndCommandUnit uses it as the increment for
        /// setting-file rows whose ref_precision is P161. It is paired with commandUnitValue_ in
        /// commandUnitsList_.
        /// </summary>
        private string commandUnit_ = "";
        /// <summary>
        /// Parameter setting file loaded in InitializeDataSet. SettingDefaultParam scans its
        /// parameter elements for the P161 unit candidate lists.
        /// </summary>
        private XmlDocument defaultXml;
        /// <summary>
        /// Compare windows opened modelessly from this window. While the list is not empty, the
        /// compare button activates the first one and closing this window is refused with their
        /// titles.
        /// </summary>
        private List<CompareWindow> compareWindows = new List<CompareWindow>();
        /// <summary>
        /// Shared USB object from Usb.GetUsbObjet. Its IsOpen and IsOpenReason decide what UsbOpen
        /// reports.
        /// </summary>
        private Usb.Usb usb;
        private int settingUnitValue_;
        private int commandUnitValue_;
        /// <summary>
        /// Value-column cell of the row that was current when editing began. CommitEditKeyDown
        /// makes this cell current again after an F2 commit.
        /// </summary>
        private DataGridCellInfo info;
        private int rowIndex;
        /// <summary>
        /// Set by the out-of-range and forbidden-value row handlers while a commit runs. Callers
        /// clear it before CommitEdit; if it comes back true, they reopen the editor instead of
        /// moving on.
        /// </summary>
        private bool reinput;
        /// <summary>
        /// While true, indirectDataDataGrid_CurrentCellChanged skips its own commit-and-reset. This
        /// stops the handlers that clear CurrentItem and restore CurrentCell from triggering that
        /// block again.
        /// </summary>
        private bool cccLock = false;
        /// <summary>
        /// True while unitConverteButton_Click converts units.
        /// settingValue_InputValueChangedHandler then skips its per-change range check, and the
        /// button reports the out-of-range rows once itself.
        /// </summary>
        private bool unitConvertedFlg = false;
        /// <summary>
        /// Text of the name, value or comment cell when it becomes current, or the character from
        /// an IME key press that starts editing.
        /// </summary>
        private string firstStr = "";
        #endregion

        #region メンバ定数

        /// <summary>
        /// Path of the parameter setting file. It is readonly but is assigned in the constructor
        /// from GetParameterSettingFilePath.
        /// </summary>
        private readonly string PARAMETER_FILE = "";

        private readonly string WINDOW_TITLE = LanguageXmlSettings.getValue("indirectDataTitle");
        private readonly string FILE_TITLE_NONE = LanguageXmlSettings.getValue("commonUntitledFile");

        // ダイアログタイトル
        private readonly string VPH_COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
        private readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("commonDialogTitle");

        // 表示文言
        private readonly string SAVE_MESSAGE = LanguageXmlSettings.getValue("commonDialogSaveMessage");
        private readonly string DIALOG_DATA_ERROR = LanguageXmlSettings.getValue("commonDialogDataError");
        private readonly string DIALOG_FORBIDDEN_STR = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        private readonly string DIALOG_OUT_OF_VALUE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");
        private readonly string READ_FROM_DEVICE = LanguageXmlSettings.getValue("commonDialogReadFromDevice");
        private readonly string USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        private readonly string ERROR_READ_XML = LanguageXmlSettings.getValue("commonDialogErrorReadXml");
        private readonly string WRITE_TO_DEVICE = LanguageXmlSettings.getValue("commonDialogWriteToDevice");

        private readonly string FILTER = LanguageXmlSettings.getValue("indirectDataFileFilter");
        private readonly string OLD_FILTER = LanguageXmlSettings.getValue("indirectDataOldFileFilter");
        private readonly string ALL_FILE_FILTER = LanguageXmlSettings.getValue("commonAllFileFilter");
        private readonly string DRIVER = LanguageXmlSettings.getValue("commonDriver");
        private readonly string CONTROLER = LanguageXmlSettings.getValue("commonControler");
        private readonly string FREE_CURVE = LanguageXmlSettings.getValue("commonFreeCurve");
        private readonly string RUNNING_STOP = LanguageXmlSettings.getValue("commonRunningStop");
        private readonly string WARNNING_CHANGE_DEVICE_FUNCTION = LanguageXmlSettings.getValue("programSettingWarnningChangeDeviceFunction");

        private readonly string MESSAGE_SETTING_DATA_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        private readonly string MESSAGE_NO_REQUIRED_ITEM = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");

        private readonly string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        private readonly string WNG_DATACOMPARE_OPEN = LanguageXmlSettings.getValue("commonWarnningChildrenOpen");
        private readonly string INDIRECT_DATA_EDIT_FILE = LanguageXmlSettings.getValue("commonDialogWarningEditedFile_Indirect");

        private readonly string WARNNING_NONMACTH_DEVICE = LanguageXmlSettings.getValue("indirectDataNonMacth");
        private readonly string COMPARE_DEVICE = LanguageXmlSettings.getValue("indirectDataCompare");

        private readonly string CANT_SEND_PARAM = LanguageXmlSettings.getValue("indirectDataWarnningCantSend_Param");
        private readonly string CANT_SEND_PROGRAM = LanguageXmlSettings.getValue("indirectDataWarnningCantSend_Program");
        private readonly string CANT_SEND_INDI = LanguageXmlSettings.getValue("indirectDataWarnningCantSend_indeirect");
        private readonly string CANT_SEND_FREECURVE = LanguageXmlSettings.getValue("indirectDataWarnningCantSend_freecurve");
        private readonly string CANT_SEND_BULK = LanguageXmlSettings.getValue("indirectDataWarnningCantSend_bulkdata");

        private readonly string CANT_RECEIVE_PARAM = LanguageXmlSettings.getValue("indirectDataWarnningCantReceive_Param");
        private readonly string CANT_RECEIVE_PROGRAM = LanguageXmlSettings.getValue("indirectDataWarnningCantReceive_Program");
        private readonly string CANT_RECEIVE_INDI = LanguageXmlSettings.getValue("indirectDataWarnningCantReceive_indeirect");
        private readonly string CANT_RECEIVE_FREECURVE = LanguageXmlSettings.getValue("indirectDataWarnningCantReceive_freecurve");
        private readonly string CANT_RECEIVE_BULK = LanguageXmlSettings.getValue("indirectDataWarnningCantReceive_bulkdata");

        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");
        private readonly string COMMON_CANNOT_WRITE_FILE_ERROR = LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");

        private readonly string COMMON_UNIT_UNMATCH_MESSAGE = LanguageXmlSettings.getValue("commonUnitUmMatch");
        private readonly string COMMON_UNIT_MATCH_MESSAGE = LanguageXmlSettings.getValue("commonUnitMatch");
        private readonly string COMMON_CONVERT_UNIT_MESSAGE = LanguageXmlSettings.getValue("commonConvertUnits");
        private readonly string COMMON_CONVERTED_VALUE_OUT_OF_RANGE = LanguageXmlSettings.getValue("commonConvertedValueOutOfRangeError");
        private string settingUnitsDeviceNo = "";
        private string settingUnitsCandidate = "";
        private string commandUnitsDeviceNo = "";
        private string commandUnitsCandidate = "";
        private const string BLANK = "";
        /// <summary>
        /// Text limits used when a row's min_value or max_value is missing or fails its check. They
        /// stay strings and are rescaled by ConvertInputValue like file values.
        /// </summary>
        private readonly string DEFAULT_MAX_VALUE = "99999999";
        private readonly string DEFAULT_MIN_VALUE = "-99999999";
        private const string RUNNING_INDIRECT = "indirect";
        private const string RUNNING_NONE = "none";
        private readonly static string INDIRECT_DATA = LanguageXmlSettings.getValue("commonIndirectData");

        // 表示制御ファイル
        private const string VISIBILITY_FILE = ".\\Visibilities\\IndirectSettingVisibility.xml";

        // 判定結果
        private const int CORRECT = 0;

        private const int OPTION__ATTRIBUTE_ERROR = 1;
        private const int REQUIRED_ATTRIBUTE_ERROR = 2;
        /// <summary>
        /// Largest number of long values moved in one USB call; reads and writes walk the rows in
        /// chunks of this size.
        /// </summary>
        private const int USB_MAX_GET_COUNT = 14;
        private const int USB_WORD_MAX_GET_COUNT = 28;
        /// <summary>
        /// Number of unit words read from and written to the first row's UnitAddress. The read
        /// progress also counts them as extra steps.
        /// </summary>
        private const int UNIT_DATAS_COUNT = 13;
        //-入力単位->下位の単位、表示単位->上位の単位のリスト
        private List<string> settingUnitsList_;
        /// <summary>
        /// Command unit candidates that SettingDefaultParam splits from the P161 candidate
        /// attribute. GetFileUnit and the device reads turn unit indices into text through this
        /// list.
        /// </summary>
        private List<string> commandUnitsList_;

        // XML定数
        private const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
        private const string XML_START_TAG = "<parameters>";
        private const string XML_END_TAG = "</parameters>";

        private const string XML_TAG_SOFTWARE_INFO_START = "<software_info";
        private const string XML_ATTRIBUTE_VERSION = " version=\"";
        private const string XML_TAG_SOFTWARE_INFO_END = "\"/>";

        /// <summary>
        /// Writes the command unit index first and the setting unit index second. GetFileUnit reads
        /// them back by attribute name, so their order does not matter there.
        /// </summary>
        private const string XML_UNITDATA = "<unit_data command_unit=\"{0}\" setting_unit=\"{1}\" />";

        private const string XML_PARAMETER_START_TAG = "<parameter ";
        private const string XML_EQUAL_START = "=\"";
        private const string XML_EQUAL_END = "\" ";
        private const string XML_PARAMETER_END_TAG = "/>";

        // 属性
        private const string PARAMETER_NO = "parameter_no";
        private const string INDIRECT_NO = "indirect_no";
        private const string DEVICE_NO = "device_no";
        private const string UNIT_CANDIDATE = "unit_candidate";
        private const string UNIT_CANDIDATE_VALUE = "unit_candidate_value";
        private const string UNIT = "unit";
        private const string REF_UNIT = "ref_unit";
        private const string PRECISION = "precision";
        private const string REF_PRECISION = "ref_precision";
        private const string MIN_VALUE = "min_value";
        private const string MAX_VALUE = "max_value";
        private const string VALUE = "value";
        private const string NAME = "name";
        private const string INIT_VALUE = "init_value";
        private const string COMMENT = "comment";

        private const string PRECISION_CANDIDATE = "precision_candidate";
        private const string UNIT_ADDRESS = "unit_address";
        private const string UNIT_ADDRESS_POS = "unit_address_pos";

        /// <summary>
        /// Version assumed when a file has no usable software_info version. It is also the
        /// reference passed to SoftManage.VersionCheck to choose between indirect_no and
        /// parameter_no.
        /// </summary>
        private const string FILE_VERSION_01 = "0.0.0.8";

        private const string FILE_VERSION_02 = "0.0.0.9";

        private const string TAB = "\t";
        private const string CR = "\r";

        // 定数
        private const int LOG_EVENT_ID = 20818;

        #endregion メンバ定数

        //エラーチェックが途中で終わったとき以降の処理を行わないようにするフラグ
        private int currentErrorLevel = 0;

        #region プロパティ

        /// <summary>
        /// 設定単位(File->Window)
        /// </summary>
        /// <param name="unit">単位</param>
        public void SetSettingUnit(string unit)
        {
            // IndexOf yields -1 when the text is not among the candidates. This needs
            // settingUnitsList_ already filled by SettingDefaultParam; a null list throws here.
            settingUnit_ = unit;
            settingUnitValue_ = this.settingUnitsList_.IndexOf(unit);
        }

        /// <summary>
        /// 設定単位(File->Window)
        /// </summary>
        /// <param name="unit">単位の添え字</param>
        public void SetSettingUnitValue(int unit)
        {
            // The list indexer throws ArgumentOutOfRangeException for an index outside
            // settingUnitsList_. Inside OpenIndirectFile, that lands in its catch, which retries
            // the file as the old CSV format.
            settingUnit_ = settingUnitsList_[unit];
            settingUnitValue_ = unit;
        }


        /// <summary>
        /// 設定単位(Window->File)
        /// </summary>
        /// <returns>単位</returns>
        public string GetSettingUnit()
        {
            return settingUnit_;
        }

        /// <summary>
        /// 設定単位(Window->File)
        /// </summary>
        /// <returns>単位(Window)</returns>
        public int GetSettingUnitValue()
        {
            return settingUnitValue_;
        }

        /// <summary>
        /// 設定単位(File->Window)
        /// </summary>
        /// <param name="unit">単位</param>
        public void SetCommandUnit(string unit)
        {
            // Same pairing as SetSettingUnit, but against commandUnitsList_; the index is -1 when
            // the text is not a candidate.
            commandUnit_ = unit;
            commandUnitValue_ = commandUnitsList_.IndexOf(unit);
        }

        /// <summary>
        /// 設定単位(File->Window)
        /// </summary>
        /// <param name="unit">単位の添え字</param>
        public void SetCommandUnitValue(int unit)
        {
            // Throws for an index outside commandUnitsList_, as SetSettingUnitValue does for
            // setting units.
            commandUnit_ = commandUnitsList_[unit];
            commandUnitValue_ = unit;
        }


        /// <summary>
        /// 設定単位(Window->File)
        /// </summary>
        /// <returns>単位</returns>
        public string GetCommandUnit()
        {
            return commandUnit_;
        }

        /// <summary>
        /// 設定単位(Window->File)
        /// </summary>
        /// <returns>単位(Window)</returns>
        public int GetCommandUnitValue()
        {
            return commandUnitValue_;
        }

        /// <summary>
        /// Keeps the worst error level seen in one SetIndirectFileToDataSet pass. Setting a lower
        /// value is ignored, so after 2 a later 1 or 0 leaves it at 2. Only direct writes to
        /// currentErrorLevel reset it.
        /// </summary>
        private int CurrentErrorLevel
        {
            get
            {
                return currentErrorLevel;
            }
            set
            {
                if (currentErrorLevel < value)
                {
                    currentErrorLevel = value;
                }
            }
        }
        #endregion プロパティ

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IndirectDataSettingWindow()
        {
            // Resolves the standard indirect file and parameter file paths and applies the global
            // units. It then builds file names and dialog filters from the global series,
            // controller, extension and suffix.
            usb = Usb.Usb.GetUsbObjet();
            string versionDirPath = ApplicationSettings.getMergedSTDRelativePath(ApplicationSettings.getDataVersion());
            string deviceMotorName = GetGlobalKeyValue(ApplicationSettings.GlobalKeys.DeviceSeriesEng);
            // Standard indirect file under the merged STD folder for the current data version.
            // OpenIndirectFile reads it when isStd is true.
            filePathSTD = System.IO.Path.Combine(versionDirPath, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, deviceMotorName, ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.STD_IndirectData, ResourceUtility.MOTORCLS_ALL, "", true));
            PARAMETER_FILE = GetParameterSettingFilePath();
            InitializeComponent();
            // Needs settingUnitsList_ and commandUnitsList_ already filled from the parameter
            // file; a null list would throw inside IndexOf.
            SetSettingUnit(GetGlobalSettingUnit());
            SetCommandUnit(GetGlobalCommandUnit());
            dataFileSuffix = GetGlobalKeyValue(ApplicationSettings.GlobalKeys.FileSuffix);
	        // A suffix X becomes _X, so names read like Untitled.ext_X; an empty suffix adds
	        // nothing.
	        if (dataFileSuffix.Length > 0)
	        {
        		dataFileSuffix = "_" + dataFileSuffix;
	        }

            string serise = GetGlobalKeyValue(ApplicationSettings.GlobalKeys.TypeOfSeries);
            string controller = GetGlobalKeyValue(ApplicationSettings.GlobalKeys.DriverFunctionKey);
            // CreateExtension reads DeviceSeriesEng; fileExt and both filters reuse its result.
            string extension = CreateExtension();

            fileExt = "." + extension;

            saveFileFilter = string.Format(LanguageXmlSettings.getValue("indirectDataSaveFileFilter"), serise, controller, extension, dataFileSuffix);
            // The open filter starts with the indirect file entry, then optionally the old-format
            // entry, then all files.
            openFileFilter = CreateOpenFileFilter(serise, controller, extension);

            string oldFileExt = ".*";
            // Only the first old extension is offered. With none, oldFileExt stays .* and no
            // old-format entry is added.
            List<string> extOlds = ResourceUtility.GetExtensionOld(deviceMotorName, extension);
            if (extOlds.Count > 0) { oldFileExt = "." + extOlds[0]; }
            if (oldFileExt != ".*")
            {
                // Adds an entry shaped like Series-Controller label(*.old)|*.old, taking the label
                // from OLD_FILTER.
                openFileFilter = openFileFilter + "|"
                                       + serise + "-" + controller + " " + OLD_FILTER
                                       + "(*" + oldFileExt + ")" + "|*" + oldFileExt;
            }
            // The all-files entry comes last; CheckInputFile still screens whatever is picked in
            // SelectFile.
            openFileFilter = openFileFilter + "|" + ALL_FILE_FILTER + "(*.*)" + "|*.*";

            (this.Data as IndirectDataSettingDataSet).NoFileName = FILE_TITLE_NONE + fileExt + dataFileSuffix;

            // These values later make CheckInputFile accept only DAT_IndirectData files of this
            // model and function.
            this.extCheckModelType = deviceMotorName;
            this.extCheckFunction = controller;
            this.extCheckFileTypes.Clear();
            this.extCheckFileTypes.Add(ResourceUtility.FileType.DAT_IndirectData);

        }
        #endregion コンストラクタ

        #region イベント処理

        /// <summary>
        /// ウィンドウ種別
        /// </summary>
        /// <returns>ウィンドウ種別</returns>
        protected override WindowManager.Types WindowType()
        {
            return WindowManager.Types.IndirectDataSetting;
        }

        /// <summary>
        /// WindowBase初期化完了(Initializedイベント)時
        /// </summary>
        /// <param name="e">A System.EventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            // Hooks the grid events, applies the global units to the rows, and registers the
            // window with WindowManager.
            base.OnInitialized(e);

            // セルカレント変更イベント
            this.indirectDataDataGrid.CurrentCellChanged += new EventHandler<EventArgs>(this.indirectDataDataGrid_CurrentCellChanged);
            // OnClosed removes each handler added here, using an equal delegate.
            this.indirectDataDataGrid.PreparingCellForEdit += new EventHandler<DataGridPreparingCellForEditEventArgs>(this.indirectDataDataGrid_PreparingCellForEdit);
            this.indirectDataDataGrid.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(this.indirectDataDataGrid_CellEditEnding);

            // Applying units rewrites row values, which can raise the rows' value-changed handler
            // and mark the data dirty; the next line clears that flag.
            ReflectSettingAndCommandUnit();
            ((this.Data as IndirectDataSettingDataSet)).IsDirty = false;

            // The serialNumber_ returned here identifies this window when OnClosed removes it.
            WindowManager.Instance.AddManagedWindow(
                WindowManager.Types.IndirectDataSetting,
                new ViewModel.WindowStatus(this),
                out this.serialNumber_);
        }

        /// <summary>
        /// データ初期化時に使用するデータセットのインスタンスの作成を行う。
        /// </summary>
        /// <returns>作成したインスタンス</returns>
        protected override ZalroRo.Common.Data.DataSet CreateDataSetInstance()
        {
            return new IndirectDataSettingDataSet();
        }

        /// <summary>
        /// データ初期化
        /// </summary>
        /// <param name="data">データセットのインスタンス</param>
        protected override void InitializeDataSet(ZalroRo.Common.Data.DataSet data)
        {
            // Builds the initial table. It reads the P161 unit lists, then loads the standard
            // indirect file as fresh rows and leaves the window untitled.
            IndirectDataSettingDataSet indDs = data as IndirectDataSettingDataSet;

            indDs.IsDirty = false;
            ApplicationSettings ds = ApplicationSettings.Instance;

            // Loaded before SettingDefaultParam, which iterates this document rather than the path
            // it is given.
            this.defaultXml = XmlDocuments.GetXmlDocument(this.PARAMETER_FILE);

            try
            {
                // Must run before any SetSettingUnit or SetCommandUnit call, because those methods
                // look up the lists filled here.
                SettingDefaultParam(this.PARAMETER_FILE);
                isSettingFile = true;
                // With isSettingFile true, SetIndirectFileToDataSet creates rows, hooks their
                // input events and sets InitValue, instead of copying into existing rows.
                OpenIndirectFile(indDs, true);

                // The standard file serves as a template, so no path, name or title is kept and a
                // later save asks for a name.
                this.filePath = "";
                this.fileName = "";
                indDs.Title = "";

                SetDataGrid();
            }
            catch (Exception ex)
            {
                // Any failure during setup is shown with its full exception text, and the rows
                // stay as far as loading got.
                MessageBox.Show(ex.ToString(), DIALOG_TITLE,
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// データが変更された場合の処理
        /// </summary>
        /// <param name="data">データセットのインスタンス</param>
        /// <param name="chgVar">変更された変数のインスタンス</param>
        protected override void OnDataChanged(ZalroRo.Common.Data.DataSet data, Object chgVar)
        {
            // 今の所何もしない
        }

        /// <summary>
        /// コントロールの変更通知を受け取った場合の処理
        /// </summary>
        /// <param name="data">データセットのインスタンス</param>
        /// <param name="chgCtrl">変更されたControlのインスタンス</param>
        protected override void OnControlChanged(ZalroRo.Common.Data.DataSet data, Control chgCtrl)
        {
            // 今のところ何もしない
        }

        /// <summary>
        /// ファイル拡張子取得キー
        /// </summary>
        /// <returns>拡張子取得キー</returns>
        protected override string getExtWindowKey()
        {
            // Key the base class uses to look up the extension character for this window.
            return "extCharForIndirectData";
        }

        /// <summary>
        /// 個別表示制御設定ファイルのパス。
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            get
            {
                return new Uri(VISIBILITY_FILE, UriKind.Relative);
            }
        }

        /// <summary>
        /// 機能区分取得関数
        /// </summary>
        /// <returns>機能区分</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// XMLファイル種別
        /// </summary>
        /// <returns>XMLファイル種別</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_EditIndirectData;
        }

        /// <summary>
        /// ファイルを開く(ダイアログ)
        /// </summary>
        /// <returns>ファイルパス</returns>
        public string SelectFile()
        {
            // Returns null when the dialog is cancelled or when the chosen file fails
            // CheckInputFile.
            string filePath = null;
            string fileName = "";
            string directryName = "";

            // ダイアログの表示
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            // Starts in the directory remembered by the last successful open or save.
            dlg.InitialDirectory = Settings.GetValue("currentdirectory").ToString();
            dlg.FileName = "";
            dlg.DefaultExt = this.fileExt;
            dlg.Filter = this.openFileFilter;
            dlg.RestoreDirectory = true;

            // Because of &&, the file check runs only after OK. A rejected file gives null and its
            // folder is not stored.
            if ((this.showFileDialog(dlg) == System.Windows.Forms.DialogResult.OK) && (this.CheckInputFile(dlg.FileName)))
            {
                filePath = dlg.FileName;
                fileName = System.IO.Path.GetFileName(filePath);
                // Removing the file name leaves the folder with its trailing separator, e.g.
                // dir\\a.ext gives dir\\.
                directryName = filePath.Replace(fileName, "");
                Settings.SetValue("currentdirectory", directryName, true);
            }

            return filePath;
        }

        /// <summary>
        /// ファイルチェック
        /// </summary>
        /// <param name="filePath">開くファイルフルパス</param>
        /// <returns>判定結果</returns>
        public override bool CheckInputFile(string filePath)
        {
            // Delegates to the base check with the model type, function and file types set in the
            // constructor. A failure is reported with the commonNonIndirectFileError text.
            return this.CheckInputFile(
                filePath, this.extCheckModelType, this.extCheckFunction,
                this.extCheckFileTypes, VPH_COMMON_DIALOGTITLE, "commonNonIndirectFileError", false);
        }

        /// <summary>
        /// ファイルパス及び、ファイル名と、表示名を引数により設定する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public void SetFile(string path)
        {
            // Only records the path and title; OpenFile must be called afterwards to read the
            // file.
            this.filePath = path;
            this.fileName = System.IO.Path.GetFileName(path);
            this.Title = this.WINDOW_TITLE + this.fileName;
        }

        /// <summary>
        /// ファイルを開く
        /// </summary>
        /// <returns>結果 true:成功 false:失敗</returns>
        public bool OpenFile()
        {
            // Loads the file at filePath into the existing rows, then rescales the values through
            // UpdateSettingAndCommandUnit.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            // Indirectファイルを読込む
            bool retStatus = OpenIndirectFile(indDs, false);

            if (retStatus == true)
            {
                // The default convertsValues true scales the file's raw numbers into shown units,
                // e.g. a stored 250 with increment 0.1 shows 25.
                UpdateSettingAndCommandUnit();
            }
            return retStatus;
        }


        /// <summary>
        /// ファイルを開く(比較機能用, 出力値範囲チェックをせずインプットする)
        /// </summary>
        /// <returns>結果 true:成功 false:失敗</returns>
        public bool OpenFileByCompareWindow(bool isCheckValue = true)
        {
            // Same as OpenFile, but isCheckValue false switches off each row's input check while
            // file values are assigned. Out-of-range values are therefore kept for comparison.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            // Indirectファイルを読込む
            bool retStatus = OpenIndirectFile(indDs, false, isCheckValue);

            if (retStatus == true)
            {
                UpdateSettingAndCommandUnit();
            }
            return retStatus;
        }


        /// <summary>
        /// Indirectファイルを開く
        /// </summary>
        /// <param name="indDs">IndirectDataSettingDataSet</param>
        /// <param name="isStd">Indirect標準ファイル読込みフラグ（ダイヤログ初期化なし）</param>
        /// <returns>結果 true:成功 false:失敗</returns>
        private bool OpenIndirectFile(IndirectDataSettingDataSet indDs, bool isStd, bool isCheckValue = true)
        {
            // Reads either the standard file (isStd) or filePath and fills the rows through
            // SetIndirectFileToDataSet, then reacts to its error level. Any exception falls back
            // to the old CSV reader.
            bool retStatus = true;
            string fileVersion = "";
            string settingUnit = "";
            string commandUnit = "";
            int errorLevel = 0;
            XmlNodeList nodeList = null;

            try
            {
                XmlDocument xmlParameter = new XmlDocument();
                if (isStd)
                {
                    // The standard file carries no unit_data, so its units come from the global
                    // settings.
                    xmlParameter = XmlDocuments.GetXmlDocument(this.filePathSTD);
                    settingUnit = GetGlobalSettingUnit();
                    commandUnit = GetGlobalCommandUnit();
                }
                else
                {
                    //ファイルを読込む
                    xmlParameter.Load(filePath);
                    //ファイルからバージョン情報を取得する。
                    fileVersion = GetFileVersion(xmlParameter);

                    //ファイルから単位のCB添え字を取得する。
                    XmlNodeList parameterList = xmlParameter.GetElementsByTagName("parameter");
                    // Present in files written by SaveIndirectDataFile; when it is absent,
                    // GetFileUnit derives the units from the parameter elements.
                    XmlNode unitData = xmlParameter.SelectSingleNode("//parameters/unit_data");

                    //使用する単位の番号を取得する。図表が１つのファイルは後の単位で設定する。
                    int settingUnitValue;
                    int commandUnitValue;
                    // The file's unit indices become the window's units before the rows are
                    // filled, so the rows are built with the file's units.
                    this.GetFileUnit(parameterList, unitData, out settingUnitValue, out commandUnitValue);

                    this.SetSettingUnitValue(settingUnitValue);
                    this.SetCommandUnitValue(commandUnitValue);

                    settingUnit = settingUnit_;
                    commandUnit = commandUnit_;

                }

                //nodeListへ変換した値を設定する。
                nodeList = xmlParameter.GetElementsByTagName("parameter");
                // fileVersion stays empty for the standard file; isStd then forces indirect_no for
                // the number.
                errorLevel = this.SetIndirectFileToDataSet(indDs, nodeList, fileVersion, settingUnit, commandUnit, isStd, isCheckValue);

                //エラーがあった場合には、そのレベルによってダイアログを開くのを変える。
                switch (errorLevel)
                {
                    // 0 means every required and optional attribute passed.
                    case CORRECT:
                        {
                            retStatus = true;
                            break;
                        }
                    //故障警告ダイアログのみ開く
                    case OPTION__ATTRIBUTE_ERROR:
                        {
                            // An optional min or max value was invalid and was replaced by a
                            // default; the file still opens after the warning.
                            System.Windows.MessageBox.Show(MESSAGE_SETTING_DATA_ERROR, DIALOG_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }
                    //必須項目警告ダイアログのみ開く
                    case REQUIRED_ATTRIBUTE_ERROR:
                        {
                            // A required attribute was missing or bad. The window closes, and
                            // returning false stops the caller from showing it.
                            System.Windows.MessageBox.Show(MESSAGE_NO_REQUIRED_ITEM, DIALOG_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                            Close();
                            retStatus = false;
                            break;
                        }
                    //どっちも開く
                    default:
                        {
                            // Any other level is treated as success.
                            retStatus = true;
                            break;
                        }
                }
                // Loading does not count as an edit, even if assigning values raised the change
                // handlers.
                indDs.IsDirty = false;
            }
            catch
            {
                // Any exception, including an XML parse error or a row index out of range, retries
                // the path as the comma-separated old format. That reader clears the rows first.
                retStatus = this.SetOldFileToDataSet(this.filePath);

                if (!retStatus)
                {
                    System.Windows.MessageBox.Show(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonNonIndirectFileError") + this.filePath,
                        DIALOG_TITLE,
                        System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // Old-format rows are built fresh, so later unit updates treat them like a
                // standard load.
                isSettingFile = true;

            }

            return retStatus;
        }

        /// <summary>
        /// XmlNodeListの値を、dataSetに設定する。
        /// </summary>
        /// <param name="nodeList">ファイルから読み込んだ各設定ごとのXmlNode。</param>
        /// <returns>戻り値。</returns>
        public int SetNodeListToDataSet(XmlNodeList nodeList)
        {
            // Alternate loader that reads indirect_no directly, uses the window's current units
            // and limits value to ±99999999. It builds fresh rows like SetIndirectFileToDataSet,
            // but into existing rows it copies only value, precision and comment.
            int errorLevel = 0;
            double precision;
            int minMaxValue;
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            List<IndirectDataSettingDataSet.DataGridItem> dataGridItemList = new List<IndirectDataSettingDataSet.DataGridItem>();

            foreach (XmlElement target in nodeList)
            {
                // Each required attribute below that is missing or empty stops the whole loop with
                // REQUIRED_ATTRIBUTE_ERROR. The rows gathered so far are still registered after
                // the loop.
                IndirectDataSettingDataSet.DataGridItem dataGridItem = new IndirectDataSettingDataSet.DataGridItem(this.GetSettingUnit(), this.GetCommandUnit());
                // ナンバー
                if (CheckRequiredAttributeValue(target, INDIRECT_NO))
                {
                    dataGridItem.ParameterNo = LanguageXmlSettings.getTranslatedValue(target.Attributes[INDIRECT_NO]);
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    break;
                }

                // デバイスナンバー
                if (CheckRequiredAttributeValue(target, DEVICE_NO))
                {
                    dataGridItem.DeviceNo = LanguageXmlSettings.getTranslatedValue(target.Attributes[DEVICE_NO]);
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    break;
                }

                // 単位候補
                if (CheckRequiredAttributeValue(target, UNIT_CANDIDATE))
                {
                    dataGridItem.UnitCandidate = LanguageXmlSettings.getTranslatedValue(target.Attributes[UNIT_CANDIDATE]);
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    break;
                }
                // 単位候補値
                if (CheckRequiredAttributeValue(target, UNIT_CANDIDATE_VALUE))
                {
                    dataGridItem.UnitCandidateValue = LanguageXmlSettings.getTranslatedValue(target.Attributes[UNIT_CANDIDATE_VALUE]);
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    break;
                }
                // 単位
                if (CheckRequiredAttributeValue(target, UNIT))
                {
                    dataGridItem.SetUnit(LanguageXmlSettings.getTranslatedValue(target.Attributes[UNIT]));
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    break;
                }

                // 基準単位
                if (CheckRequiredAttributeValue(target, REF_UNIT))
                {
                    dataGridItem.RefUnit = LanguageXmlSettings.getTranslatedValue(target.Attributes[REF_UNIT]);
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    break;
                }

                // 精度
                if (target.HasAttribute(PRECISION) &&
                    CheckAndConvertDoubleValue(LanguageXmlSettings.getTranslatedValue(target.Attributes[PRECISION]),
                                           1e-09,
                                           1,
                                           out precision))
                {
                    // Reached only when precision parses between 1e-09 and 1. Otherwise the row
                    // keeps the item's own default precision and no error level is set.
                    dataGridItem.Precision = LanguageXmlSettings.getTranslatedValue(target.Attributes[PRECISION]);
                }

                // 基準精度
                if (CheckRequiredAttributeValue(target, REF_PRECISION))
                {
                    dataGridItem.RefPrecision = LanguageXmlSettings.getTranslatedValue(target.Attributes[REF_PRECISION]);
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    break;
                }


                // 最小値
                if (target.HasAttribute(MIN_VALUE))
                {
                    // min_value must be an int from int.MinValue to 0. For example -500 passes,
                    // but 5 falls back to DEFAULT_MIN_VALUE with OPTION__ATTRIBUTE_ERROR.
                    if (CheckAndConvertIntValue(LanguageXmlSettings.getTranslatedValue(target.Attributes[MIN_VALUE]),
                                            int.MinValue,
                                            0,
                                            out minMaxValue))
                    {
                        dataGridItem.MinValue = LanguageXmlSettings.getTranslatedValue(target.Attributes[MIN_VALUE]);
                        dataGridItem.OrgMinValue = LanguageXmlSettings.getTranslatedValue(target.Attributes[MIN_VALUE]);
                    }
                    else
                    {
                        dataGridItem.MinValue = DEFAULT_MIN_VALUE;
                        dataGridItem.OrgMinValue = DEFAULT_MIN_VALUE;
                        errorLevel = OPTION__ATTRIBUTE_ERROR;
                    }
                }
                else
                {
                    dataGridItem.MinValue = DEFAULT_MIN_VALUE;
                    dataGridItem.OrgMinValue = DEFAULT_MIN_VALUE;
                }

                // 最大値
                if (target.HasAttribute(MAX_VALUE))
                {
                    // max_value must be an int from 0 to int.MaxValue; a negative or unparsable
                    // text falls back to DEFAULT_MAX_VALUE.
                    if (CheckAndConvertIntValue(LanguageXmlSettings.getTranslatedValue(target.Attributes[MAX_VALUE]),
                                            0,
                                            int.MaxValue,
                                            out minMaxValue))
                    {
                        dataGridItem.MaxValue = LanguageXmlSettings.getTranslatedValue(target.Attributes[MAX_VALUE]);
                        dataGridItem.OrgMaxValue = LanguageXmlSettings.getTranslatedValue(target.Attributes[MAX_VALUE]);
                    }
                    else
                    {
                        dataGridItem.MaxValue = DEFAULT_MAX_VALUE;
                        dataGridItem.OrgMaxValue = DEFAULT_MAX_VALUE;
                        errorLevel = OPTION__ATTRIBUTE_ERROR;
                    }
                }
                else
                {
                    dataGridItem.MaxValue = DEFAULT_MAX_VALUE;
                    dataGridItem.OrgMaxValue = DEFAULT_MAX_VALUE;
                }

                // 設定値
                if (target.HasAttribute(VALUE))
                {
                    // An out-of-range value sets REQUIRED_ATTRIBUTE_ERROR. Unlike a missing value
                    // it does not stop the loop, and the row is still added.
                    if (CheckAndConvertIntValue(LanguageXmlSettings.getTranslatedValue(target.Attributes[VALUE]),
                                            -99999999,
                                            99999999,
                                            out minMaxValue))
                    {
                        dataGridItem.Value = LanguageXmlSettings.getTranslatedValue(target.Attributes[VALUE]);
                        // InitValue is recorded only while isSettingFile is true.
                        if (isSettingFile)
                        {
                            dataGridItem.InitValue = LanguageXmlSettings.getTranslatedValue(target.Attributes[VALUE]);
                        }
                    }
                    else
                    {
                        errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    }
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    break;
                }

                // 名称
                if (CheckRequiredAttributeValue(target, NAME))
                {
                    dataGridItem.Name = LanguageXmlSettings.getTranslatedValue(target.Attributes[NAME]);
                }
                else
                {
                    errorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    break;
                }

                if (target.HasAttribute(COMMENT))
                {
                    dataGridItem.Comment = LanguageXmlSettings.getTranslatedValue(target.Attributes[COMMENT]);
                }
                else
                {
                    dataGridItem.Comment = BLANK;
                }

                dataGridItemList.Add(dataGridItem);
            }
            // Fresh rows get the three input handlers before they join the data set; edits reach
            // the dirty flag and the error dialogs through these handlers.
            if (isSettingFile)
            {
                foreach (IndirectDataSettingDataSet.DataGridItem item in dataGridItemList)
                {
                    #region ExtValueWindow判定
                    item.InputValueChanged += new PropertyChangedEventHandler(settingValue_InputValueChangedHandler);
                    item.InputOutOfValue += new PropertyChangedEventHandler(settingValue_InputOutOfValueEventHandler);
                    item.InputForbiddenValue += new PropertyChangedEventHandler(settingValue_InputForbiddenValueEventHandler);
                    #endregion
                    indDs.AddDataGridItem(item);
                }
            }
            else
            {
                // Copies by position into the rows already shown. The loaded list needs at least
                // as many entries as the grid, since dataGridItemList[pos] is indexed directly.
                for (int pos = 0; pos < indDs.DataGridItemList.Count; pos++)
                {
                    indDs.DataGridItemList[pos].Value = dataGridItemList[pos].Value;
                    indDs.DataGridItemList[pos].Precision = dataGridItemList[pos].Precision;
                    indDs.DataGridItemList[pos].Comment = dataGridItemList[pos].Comment;
                }
            }
            return errorLevel;
        }

        /// <summary>
        /// Indリストを作成する
        /// </summary>
        /// <param name="indDs">IndirectDataSettingFileData</param>
        /// <param name="nodeList">ファイルから読み込んだ各設定ごとのXmlNode。</param>
        /// <param name="fileVersion">ファイルバージョン</param>
        /// <param name="settingUnit">設定単位</param>
        /// <param name="commandUnit">コマンド単位</param>
        /// <param name="isStd">参照するファイルの種類(標準ファイルならtrue)</param>
        /// <returns>エラーレベル</returns>
        public int SetIndirectFileToDataSet(IndirectDataSettingDataSet indDs, XmlNodeList nodeList, string fileVersion, string settingUnit, string commandUnit, bool isStd = false, bool isCheckValue = true)
        {
            // Resets the running error level, which the CurrentErrorLevel setter otherwise only
            // raises.
            this.currentErrorLevel = CORRECT;
            int errorLevel = CORRECT;
            double precision;
            int inputValueWork;
            
            // From here on, isSettingFile tells UpdateSettingAndCommandUnit and the registration
            // below whether the rows came from a standard load.
            isSettingFile = isStd;

            List<IndirectDataSettingDataSet.DataGridItem> dataGridItemList = new List<IndirectDataSettingDataSet.DataGridItem>();

            foreach (XmlElement target in nodeList)
            {
                // Rows carry the units given by the caller: the global units for the standard
                // file, or the file's unit_data for user files.
                IndirectDataSettingDataSet.DataGridItem dataGridItem = new IndirectDataSettingDataSet.DataGridItem(settingUnit, commandUnit);

                // ナンバー
                if (SoftManage.VersionCheck(FILE_VERSION_01, fileVersion) == 1 || isStd)
                {
                    dataGridItem.ParameterNo = CheckRequiredStringAttribute(target, INDIRECT_NO, out errorLevel);
                    this.CurrentErrorLevel = errorLevel;
                }
                else
                {
                    dataGridItem.ParameterNo = CheckRequiredStringAttribute(target, PARAMETER_NO, out errorLevel);
                    this.CurrentErrorLevel = errorLevel;
                }

                // デバイスナンバー
                dataGridItem.DeviceNo = CheckRequiredStringAttribute(target, DEVICE_NO, out errorLevel);
                this.CurrentErrorLevel = errorLevel;

                // 単位候補
                dataGridItem.UnitCandidate = CheckRequiredStringAttribute(target, UNIT_CANDIDATE, out errorLevel);
                this.CurrentErrorLevel = errorLevel;

                // 単位候補値
                dataGridItem.UnitCandidateValue = CheckRequiredStringAttribute(target, UNIT_CANDIDATE_VALUE, out errorLevel);
                this.CurrentErrorLevel = errorLevel;

                // 単位
                string tmpUnit = CheckRequiredStringAttribute(target, UNIT, out errorLevel);
                this.CurrentErrorLevel = errorLevel;

                // 標準ファイルの読込みのときにセットする
                if (isStd)
                {
                    // 増分値の候補
                    dataGridItem.PrecisionCandidate = CheckRequiredStringAttribute(target, PRECISION_CANDIDATE, out errorLevel);
                    // Only the standard file supplies increment candidates and the unit address
                    // for the device unit words. User-file rows keep the values that were set on
                    // the existing rows at setup.
                    this.CurrentErrorLevel = errorLevel;

                    // 初期化時に表示する単位用のアドレス
                    dataGridItem.UnitAddress = CheckRequiredStringAttribute(target, UNIT_ADDRESS, out errorLevel);
                    this.CurrentErrorLevel = errorLevel;

                    // 初期化単位のアドレス内での位置
                    string strUnitAddressPos = CheckRequiredStringAttribute(target, UNIT_ADDRESS_POS, out errorLevel);
                    int outUnitAddressPos = 0;
                    // unit_address_pos must parse as an int; anything else marks a
                    // required-attribute error.
                    if (int.TryParse(strUnitAddressPos, out outUnitAddressPos))
                    {
                        dataGridItem.UnitAddressPos = outUnitAddressPos;
                    }
                    else
                    {
                        this.CurrentErrorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    }
                }

                // 基準単位
                dataGridItem.RefUnit = CheckRequiredStringAttribute(target, REF_UNIT, out errorLevel);
                this.CurrentErrorLevel = errorLevel;

                // 精度
                if (target.HasAttribute(PRECISION) &&
                    CheckAndConvertDoubleValue(LanguageXmlSettings.getTranslatedValue(target.Attributes[PRECISION]),
                                           1e-09,
                                           1,
                                           out precision))
                {
                    // Same optional precision rule as in SetNodeListToDataSet: a value from 1e-09
                    // to 1, otherwise the item's default.
                    dataGridItem.Precision = LanguageXmlSettings.getTranslatedValue(target.Attributes[PRECISION]);
                }

                //基準精度
                if (CheckRequiredAttributeValue(target, REF_PRECISION))
                {
                    dataGridItem.RefPrecision = LanguageXmlSettings.getTranslatedValue(target.Attributes[REF_PRECISION]);
                }
                else
                {
                    this.CurrentErrorLevel = REQUIRED_ATTRIBUTE_ERROR;
                }

                string tmpKey;

                tmpKey = "";
                // CheckOptionalIntegerAttribute raises CurrentErrorLevel itself on a bad value and
                // always returns CORRECT in errorLevel. The assignment after it therefore cannot
                // lower the level.
                tmpKey = CheckOptionalIntegerAttribute(target, MIN_VALUE, int.MinValue, 0, DEFAULT_MIN_VALUE, out errorLevel);
                dataGridItem.MinValue = tmpKey;
                // Current and original limits get the same text; UpdateSettingAndCommandUnit later
                // rebuilds MinValue from OrgMinValue.
                dataGridItem.OrgMinValue = tmpKey;

                this.CurrentErrorLevel = errorLevel;

                tmpKey = "";
                tmpKey = CheckOptionalIntegerAttribute(target, MAX_VALUE, 0, int.MaxValue, DEFAULT_MAX_VALUE, out errorLevel);
                dataGridItem.MaxValue = tmpKey;
                dataGridItem.OrgMaxValue = tmpKey;

                this.CurrentErrorLevel = errorLevel;

                // 設定値
                if (target.HasAttribute(VALUE))
                {
                    // Any int text passes here; IsInputDataCheck decides whether the item checks
                    // the assigned value.
                    if (CheckAndConvertIntValue(LanguageXmlSettings.getTranslatedValue(target.Attributes[VALUE]),
                                            int.MinValue,
                                            int.MaxValue,
                                            out inputValueWork))
                    {
                        // The check flag applies only to this assignment. It is set back to true
                        // so that later user edits are checked again.
                        dataGridItem.IsInputDataCheck = isCheckValue;
                        dataGridItem.Value = LanguageXmlSettings.getTranslatedValue(target.Attributes[VALUE]);
                        if (isSettingFile)
                        {
                            dataGridItem.InitValue = LanguageXmlSettings.getTranslatedValue(target.Attributes[VALUE]);
                        }
                        dataGridItem.IsInputDataCheck = true;
                    }
                    else
                    {
                        this.CurrentErrorLevel = REQUIRED_ATTRIBUTE_ERROR;
                    }
                }
                else
                {
                    this.CurrentErrorLevel = REQUIRED_ATTRIBUTE_ERROR;
                }

                // Skipped once any error, optional ones included, has been seen in this pass,
                // because the level does not drop back to CORRECT before the loop ends.
                if (this.CurrentErrorLevel == CORRECT)
                {
                    //ユニットindexの値だけ、P161を現在の単位に置き換える。
                    string unitCand = dataGridItem.UnitCandidate.Replace("P161", settingUnit);

                    //単位候補の値は入力値を基に取得する。
                    List<string> unitCandidate;
                    // With P161 already replaced by the setting unit: UnitCandidate P161|deg,
                    // UnitCandidateValue 0|1, unit 1 and setting unit mm give candidates mm and
                    // deg. Index 1 then picks deg.
                    StringManipulations.ToStringValueList(unitCand, out unitCandidate, '|');

                    List<string> unitCandidateValue;
                    StringManipulations.ToStringValueList(dataGridItem.UnitCandidateValue, out unitCandidateValue, '|');

                    // tmpUnit is the raw unit attribute read earlier and is matched against the
                    // candidate values, not the candidate texts.
                    int tmp = unitCandidateValue.IndexOf(tmpUnit);

                    // An unknown unit value, or a candidate list too short for the index, falls
                    // back to the first candidate.
                    if(tmp < 0
                        || unitCandidate.Count <= tmp)
                    {
                        tmp = 0;
                    }

                    // SetUnit receives the candidate text; saving later writes UnitValue back as
                    // the index.
                    dataGridItem.SetUnit(unitCandidate[tmp]);

                }

                // 名称
                dataGridItem.Name = CheckRequiredStringAttribute(target, NAME, out errorLevel);
                this.CurrentErrorLevel = errorLevel;

                if (target.HasAttribute(COMMENT))
                {
                    dataGridItem.Comment = LanguageXmlSettings.getTranslatedValue(target.Attributes[COMMENT]);
                }
                else
                {
                    dataGridItem.Comment = BLANK;
                }

                // The row is added before the error test, but a required error returns below
                // before anything is registered.
                dataGridItemList.Add(dataGridItem);

                //エラーが検出されたら、出力値候補もインプットも、基本的にはすることはない。
                if (this.CurrentErrorLevel == REQUIRED_ATTRIBUTE_ERROR)
                {
                    break;
                }
            }

            //エラーが検出されたら、出力値候補もインプットも、基本的にはすることはない。
            if (this.currentErrorLevel == REQUIRED_ATTRIBUTE_ERROR)
            {
                return this.currentErrorLevel;
            }

            //登録前に列挙体を作成する。
            indDs.CreateList(
                dataGridItemList[0].UnitCandidate, dataGridItemList[0].UnitCandidateValue,
                dataGridItemList[0].PrecisionCandidate);

            // CreateList has just built the shared candidate lists from the first row's strings,
            // so at least one parameter element is needed. Multiplying P161 rows by 1.0 only
            // reformats their numbers as double text, e.g. 0050 becomes 50; real scaling is left
            // to UpdateSettingAndCommandUnit.
            this.UpdateIndirectDataPrecision(indDs, "1.0");

            if (isSettingFile)
            {
                foreach (IndirectDataSettingDataSet.DataGridItem item in dataGridItemList)
                {

                    #region ExtValueWindow判定
                    item.InputValueChanged += new PropertyChangedEventHandler(settingValue_InputValueChangedHandler);
                    item.InputOutOfValue += new PropertyChangedEventHandler(settingValue_InputOutOfValueEventHandler);
                    item.InputForbiddenValue += new PropertyChangedEventHandler(settingValue_InputForbiddenValueEventHandler);
                    #endregion
                    indDs.AddDataGridItem(item);
                }
            }
            else
            {
                // User-file rows overwrite the existing rows by position. A file with fewer rows
                // than the grid throws, which OpenIndirectFile turns into an old-format retry.
                for (int pos = 0; pos < indDs.DataGridItemList.Count; pos++)
                {
                    // Checking is off during the copy when isCheckValue is false, and is restored
                    // at the end of each row.
                    indDs.DataGridItemList[pos].IsInputDataCheck = isCheckValue;

                    indDs.DataGridItemList[pos].ParameterNo = dataGridItemList[pos].ParameterNo;
                    indDs.DataGridItemList[pos].Name = dataGridItemList[pos].Name;
                    indDs.DataGridItemList[pos].SetUnit(dataGridItemList[pos].Unit);
                    indDs.DataGridItemList[pos].Precision = dataGridItemList[pos].Precision;
                    indDs.DataGridItemList[pos].DeviceNo = dataGridItemList[pos].DeviceNo;
                    indDs.DataGridItemList[pos].RefPrecision = dataGridItemList[pos].RefPrecision;
                    indDs.DataGridItemList[pos].RefUnit = dataGridItemList[pos].RefUnit;
                    indDs.DataGridItemList[pos].OrgMaxValue = dataGridItemList[pos].OrgMaxValue;
                    indDs.DataGridItemList[pos].OrgMinValue = dataGridItemList[pos].OrgMinValue;
                    indDs.DataGridItemList[pos].MaxValue = dataGridItemList[pos].MaxValue;
                    indDs.DataGridItemList[pos].MinValue = dataGridItemList[pos].MinValue;
                    indDs.DataGridItemList[pos].Comment = dataGridItemList[pos].Comment;
                    indDs.DataGridItemList[pos].Value = dataGridItemList[pos].Value;

                    indDs.DataGridItemList[pos].IsInputDataCheck = true;
                }
            }


            return this.currentErrorLevel;
        }

        /// <summary>
        /// ファイル比較
        /// </summary>
        public void CompareFile()
        {
            // Opens a modal compare window for the current file; unlike compareButton_Click, it
            // does not track that window in compareWindows.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            indDs.Title = System.IO.Path.GetFileName(filePath);
            indDs.IsDirty = false;

            // ファイル拡張子の基点となる情報を決定します。
            CompareWindowInitInfo initInfo = CreateCompareWindowInitInfo();

            CompareWindow cmp = new CompareWindow(this.connection_, initInfo);
            cmp.ShowDialog();
        }

        /// <summary>
        /// システムで使う単位を画面とリンクさせる。
        /// </summary>
        public void ReflectSettingAndCommandUnit()
        {
            // Takes the units from the global settings and rescales the values; OnInitialized
            // calls it while the values are still raw.
            SetSettingUnit(GetGlobalSettingUnit());
            SetCommandUnit(GetGlobalCommandUnit());
            UpdateSettingAndCommandUnit();
        }

        /// <summary>
        /// DataSetを外部から取得する
        /// </summary>
        /// <returns>DataSet</returns>
        public ZalroRo.Common.Data.DataSet GetDataSet()
        {
            return this.Data;
        }

        /// <summary>
        /// DataSetを外部からインポートする
        /// </summary>
        /// <param name="dataSet">DataSet</param>
        public void SetDataSet(ZalroRo.Common.Data.DataSet dataSet)
        {
            IndirectDataSettingDataSet orgInDirectDs = this.Data as IndirectDataSettingDataSet;
            IndirectDataSettingDataSet addInDirectDs = dataSet as IndirectDataSettingDataSet;
            // Replaces the row list reference with the other data set's list rather than copying
            // rows.
            orgInDirectDs.DataGridItemList = addInDirectDs.DataGridItemList;
        }

        /// <summary>
        /// Sets the title, clears the dirty flag and wires ExceptDataGrid_PreviewMouseDown to the
        /// other content controls.
        /// </summary>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            if (string.IsNullOrEmpty(fileName))
            {
                // Untitled windows show the untitled text followed by the extension and suffix.
                fileName = GetFileNameWithExtention(FILE_TITLE_NONE);
            }

            this.Title = this.WINDOW_TITLE + this.fileName;
            indDs.IsDirty = false;

            // Every content control gets the handler. The handler is then removed from the grid
            // and the window, so clicks inside the grid keep normal editing.
            foreach (ContentControl ctrl in this.GetContentControl(this))
            {
                ctrl.PreviewMouseDown += new MouseButtonEventHandler(ExceptDataGrid_PreviewMouseDown);
            }

            indirectDataDataGrid.PreviewMouseDown -= new MouseButtonEventHandler(ExceptDataGrid_PreviewMouseDown);
            // Removing a handler that was never added has no effect.
            this.PreviewMouseDown -= new MouseButtonEventHandler(ExceptDataGrid_PreviewMouseDown);
        }

        /// <summary>
        /// セル編集モード中にウィンドウ上の他コントロールをクリックした時の
        /// カーソル移譲後の対象セルの遷移が異常になる現象を防止するための暫定対応
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExceptDataGrid_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // Reads the cell before the edit is committed, so the same row can be made current
            // again afterwards.
            DataGridCellInfo dataGridCellInfo = this.indirectDataDataGrid.CurrentCell;
            IndirectDataSettingDataSet.DataGridItem dataGridItem = dataGridCellInfo.Item as IndirectDataSettingDataSet.DataGridItem;
            if (dataGridItem != null && dataGridItem.IsEditMode)
            {
                // 編集解除イベント内でカレントセル変更イベントが走らないように制御用フラグをセットしておく
                cccLock = true;

                // グリッド編集モード解除
                this.indirectDataDataGrid.CurrentItem = null;
                // CurrentItem is cleared first so that committing and restoring force the grid out
                // of edit mode; cccLock keeps CurrentCellChanged from repeating this work.
                this.indirectDataDataGrid.CommitEdit();
                dataGridItem.IsEditMode = false;

                // 解除後にカレントセルを再設定する
                this.indirectDataDataGrid.CurrentItem = dataGridCellInfo.Item;

                cccLock = false;
            }
        }

        // 画面のクローズで行うべき処理 。
        private void WindowBase_Closing(object sender, CancelEventArgs e)
        {

            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            try
            {
                // Safety status is false while this window's transfer runs, as set by
                // SetCommunicationState. Closing is refused until ReleaseCommunicationState sets
                // it back.
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.IndirectDataSettingWindow))
                {
                    e.Cancel = true;
                    return;
                }

                // Open compare windows block closing; their titles are listed one per line in the
                // warning.
                if (this.compareWindows.Count > 0)
                {
                    string msg = "";

                    for (int i = 0; i < this.compareWindows.Count; i++)
                    {
                        msg += this.compareWindows[i].Title + System.Environment.NewLine;
                    }

                    System.Windows.MessageBox.Show(WNG_DATACOMPARE_OPEN + msg, DIALOG_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
                    e.Cancel = true;
                    return;
                }

                if (indDs.IsDirty == true)
                {
                    // Marks the window as edited while the prompt is up, and unedited again after
                    // it, whichever button was pressed.
                    ApplicationSettings.SetUneditedStatus(
                        ApplicationSettings.WindowType.IndirectDataSettingWindow, 
                        false);

                    // Win32 MessageBox flags: OK and Cancel buttons, a warning icon, and
                    // application-wide modality.
                    const uint OKCANCEL = 0x00000001;    //OK・キャンセル
                    const uint WARNING_ICON = 0x00000030;   //警告メッセージ
                    const uint APPLICATION_MODAL = 0x00002000;  //アプリケーション全体をモーダルに

                    /* 表示 */
                    int retButton = MessageBoxW(
                        (IntPtr)0,  //オーナーウィンドウハンドル
                        INDIRECT_DATA_EDIT_FILE,    //メッセージ本文
                        DIALOG_TITLE,   //メッセージボックスのタイトル
                        OKCANCEL |
                        WARNING_ICON |
                        APPLICATION_MODAL
                        );

                    // 2 is the Win32 IDCANCEL result; OK lets the window close without saving.
                    if (retButton == 2)
                    {         //キャンセルボタン
                        e.Cancel = true;
                    }

                    ApplicationSettings.SetUneditedStatus(
                        ApplicationSettings.WindowType.IndirectDataSettingWindow,
                        true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 画面クローズ時の処理 。
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // セルカレント変更イベント
            this.indirectDataDataGrid.CurrentCellChanged -= new EventHandler<EventArgs>(this.indirectDataDataGrid_CurrentCellChanged);
            // Removes the handlers added in OnInitialized, using equal delegates.
            this.indirectDataDataGrid.PreparingCellForEdit -= new EventHandler<DataGridPreparingCellForEditEventArgs>(this.indirectDataDataGrid_PreparingCellForEdit);
            this.indirectDataDataGrid.CellEditEnding -= new EventHandler<DataGridCellEditEndingEventArgs>(this.indirectDataDataGrid_CellEditEnding);

            // Windowリストから削除。
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.IndirectDataSetting, this.serialNumber_);
            // Runs after the window has been removed from WindowManager with the serial number
            // received in OnInitialized.
            base.OnClosed(e);
        }

        /// <summary>
        /// コマンド以外からの終了要求を受けた場合にreturnするメソッド
        /// </summary>
        /// <returns>true:終了 false:継続</returns>
        public override bool ForcedQuit()
        {
            // Asks about unsaved changes when a quit is requested from outside this window's
            // commands. Returning false keeps the application running.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            if (indDs.IsDirty == true)
            {
                const uint OKCANCEL = 0x00000001;    //OK・キャンセル
                const uint WARNING_ICON = 0x00000030;   //警告メッセージ
                const uint APPLICATION_MODAL = 0x00002000;  //アプリケーション全体をモーダルに

                /* 表示 */
                int retButton = MessageBoxW(
                        (IntPtr)0,  //オーナーウィンドウハンドル
                        INDIRECT_DATA_EDIT_FILE,    //メッセージ本文
                        DIALOG_TITLE,   //メッセージボックスのタイトル
                        OKCANCEL |
                        WARNING_ICON |
                        APPLICATION_MODAL
                        );

                // 2 is IDCANCEL; this window is brought forward and false is returned.
                if (retButton == 2)
                {   //キャンセルボタン
                    this.Activate();
                    return false;
                }
                // Clearing the flag after OK keeps the Closing handler from prompting a second
                // time.
                indDs.IsDirty = false;
            }
            return true;
        }

        /// <summary>
        /// 新規ファイル作成ボタンのマウスクリック時の処理を行います。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void newFileButton_Click(object sender, RoutedEventArgs e)
        {
            // 画面インスタンスを生成します。
            IndirectDataSettingWindow newWindow = new IndirectDataSettingWindow();

            // ウィンドウを表示します。
            newWindow.Show();
        }

        /// <summary>
        /// 開くボタンのマウスクリック時の処理を行います。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void openFileButton_Click(object sender, RoutedEventArgs e)
        {
            // 画面インスタンスを生成します。
            IndirectDataSettingWindow newWindow = new IndirectDataSettingWindow();

            // The file is chosen and loaded in a fresh window, which is shown only if the load
            // succeeds; this window stays untouched.
            string path = newWindow.SelectFile();
            if (path != null)
            {
                newWindow.SetFile(path);
                if (newWindow.OpenFile())
                {
                    newWindow.Show();
                }
            }

        }

        /// <summary>
        /// ファイルドロップ時のイベント
        /// </summary>
        /// <param name="file">ドロップしたファイル</param>
        protected override void OnDropFile(string file)
        {
            // A drop opens the file in a new window like the open button does, but without the
            // file dialog or a CheckInputFile call here.
            IndirectDataSettingWindow newWindow = new IndirectDataSettingWindow();

            if (file != null)
            {
                newWindow.SetFile(file);
                if (newWindow.OpenFile())
                {
                    newWindow.Show();
                }
            }
        }


        /// <summary>
        /// 保存ボタンのマウスクリック時のイベントハンドラーです。 
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // When the overwrite check allows it, writes over filePath after confirmation.
            // Otherwise, or when there is no path, it falls through to a save dialog.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            if (!string.IsNullOrEmpty(filePath))
            {
                // 上書き判定を行う。
                if (ResourceUtility.IsOverwriteEnable(filePath, ResourceUtility.FileType.DAT_IndirectData.ToString(), false))
                {

                    // Any answer other than OK ends the save without writing.
                    if (MessageBoxResult.OK != MessageBox.Show(
                       SAVE_MESSAGE,
                       DIALOG_TITLE,
                       MessageBoxButton.OKCancel,
                       MessageBoxImage.Question))
                    {
                        // NOと応答されればイベントを終了する。
                        return;
                    }
                    // A failed write leaves the title and the dirty flag unchanged.
                    if (!SaveIndirectDataFile(filePath))
                    {
                        return;
                    }
                    // SetFile refreshes the title from the same path.
                    this.SetFile(filePath);
                    indDs.IsDirty = false;
                    return;
                }
            }

            // ファイルを保存します。
            string saveFilePath = SelectSaveFile();
            // An empty path means the dialog was cancelled.
            if (saveFilePath != "")
            {
                // The title and clean state are updated only when writing succeeded, as in Save
                // As.
                if (SaveIndirectDataFile(saveFilePath))
                {
                    this.SetFile(saveFilePath);
                    indDs.IsDirty = false;
                }
            }
        }

        /// <summary>
        /// 名前を付けて保存ボタンのマウスクリック時のイベントハンドラーです。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void saveAsButton_Click(object sender, RoutedEventArgs e)
        {
            // Always asks for a new path; the window is retitled and marked clean only after a
            // successful write.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            // ファイルを保存します。
            string saveFilePath = SelectSaveFile();
            if (saveFilePath != "")
            {
                if (SaveIndirectDataFile(saveFilePath))
                {
                    this.SetFile(saveFilePath);
                    indDs.IsDirty = false;
                }
            }
        }

        /// <summary>
        /// 印刷ボタンのマウスクリック時のイベントハンドラーです。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            // 印刷前に、データグリッド上の全ての行について選択情報をリセットしておく
            foreach (var item in indDs.DataGridItemList)
            {
                // Selection flags are reset first, because the printer reads IsSelected to decide
                // which rows to print.
                item.IsSelected = false;
            }

            // データグリッド上で選択されているすべてのセルの対象行（重複あり）に
            // 選択情報を設定する
            foreach (var item in indirectDataDataGrid.SelectedItems)
            {
                ((IndirectDataSettingDataSet.DataGridItem)item).IsSelected = true;
            }

            // 現在編集対象となっているファイルのタイトルを初期化
            indDs.Title = "";
            string lastWriteTime = "";

            //ファイルが開かれていたらタイトルにファイル名を取得する
            if (!string.IsNullOrEmpty(this.filePath) && !indDs.IsDirty)
            {
                // The file name and its last write time are printed only for a saved, unmodified
                // file; otherwise both stay empty.
                indDs.Title = System.IO.Path.GetFileName(this.filePath);
                lastWriteTime = System.IO.File.GetLastWriteTime(this.filePath).ToString();
            }

            // データグリッド上で測定波形データチェックボックスが１つ以上チェックされているか判定
            int chkFlag = 0;
            // Any selected row leads to the print mode dialog; with no selected row, the whole
            // table is printed directly.
            for (int i = 0; i < indDs.DataGridItemList.Count; i++)
            {
                if ((indDs.DataGridItemList[i].IsSelected == true))
                {
                    chkFlag = 1;

                    break;
                }
            }

            // データグリッド上で選択されているレコードがあれば
            if (chkFlag == 1)
            {
                // 印刷モードを指定するモーダルウィンドウを表示
                PrinterModeSelectionWindow pmsw = new PrinterModeSelectionWindow();

                // ShowDialog returns a nullable bool and only true continues, so dismissing the
                // dialog prints nothing.
                if (true == pmsw.ShowDialog())
                {
                    //「全データ印刷」が選択されていれば
                    if (pmsw.RadioButtonAllAreaIsChecked() == true)
                    {
                        // 全体を印刷する
                        Printer printerDlg = new Printer(indDs, lastWriteTime, true);
                        // The true flag prints every row; the false branch below prints only rows
                        // marked IsSelected.
                        printerDlg.PrintOut();
                    }
                    //「選択データ印刷」が選択されていれば
                    else
                    {
                        // 選択項目のみ印刷する
                        Printer printerDlg = new Printer(indDs, lastWriteTime, false);
                        printerDlg.PrintOut();
                    }
                }
            }
            //データグリッド上で選択されているレコードがなければ（選択されなくても開かれているファイルがあれば）
            else
            {
                // 全体を印刷する
                Printer printerDlg = new Printer(indDs, lastWriteTime, true);
                printerDlg.PrintOut();
            }
        }
/// <summary>
/// 比較ボタンのマウスクリック時の処理 。
/// </summary>
/// <param name="sender">イベント発生元</param>
/// <param name="e">イベント引数</param>
        private void compareButton_Click(object sender, RoutedEventArgs e)
        {
            // The compare window reads its title from the data set, so the data set's title is set
            // to the current file name first.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            // 比較ダイアログ
            indDs.Title = this.fileName;

            if (this.compareWindows.Count > 0)
            {
                // Only one tracked compare window is kept per editor; a second click brings it
                // forward.
                this.compareWindows[0].Activate();
            }
            else
            {
                // ファイル拡張子の基点となる情報を決定します。
                CompareWindowInitInfo initInfo = CreateCompareWindowInitInfo();

                CompareWindow cmp = new CompareWindow(this.connection_, initInfo);
                // Tracked so that closing this window is blocked while the compare window is open;
                // cmp_Closed removes it again.
                this.compareWindows.Add(cmp);

                cmp.Closed += new EventHandler(cmp_Closed);
                cmp.Show();
            }
        }

        /// <summary>
        /// 比較画面が閉じられた時に比較画面削除イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmp_Closed(object sender, EventArgs e)
        {
            CompareWindow comp = sender as CompareWindow;

            // Removes only windows that this editor tracks; other senders are ignored.
            if ((comp != null) && this.compareWindows.Contains(comp))
            {
                this.compareWindows.Remove(comp);
            }
        }

        /// <summary>
        /// オフラインボタンのマウスクリック時の処理 。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void writeToDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            string chkLockMessage;
            // The check runs before this window marks itself busy, so only other transfers, or one
            // already running here, refuse the write.
            chkLockMessage = this.ExclusiveCheck(0);
            if (!string.IsNullOrEmpty(chkLockMessage))
            {
                MessageBox.Show(chkLockMessage, DIALOG_TITLE,
                       System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Marks this window as communicating for the whole write, including the confirmation
            // dialogs.
            this.SetCommunicationState();
            try
            {
                WriteToDevice();
            }
            catch (UsbException uEx)
            {
                Logger.ErrorException(LOG_EVENT_ID, uEx);
                // A USB error that escapes WriteToDevice is logged with LOG_EVENT_ID and shown.
                this.ShowUsbErrorMessage(this.usb, true);
            }
            // Reached after a normal return or a caught UsbException.
            this.ReleaseCommunicationState();
        }

        /// <summary>
        /// オンラインボタンのマウスクリック時の処理 。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void readFromDeviceButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // ReadFromDeviceValue sets and releases the communication state itself.
                this.ReadFromDeviceValue(this);
            }
            catch (UsbException uEx)
            {
                Logger.ErrorException(LOG_EVENT_ID, uEx);
                this.ShowUsbErrorMessage(this.usb, true);
            }
        }

        /// <summary>
        /// デバイスから値を読み込む
        /// </summary>
        /// <param name="win">親画面</param>
        /// <returns>処理が正常に終了したら、true。</returns>
        public bool ReadFromDeviceValue(System.Windows.Window win, bool showMessage = true)
        {
            // Returns true only when values were read. A lock conflict, an empty grid, a closed
            // USB connection, a cancelled prompt or a refused running status gives false.
            bool retStatus = false;
            string chkLockMessage;
            chkLockMessage = this.ExclusiveCheck(1);
            if (!string.IsNullOrEmpty(chkLockMessage))
            {
                MessageBox.Show(chkLockMessage, DIALOG_TITLE,
                       System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
                return retStatus;
            }
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            // With no rows there are no device numbers to read from, so nothing is attempted.
            if (indDs.DataGridItemList.Count == 0)
            {
                return retStatus = false;
            }

            this.SetCommunicationState();

            ApplicationSettings appDs = ApplicationSettings.Instance;

            if (this.UsbOpen())
            {
                try
                {
                    // 1 matches the Win32 IDOK result, so a call with showMessage false proceeds
                    // as if OK had been pressed.
                    int msgboxResult = 1;
                    if (showMessage)
                    {
                        // OK and Cancel buttons, a question icon, and task modality.
                        msgboxResult = MessageBoxW(
                                    (IntPtr)0,                              //オーナーウィンドウハンドル
                                    READ_FROM_DEVICE,    //メッセージ本文
                                    DIALOG_TITLE,    //メッセージボックスのタイトル
                                    0x00000001 |
                                    0x00000020 |
                                    0x00002000
                        );
                    }
                    if (msgboxResult == 1)
                    {

                        // Device values are treated like a standard load, which changes the unit
                        // handling in UpdateSettingAndCommandUnit.
                        this.isSettingFile = true;
                        Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.D;
                        int num = 0;
                        // Splits the fixed device code into the type and number that ReadLongData
                        // expects.
                        Usb.Usb.SplitDeviceCode("R7516", out type, out num);

                        // Reads one long value; a UsbException here goes to the catch below.
                        int uval = this.usb.ReadLongData(type, num, Usb.Usb.AccessModeCheck.None);
                        // ResolutValue with 2,2 and 3,3 gives the setting and command unit
                        // indices, as in unitConverteButton_Click and WriteToDevice.
                        int settingUnitDevice = StringManipulations.ResolutValue(uval.ToString(), 2, 2);
                        int commandUnitDevice = StringManipulations.ResolutValue(uval.ToString(), 3, 3);

                        // Indices outside the candidate lists fall back to the first candidate.
                        string settingUnit = this.GetTargetValue(this.settingUnitsList_, settingUnitDevice);
                        string commandUnit = this.GetTargetValue(this.commandUnitsList_, commandUnitDevice);

                        this.SetSettingUnit(settingUnit);
                        this.SetCommandUnit(commandUnit);
                        // false keeps the current values unscaled, because ReadFromDevice replaces
                        // them with device values next.
                        this.UpdateSettingAndCommandUnit(false);

                        // The transfer proceeds only when
                        // ParameterSettingWindow.CheckSendAndReceive accepts the current running
                        // status.
                        if (ParameterSettingWindow.CheckSendAndReceive(GetGlobalKeyValue(ApplicationSettings.GlobalKeys.RunningStatus)))
                        {
                            // RunningStatus is set to indirect for the transfer and back to none
                            // afterwards.
                            appDs.SetValue(ApplicationSettings.GlobalKeys.RunningStatus, RUNNING_INDIRECT);
                            if (this.ReadFromDevice(win))
                            {
                                // A successful read marks the data as needing a save.
                                indDs.IsDirty = true;
                                retStatus = true;
                            }
                            // Takes the name stored on the device as the window title, clearing
                            // filePath when the name differs.
                            this.LoadIndirectDataNameFromDevice();

                            appDs.SetValue(ApplicationSettings.GlobalKeys.RunningStatus, RUNNING_NONE);
                        }
                    }
                }
                catch (UsbException)
                {
                    // A USB error during the unit read or the transfer shows an error box, and
                    // retStatus stays false.
                    MessageBoxW(
                                        (IntPtr)0,//オーナーウィンドウハンドル
                                        USB_ACCESS_ERROR,//メッセージ本文
                                        DIALOG_TITLE,//メッセージボックスのタイトル
                                        0x00000010 |
                                        0x00002000
                    );
                }
            }

            // Released after success, a failed UsbOpen, a cancelled prompt or a caught USB error.
            this.ReleaseCommunicationState();

            return retStatus;
        }

        /// <summary>
        /// リード/ライト実行中のチェック
        /// </summary>
        /// <returns>リードorライトができる場合には、""。
        /// できない場合には、送受信ができない理由。</returns>
        private string ExclusiveCheck(byte send_receive)
        {
            // 0 checks for sending and 1 for receiving; any other value returns empty. Each busy
            // window overwrites the message, so the last busy one in this order is the one
            // reported.
            string retMsg = "";

            if (send_receive == 0)
            {
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.ParameterSettingWindow))
                {
                    retMsg = CANT_SEND_PARAM;
                }
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.ProgramSettingWindow))
                {
                    retMsg = CANT_SEND_PROGRAM;
                }
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.IndirectDataSettingWindow))
                {
                    retMsg = CANT_SEND_INDI;
                }
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.SetFreeCurvePatternWindow))
                {
                    retMsg = CANT_SEND_FREECURVE;
                }
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.BulkDataSendRecv))
                {
                    retMsg = CANT_SEND_BULK;
                }
            }
            else if (send_receive == 1)
            {
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.ParameterSettingWindow))
                {
                    retMsg = CANT_RECEIVE_PARAM;
                }
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.ProgramSettingWindow))
                {
                    retMsg = CANT_RECEIVE_PROGRAM;
                }
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.IndirectDataSettingWindow))
                {
                    retMsg = CANT_RECEIVE_INDI;
                }
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.SetFreeCurvePatternWindow))
                {
                    retMsg = CANT_RECEIVE_FREECURVE;
                }
                if (!ApplicationSettings.GetSafetyStatus(ApplicationSettings.WindowType.BulkDataSendRecv))
                {
                    retMsg = CANT_RECEIVE_BULK;
                }
            }

            return retMsg;
        }

        /// <summary>
        /// デバイスにIndirectファイル名を保存する
        /// </summary>
        private void SaveIndirectDataNameToDevice()
        {
            try
            {
                // Prefers the name from filePath and falls back to fileName; nothing is sent when
                // both are empty.
                string fName = fileName;
                if (!string.IsNullOrEmpty(filePath))
                {
                    fName = System.IO.Path.GetFileName(filePath);
                }

                if (string.IsNullOrEmpty(fName))
                {
                    return;
                }

                // The extension is stripped, e.g. Untitled.ext_S gives Untitled;
                // LoadIndirectDataNameFromDevice adds fileExt and the suffix back.
                string name = System.IO.Path.GetFileNameWithoutExtension(fName);
                DeviceControlBase.Instance.SaveIndirectDataName(name);
            }
            catch (ZalroRo.Common.Utility.ZalroRoException ndEx)
            {
                // Device errors carry a message key, which is formatted with the indirect data
                // label.
                System.Windows.MessageBox.Show(string.Format(LanguageXmlSettings.getValue(ndEx.MessageKey), IndirectDataSettingWindow.INDIRECT_DATA), this.VPH_COMMON_DIALOGTITLE,
                       System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// デバイスからIndirectファイル名を読み込む
        /// </summary>
        private void LoadIndirectDataNameFromDevice()
        {
            try
            {
                // An empty name from the device becomes the untitled text.
                string name = DeviceControlBase.Instance.LoadIndirectDataName();

                if (string.IsNullOrEmpty(name))
                {
                    name = FILE_TITLE_NONE;
                }

                name = GetFileNameWithExtention(name);

                // 現在編集中の図表と異なるデバイス図表だった場合
                if (fileName != name)
                {
                    // 編集中の図表につながりがないファイルパスをクリアしておく
                    filePath = string.Empty;
                }

                // The window title follows the device's name whether or not it matched the current
                // file.
                fileName = name;
                this.Title = this.WINDOW_TITLE + this.fileName;
            }
            catch (ZalroRo.Common.Utility.ZalroRoException ndEx)
            {
                System.Windows.MessageBox.Show(string.Format(LanguageXmlSettings.getValue(ndEx.MessageKey), IndirectDataSettingWindow.INDIRECT_DATA), this.VPH_COMMON_DIALOGTITLE,
                       System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// デバイスから読み込んだ値を元にファイル名を作成する
        /// </summary>
        private string GetFileNameWithExtention(string fileNameWithoutExtention)
        {
            // For example, Untitled with fileExt .abc and suffix _S gives Untitled.abc_S.
            return fileNameWithoutExtention + fileExt + dataFileSuffix;
        }

        /// <summary>
        /// 閉じるボタンのマウスクリック時の処理 。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// コピー。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void contextCopy_Click(object sender, RoutedEventArgs e)
        {
            Copy();
        }

        /// <summary>
        /// 貼り付け。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void contextPaste_Click(object sender, RoutedEventArgs e)
        {
            Paste();
        }

        /// <summary>
        /// DataGrid上でのキー操作イベント。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">キー操作イベント</param>
        private void indirectDataDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Pastes only when Control is the sole modifier, so Ctrl+Shift+V does nothing here.
            if ((e.KeyboardDevice.Modifiers == ModifierKeys.Control) && (e.Key == Key.V))
            {
                Paste();
            }
        }

        /// <summary>
        /// コピー時に呼ばれるイベント。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void indirectDataDataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            // The grid's row copy event runs Copy, which stores the selection in the global
            // settings.
            Copy();
        }

        /// <summary>
        /// 設定値の値が変更したときのイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void settingValue_InputValueChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            // Any value change marks the data dirty. Outside a unit conversion, it also checks
            // whether converted values leave their range.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            indDs.IsDirty = true;

            if (this.unitConvertedFlg == false)
            {
                List<string> errorDatas = new List<string>();
                // Rows whose converted values fall out of range come back in errorDatas and are
                // listed in one dialog.
                if (!indDs.CheckConvertedToOutOfRangeValue(ref errorDatas))
                {
                    this.ShowConvertedValueOutOfRangeMessage(errorDatas);
                }
            }
        }

        /// <summary>
        /// 入力した値が範囲を超えた変換後の値になった場合のメッセージ
        /// </summary>
        /// <param name="errorDatas"> 範囲を超えた変換後の値になったNo </param>
        private void ShowConvertedValueOutOfRangeMessage(List<string> errorDatas)
        {
            // Joins the numbers with slashes, e.g. 3, 7 and 9 become 3/7/9, with no slash after
            // the last.
            string errorNoList = "";
            for (int i = 0; i < errorDatas.Count; i++)
            {
                string errNo = errorDatas[i];
                if (i == errorDatas.Count - 1)
                {
                    errorNoList += errNo;
                }
                else 
                {
                    errorNoList += errNo + "/";
                }
            }

            string message = string.Format(COMMON_CONVERTED_VALUE_OUT_OF_RANGE, errorNoList);
            MessageBox.Show(message, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 設定値で出力値範囲をチェックした時に、値が範囲外だった時のイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void settingValue_InputOutOfValueEventHandler(object sender, PropertyChangedEventArgs e)
        {
            MessageBox.Show(DIALOG_OUT_OF_VALUE, DIALOG_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            // Tells the code that committed the edit to reopen the editor rather than move on.
            reinput = true;
        }

        /// <summary>
        /// 値にASCII文字以外の文字が使われていた時のイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void settingValue_InputForbiddenValueEventHandler(object sender, PropertyChangedEventArgs e)
        {
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            // Same reaction for a value containing forbidden characters.
            MessageBox.Show(DIALOG_FORBIDDEN_STR, DIALOG_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            reinput = true;
        }

        /// <summary>
        /// 開始編集がきっかけで発生する編集 のすべてのイベントです。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void indirectDataDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Remembers the value-column cell of the current row, whichever column started the
            // edit, for CommitEditKeyDown.
            info = new DataGridCellInfo(this.indirectDataDataGrid.CurrentItem, this.settingValueColumn);
            rowIndex = this.indirectDataDataGrid.SelectedIndex;
        }

        /// <summary>
        /// グリッド上で選択されているセルの一覧に変化があったときのイベント。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void indirectDataDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {

        }

        /// <summary>
        /// カレントセルが変更された時のイベント。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントData</param>
        private void indirectDataDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            //イベントハンドラの呼び出しで現在のセルのカラムを特定できない場合は何もしない
            if ((this.indirectDataDataGrid.CurrentColumn == null)
                || (this.indirectDataDataGrid.CurrentItem == null))
            {
                // Happens while the handlers clear CurrentItem; there is then no cell to work
                // with.
                return;
            }

            DataGridColumn col = this.indirectDataDataGrid.CurrentColumn;
            DataGridCellInfo DGCInfo = this.indirectDataDataGrid.CurrentCell;

            IndirectDataSettingDataSet.DataGridItem item = this.indirectDataDataGrid.CurrentItem as IndirectDataSettingDataSet.DataGridItem;

            // Unless cccLock is set, a change of current cell commits the edit and leaves edit
            // mode. The lock keeps the nested CurrentCell assignment from re-entering this block.
            if (item != null && !this.cccLock)
            {
                // 編集解除イベント内でカレントセル変更イベントが走らないように制御フラグをセットしておく
                this.cccLock = true;

                // Commits first, then clears CurrentItem and restores the cell, which drops edit
                // mode while keeping the same cell current.
                this.indirectDataDataGrid.CommitEdit();
                this.indirectDataDataGrid.CurrentItem = null;
                item.IsEditMode = false;
                this.indirectDataDataGrid.CurrentCell = DGCInfo;

                this.cccLock = false;
            }


            // Display positions 1 to 3 hold name, value and comment; other columns leave firstStr
            // unchanged.
            switch (col.DisplayIndex)
            {
                case 1: //名称
                    firstStr = item.Name;
                    break;
                case 2: //設定値
                    firstStr = item.Value;
                    break;
                case 3: //コメント
                    firstStr = item.Comment;
                    break;
            }

            // Reaching a cell with Tab held opens the editor directly, so tabbing moves from edit
            // to edit.
            if ((Keyboard.GetKeyStates(Key.Tab) & KeyStates.Down) > 0)
            {
                this.indirectDataDataGrid.BeginEdit();
                item.IsEditMode = true;
            }
        }

        /// <summary>
        /// インラインモードでの編集のトリガーとなるイベントが発生した直後にデータグリッド上でのカレント編集モードが開始されたあとに発生する編集のイベントです。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void indirectDataDataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            //データグリッドの編集を開始した時のキーハンドライベントを指定
            if (e.Column is DataGridTextColumn)
            {
                TextBox tb = e.EditingElement as TextBox;

                if (tb != null)
                {
                    // Attached while a text cell is edited and detached in CellEditEnding, so each
                    // editor box has the handler only during its edit.
                    tb.KeyDown += new KeyEventHandler(CommitEditKeyDown);
                }
            }
        }

        /// <summary>
        /// CellEditEndingイベントハンドラー 。 
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void indirectDataDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            //データグリッドの編集が終了した時点で、押下イベントハンドラを外しておくための処理
            if (e.Column is DataGridTextColumn)
            {
                TextBox tb = e.EditingElement as TextBox;

                if (tb != null)
                {
                    // Removing with an equal delegate detaches the handler added in
                    // PreparingCellForEdit.
                    tb.KeyDown -= new KeyEventHandler(CommitEditKeyDown);
                }
            }
        }

        /// <summary>
        /// [キー押下]イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void CommitEditKeyDown(object sender, KeyEventArgs e)
        {

            IndirectDataSettingDataSet.DataGridItem item = this.indirectDataDataGrid.CurrentItem as IndirectDataSettingDataSet.DataGridItem;

            // F2 commits the edit in place and returns to the remembered value cell; if a row
            // handler sets reinput, editing restarts instead.
            if (e.Key == Key.F2)
            {
                if (item != null)
                {
                    // Cleared before the commit, so a true value afterwards can only come from
                    // this commit's row handlers.
                    reinput = false;
                    this.cccLock = true;
                    this.indirectDataDataGrid.CommitEdit();
                    this.indirectDataDataGrid.CurrentItem = null;
                    // Returns to the cell saved in indirectDataDataGrid_BeginningEdit, not to the
                    // cell that had focus.
                    this.indirectDataDataGrid.CurrentCell = this.info;
                    this.cccLock = false;

                    if (reinput)
                    {
                        this.indirectDataDataGrid.BeginEdit();
                        item.IsEditMode = true;
                    }
                    else
                    {
                        item.IsEditMode = false;
                    }
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape discards the edit and leaves edit mode.
                this.indirectDataDataGrid.CancelEdit();
                item.IsEditMode = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter、Tab、文字キー押下時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void indirectDataDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Either Shift key reverses the direction for Enter and Tab.
            bool isShift = (Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) > 0 ||
                           (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) > 0;

            IndirectDataSettingDataSet.DataGridItem item = this.indirectDataDataGrid.CurrentItem as IndirectDataSettingDataSet.DataGridItem;

            if (e.Key == Key.Enter)
            {
                // In edit mode, Enter commits and moves down, or up with Shift. Outside edit mode
                // it starts editing, unless the column is read-only, in which case it just moves.
                if (item.IsEditMode)
                {
                    this.indirectDataDataGrid.CommitEdit();
                    item.IsEditMode = false;
                    moveNextCell(isShift, false);
                }
                else
                {
                     if (this.indirectDataDataGrid.CurrentColumn.IsReadOnly)
                     {
                         moveNextCell(isShift, false);
                     }
                     else
                     {
                         this.indirectDataDataGrid.BeginEdit();
                         item.IsEditMode = true;
                     }

                }
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // Tab commits and moves sideways, wrapping between rows at the first or last
                // column.
                this.indirectDataDataGrid.CommitEdit();
                item.IsEditMode = false;
                moveNextCell(isShift, true);
                e.Handled = true;
            }
            else if (e.Key == Key.ImeProcessed
                   && !item.IsEditMode
                   && this.indirectDataDataGrid.CurrentColumn.DisplayIndex == 2)
            {
                // An IME key on the value column outside edit mode stores KeyToChar's result and
                // starts editing. It then calls Ime.ImeClose with this window's handle.
                firstStr = KeyToChar(e.Key).ToString();
                this.indirectDataDataGrid.BeginEdit();
                item.IsEditMode = true;

                Ime.ImeClose((PresentationSource.FromVisual(this) as HwndSource).Handle);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 次のセルに遷移する
        /// </summary>
        /// <param name="bBackward">true=前のセル、false=次のセル</param>
        /// <param name="bHorizontal">true=水平方向、false=垂直方向</param>
        private void moveNextCell(bool bBackward, bool bHorizontal)
        {
            // Commits the current edit and moves one cell, with bBackward and bHorizontal choosing
            // the direction. If the commit made a row handler set reinput, it reopens the editor
            // and stays put.
            DataGridColumn curCol = this.indirectDataDataGrid.CurrentColumn;
            IndirectDataSettingDataSet.DataGridItem item = this.indirectDataDataGrid.CurrentItem as IndirectDataSettingDataSet.DataGridItem;

            reinput = false;
            this.indirectDataDataGrid.CommitEdit();
            item.IsEditMode = false;
            if (reinput)
            {
                this.indirectDataDataGrid.BeginEdit();
                item.IsEditMode = true;
                return;
            }

            if (bBackward) //前へ移動
            {
                if (bHorizontal) //水平移動
                {
                    //名称カラム以外にフォーカスがある時
                    if (curCol.DisplayIndex > 1)
                    {
                        this.indirectDataDataGrid.CommitEdit();
                        item.IsEditMode = false;
                        // Treats DisplayIndex as an index into Columns, so the display order and
                        // the column collection order must match.
                        this.indirectDataDataGrid.CurrentColumn = this.indirectDataDataGrid.Columns[curCol.DisplayIndex - 1];
                        this.indirectDataDataGrid.BeginEdit();
                        item.IsEditMode = true;

                    }
                    else //名称カラムにフォーカスがある時
                    {
                        this.indirectDataDataGrid.CommitEdit();
                        item.IsEditMode = false;
                        // From the name column, backward Tab goes to column 3 of the previous row;
                        // on the first row it stays and reopens the editor.
                        if (this.indirectDataDataGrid.SelectedIndex > 0)
                        {
                            this.indirectDataDataGrid.SelectedIndex--;
                            this.indirectDataDataGrid.CurrentCell = new DataGridCellInfo(this.indirectDataDataGrid.SelectedItem, this.indirectDataDataGrid.Columns[3]);
                        }
                        this.indirectDataDataGrid.BeginEdit();
                        item.IsEditMode = true;
                    }
                }
                else //垂直移動
                {
                    this.indirectDataDataGrid.CommitEdit();
                    item.IsEditMode = false;
                    // Upward moves stop at row 0 and reopen the editor on the same row.
                    if (this.indirectDataDataGrid.SelectedIndex > 0)
                    {
                        this.indirectDataDataGrid.SelectedIndex--;
                        this.indirectDataDataGrid.CurrentCell = new DataGridCellInfo(this.indirectDataDataGrid.SelectedItem, curCol);
                    }
                    this.indirectDataDataGrid.BeginEdit();
                    // The edit flag goes to the row that is now current, which can differ from
                    // item after the move.
                    IndirectDataSettingDataSet.DataGridItem editItem = this.indirectDataDataGrid.CurrentItem as IndirectDataSettingDataSet.DataGridItem;
                    if (editItem != null)
                    {
                        editItem.IsEditMode = true;
                    }
                }
            }
            else //次へ移動
            {
                if (bHorizontal) //水平移動
                {
                    //最終カラム以外にフォーカスがある時
                    if (curCol.DisplayIndex != this.indirectDataDataGrid.Columns.Count - 1)
                    {
                        this.indirectDataDataGrid.CommitEdit();
                        item.IsEditMode = false;
                        this.indirectDataDataGrid.CurrentColumn = this.indirectDataDataGrid.Columns[curCol.DisplayIndex + 1];
                        this.indirectDataDataGrid.BeginEdit();
                        item.IsEditMode = true;
                    }
                    else //最終カラムにフォーカスがある時
                    {
                        this.indirectDataDataGrid.CommitEdit();
                        item.IsEditMode = false;
                        // On the last row the selection stays put and the editor reopens.
                        if (this.indirectDataDataGrid.SelectedIndex < (this.indirectDataDataGrid.Items.Count - 1))
                        {
                            this.indirectDataDataGrid.SelectedIndex++;
                            this.indirectDataDataGrid.CurrentCell = new DataGridCellInfo(this.indirectDataDataGrid.SelectedItem, this.indirectDataDataGrid.Columns[1]);
                        }
                        this.indirectDataDataGrid.BeginEdit();
                        item.IsEditMode = true;
                    }
                }
                else //垂直移動
                {
                    this.indirectDataDataGrid.CommitEdit();
                    item.IsEditMode = false;
                    if (this.indirectDataDataGrid.SelectedIndex < (this.indirectDataDataGrid.Items.Count - 1))
                    {
                        this.indirectDataDataGrid.SelectedIndex++;
                        this.indirectDataDataGrid.CurrentCell = new DataGridCellInfo(this.indirectDataDataGrid.SelectedItem, curCol);
                    }
                    this.indirectDataDataGrid.BeginEdit();
                    IndirectDataSettingDataSet.DataGridItem editItem = this.indirectDataDataGrid.CurrentItem as IndirectDataSettingDataSet.DataGridItem;
                    if (editItem != null)
                    {
                        editItem.IsEditMode = true;
                    }
                }
            }
        }

        /// <summary>
        /// グリッドのインデックスが変化したときのおかしな動きを補正させます。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">スクロールイベントハンドラ</param>
        private void indirectDataDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scrolling while a cell is edited commits it and resets the current cell, but only
            // for scrolls raised by the grid's own template.
            DataGridCellInfo DGCInfo = this.indirectDataDataGrid.CurrentCell;
            IndirectDataSettingDataSet.DataGridItem item = DGCInfo.Item as IndirectDataSettingDataSet.DataGridItem;

            if (item != null)
            {
                if ((Math.Abs(e.VerticalChange) > 0) || (Math.Abs(e.HorizontalChange) > 0))
                {
                    // OriginalSource is cast to FrameworkElement, and its TemplatedParent decides
                    // whether the scroll came from the DataGrid itself.
                    if (item.IsEditMode && ((FrameworkElement)e.OriginalSource).TemplatedParent.GetType() == typeof(DataGrid))
                    {
                        this.indirectDataDataGrid.CommitEdit();

                        if (item != null)
                        {
                            this.cccLock = true;
                            this.indirectDataDataGrid.CommitEdit();
                            this.indirectDataDataGrid.CurrentItem = null;
                            item.IsEditMode = false;
                            this.indirectDataDataGrid.CurrentCell = DGCInfo;
                            this.cccLock = false;
                        }
                    }
                }
            }
            // The scroll event is marked handled in every case.
            e.Handled = true;
        }

        /// <summary>
        /// データグリッドセットメソッド
        /// </summary>
        private void SetDataGrid()
        {
            // Binds the row list as DataContext once it exists.
            IndirectDataSettingDataSet indirectDs = this.Data as IndirectDataSettingDataSet;

            if (indirectDs != null && indirectDs.DataGridItemList != null)
            {
                this.DataContext = indirectDs.DataGridItemList;
            }
        }

        #endregion

        #region ファイル操作メソッド

        /// <summary>
        /// SettingUnit取得
        /// </summary>
        /// <returns></returns>
        private string GetGlobalSettingUnit()
        {
            // Returns an empty string when the setting is missing or is not a string.
            string unitWord = "";

            ApplicationSettings debDs = ApplicationSettings.Instance;

            //使用単位取得
            if (debDs.Contains(ApplicationSettings.GlobalKeys.SettingUnit)
                && debDs.GetValueType(ApplicationSettings.GlobalKeys.SettingUnit) == typeof(string))
            {
                // The setting unit is the P161 digit 2 text the parameter window stores. A missing
                // or non-string value gives "".
                unitWord = debDs.GetValue(ApplicationSettings.GlobalKeys.SettingUnit) as string;
            }

            return unitWord;
        }

        /// <summary>
        /// CommandUnit取得(指令単位)
        /// </summary>
        /// <returns></returns>
        private string GetGlobalCommandUnit()
        {
            string unitWord = "";

            ApplicationSettings debDs = ApplicationSettings.Instance;

            //使用単位取得
            if (debDs.Contains(ApplicationSettings.GlobalKeys.CommandUnit)
                && debDs.GetValueType(ApplicationSettings.GlobalKeys.CommandUnit) == typeof(string))
            {
                // The command unit is the P161 digit 3 text the parameter window stores.
                unitWord = debDs.GetValue(ApplicationSettings.GlobalKeys.CommandUnit) as string;
            }

            return unitWord;
        }

        /// <summary>
        /// ファイル保存ダイアログ
        /// </summary>
        /// <returns>ファイルパス</returns>
        private string SelectSaveFile()
        {
            string filePath = "";
            string fileName = "";
            string directryName = "";

            // ダイアログの表示
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            // Save dialogs start in the user's documents folder, unlike SelectFile, and suggest
            // the current file name.
            dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            dlg.FileName = this.fileName;
            dlg.DefaultExt = this.fileExt;
            dlg.Filter = this.saveFileFilter;
            dlg.RestoreDirectory = true;

            // Only OK yields a path; otherwise an empty string is returned, which callers treat as
            // a cancel.
            if (this.showFileDialog(dlg) == System.Windows.Forms.DialogResult.OK)
            {
                filePath = dlg.FileName;
                fileName = System.IO.Path.GetFileName(filePath);
                directryName = filePath.Replace(fileName, "");
                // The chosen folder becomes the start folder for later open dialogs.
                Settings.SetValue("currentdirectory", directryName, true);
            }

            return filePath;
        }

        /// <summary>
        /// ファイル保存
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>結果 true:成功 false:失敗</returns>
        private bool SaveIndirectDataFile(string path)
        {
            // Writes the header, the software version, the unit indices, one element per row and
            // the motor setting info. Any failure returns false and shows an error.
            bool retStatus = true;

            // ソフトウェアバージョン取得
            string Ver = ApplicationSettings.Instance.GetValue(ApplicationSettings.GlobalKeys.SoftwareVersion).ToString();

            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            StreamWriter sw = null;
            try
            {
                // UTF8Encoding(false) writes no byte-order mark, and XML_HEADER declares utf-8.
                UTF8Encoding enc = new UTF8Encoding(false);
                // false overwrites an existing file instead of appending to it.
                sw = new StreamWriter(path, false, enc);    //Boolean指定は末尾追記
                sw.WriteLine(XML_HEADER);
                sw.WriteLine(XML_START_TAG);
                sw.WriteLine(XML_TAG_SOFTWARE_INFO_START + XML_ATTRIBUTE_VERSION + Ver + XML_TAG_SOFTWARE_INFO_END);
                // Indices are written rather than texts, so reopening the file depends on the
                // candidate lists being the same.
                sw.WriteLine(string.Format(XML_UNITDATA,this.GetCommandUnitValue(),this.GetSettingUnitValue()));

                if (!WriteIndirectDataToStream(indDs, sw, 0))
                {
                    // A row that cannot be converted aborts the write; the file that is already
                    // open keeps what was written up to this point.
                    throw new Exception();
                }
                
                // Motor定数監査用データ情報
                sw.WriteLine(GetMotorSettingInfo());
                
                sw.WriteLine(XML_END_TAG);
            }
            catch (Exception)
            {
                retStatus = false;

                MessageBox.Show(COMMON_CANNOT_WRITE_FILE_ERROR,
                   DIALOG_TITLE,
                   MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Closing in finally flushes and releases the writer even after an error.
                if (sw != null)
                {
                    sw.Close();
                }
            }

            return retStatus;
        }

        /// <summary>
        /// 指定されたストリームにIndirectDataSettingDataSetを出力する
        /// </summary>
        /// <param name="indirectDs">出力したいインスタンス</param>
        /// <param name="sw">出力先のストリーム</param>
        /// <param name="baseTabNum">要素に任意個のタブを付加して出力する際の最低のタブ数の指定</param>
        /// <returns>正常終了したらtrue、INパラメータかXMLの記述に不正があったらfalse</returns>
        public static bool WriteIndirectDataToStream(IndirectDataSettingDataSet indirectDs, StreamWriter sw, int baseTabNum)
        {
            // Static so that other code can embed rows in its own files. Null arguments or a
            // negative tab count return false without writing.
            if (indirectDs == null || sw == null || baseTabNum < 0)
            {
                return false;
            }

            bool retStatus = true;

            double doubleValue = 0;
            double precision = 0;

            string TABS = "";

            // baseTabNum 2 puts two tab characters before each parameter element.
            for (int i = 0; i < baseTabNum; i++)
            {
                TABS += TAB;
            }


            try
            {
                foreach (var target in indirectDs.DataGridItemList)
                {
                    // 出力用の値を計算
                    if (double.TryParse(target.Value, out doubleValue))
                    {
                        // Values are stored in device units: Value 2.5 with Precision 0.5 is
                        // written as 5. An unparsable value or precision stops the loop and
                        // returns false, with the earlier rows already written.
                        if (double.TryParse(target.Precision, out precision))
                        {
                            // XMLへは、出力単位で出力する。
                            doubleValue = doubleValue / precision;
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                    else
                    {
                        // 数値に変換できない場合例外をスロー
                        throw new Exception();
                    }

                    // ファイルに1パラメータ分を書き込み
                    sw.WriteLine(TABS + XML_PARAMETER_START_TAG
                                        + INDIRECT_NO + XML_EQUAL_START + target.ParameterNo + XML_EQUAL_END
                                        + DEVICE_NO + XML_EQUAL_START + target.DeviceNo + XML_EQUAL_END
                                        + UNIT_CANDIDATE + XML_EQUAL_START + target.UnitCandidate + XML_EQUAL_END
+ UNIT_CANDIDATE_VALUE + XML_EQUAL_START + target.UnitCandidateValue + XML_EQUAL_END
                                        + UNIT + XML_EQUAL_START + target.UnitValue.ToString() + XML_EQUAL_END
                                        + REF_UNIT + XML_EQUAL_START + target.RefUnit + XML_EQUAL_END
                                        + PRECISION + XML_EQUAL_START + target.Precision + XML_EQUAL_END
                                        + REF_PRECISION + XML_EQUAL_START + target.RefPrecision + XML_EQUAL_END
                                        + MIN_VALUE + XML_EQUAL_START + target.OrgMinValue + XML_EQUAL_END
                                        + MAX_VALUE + XML_EQUAL_START + target.OrgMaxValue + XML_EQUAL_END
                                        + VALUE + XML_EQUAL_START + doubleValue.ToString() + XML_EQUAL_END
                                        + NAME + XML_EQUAL_START + XmlDocuments.ReplaceXmlString(target.Name) + XML_EQUAL_END
                                        + COMMENT + XML_EQUAL_START + XmlDocuments.ReplaceXmlString(target.Comment) + XML_EQUAL_END
                                        + XML_PARAMETER_END_TAG);
                }

            }
            catch (Exception)
            {
                // Exceptions, including write errors from the stream, become a false result.
                retStatus = false;
            }

            return retStatus;
        }
        #endregion

        #region 編集メソッド

        /// <summary>
        /// コピー処理。
        /// </summary>
        private void Copy()
        {
            // Copies the selected rows into the IndirectCopiedValue global rather than the system
            // clipboard. Each row is written as number, name, value and comment, separated by tabs
            // and ended by CR.
            IndirectDataSettingDataSet indDs = GetDataSet() as IndirectDataSettingDataSet;

            ApplicationSettings debDs = ApplicationSettings.Instance;
            string copyValue = "";

            foreach (ZalroRo.Application.Data.IndirectDataSettingDataSet.DataGridItem target in this.indirectDataDataGrid.SelectedItems)
            {
                string No = target.ParameterNo;
                string name = target.Name;
                string value = target.Value;
                string comment = target.Comment;
                copyValue += No + TAB + name + TAB + value + TAB + comment + CR;
            }
            debDs.SetValue(ApplicationSettings.GlobalKeys.IndirectCopiedValue, copyValue);
        }

        /// <summary>
        /// 貼り付け処理。
        /// </summary>
        private void Paste()
        {
            // 貼り付け。
            string addValues = GetGlobalKeyValue(ApplicationSettings.GlobalKeys.IndirectCopiedValue);
            // Paste uses only the third field, the value, of each copied row. It writes the values
            // into the selected row and the rows below it.
            if (addValues != null)
            {
                // カレントセルを保持
                DataGridCellInfo dataGridCellInfo = new DataGridCellInfo(this.indirectDataDataGrid.SelectedItem, this.indirectDataDataGrid.CurrentColumn);
                // Selection and the current cell are restored after the loop, which moves
                // SelectedIndex row by row.
                int selectedIndex = this.indirectDataDataGrid.SelectedIndex;

                // Splitting on CR leaves an empty last entry after the final row, which the length
                // check skips.
                string[] rowV = addValues.Split('\r');
                List<string> addValueList = new List<string>();
                addValueList.AddRange(rowV);
                // Lines are sorted as strings before pasting, so their order follows the copied
                // row text, not the order in which rows were selected.
                addValueList.Sort();

                foreach (string value in addValueList)
                {
                    if (value.Length < 1 || value == "\n" || value == "\r")
                    {
                        continue;
                    }
                    string[] strs = value.Split('\t');

                    // Rows whose increment follows P161 are cut to as many decimals as the command
                    // unit has.
                    if ((this.indirectDataDataGrid.SelectedItem as IndirectDataSettingDataSet.DataGridItem).RefPrecision == "P161")
                    {
                        int round = 0;
                        string commandUnit = this.GetCommandUnit();
                        // The number of digits after the first dot of the command unit sets the
                        // rounding, e.g. 0.001 gives 3; a unit with no dot gives 0.
                        int index = commandUnit.IndexOf('.');
                        if (index == -1)
                        {
                            round = 0;
                        }
                        else
                        {
                            round = commandUnit.Substring(index + 1).Length;
                        }
                        strs[2] = PastRound(strs[2], round);
                    }
                    (this.indirectDataDataGrid.SelectedItem as IndirectDataSettingDataSet.DataGridItem).Value = strs[2];

                    // Stops at the last grid row, and any extra copied rows are dropped.
                    if ((this.indirectDataDataGrid.Items.Count - 1) <= this.indirectDataDataGrid.SelectedIndex)
                    {
                        break;
                    }
                    this.indirectDataDataGrid.SelectedIndex++;
                }

                // カレントセルを元に戻す
                this.indirectDataDataGrid.CurrentCell = dataGridCellInfo;
                this.indirectDataDataGrid.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Truncates value to round decimals, e.g. 1.23456 with 3 gives about 1.234. Text
        /// containing IX, or text with fewer decimals than round, comes back unchanged.
        /// </summary>
        private string PastRound(string value, int round)
        {
            if (value.ToUpper().IndexOf("IX") != -1)
            {
                return value;
            }
            // With no dot, IndexOf gives -1 and Substring(0) is the whole text, so integers
            // shorter than round are returned unchanged.
            int index = value.IndexOf('.');
            if ((round) > value.Substring(index + 1).Length)
            {
                return value;
            }
            // Multiplies, drops the fraction with an int cast and divides back, so truncation goes
            // toward zero for negative values too.
            double work = double.Parse(value) * Math.Pow(10.0, round);
            work = (int)work * Math.Pow(10.0, round * (-1.0));
            return work.ToString();
        }
        #endregion

        #region オフライン・オンラインメソッド
        /// <summary>
        /// Usb接続
        /// </summary>
        /// <returns>結果 true:成功 false:失敗</returns>
        private bool UsbOpen()
        {
            // Succeeds only when the shared USB object is already open; otherwise it shows a
            // message chosen by IsOpenReason and returns false.
            bool retStatus = true;

            // Usbのオープンに失敗していたらエラーメッセージを出力して終了
            if (usb.IsOpen == true)
            {
                retStatus = true;
            }
            else
            {
                if (usb.IsOpenReason == Usb.Usb.USBCloseReason.Other)
                {
                    MessageBoxW(
                                      (IntPtr)0,  //オーナーウィンドウハンドル
                                      USB_ACCESS_ERROR,    //メッセージ本文
                                      DIALOG_TITLE,    //メッセージボックスのタイトル
                                      0x00000010 |
                                      0x00002000
                            );
                }
                else if (usb.IsOpenReason == Usb.Usb.USBCloseReason.AppTypeError)
                {
                    // A connection refused for a different series gets its own message; the other
                    // reasons share USB_ACCESS_ERROR.
                    MessageBoxW(
                                      (IntPtr)0,  //オーナーウィンドウハンドル
                                      COMMON_DIFF_SERIES_ERROR,    //メッセージ本文
                                      DIALOG_TITLE,    //メッセージボックスのタイトル
                                      0x00000010 |
                                      0x00002000
                            );
                }
                else
                {
                    MessageBoxW(
                                      (IntPtr)0,  //オーナーウィンドウハンドル
                                      USB_ACCESS_ERROR,    //メッセージ本文
                                      DIALOG_TITLE,    //メッセージボックスのタイトル
                                      0x00000010 |
                                      0x00002000
                            );
                }

                retStatus = false;
            }

            return retStatus;
        }

        /// <summary>
        /// デバイス読込み
        /// </summary>
        /// <param name="win">呼出し元Window</param>
        /// <returns></returns>
        public bool ReadFromDevice(Window win)
        {
            // Reads all row values and then the unit words and hands both to the data set. The
            // window is disabled and a progress window is shown meanwhile.
            bool retStatus = true;

            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            // Progress advances per word. With 30 rows each step is 100 / 43, about 2.33, so 30
            // values plus 13 unit words reach 100.
            double unitPerNum = 100.0 / (indDs.DataGridItemList.Count + UNIT_DATAS_COUNT);
            ProgressReportWindow prog = new ProgressReportWindow(win, Visibility.Collapsed);
            prog.Value = 0;
            prog.Show();

            // ウィンドウの操作不能化
            this.IsEnabled = false;

            try
            {
                // データをデバイスから読み込み
                List<int> deviceValueList;
                // Values are read first and the unit words second, and both advance the same
                // progress window.
                this.ReadValuesFromDevice(out deviceValueList, prog, unitPerNum);

                // 入力単位、及び出力単位数値取得
                List<int> deviceUnitList;
                this.ReadUnitFromDevice(out deviceUnitList, prog, unitPerNum);

                // 値登録
                indDs.SetValuesAndUnits(deviceValueList, deviceUnitList, this.GetSettingUnit());
            }
            catch (UsbException)
            {
                MessageBoxW(
                   (IntPtr)0,  //オーナーウィンドウハンドル
                   USB_ACCESS_ERROR,    //メッセージ本文
                   DIALOG_TITLE,    //メッセージボックスのタイトル
                   0x00000010 |
                   0x00002000
                );

                retStatus = false;
            }
            finally
            {
                // ウィンドウの操作可能化
                this.IsEnabled = true;
                // Waits 200 ms on the calling thread before closing the progress window.
                System.Threading.Thread.Sleep(200);
                prog.Close();
            }

            if (!object.ReferenceEquals(win, this))     // this以外のWindowを親としてReadが実施された場合
            {                                           // ※CompareWindow視聴機能の場合
                indDs.IsDirty = false;                  // IDirectDataデータファイル保存要否フラグにfalseを設定
            }                                           // ※これを行わないとCompareWindowを閉じた時に無条件で保存要否のダイアログが表示される

            return retStatus;
        }

        /// <summary>
        /// デバイスから値読み込み
        /// </summary>
        /// <param name="deviceValueList">デバイスから読み込んだ値</param>
        /// <param name="prog">プログレスバー</param>
        private void ReadValuesFromDevice(out List<int> deviceValueList, ProgressReportWindow prog, double inc)
        {
            // Reads values in chunks of at most 14 long words. Each chunk asks for count values
            // starting at the DeviceNo of the chunk's first row.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.D;
            int num = 0;

            int[] dataIn = new int[USB_MAX_GET_COUNT];
            deviceValueList = new List<int>();

            int index = 0;
            int count = USB_MAX_GET_COUNT;

            while (indDs.DataGridItemList.Count > index)
            {
                for (int dataInCnt = 0; dataInCnt < dataIn.Length; dataInCnt++)
                {
                    // Slots are preset to -1 before each read, and only the first count entries
                    // are copied out.
                    dataIn[dataInCnt] = -1;
                }

                // For 30 rows the chunks are 14, 14 and 2.
                int cntWork = indDs.DataGridItemList.Count - index;
                if (cntWork > USB_MAX_GET_COUNT)
                {
                    count = USB_MAX_GET_COUNT;
                }
                else
                {
                    count = cntWork;
                }

                Usb.Usb.SplitDeviceCode(indDs.DataGridItemList[index].DeviceNo, out type, out num);
                this.usb.ReadLongData(type, num, count, dataIn, Usb.Usb.AccessModeCheck.None);
                prog.Value += inc * count;
                // index moves by the full chunk size, and the while test ends the loop once it
                // passes the row count.
                index += USB_MAX_GET_COUNT;

                for (int j = 0; j < count; j++)
                {
                    // Taking only count entries leaves deviceValueList with one value per row, in
                    // grid order.
                    deviceValueList.Add(dataIn[j]);
                }
            }
        }

        /// <summary>
        /// 入力単位、及び出力単位数値取得
        /// </summary>
        /// <param name="deviceUnitList">デバイスから読み込んだ単位</param>
        /// <param name="prog">プログレスバー</param>
        private void ReadUnitFromDevice(out List<int> deviceUnitList, ProgressReportWindow prog, double inc)
        {
            deviceUnitList = new List<int>();

            // 入力単位、及び出力単位数値取得
            int[] dataIn = new int[UNIT_DATAS_COUNT];
            for (int dataInCnt = 0; dataInCnt < UNIT_DATAS_COUNT; dataInCnt++)
            {
                dataIn[dataInCnt] = -1;
            }

            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.D;
            int num = 0;
            // Unit words are read at the UnitAddress of the first row, which comes from the
            // standard file.
            Usb.Usb.SplitDeviceCode(indDs.DataGridItemList[0].UnitAddress, out type, out num);

            // Unit data uses word reads, unlike the long reads used for values.
            this.usb.ReadWordData(type, num, UNIT_DATAS_COUNT, dataIn, Usb.Usb.AccessModeCheck.None);

            prog.Value += inc * UNIT_DATAS_COUNT;

            for (int j = 0; j < dataIn.Length; j++)
            {
                deviceUnitList.Add(dataIn[j]);
            }
        }

        /// <summary>
        /// デバイスに書込み
        /// </summary>
        private void WriteToDevice()
        {
            // Compares the device's units with the window's before writing. A mismatch shows a
            // warning and stops; a refused prompt or running status writes nothing.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            ApplicationSettings appDs = ApplicationSettings.Instance;

            if (this.UsbOpen())
            {
		        // マイコン特性情報取得 
                Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.D;
                int num = 0;
                // The unit information for the comparison comes from code D0946 and is split like
                // R7516 in ReadFromDeviceValue.
                Usb.Usb.SplitDeviceCode("D0946", out type, out num);
		        // The same uval is written back at R7516 by WriteIndirectDataUnit after
		        // confirmation.
		        int uval = this.usb.ReadLongData(type, num, Usb.Usb.AccessModeCheck.None);
		        int settingUnitValue = StringManipulations.ResolutValue(uval.ToString(), 2, 2);
		        int commandUnitValue = StringManipulations.ResolutValue(uval.ToString(), 3, 3);
                string settingUnit = this.GetTargetValue(this.settingUnitsList_, settingUnitValue);
		        string command_unit = this.GetTargetValue(this.commandUnitsList_, commandUnitValue);



                // UnitUtility.CompareUnits checks the device's setting and command units against
                // the window's.
                if (!UnitUtility.CompareUnits(settingUnit, command_unit, this.GetSettingUnit(), this.GetCommandUnit()))
                {
                    MessageBoxW(
                                (IntPtr)0,//オーナーウィンドウハンドル
                                COMMON_UNIT_UNMATCH_MESSAGE,//メッセージ本文
                                DIALOG_TITLE,//メッセージボックスのタイトル
                                0x00000030 |
                                0x00002000
                                );
                    return;
                }

                // Because of &&, the confirmation box appears only when the running status allows
                // a transfer.
                if (ParameterSettingWindow.CheckSendAndReceive(GetGlobalKeyValue(ApplicationSettings.GlobalKeys.RunningStatus)) 
                   && MessageBoxW(
                                (IntPtr)0,//オーナーウィンドウハンドル
                                WRITE_TO_DEVICE,//メッセージ本文
                                DIALOG_TITLE,//メッセージボックスのタイトル
                                0x00000001 |
                                0x00000020 |
                                0x00002000
                                ) == 1)
                {
                    appDs.SetValue(ApplicationSettings.GlobalKeys.RunningStatus, RUNNING_INDIRECT);
                    // unitValue is the raw uval, which is written before the row values.
                    this.WriteToDevice(this, uval);
                    // After the values, the file name without its extension is stored on the
                    // device.
                    this.SaveIndirectDataNameToDevice();

                    appDs.SetValue(ApplicationSettings.GlobalKeys.RunningStatus, RUNNING_NONE);
                }
            }
        }

        /// <summary>
        /// デバイスへの書込み
        /// </summary>
        /// <param name="win">親画面</param>
        /// <param name="unitValue">値</param>
        /// <returns>処理が正常に終了したら、true。</returns>
        public bool WriteToDevice(Window win, int unitValue)
        {
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;
            bool retStatus = true;

            // Each progress step is 100 divided by the row count; the unit words add more steps at
            // the end.
            double unitPerNum = 100.0 / indDs.DataGridItemList.Count;
            ProgressReportWindow prog = new ProgressReportWindow(win, Visibility.Collapsed);
            prog.Value = 0;
            prog.Show();

            List<int> values = new List<int>();
            List<int> units = new List<int>();
            // Values and unit words are taken from the data set in device form before the window
            // is disabled.
            indDs.GetValuesAndUnits(out values, out units);

            try
            {
                // ウィンドウの操作不能化
                this.IsEnabled = false;

                // 入力単位・出力単位数値をデバイスに書き込み
                this.WriteIndirectDataUnit(unitValue);

                // 間接値をデバイスに書き込み
                this.WriteValuesAndUnit(values, units, prog, unitPerNum);
            }
            catch (UsbException)
            {
                MessageBoxW(
                   (IntPtr)0,  //オーナーウィンドウハンドル
                   USB_ACCESS_ERROR,    //メッセージ本文
                   DIALOG_TITLE,    //メッセージボックスのタイトル
                   0x00000010 |
                   0x00002000
                   );
                retStatus = false;
            }
            finally
            {
                // ウィンドウの操作可能化
                this.IsEnabled = true;
                System.Threading.Thread.Sleep(200);
                prog.Close();
            }

            return retStatus;
        }

        /// <summary>
        /// 入力単位・出力単位数値をデバイスに書き込み
        /// </summary>
        private void WriteIndirectDataUnit(int unitValue)
        {
            // A negative value is skipped, so nothing is written at R7516.
            if (unitValue < 0)
            {
                return;
            }

            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.D;
            int num = 0;

            Usb.Usb.SplitDeviceCode("R7516", out type, out num);
            
            // メモリアドレスR7516から2W単位情報記憶(Motor)
            this.usb.WriteLongData(type, num, unitValue);
        }

        /// <summary>
        /// 間接値書込み
        /// </summary>
        /// <param name="values">値</param>
        /// <param name="units">単位</param>
        /// <param name="prog">プログレスバー</param>
        private void WriteValuesAndUnit(List<int> values, List<int> units, ProgressReportWindow prog, double inc)
        {
            // Writes values in chunks of at most 14, then writes the 13 unit words at the first
            // row's UnitAddress.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.D;
            int num = 0;

            int[] dataOut = new int[USB_MAX_GET_COUNT];
            int index = 0;
            int count = USB_MAX_GET_COUNT;

            while (indDs.DataGridItemList.Count > index)
            {
                int cntWork = indDs.DataGridItemList.Count - index;
                if (cntWork > USB_MAX_GET_COUNT)
                {
                    count = USB_MAX_GET_COUNT;
                }
                else
                {
                    count = cntWork;
                }

                for (int j = 0; j < count; j++)
                {
                    // values must hold at least as many entries as there are rows.
                    dataOut[j] = values[index + j];
                }

                // Each chunk is written starting at its first row's DeviceNo.
                Usb.Usb.SplitDeviceCode(indDs.DataGridItemList[index].DeviceNo, out type, out num);

                this.usb.WriteLongData(type, num, count, dataOut);
                // Unlike the read loop, index advances by the actual chunk size.
                index += count;
                prog.Value += inc * count;
            }

            string unitAddress = indDs.DataGridItemList[0].UnitAddress;
            int addressNum = 0;
            Usb.Usb.SplitDeviceCode(unitAddress, out type, out addressNum);

            // units.ToArray() supplies the words, and the call writes UNIT_DATAS_COUNT of them.
            this.usb.WriteWordData(type, addressNum, UNIT_DATAS_COUNT, units.ToArray());

            prog.Value += inc * UNIT_DATAS_COUNT;
        }

        /// <summary>
        /// Returns the entry at index, or the first entry when index is negative or past the end;
        /// an empty list throws.
        /// </summary>
        private string GetTargetValue(List<string> targetList, int index)
        {
            if (index < 0
                || targetList.Count <= index)
            {
                index = 0;
            }

            return targetList[index];
        }

        #endregion

        #region その他メソッド

        /// <summary>
        /// 入力した値を入力単位に応じて変換する。
        /// </summary>
        /// <param name="inputValue">変換する値</param>
        /// <param name="commandUnitStr">変換に使う増分値</param>
        /// <returns>変換した値</returns>
        private string ConvertInputValue(string inputValue, string commandUnitStr)
        {
            // Multiplies the value by the increment, e.g. 12 and 0.5 give 6. If either text does
            // not parse, the result is an empty string.
            string retValue = "";
            double doubleValue;
            double commandUnitValue;
            if (double.TryParse(inputValue, out doubleValue) && double.TryParse(commandUnitStr, out commandUnitValue))
            {
                retValue = (doubleValue * commandUnitValue).ToString();
            }
            return retValue;
        }

        /// <summary>
        /// 設定単位、コマンド単位を更新する
        /// </summary>
        public void UpdateSettingAndCommandUnit(bool convertsValues = true)
        {
            // Pushes the window's units into every row and rebuilds the shown values and limits
            // from the increments. The branches differ by whether the row's increment follows P161
            // and whether isSettingFile is set.
            IndirectDataSettingDataSet indDs = this.Data as IndirectDataSettingDataSet;

            // Each call with convertsValues true multiplies Value and InitValue by a precision
            // again, so it must only run on values still in raw device units, such as right after
            // a load. With false they are kept as shown; a read from the device sets Value itself.
            // MaxValue and MinValue are always rebuilt from the Org values, so they do not
            // compound.
            foreach (var target in indDs.DataGridItemList)
            {
                // 現在の設定単位、コマンド単位を反映する。
                target.CommandUnit = this.GetCommandUnit();
                target.SettingUnit = this.GetSettingUnit();
                
                // 単位の基準単位がP161（設定単位）だった場合
                if (target.RefUnit.Equals("P161")
                    && isSettingFile)
                {
                    // With RefUnit P161 on a setting-file load, the row shows the window's setting
                    // unit, or mm when none is set.
                    if (this.GetSettingUnit() != "")
                    {
                        target.SetUnit(this.GetSettingUnit());
                    }
                    else
                    {
                        target.SetUnit("mm");
                    }
                }

                // 増分値の基準増分値がP161（指令増分値）だった場合
                if (target.RefPrecision.Equals("P161"))
                {
                    // Setting-file rows take the window's command unit as their increment, while
                    // user-file rows keep the precision read from the file.
                    if (this.isSettingFile)
                    {
                        // 指令増分値の値が入力されている場合
                        if (this.GetCommandUnit() != "")
                        {
                            target.Precision = this.GetCommandUnit();
                            if (convertsValues)
                            {
                                target.Value = this.ConvertInputValue(target.Value, this.GetCommandUnit());
                                target.InitValue = this.ConvertInputValue(target.InitValue, this.GetCommandUnit());
                            }
                            target.MaxValue = this.ConvertInputValue(target.OrgMaxValue, this.GetCommandUnit());
                            target.MinValue = this.ConvertInputValue(target.OrgMinValue, this.GetCommandUnit());
                        }
                        else
                        {
                            // An empty command unit is replaced by 0.01 for the window itself, so
                            // every later row sees 0.01 as well.
                            this.SetCommandUnit("0.01");
                            target.Precision = "0.01";
                            if (convertsValues)
                            {
                                target.Value = this.ConvertInputValue(target.Value, this.GetCommandUnit());
                                target.InitValue = this.ConvertInputValue(target.InitValue, this.GetCommandUnit());
                            }
                            target.MaxValue = this.ConvertInputValue(target.OrgMaxValue, this.GetCommandUnit());
                            target.MinValue = this.ConvertInputValue(target.OrgMinValue, this.GetCommandUnit());
                        }
                    }
                    else
                    {
                        if (convertsValues)
                        {
                            target.Value = this.ConvertInputValue(target.Value, target.Precision);
                            target.InitValue = this.ConvertInputValue(target.InitValue, target.Precision);
                        }
                        target.MaxValue = this.ConvertInputValue(target.OrgMaxValue, target.Precision);
                        target.MinValue = this.ConvertInputValue(target.OrgMinValue, target.Precision);
                       
                        
                    }
                }
                else
                {
                    // Rows with a fixed increment scale by their own Precision, e.g. Value 250
                    // with 0.1 shows 25.
                    if (convertsValues)
                    {
                        target.Value = this.ConvertInputValue(target.Value, target.Precision);
                        target.InitValue = this.ConvertInputValue(target.InitValue, target.Precision);
                    }
                    target.MaxValue = this.ConvertInputValue(target.OrgMaxValue, target.Precision);
                    target.MinValue = this.ConvertInputValue(target.OrgMinValue, target.Precision);

                    
                }
            }
        }

        /// <summary>
        /// Incrementを更新する
        /// </summary>
        private void UpdateIndirectDataPrecision(IndirectDataSettingDataSet targetData, string precision)
        {
            // Applies one increment text to every P161 row, including the limits rebuilt from
            // OrgMaxValue and OrgMinValue.
            foreach (var target in targetData.DataGridItemList)
            {
                if (target.RefPrecision.Equals("P161"))
                {
                    target.Value = this.ConvertInputValue(target.Value, precision);
                    target.InitValue = this.ConvertInputValue(target.InitValue, precision);
                    target.MaxValue = this.ConvertInputValue(target.OrgMaxValue, precision);
                    target.MinValue = this.ConvertInputValue(target.OrgMinValue, precision);
                }
            }
        }


        /// <summary>
        /// デフォルト設定ファイルを読み込み
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>結果 true:成功 false:失敗</returns>
        private bool SettingDefaultParam(string path)
        {
            // Scans every parameter element for P161. start_pos 2 gives the setting unit
            // candidates and start_pos 3 the command unit candidates, each split on |.
            bool retStatus = true;

            foreach (XmlNode paramNode in this.defaultXml.GetElementsByTagName("parameter"))
            {
                // Only parameter elements numbered P161 matter here; all others are skipped.
                if (LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["parameter_no"]) == "P161")
                {
                    //設定単位パラメータ
                    if (LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["start_pos"]) == "2")
                    {
                        //設定単位パラメータナンバー
                        this.settingUnitsDeviceNo = LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["device_no"]);
                        //設定単位候補
                        this.settingUnitsCandidate = LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["candidate"]);
                        // A later P161 entry with the same start_pos replaces the list from an
                        // earlier one.
                        StringManipulations.ToStringValueList(this.settingUnitsCandidate, out this.settingUnitsList_, '|');
                    }

                    //指令単位パラメータ
                    else if (LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["start_pos"]) == "3")
                    {
                        //指令単位パラメータナンバー
                        this.commandUnitsDeviceNo = LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["device_no"]);
                        //指令単位候補
                        this.commandUnitsCandidate = LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["candidate"]);
                        StringManipulations.ToStringValueList(this.commandUnitsCandidate, out this.commandUnitsList_, '|');
                    }
                }
            }

            // Always returns true; a file without P161 entries leaves the lists unset.
            return retStatus;
        }

        /// <summary>
        /// ファイルのパスを得る
        /// </summary>
        /// <returns>ファイルパス</returns>
        private string GetParameterSettingFilePath()
        {
            string driverControllerName = GetGlobalKeyValue(ApplicationSettings.GlobalKeys.DriverFunctionKey);
            string seriesName = GetGlobalKeyValue(ApplicationSettings.GlobalKeys.MotorClassification);

            // 標準設定ファイル読込み
            string versionDirPath = ApplicationSettings.getMergedSTDRelativePath(ApplicationSettings.getDataVersion());
            string deviceMotorName = GetGlobalKeyValue(ApplicationSettings.GlobalKeys.DeviceSeriesEng);
            // The file name combines the device series, the driver function, the motor
            // classification and the STD_AutoParameter type.
            return System.IO.Path.Combine(versionDirPath, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, deviceMotorName, driverControllerName, ResourceUtility.FileType.STD_AutoParameter, seriesName, "", false));
        }

        /// <summary>
        /// 初期値設定値設定
        /// </summary>
        /// <param name="path">初期値設定値ファイルパス</param>
        /// <returns>結果 true:成功 false:失敗</returns>
        public bool SetOldFileToDataSet(string path)
        {
            // Reads the old comma-separated format, in which DEF lines whose number contains IX
            // become rows. Returns true when at least one row was added.
            bool retStatus = false;
            IndirectDataSettingDataSet indDataSet;
            indDataSet = this.Data as IndirectDataSettingDataSet;

            // Existing rows are removed first, so a retry that finds no rows leaves the grid
            // empty.
            indDataSet.ClearDataGridItemList();

            string filePath = path;
            string[] datas;
            string checkDef;
            string No;
            string devNo;
            string unitWord;
            string candidate;
            string value;
            string name;
            string initValue = "0";

            int findIndex;
            StreamReader inData = new StreamReader(filePath, System.Text.Encoding.Default);
            try
            {
            while ((checkDef = inData.ReadLine()) != null)
            {
                // Fields are split on plain commas, and a line counts only when it gives exactly 7
                // fields.
                datas = checkDef.Split(Convert.ToChar(","));
                if (datas.GetLength(0) == 7)
                {
                        if (datas[0] == "DEF")
                        {
                            if (datas[1].IndexOf("IX") < 0)
                            {
                                // IX以外ならエラー
                                retStatus = false;
                                // A DEF line without IX stops reading. Rows before it remain, and
                                // the count test below still decides the result.
                                break;
                            }
                            else
                            {
                                No = datas[1];
                                devNo = datas[2];
                                unitWord = datas[3];
                                candidate = datas[4];
                                value = datas[5];
                                name = datas[6];

                                IndirectDataSettingDataSet.DataGridItem dataGridValue;
                                dataGridValue = new IndirectDataSettingDataSet.DataGridItem(this.GetSettingUnit(), this.GetCommandUnit());

                                dataGridValue.Name = "";
                                dataGridValue.ParameterNo = "";
                                dataGridValue.DeviceNo = "";
                                dataGridValue.SetUnit("");
                                dataGridValue.RefUnit = "";
                                dataGridValue.Precision = "";
                                dataGridValue.RefPrecision = "";
                                dataGridValue.Candidate = "";
                                dataGridValue.MinValue = "";
                                dataGridValue.MaxValue = "";
                                dataGridValue.Value = "";
                                dataGridValue.Comment = "";
                                dataGridValue.InitValue = "";

                                dataGridValue.ParameterNo = No;
                                dataGridValue.DeviceNo = devNo;

                                // The unit field has the shape unit=ref: mm=P161 gives unit mm
                                // with RefUnit and RefPrecision P161, while mm=0.01 gives unit mm
                                // and Precision 0.01.
                                findIndex = unitWord.IndexOf("=");
                                if (findIndex > 0)
                                {
                                    dataGridValue.SetUnit(unitWord.Substring(0, findIndex));
                                    // The character after = decides: P means a reference
                                    // parameter, and anything else is a fixed increment.
                                    if (unitWord[findIndex + 1] == 'P')
                                    {
                                        dataGridValue.RefUnit = unitWord.Substring(findIndex + 1);
                                        if (dataGridValue.RefUnit == "P161") {
                                            dataGridValue.RefPrecision = "P161";
                                        }
                                    }
                                    else
                                    {
                                        dataGridValue.Precision = unitWord.Substring(findIndex + 1);
                                    }
                                }
                                // The range field has the shape min:max, e.g. -100:100 sets both
                                // the current and the original limits. Without a colon, the text
                                // is kept as Candidate.
                                findIndex = candidate.IndexOf(":");
                                if (findIndex > 0)
                                {
                                    dataGridValue.MinValue = candidate.Substring(0, findIndex);
                                    dataGridValue.OrgMinValue = candidate.Substring(0, findIndex);
                                    dataGridValue.MaxValue = candidate.Substring(findIndex + 1);
                                    dataGridValue.OrgMaxValue = candidate.Substring(findIndex + 1);
                                }
                                else
                                {
                                    dataGridValue.Candidate = candidate;
                                }
                                dataGridValue.Value = value;
                                dataGridValue.Name = name;

                                // Old-format rows start with InitValue 0.
                                dataGridValue.InitValue = initValue;

                                indDataSet.AddDataGridItem(dataGridValue);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (inData != null)
                {
                    inData.Dispose();
                }
            }

            if (indDataSet.DataGridItemList.Count > 0)
            {
                retStatus = true;
            }

            return retStatus;
        }

        /// <summary>
        /// 指定したキーの設定値を取得する
        /// </summary>
        /// <param name="key">グローバル辞書キー</param>
        /// <returns>設定値</returns>
        public static string GetGlobalKeyValue(ApplicationSettings.GlobalKeys key)
        {
            // Missing keys and non-string values give an empty string.
            string keydata = "";

            ApplicationSettings debDs = ApplicationSettings.Instance;

            if (debDs.Contains(key)
                && debDs.GetValueType(key) == typeof(string))
            {
                keydata = debDs.GetValue(key) as string;
            }

            return keydata;
        }

        /// <summary>
        /// 文字列属性型のチェック処理
        /// </summary>
        /// <param name="node">エラーチェックを行ったXmlNode</param>
        /// <param name="attrName">対象属性名</param>
        /// <param name="errorLevel">エラーレベル</param>
        /// <returns>抽出した文字列属性</returns>
        private string CheckRequiredStringAttribute(XmlElement node, string attrName, out int errorLevel)
        {
            // Returns the translated text, or an empty string with REQUIRED_ATTRIBUTE_ERROR when
            // the attribute is missing or empty.
            string checkValue = "";
            errorLevel = CORRECT;

            if (CheckRequiredAttributeValue(node, attrName))
            {
                checkValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName]);
            }
            else
            {
                errorLevel = REQUIRED_ATTRIBUTE_ERROR;
            }

            return checkValue;
        }

        /// <summary>
        /// Returns the attribute text when it parses as an int within minVal..maxVal, otherwise
        /// defaultVal. A bad value raises CurrentErrorLevel to the option level directly; a missing
        /// attribute is no error.
        /// </summary>
        private string CheckOptionalIntegerAttribute(XmlElement node, string attrName, int minVal, int maxVal, string defaultVal, out int errorLevel)
        {
            string checkValue = "";       
            errorLevel = CORRECT;
            int outValue = 0;

            if (node.HasAttribute(attrName))
            {
                if (CheckAndConvertIntValue(LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName]), minVal, maxVal, out outValue))
                {
                    checkValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName]);
                }
                else
                {
                    checkValue = defaultVal;
                    this.CurrentErrorLevel = OPTION__ATTRIBUTE_ERROR;
                }
            }
            else
            {
                checkValue = defaultVal;
            }

            return checkValue;
        }

        /// <summary>
        /// バージョンを取得
        /// </summary>
        /// <param name="xmlParameter">XMLパラメータ</param>
        /// <returns>バージョン</returns>
        private string GetFileVersion(XmlDocument xmlParameter)
        {
            // A missing element, a missing attribute or an empty version gives 0.0.0.8. With
            // several software_info elements, the last one wins.
            string fileVersion = "";

            XmlNodeList nodeList = xmlParameter.GetElementsByTagName("software_info");

            if (nodeList.Count == 0)
            {
                fileVersion = FILE_VERSION_01;       //バージョンが見つからなければ「0.0.0.8」を適用
            }
            else
            {
                foreach (XmlElement target in nodeList)
                {
                    if (target.HasAttribute("version"))
                    {
                        fileVersion = LanguageXmlSettings.getTranslatedValue(target.Attributes["version"]);

                        if (fileVersion == "")
                        {
                            fileVersion = FILE_VERSION_01;       //バージョンが見つからなければ「0.0.0.8」を適用
                        }
                    }
                    else
                    {
                        fileVersion = FILE_VERSION_01;       //バージョンが見つからなければ「0.0.0.8」を適用
                    }
                }
            }

            return fileVersion;
        }

        /// <summary>
        /// ファイルからコマンド単位あるいは入力単位のCB添え字を調べる
        /// </summary>
        /// <param name="parameterList">パラメータ</param>
        /// <param name="unitData">単位</param>
        /// <param name="settingUnitValue">入力単位</param>
        /// <param name="commandUnitValue">出力単位</param>
        public void GetFileUnit(XmlNodeList parameterList, XmlNode unitData, out int settingUnitValue, out int commandUnitValue)
        {
            // Both indices default to 0. Without unit_data, the first parameter whose unit index
            // fits the setting list and whose precision text is a command candidate supplies them,
            // e.g. unit 1 and precision 0.01 give 1 and the index of 0.01.
            settingUnitValue = 0;
            commandUnitValue = 0;

            //ファイル区分が図表１つの場合
            if (unitData == null)
            {
                int unitValue = -1;
                string string_precision = string.Empty;

                foreach (XmlNode parameterNode in parameterList)
                {
                    // Both GetTargetAttribute calls must succeed and the unit index must lie
                    // within settingUnitsList_. A parameter with unit -1, or with a precision
                    // outside commandUnitsList_, is passed over.
                    if (XmlReaderUtility.GetTargetAttribute(parameterNode, UNIT, out unitValue, -1) == true
                        && XmlReaderUtility.GetTargetAttribute(parameterNode, PRECISION, out string_precision, string.Empty) == true
                        && (0 <= unitValue && unitValue < this.settingUnitsList_.Count)
                        && this.commandUnitsList_.Contains(string_precision) == true)
                    {
                        settingUnitValue = unitValue;
                        commandUnitValue = this.commandUnitsList_.IndexOf(string_precision);
                        break;
                    }
                }
            }
            //ファイル区分が図表２つの場合
            else
            {
                int commandUnit = 0;
                // With unit_data, each attribute that GetTargetAttribute reports as found replaces
                // its default 0.
                if (XmlReaderUtility.GetTargetAttribute(unitData, "command_unit", out commandUnit, -1) == true)
                {
                    commandUnitValue = commandUnit;
                }

                int settingUnit = 0;
                if (XmlReaderUtility.GetTargetAttribute(unitData, "setting_unit", out settingUnit, -1) == true)
                {
                    settingUnitValue = settingUnit;
                }
            }
        }

        /// <summary>
        /// 値を小数点をとって切り上げ、切捨て判定を行う。
        /// </summary>
        /// <param name="tmpDoubleVal">プロパティファイルの基準単位で計算した入力値。</param>
        /// <param name="commandUnit">図表種別による入力桁数取得</param>
        /// <returns>入力値。</returns>
        private int CalcValue(double tmpDoubleVal, double commandUnit)
        {
            // Scales by the power of ten implied by commandUnit and rounds half away from zero.
            // For example, 1.234 with 0.01 takes two steps to about 123.4, adding 0.5 gives about
            // 123.9, and the result is 123.
            int retValue = 0;
            int tmpInt1 = 0;
            double calcVal = tmpDoubleVal;
            int calcLoopCnt = 0;
            double halfRadix = 0.1;
            //単位から「10」n乗を算出する
            if (commandUnit < 1)
            {
                int cntWork = 0;
                // Counts how many times ten turns commandUnit into exactly 1; units of 1 or more
                // skip the scaling.
                while (commandUnit != 1)
                {
                    commandUnit *= 10;
                    cntWork++;
                }
                calcLoopCnt = cntWork;
            }
            else
            {
                calcLoopCnt = 0;
            }

            //単位から算出した「10」n乗分ループさせ
            for (int i = 0; i < calcLoopCnt; i++)
            {
                calcVal *= 10;       //計算値に「10」を乗する
                halfRadix *= 0.1;    //計算単位を１/１０する
            }
            // tmpInt1 is the scaled value truncated before rounding; it is used below to see
            // whether rounding moved the value up.
            tmpInt1 = (int)calcVal; //計算値を整数形式に

            //計算値に0.5を加算or減算する
            if (calcVal > 0)
            {
                calcVal += 0.5;
            }
            else
            {
                calcVal -= 0.5;
            }

            // The cast truncates toward zero, so after adding or subtracting 0.5 this rounds half
            // away from zero, e.g. -2.5 gives -3.
            retValue = (int)calcVal; //整数丸め込み

            //「10」n乗の計算をしていないならそのままそのまま返す
            if (calcLoopCnt == 0)
            {
                // With no scaling, the rounded value is returned at once.
                return retValue;
            }

            // When rounding has already raised the integer part, that result is returned.
            if ((retValue - tmpInt1) > 0)
            {
                return retValue;
            }

            // Otherwise halfRadix is added, 0.001 after two steps, and the value rounds up when
            // that crosses the next integer.
            if ((int)(calcVal - retValue + halfRadix) > 0)
            {
                return retValue + 1;
            }

            return retValue;
        }

        /// <summary>
        /// guiのチェック処理（必須属性版）
        /// </summary>
        /// <param name="node">初期値設定値ファイルから読んだnode</param>
        /// <param name="attributeName">属性名</param>
        /// <returns>属性値が設定されていればtrue</returns>
        private bool CheckRequiredAttributeValue(XmlElement node, string attributeName)
        {
            // true only when the attribute exists and its translated text is not empty.
            bool retStatus = true;

            if (node.HasAttribute(attributeName))
            {
                if (String.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(node.Attributes[attributeName])))
                {
                    retStatus = false;
                }
                else
                {
                    retStatus = true;
                }
            }
            else
            {
                retStatus = false;
            }

            return retStatus;
        }

        /// <summary>
        /// 値を変換して、範囲内チェック
        /// </summary>
        /// <param name="initValue">数値</param>
        /// <param name="minVal">最小値</param>
        /// <param name="maxVal">最大値</param>
        /// <param name="retVal">変換した値</param>
        /// <returns></returns>
        private bool CheckAndConvertDoubleValue(string initValue, double minVal, double maxVal, out double retVal)
        {
            // Inclusive range check; unparsable text returns false with retVal 0.
            bool retStatus = false;

            if (double.TryParse(initValue, out retVal))
            {
                if ((minVal <= retVal) && (retVal <= maxVal))
                {
                    retStatus = true;
                }
                else
                {
                    retStatus = false;
                }
            }
            else
            {
                retStatus = false;
            }
            return retStatus;
        }

        /// <summary>
        /// 値を変換して、範囲内チェック（int用）
        /// </summary>
        /// <param name="initValue">数値</param>
        /// <param name="minVal">最小値</param>
        /// <param name="maxVal">最大値</param>
        /// <param name="retVal">変換した値</param>
        /// <returns></returns>
        private bool CheckAndConvertIntValue(string initValue, int minVal, int maxVal, out int retVal)
        {
            // Same inclusive check for ints; unparsable or overflowing text returns false with
            // retVal 0.
            bool retStatus = false;

            retVal = 0;
            if (int.TryParse(initValue, out retVal))
            {
                if ((minVal <= retVal) && (retVal <= maxVal))
                {
                    retStatus = true;
                }
                else
                {
                    retStatus = false;
                }
            }
            else
            {
                retStatus = false;
            }
            return retStatus;
        }
        #endregion

        #region イベント処理2

        /// <summary>
        /// 単位変換ボタンのマウスクリック時の処理 。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void unitConverteButton_Click(object sender, RoutedEventArgs e)
        {
            // Reads the device's units, falling back to the global units on a USB error, and
            // converts the table to them after confirmation.
            this.unitConvertedFlg = true;

            string deviceSettingUnit = "";
            string deviceCommandUnit = "";

            try
            {
                // マイコン特性情報取得 
                Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.D;
                int num = 0;
                
                Usb.Usb.SplitDeviceCode("D0946", out type, out num);
                // A UsbException from the split or the read jumps to the fallback below.
                int uval = this.usb.ReadLongData(type, num, Usb.Usb.AccessModeCheck.None);

                int settingUnitValue = StringManipulations.ResolutValue(uval.ToString(), 2, 2);
                int commandUnitValue = StringManipulations.ResolutValue(uval.ToString(), 3, 3);

                deviceSettingUnit = this.GetTargetValue(this.settingUnitsList_, settingUnitValue);
                deviceCommandUnit = this.GetTargetValue(this.commandUnitsList_, commandUnitValue);
            }
            catch (UsbException)
            {
                deviceSettingUnit = this.GetGlobalSettingUnit();
                deviceCommandUnit = this.GetGlobalCommandUnit();
            }

            IndirectDataSettingDataSet dataSet = this.Data as IndirectDataSettingDataSet;
            // When the data already uses these units, an information box is shown and nothing
            // changes.
            if (dataSet.CheckUnits(deviceSettingUnit, deviceCommandUnit))
            {
                // 入力単位が既に現在の単位である場合
                System.Windows.MessageBox.Show(COMMON_UNIT_MATCH_MESSAGE, DIALOG_TITLE, System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
                this.unitConvertedFlg = false;
                return;
            }

            // Units are shown as the command unit followed by the setting unit, e.g. 0.01 and mm
            // read 0.01mm.
            string message = string.Format(COMMON_CONVERT_UNIT_MESSAGE, this.GetCommandUnit() + this.GetSettingUnit(), deviceCommandUnit + deviceSettingUnit);

            MessageBoxResult result = System.Windows.MessageBox.Show(message, DIALOG_TITLE, System.Windows.MessageBoxButton.OKCancel, MessageBoxImage.Warning);

            if (MessageBoxResult.OK == result)
            {
                // The window units change before the conversion, so they stay changed even when
                // some rows end up out of range.
                this.SetSettingUnit(deviceSettingUnit);
                this.SetCommandUnit(deviceCommandUnit);
                List<string> errorDatas;
                // ConvertSettingAndCommandUnit returns false, with the out-of-range row numbers in
                // errorDatas.
                if (!dataSet.ConvertSettingAndCommandUnit(this.GetSettingUnit(), this.GetCommandUnit(), out errorDatas)) 
                { 
                    this.ShowConvertedValueOutOfRangeMessage(errorDatas);
                }
            }
            // The flag is cleared on every path out after the USB read.
            this.unitConvertedFlg = false;
        }

        #endregion

        #region リード／ライト制御関連

        /// <summary>
        /// デバイスとの通信制限を開始します
        /// </summary>
        private void SetCommunicationState()
        {
            // Safety false blocks closing this window and makes ExclusiveCheck report this window
            // as busy.
            ApplicationSettings.SetSafetyStatus(ApplicationSettings.WindowType.IndirectDataSettingWindow, false);
            this.CommunicationToDeviceOn();
        }

        /// <summary>
        /// デバイスとの通信制限を解除します
        /// </summary>
        private void ReleaseCommunicationState()
        {
            // Restores the safety status and ends the communication state.
            ApplicationSettings.SetSafetyStatus(ApplicationSettings.WindowType.IndirectDataSettingWindow, true);
            this.CommunicationToDeviceOff();
        }

        #endregion

        #region staticメソッド

        /// <summary>
        /// Win32 MessageBoxW imported directly; it returns 1 for OK and 2 for Cancel.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        static extern int MessageBoxW(IntPtr hWnd, string lpText, string lpCaption, uint uType);

        /// <summary>
        /// Explicit interface member that just shows the window.
        /// </summary>
        void ICreateWithNewFile.Show()
        {
            this.Show();
        }

        /// <summary>
        /// Extension for indirect data files of the DeviceSeriesEng series.
        /// </summary>
        private static string CreateExtension()
        {
            string controller = ApplicationSettings.Instance.GetValue(ApplicationSettings.GlobalKeys.DeviceSeriesEng) as string;
            return ResourceUtility.GetExtension(controller, ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.DAT_IndirectData, ResourceUtility.MOTORCLS_ALL, string.Empty, true);
        }

        /// <summary>
        /// Builds the open filter from DeviceSeriesEng and the driver function key in the global
        /// settings.
        /// </summary>
        private static string CreateOpenFileFilter(string @extension)
        {
            ApplicationSettings settings = ApplicationSettings.Instance;
            string driverSeriesKey = settings.GetValue(ApplicationSettings.GlobalKeys.DeviceSeriesEng) as string;
            string driverFunctionKey = settings.GetValue(ApplicationSettings.GlobalKeys.DriverFunctionKey) as string;
            return CreateOpenFileFilter(driverSeriesKey, driverFunctionKey, @extension);
        }

        /// <summary>
        /// Fills the indirectDataFileFilter text with the series, the function and the extension.
        /// </summary>
        private static string CreateOpenFileFilter(string driverSeriesKey, string driverFunctionKey, string @extension)
        {
            return string.Format(
                LanguageXmlSettings.getValue("indirectDataFileFilter"),
                driverSeriesKey, driverFunctionKey, @extension);
        }

        /// <summary>
        /// Bundles this window, its data, the open filter and the default extension for
        /// CompareWindow.
        /// </summary>
        private CompareWindowInitInfo CreateCompareWindowInitInfo()
        {
            string @ext = CreateExtension();
            string fileFilter = CreateOpenFileFilter(@ext);
            // DefaultExt gets a leading dot, e.g. abc becomes .abc.
            CompareWindowInitInfo initInfo = new CompareWindowInitInfo()
            {
                ParentWindow = this,
                DataSet = this.Data,
                FileFilter = fileFilter,
                DefaultExt = string.Format(".{0}", @ext),
            };
            return initInfo;
        }
        #endregion
    }
}
