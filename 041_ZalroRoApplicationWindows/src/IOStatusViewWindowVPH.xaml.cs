/*
 * Shows the on/off state of a device's I/O signals as coloured labels and refreshes them from a
 * USB connection on a timer. The constructor allows only one open instance and refuses to open
 * while bulk data send/receive is in use. It then fixes the path of an XML setting file.
 * OnInitialized parses that file into mapping entries (one per control number) and six
 * signal-group lists and hands them to the data set. It then names each IOStatusViewLabelVPH in
 * the visual tree and lays out the on/off devices as blocks of 28 consecutive numbers. Each tick
 * re-checks the connection, reads the blocks, and turns a bit or digit into a per-control boolean
 * in the data set. OnDataChanged copies those booleans back onto the labels, and a lost connection
 * switches every control off.
 */
namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// IOStatusView.xaml に対する相互作用ロジック
    /// </summary>
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Xml;
    using ZalroRo.Application.Controls;
    using ZalroRo.Application.Data;
    using ZalroRo.Application.Usb;
    using ZalroRo.Common.Data;
    using ZalroRo.Common.Utility;
    using ZalroRo.Application.Xml;
    using System.Windows.Threading;

    /// <summary>
    /// IOStatusView.xaml の相互作用ロジック
    /// </summary>
    public partial class IOStatusViewWindowVPH : WindowBase
    {
        /// <summary>
        /// Path of the XML setting file, assigned in the constructor from the data-version settings
        /// folder and the device series. It stays empty when the constructor returns early.
        /// ReadSettingFile loads the file named here.
        /// </summary>
        private readonly string fileName = "";

        /// <summary>
        /// These texts are looked up by key through LanguageXmlSettings in field initialisers,
        /// which run before the constructor body, so the early-return paths can already show them.
        /// </summary>
        private readonly string CONSTANT_ERROR_MSG = LanguageXmlSettings.getValue("commonUsbOpenError");
        private readonly string CONST_ERROR_TITLE = LanguageXmlSettings.getValue("softwereName");
        private readonly string SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        private readonly string SETTING_FILE_NOREQUIRED_ERROR = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");

        /// <summary>usbオブジェクト</summary>
        private Usb usb = null;

        /// <summary>設定ファイルから取得した情報を格納するリスト</summary>
        private List<MachingsData> setting_machings_data_list;
        /// <summary>
        /// Each list holds one signal group from the file's groups section, identified by its No
        /// string. Mapping entries find their group entry either by Allocation_no or, for SIGA and
        /// SIGB, by a two-digit number taken from an allocation device value.
        /// </summary>
        private List<SIGAData> setting_siga_data_list;
        private List<SIGBData> setting_sigb_data_list;
        private List<SIGCData> setting_sigc_data_list;
        private List<SIGIData> setting_sigi_data_list;
        private List<SIGOData> setting_sigo_data_list;
        private List<SIGPData> setting_sigp_data_list;
        /// <summary>
        /// Maps a label's No to every IOStatusViewLabelVPH registered under it. InitControls
        /// rebuilds it and OnDataChanged reads it.
        /// </summary>
        Dictionary<int, List<object>> targetObjectDictionary;

        /// <summary>
        /// Allocation device code mapped to the value last read from that device. SIGA and SIGB
        /// labels take their group number from these values. GetAllocationDeviceVal clears and
        /// refills it.
        /// </summary>
        private Dictionary<string, int> sigaAllocDivValDictionary = new Dictionary<string, int>();

        /// <summary>
        /// Blocks of 28 consecutive device numbers starting at the lowest on/off device number.
        /// GetWholeDeviceDic sizes and numbers them, AccsessWholeDevice fills their values, and
        /// DisplayedDeviceData reads them at the block and slot stored in each MachingsData.
        /// </summary>
        private BigAccessArray[] bigAccessArray;
        /// <summary>
        /// Working array for one block. GetWholeDeviceDic replaces it with a fresh array for every
        /// block it builds, so afterwards it refers to the last block built.
        /// </summary>
        private AccessArray[] littleAccessArray = new AccessArray[28];
        /// <summary>
        /// Device type used for every block read. GetWholeDeviceDic assigns it once per mapping
        /// entry, so the entry that comes last in MachingsDataList decides it.
        /// </summary>
        private Usb.DeviceTypes accessDeviceTypes;
        /// <summary>100mm</summary>
        private readonly TimeSpan timeSpan100mm = new TimeSpan(0, 0, 0, 0, 80);
        /// <summary>
        /// Created at the very end of OnInitialized, only after settings and layout succeeded. Show
        /// and OnClosing test it for null to tell whether initialisation completed.
        /// </summary>
        private DispatcherTimer RefreshTimer;
        /// <summary>
        /// Connection state as last read from usb.IsOpen by IsConnectionOK. RefreshTimerTick reads
        /// devices only while it is true.
        /// </summary>
        private bool isUsbOpen;
        /// <summary>１つ前の通信状態</summary>
        private bool prePort = false;
        /// <summary>
        /// Set by ReadSettingFile when a control id or read bit is out of range. OnInitialized then
        /// stops before creating the timer.
        /// </summary>
        private bool settingCriticalError = false;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IOStatusViewWindowVPH()
        {
            // When a window of this type is already open, that one is restored and brought
            // forward. This instance then closes itself without reading settings. usb stays null,
            // which Show and OnClosing rely on.
            if (GetWindowByType(typeof(IOStatusViewWindowVPH), this) is WindowBase prevWindow)
            {
                // 既に表示されている場合は、先に表示されているものにフォーカスする。
                prevWindow.WindowState = WindowState.Normal;
                prevWindow.Activate();

                this.Close();

                return;
            }
            // Opening is refused while GetSafetyStatus reports false for the bulk data
            // send/receive window type. Here too usb is left null.
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
            {
                MessageBox.Show(BULKDATA_SENDRECEIVE, CONST_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
                return;
            }

            // usb is assigned only after both guards pass, so a non-null usb marks a constructor
            // that ran to the end.
            this.usb = Usb.GetUsbObjet();
            // The setting file sits in the merged window-settings folder of the current data
            // version. Its name is derived from the device series stored in GlobalVariableSet, the
            // auto function and the I/O signal state display file type.
            var settingsFolderPath = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());
            var deviceType = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;
            this.fileName = System.IO.Path.Combine(settingsFolderPath, ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting, deviceType,
                ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.GUI_IOSignalStateDisplay, ResourceUtility.MOTORCLS_ALL, ""));

            // InitializeComponent comes after fileName is set; OnInitialized reads the file named
            // by fileName.
            this.InitializeComponent();
        }
        /// <summary>
        /// This hides WindowBase.Show rather than overriding it. A call made through a WindowBase
        /// or Window reference reaches the base Show directly and bypasses these checks.
        /// </summary>
        public new void Show()
        {
            // The window is shown only when a USB object was obtained. A constructor that returned
            // early leaves usb null, so nothing is shown. Initialisation that closed the window
            // leaves the timer null, so nothing is shown either.
            if (this.usb != null && this.RefreshTimer != null)
            {
                base.Show();
            }
        }
        #region override


        /// <summary>Windows-Config詳細DataGrid表示に使うオリジナルデータセット取得プロパティ</summary>
        protected override Uri CtrlVisibilityFile
        {
            // A new relative Uri is returned on each access; the base class decides what to do
            // with it.
            get { return new Uri("./Visibilities/SampleVisibilities.xml", UriKind.Relative); }
        }

        /// <summary>拡張文字の余白(横×縦)を取得するキーを返す。</summary>
        protected override string getExtWindowKey()
        {
            // Key under which the base class looks up the extra character margins for this window.
            return "extCharForStatusView";
        }


        /// <summary>
        /// オリジナル情報取得プロパティ(ファイルタイプ)
        /// </summary>
        protected override ResourceUtility.Function getFunction()
        {
            // Matches the FUNCTION_AUTO used when the constructor builds the setting file name.
            return ResourceUtility.Function.AutoFunction;
        }

        /// <summary>
        /// オリジナルGUI用情報取得プロパティ(ファイルタイプ)
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            // ここは既に決められた値が存在するのでこれを用います。
            return ResourceUtility.FileType.GUI_IOSignalStateDisplay;
        }
        /// <summary>
        /// オリジナルデータ用情報取得プロパティ(ファイルタイプ)
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            // このウィンドウはデータを持たない
            return ResourceUtility.FileType.Unknown;
        }
        /// <summary>
        /// オリジナル可視性用情報取得プロパティ(ファイルタイプ)
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // ここは既に決められた値が存在するのでこれを用います。
            return ResourceUtility.FileType.VIS_IOSignalStateDisplay;
        }
        /// <summary>
        /// 標準情報取得プロパティ(ファイルタイプ)
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            // このウィンドウにはスタンダードデータは無いのでUnknowで渡す
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// 生成したDataSetクラスインスタンスを取得します。
        /// </summary>
        /// <returns>生成したDataSetクラスインスタンス</returns>
        protected override DataSet CreateDataSetInstance()
        {
            // OnDataChanged, InitControls and every display method cast this.Data to
            // IOStatusViewDataSetVPH, so they depend on this exact type being created here.
            return new IOStatusViewDataSetVPH();
        }
        /// <summary>
        /// The data set receives whatever the seven fields hold at call time. Before
        /// ReadSettingFile has run they are null; afterwards they are the parsed lists.
        /// </summary>
        protected override void InitializeDataSet(DataSet data)
        {
            ((IOStatusViewDataSetVPH)data).MachingsDataList = this.setting_machings_data_list;
            ((IOStatusViewDataSetVPH)data).SigaDataList = this.setting_siga_data_list;
            ((IOStatusViewDataSetVPH)data).SigbDataList = this.setting_sigb_data_list;
            ((IOStatusViewDataSetVPH)data).SigcDataList = this.setting_sigc_data_list;
            ((IOStatusViewDataSetVPH)data).SigiDataList = this.setting_sigi_data_list;
            ((IOStatusViewDataSetVPH)data).SigoDataList = this.setting_sigo_data_list;
            ((IOStatusViewDataSetVPH)data).SigpDataList = this.setting_sigp_data_list;
        }

        #endregion

        /// <summary>
        /// データの変更を受ける
        /// </summary>
        /// <param name="data">DataSetを継承した、各画面毎に定義される固別データセットインスタンス</param>
        /// <param name="chgVar">変更対象となる変数。</param>
        /// <remarks>
        /// chgVarは、object型により任意の変数を想定しています。
        /// 複数あった場合どれが該当するか分からないため、処理は各画面毎に実装することが前提です。
        /// </remarks>
        protected override void OnDataChanged(ZalroRo.Common.Data.DataSet data, object chgVar)
        {
            IOStatusViewDataSetVPH ds = data as IOStatusViewDataSetVPH;

            // A null chgVar carries no control number and is ignored.
            if (chgVar == null)
            {
                return;
            }
            else
            {
                // chgVar is unboxed as an int, the same control number AddTarget used as key.
                // Numbers with no registered label are ignored.
                int key = (int)chgVar;
                if (targetObjectDictionary.ContainsKey(key))
                {
                    this.dataChagedCommon(targetObjectDictionary[key], ds);
                }
                return;
            }
        }

        /// <summary>
        /// Sets each registered label's checked state from the data set value for that label's own
        /// No. The type test compares the runtime type's simple name, so only objects whose exact
        /// type is IOStatusViewLabelVPH are updated; derived types are skipped.
        /// </summary>
        private void dataChagedCommon(List<object> list, IOStatusViewDataSetVPH ds)
        {
            foreach (object editedObj in list)
            {
                if (editedObj.GetType().Name == "IOStatusViewLabelVPH")
                {
                    IOStatusViewLabelVPH label = editedObj as IOStatusViewLabelVPH;
                    // label.No is the control id that DisplayedDeviceData and DisplayedOffData
                    // pass to SetMachingsDataValue, so the value read here is the one they last
                    // stored.
                    label.IsLabelChecked = ds.GetMachingsDataValue(label.No);
                }
            }
        }


        /// <summary>
        /// 各コントロールによってデータに変更があった場合に処理を行います。
        /// </summary>
        /// <param name="data">DataSetを継承した、各画面毎に定義される固別データセットインスタンス</param>
        /// <param name="chgCtrl">変更を引き起こしたコントロール</param>
        protected override void OnControlChanged(ZalroRo.Common.Data.DataSet data, Control chgCtrl)
        {
            // no Operation
        }
        /// <summary>
        /// Initialisation runs in a fixed order: connection check, setting file, base
        /// initialisation, allocation values, labels, block layout, then the timer. A closed
        /// connection only produces a message. A settings failure closes the window and returns
        /// before the timer exists, so Show later displays nothing.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            try
            {
                // An exception from the open check leaves isUsbOpen false, and the connection
                // check inside the same try is then skipped.
                this.isUsbOpen = this.usb.IsOpen;
                this.IsConnectionOK();
            }
            catch (UsbException)
            {
            }

            //起動時接続チェックでOpenしていなければエラーメッセージを出して終了
            if (!this.isUsbOpen)
            {
                // The window still finishes initialising, and the timer keeps retrying.
                // ProcessPowerStop does not repeat this message at first, because prePort starts
                // false.
                MessageBox.Show(CONSTANT_ERROR_MSG, CONST_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            try
            {
                // Any exception from loading or parsing lands here, including the plain exceptions
                // ReadSettingFile throws for missing required attributes or a group entry without
                // a number.
                this.ReadSettingFile();
            }
            catch (Exception)
            {
                MessageBox.Show(SETTING_FILE_NOREQUIRED_ERROR, CONST_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
                return;
            }
            // ReadSettingFile has already shown its message and called Close. Returning here skips
            // base initialisation and timer creation.
            if (this.settingCriticalError)
            {
                return;
            }

            // Base initialisation follows the file read. The next three calls read
            // MachingsDataList from this.Data, so they come after it.
            base.OnInitialized(e);

            // The values must exist before InitControls, which derives SIGA and SIGB label text
            // from them.
            this.GetAllocationDeviceVal();

            this.InitControls();

            // The blocks are laid out before the timer starts, because AccsessWholeDevice and
            // DisplayedDeviceData index into bigAccessArray.
            this.GetWholeDeviceDic();

            // Creating the timer is the last step, and its existence is what Show checks before
            // displaying the window.
            RefreshTimer = new DispatcherTimer();
            RefreshTimer.Tick += RefreshTimerTick;
            RefreshTimer.Interval = this.timeSpan100mm;
            RefreshTimer.Start();
        }

        #region 自ウインドウのイベントハンドラ

        /// <summary>
        /// 通信状態を取得する
        /// </summary>
        private void IsConnectionOK()
        {
            //通信状態の初期取得時
            this.isUsbOpen = this.usb.IsOpen;
        }

        /// <summary>
        /// Works out the label text, caption and inversion flag for a SIGA or SIGB entry. The value
        /// read from the entry's allocation device is written as eight decimal digits, Read_digit
        /// picks a two-digit pair, and that pair is matched against group entry numbers. The
        /// outputs stay empty strings and 0 when nothing matches.
        /// </summary>
        private void setSigaSinbContent(MachingsData data, out string signal, out string tooltip, out byte inversion)
        {
            signal = "";
            tooltip = "";
            inversion = 0;

            // allocValue stays 0 when the code was never read, for example when it is empty. 0
            // pads to "00000000", so the chosen pair becomes "00".
            int allocValue = 0;
            string allocationNo = "";

            IOStatusViewDataSetVPH ds = this.Data as IOStatusViewDataSetVPH;
            if (this.sigaAllocDivValDictionary.ContainsKey(data.Allocation_device_no))
            {
                allocValue = this.sigaAllocDivValDictionary[data.Allocation_device_no];
            }

            // Example: 1234 becomes "00001234". The nine-digit 123456789 keeps only its last eight
            // digits, "23456789".
            string sigaAllocVal8digit = "";
            string removeSigaAllocVal = allocValue.ToString();
            if (removeSigaAllocVal.Length > 8)
            {
                //SIGAアロケーション装置の大元の値を8桁でなく。
                sigaAllocVal8digit = removeSigaAllocVal.Substring(removeSigaAllocVal.Length - 8);
            }
            else
            {
                //8桁で表示し、そこから必要な情報を取得。
                sigaAllocVal8digit = allocValue.ToString("00000000");
            }

            // Pairs count from the right. With "12345678", "1-2" gives "78", "3-4" gives "56",
            // "5-6" gives "34" and "7-8" gives "12". Any other Read_digit, null included, leaves
            // allocationNo empty.
            switch (data.Read_digit)
            {
                case "1-2":
                    allocationNo = sigaAllocVal8digit.Substring(6, 2);
                    break;
                case "3-4":
                    allocationNo = sigaAllocVal8digit.Substring(4, 2);
                    break;
                case "5-6":
                    allocationNo = sigaAllocVal8digit.Substring(2, 2);
                    break;
                case "7-8":
                    allocationNo = sigaAllocVal8digit.Substring(0, 2);
                    break;
                default:
                    //ここに来ることは無い。
                    break;
            }

            // Only SIGA checks for a missing device code or digit range; SIGB goes straight to the
            // lookup.
            if (data.Signal_type == "SIGA")
            {
                if (string.IsNullOrEmpty(data.Allocation_device_no) || string.IsNullOrEmpty(data.Read_digit))
                {
                    signal = "";
                    tooltip = "";
                    return;
                }
                else
                {
                    // The loop does not stop at a match, so when several group entries share a No
                    // the last one wins. An empty allocationNo finds nothing, since
                    // ReadSettingFile rejects entries without a number.
                    foreach (SIGAData sigaData in ds.SigaDataList)
                    {
                        if (sigaData.No == allocationNo)
                        {
                            signal = sigaData.Signal;
                            tooltip = sigaData.Caption;
                            inversion = sigaData.Inversion;
                        }
                    }
                }
            }
            else if (data.Signal_type == "SIGB")
            {
                // Same lookup for SIGB, also keeping the last matching group entry.
                foreach (SIGBData sigbData in ds.SigbDataList)
                {
                    if (sigbData.No == allocationNo)
                    {
                        signal = sigbData.Signal;
                        tooltip = sigbData.Caption;
                        inversion = sigbData.Inversion;
                    }
                }
            }
        }

        #region それぞれの表示を初期化
        /// <summary>
        /// Starts a fresh dictionary and walks the window content from the top. This runs at
        /// start-up and on every connected tick, so label texts, colours and inversion flags are
        /// reassigned each time.
        /// </summary>
        private void InitControls()
        {
            // ターゲットとなるオブジェクトのディクショナリ初期化
            this.targetObjectDictionary = new Dictionary<int, List<object>>();

            InitControlSub(Content);
        }

        /// <summary>それぞれの表示を初期化サブ</summary>
        private void InitControlSub(object obj)
        {

            IOStatusViewDataSetVPH ds = this.Data as IOStatusViewDataSetVPH;
            // Types are matched by their simple runtime name, so only these exact container types
            // are descended into. Any other element ends the walk on that branch, together with
            // everything inside it.
            switch (obj.GetType().Name)
            {
                case "Grid":
                    foreach (object child in (obj as Grid).Children)
                    {
                        InitControlSub(child);
                    }
                    break;
                case "DockPanel":
                    foreach (object child in (obj as DockPanel).Children)
                    {
                        InitControlSub(child);
                    }
                    break;
                case "StackPanel":
                    {
                        foreach (object child in (obj as StackPanel).Children)
                        {
                            InitControlSub(child);
                        }
                        break;
                    }
                case "GroupBox":
                    {
                        GroupBox gBox = obj as GroupBox;
                        InitControlSub(gBox.Content);
                        break;
                    }
                case "UniformGrid":
                    {
                        foreach (object child in (obj as UniformGrid).Children)
                        {
                            InitControlSub(child);
                        }
                        break;
                    }
                // A plain Label's content is walked as well, so a status label nested inside a
                // Label is still found.
                case "Label":
                    {
                        Label lbl = obj as Label;
                        InitControlSub(lbl.Content);
                        break;
                    }
                case "IOStatusViewLabelVPH":
                    IOStatusViewLabelVPH label = obj as IOStatusViewLabelVPH;

                    // Every mapping entry whose Control_id equals the label's No is applied in
                    // list order. When several share an id, the last one's colours and text
                    // remain.
                    for (int i = 0; i < ds.MachingsDataList.Count; i++)
                    {
                        if (ds.MachingsDataList[i].Control_id == label.No)
                        {
                            label.On_color = ds.MachingsDataList[i].On_color;
                            label.Off_color = ds.MachingsDataList[i].Off_color;

                            // SIGA and SIGB share one helper. The inversion it returns is stored
                            // on the mapping entry, where DisplayedDeviceData reads it for the bit
                            // test.
                            if (ds.MachingsDataList[i].Signal_type == "SIGA")
                            {
                                string strA = "";
                                string strB = "";
                                byte invB = 0;
                                this.setSigaSinbContent(ds.MachingsDataList[i], out strA, out strB, out invB);

                                label.Signal = strA;
                                label.Tooltip = strB;
                                ds.MachingsDataList[i].Inversion = invB;
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGB")
                            {
                                string strA = "";
                                string strB = "";
                                byte invB = 0;
                                this.setSigaSinbContent(ds.MachingsDataList[i], out strA, out strB, out invB);

                                label.Signal = strA;
                                label.Tooltip = strB;
                                ds.MachingsDataList[i].Inversion = invB;
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGP")
                            {
                                // The other four signal types match Allocation_no directly against
                                // the group entry's No. Without a match the label keeps its
                                // earlier text, and the entry's Inversion is left unchanged.
                                foreach (SIGPData sigpData in ds.SigpDataList)
                                {
                                    if (ds.MachingsDataList[i].Allocation_no == sigpData.No)
                                    {
                                        label.Signal = sigpData.Signal;
                                        label.ToolTip = sigpData.Caption;
                                        ds.MachingsDataList[i].Inversion = sigpData.Inversion;
                                    }
                                }
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGI")
                            {
                                foreach (SIGIData sigiData in ds.SigiDataList)
                                {
                                    if (ds.MachingsDataList[i].Allocation_no == sigiData.No)
                                    {
                                        label.Signal = sigiData.Signal;
                                        label.Tooltip = sigiData.Caption;
                                        ds.MachingsDataList[i].Inversion = sigiData.Inversion;
                                    }
                                }
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGO")
                            {
                                foreach (SIGOData sigoData in ds.SigoDataList)
                                {
                                    if (ds.MachingsDataList[i].Allocation_no == sigoData.No)
                                    {
                                        label.Signal = sigoData.Signal;
                                        label.Tooltip = sigoData.Caption;
                                        ds.MachingsDataList[i].Inversion = sigoData.Inversion;
                                    }
                                }
                            }
                            else if (ds.MachingsDataList[i].Signal_type == "SIGC")
                            {
                                foreach (SIGCData sigcData in ds.SigcDataList)
                                {
                                    if (ds.MachingsDataList[i].Allocation_no == sigcData.No)
                                    {
                                        label.Signal = sigcData.Signal;
                                        label.Tooltip = sigcData.Caption;
                                        ds.MachingsDataList[i].Inversion = sigcData.Inversion;
                                    }
                                }
                            }
                        }
                    }

                    // The label is registered under its No even when no mapping entry matched, so
                    // OnDataChanged can still reach it.
                    this.AddTarget(label.No, obj);


                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>ターゲットオブジェクトを追加</summary>
        private void AddTarget(int key, object obj)
        {
            // No duplicate check is made. InitControls recreates the dictionary before each walk,
            // so each label is added once per walk.
            List<object> obList;
            if (this.targetObjectDictionary.ContainsKey(key))
            {
                obList = this.targetObjectDictionary[key];
            }
            else
            {
                obList = new List<object>();
                this.targetObjectDictionary[key] = obList;
            }
            obList.Add(obj);
        }

        /// <summary>SIGAとSINB表示に必要なアロケーション装置から取得する値を１つにまとめる</summary>
        private void GetAllocationDeviceVal()
        {
            IOStatusViewDataSetVPH ds = this.Data as IOStatusViewDataSetVPH;
            Usb.DeviceTypes accessDeviceTypes;
            int deviceVal = 0;
            // Clearing first replaces the values from earlier ticks. Each distinct non-empty
            // allocation device code is read once, even when several entries share it.
            this.sigaAllocDivValDictionary.Clear();

            foreach (MachingsData machingData in ds.MachingsDataList)
            {
                int accessDivNo;
                if (!string.IsNullOrEmpty(machingData.Allocation_device_no) && !this.sigaAllocDivValDictionary.ContainsKey(machingData.Allocation_device_no))
                {
                    // The code is split into the device type and number that ReadLongData expects.
                    Usb.SplitDeviceCode(machingData.Allocation_device_no, out accessDeviceTypes, out accessDivNo);

                    try
                    {
                        // A UsbException is swallowed, so this method itself does not fail on USB
                        // errors. deviceVal is declared outside the loop, so after a failed read
                        // the value stored is the last one read earlier in this call, or 0 if
                        // there was none.
                        deviceVal = this.usb.ReadLongData(accessDeviceTypes, accessDivNo, Usb.AccessModeCheck.None);
                    }
                    catch (UsbException)
                    {
                    }

                    this.sigaAllocDivValDictionary.Add(machingData.Allocation_device_no, deviceVal);
                }
            }
        }

        /// <summary>連続して読み込む装置を取得</summary>
        private void GetWholeDeviceDic()
        {
            IOStatusViewDataSetVPH ds = this.Data as IOStatusViewDataSetVPH;
            // Keys are the numeric part of each on/off device code and values the full code. Only
            // the smallest and largest keys are used afterwards.
            SortedDictionary<int, string> WholeDeviceCountDic = new SortedDictionary<int, string>();
            foreach (MachingsData machingData in ds.MachingsDataList)
            {
                // Codes already seen are skipped. The dictionary is keyed by the parsed number, so
                // two codes with the same number keep one entry.
                if (!WholeDeviceCountDic.ContainsValue(machingData.Onoff_device_no))
                {
                    int onoffDeviceNo;
                    // The first character is dropped and the rest parsed as a decimal number.
                    // Codes whose remainder does not parse are left out of the range.
                    if (int.TryParse(machingData.Onoff_device_no.Remove(0, 1), out onoffDeviceNo))
                    {
                        WholeDeviceCountDic[onoffDeviceNo] = machingData.Onoff_device_no;
                    }
                }
            }

            int maxValue = WholeDeviceCountDic.Keys.Max();
            int minValue = WholeDeviceCountDic.Keys.Min();

            // Number of 28-device blocks, rounded up. Example: numbers 100 to 160 span 61 devices;
            // 61 / 28 is 2 with remainder 5, so 3 blocks cover 100 to 183.
            int sizeOfBigAccessArray = (maxValue - minValue + 1) / 28;
            if (((maxValue - minValue + 1) % 28) > 0)
            {
                sizeOfBigAccessArray += 1;
            }

            this.bigAccessArray = new BigAccessArray[sizeOfBigAccessArray];

            // All blocks are rebuilt inside this loop, once per entry, always numbered from
            // minValue. The arrays kept at the end are those built for the last entry. Nothing has
            // been read into them yet when this method runs from OnInitialized.
            foreach (MachingsData machingData in ds.MachingsDataList)
            {
                int accessDivNo;
                // The accessDeviceTypes field is overwritten for each entry, leaving the type of
                // the last entry's code for AccsessWholeDevice.
                Usb.SplitDeviceCode(machingData.Onoff_device_no, out this.accessDeviceTypes, out accessDivNo);
                for (int i = 0; i < sizeOfBigAccessArray; i++)
                {
                    this.bigAccessArray[i] = new BigAccessArray();
                    this.littleAccessArray = new AccessArray[28];
                    for (int j = 0; j < this.littleAccessArray.Length; j++)
                    {
                        this.littleAccessArray[j] = new AccessArray();
                        // Slot j of block i stands for device minValue + 28 × i + j. Example: with
                        // minValue 100, device 133 sits in block 1, slot 5.
                        int searchDeviceNo = minValue + i * littleAccessArray.Length + j;
                        this.littleAccessArray[j].DeviceNo = searchDeviceNo;

                        // An entry whose Onoff_int_device_no never equals a slot number keeps
                        // whatever block and slot indices it already had.
                        if (machingData.Onoff_int_device_no == searchDeviceNo)
                        {
                            machingData.ReadBigSStartIndex = i;
                            machingData.ReadLittleStartIndex = j;
                        }
                    }
                    this.bigAccessArray[i].AccessArrayList = this.littleAccessArray;
                }
            }
        }

        #endregion

        #region CloseイベントやUsbアクセスイベントハンドラ

        /// <summary>
        /// A null usb means the constructor returned early and there is no timer to stop. Otherwise
        /// the timer is stopped so no tick runs while the window closes, and the pending debug log
        /// is flushed.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.usb == null)
            {
                base.OnClosing(e);
                return;
            }

            if (RefreshTimer != null)
            {
                this.RefreshTimer.Stop();
                this.usb.DebugLogging("入出力信号状態表示OnClosingでタイマーストップ");
            }
            this.usb.FlushDebugLog();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// リフレッシュタイマーコール
        /// </summary>
        /// <param name="sender">lsender</param>
        /// <param name="e">e</param>
        private void RefreshTimerTick(object sender, EventArgs e)
        {
            // The start and end markers bracket one tick in the debug log that OnClosing flushes.
            this.usb.DebugLogging("信号状態表示タイマー内ログ--Start--");

            // 電源OFF時の処理
            this.ProcessPowerStop();

            bool isUsbMessageLogin = false;
            try
            {
                // ProcessPowerStop has just refreshed isUsbOpen. When connected, this re-reads
                // allocation values, reapplies label texts, reads every block and converts the
                // readings. On the tick right after a reconnect, ProcessPowerStop has already read
                // and displayed once, so the blocks are read twice.
                if (this.isUsbOpen)
                {
                    this.GetAllocationDeviceVal();
                    this.InitControls();

                    // デバイスアクセス
                    this.AccsessWholeDevice();

                    // デバイス読込
                    this.DisplayedDeviceData();

                    isUsbMessageLogin = true;
                }
                else
                {
                    isUsbMessageLogin = false;
                }
            }
            catch (UsbException)
            {
                // Only UsbException is turned into the off display here; other exception types
                // leave the handler.
                isUsbMessageLogin = false;
            }

            // This branch covers both a closed connection and a failed read: every control is
            // shown off.
            if (!isUsbMessageLogin)
            {
                // 稼動状態解析
                this.DisplayedOffData();
            }

            this.usb.DebugLogging("信号状態表示タイマー内ログ--End--");
        }

        /// <summary>
        /// 電源OFF時の処理
        /// </summary>
        private void ProcessPowerStop()
        {
            // 電源OFF時の処理
            try
            {
                // Refreshes isUsbOpen. A closed connection is turned into a UsbException so that
                // it shares the catch below with failed reads.
                this.IsConnectionOK();

                if (!isUsbOpen)
                {
                    throw new UsbException(this.usb);
                }

                // 電源がOFFからONに変わった時、デバイスの読込みを行う。
                if (!this.prePort)
                {
                    // Runs on the first successful check after start-up or after a loss, so the
                    // display updates without waiting for the rest of the tick. A read failure
                    // here also lands in the catch.
                    this.AccsessWholeDevice();
                    this.DisplayedDeviceData();
                }

                // 電源状態退避
                this.prePort = true;
            }
            catch (UsbException)
            {
                // 通信エラー時、更に稼動ウインドウがアクティブ時
                if (this.prePort && this.IsActive)
                {
                    // 以前通信OKであり、かつコネクション異常のメッセージが出力されていない場合
                    MessageBox.Show(CONSTANT_ERROR_MSG, CONST_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                // 稼動状態解析
                this.DisplayedOffData();
                // The message appears only when the previous check succeeded and the window is
                // active, so one loss is reported once. Clearing prePort keeps later failing ticks
                // silent until the connection has worked again.
                this.prePort = false;
            }
        }

        /// <summary>デバイスの読込みを実施</summary>
        private void AccsessWholeDevice()
        {
            // Each block is read with one 28-word request starting at its first slot's device
            // number, using the type held in accessDeviceTypes. Example: with minValue 100, block
            // 1 reads devices 128 to 155. A UsbException passes to the caller.
            int setStationNo = 0;
            // One buffer serves every block. Each block's values are copied into its slots before
            // the next read overwrites the buffer.
            int[] deviceValArray = new int[28];
            for (int i = 0; i < this.bigAccessArray.Length; i++)
            {
                //アクセスする装置No.を取得
                setStationNo = this.bigAccessArray[i].AccessArrayList[0].DeviceNo;
                //このアクセスする装置No.に対して、装置の読出しを実施
                this.usb.ReadWordData(accessDeviceTypes, setStationNo, 28, deviceValArray, Usb.AccessModeCheck.None);

                //取得した値を各装置に格納。
                for (int j = 0; j < 28; j++)
                {
                    this.bigAccessArray[i].AccessArrayList[j].DeviceValue = deviceValArray[j];
                }
            }
        }

        /// <summary>稼動状態解析</summary>
        private void DisplayedOffData()
        {
            // Stores false for every control id, which clears all indicators on the next data
            // change.
            IOStatusViewDataSetVPH ds = this.Data as IOStatusViewDataSetVPH;
            foreach (MachingsData machingData in ds.MachingsDataList)
            {
                ds.SetMachingsDataValue(machingData.Control_id, false);
            }
        }

        /// <summary>
        /// SIGC entries read their own device directly and are judged by a decimal digit. All other
        /// entries take one bit from the block value already read by AccsessWholeDevice.
        /// </summary>
        private void DisplayedDeviceData()
        {
            IOStatusViewDataSetVPH ds = this.Data as IOStatusViewDataSetVPH;
            int val = 0;

            foreach (MachingsData machingData in ds.MachingsDataList)
            {
                if (machingData.Signal_type == "SIGC")
                {
                    Usb.DeviceTypes accessDeviceTypes;
                    int accessDivNo;
                    Usb.SplitDeviceCode(machingData.Onoff_device_no, out accessDeviceTypes, out accessDivNo);
                    // Unlike GetAllocationDeviceVal, a UsbException from this read is not caught
                    // here and reaches the tick or ProcessPowerStop.
                    val = this.usb.ReadLongData(accessDeviceTypes, accessDivNo, Usb.AccessModeCheck.None);

                    // A SIGC group entry matched by Allocation_no with Condition RECEIVE tests the
                    // receive digit, and SEND tests the send digit. Any other condition leaves the
                    // control's stored value as it was.
                    foreach (SIGCData sigcData in ds.SigcDataList)
                    {
                        if (machingData.Allocation_no == sigcData.No)
                        {
                            if (sigcData.Condition == "RECEIVE")
                            {
                                ds.SetMachingsDataValue(machingData.Control_id, this.GetSignalC103Value(true, val, sigcData.Inversion));
                            }
                            else if (sigcData.Condition == "SEND")
                            {
                                ds.SetMachingsDataValue(machingData.Control_id, this.GetSignalC103Value(false, val, sigcData.Inversion));
                            }
                        }
                    }
                }
                else
                {
                    // Uses the block and slot stored by GetWholeDeviceDic, and the Inversion
                    // copied onto the entry by InitControlSub.
                    val = this.bigAccessArray[machingData.ReadBigSStartIndex].AccessArrayList[machingData.ReadLittleStartIndex].DeviceValue;
                    ds.SetMachingsDataValue(machingData.Control_id, this.GetSignalValue(val, machingData.Read_bit, machingData.Inversion));
                }
            }
        }

        /// <summary>
        /// Formats deviceVal with at least four decimal digits and tests one character: index 3 for
        /// receive, index 1 for send. Only '8' means on. Example: 1208 gives "1208", so receive
        /// sees '8' (on) and send sees '2' (off). 81 gives "0081", so both are off. 12345 keeps
        /// five digits, and the indices still count from the left, testing '4' and '2'.
        /// </summary>
        private bool GetSignalC103Value(bool isReceiveFlg, int deviceVal, byte inversion)
        {
            bool retVal = false;

            string targetVal = deviceVal.ToString("0000");
            string checkVal = "";

            if (isReceiveFlg)
            {
                checkVal = targetVal.Substring(3, 1);

                // '1' and every other digit give the same false result.
                if (checkVal == "8")
                {
                    retVal = true;
                }
                else if (checkVal == "1")
                {
                    retVal = false;
                }
                else
                {
                    retVal = false;
                }
            }
            else
            {
                checkVal = targetVal.Substring(1, 1);

                if (checkVal == "8")
                {
                    retVal = true;
                }
                else if (checkVal == "1")
                {
                    retVal = false;
                }
                else
                {
                    retVal = false;
                }
            }

            // Only an inversion of exactly 1 flips the result; any other value leaves it
            // unchanged.
            if (inversion == 1)
            {
                retVal = !retVal;
            }

            return retVal;
        }
        /// <summary>
        /// Tests bit readBit of deviceVal. Example: 36 is binary 100100, so readBit 2 gives mask 4
        /// and 36 &amp; 4 = 4, which is true. readBit 1 gives mask 2 and 36 &amp; 2 = 0, which is
        /// false.
        /// </summary>
        private bool GetSignalValue(int deviceVal, int readBit, byte inversion)
        {
            bool retVal = false;

            // The power is computed as a double and cast to int. It is exact for the bits 0 to 15
            // that ReadSettingFile accepts.
            double bitVal = Math.Pow(2, readBit);
            //アライメントが低い
            if ((deviceVal & (int)bitVal) == 0)
            {
                retVal = false;
            }
            else
            {
                retVal = true;
            }

            // As with SIGC, only an inversion of exactly 1 flips the result.
            if (inversion == 1)
            {
                retVal = !retVal;
            }

            return retVal;
        }

        #region 設定ファイル読込・表示

        /// <summary>
        /// 設定ファイルから必要な値のみを読込む
        /// </summary>
        private void ReadSettingFile()
        {
            // Problems are handled at three levels. Bad colours or inversion values are replaced
            // by defaults and set errorFlg. Out-of-range control ids or read bits set
            // criticalErrorFlg, which closes the window. A missing required attribute or group
            // number throws, and OnInitialized reports that.
            bool errorFlg = false;
            bool criticalErrorFlg = false;
            // Children of each machings node become MachingsData. Children of each groups node
            // become entries of the group type named by that node's signal_type.
            XmlDocument settingFileXml = Common.Xml.XmlDocuments.GetXmlDocument(this.fileName);
            //メインデータ取得
            XmlNodeList machingsNodelList = settingFileXml.SelectNodes(@"iosignaldata/machings");
            XmlNodeList groupsNodelList = settingFileXml.SelectNodes(@"iosignaldata/groups");

            // The lists are recreated on each call, so nothing from an earlier read survives.
            this.setting_machings_data_list = new List<MachingsData>();
            this.setting_siga_data_list = new List<SIGAData>();
            this.setting_sigb_data_list = new List<SIGBData>();
            this.setting_sigc_data_list = new List<SIGCData>();
            this.setting_sigi_data_list = new List<SIGIData>();
            this.setting_sigo_data_list = new List<SIGOData>();
            this.setting_sigp_data_list = new List<SIGPData>();

            foreach (XmlNode machingsNode in machingsNodelList)
            {
                if (machingsNode.Attributes != null)
                {
                    // Child nodes without attributes, such as comments or text, have null
                    // Attributes and are skipped.
                    foreach (XmlNode childNode in machingsNode.ChildNodes)
                    {
                        // These flags record only that control_id and read_bit were present and
                        // non-empty. A value that fails to parse still satisfies the required
                        // check and sets criticalErrorFlg instead.
                        bool controlId = false;
                        bool readBit = false;

                        MachingsData machingsData = new MachingsData();

                        XmlAttributeCollection attributeChildren = childNode.Attributes;

                        if (attributeChildren != null)
                        {
                            foreach (XmlAttribute childAttritute in attributeChildren)
                            {
                                if (childAttritute.Name == "control_id")
                                {
                                    if (!string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                    {
                                        controlId = true;
                                        int tempInt;
                                        if (int.TryParse(LanguageXmlSettings.getTranslatedValue(childAttritute), out tempInt))
                                        {
                                            machingsData.Control_id = tempInt;
                                            // Valid control ids are 0 to 300 inclusive. The parsed
                                            // value is stored even when it is out of range.
                                            if (tempInt < 0 || tempInt > 300)
                                            {
                                                criticalErrorFlg = true;
                                            }
                                        }
                                        else
                                        {
                                            criticalErrorFlg = true;
                                        }
                                    }
                                }
                                else if (childAttritute.Name == "on_color")
                                {
                                    // An empty attribute takes the default 0,255,255 with no
                                    // error. Otherwise the value is comma separated and needs at
                                    // least three parts; extra parts are ignored, so "255,0,0,9"
                                    // gives 255,0,0. Too few parts fall back to the default and
                                    // set errorFlg.
                                    int[] tempOnColor = new int[] { 0, 255, 255 };
                                    string onColorStr = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                    if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                    {
                                        machingsData.On_color = tempOnColor;
                                    }
                                    else
                                    {
                                        string[] tempOnColorStr = onColorStr.Split(',');
                                        if (tempOnColorStr.Length >= 3)
                                        {
                                            for (int i = 0; i < 3; i++)
                                            {
                                                int temp;
                                                if (int.TryParse(tempOnColorStr[i], out temp))
                                                {
                                                    // One part outside 0 to 255 replaces the whole
                                                    // colour with the default and ends the loop.
                                                    if (temp < 0 || temp > 255)
                                                    {
                                                        errorFlg = true;
                                                        machingsData.On_color = tempOnColor;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        machingsData.On_color[i] = temp;
                                                    }
                                                }
                                                else
                                                {
                                                    machingsData.On_color = tempOnColor;
                                                    errorFlg = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            machingsData.On_color = tempOnColor;
                                            errorFlg = true;
                                        }
                                    }
                                }
                                else if (childAttritute.Name == "off_color")
                                {
                                    // Same rules as on_color, with the default 211,211,211.
                                    int[] tempOffColor = new int[] { 211, 211, 211 };
                                    string offColorStr = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                    if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                    {
                                        machingsData.Off_color = tempOffColor;
                                    }
                                    else
                                    {
                                        string[] tempOffColorStr = offColorStr.Split(',');
                                        if (tempOffColorStr.Length >= 3)
                                        {
                                            for (int i = 0; i < 3; i++)
                                            {
                                                int temp;
                                                if (int.TryParse(tempOffColorStr[i], out temp))
                                                {
                                                    if (temp < 0 || temp > 255)
                                                    {
                                                        machingsData.Off_color = tempOffColor;
                                                        errorFlg = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        machingsData.Off_color[i] = temp;
                                                    }
                                                }
                                                else
                                                {
                                                    machingsData.Off_color = tempOffColor;
                                                    errorFlg = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            machingsData.Off_color = tempOffColor;
                                            errorFlg = true;
                                        }
                                    }
                                }
                                else if (childAttritute.Name == "allocation_device_no")
                                {
                                    // Stored as given. GetAllocationDeviceVal reads each distinct
                                    // code from the device.
                                    machingsData.Allocation_device_no = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                }
                                else if (childAttritute.Name == "read_digit")
                                {
                                    // Only "1-2", "3-4", "5-6" and "7-8" select a digit pair in
                                    // setSigaSinbContent.
                                    machingsData.Read_digit = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                }
                                else if (childAttritute.Name == "onoff_device_no")
                                {
                                    // Required for every entry. This code places the entry in a
                                    // block, and SIGC entries read it directly.
                                    machingsData.Onoff_device_no = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                }
                                else if (childAttritute.Name == "read_bit")
                                {
                                    if (!string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                    {
                                        readBit = true;
                                        int tempInt;
                                        if (int.TryParse(LanguageXmlSettings.getTranslatedValue(childAttritute), out tempInt))
                                        {
                                            machingsData.Read_bit = tempInt;
                                            // Bits 0 to 15 are accepted. The value is stored even
                                            // when it is out of range.
                                            if (tempInt < 0 || tempInt > 15)
                                            {
                                                criticalErrorFlg = true;
                                            }
                                        }
                                        else
                                        {
                                            criticalErrorFlg = true;
                                        }
                                    }
                                }
                                else if (childAttritute.Name == "allocation_no")
                                {
                                    machingsData.Allocation_no = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                }
                                else if (childAttritute.Name == "signal_type")
                                {
                                    machingsData.Signal_type = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                }
                            }

                            // control_id, onoff_device_no and signal_type are required for every
                            // entry, and read_bit for all types except SIGC, which tests digits
                            // instead of a bit. A missing one throws, which OnInitialized reports
                            // as a missing required item before closing.
                            if (machingsData.Signal_type == "SIGC")
                            {
                                if (!controlId || string.IsNullOrEmpty(machingsData.Onoff_device_no) || string.IsNullOrEmpty(machingsData.Signal_type))
                                {
                                    throw new Exception();
                                }
                            }
                            else
                            {
                                if (!controlId || string.IsNullOrEmpty(machingsData.Onoff_device_no) || !readBit || string.IsNullOrEmpty(machingsData.Signal_type))
                                {
                                    throw new Exception();
                                }
                            }

                            // Entries are added in file order, which matters because
                            // InitControlSub lets the last entry with a given control id win.
                            this.setting_machings_data_list.Add(machingsData);
                        }
                    }
                }
            }

            // Only the signal_type attribute of a groups node is looked at. A groups node without
            // it, or with another value, adds nothing.
            foreach (XmlNode groupsNode in groupsNodelList)
            {
                foreach (XmlAttribute childAttritue in groupsNode.Attributes)
                {
                    if (childAttritue.Name == "signal_type")
                    {
                        string signalType = LanguageXmlSettings.getTranslatedValue(childAttritue);
                        // All six branches read the same attributes: no, signal, caption and
                        // inversion. SIGC also reads condition.
                        if (signalType == "SIGA")
                        {
                            foreach (XmlNode childNode in groupsNode.ChildNodes)
                            {
                                SIGAData sigaData = new SIGAData();
                                XmlAttributeCollection attributeChildren = childNode.Attributes;

                                if (attributeChildren != null)
                                {
                                    foreach (XmlAttribute childAttritute in attributeChildren)
                                    {
                                        if (childAttritute.Name == "no")
                                        {
                                            sigaData.No = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "signal")
                                        {
                                            sigaData.Signal = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "caption")
                                        {
                                            sigaData.Caption = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "inversion")
                                        {
                                            // An empty inversion means 0. Otherwise only 0 or 1 is
                                            // kept; "2" or "-1" become 0 and set errorFlg.
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                            {
                                                sigaData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte tempInt;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(childAttritute), out tempInt))
                                                {
                                                    if (tempInt < 0 || tempInt > 1)
                                                    {
                                                        sigaData.Inversion = 0;
                                                        errorFlg = true;
                                                    }
                                                    else
                                                    {
                                                        sigaData.Inversion = tempInt;
                                                    }
                                                }
                                                else
                                                {
                                                    sigaData.Inversion = 0;
                                                    errorFlg = true;
                                                }
                                            }
                                        }
                                    }

                                    // A group entry without a number throws, ending initialisation
                                    // just as a missing required mapping attribute does.
                                    if (string.IsNullOrEmpty(sigaData.No))
                                    {
                                        throw new Exception();
                                    }

                                    // Lookups scan the whole list, so when entries share a No the
                                    // one added last wins.
                                    this.setting_siga_data_list.Add(sigaData);
                                }
                            }
                        }
                        else if (signalType == "SIGB")
                        {
                            // Same attribute rules as SIGA. setSigaSinbContent matches these by
                            // the two-digit pair.
                            foreach (XmlNode childNode in groupsNode.ChildNodes)
                            {
                                SIGBData sigbData = new SIGBData();
                                XmlAttributeCollection attributeChildren = childNode.Attributes;

                                if (attributeChildren != null)
                                {
                                    foreach (XmlAttribute childAttritute in attributeChildren)
                                    {
                                        if (childAttritute.Name == "no")
                                        {
                                            sigbData.No = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "signal")
                                        {
                                            sigbData.Signal = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "caption")
                                        {
                                            sigbData.Caption = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "inversion")
                                        {
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                            {
                                                sigbData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte tempInt;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(childAttritute), out tempInt))
                                                {
                                                    if (tempInt < 0 || tempInt > 1)
                                                    {
                                                        sigbData.Inversion = 0;
                                                        errorFlg = true;
                                                    }
                                                    else
                                                    {
                                                        sigbData.Inversion = tempInt;
                                                    }
                                                }
                                                else
                                                {
                                                    sigbData.Inversion = 0;
                                                    errorFlg = true;
                                                }
                                            }
                                        }
                                    }

                                    if (string.IsNullOrEmpty(sigbData.No))
                                    {
                                        throw new Exception();
                                    }

                                    this.setting_sigb_data_list.Add(sigbData);
                                }
                            }
                        }
                        else if (signalType == "SIGP")
                        {
                            // Same attribute rules as SIGA. InitControlSub matches these by
                            // Allocation_no.
                            foreach (XmlNode childNode in groupsNode.ChildNodes)
                            {
                                SIGPData sigpData = new SIGPData();
                                XmlAttributeCollection attributeChildren = childNode.Attributes;

                                if (attributeChildren != null)
                                {
                                    foreach (XmlAttribute childAttritute in attributeChildren)
                                    {
                                        if (childAttritute.Name == "no")
                                        {
                                            sigpData.No = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "signal")
                                        {
                                            sigpData.Signal = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "caption")
                                        {
                                            sigpData.Caption = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "inversion")
                                        {
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                            {
                                                sigpData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte tempInt;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(childAttritute), out tempInt))
                                                {
                                                    if (tempInt < 0 || tempInt > 1)
                                                    {
                                                        sigpData.Inversion = 0;
                                                        errorFlg = true;
                                                    }
                                                    else
                                                    {
                                                        sigpData.Inversion = tempInt;
                                                    }
                                                }
                                                else
                                                {
                                                    sigpData.Inversion = 0;
                                                    errorFlg = true;
                                                }
                                            }
                                        }
                                    }

                                    if (string.IsNullOrEmpty(sigpData.No))
                                    {
                                        throw new Exception();
                                    }

                                    this.setting_sigp_data_list.Add(sigpData);
                                }
                            }
                        }
                        else if (signalType == "SIGI")
                        {
                            // Same attribute rules as SIGA, matched by Allocation_no.
                            foreach (XmlNode childNode in groupsNode.ChildNodes)
                            {
                                SIGIData sigiData = new SIGIData();
                                XmlAttributeCollection attributeChildren = childNode.Attributes;

                                if (attributeChildren != null)
                                {
                                    foreach (XmlAttribute childAttritute in attributeChildren)
                                    {
                                        if (childAttritute.Name == "no")
                                        {
                                            sigiData.No = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "signal")
                                        {
                                            sigiData.Signal = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "caption")
                                        {
                                            sigiData.Caption = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "inversion")
                                        {
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                            {
                                                sigiData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte tempInt;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(childAttritute), out tempInt))
                                                {
                                                    if (tempInt < 0 || tempInt > 1)
                                                    {
                                                        sigiData.Inversion = 0;
                                                        errorFlg = true;
                                                    }
                                                    else
                                                    {
                                                        sigiData.Inversion = tempInt;
                                                    }
                                                }
                                                else
                                                {
                                                    sigiData.Inversion = 0;
                                                    errorFlg = true;
                                                }
                                            }
                                        }
                                    }

                                    if (string.IsNullOrEmpty(sigiData.No))
                                    {
                                        throw new Exception();
                                    }

                                    this.setting_sigi_data_list.Add(sigiData);
                                }
                            }

                        }
                        else if (signalType == "SIGO")
                        {
                            // Same attribute rules as SIGA, matched by Allocation_no.
                            foreach (XmlNode childNode in groupsNode.ChildNodes)
                            {
                                SIGOData sigoData = new SIGOData();
                                XmlAttributeCollection attributeChildren = childNode.Attributes;

                                if (attributeChildren != null)
                                {
                                    foreach (XmlAttribute childAttritute in attributeChildren)
                                    {
                                        if (childAttritute.Name == "no")
                                        {
                                            sigoData.No = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "signal")
                                        {
                                            sigoData.Signal = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "caption")
                                        {
                                            sigoData.Caption = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "inversion")
                                        {
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                            {
                                                sigoData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte tempInt;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(childAttritute), out tempInt))
                                                {
                                                    if (tempInt < 0 || tempInt > 1)
                                                    {
                                                        sigoData.Inversion = 0;
                                                        errorFlg = true;
                                                    }
                                                    else
                                                    {
                                                        sigoData.Inversion = tempInt;
                                                    }
                                                }
                                                else
                                                {
                                                    sigoData.Inversion = 0;
                                                    errorFlg = true;
                                                }
                                            }
                                        }
                                    }

                                    if (string.IsNullOrEmpty(sigoData.No))
                                    {
                                        throw new Exception();
                                    }

                                    this.setting_sigo_data_list.Add(sigoData);
                                }
                            }
                        }
                        else if (signalType == "SIGC")
                        {
                            // SIGC entries are matched by Allocation_no both for label text and in
                            // DisplayedDeviceData.
                            foreach (XmlNode childNode in groupsNode.ChildNodes)
                            {
                                SIGCData sigcData = new SIGCData();
                                XmlAttributeCollection attributeChildren = childNode.Attributes;

                                if (attributeChildren != null)
                                {
                                    foreach (XmlAttribute childAttritute in attributeChildren)
                                    {
                                        if (childAttritute.Name == "no")
                                        {
                                            sigcData.No = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "signal")
                                        {
                                            sigcData.Signal = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "caption")
                                        {
                                            sigcData.Caption = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                        else if (childAttritute.Name == "inversion")
                                        {
                                            if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(childAttritute)))
                                            {
                                                sigcData.Inversion = 0;
                                            }
                                            else
                                            {
                                                byte tempInt;
                                                if (byte.TryParse(LanguageXmlSettings.getTranslatedValue(childAttritute), out tempInt))
                                                {
                                                    if (tempInt < 0 || tempInt > 1)
                                                    {
                                                        sigcData.Inversion = 0;
                                                        errorFlg = true;
                                                    }
                                                    else
                                                    {
                                                        sigcData.Inversion = tempInt;
                                                    }
                                                }
                                                else
                                                {
                                                    sigcData.Inversion = 0;
                                                    errorFlg = true;
                                                }
                                            }
                                        }
                                        else if (childAttritute.Name == "condition")
                                        {
                                            // DisplayedDeviceData acts only on RECEIVE or SEND;
                                            // any other text is stored but leaves the control's
                                            // value unchanged.
                                            sigcData.Condition = LanguageXmlSettings.getTranslatedValue(childAttritute);
                                        }
                                    }

                                    // Both no and condition are required; a missing one throws.
                                    if (string.IsNullOrEmpty(sigcData.No) || string.IsNullOrEmpty(sigcData.Condition))
                                    {
                                        throw new Exception();
                                    }

                                    this.setting_sigc_data_list.Add(sigcData);
                                }
                            }
                        }
                    }
                }
            }

            // Recoverable problems produce one message. Parsing has already continued with default
            // values, and the window still opens.
            if (errorFlg)
            {
                MessageBox.Show(SETTING_FILE_ERROR, CONST_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // When both flags are set, the same message is shown twice.
            if (criticalErrorFlg)
            {
                MessageBox.Show(SETTING_FILE_ERROR, CONST_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                // Close is called from inside the try in OnInitialized. Because no exception is
                // thrown, the flag set here makes initialisation stop after this method returns.
                this.settingCriticalError = true;
                this.Close();
            }
        }

        #endregion
        #endregion
    }
}
