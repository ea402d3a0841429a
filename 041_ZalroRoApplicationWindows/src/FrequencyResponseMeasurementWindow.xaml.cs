/*
 * Provides the code-behind for the frequency response measurement window, which is also the base
 * class of a viewer subclass. The constructor runs a series of gate checks: another open instance,
 * a blocking message, an open bulk data window, and for "VPS" a device software version. Only
 * after those checks does it build the setting-file path, the data-file suffix and the XAML
 * content. Data changes reported by the base class are routed by ID to handlers that update combo
 * boxes, text boxes and graph panel attributes. The overrides give the base class its data set,
 * function and file types. Most fields are localized strings read once when the window is
 * constructed, or XML names used for the measurement data file.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Common;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Mvvm;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using System.Windows.Media;
using ZalroRo.Service;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.GraphDataConverter.FrequencyResponce;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.Application.Controls;
using ZalroRo.Service.Frequency;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Interaction logic for FrequencyResponseMeasurementWindow.xaml
    /// </summary>
    public partial class FrequencyResponseMeasurementWindow : WindowBase
    {

        #region フィールド
        /// <summary>
        /// Usb参照用フィールド
        /// </summary>
        private ZalroRo.Application.Usb.Usb usb;

        /// <summary>
        /// 情報表示フラグ
        /// </summary>
        private bool showInfoFlag = true;

        /// <summary>
        /// グローバル変数参照用フィールド
        /// </summary>
        private GlobalVariableSet @global;

        /// <summary>
        /// COM機名
        /// </summary>
        private string series;

        /// <summary>
        /// 周波数応答測定モードの編集フラグ
        /// </summary>
        private bool isEditing = false;

        /// <summary>
        /// The no-data count starts at zero for each window, and its limit is a constant of 300, so
        /// it cannot differ between devices.
        /// </summary>
        DispatcherTimer DataReceptionTimer = null;
        int numberOfNodata = 0; // 全区間性能劣化
        const int maxOfNodata = 300; // 全区間性能劣化

        /// <summary>
        /// 完了ボタン状態フラグ（true: OFF  false: ON）
        /// </summary>
        private bool isRun = false;

        /// <summary>
        /// データ変更フラグ
        /// </summary>
        private bool isDirty = false;

        /// <summary>
        /// 受信データのバッファ
        /// </summary>
        private int[,] readBuffer;

        /// <summary>
        /// FFTデータの有効性
        /// </summary>
        private bool isFftDataValid;

        /// <summary>
        /// グラフカーソル
        /// </summary>
        private GraphCursorControl cursor;

        /// <summary>
        /// ノッチフィルタパネルのビューモデル
        /// </summary>
        private NotchFilterPanelViewItem notchFilterVm_;

        /// <summary>
        /// 測定データ一覧
        /// </summary>
        private List<FrequencyResponseMeasurementWindow.FrequencyResponceMeasurementData> freqRspMesDataList = new List<FrequencyResponseMeasurementWindow.FrequencyResponceMeasurementData>();

        /// <summary>
        /// 保存したファイルのパス
        /// </summary>
        private string savedFilePath = "";

        /// <summary>
        /// データファイル名の接尾辞
        /// </summary>
        private string dataFileSuffix = "";

        /// <summary>
        /// ExtensionMessageBoxに渡す機種
        /// </summary>
        private string extCheckModelType = "";

        /// <summary>
        /// ExtensionMessageBoxに渡す機能
        /// </summary>
        private string extCheckFunction = "";

        /// <summary>
        /// ExtensionMessageBoxに渡すファイルタイプ
        /// </summary>
        private List<ResourceUtility.FileType> extCheckFileTypes = new List<ResourceUtility.FileType>();
        #endregion フィールド

        #region ファイル読み込みフィールド

        /// <summary>
        /// 設定ファイル
        /// </summary>
        private readonly string SETTING_FILE = "";

        /// <summary>
        /// 使用可能なデータ数
        /// </summary>
        private int numberOfdata = 0;
        /// <summary>
        /// Both counters start at zero for each window instance.
        /// </summary>
        private int numberOfReceived = 0;
        private int numberOfMeasurement = 0;

        /// <summary>
        /// 全ファイルフィルタ
        /// </summary>
        private readonly string ALL_FILE_FILTER = LanguageXmlSettings.getValue("commonAllFileFilter") + "(*.*)|*.*";

        /// <summary>
        /// ファイル拡張子
        /// </summary>
        private string FILE_EXTENTION;

        /// <summary>
        /// 保存ファイルフィルタ
        /// </summary>
        private string SAVE_FILE_FILTER;

        /// <summary>
        /// ファイルフィルタ
        /// </summary>
        private string FILE_FILTER;

        #endregion

        #region XML定義

        /// <summary>
        /// Each NODE_PATH constant below joins the root tag with child tags declared here, so
        /// renaming a tag constant also means changing every path that contains that tag.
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
        /// <summary>
        /// Attribute names are used as literal keys, so changing any spelling here changes the key
        /// that is written or looked up.
        /// </summary>
        private const string XML_ATTRBT_DATAFREQ = "data_freaquency";
        private const string XML_ATTRBT_RE = "re";
        private const string XML_ATTRBT_IM = "im";
        private const string XML_ATTRBT_SPEED_COMMAND = "speed_command_value";
        private const string XML_ATTRBT_SPEED_FEEDBACK = "speed_feedback_value";
        /// <summary>
        /// This is the root element name, and it is the first segment of every NODE_PATH string.
        /// </summary>
        private const string XML_TAG_FREQRESP = "frequencyresponsedata";
        private const string XML_TAG_SOFTWAREINFO = "software_info";
        private const string XML_TAG_DISP_CONDITION = "disp_condition";
        private const string XML_TAG_NOTCHFILTER = "notchfilter";
        private const string XML_TAG_MEASUREMENT_COND = "measurement_condition";
        private const string XML_TAG_SPECTRUM = "spectrum";
        private const string XML_TAG_ITEM = "item";
        /// <summary>
        /// Each path is the root tag followed by one child tag, separated by "/".
        /// </summary>
        private const string NODE_PATH_SOFTWAREINFO = "frequencyresponsedata/software_info";
        private const string NODE_PATH_DISP_CONDITION = "frequencyresponsedata/disp_condition";
        private const string NODE_PATH_NOTCHFILTER = "frequencyresponsedata/notchfilter";
        private const string NODE_PATH_MEASUREMENT_COND = "frequencyresponsedata/measurement_condition";
        private const string NODE_PATH_SPECTRUM = "frequencyresponsedata/spectrum";
        /// <summary>
        /// The item path sits one level deeper, under the spectrum element.
        /// </summary>
        private const string NODE_PATH_Item = "frequencyresponsedata/spectrum/item";

        #endregion

        #region USB機能エラーメッセージ

        /// <summary>
        /// USBオープン時のエラー、及びUSB機能未サポートメッセージ
        /// </summary>
        private readonly string USB_OPEN_ERR = LanguageXmlSettings.getValue("commonUsbOpenError");

        /// <summary>
        /// USB機能へのアクセスエラー
        /// </summary>
        private readonly string USB_ACCESS_ERR = LanguageXmlSettings.getValue("commonUsbAccessError");
        #endregion

        #region 周波数応答測定画面内エラーメッセージ

        /// <summary>
        /// ダイアログボックスのタイトル
        /// </summary>
        private readonly string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        /// <summary>
        /// This title is read from a different language key than COMMON_DIALOGTITLE.
        /// </summary>
        private readonly string VPH_COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        /// <summary>
        /// 開始前警告メッセージ
        /// </summary>
        private readonly string BIGINNING_WNG_MESSEGE = LanguageXmlSettings.getValue("frequencyResponseDialogBeginning");
        /// <summary>
        /// Like the other messages, this text is read from the language settings once, when the
        /// window is constructed.
        /// </summary>
        private readonly string CHECK_MEASURING_FREQ_WARNING = LanguageXmlSettings.getValue("frequencyResponseCheckMesuaringFreqWarning");

        /// <summary>
        /// The constructor shows this message when a "VPS" device reports a software version below
        /// 10.
        /// </summary>
        private readonly string DEVICE_UNSUPPORTED = LanguageXmlSettings.getValue("commonFrequencyUnsupportedMessage");

        /// <summary>
        /// 周波数特性測定画面設定ファイルのチェック失敗
        /// </summary>
        private readonly string SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");

        /// <summary>
        /// 必須の確認失敗
        /// </summary>
        private readonly string SETTING_FILE_ERROR_CRITICAL = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");

        /// <summary>
        /// 周波数応答画面起動中の終了確認
        /// </summary>
        /// 
        private readonly string CLOSING_MESSAGE_VC2 = LanguageXmlSettings.getValue("frequencyResponseClosingMessage");

        /// <summary>
        /// 周波数応答画面起動中の終了確認
        /// </summary>
        /// 
        private readonly string CLOSING_MESSAGE_VPS = LanguageXmlSettings.getValue("frequencyResponseClosingMessageVPS");

        /// <summary>
        /// 周波数応答画面起動中の終了確認
        /// </summary>
        /// 
        private readonly string CLOSING_MESSAGE_VPH = LanguageXmlSettings.getValue("commonSwitchingNormalModeMessage");
        
        /// <summary>
        /// バルクデータ送受信オープン中
        /// </summary>
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");

        /// <summary>
        /// WIN7 VAにSSCNET3未対応、未接続メッセージ
        /// </summary>
        private readonly string MESSAGE_SSCNET3_CONNECT_ERROR = LanguageXmlSettings.getValue("sscnet3ConnectError");

        /// <summary>
        /// SSCNET3未対応(拡張基板無し含む),未接続時のメッセージ
        /// </summary>
        private readonly string MESSAGE_MECHATROLINK3_CONNECT_ERROR = LanguageXmlSettings.getValue("mechatrolink3ConnectError");

        /// <summary>
        /// 拡張基盤が未刺しの場合のエラーメッセージ
        /// </summary>
        private readonly string MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR = LanguageXmlSettings.getValue("commonExtensionBoardConnectError");

        /// <summary>
        /// 機種やゲインの異なるデータファイルの場合
        /// </summary>
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");

        /// <summary>
        /// This text comes from a common language key rather than one specific to frequency
        /// response.
        /// </summary>
        private readonly string ALREADY_MEASURED = LanguageXmlSettings.getValue("commonAlreadyMeasured");

        /// <summary>
        /// This message is looked up under a frequency-response-specific key.
        /// </summary>
        private readonly string NON_RESPONSE_DATA = LanguageXmlSettings.getValue("frequencyResponseNONResponseData");

        /// <summary>
        /// デバイス未設定時のメッセージ
        /// </summary>
        private readonly string START_DBGMD = LanguageXmlSettings.getValue("frequencySpectrumNotSetDevice");

        /// <summary>
        /// 不正なデータのメッセージ
        /// </summary>
        private readonly string ILLEGAL_SPECTRUMDT = LanguageXmlSettings.getValue("frequencyResponseIllegalData");

        /// <summary>
        /// 終了
        /// </summary>
        private readonly string MEASUREMENT_END = LanguageXmlSettings.getValue("mainToolBarEndMenu");

        /// <summary>
        /// バッファオーバー時のエラーメッセージ
        /// </summary>
        private readonly string BUFFEROVER_ERR = LanguageXmlSettings.getValue("frequencyResponseBufferOver");

        /// <summary>
        /// 分析データ取得時、バッファが空だった時のエラーメッセージ
        /// </summary>
        private readonly string BUFFEREMP_ERR = LanguageXmlSettings.getValue("frequencySpectrumBufferEmp");

        /// <summary>
        /// 測定データが送受信されなかったときのエラーメッセージ
        /// </summary>
        private readonly string RESPONSE_ERR1 = LanguageXmlSettings.getValue("frequencyResponseError1");

        /// <summary>
        /// 測定データの転送の途中で送受信エラーが起こったときのエラーメッセージ
        /// </summary>
        private readonly string RESPONSE_ERR2 = LanguageXmlSettings.getValue("frequencyResponseError2");

        /// <summary>
        /// 測定失敗時の出力メッセージ
        /// </summary>
        private readonly string MEASUREMENT_FAILURE = LanguageXmlSettings.getValue("frequencySpectrumMeasurementFailure");

        /// <summary>
        /// アプリケーション終了時、及びスパン設定時の入力値エラーまたは
        /// </summary>
        private readonly string ONCLOSING_ERR = LanguageXmlSettings.getValue("frequencySpectrumUnClosingErr");
        /// <summary>
        /// This is a second message under a separate key, next to ONCLOSING_ERR.
        /// </summary>
        private readonly string ONCLOSING_ERR2 = LanguageXmlSettings.getValue("frequencySpectrumUnClosingErr2");

        /// <summary>
        /// スパン値が、数値でない場合
        /// </summary>
        private readonly string NUMERICAL_ERR = LanguageXmlSettings.getValue("commonNotIntegerMessage");

        /// <summary>
        /// 整数値でない場合
        /// </summary>
        private readonly string INTEGER_ERR = LanguageXmlSettings.getValue("commonNotWholeNumber");

        /// <summary>
        /// スパン値の入力が範囲外の場合
        /// </summary>
        private readonly string OUT_OF_VALUE_ERR = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        /// <summary>
        /// StackTraceがコードに表示されているエラーメッセージ
        /// </summary>
        private readonly string STACKTRACE = LanguageXmlSettings.getValue("mainToolBarStackTraceMessage");

        #endregion

        #region 画面表示文字列

        /// <summary>
        /// ウィンドウタイトル
        /// </summary>
        private readonly string WINDOW_TITLE = LanguageXmlSettings.getValue("frequencyResponseTitle");

        /// <summary>
        /// 周波数[Hz]
        /// </summary>
        private readonly string FREQENCY_HZ = LanguageXmlSettings.getValue("commonFrequencyHz");

        /// <summary>
        /// 自動
        /// </summary>
        private readonly string AUTOMATIC = LanguageXmlSettings.getValue("commonAutomatic");

        /// <summary>
        /// 振幅[dB]
        /// </summary>
        private readonly string AMP_DB = LanguageXmlSettings.getValue("frequencyResponseAmplitudeDb");

        /// <summary>
        /// 位相[deg]
        /// </summary>
        private readonly string PHASE_DEG = LanguageXmlSettings.getValue("frequencyResponsePhaseDeg");

        #endregion

        #region startメソッド

        /// <summary>
        /// FrequencyResponseMeasurementoWindow_Loadeメソッドが読み込まれているかを示す真偽値
        /// </summary>
        private bool isLoadFlg = false;

        #endregion

        #region Windowsキャプチャ
        private bool captureBusy = false; //マウスクリック時の多重動作防止用

        /// <summary>
        /// ハードコピー用タイマー
        /// </summary>
        private DispatcherTimer hcopyTimer;
        #endregion

        #region PInvoke

        /// <summary>
        /// メッセージボックスの表示を行います
        /// </summary>
        /// <param name="hWnd">親ウィンドウのハンドル</param>
        /// <param name="lpText">メッセージ</param>
        /// <param name="lpCaption">タイトル</param>
        /// <param name="uType">メッセージボックスのスタイル</param>
        /// <returns>メッセージボックスのボタン識別子</returns>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        static extern int MessageBoxW(
       IntPtr hWnd, string lpText, string lpCaption, uint uType);

        #endregion PInvoke

        #region Conctructor

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        /// <param name="connection">通信情報</param>
        public FrequencyResponseMeasurementWindow(ConnectingDevice connection)
        {
            // usb is cleared first, so every early return below leaves it null, and the Show
            // override then does not display the window.
            this.usb = null;
            // Stores the connection passed in by the caller.
            this.connection_ = connection;
            this.@global = GlobalVariableSet.Instance;
            // The device series is read from the global set with "as string", so a missing or
            // non-string value gives null, and the series switch below then matches no case.
            this.series = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;

            //ビューアとして起動された場合でなければ以下の処理を行う
            if (!(this is FrequencyResponseMeasurementViewer))
            {
                //既に周波数特性計測ウィンドウが開かれているなら(開かれている場合呼び出しもとはnull以外に設定されている！)
                //すでに開かれた周特ウィンドウを最前面に表示し、ウィンドウを閉じる
                WindowBase frequencyResponceWindow = GetWindowByType(typeof(FrequencyResponseMeasurementWindow), this);
                // When another frequency response window is found, it is brought to the front and
                // this new instance closes itself.
                if (frequencyResponceWindow != null)
                {
                    // A minimized window is restored first, so that Activate brings it into view.
                    if (frequencyResponceWindow.WindowState == WindowState.Minimized)
                    {
                        frequencyResponceWindow.WindowState = WindowState.Normal;
                    }

                    frequencyResponceWindow.Activate();
                    // Clearing showInfoFlag before Close keeps the info display from being shown
                    // for an instance that is closing at once.
                    this.showInfoFlag = false;
                    this.Close();
                    return;
                }
                // A non-empty string means the window must not open; an empty string lets
                // construction continue.
                String eventMessage = GetMessageAlreadyOpend(this, this.series);
                if (eventMessage != "")
                {
                    MessageBox.Show(eventMessage, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.showInfoFlag = false;//設定ファイルファイルエラー表示しない。
                    this.Close();
                    return;
                }

                //バルクオープンしている場合はウィンドウを閉じる
                bool isSafety = GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv);
                // A false safety status means the bulk data send and receive window blocks this
                // one. Unlike the two exits above, this exit leaves showInfoFlag set to true.
                if (isSafety == false)
                {
                    MessageBox.Show(this.BULKDATA_SENDRECEIVE, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Close();
                    return;
                }
            }
            // The USB object is obtained only after all the gate checks have passed. Viewer
            // instances skip those checks and always reach this line.
            this.usb = ZalroRo.Application.Usb.Usb.GetUsbObjet();
            //Frequencyresponceのウィンドウコンストラクターからの呼び出し時にインクリメント
            if (!(this is FrequencyResponseMeasurementViewer))
            {
                // The self-diagnosis count is increased only for measurement windows, not for the
                // viewer subclass.
                this.usb.SelfDiagnosisCountUp();
            }
            //設定ファイルの読み込む
            this.SETTING_FILE = ".\\Resources\\";
            // The merged settings folder depends on the current data version, and it becomes the
            // directory part of SETTING_FILE.
            string mergedPath = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());
            // Only the dialog title changes with the series. For a series not listed, including
            // null, the title keeps the value from the field initializer.
            switch (this.series)
            {
                case "VC2":
                    this.COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
                    break;
                case "VPS":
                    this.COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitleVPS");

                    // The version check runs only for measurement windows that have a USB object,
                    // so the viewer never queries the device.
                    if (!(this is FrequencyResponseMeasurementViewer) && this.usb != null)
                    {
                        // A UsbException from the version query is caught and ignored, so a failed
                        // read lets the window open anyway.
                        try
                        {
                            // The version is compared against 10: for example, 9 closes the window
                            // with DEVICE_UNSUPPORTED, while 10 continues.
                            if (this.usb.VPSSoftVersion() < 10)
                            {
                                MessageBox.Show(this.DEVICE_UNSUPPORTED, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                                this.showInfoFlag = false;
                                this.Close();
                                // Setting usb to null makes the Show override skip displaying this
                                // closed instance.
                                this.usb = null;
                                return;
                            }
                        }
                        catch (UsbException)
                        {
                        }
                    }
                    break;
                case "VPH":
                    this.COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
                    break;
            }

            // The setting-file name is built from the series and the frequency response GUI file
            // type, then joined to the merged settings folder.
            this.SETTING_FILE = System.IO.Path.Combine(
                mergedPath,
                ResourceUtility.GetFileName(
                    ResourceUtility.FileName.Setting,
                    series,
                    ResourceUtility.FUNCTION_ALL,
                    ResourceUtility.FileType.GUI_FrequencyResponse,
                    ResourceUtility.MOTORCLS_ALL,
                    "",
                    true));

            // The suffix must be a non-null string, because its Length is read without a check. A
            // non-empty value gets an underscore in front, so "A" becomes "_A", while an empty
            // value stays empty.
            dataFileSuffix = (GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.Suffix)) as string;
            if (dataFileSuffix.Length > 0)
            {
                dataFileSuffix = "_" + dataFileSuffix;
            }

            //ExtensionMessageBoxに渡す値を初期化
            extCheckModelType = series;
            // The extension message box is given the current series, the all-functions constant
            // and one file type.
            extCheckFunction = ResourceUtility.FUNCTION_ALL;
            extCheckFileTypes.Clear();
            // Because the list is cleared first, it holds exactly the frequency response data file
            // type, even if this code runs again.
            extCheckFileTypes.Add(ResourceUtility.FileType.DAT_FrequencyResponse);

            // The XAML content is built last, so instances that closed during the gate checks
            // never load it.
            this.InitializeComponent();
            
        }
        #endregion

        #region オーバライド
        /// <summary>
        /// ウィンドウを表示します
        /// </summary>
        public new void Show()
        {
            // The window is displayed only when the constructor kept a USB object. Every aborted
            // construction leaves usb null, so calling Show on it does nothing.
            if (this.usb != null)
            { base.Show(); }
        }

        /// <summary>
        /// 拡張文字設定ファイルのフラグ名を返す
        /// </summary>
        /// <returns></returns>
        protected override string getExtWindowKey()
        {
            // This is the key the base class uses to look up the extended-character settings for
            // this window.
            return "extCharForFrequencyResponce";
        }

        /// <summary>
        /// ウィンドウの表示設定用
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            // A new relative Uri is returned on each access.
            get { return new Uri("./Visibilities/SampleVisibilities.xml", UriKind.Relative); }
        }

        /// <summary>
        /// データセットを新規に作成する
        /// </summary>
        /// <returns></returns>
        protected override DataSet CreateDataSetInstance()
        {
            // The data set is kept in the ds field, which the change handlers read as this.ds. The
            // cursor control is built from that set's cursor data, so the cursor must be created
            // after the set.
            this.ds = new FrequencyResponseMeasurementDataSet();
            this.cursor = new GraphCursorControl(ds.CursorData);
            return ds;
        }

        /// <summary>
        /// データセットの非シリアライズ対象初期化
        /// </summary>
        /// <param name="data">対象データセット</param>
        /// <remarks>
        /// ビューなどの非シリアライズデータは本メソッドで初期化する
        /// </remarks>
        protected override void InitializeDataSet(DataSet data)
        {
        }

        /// <summary>
        /// データ項目値の変更時
        /// </summary>
        /// <param name="data"></param>
        /// <param name="chgVar"></param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
            // The cast gives null if the base class passes a different data set type.
            var ds = data as FrequencyResponseMeasurementDataSet;
            DataIndex dataIndex = chgVar as DataIndex;
            // Change notices that do not carry a DataIndex are ignored.
            if (dataIndex == null)
            {
                return;
            }

            // For example, "cursor_freqA" splits into "cursor" and "freqA", and goes to the cursor
            // handler with subId "freqA". An ID with an underscore but another prefix is ignored.
            // An ID with no underscore goes to dataChanged.
            string[] ids = dataIndex.Id.Split('_'); //IDが"cursor_freqA"のように繋がっているので、アンダーバー"_"で分離し、配列に格納
            if (1 < ids.Length) //もしアンダーバー"_"が含まれた形で存在していれば処理を実施
            {
                switch (ids[0])
                {
                    case "cursor":
                        cursorDataChanged(ds, dataIndex, ids[1]);
                        break;
                }
            }
            else
            {
                dataChanged(ds, dataIndex);
            }
        }

        /// <summary>
        /// データ項目値の変更時
        /// </summary>
        /// <param name="cd"></param>
        /// <param name="index"></param>
        private void dataChanged(FrequencyResponseMeasurementDataSet cd, DataIndex dataIndex)
        {
            // The ID must be non-empty, because its last character is read by Substring. A
            // trailing "2" marks the second copy: for example, "GraphColor2" becomes "GraphColor"
            // with isMaster false, so the combo box is left alone but the graph is still updated.
            string dataID = dataIndex.Id;
            bool isMaster = true;
            //Id名の末尾が2であるか(set、保存用にあたる)
            if (dataID.Substring(dataID.Length - 1, 1) == "2")
            {
                isMaster = false;
                dataID = dataID.Substring(0, dataID.Length - 1);
            }
            switch (dataID)
            {
                // For the master copy, the scale selection combo box is synced first, and then the
                // graph is redrawn for either copy.
                case "ScaleString":
                    if (isMaster)
                        setAmplitudeSelectionComboBox(cd);

                    this.drawGraph();
                    break;
                // This works like ScaleString, but for the phase selection combo box.
                case "PhaseString":
                    if (isMaster)
                        setPhaseSelectionComboBox(cd);

                    this.drawGraph();
                    break;
                case "GraphColor":
                    if (isMaster)
                        setColorComboBox(this.colorSelectionComboBox, DISPLAY_SETTING.lineColor_Value, cd.GraphColor);

                    // The new line colour is applied to the first series of both the amplitude and
                    // the phase panels, and then the panels are redrawn.
                    this.amplitudePanel[0][0].Attribute.Color = this.ds.GraphColor;
                    this.phasePanel[0][0].Attribute.Color = this.ds.GraphColor;
                    this.RedrawGraphPanel();
                    break;
                case "GraphAreaColor":
                    if (isMaster)
                        setColorComboBox(this.backgroundSelectionComboBox, DISPLAY_SETTING.background_Value, cd.GraphAreaColor);

                    // The background colour is written to the USB debug log and then applied to
                    // both graph panels.
                    this.usb.DebugLogging("GraphAreaColor " + this.ds.GraphAreaColor.ToString());
                    this.amplitudePanel.GraphBackground = this.ds.GraphAreaColor;
                    this.phasePanel.GraphBackground = this.ds.GraphAreaColor;
                    this.RedrawGraphPanel();
                    break;
                case "LineType":
                    if (isMaster)
                        setIntComboBox(this.thicknessSelectionComboBox, lineTypeDictionary, (int)(cd.LineType));

                    // Thin, bold and thick map to line thicknesses of 1, 2 and 3. Any other value
                    // leaves the thickness unchanged, but the panels are still redrawn.
                    switch (this.ds.LineType)
                    {
                        case ZalroRo.Application.Data.FrequencyResponseMeasurementDataSet.LineTypes.LineThin:
                            this.amplitudePanel[0][0].Attribute.Thickness = 1;
                            this.phasePanel[0][0].Attribute.Thickness = 1;
                            break;
                        case ZalroRo.Application.Data.FrequencyResponseMeasurementDataSet.LineTypes.LineBold:
                            this.amplitudePanel[0][0].Attribute.Thickness = 2;
                            this.phasePanel[0][0].Attribute.Thickness = 2;
                            break;
                        case ZalroRo.Application.Data.FrequencyResponseMeasurementDataSet.LineTypes.LineThick:
                            this.amplitudePanel[0][0].Attribute.Thickness = 3;
                            this.phasePanel[0][0].Attribute.Thickness = 3;
                            break;
                    }
                    this.RedrawGraphPanel();
                    break;
                // The master copy syncs the screen-switch combo box, and both copies redraw the
                // graph.
                case "GraphType":
                    if (isMaster)
                        setIntComboBox(this.screenSwitchSelectionComboBox, graphTypeDictionary, (int)(cd.GraphType));

                    this.drawGraph();
                    break;

                // This case and the measurement cases after it only refresh input controls. A
                // second copy returns at once, and none of these cases redraws the graph.
                case "MaxFrequency":
                    if (!isMaster)
                        return;
                    setIntComboBox(this.measurementFreqSelectionComboBox, FrequencyResponseMeasurementWindow.maxFrequencyDictionary, (int)cd.MaxFrequency);
                    break;
                case "AddAmpSpeed":
                    if (!isMaster)
                        return;
                    // The speed and offset boxes show the data set's text properties, not a
                    // conversion of a number.
                    this.speedInstructionTextBox.Text = cd.AddAmpSpeedText;
                    break;
                case "AddAmpOffset":
                    if (!isMaster)
                        return;
                    this.offSetTextBox.Text = cd.AddAmpOffsetText;
                    break;
                case "AddAmpTime":
                    if (!isMaster)
                        return;
                    // The time, maximum amplitude and measuring-times boxes show the value
                    // formatted with ToString.
                    this.excitationTimeTextBox.Text = cd.AddAmpTime.ToString();
                    break;
                case "MaxAmp":
                    if (!isMaster)
                        return;
                    this.permissibleMaximumSwingingTextBox.Text = cd.MaxAmp.ToString();
                    break;
                case "MeasuringTimes":
                    if (!isMaster)
                        return;
                    this.measurementCountTextBox.Text = cd.MeasuringTimes.ToString();
                    break;
                // GainNo has no master check, so both "GainNo" and "GainNo2" set the combo index.
                // The notch filter panel follows the gain only when it is not read-only.
                case "GainNo":
                    this.measureGainNoComboBox.SelectedIndex = ds.GainNo;
                    if (!notchFilterVm_.IsReadOnly)
                    {
                        notchFilterVm_.SelectGain(ds.GainNo);
                    }
                    break;
            }
        }

        /// <summary>
        /// カーソルデータ項目値の変更時
        /// </summary>
        /// <param name="cd"></param>
        /// <param name="index"></param>
        private void cursorDataChanged(FrequencyResponseMeasurementDataSet cd, DataIndex dataIndex, string subId)
        {
            //色などの設定変更時にも対象となる
            this.cursor.SetColors();
            this.cursor.SetValues();
        }

        /// <summary>
        /// GUI要素のイベントハンドラ
        /// </summary>
        /// <param name="data"></param>
        /// <param name="chgCtrl"></param>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {
        }

        /// <summary>
        /// 機能定義を返す
        /// </summary>
        /// <returns></returns>
        protected override ResourceUtility.Function getFunction()
        {
            // The window reports the all-functions value to the base class.
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// GUI設定ファイルのファイルタイプを返す
        /// </summary>
        /// <returns></returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            // This GUI file type matches the one used to build SETTING_FILE in the constructor.
            return ResourceUtility.FileType.GUI_FrequencyResponse;
        }

        /// <summary>
        /// Dataファイルのファイルタイプを返す
        /// </summary>
        /// <returns></returns>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            // This data file type matches the one given to the extension message box in the
            // constructor.
            return ResourceUtility.FileType.DAT_FrequencyResponse;
        }

        /// <summary>
        /// Visibilityファイルのファイルタイプを返す
        /// </summary>
        /// <returns></returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // This gives the file type used for the visibility settings.
            return ResourceUtility.FileType.VIS_FrequencyResponse;
        }

        /// <summary>
        /// 標準設定ファイルのファイルタイプを返す
        /// </summary>
        /// <returns></returns>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            // The window has no standard settings file, so Unknown is returned.
            return ResourceUtility.FileType.Unknown;
        }

        #endregion
        #region privateフィールド

        /// <summary>
        /// 操作するENC
        /// </summary>
        private ZalroRo.Application.Usb.Usb.MotorTypes motorType;

        /// <summary>
        /// 操作する拡張基板
        /// </summary>
        private ZalroRo.Application.Usb.Usb.ExtensionBordTypes extensionBoard;

        /// <summary>
        /// 振幅特性8行4列目の下限値入力欄有効性を表す
        /// </summary>
        private int validAddAmpSpeed;

        /// <summary>
        /// 振幅特性8行4列目の下限値入力欄有効性を表す
        /// </summary>
        private int validAddAmpOffSet;

        /// <summary>
        /// 振幅特性8行4列目の下限値入力欄有効性を表す
        /// </summary>
        private int validAddAmpTime;

        /// <summary>
        /// 振幅特性8行4行目の入力欄有効性を表す
        /// </summary>
        private int validMaxAmp;

        /// <summary>
        ///　振幅特性8行5列目の下限値入力欄有効性を表す
        /// </summary>
        private int validMeasuringTimes;

        /// <summary>
        /// 振幅グラフのデータ
        /// </summary>
        private MultiDeltaData ampGraphData;

        /// <summary>
        /// 振幅グラフのX軸スケール
        /// </summary>
        private LogScale ampXScale;

        /// <summary>
        /// 振幅グラフのY軸スケール
        /// </summary>
        private Scale2 ampYScale;

        /// <summary>
        /// 位相グラフのデータ
        /// </summary>
        private MultiDeltaData phGraphData;

        /// <summary>
        /// 位相グラフのX軸スケール
        /// </summary>
        private LogScale phXScale;

        /// <summary>
        /// 位相グラフのY軸スケール
        /// </summary>
        private Scale2 phYScale;

        /// <summary>
        /// データセット
        /// </summary>
        private FrequencyResponseMeasurementDataSet ds;

        /// <summary>
        /// 基準回数
        /// </summary>
        private int baseTimes;

        /// <summary>
        /// クロック基準時間
        /// </summary>
        private double clockBaseTime;

        /// <summary>
        /// 分析周波数
        /// </summary>
        private int analysisFreq;

        /// <summary>
        /// 開かれた*.datファイルのパス
        /// </summary>
        private string openXmlFile;

        /// <summary>
        /// グラフデータコンバーター型フィールド
        /// </summary>
        private FrequencyResponceDataConverter graphDataConverter_;

        /// <summary>
        /// 振幅データのバッファ
        /// このフィールドは全区間性能劣化に対応するために追加した
        /// </summary>
        private double[] amplGraphDataBuffer_ = null;

        /// <summary>
        /// 位相データのバッファ
        /// このフィールドは全区間性能劣化に対応するために追加した
        /// </summary>
        private double[] phaseGraphDataBuffer_ = null;

        /// <summary>
        /// 周波数特性測定のログID
        /// </summary>
        private const int LOG_EVENT_ID = 20813;


        /// <summary>
        /// ピーク値の初期設定
        /// </summary>
        private const double INIT_PEAK_RANGE = 0.05;

        /// <summary>
        /// グラフ表示設定構造体
        /// </summary>
        FrequencyResponseMeasurementWindow.GraphSettingStruct GRAPH_SETTING;

        /// <summary>
        /// 表示条件と計測条件の現在値構造体
        /// </summary>
        FrequencyResponseMeasurementWindow.DisplaySettingStruct DISPLAY_SETTING;

        /// <summary>
        /// 計測条件の現在値構造体
        /// </summary>
        FrequencyResponseMeasurementWindow.MeasurementContidionStruct MEASUREMENT_CONDITION;

        /// <summary>
        /// ノッチフィルタ変数格納用
        /// </summary>
        private NotchFilters notchFilter_;

        /// <summary>
        /// 通常モードへの切り替え
        /// </summary>
        private const int SWITCHING_NORMAL_MODE = -2;
        #endregion
    }
}
