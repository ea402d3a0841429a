/*
 * Shows a window of indicator labels that mirror the on/off state of signals read from a
 * USB-connected device. An XML settings file supplies a list of entries, each linking a label
 * number to colours, a device word, a bit and a signal type, plus lookup groups that give each
 * signal its text, caption and inversion flag. At start-up the file is parsed, the labels in the
 * visual tree are matched to entries, and the device words are grouped into fixed 28-word blocks
 * so they can be read in bulk. An 80 ms dispatcher timer then reads the blocks, works out each
 * label's on/off value through the data set, and turns every indicator off whenever the connection
 * drops. A null usb field marks a window that must not show or keep loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Data;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Windows
{
    using Usb = ZalroRo.Application.Usb.Usb;

    /// <summary>
    /// 入出力信号状態表示画面
    /// </summary>
    public partial class IOStatusViewWindow : WindowBase
    {
        /// <summary>
        /// Full path of the settings XML, built in the constructor from the data-version directory
        /// and the device series, and read only by ReadSettingFile.
        /// </summary>
        private readonly string FileName = "";

        /// <summary>
        /// USB
        /// </summary>
        private Usb usb = null;

        /// <summary>
        /// 機種別設定明細情報データクラスリスト
        /// </summary>
        private List<MachingsData> setting_machings_data_list;

        /// <summary>
        /// 信号情報A（通信）ファイルデータクラスのリスト
        /// </summary>
        private List<SIGAData> setting_siga_data_list;

        /// <summary>
        /// 信号情報B（mechatro）ファイルデータクラスのリスト
        /// </summary>
        private List<SIGBData> setting_sigb_data_list;

        /// <summary>
        /// 信号情報C（USB専用）ファイルデータクラスのリスト
        /// </summary>
        private List<SIGCData> setting_sigc_data_list;

        /// <summary>
        /// 信号情報I（内部入力）ファイルデータクラスのリスト
        /// </summary>
        private List<SIGIData> setting_sigi_data_list;

        /// <summary>
        /// 信号情報O（内部出力）ファイルデータクラスのリスト
        /// </summary>
        private List<SIGOData> setting_sigo_data_list;

        /// <summary>
        /// 信号情報P（表示パラメータ）ファイルデータクラスのリスト
        /// </summary>
        private List<SIGPData> setting_sigp_data_list;

        /// <summary>
        /// 設定ファイル情報からコントロールをオブジェクト（key：最終表示コントロール番号）
        /// </summary>
        private Dictionary<int, List<object>> targetObjectDictionary;

        /// <summary>
        /// USB通信デバイス数の取得情報
        /// </summary>
        private BigAccessArray[] bigAccessArray;

        /// <summary>
        /// USB通信デバイスの情報
        /// </summary>
        private AccessArray[] littleAccessArray = new AccessArray[28];

        /// <summary>
        /// USB通信デバイスの情報
        /// </summary>
        private Usb.DeviceTypes accessDeviceTypes;

        /// <summary>
        /// 種類１　＋　文字列２　＝　数値
        /// </summary>
        private Dictionary<string, int> sigaAllocDivValDictionary = new Dictionary<string, int>();
        #region 定数定義
        /// <summary>
        /// Shown once in OnInitialized when the port is not open, and by ProcessPowerStop when a
        /// connection that was working is lost while the window is active.
        /// </summary>
        private readonly string CONSTANT_ERROR_MSG = LanguageXmlSettings.getValue("commonUsbOpenError");

        /// <summary>
        /// One message serves both error kinds. Colour and inversion errors only show it, while
        /// control_id or read_bit errors also close the window.
        /// </summary>
        private readonly string SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");

        /// <summary>
        /// Shown when ReadSettingFile throws, either from the bare Exception raised for a missing
        /// required attribute or from any failure while loading the XML; the window then closes.
        /// </summary>
        private readonly string SETTING_FILE_NOREQUIRED_ERROR = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");

        /// <summary>
        /// データが同時送受信されている場合のメッセージボックス文字
        /// </summary>
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");

        /// <summary>
        /// タイマーインターバル
        /// </summary>
        private TimeSpan timeSpan100mm = new TimeSpan(0, 0, 0, 0, 80);
        #endregion

        /// <summary>
        /// タイマー
        /// </summary>
        private DispatcherTimer RefreshTimer;

        /// <summary>
        ///　通信の有無
        /// </summary>
        private bool isUsbOpen;
        /// <summary>
        /// True after a connection check that found the port open. It starts false, so the first
        /// successful check is handled as a reconnection and triggers an immediate read and
        /// display.
        /// </summary>
        private bool prePort;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IOStatusViewWindow()
        {
            // usb stays null on every early exit below, and Show, OnInitialized and OnClosing all
            // use null as the sign that this instance is not in use.
            usb = null;
            //IS601_BEGIN
            WindowBase win = GetWindowByType(typeof(IOStatusViewWindow), this);
            //IS601_END

            if (win != null)
            {
                // A window of this type is already open, so it is restored and brought to the
                // front instead of opening a second one.
                win.WindowState = WindowState.Normal;
                win.Activate();
                // This duplicate instance closes before InitializeComponent, and its usb stays
                // null so Show does nothing.
                this.Close();
                return;
            }

            //同時送受信中か確認
            if (GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv) == false)
            {
                // Bulk send/receive is in progress, so this window refuses to open.
                MessageBox.Show(BULKDATA_SENDRECEIVE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }

            // usb is only obtained after both guards pass, so a non-null usb means the window may
            // be shown.
            usb = Usb.GetUsbObjet();

            //ディレクトリを格納
            string directory = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());

            //car_typeを格納
            string charactaristicCode = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;

            //静止情報ファイルのファイル名を取得する。
            FileName = Path.Combine(directory, ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting,
                charactaristicCode,
                ResourceUtility.FUNCTION_AUTO,
                ResourceUtility.FileType.GUI_IOSignalStateDisplay,
                ResourceUtility.MOTORCLS_ALL, ""));

            // Runs last so that FileName is already set when initialisation later calls
            // ReadSettingFile.
            this.InitializeComponent();
        }

        /// <summary>
        /// 表示
        /// </summary>
        public new void Show()
        {
            // Because this method is declared with new rather than override, the null check only
            // applies when Show is called through an IOStatusViewWindow reference; a call through
            // WindowBase skips it.
            if (usb == null)
            {
                return;
            }

            base.Show();
        }

        protected override Uri CtrlVisibilityFile
        {
            // Relative URI of the visibility XML that the base window uses for this screen.
            get { return new Uri("./Visibilities/SampleVisibilities.xml", UriKind.Relative); }
        }

        protected override string getExtWindowKey()
        {
            // Key the base window uses for this screen's extension settings.
            return "extCharForStatusView";
        }

        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.AutoFunction;
        }

        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            // The GUI and VIS file types name this screen's I/O signal display resources; the DAT
            // and STD types below return Unknown.
            return ResourceUtility.FileType.GUI_IOSignalStateDisplay;
        }
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_IOSignalStateDisplay;
        }
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }

        protected override DataSet CreateDataSetInstance()
        {
            // Every method here casts this.Data to this type, so it must stay
            // IOStatusViewDataSetCommon.
            return new IOStatusViewDataSetCommon();
        }

        /// <summary>
        /// Assigns list references rather than copies, so changes made later to MachingsData
        /// entries (Inversion, block indices) through ds are the same objects held here.
        /// </summary>
        protected override void InitializeDataSet(DataSet data)
        {
            ((data as IOStatusViewDataSetCommon).MachingsDataList) = this.setting_machings_data_list;
            ((data as IOStatusViewDataSetCommon).SigaDataList) = setting_siga_data_list;
            ((data as IOStatusViewDataSetCommon).SigbDataList) = setting_sigb_data_list;
            ((data as IOStatusViewDataSetCommon).SigcDataList) = setting_sigc_data_list;
            ((data as IOStatusViewDataSetCommon).SigiDataList) = setting_sigi_data_list;
            ((data as IOStatusViewDataSetCommon).SigoDataList) = setting_sigo_data_list;
            ((data as IOStatusViewDataSetCommon).SigpDataList) = setting_sigp_data_list;
        }

        protected override void OnDataChanged(DataSet data, object chgVar)
        {
            IOStatusViewDataSetCommon dataCommon = data as IOStatusViewDataSetCommon;
            // A change without a key updates nothing.
            if (chgVar == null)
            {
                return;
            }
            // chgVar has to be a boxed int label number; any other type throws an
            // InvalidCastException.
            int key = (int)chgVar;
            // Keys with no registered label are ignored. The dictionary is rebuilt by InitControls
            // on every tick.
            if (this.targetObjectDictionary.ContainsKey(key))
            {
                // 共通処理は、別メソッドとする。
                dataChagedCommon(this.targetObjectDictionary[key], dataCommon);
            }
        }

        /// <summary>
        /// 信号状態表示制御処理
        /// </summary>
        /// <param name="list">オブジェクトのリスト</param>
        /// <param name="ds">データセット</param>
        private void dataChagedCommon(List<object> list, IOStatusViewDataSetCommon ds)
        {
            foreach (object obj in list)
            {
                // Matches the exact runtime type name, so a subclass of IOStatusViewLabelCommon
                // would not be updated.
                if (obj.GetType().Name  == "IOStatusViewLabelCommon")
                {
                    IOStatusViewLabelCommon label = obj as IOStatusViewLabelCommon;
                    // The label's lit state is whatever the data set holds for its number, which
                    // DisplayedDeviceData and DisplayedOffData set.
                    label.IsLabelChecked = ds.GetMachingsDataValue(label.No);
                    continue;
                }
            }
        }

        /// <summary>
        /// Does nothing, so changes made through controls have no effect on device data.
        /// </summary>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {

        }

        protected override void OnInitialized(EventArgs e)
        {
            // A UsbException here leaves isUsbOpen false.
            try
            {
                // If reading IsOpen throws, isUsbOpen keeps its default of false and loading
                // continues in disconnected mode.
                isUsbOpen = usb.IsOpen;
                IsConnectionOK();
            }
            catch (UsbException)
            {
            }

            if (!isUsbOpen)
            {
                // Only a warning: the window still loads, and the timer keeps showing every
                // indicator off until the port opens.
                MessageBox.Show(CONSTANT_ERROR_MSG, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            try
            {
                //設定ファイルの読込み
                ReadSettingFile();
            }
            catch (Exception)
            {
                // ReadSettingFile throws a plain Exception for entries missing required
                // attributes, and any XML load failure also lands here.
                MessageBox.Show(SETTING_FILE_NOREQUIRED_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                // With usb null, OnClosing skips the timer and log steps and the checks below stop
                // loading.
                usb = null;
                return;
            }

            // A null usb means ReadSettingFile closed the window, so loading stops here.
            if (usb == null)
            {
                return;
            }

            // Runs only after ReadSettingFile has filled the setting lists that InitializeDataSet
            // assigns into the data set.
            base.OnInitialized(e);

            //コントロール初期化
            GetAllocationDeviceVal();

            // Must follow GetAllocationDeviceVal, because setSigaSinbContent reads
            // sigaAllocDivValDictionary to choose each SIGA and SIGB label's text.
            InitControls();
            // Sets the block layout and each entry's ReadBigSStartIndex and ReadLittleStartIndex,
            // which AccsessWholeDevice and DisplayedDeviceData need before the first tick.
            GetWholeDeviceDic();

            //タイマー生成
            RefreshTimer = new DispatcherTimer();
            // DispatcherTimer raises Tick on the UI thread, so the handler can touch controls and
            // show message boxes directly.
            RefreshTimer.Tick += new EventHandler(RefreshTimerTick);
            // 80 milliseconds between ticks.
            RefreshTimer.Interval = timeSpan100mm;
            RefreshTimer.Start();
        }

        /// <summary>
        /// 接続状態取得
        /// </summary>
        private void IsConnectionOK()
        {
            // Records the current IsOpen value; a UsbException from it goes to the caller.
            isUsbOpen = usb.IsOpen;
        }        

        /// <summary>
        /// SignalA値取得
        /// </summary>
        /// <param name="data"></param>
        /// <param name="signal"></param>
        /// <param name="tooltip"></param>
        /// <param name="inversion"></param>
        private void setSigaSinbContent(MachingsData data, out string signal, out string tooltip, out byte inversion)
        {
            // Picks a SIGA or SIGB row by using two decimal digits of the value last read for the
            // entry's allocation device, and returns that row's signal text, caption and
            // inversion. The outputs stay empty and 0 when nothing matches.
            signal = "";
            tooltip = "";
            inversion = 0;

            int intVal = 0;
            string strVal = "";

            IOStatusViewDataSetCommon ds = this.Data as IOStatusViewDataSetCommon;
            // A device code that was never read, or is empty, uses 0, which gives "00000000".
            if (this.sigaAllocDivValDictionary.ContainsKey(data.Allocation_device_no))
            {
                intVal = this.sigaAllocDivValDictionary[data.Allocation_device_no];
            }
            string stringCalcVal = "";
            string tempStr = intVal.ToString();
            // Values longer than eight digits keep only the last eight, e.g. 123456789 becomes
            // "23456789".
            if (tempStr.Length > 8)
            {
                stringCalcVal = tempStr.Substring(tempStr.Length - 8);
            }
            else
            {
                // Shorter values are zero-padded to eight digits, e.g. 1234567 becomes "01234567".
                stringCalcVal = intVal.ToString("00000000");
            }

            //計算値の出力
            switch (data.Read_digit)
            {
                // Digit pairs are counted from the right. With "01234567", "1-2" gives "67", "3-4"
                // gives "45", "5-6" gives "23" and "7-8" gives "01". Any other Read_digit leaves
                // strVal empty.
                case "1-2":
                    strVal = stringCalcVal.Substring(6, 2);//1～2桁目
                    break;
                case "3-4":
                    strVal = stringCalcVal.Substring(4, 2);//3～4桁目
                    break;
                case "5-6":
                    strVal = stringCalcVal.Substring(2, 2);//5～6桁目
                    break;
                case "7-8":
                    strVal = stringCalcVal.Substring(0, 2);//7～8桁目
                    break;
            }

            //信号の場合
            if (data.Signal_type == "SIGA")
            {
                // SIGA entries without a device code or digit range get empty text even if a row
                // has an empty No.
                if (string.IsNullOrEmpty(data.Allocation_device_no) || string.IsNullOrEmpty(data.Read_digit))
                {
                    signal = "";
                    tooltip = "";
                    return;
                }

                //信号情報を取得して表示する
                foreach (SIGAData sigaData in ds.SigaDataList)
                {
                    // The loop does not stop at the first match, so when several rows share a No
                    // the last one wins.
                    if (sigaData.No == strVal)
                    {
                        signal = sigaData.Signal;
                        tooltip = sigaData.Caption;
                        inversion = sigaData.Inversion;
                    }
                }
            }
            else if (data.Signal_type == "SIGB")
            {
                //信号情報を取得して表示する
                foreach (SIGBData sigbData in ds.SigbDataList)
                {
                    // No empty-value guard for SIGB, so an empty strVal can only match a row whose
                    // No is empty, and ReadSettingFile rejects those.
                    if (sigbData.No == strVal)
                    {
                        signal = sigbData.Signal;
                        tooltip = sigbData.Caption;
                        inversion = sigbData.Inversion;
                    }
                }
            }
        }


        /// <summary>
        /// コントロールの初期化
        /// </summary>
        private void InitControls()
        {
            // Recreated on every call, and InitControls runs on every tick, so labels are
            // registered afresh each time.
            this.targetObjectDictionary = new Dictionary<int, List<object>>();

            // The walk starts from the window's root content.
            InitControlSub(this.Content);
        }


        /// <summary>
        /// コントロール初期設定用再帰処理
        /// </summary>
        /// <param name="obj">対象オブジェクト</param>
        private void InitControlSub(object obj)
        {
            // Walks the visual content by type name, descending only through Grid, DockPanel,
            // StackPanel, GroupBox, UniformGrid and Label. Any other element, or a subclass of
            // these, is neither searched nor registered.
            IOStatusViewDataSetCommon ds = this.Data as IOStatusViewDataSetCommon;
            string objTypeName = obj.GetType().Name;
            switch (objTypeName)
            {
                case "Grid":
                    Grid grid = (obj as Grid);
                    foreach (object element in grid.Children)
                    {
                        InitControlSub(element);
                    }
                    break;
                case "DockPanel":
                    DockPanel dockPanel = (obj as DockPanel);
                    foreach (object element in dockPanel.Children)
                    {
                        InitControlSub(element);
                    }
                    break;
                case "StackPanel":
                    var sp = (obj as StackPanel);
                    foreach (object element in sp.Children)
                    {
                        InitControlSub(element);
                    }
                    break;
                case "GroupBox":
                    var gb = (obj as GroupBox);
                    InitControlSub(gb.Content);
                    break;
                case "UniformGrid":
                    var ug = (obj as UniformGrid);
                    foreach (object element in ug.Children)
                    {
                        InitControlSub(element);
                    }
                    break;
                case "Label":
                    var lbl = (obj as Label);
                    // A Label's content is walked too, so indicator labels may sit inside ordinary
                    // labels.
                    InitControlSub(lbl.Content);
                    break;
                case "IOStatusViewLabelCommon":
                    // Each settings entry whose Control_id equals this label's No is applied in
                    // list order, so a later duplicate overwrites colours and text from an earlier
                    // one.
                    IOStatusViewLabelCommon ioStatusLbl = (obj as IOStatusViewLabelCommon);

                    //設定ファイルを読み込む
                    for (int i = 0; i < ds.MachingsDataList.Count; i++)
                    {
                        //対象コントロールを検索する。
                        if (ds.MachingsDataList[i].Control_id == ioStatusLbl.No)
                        {
                            //色を設定する。
                            ioStatusLbl.On_color = ds.MachingsDataList[i].On_color;
                            ioStatusLbl.Off_color = ds.MachingsDataList[i].Off_color;

                            //信号定数またはシステム内部入力は、設定ファイル(信号情報*ファイル)より、表示を行う
                            if (ds.MachingsDataList[i].Signal_type == "SIGA")
                            {
                                string signal = "";
                                string tooltip = "";
                                byte inversion = 0;

                                // SIGA and SIGB text depends on the current device value, which is
                                // why the texts change when InitControls reruns on each tick.
                                setSigaSinbContent(ds.MachingsDataList[i], out signal, out tooltip, out inversion);
                                ioStatusLbl.Signal = signal;
                                ioStatusLbl.Tooltip = tooltip;
                                // The inversion found here is stored on the entry, where
                                // GetSignalValue later reads it for non-SIGC signals.
                                ds.MachingsDataList[i].Inversion = inversion;
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGB")
                            {
                                string signal = "";
                                string tooltip = "";
                                byte inversion = 0;

                                setSigaSinbContent(ds.MachingsDataList[i], out signal, out tooltip, out inversion);
                                ioStatusLbl.Signal = signal;
                                ioStatusLbl.Tooltip = tooltip;
                                ds.MachingsDataList[i].Inversion = inversion;
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGP")
                            {
                                //割付番号にて、表示パラメータ定数ファイルを読み込み、表示を行う
                                foreach (SIGPData item in ds.SigpDataList)
                                {
                                    // SIGP, SIGI, SIGO and SIGC rows are chosen by comparing
                                    // Allocation_no with the row's No as strings, with no digit
                                    // extraction.
                                    if (ds.MachingsDataList[i].Allocation_no == item.No)
                                    {
                                        ioStatusLbl.Signal = item.Signal;
                                        // This branch sets the framework ToolTip property, while
                                        // the other branches set the label's own Tooltip property.
                                        ioStatusLbl.ToolTip = item.Caption;
                                        ds.MachingsDataList[i].Inversion = item.Inversion;
                                    }
                                }                                
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGI")
                            {
                                //割付番号にて、入力システム内部信号定数ファイルを読み込み、表示を行う
                                foreach (SIGIData item in ds.SigiDataList)
                                {
                                    if (ds.MachingsDataList[i].Allocation_no == item.No)
                                    {
                                        ioStatusLbl.Signal = item.Signal;
                                        ioStatusLbl.Tooltip = item.Caption;
                                        ds.MachingsDataList[i].Inversion = item.Inversion;
                                    }
                                }                                
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGO")
                            {
                                //割付番号にて、出力システム内部信号定数ファイルを読み込み、表示を行う
                                foreach (SIGOData item in ds.SigoDataList)
                                {
                                    if (ds.MachingsDataList[i].Allocation_no == item.No)
                                    {
                                        ioStatusLbl.Signal = item.Signal;
                                        ioStatusLbl.Tooltip = item.Caption;
                                        ds.MachingsDataList[i].Inversion = item.Inversion;
                                    }
                                }                                
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGC")
                            {
                                //割付番号にて、USB専用信号定数ファイルを読み込み、表示を行う
                                foreach (SIGCData item in ds.SigcDataList)
                                {
                                    if (ds.MachingsDataList[i].Allocation_no == item.No)
                                    {
                                        ioStatusLbl.Signal = item.Signal;
                                        ioStatusLbl.Tooltip = item.Caption;
                                        ds.MachingsDataList[i].Inversion = item.Inversion;
                                    }
                                }
                            }
                        }
                    }
                    // Registered even when no settings entry matched, so OnDataChanged can still
                    // find the label by its number.
                    AddTarget(ioStatusLbl.No, obj);
                    break;
            }
        }

        /// <summary>
        /// 対象情報を追加する。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="obj">オブジェクト</param>
        private void AddTarget(int key, object obj)
        {
            // 既存のリストを取得し、なければ新規に作成する。
            List<object> objectList;
            // Several labels may share one number, and each is then updated for a change to that
            // key.
            if (targetObjectDictionary.ContainsKey(key))
            {
                objectList = this.targetObjectDictionary[key];
            }
            else
            {
                objectList = new List<object>();
                targetObjectDictionary[key] = objectList;
            }

            // 対象を追加する。
            objectList.Add(obj);
        }


        /// <summary>
        /// デバイスから値を取得する
        /// </summary>
        private void GetAllocationDeviceVal()
        {
            // Reads one long value per distinct allocation device code and caches it in
            // sigaAllocDivValDictionary for setSigaSinbContent.
            IOStatusViewDataSetCommon ds = this.Data as IOStatusViewDataSetCommon;
            //コントロールを全てループして値を取得する。
            Usb.DeviceTypes usbDeviceType;
            // Declared outside the loop, so when a read throws UsbException the value from the
            // previous successful read (or 0 for the first) is stored for that code.
            int deviceVal = 0;

            //既存の辞書を初期化する。
            sigaAllocDivValDictionary.Clear();

            //コントロールを全てループして値を取得する。
            int devNoInt = 0;

            //設定ファイルを読み込む
            foreach (MachingsData machingsData in ds.MachingsDataList)
            {
                //対象コントロールを検索する。
                if (string.IsNullOrEmpty(machingsData.Allocation_device_no) == false && sigaAllocDivValDictionary.ContainsKey(machingsData.Allocation_device_no) == false)
                {
                    Usb.SplitDeviceCode(machingsData.Allocation_device_no, out usbDeviceType, out devNoInt);
                    try
                    {
                        deviceVal = usb.ReadLongData(usbDeviceType, devNoInt, Usb.AccessModeCheck.No);
                    }
                    catch (UsbException)
                    {
                    }
                    // The ContainsKey test above means each code is read once per call, however
                    // many entries share it.
                    sigaAllocDivValDictionary.Add(machingsData.Allocation_device_no, deviceVal);
                }
            }
        }

        /// <summary>
        /// 全デバイスアクセス用の辞書を生成する。
        /// </summary>
        private void GetWholeDeviceDic()
        {
            IOStatusViewDataSetCommon ds = this.Data as IOStatusViewDataSetCommon;
            // Maps each on/off device number to its code string, and SortedDictionary keeps the
            // keys in numeric order.
            SortedDictionary<int, string> deviceDataList = new SortedDictionary<int, string>();

            //byte形式の信号のデータを取得
            foreach (MachingsData machingsData in ds.MachingsDataList)
            {
                int tempDevelopNo;
                // Drops the first character and parses the rest, so a code such as "D120" gives
                // key 120. Codes already present, or whose remainder is not an integer, are
                // skipped.
                if (deviceDataList.ContainsValue(machingsData.Onoff_device_no) == false && int.TryParse(machingsData.Onoff_device_no.Remove(0, 1), out tempDevelopNo))
                {
                    deviceDataList[tempDevelopNo] = machingsData.Onoff_device_no;
                }
            }
            // Max and Min throw InvalidOperationException if no code parsed, and GetWholeDeviceDic
            // is called outside any try in OnInitialized.
            int devMax = deviceDataList.Keys.Max();
            int devMin = deviceDataList.Keys.Min();

            // Number of 28-word read blocks, rounded up. For example, devices 100 to 160 are 61
            // words: 61 / 28 = 2, remainder 5, so 3 blocks covering 100 to 183.
            int bigAccessArrayLength = (devMax - devMin + 1) / this.littleAccessArray.Length;
            if ((devMax - devMin + 1) % this.littleAccessArray.Length > 0)
            {
                bigAccessArrayLength++;
            }

            //通信配列
            this.bigAccessArray = new BigAccessArray[bigAccessArrayLength];

            //byte形式の信号のデータを取得
            foreach (MachingsData machingsData in ds.MachingsDataList)
            {
                // Overwritten for every entry, so the type of the last entry processed is the one
                // AccsessWholeDevice uses for every block read.
                Usb.SplitDeviceCode(machingsData.Onoff_device_no, out accessDeviceTypes, out int tempDevNo);
                //大（複数通信配列を作る）
                for (int p = 0; p < bigAccessArrayLength; p++)
                {
                    // 大要素を作る
                    this.bigAccessArray[p] = new BigAccessArray();

                    // 小要素を作る
                    this.littleAccessArray = new AccessArray[this.littleAccessArray.Length];
                    //小（１回ループで一つの通信情報に元づき読み込みを行う）
                    for (int q = 0; q < this.littleAccessArray.Length; q++)
                    {
                        this.littleAccessArray[q] = new AccessArray();
                        // Block p, slot q covers device devMin + p*28 + q. With devMin 100, p 1
                        // and q 5, that is 133.
                        int tempIntDev = devMin + p * this.littleAccessArray.Length + q;
                        this.littleAccessArray[q].DeviceNo = tempIntDev;

                        //対象のコントロールの場合
                        if (machingsData.Onoff_int_device_no == tempIntDev)
                        {
                            // These indices let DisplayedDeviceData find the entry's word without
                            // searching. Entries matched by Onoff_int_device_no keep the last slot
                            // that matched.
                            machingsData.ReadBigSStartIndex = p;
                            machingsData.ReadLittleStartIndex = q;
                        }
                    }
                    // Stores the fresh array in this block, and AccsessWholeDevice fills its
                    // DeviceValue fields on each read.
                    this.bigAccessArray[p].AccessArrayList = this.littleAccessArray;
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // A window that never finished loading has no timer or log to handle, so only the base
            // handling runs.
            if (usb == null)
            {
                base.OnClosing(e);
                return;
            }
            //タイマーを止める
            if (RefreshTimer != null)
            {
                RefreshTimer.Stop();
                // Stops ticks before the window goes away, so no later tick reads through usb.
                usb.DebugLogging("入出力信号状態表示OnClosingでタイマーストップ");
            }
            // ログをフラッシュする。
            // （ログ出力が滞っている場合に、ログファイルをアップロードする必要がある。）
            usb.FlushDebugLog();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// バックグラウンド処理用イベントハンドラ
        /// </summary>
        /// <param name="sender">発生元</param>
        /// <param name="e">追加パラメータ</param>
        private void RefreshTimerTick(object sender, EventArgs e)
        {
            // Each tick logs its start and end through usb.
            usb.DebugLogging("信号状態表示タイマー内ログ--Start--");

            // 電源OFF対応
            this.ProcessPowerStop();
            // Set true only when a full read-and-display pass finishes.
            bool offFlg = false;
            try
            {
                if (isUsbOpen)
                {
                    //デバイスから値を取得
                    this.GetAllocationDeviceVal();

                    // Rebuilds label registration and refreshes SIGA/SIGB texts with the values
                    // just read by GetAllocationDeviceVal.
                    InitControls();

                    // Reads all blocks, then sets every entry's lit state from the new words.
                    this.AccsessWholeDevice();
                    this.DisplayedDeviceData();
                    offFlg = true;
                }
                else
                {
                    offFlg = false;
                }
            }
            catch (UsbException)
            {
                // A read failure part way through turns everything off for this tick, and the next
                // tick retries.
                offFlg = false;
            }
            // Whenever the port is closed or a read failed, every indicator is forced off.
            if (!offFlg)
            {
                //OFFの表示(USB通信ができない場合)
                this.DisplayedOffData();
            }

            usb.DebugLogging("信号状態表示タイマー内ログ--End--");
        }


        /// <summary>
        /// 電源状態取得
        /// </summary>
        private void ProcessPowerStop()
        {
            //電源OFFチェック
            try
            {
                // Any UsbException here, including one thrown by the reads below, goes to the
                // catch that marks the port as lost.
                IsConnectionOK();
                if (!isUsbOpen)
                {
                    // A closed port is turned into a UsbException so that both kinds of failure
                    // share one path.
                    throw new UsbException(usb);
                }

                // Runs only on the change from disconnected to connected, including the first
                // tick, so indicators update at once.
                if (!prePort)
                {
                    this.AccsessWholeDevice();
                    this.DisplayedDeviceData();
                }
                prePort = true;
            }
            catch (UsbException)
            {
                // The error box appears only on the change from connected to disconnected and only
                // while this window is active, so a lasting outage does not repeat it every tick.
                if (prePort && this.IsActive)
                {
                    MessageBox.Show(CONSTANT_ERROR_MSG, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // prePort is cleared after the indicators are switched off, so the next successful
                // check counts as a reconnection.
                DisplayedOffData();
                prePort = false;
            }
        }

        /// <summary>
        /// デバイスの状態を格納する
        /// </summary>
        private void AccsessWholeDevice()
        {
            // Reads each 28-word block with one ReadWordData call starting at the block's first
            // device number, then copies the words into the block's slots.
            int tempDeviceMin;
            // Shared buffer for all blocks. Each read overwrites it before its values are copied
            // out.
            int[] tempDevVal = new int[this.littleAccessArray.Length];
            for (int i = 0; i < bigAccessArray.Length; i++)
            {
                tempDeviceMin = bigAccessArray[i].AccessArrayList[0].DeviceNo;

                // Uses accessDeviceTypes, the type of the last entry handled in GetWholeDeviceDic,
                // for every block.
                this.usb.ReadWordData(this.accessDeviceTypes, tempDeviceMin, this.littleAccessArray.Length, tempDevVal, Usb.AccessModeCheck.No);
                for (int j = 0; j < this.littleAccessArray.Length; j++)
                {
                    bigAccessArray[i].AccessArrayList[j].DeviceValue = tempDevVal[j];
                }
            }
        }


        /// <summary>
        /// 設定ファイル情報を読込んで、
        /// LEDをOFFにする。
        /// </summary>
        private void DisplayedOffData()
        {
            // Sets every entry's state to false by Control_id, so every mapped indicator is unlit.
            IOStatusViewDataSetCommon ds = this.Data as IOStatusViewDataSetCommon;

            //設定ファイルを読み込む
            foreach (MachingsData machingsData in ds.MachingsDataList)
            {
                ds.SetMachingsDataValue(machingsData.Control_id, false);
            }
        }

        /// <summary>
        /// 設定ファイル情報を読込んで、
        /// LEDのON/OFFを制御する。
        /// </summary>
        private void DisplayedDeviceData()
        {
            // For non-SIGC entries, takes the word already read into the blocks. SIGC entries are
            // read one by one here, and a UsbException from that read goes up to RefreshTimerTick
            // or ProcessPowerStop.
            IOStatusViewDataSetCommon ds = this.Data as IOStatusViewDataSetCommon;
            int deviceVal = 0;

            //設定ファイルを読み込む
            foreach (MachingsData machingsData in ds.MachingsDataList)
            {
                //C103の場合
                if (machingsData.Signal_type == "SIGC")
                {
                    //SIGC情報の取得
                    Usb.SplitDeviceCode(machingsData.Onoff_device_no, out Usb.DeviceTypes deviceType, out int i);
                    // SIGC entries are read with ReadLongData on each tick, outside the block
                    // reads.
                    deviceVal = usb.ReadLongData(deviceType, i, Usb.AccessModeCheck.No);

                    foreach (SIGCData sigcData in ds.SigcDataList)
                    {
                        if (machingsData.Allocation_no == sigcData.No)
                        {
                            // Condition selects which digit of the value is checked; rows with any
                            // other Condition leave the entry's state unchanged.
                            if (sigcData.Condition == "RECEIVE")
                            {
                                //受信の場合
                                ds.SetMachingsDataValue(machingsData.Control_id, GetSignalC103Value(true, deviceVal, sigcData.Inversion));
                            }
                            else if (sigcData.Condition == "SEND")
                            {
                                //送信の場合
                                ds.SetMachingsDataValue(machingsData.Control_id, GetSignalC103Value(false, deviceVal, sigcData.Inversion));
                            }
                        }
                    }
                }
                else
                {
                    // The block indices were set by GetWholeDeviceDic for this entry's on/off
                    // device.
                    deviceVal = this.bigAccessArray[machingsData.ReadBigSStartIndex].AccessArrayList[machingsData.ReadLittleStartIndex].DeviceValue;
                    // Inversion here is the value InitControlSub copied from the matching signal
                    // row.
                    ds.SetMachingsDataValue(machingsData.Control_id, GetSignalValue(deviceVal, machingsData.Read_bit, machingsData.Inversion));
                }
            }
        }

        /// <summary>
        /// 表示データ計算処理(C103のみ)
        /// </summary>
        /// <param name="isReceiveFlg">受信を表示するかどうか</param>
        /// <param name="deviceVal">設定ファイル情報</param>
        /// <param name="inversion">反転情報</param>
        /// <returns>表示データ</returns>
        private bool GetSignalC103Value(bool isReceiveFlg, int deviceVal, byte inversion)
        {
            // Only the digit "8" gives true. "1" and every other digit give false before
            // inversion.
            bool val = false;

            //4桁文字列の取得
            string strHexVal = deviceVal.ToString("0000");
            string target = "";
            if (isReceiveFlg)
            {
                //受信の場合は、4桁目を取得
                target = strHexVal.Substring(3, 1);
                // Receive checks the fourth character: for "1808" it is "8", so the result is
                // true.
                if (target == "8")
                {
                    val = true;
                }
                else if (target == "1")
                {
                    val = false;
                }
                else
                {
                    val = false;
                }
            }
            else
            {
                //送信の場合は、2桁目を取得
                target = strHexVal.Substring(1, 1);
                // Send checks the second character: for "1808" it is also "8", giving true, while
                // for "8081" it is "0", giving false.
                if (target == "8")
                {
                    val = true;
                }
                else if (target == "1")
                {
                    val = false;
                }
                else
                {
                    val = false;
                }
            }

            //反転値
            if (inversion == 1)
            {
                // Inversion 1 flips the result, and any other value leaves it as it is.
                val = !val;
            }

            return val;
        }

        /// <summary>
        /// 表示データ計算処理
        /// </summary>
        /// <param name="deviceVal">設定ファイル情報</param>
        /// <param name="readBit">デバイス情報</param>
        /// <param name="inversion">反転情報</param>
        /// <returns>表示データ</returns>
        private bool GetSignalValue(int deviceVal, int readBit, byte inversion)
        {
            bool val = false;

            // Builds the mask for the bit. readBit 3 gives 8, and ReadSettingFile flags values
            // outside 0 to 15.
            double bitExponentiation = Math.Pow(2, readBit);

            //対象のビットがOFFの場合
            if ((deviceVal & (int)bitExponentiation) == 0)
            {
                // For example, deviceVal 12 (binary 1100) with mask 8 gives 8, so val is true
                // here.
                val = false;
            }
            else
            {
                val = true;
            }

            //信号定数に、反転
            if (inversion == 1)
            {
                // With inversion 1, the example above becomes false.
                val = !val;
            }

            return val;
        }

        #region 設定ファイルの取得
        /// <summary>
        /// 設定ファイル情報の取得
        /// </summary>
        private void ReadSettingFile()
        {
            // Parses the settings XML into new entry and signal lists. A missing required
            // attribute throws a plain Exception, which OnInitialized catches. Out-of-range values
            // set error flags that are acted on at the end.
            XmlNodeList machingsNode;
            XmlNodeList groupsNode;

            bool isSetColorError = false;
            bool isSetDataError = false;

            //XML形式の設定ファイルの読込
            XmlDocument docment = XmlDocuments.GetXmlDocument(FileName);

            //機種別設定明細情報ファイルを読込みして、表示を行う
            machingsNode = docment.SelectNodes("iosignaldata/machings");
            // Each signal group's signal_type attribute picks which list its child rows go into.
            groupsNode = docment.SelectNodes("iosignaldata/groups");

            // New lists are created on every call, so earlier contents are replaced rather than
            // added to.
            this.setting_machings_data_list = new List<MachingsData>();
            this.setting_siga_data_list = new List<SIGAData>();
            this.setting_sigb_data_list = new List<SIGBData>();
            this.setting_sigc_data_list = new List<SIGCData>();
            this.setting_sigi_data_list = new List<SIGIData>();
            this.setting_sigo_data_list = new List<SIGOData>();
            this.setting_sigp_data_list = new List<SIGPData>();

            foreach (XmlNode childNode in machingsNode)
            {
                // Only child elements of machings nodes that carry attributes are read, and each
                // child element with attributes becomes one entry.
                if (childNode.Attributes != null)
                {
                    //XMLドキュメント分、処理を繰り返す
                    foreach (XmlNode node in childNode.ChildNodes)
                    {
                        //オンオフ型デバイスは読み込む
                        bool onoffFlag = false;
                        // readBitFlag records whether read_bit was given; onoffFlag records
                        // whether control_id was given.
                        bool readBitFlag = false;

                        MachingsData machingsData = new MachingsData();
                        XmlAttributeCollection col = node.Attributes;

                        if (col != null)
                        {
                            //属性情報
                            foreach (XmlAttribute attr in col)
                            {
                                if (attr.Name == "control_id")
                                {
                                    if (!string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr)))
                                    {
                                        // Any non-empty control_id counts as present, even when it
                                        // fails to parse; that case only sets the data error flag.
                                        onoffFlag = true;
                                        int intParse;
                                        if (int.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out intParse))
                                        {
                                            machingsData.Control_id = intParse;

                                            //規定外の場合
                                            if (intParse > 300 || intParse < 0)
                                            {
                                                // Label numbers outside 0 to 300 are kept but
                                                // flagged, so the window closes after the message.
                                                isSetDataError = true;
                                            }
                                        }
                                        else
                                        {
                                            isSetDataError = true;
                                        }
                                    }
                                }
                                else if (attr.Name == "on_color")
                                {
                                    //ON時RGB初期化
                                    int[] defOnColor = new int[] { 0, 255, 255 };

                                    // on_color is a comma-separated RGB list, and extra fields
                                    // after the first three are ignored.
                                    string strAttribute = LanguageXmlSettings.getTranslatedValue(attr);

                                    //入力なしの場合
                                    if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr)))
                                    {
                                        machingsData.On_color = defOnColor;
                                    }
                                    else
                                    {
                                        //形式取得
                                        string[] array = strAttribute.Split(',');

                                        // Fewer than three fields falls back to the default cyan
                                        // (0, 255, 255).
                                        if (array.Count() >= 3)
                                        {
                                            for (int i = 0; i < 3; i++)
                                            {

                                                int intParse;

                                                if (int.TryParse(array[i], out intParse))
                                                {
                                                    //規定外の値の場合
                                                    if (intParse > 255 || intParse < 0)
                                                    {
                                                        // A component outside 0 to 255 replaces the whole
                                                        // colour with the default and stops reading further
                                                        // components.
                                                        isSetColorError = true;
                                                        machingsData.On_color = defOnColor;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        // Components are written one by one into the array
                                                        // the entry already holds.
                                                        machingsData.On_color[i] = intParse;
                                                    }
                                                }
                                                else
                                                {
                                                    machingsData.On_color = defOnColor;
                                                    isSetColorError = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            machingsData.On_color = defOnColor;
                                            isSetColorError = true;
                                        }
                                    }
                                }
                                else if (attr.Name == "off_color")
                                {
                                    //OFF時RGB初期化
                                    int[] defOffColor = new int[] { 211, 211, 211 };

                                    // off_color follows the same rules as on_color, with light
                                    // grey (211, 211, 211) as the default.
                                    string strAttribute = LanguageXmlSettings.getTranslatedValue(attr);

                                    //入力なしの場合
                                    if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr)))
                                    {
                                        machingsData.Off_color = defOffColor;
                                    }
                                    else
                                    {
                                        //形式取得
                                        string[] array = strAttribute.Split(',');

                                        if (array.Count() >= 3)
                                        {
                                            for (int i = 0; i < 3; i++)
                                            {

                                                int intParse;
                                                if (int.TryParse(array[i], out intParse))
                                                {
                                                    //規定外の値の場合
                                                    if (intParse > 255 || intParse < 0)
                                                    {
                                                        machingsData.Off_color = defOffColor;
                                                        isSetColorError = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        machingsData.Off_color[i] = intParse;
                                                    }
                                                }
                                                else
                                                {
                                                    machingsData.Off_color = defOffColor;
                                                    isSetColorError = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            machingsData.Off_color = defOffColor;
                                            isSetColorError = true;
                                        }
                                    }
                                }
                                else if (attr.Name == "allocation_device_no")
                                {
                                    // Device codes, digit range, allocation number and signal type
                                    // are stored as given, with no checks beyond the
                                    // required-field test below.
                                    machingsData.Allocation_device_no = LanguageXmlSettings.getTranslatedValue(attr);
                                }
                                else if (attr.Name == "read_digit")
                                {
                                    machingsData.Read_digit = LanguageXmlSettings.getTranslatedValue(attr);
                                }
                                else if (attr.Name == "onoff_device_no")
                                {
                                    machingsData.Onoff_device_no = LanguageXmlSettings.getTranslatedValue(attr);
                                }
                                else if (attr.Name == "read_bit")
                                {
                                    if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr)) == false)
                                    {
                                        // read_bit counts as present when it is non-empty, even if
                                        // it does not parse.
                                        readBitFlag = true;
                                        int intParse;
                                        if (int.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out intParse))
                                        {
                                            machingsData.Read_bit = intParse;

                                            //規定外の場合
                                            if (intParse > 15 || intParse < 0)
                                            {
                                                // Bits must be 0 to 15, one bit of a 16-bit word.
                                                // Other values are kept but flagged, and the window
                                                // closes.
                                                isSetDataError = true;
                                            }
                                        }
                                        else
                                        {
                                            isSetDataError = true;
                                        }
                                    }
                                }
                                else if (attr.Name == "allocation_no")
                                {
                                    machingsData.Allocation_no = LanguageXmlSettings.getTranslatedValue(attr);
                                }
                                else if (attr.Name == "signal_type")
                                {
                                    machingsData.Signal_type = LanguageXmlSettings.getTranslatedValue(attr);
                                }
                            }

                            //C103の場合
                            if (machingsData.Signal_type == "SIGC")
                            {
                                // SIGC entries need control_id, onoff_device_no and signal_type
                                // but not read_bit, because their state comes from a digit of the
                                // value.
                                if (onoffFlag == false || string.IsNullOrEmpty(machingsData.Onoff_device_no) || string.IsNullOrEmpty(machingsData.Signal_type))
                                {
                                    throw new Exception();
                                }
                            }
                            else if (onoffFlag == false || string.IsNullOrEmpty(machingsData.Onoff_device_no) || !readBitFlag || string.IsNullOrEmpty(machingsData.Signal_type))
                            {
                                // Every other entry also needs read_bit, and a missing field
                                // throws, which ends parsing of the whole file.
                                throw new Exception();
                            }

                            // Entries are kept in file order, and that order decides which later
                            // duplicate wins in InitControlSub.
                            setting_machings_data_list.Add(machingsData);
                        }
                    }
                }
            }

            //信号情報ファイルを読込みして、表示を行う
            foreach (XmlNode node in groupsNode)
            {
                // Each groups node is read by its signal_type attribute, and groups with an
                // unknown type are skipped.
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.Name == "signal_type")
                    {
                        string str = LanguageXmlSettings.getTranslatedValue(attr);

                        //SIGAの場合
                        if (str == "SIGA")
                        {
                            // Each SIGA row supplies no, signal, caption and inversion, and the
                            // other groups below follow the same pattern.
                            foreach (XmlNode childs in node.ChildNodes)
                            {
                                SIGAData sigaData = new SIGAData();
                                XmlAttributeCollection col = childs.Attributes;

                                if (col != null)
                                {
                                    foreach (XmlAttribute attr2 in col)
                                    {
                                        if (attr2.Name == "no")
                                        {
                                            sigaData.No = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "signal")
                                        {
                                            sigaData.Signal = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "caption")
                                        {
                                            sigaData.Caption = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "inversion")
                                        {
                                            //入力なしの場合
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr2)))
                                            {
                                                // A missing or empty inversion means not inverted.
                                                sigaData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte byteParse;
                                                // Only 0 or 1 is accepted. A value such as 2 or text
                                                // that does not parse becomes 0 and is flagged.
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(attr2), out byteParse))
                                                {
                                                    //規定外の場合
                                                    if (byteParse > 1 || byteParse < 0)
                                                    {
                                                        sigaData.Inversion = 0;
                                                        // Inversion errors share the colour flag, so they
                                                        // only show a message and the window stays open.
                                                        isSetColorError = true;
                                                    }
                                                    else
                                                    {
                                                        sigaData.Inversion = byteParse;
                                                    }
                                                }
                                                else
                                                {
                                                    sigaData.Inversion = 0;
                                                    isSetColorError = true;
                                                }
                                            }
                                        }
                                    }
                                    // Every row must have a non-empty no, because labels find
                                    // their row by it.
                                    if (string.IsNullOrEmpty(sigaData.No))
                                    {
                                        throw new Exception();
                                    }

                                    // Rows are added in file order, so when Nos repeat, the last
                                    // one is the one setSigaSinbContent keeps.
                                    setting_siga_data_list.Add(sigaData);
                                }
                            }
                        }
                        //SIGBの場合
                        else if (str == "SIGB")
                        {
                            foreach (XmlNode childs in node.ChildNodes)
                            {
                                SIGBData sigbData = new SIGBData();
                                XmlAttributeCollection col = childs.Attributes;

                                if (col != null)
                                {
                                    foreach (XmlAttribute attr2 in col)
                                    {
                                        if (attr2.Name == "no")
                                        {
                                            sigbData.No = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "signal")
                                        {
                                            sigbData.Signal = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "caption")
                                        {
                                            sigbData.Caption = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "inversion")
                                        {
                                            //入力なしの場合
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr2)))
                                            {
                                                sigbData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte byteParse;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(attr2), out byteParse))
                                                {
                                                    //規定外の場合
                                                    if (byteParse > 1 || byteParse < 0)
                                                    {
                                                        sigbData.Inversion = 0;
                                                        isSetColorError = true;
                                                    }
                                                    else
                                                    {
                                                        sigbData.Inversion = byteParse;
                                                    }
                                                }
                                                else
                                                {
                                                    sigbData.Inversion = 0;
                                                    isSetColorError = true;
                                                }
                                            }
                                        }
                                    }
                                    if (string.IsNullOrEmpty(sigbData.No))
                                    {
                                        throw new Exception();
                                    }

                                    setting_sigb_data_list.Add(sigbData);
                                }
                            }
                        }
                        //SIGPの場合
                        else if (str == "SIGP")
                        {
                            foreach (XmlNode childs in node.ChildNodes)
                            {
                                SIGPData sigpData = new SIGPData();
                                XmlAttributeCollection col = childs.Attributes;

                                if (col != null)
                                {
                                    foreach (XmlAttribute attr2 in col)
                                    {
                                        if (attr2.Name == "no")
                                        {
                                            sigpData.No = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "signal")
                                        {
                                            sigpData.Signal = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "caption")
                                        {
                                            sigpData.Caption = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "inversion")
                                        {
                                            //入力なしの場合
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr2)))
                                            {
                                                sigpData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte byteParse;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(attr2), out byteParse))
                                                {
                                                    //規定外の場合
                                                    if (byteParse > 1 || byteParse < 0)
                                                    {
                                                        sigpData.Inversion = 0;
                                                        isSetColorError = true;
                                                    }
                                                    else
                                                    {
                                                        sigpData.Inversion = byteParse;
                                                    }
                                                }
                                                else
                                                {
                                                    sigpData.Inversion = 0;
                                                    isSetColorError = true;
                                                }
                                            }
                                        }
                                    }
                                    if (string.IsNullOrEmpty(sigpData.No))
                                    {
                                        throw new Exception();
                                    }

                                    setting_sigp_data_list.Add(sigpData);
                                }
                            }
                        }
                        //SIGIの場合
                        else if (str == "SIGI")
                        {
                            foreach (XmlNode childs in node.ChildNodes)
                            {
                                SIGIData sigiData = new SIGIData();
                                XmlAttributeCollection col = childs.Attributes;

                                if (col != null)
                                {
                                    foreach (XmlAttribute attr2 in col)
                                    {
                                        if (attr2.Name == "no")
                                        {
                                            sigiData.No = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "signal")
                                        {
                                            sigiData.Signal = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "caption")
                                        {
                                            sigiData.Caption = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "inversion")
                                        {
                                            //入力なしの場合
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr2)))
                                            {
                                                sigiData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte byteParse;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(attr2), out byteParse))
                                                {
                                                    //規定外の場合
                                                    if (byteParse > 1 || byteParse < 0)
                                                    {
                                                        sigiData.Inversion = 0;
                                                        isSetColorError = true;
                                                    }
                                                    else
                                                    {
                                                        sigiData.Inversion = byteParse;
                                                    }
                                                }
                                                else
                                                {
                                                    sigiData.Inversion = 0;
                                                    isSetColorError = true;
                                                }
                                            }
                                        }
                                    }
                                    if (string.IsNullOrEmpty(sigiData.No))
                                    {
                                        throw new Exception();
                                    }

                                    setting_sigi_data_list.Add(sigiData);
                                }
                            }
                        }
                        //SIGOの場合
                        else if (str == "SIGO")
                        {
                            foreach (XmlNode childs in node.ChildNodes)
                            {
                                SIGOData sigoData = new SIGOData();
                                XmlAttributeCollection col = childs.Attributes;

                                if (col != null)
                                {
                                    foreach (XmlAttribute attr2 in col)
                                    {
                                        if (attr2.Name == "no")
                                        {
                                            sigoData.No = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "signal")
                                        {
                                            sigoData.Signal = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "caption")
                                        {
                                            sigoData.Caption = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "inversion")
                                        {
                                            //入力なしの場合
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr2)))
                                            {
                                                sigoData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte byteParse;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(attr2), out byteParse))
                                                {
                                                    //規定外の場合
                                                    if (byteParse > 1 || byteParse < 0)
                                                    {
                                                        sigoData.Inversion = 0;
                                                        isSetColorError = true;
                                                    }
                                                    else
                                                    {
                                                        sigoData.Inversion = byteParse;
                                                    }
                                                }
                                                else
                                                {
                                                    sigoData.Inversion = 0;
                                                    isSetColorError = true;
                                                }
                                            }
                                        }
                                    }
                                    if (string.IsNullOrEmpty(sigoData.No))
                                    {
                                        throw new Exception();
                                    }

                                    setting_sigo_data_list.Add(sigoData);
                                }
                            }
                        }
                        //SIGCの場合
                        else if (str == "SIGC")
                        {
                            foreach (XmlNode childs in node.ChildNodes)
                            {
                                SIGCData sigcData = new SIGCData();
                                XmlAttributeCollection col = childs.Attributes;

                                if (col != null)
                                {
                                    foreach (XmlAttribute attr2 in col)
                                    {
                                        if (attr2.Name == "no")
                                        {
                                            sigcData.No = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "signal")
                                        {
                                            sigcData.Signal = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "caption")
                                        {
                                            sigcData.Caption = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                        else if (attr2.Name == "inversion")
                                        {
                                            //入力なしの場合
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attr2)))
                                            {
                                                sigcData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte byteParse;

                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(attr2), out byteParse))
                                                {
                                                    //規定外の場合
                                                    if (byteParse > 1 || byteParse < 0)
                                                    {
                                                        sigcData.Inversion = 0;
                                                        isSetColorError = true;
                                                    }
                                                    else
                                                    {
                                                        sigcData.Inversion = byteParse;
                                                    }
                                                }
                                                else
                                                {
                                                    sigcData.Inversion = 0;
                                                    isSetColorError = true;
                                                }
                                            }
                                        }
                                        else if (attr2.Name == "condition")
                                        {
                                            // SIGC rows also carry condition, which
                                            // DisplayedDeviceData compares with "RECEIVE" and
                                            // "SEND".
                                            sigcData.Condition = LanguageXmlSettings.getTranslatedValue(attr2);
                                        }
                                    }
                                    // SIGC rows need both no and condition, and a missing one
                                    // throws like any other required field.
                                    if (string.IsNullOrEmpty(sigcData.No) || string.IsNullOrEmpty(sigcData.Condition))
                                    {
                                        throw new Exception();
                                    }

                                    setting_sigc_data_list.Add(sigcData);
                                }
                            }
                        }
                    }
                }
            }

            //エラーメッセージの表示
            if (isSetColorError)
            {
                // Colour and inversion errors only warn, and the values already replaced by
                // defaults are used.
                MessageBox.Show(SETTING_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            //エラーメッセージの表示
            if (isSetDataError)
            {
                // Data errors warn and then stop the window from loading.
                MessageBox.Show(SETTING_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                // A null usb tells OnInitialized to stop loading and Show to skip the window.
                Close();
                usb = null;
            }
        }
        #endregion
    }
}
