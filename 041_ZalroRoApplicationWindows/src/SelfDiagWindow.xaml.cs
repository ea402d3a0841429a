/*
 * Runs a device self-diagnosis session over USB from a WPF window. The constructor picks an XML
 * settings file by device series, and initialization reads it into colour settings and lists of
 * diagnosis items. Those lists fill a combo box, and each selection copies one item into
 * SELF_STRUCT and builds a bit, number, candidate or button view for it. The start/stop button
 * writes start and end values to the item's input device. While a session runs, a DispatcherTimer
 * polls the output and reference devices to update the status text and the view. Closing the
 * window can switch the device back to normal mode and restart it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Data;
using ZalroRo.Common.Windows;
using ZalroRo.Application.Data;
using System.Windows.Threading;
using System.Xml;
using System.IO;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Service;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Windows.ViewModel;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// SelfDiagWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SelfDiagWindow : WindowBase
    {
        #region メンバ変数
        // グローバル変数
        private GlobalVariableSet global = GlobalVariableSet.Instance;

        // 実時間 100ｍｍｓ
        private TimeSpan timeSpan100mm = new TimeSpan(0, 0, 0, 0, 80);
        // 実時間 1000ｍｍｓ
        private TimeSpan timeSpan1000mm = new TimeSpan(0, 0, 0, 0, 992);

        // Usbクラス
        private ZalroRo.Application.Usb.Usb usb;
        // タイマー
        private DispatcherTimer timer;

        // XMLファイル
        private XmlDocument xml;
        // ナビへの読み込みパスと記述
        private XmlNodeList switch_data_nodeList;
        // 自己診断テーブル
        private XmlNodeList meker_self_nodeList;
        // 自己診断テーブル
        private XmlNodeList self_nodeList;
        // 自己診断モード終了テーブル
        private XmlNodeList self_stop_nodeList;

        // 文言候補リスト
        private List<SelfDialogItem> setting_self_item_list;
        // 文言候補リスト
        private List<SelfDialogItem> setting_meker_self_item_list;
        // 自己診断停止候補リスト
        private List<SelfDialogItem> setting_self_stop_item_list;

        // 外部スイッチボックスデバイスコード
        private string setting_switch_device_no;
        // 外部スイッチボックス接続デバイスに書き込む値
        private int setting_switch_device_value;
        // 警告文言背景色
        private int[] setting_back_color;
        // 警告文言色
        private int[] setting_text_color;
        // メーカー用背景色
        private int[] setting_maker_back_color;
        // メーカー用文言色
        private int[] setting_maker_text_color;

        /// <summary>
        /// Event id passed to Logger.ErrorException when a device restart fails during closing or
        /// forced quit.
        /// </summary>
        private const int LOG_EVENT_ID = 20840;

        // 自己診断(bit表示用)
        private SelfDiagBit selfDiagBit;
        // 自己診断(数値表示)
        private SelfDiagNumber selfDiagNumber;
        /// <summary>
        /// Candidate-text view. It is created in diagItemList_SelectionChanged when show_type is
        /// "candidate", and only VC2 result display writes into it.
        /// </summary>
        private SelfDiagText selfDiagText;
        /// <summary>
        /// Button panel used when display_attribute has the OUTPUT_SIGNAL bit. It stays assigned
        /// after another item is selected, which is why the stop path and result display test it
        /// for null rather than checking the show type alone.
        /// </summary>
        private SelfDiagDoutUserControl selfDiagDout;
        /// <summary>
        /// Button panel used when display_attribute has the FORCE_INCHING bit but not
        /// OUTPUT_SIGNAL. Its checked state is written to the reference device by
        /// Dsel_CheckChanged.
        /// </summary>
        private SelfDiagDselUserControl selfDiagDsel;


        // スタートの定義
        const int INPUT_SIGNAL = 1;
        /// <summary>
        /// These start values are tested against display_attribute as bit masks. OUTPUT_SIGNAL (bit
        /// 1) selects the DOUT panel and FORCE_INCHING (bit 2) the DSEL panel.
        /// DATA_IMMEDIATE_TEENIE ORed with OUTPUT_SIGNAL gives mask 3, so the timer divides the
        /// reference value by 16 only when both low bits are set.
        /// </summary>
        const int OUTPUT_SIGNAL = 2;
        const int DATA_IMMEDIATE_TEENIE = 3;
        const int FORCE_INCHING = 4;
        const int DATA_IMMEDIATE = 5;
        // 0x40=表示なしの定義
        const int NO_DATA = 64;
        // 0x80=警告メッセージありの定義
        const int WARNNING_MESSAGE = 128;
        // 0x100=コード入力の定義
        const int MUST_INPUT_CODE = 256;
        // 0x200=EEPROM書き込みの定義
        const int EEPROM_WRITE = 512;
        // 0x400=キャンセルできないの定義
        const int CANT_INTERRUPTION = 1024;

        // 開始入力信号値 0：未実行
        const int UNEXCECUTE = 0;
        // 開始入力信号値 1：初期化中
        const int RUNNING = 1;
        // 開始入力信号値 2：初期化完了
        const int COMPLETE = 2;
        // 開始入力信号値 3：故障
        const int ERROR = 3;

        // 自己診断画面が開いているか。
        private bool isOpened;

        // メーカーモードフラグ
        private bool isMakerMode;

        // 自己診断入力信号
        int selfRes;

        // 参照デバイス有りフラグ
        private bool is_Exsit_ref_device;

        /// <summary>
        /// Set in the constructor only for the series strings "VC2", "VPS" and "VPH". Any other
        /// string leaves the enum default. The value selects the settings file name, the warning
        /// text, whether maker mode and the switch-box start are used, and how results are
        /// displayed.
        /// </summary>
        private ResourceUtility.ModelType modelType;

        // メーカーパスコード/コード
        private DesignatedCodeWindow designatedCodeWindow;

        // EEPROM書込み
        private EEPWriteWindow eepWriteWindow;

        // コンボボックスで選ばれた番号を保持するためのグローバル変数
        private int select_commbo_index;

        // 強制終了フラグ
        private bool forceQuitFlg;

        //--------------------------------------
        // 選択された自己診断対象を定義
        SelfDaigStruct SELF_STRUCT;

        /// <summary>
        /// Native message box used for USB errors from the start path and the timer. It is called
        /// with a zero owner handle and the Win32 flags MB_ICONHAND | MB_TASKMODAL.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxW(IntPtr hWnd, string lpText, string lpCaption, uint uType);

        // 自己診断対象項目を定義
        struct SelfDaigStruct
        {
            // 対象診断項番
            public string item_diagnosis_no;
            // 診断対象実行コード
            public int password_code;
            // 診断対象実行コード(ID58自己診断実行メーカパスコードが取れないため、設定ファイルから取得した文字列を使う)
            public string setting_password_code;
            // inputDevタイプ
            public Usb.Usb.DeviceTypes inputDevType;
            // 入力デバイスサイズ
            public string input_device_size;
            // 入力デバイス番号
            public int inputDevNo;
            // 自己診断開始開始値
            public int start_no;
            // 自己診断開始終了値
            public int end_no;
            // 自己診断項目名
            public string label;
            // 入力信号デバイスタイプ
            public Usb.Usb.DeviceTypes refDevType;
            // 入力信号デバイス番号
            public int refDevNo;
            // 入力信号デバイスサイズ
            public string refDevSize;
            // 個バイス値デバイスタイプ
            public Usb.Usb.DeviceTypes outputDevType;
            // デバイス値デバイス番号
            public int outputDevNo;
            // デバイス値デバイスサイズ
            public string outputDevSize;
            // デバイス値表示形式
            public string showType;
            // デバイス値表示単位
            public string unit;
            // デバイス値精度
            public double precision;
            // 自己診断表題
            public string caption;
            // 押しボタン取る値された時の項目名
            public List<string> buttonNameCandidate;
            // 押しボタン出力時書き込んだデバイス値
            public int[] buttonSignalNo;
            // 自己診断文言候補
            public List<string> textCandidate;
            // 表示属性
            public int display_attribute;
            // 自己診断停止識別番号
            public string stop_self_diagnosis_no;
            // 警告を表示するやどうか。
            public bool is_warning;
            // パスコードが要求されたどうか。
            public bool is_inputcode;
            // 警告を表示するやどうか。
            public bool is_eepromMsg;

        }
        #endregion

        #region SelfDiagWindow 読み込みと処理
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// 自己診断開始時に行う。
        /// </summary>
        public SelfDiagWindow(ConnectingDevice connection)
        {
            // Kept for DeviceConnectService.Restart when the window closes or is force-quit.
            connection_ = connection;

            // Falls back to "VPH" unless the global store holds a DeviceSeries value whose type is
            // string.
            string kisysyName = "VPH";
            if (@global.Contains(GlobalVariableSet.GlobalKeys.DeviceSeries)
                && @global.GetValueType(GlobalVariableSet.GlobalKeys.DeviceSeries) == typeof(string))
                kisysyName = @global.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;
            // The three checks are independent ifs rather than else-ifs. An unmatched series
            // string leaves modelType at its default but still reaches the file selection below.
            if (kisysyName == "VC2")
                modelType = ResourceUtility.ModelType.VC2;
            if (kisysyName == "VPS")
                modelType = ResourceUtility.ModelType.VPS;
            if (kisysyName == "VPH")
                modelType = ResourceUtility.ModelType.VPH;

            // usb stays null on every early-close path below. Show() tests it, so a window
            // rejected here is never displayed.
            usb = null;

            // すでに開いている場合
            WindowBase winBase = GetWindowByType(typeof(SelfDiagWindow), this);
            // Only one self-diagnosis window may exist. The existing one is restored and focused,
            // and this new instance closes itself before touching USB.
            if (winBase != null)
            {
                winBase.WindowState = WindowState.Normal;
                winBase.Activate();
                Close();
                return;
            }

            // スイッチボックス画面が開いているか確認
            string strMessage = GetMessageAlreadyOpend(this, kisysyName);
            // GetMessageAlreadyOpend returns a non-empty message when a conflicting window is open
            // for this series. isOpened is set so Loaded detaches the Closing handler and the exit
            // path makes no USB access.
            if (strMessage != "")
            {
                // メッセージ表示
                MessageBox.Show(strMessage, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                isOpened = true;
                Close();
                return;
            }

            // 接続先の特殊取込み処理を考慮してWindow起動可能か確認
            if (!GlobalVariableSet.IsAllWindowsSafety)
            {
                // 起動エラーメッセージ表示
                MessageBox.Show(BULKDATA_SENDRECEIVE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                // Startup is refused while a bulk send/receive makes windows unsafe to open.
                Close();
                return;
            }

            // The USB object is obtained only after all open checks pass. The count-up here is
            // paired with SelfDiagnosisCountDown in WindowBase_Closed.
            usb = ZalroRo.Application.Usb.Usb.GetUsbObjet();
            usb.SelfDiagnosisCountUp();


            // ver is the relative settings folder for the current data version. The file name
            // inside it depends on the series: VC2 uses the all-function, all-motor name, while
            // VPS and VPH use the auto-function name for the globally stored motor classification.
            string ver = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());

            if (kisysyName == "VC2")
            {
                // V+~標準変換ファイル名
                SETTING_FILE = Path.Combine(ver, ResourceUtility.GetFileName(
                    ResourceUtility.FileName.Setting,
                    kisysyName,
                    ResourceUtility.FUNCTION_ALL,
                    ResourceUtility.FileType.GUI_SelfDiagnosis,
                    ResourceUtility.MOTORCLS_ALL,
                    "",
                    true));
            }
            else if (kisysyName == "VPS")
            {
            // For VPS and VPH the motor classification from the global store becomes part of the
            // settings file name.
            string motor = @global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as String;
                // DS 標準変換ファイル名
            SETTING_FILE = Path.Combine(ver,
                ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting,
                kisysyName,
                ResourceUtility.FUNCTION_AUTO,
                ResourceUtility.FileType.GUI_SelfDiagnosis,
                motor,
                "",
                true));
            }
            else if (kisysyName == "VPH")
            {
                string motor = @global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as String;

                SETTING_FILE = Path.Combine(ver,
                    ResourceUtility.GetFileName(
                    ResourceUtility.FileName.Setting,
                    kisysyName,
                    ResourceUtility.FUNCTION_AUTO,
                    ResourceUtility.FileType.GUI_SelfDiagnosis,
                    motor,
                    "",
                    true));
            }
            else
            {
                // Any other series string gets the wildcard value as its settings path.
                // ReadSettingFile then tries to load it, and its failure is handled by the catch
                // blocks in OnInitialized.
                SETTING_FILE = "*.*";
            }

            // SETTING_FILE must be set before InitializeComponent. WPF raises OnInitialized, which
            // reads the file, during the component initialization this call performs.
            InitializeComponent();
        }

        /// <summary>
        /// 画面ロード完了時発生イベント
        /// 実時間による応答メッセージ表示有無確認
        /// 単体動作確認の応答確認内容を取得するタイマー生成
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント発生状況</param>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer exists only for a window that passed the open checks. Its first interval
            // follows the oscilloscope safety status: false gives 992 ms and true gives 80 ms.
            // timerTick re-evaluates this on every tick.
            if (!this.isOpened)
            {
                // タイマー生成
                this.timer = new DispatcherTimer();
                this.timer.Tick += this.timerTick;

                // 実時間有無確認
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.OscilloscopeWindow))
                { this.timer.Interval = this.timeSpan1000mm; }
                else
                { this.timer.Interval = this.timeSpan100mm; }
            }
            else
            {
                // ExitのイベントでUSBアクセスをしてしまうため
                this.Closing -= this.WindowBase_Closing;
            }

            // Registers the window and receives serialNumber_, which WindowBase_Closed uses to
            // unregister it.
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.SelfDiag, new WindowStatus(this), out serialNumber_);
        }
        #endregion

        #region 標準アクション
        /// <summary>
        /// データクラスの実体を生成する
        /// </summary>
        /// <returns>派生画面のData型である、自己診断データクラスのインスタンス</returns>
        protected override DataSet CreateDataSetInstance()
        {
            // The base class uses this instance as Data. InitSelfDiag and the selection handler
            // cast Data back to SelfDiagDataSet.
            return new SelfDiagDataSet();
        }

        /// <summary>
        /// Copies the switch-device, colour and item-list fields loaded by ReadSettingFile into the
        /// data set. Those fields must therefore be filled before the data set is initialized.
        /// </summary>
        protected override void InitializeDataSet(DataSet data)
        {
            (data as SelfDiagDataSet).Switch_device_no = this.setting_switch_device_no;
            (data as SelfDiagDataSet).Switch_device_value = this.setting_switch_device_value;
            (data as SelfDiagDataSet).DiagWarning_back_color = this.setting_back_color;
            (data as SelfDiagDataSet).DiagWarning_text_color = this.setting_text_color;
            (data as SelfDiagDataSet).DiagWarning_maker_back_color = this.setting_maker_back_color;
            (data as SelfDiagDataSet).DiagWarning_maker_text_color = this.setting_maker_text_color;
            (data as SelfDiagDataSet).SelfDialogItemList = this.setting_self_item_list;
            (data as SelfDiagDataSet).Self_maker_DialogItemList = this.setting_meker_self_item_list;
            (data as SelfDiagDataSet).Self_stop_DialogItemList = this.setting_self_stop_item_list;
        }

        /// <summary>
        /// データの変更が行われた際の動作
        /// </summary>
        /// <param name="data">変更されたデータクラス</param>
        /// <param name="chgVar">変更内容</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
        }

        /// <summary>
        /// 画面内部から行われたデータの変更の際の動作
        /// </summary>
        /// <param name="data">変更されたデータクラス</param>
        /// <param name="chgCtrl">変更が行われたコントロール</param>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {
        }

        /// <summary>
        /// ヘルプファイルの検索キーに使用するキー名。
        /// TrimString.xmlのkeyに対応したvalueを返します
        /// </summary>
        /// <returns>ユーザ定義文言xmlファイル内の記述（value）</returns>
        protected override string getExtWindowKey()
        {
            // Key used to look up this window's help text in the user-defined wording file.
            return "extCharForSelfDiagnosis";
        }

        protected override Uri CtrlVisibilityFile
        {
            // Relative XML file that controls which controls of this window are visible.
            get { return new Uri("./Visibilities/SelfDiagWindowVisibilities.xml", UriKind.Relative); }
        }

        protected override ResourceUtility.Function getFunction()
        {
            // The following overrides identify this window's resource files. Only the GUI and
            // visibility types are defined, and the standard and data types are Unknown.
            return ResourceUtility.Function.ALL;
        }

        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_SelfDiagnosis;
        }

        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }

        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }

        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_SelfDiagnosis;
        }

        /// <summary>
        /// Windowが初期化される時に実行
        /// </summary>
        /// <param name="e">イベント発生状況</param>
        protected override void OnInitialized(EventArgs e)
        {
            // Loading the settings file can throw two kinds of error. An InvalidCastException,
            // raised for malformed numbers or mismatched button lists, shows the control-file
            // error. Any other exception, raised for missing required items, shows the
            // missing-item error. Either way the window closes before base initialization.
            try
            {
                ReadSettingFile();
            }
            catch (InvalidCastException)
            {
                // 設定ファイルの内容異常時
                System.Windows.MessageBox.Show(SETTING_FILE_ERROR, DIALOG_TITLE,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
                return;
            }
            catch (Exception)
            {
                // 設定ファイルの内容不足エラー時
                System.Windows.MessageBox.Show(SETTING_FILE_NOREQUIRED_ERROR, DIALOG_TITLE,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
                return;
            }

            // base.OnInitialized runs after the settings are read, so InitSelfDiag can read the
            // lists and colours from Data.
            base.OnInitialized(e);
            InitSelfDiag();
            // Maker mode can only be toggled on VPS and VPH, because only there is the warning
            // text wired to the Shift+click handler. VC2 just shows its own warning text.
            if (modelType == ResourceUtility.ModelType.VPS || modelType == ResourceUtility.ModelType.VPH)
            {
                diagWarning.MouseLeftButtonDown += new MouseButtonEventHandler(diagWarning_MouseLeftButtonDown);
                diagWarning.Text = RE_POWER_SUPPLY_MSG;
            }
            else
            {
                diagWarning.Text = PE_POWER_SUPPLY_VC2_MSG;
            }

            // 機能制限/DLL更新
            bool is_update_function = false;
            // If the function restriction check fails, the window closes before the safety status
            // is set.
            if (CheckFunctionRestrictionVPH(usb, SELF_TITLE, out is_update_function) == false)
            {
                Close();
                return;
            }

            // A true safety status marks the window as idle. Starting a session sets it false, and
            // the stop path and closing handler set it back to true.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SelfDiagWindow, true);
        }
        #endregion

        #region 自己診断メソッド
        /// <summary>
        /// 自己診断画面の表示メソッド
        /// </summary>
        public new void Show()
        {
            // Only displays the window when the constructor got past all early-close checks and
            // obtained the USB object.
            if (usb != null)

                base.Show();
        }

        /// <summary>
        /// 自己診断メソッド
        /// </summary>
        private void InitSelfDiag()
        {
            // Rebuilds the combo from the normal item list using only items with Is_Show.
            // diagItemList_SelectionChanged applies the same filter in the same order, so a combo
            // index maps directly to an item.
            SelfDiagDataSet data = Data as SelfDiagDataSet;

            // コンボBOXの値の初期化
            diagItemList.Items.Clear();

            // Entries are shown as "diagnosis number:caption", for example "DG30:caption text" for
            // an item numbered DG30.
            foreach (SelfDialogItem self in data.SelfDialogItemList)
            {
                if (self.Is_Show)
                {
                    // Items.Clear above raises SelectionChanged with index -1, which the handler
                    // ignores. Setting SelectedIndex to 0 below raises it again and loads the
                    // first item into SELF_STRUCT.
                    diagItemList.Items.Add(self.Self_diagnosis_no + ":" + self.Caption);
                }
            }

            // 選択値０にする
            diagItemList.SelectedIndex = 0;

            // タイトル
            Title = SELF_TITLE;
            // 背景色
            diagWarning.Background =
                new SolidColorBrush(
                    Color.FromRgb((Byte)data.DiagWarning_back_color[0],
                        (Byte)data.DiagWarning_back_color[1],
                        (Byte)data.DiagWarning_back_color[2]));
            // 文言色
            diagWarning.Foreground =
                new SolidColorBrush(
                    Color.FromRgb((Byte)data.DiagWarning_text_color[0],
                        (Byte)data.DiagWarning_text_color[1],
                        (Byte)data.DiagWarning_text_color[2]));
            // 「実行結果」を表示します。
            diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_0");
            // 「実行」を表示します。
            diagStartStopButton.Content = SELF_DIAGNOSIS_START;
        }

        /// <summary>
        /// 自己診断メソッド(メーカーモード用)
        /// </summary>
        private void InitMakerSelfDialog()
        {
            // Maker-mode counterpart of InitSelfDiag. It fills the combo from the maker list and
            // uses the maker title and colours. It is reached only through Swich_SelfWindow.
            SelfDiagDataSet data = Data as SelfDiagDataSet;
            // コンボBOXの値の初期化
            diagItemList.Items.Clear();

            // On VC2 the maker list stays empty because ReadSettingFile reads the maker table only
            // for VPS and VPH.
            foreach (SelfDialogItem self in data.Self_maker_DialogItemList)
            {
                if (self.Is_Show)
                {
                    // GetColorInt rejects components outside 0..255 and the defaults are within
                    // range, so the Byte casts used for the colours do not truncate.
                    diagItemList.Items.Add(self.Self_diagnosis_no + ":" + self.Caption);
                }
            }

            // 選択値０にする
            diagItemList.SelectedIndex = 0;
            // タイトル
            Title = MAKER_SELF_TITLE;
            // 背景色
            diagWarning.Background =
                new SolidColorBrush(
                    Color.FromRgb((Byte)data.DiagWarning_maker_back_color[0],
                        (Byte)data.DiagWarning_maker_back_color[1],
                        (Byte)data.DiagWarning_maker_back_color[2]));
            // 文言色
            diagWarning.Foreground =
                new SolidColorBrush(
                    Color.FromRgb((Byte)data.DiagWarning_maker_text_color[0],
                        (Byte)data.DiagWarning_maker_text_color[1],
                        (Byte)data.DiagWarning_maker_text_color[2]));
            // 「実行結果」を表示します。
            diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_0");
            // 「実行」を表示します。
            diagStartStopButton.Content = SELF_DIAGNOSIS_START;
        }
        #endregion
        #endregion
        #region SelfDiagWindow イベント
        #region ツールチップ押下切り替えイベント
        /// <summary>
        /// ツールチツップ上の切り替えイベント
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">RouteEventArgs></param>
        void diagWarning_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // 実行中の場合は押下できないように修正
            if (GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.SelfDiagWindow))
            {
                // KeyStates.Down is the 0x01 flag, so the toggle needs either Shift key held while
                // clicking. The safety status check above blocks toggling while a session runs.
                if (((byte)Keyboard.GetKeyStates(Key.LeftShift) & 0x01) > 0
                    || ((byte)Keyboard.GetKeyStates(Key.RightShift) & 0x01) > 0)
                {
                    // The mode flag is changed before the re-initialization. SelectionChanged
                    // reads isMakerMode to choose which list the combo index refers to.
                    Swich_SelfWindow();
                }
            }
        }
        #endregion
        #region 表示警告用メソッド
        /// <summary>
        /// パーソナルモードとメーカーモード切り替え
        /// </summary>
        private void Swich_SelfWindow()
        {
            // Toggles between normal and maker mode. Each branch refills the combo, and the
            // resulting SelectionChanged reloads SELF_STRUCT from the list of the new mode.
            if (!isMakerMode)
            {
                isMakerMode = true;
                this.InitMakerSelfDialog();
            }
            else
            {
                isMakerMode = false;
                this.InitSelfDiag();
            }
        }
        #endregion
        #region 自己診実行/停止ボタンイベント
        /// <summary>
        /// Start and stop share one button. Its Content, compared against the localized start and
        /// end strings, is the only record of whether a session is running.
        /// </summary>
        private void diagStartStopButton_Click(object sender, RoutedEventArgs e)
        {
            diagStartStopButton_Click_SUB();
        }
        private void diagStartStopButton_Click_SUB()
        {
            // Start path. It requires a selected item, passes the function restriction and update
            // checks and the confirmation dialogs, then marks the window busy, writes the start
            // value and starts polling.
            if (diagStartStopButton.Content.Equals(SELF_DIAGNOSIS_START))
            {
                if (this.diagItemList.SelectedItem == null)
                {
                    return;
                }

                // 機能制限
                bool is_update_function = false;
                // A restricted function closes the window. An allowed function that reports no
                // update shows the USB error and leaves the button in its start state.
                if (CheckFunctionRestrictionVPH(usb, SELF_TITLE, out is_update_function) == false)
                {
                    Close();
                    return;
                }
                if (is_update_function == false)
                {
                    ShowUsbErrorMessage(usb, true);
                    // 「実行結果」を表示します。
                    diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_0");
                    return;
                }

                // is_Start_check shows the warning, code entry and EEPROM dialogs that the item's
                // flags ask for. Declining any of them cancels the start.
                if (this.is_Start_check())
                {
                    // The window is marked not safe while a session runs. This blocks the
                    // maker-mode toggle and is restored on stop, on a USB error, or when the
                    // checks are declined.
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SelfDiagWindow, false);

                    diagStartStopButton.Content = SELF_DIAGNOSIS_END;

                    // For items that may not be interrupted, the stop button is disabled.
                    // timerTick re-enables it once the result signal exceeds RUNNING.
                    if ((CANT_INTERRUPTION & SELF_STRUCT.display_attribute) > 0)
                    {
                        this.diagStartStopButton.IsEnabled = false;
                    }
                    // 「実行中」を表示します。
                    diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_1");
                    this.diagItemList.IsEnabled = false;

                    try
                    {
                        // VPS and VPH first enter self-diagnosis mode through the switch-box
                        // device with the configured value. VC2 skips this step.
                        if (this.modelType == ResourceUtility.ModelType.VPS || this.modelType == ResourceUtility.ModelType.VPH)
                        {
                            usb.StartSelfDiagnosisMode(this.setting_switch_device_no, this.setting_switch_device_value);

                        }
                        // 自己診断区分を実行状態にする。
                        WriteData(SELF_STRUCT.input_device_size, SELF_STRUCT.inputDevType, SELF_STRUCT.inputDevNo, 0);
                        // The input device is reset to 0 and then set to the item's start_no.
                        // WriteData picks the 32-bit, 16-bit or 8-bit write from
                        // input_device_size.
                        WriteData(SELF_STRUCT.input_device_size, SELF_STRUCT.inputDevType, SELF_STRUCT.inputDevNo, SELF_STRUCT.start_no);
                        // Polling begins only after both writes succeed. A USB failure in either
                        // write restores the idle button, list and status, and sets the safety
                        // status back to true.
                        this.timer.Start();
                    }
                    catch (UsbException)
                    {
                        timer.Stop();
                        // Error icon and task-modal, with no owner window.
                        MessageBoxW(IntPtr.Zero, USB_ERROR, DIALOG_TITLE, 0x00000010 | 0x00002000);
                        this.diagItemList.IsEnabled = true;
                        this.diagStartStopButton.Content = SELF_DIAGNOSIS_START;
                        this.diagStartStopButton.IsEnabled = true;
                        // 「実行結果」を表示します。
                        diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_0");
                        GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SelfDiagWindow, true);
                        return;
                    }
                }
                else
                {
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SelfDiagWindow, true);
                    return;
                }
            }
            else if (diagStartStopButton.Content.Equals(SELF_DIAGNOSIS_END))
            {
                // Stop path. The timer stops first so no tick polls while the end value is
                // written.
                try
                {
                    timer.Stop();
                    // 自己診断区分を終了状態にする。
                    WriteData(SELF_STRUCT.input_device_size, SELF_STRUCT.inputDevType, SELF_STRUCT.inputDevNo, SELF_STRUCT.end_no);

                    // 自己診断狀態官理（５）
                    diagItemList.IsEnabled = true;
                    // ボタンのContent表示
                    if (SELF_STRUCT.showType == "button")
                    {
                        // Button panels are disabled after the stop so their checks can no longer
                        // write to the reference device.
                        if (this.selfDiagDout != null)
                            this.selfDiagDout.IsEnabled = false;
                        if (this.selfDiagDsel != null)
                            this.selfDiagDsel.IsEnabled = false;
                    }
                    // The final status text depends on the warning-message attribute and on the
                    // last result selfRes stored by timerTick.
                    diagStartStopButton.Content = SELF_DIAGNOSIS_START;
                    // 自己診断モード終了テーブルの文言候補を表示する状態だったら
                    if ((SELF_STRUCT.display_attribute & WARNNING_MESSAGE) != 0 && selfRes > RUNNING)
                        diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_0");
                    else if ((SELF_STRUCT.display_attribute & WARNNING_MESSAGE) != 0)
                    {
                        // When a warning message is configured and the last polled result was
                        // RUNNING or lower, the output device is re-read every 50 ms until it
                        // leaves RUNNING (1). This blocks the UI thread while waiting.
                        int refValue = 0;
                        do
                        {
                            refValue = ReadData(SELF_STRUCT.outputDevSize, SELF_STRUCT.outputDevType, SELF_STRUCT.outputDevNo);
                            System.Threading.Thread.Sleep(50);
                        }
                        while (refValue == RUNNING);

                        // Values 0 and 2 show the finished status, and 3 and above index the
                        // candidate list from 3. For example, refValue 4 shows textCandidate[1],
                        // and an index past the list shows the generic "other" status.
                        if (refValue < 3)
                        {
                            diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_2");
                        }
                        else
                        {
                            int candidateCount = refValue - 3;
                            //and判断（５）候補一覧の表示 
                            if (candidateCount < SELF_STRUCT.textCandidate.Count)
                            {
                                diagStatusTextBlock.Text = SELF_STRUCT.textCandidate[candidateCount];
                            }
                            else
                                diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_other");
                        }
                    }
                    else if (selfRes == RUNNING)
                    {
                        // Without a warning message, a result still at RUNNING shows the finished
                        // status and any other result shows the idle status.
                        diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_2");
                    }
                    else
                    {
                        diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_0");
                    }
                }
                catch (UsbException)
                { /* 何もしない */ }
                // A UsbException during stop is swallowed. The safety status is still restored so
                // the window becomes idle and closable.
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SelfDiagWindow, true);
            }
        }

        /// <summary>
        /// 自己診断モード強制停止Method
        /// </summary>
        private void StopSelfDiagnosis()
        {
            // Stops self-diagnosis through the stop table. It looks up the entry whose number
            // matches the current item's stop_self_diagnosis_no, writes that entry's start_no to
            // its input device, and waits for its output device to report completion.
            if (string.IsNullOrEmpty(SELF_STRUCT.stop_self_diagnosis_no))
                return;

            // メーカーパスコードを指定して、自己診断停止テーブルを参照し、該当がしない場合は通常モードに戻る
            foreach (SelfDialogItem self in this.setting_self_stop_item_list)
            {
                // Only the first matching stop entry is used, because the loop breaks after
                // handling it. No match does nothing.
                if (self.Self_diagnosis_no == this.SELF_STRUCT.stop_self_diagnosis_no)
                {
                    Usb.Usb.DeviceTypes inputType = default(Usb.Usb.DeviceTypes);
                    int inputDevNo = 0;
                    Usb.Usb.SplitDeviceCode(self.Input_device_no, out inputType, out inputDevNo);
                    this.WriteData(self.Input_device_size, inputType, inputDevNo, self.Start_no);

                    Usb.Usb.DeviceTypes refType = default(Usb.Usb.DeviceTypes);
                    int refDevNo = 0;
                    Usb.Usb.SplitDeviceCode(self.Output_device_no, out refType, out refDevNo);

                    // The wait loop sleeps one timer interval (80 or 992 ms) between reads and
                    // ends when the output reaches COMPLETE (2) or higher, such as ERROR (3).
                    // There is no upper bound on the number of reads.
                    int time = (int)this.timer.Interval.TotalMilliseconds;
                    int nSignal;
                    do // 終了完了通知を待つ
                    {
                        System.Threading.Thread.Sleep(time);
                        nSignal = this.ReadData(self.Output_device_size, refType, refDevNo);
                    }
                    while (nSignal < COMPLETE);
                    break;
                }
            }
        }

        /// <summary>
        /// 自己診断ボタンを押した検査（３）
        /// </summary>
        /// <returns></returns>
        private bool is_Start_check()
        {
            // Runs three optional gates in a fixed order: motor warning, code entry, then EEPROM
            // write. Each gate runs only if the previous ones passed, so cancelling the warning
            // skips the code and EEPROM dialogs.
            bool ret = true;

            // The confirmation defaults to Cancel, so only an explicit OK continues.
            if (ret && this.SELF_STRUCT.is_warning) // テーブル設定＝”警告を表示するうち
            {
                // パーシャルモードを終了しますか？
                MessageBoxResult proceed = MessageBox.Show(this.MOTER_WARNIG,
                    DIALOG_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);

                if (proceed.Equals(MessageBoxResult.OK))
                { ret = true; }
                else
                { ret = false; }

            }

            // The code dialog receives the numeric password code, which is 0 when the setting was
            // empty or invalid, and the caption. The start proceeds only if OK was pressed and the
            // dialog reports success. Any exception counts as failure.
            if (ret && this.SELF_STRUCT.is_inputcode)
            {
                // コードの入力要領テーブル設定＝”警告を表示するうち
                designatedCodeWindow = new DesignatedCodeWindow(SELF_STRUCT.password_code, SELF_STRUCT.caption);
                try
                {
                    designatedCodeWindow.ShowDialog();
                    if (designatedCodeWindow.IsOKButtonSelect)
                        ret = designatedCodeWindow.isSuccess;
                    else
                        ret = false;
                }
                catch (Exception)
                {
                    ret = false;
                }
            }

            // For EEPROM items, the current reference device value is shown in a dialog. The value
            // chosen there is written back to the same device before the session starts.
            // Cancelling or any exception, including a USB error, cancels the start.
            if (ret && this.SELF_STRUCT.is_eepromMsg)
            {
                // EepromMsgが書いてあるうち（４）
                int write_no = 0;
                try
                {
                    int refdata = ReadData(this.SELF_STRUCT.refDevSize, this.SELF_STRUCT.refDevType, this.SELF_STRUCT.refDevNo);
                    //書き込んでいいかを確認する
                    eepWriteWindow = new EEPWriteWindow(SELF_STRUCT.caption, refdata);
                    eepWriteWindow.ShowDialog();

                    if (eepWriteWindow.IsOKButtonSelect)
                    {
                        write_no = eepWriteWindow.write_no;

                        WriteData(this.SELF_STRUCT.refDevSize, this.SELF_STRUCT.refDevType, this.SELF_STRUCT.refDevNo, write_no);
                        ret = true;

                    }
                    else
                    {
                        ret = false;
                    }
                }
                catch (Exception)
                {
                    ret = false;
                }
            }

            // True means every requested gate passed, or that the item requested none.
            return ret;
        }

        #endregion 自己診断ボタンを押した検査（３）
        #region コンボボックスの選択変更時動作設定メソッド
        /// <summary>
        /// コンボボックスの選択変更時動作設定メソッド
        /// </summary>
        /// <param name="sender">発生元オブジェクト</param>
        /// <param name="e">イベント発生状況</param>
        private void diagItemList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            // Any selection change resets the status to the idle text before the new item is
            // loaded.
            diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_0");

			SelfDiagDataSet data = Data as SelfDiagDataSet;

            // グローバル変数にコンボボックスの番号を入力する。
            select_commbo_index = this.diagItemList.SelectedIndex; 

            // Index=-1で来る時が有る。RSS版の自己診断画面から起動した際に、一度目はindex=0で来て、
            // その後から通常起動すると、最初動作の前の動作である-1で2回ぐらい来た後に 0で来ます。
            // この処理が入っていないと、-1に反応して、this.diagContent.Contentをクリアする事で
            // 以下の処理は０で来た時に適応されずに下記の処理に飛んで行くことがある。
            if (select_commbo_index == -1)
                return;
            //--------------------------
            // 自己診断対象を受け取る、リスト変数
            List<SelfDialogItem> valueList = new List<SelfDialogItem>();

            // The visible items of the current mode are gathered so that the combo index lines up
            // with them. InitSelfDiag and InitMakerSelfDialog fill the combo with the same Is_Show
            // filter.
            if (this.isMakerMode)
            {
                foreach (SelfDialogItem self in data.Self_maker_DialogItemList)
                {
                    if (self.Is_Show)
                    {
                        valueList.Add(self);
                    }
                }
            }
            else
            {
                foreach (SelfDialogItem self in data.SelfDialogItemList)
                {
                    if (self.Is_Show)
                    {
                        valueList.Add(self);
                    }
                }
            }

            // SELF_STRUCT is a struct field, so these assignments overwrite the session
            // description in place. A session started afterwards uses exactly these values until
            // the next selection.
            SELF_STRUCT.item_diagnosis_no = valueList[select_commbo_index].Self_diagnosis_no;
            SELF_STRUCT.setting_password_code = valueList[select_commbo_index].Setting_password_code;
            SELF_STRUCT.password_code = valueList[select_commbo_index].Password_code;
            SELF_STRUCT.input_device_size = valueList[select_commbo_index].Input_device_size;
            SELF_STRUCT.start_no = valueList[select_commbo_index].Start_no;
            SELF_STRUCT.end_no = valueList[select_commbo_index].End_no;
            SELF_STRUCT.label = valueList[select_commbo_index].Label;
            SELF_STRUCT.refDevSize = valueList[select_commbo_index].Ref_device_size;
            SELF_STRUCT.outputDevSize = valueList[select_commbo_index].Output_device_size;
            SELF_STRUCT.showType = valueList[select_commbo_index].Show_type;
            SELF_STRUCT.unit = valueList[select_commbo_index].Unit;
            SELF_STRUCT.precision = valueList[select_commbo_index].Precision;
            SELF_STRUCT.caption = valueList[select_commbo_index].Caption;
            // The raw button-name string is kept locally and split only when a button view is
            // built below.
            String bu = valueList[select_commbo_index].Button_name_candidate;
            SELF_STRUCT.buttonSignalNo = valueList[select_commbo_index].Button_signal_no;
            String list = valueList[select_commbo_index].Candidate;
            // The candidate string is split on '|'. For example, "ok|ng|timeout" gives three
            // entries, used from result value 3 upward in the status text.
            SELF_STRUCT.textCandidate = getCandidateList(list);
            SELF_STRUCT.display_attribute = valueList[select_commbo_index].Display_attribute;
            SELF_STRUCT.stop_self_diagnosis_no = valueList[select_commbo_index].Self_stop_diagnosis_no;
            SELF_STRUCT.is_warning = valueList[select_commbo_index].Is_Warning;
            SELF_STRUCT.is_inputcode = valueList[select_commbo_index].Is_Input_Code;
            SELF_STRUCT.is_eepromMsg = valueList[select_commbo_index].Is_EEPROM;

            // Device codes such as input_device_no are split by Usb.SplitDeviceCode into a device
            // type and a number, which the read and write helpers take separately.
            Usb.Usb.SplitDeviceCode(valueList[select_commbo_index].Input_device_no,
                    out SELF_STRUCT.inputDevType, out SELF_STRUCT.inputDevNo);
            Usb.Usb.SplitDeviceCode(valueList[select_commbo_index].Output_device_no,
                    out SELF_STRUCT.outputDevType, out SELF_STRUCT.outputDevNo);
            // The reference device counts as absent only when its code is exactly an empty string.
            // In that case the ref type and number keep their previous values, and timerTick skips
            // the reference read on VPS and VPH.
            if (valueList[select_commbo_index].Ref_device_no == "")
                this.is_Exsit_ref_device = false;
            else
            {
                this.is_Exsit_ref_device = true;
                Usb.Usb.SplitDeviceCode(valueList[select_commbo_index].Ref_device_no,
                    out SELF_STRUCT.refDevType, out SELF_STRUCT.refDevNo);
            }

            // 初期化
            diagContent.Content = null;
            //---

            //自己診断の間違うに	 
            if (SELF_STRUCT.showType.Equals("bit"))
            {
                // For bit display, setNumber labels the bit boxes from the candidate list before
                // the view is shown.
                selfDiagBit = new SelfDiagBit();
                setNumber(list);
                diagContent.Content = selfDiagBit;
            }
            else if (SELF_STRUCT.showType.Equals("number"))
            {
                // The number view shows the item's unit and label. timerTick fills its value
                // through selfDiagResultDisplay.
                selfDiagNumber = new SelfDiagNumber();
                selfDiagNumber.textUnit.Text = SELF_STRUCT.unit;
                selfDiagNumber.textUnit.Visibility = Visibility.Visible;
                selfDiagNumber.textName.Text = SELF_STRUCT.label;
                selfDiagNumber.textName.Visibility = Visibility.Visible;
                diagContent.Content = selfDiagNumber;
            }
            else if (SELF_STRUCT.showType.Equals("candidate"))
            {
                selfDiagText = new SelfDiagText();
                diagContent.Content = selfDiagText;
            }
            else if (SELF_STRUCT.showType.Equals("button"))
            {
                // The OUTPUT_SIGNAL bit is tested before FORCE_INCHING, so an item with both bits
                // set gets the DOUT panel. An item with neither bit shows no content.
                if ((SELF_STRUCT.display_attribute & OUTPUT_SIGNAL) == OUTPUT_SIGNAL)
                {
                    selfDiagDout = new SelfDiagDoutUserControl();
                    SELF_STRUCT.buttonNameCandidate = getCandidateList(bu);
                    this.SetDoutContent(SELF_STRUCT.buttonNameCandidate);
                    // ResultArray holds values counting down from the number of buttons. With
                    // three signal values it is 3, 2, 1, and selfDiagResultDisplay checks the
                    // button whose entry equals the polled value.
                    for (int count = 0; count < SELF_STRUCT.buttonSignalNo.Count(); count++)
                    {
                        selfDiagDout.IndexArray[count] = SELF_STRUCT.buttonSignalNo[count];
                        selfDiagDout.ResultArray[count] = SELF_STRUCT.buttonSignalNo.Count() - count;
                    }
                    diagContent.Content = selfDiagDout;
                    // Both panels start disabled and are enabled by the first timer result
                    // display. A check change then writes to the reference device.
                    selfDiagDout.DoutCheckChanged += new EventHandler(Dout_CheckChanged);
                    this.selfDiagDout.IsEnabled = false;
                }
                else if ((SELF_STRUCT.display_attribute & FORCE_INCHING) == FORCE_INCHING)
                {
                    selfDiagDsel = new SelfDiagDselUserControl();
                    SELF_STRUCT.buttonNameCandidate = getCandidateList(bu);
                    this.SetDselContent(SELF_STRUCT.buttonNameCandidate);
                    selfDiagDsel.IndexArray = SELF_STRUCT.buttonSignalNo;
                    diagContent.Content = selfDiagDsel;
                    selfDiagDsel.DselCheckChanged += new EventHandler(Dsel_CheckChanged);
                    this.selfDiagDsel.IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// ボタンの状態を検出
        /// VPS-D判定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Dout_CheckChanged(object sender, EventArgs e)
        {
            // Writes the DOUT selection to the reference device as doutCheck.Index plus one, and
            // writes 0 when unchecked. The write width follows refDevSize "32" or "16". Other
            // sizes write nothing, and USB errors are ignored.
            SelfDiagDoutUserControl doutCheck = sender as SelfDiagDoutUserControl;
            if (doutCheck.IsChecked)
            {
                try
                {
                    if (SELF_STRUCT.refDevSize == "32")
                    {
                        usb.WriteLongData(SELF_STRUCT.refDevType, SELF_STRUCT.refDevNo, (doutCheck.Index + 1));
                    }
                    else if (SELF_STRUCT.refDevSize == "16")
                    {
                        usb.WriteWordData(SELF_STRUCT.refDevType, SELF_STRUCT.refDevNo, (doutCheck.Index + 1));
                    }
                }
                catch (UsbException)
                { /* 何もしない */ }
            }
            else
            {
                try
                {
                    if (SELF_STRUCT.refDevSize == "32")
                    {
                        usb.WriteLongData(SELF_STRUCT.refDevType, SELF_STRUCT.refDevNo, 0);
                    }
                    else if (SELF_STRUCT.refDevSize == "16")
                    {
                        usb.WriteWordData(SELF_STRUCT.refDevType, SELF_STRUCT.refDevNo, 0);
                    }
                }
                catch (UsbException)
                { /* 何もしない */ }
            }
        }

        /// <summary>
        /// ボタンの状態を検出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Dsel_CheckChanged(object sender, EventArgs e)
        {
            // Same as Dout_CheckChanged except that the DSEL index is written without the plus-one
            // offset.
            SelfDiagDselUserControl doutCheck = sender as SelfDiagDselUserControl;
            if (doutCheck.IsChecked)
            {
                try
                {
                    if (SELF_STRUCT.refDevSize == "32")
                    {
                        usb.WriteLongData(SELF_STRUCT.refDevType, SELF_STRUCT.refDevNo, doutCheck.Index);
                    }
                    else if (SELF_STRUCT.refDevSize == "16")
                    {
                        usb.WriteWordData(SELF_STRUCT.refDevType, SELF_STRUCT.refDevNo, doutCheck.Index);
                    }
                }
                catch (UsbException)
                { /* 何もしない */ }
            }
            else
            {
                try
                {
                    if (SELF_STRUCT.refDevSize == "32")
                    {
                        usb.WriteLongData(SELF_STRUCT.refDevType, SELF_STRUCT.refDevNo, 0);
                    }
                    else if (SELF_STRUCT.refDevSize == "16")
                    {
                        usb.WriteWordData(SELF_STRUCT.refDevType, SELF_STRUCT.refDevNo, 0);
                    }
                }
                catch (UsbException)
                { /* 何もしない */ }
            }
        }
        /// <summary>
        /// 文言候補の定義
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private List<string> getCandidateList(String str)
        {
            // Splits a '|'-separated string into a list and keeps empty entries. For example,
            // "a||b" gives three entries, and an empty string gives one empty entry. The argument
            // must not be null.
            List<string> candidateList = new List<string>();
            string[] candidateLists = str.Split('|');
            for (int count = 0; count < candidateLists.Length; count++)
            {
                candidateList.Add(candidateLists[count]);
            }
            return candidateList;
        }
        #endregion 引数リストを表すメソッド
        #region タイマー表示イベント(1ｓ起動する)

        /// <summary>
        /// タイマー表示イベント(1ｓ起動する)
        /// </summary>
        /// <param name="sender">発生元オブジェクト</param>
        /// <param name="e">イベント発生状況</param>
        private void timerTick(object sender, EventArgs e)
        {
            // Paired debug log lines bracket each tick.
            usb.DebugLogging("自己診断タイマースタート");
            // 実時間有無確認　0：有　1：無
            if (GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.OscilloscopeWindow) == false)
            { this.timer.Interval = this.timeSpan1000mm; }
            else
            { this.timer.Interval = this.timeSpan100mm; }

            // Ticks do nothing while the button is in its start state. During a session the timer
            // is stopped for the USB reads and restarted only on success, so the next tick counts
            // from the end of this one and a USB error leaves polling stopped.
            if (diagStartStopButton.Content.Equals(SELF_DIAGNOSIS_END))
            {
                this.timer.Stop();
                try
                {
                    // selfRes is the output value, or RUNNING for bit display. The stop path uses
                    // it to pick the final status text.
                    int nSignal = 0;
                    //--------------------------------
                    // デバイスサイズ取得処理
                    nSignal = ReadData(SELF_STRUCT.outputDevSize, SELF_STRUCT.outputDevType, SELF_STRUCT.outputDevNo);
                    //-------bit display --------
                    if (SELF_STRUCT.showType == "bit")
                        selfRes = RUNNING;
                    //---表示属性--------
                    else if (((SELF_STRUCT.display_attribute & INPUT_SIGNAL) == INPUT_SIGNAL))
                        selfRes = nSignal;
                    //-------デバイスサイズが8ビット&&文言候補がある---------- 
                    else
                        selfRes = nSignal;
                    //-------------------------------------------------------

                    #region ★ ステータス表示
                    //文言が無い場合はステータスを表示する
                    if (SELF_STRUCT.textCandidate == null || SELF_STRUCT.textCandidate.Count < 1)
                    {
                        // Without candidates the status key is built from the number. For example,
                        // selfRes 2 looks up "selfDiag_status_2".
                        diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_" + selfRes);
                    }
                    else
                    {
                        //無条件にStatus = status_1
                        if (selfRes < 3)
                        {
                            // Values below 3 use the fixed status texts, and 3 and above index the
                            // candidates. For example, selfRes 5 shows textCandidate[2], and a
                            // value past the list shows the running status.
                            diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_" + selfRes);
                        }
                        //and判断（３）
                        else if (SELF_STRUCT.textCandidate.Count > selfRes - 3)
                        {
                            diagStatusTextBlock.Text = SELF_STRUCT.textCandidate[selfRes - 3];
                        }
                        else
                        {
                            diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_1");
                        }

                        //自己診断モード終了テーブルの文言候補を表示する状態で、ResultSignalが１より大きい。
                        if ((CANT_INTERRUPTION & SELF_STRUCT.display_attribute) > 0 && selfRes > RUNNING)
                        {
                            // Releases the stop button that was disabled at start for
                            // non-interruptible items, once the result has passed RUNNING.
                            this.diagStartStopButton.IsEnabled = true;
                        }
                    }
                    #endregion ステータス表示
                    #region 自己診断結果の表示
                    // VC2 displays the output value itself. VPS and VPH display the reference
                    // device value, and only when the selected item has one.
                    if (this.modelType == ResourceUtility.ModelType.VC2)
                    {
                        selfDiagResultDisplay(nSignal);
                    }
                    else if (this.modelType == ResourceUtility.ModelType.VPS || this.modelType == ResourceUtility.ModelType.VPH)
                    {
                        if (this.is_Exsit_ref_device)
                        {
                            int refValue = 0;
                            refValue = ReadData(SELF_STRUCT.refDevSize, SELF_STRUCT.refDevType, SELF_STRUCT.refDevNo);
                            // ボタン出力時左右8bit入力デバイスフラグを取得した場合は16bitに変換＿出力状態が上手く行かない。
                            if ((SELF_STRUCT.display_attribute & (DATA_IMMEDIATE_TEENIE | OUTPUT_SIGNAL)) == (DATA_IMMEDIATE_TEENIE | OUTPUT_SIGNAL))
                            {
                                // Applied only when display_attribute has both bit 0 and bit 1
                                // set. For example, a reference value of 0x30 (48) becomes 3
                                // before display.
                                refValue = refValue / 16;
                            }
                            selfDiagResultDisplay(refValue);
                        }
                    }
                    #endregion 自己診断結果の表示
                    this.timer.Start();
                }
                catch (UsbException)
                {
                    // The native error box appears only while this window is active. The button,
                    // status and list are reset either way so the user can start again.
                    if (this.IsActive)
                    {
                        MessageBoxW(IntPtr.Zero, USB_ERROR, DIALOG_TITLE, 0x00000010 | 0x00002000);
                    }
                    diagStartStopButton.Content = SELF_DIAGNOSIS_START;
                    this.diagStartStopButton.IsEnabled = true;
                    // 「実行結果」を表示します。
                    diagStatusTextBlock.Text = LanguageXmlSettings.getValue("selfDiag_status_0");
                    this.diagItemList.IsEnabled = true;
                    
                }
            }
            usb.DebugLogging("自己診断タイマーストップ");
        }

        /// <summary>
        /// Updates the item's view from one polled value. The show type selects candidate text (VC2
        /// only), a lit bit pattern, a formatted number, or a checked button.
        /// </summary>
        private void selfDiagResultDisplay(int nSignal)
        {
            if (this.modelType == ResourceUtility.ModelType.VC2)
            {
                if (SELF_STRUCT.showType.Equals("candidate"))
                {
                    // In-range values pick the candidate directly, and values past the end show
                    // the last candidate. Negative values leave the text unchanged.
                    if (0 <= nSignal && nSignal < this.SELF_STRUCT.textCandidate.Count)
                    { selfDiagText.textMessage.Text = SELF_STRUCT.textCandidate[nSignal]; }
                    else if (0 <= nSignal && nSignal >= this.SELF_STRUCT.textCandidate.Count)
                    {
                        // 文言リストがリファレンスを超える値を持っている時は、リストの最後の文言を表示する。
                        selfDiagText.textMessage.Text = SELF_STRUCT.textCandidate[this.SELF_STRUCT.textCandidate.Count - 1];
                    }
                }
            }

            // 表示形式が、ビットのとき
            if (SELF_STRUCT.showType.Equals("bit"))
            {
                // マッピング：ステートマシンのビット番号が1の場合、2進数の00000001を表す。 
                // 2の時は、0010 = 0x02となって表記される。
                // 0000 0010 = 0x02 →01となってしまう。本来は0x02が来て0010である2を反映図を描画したい。
                // 0011 0000 = 0x30 → 1100となってしまう、本来は0x30 → 0x8 = 1000 Abs = 8で見たい。
                if (SELF_STRUCT.item_diagnosis_no.Equals("DG30") || SELF_STRUCT.item_diagnosis_no.Equals("DG31"))
                {
                    // For DG30 and DG31 the value is a bit position rather than a mask. For
                    // example, 2 becomes 2^1 = 2 (binary 10), and 0 becomes (int)0.5 = 0, which
                    // lights no bit.
                    nSignal = (int)Math.Pow(2, (nSignal - 1));
                }

                // getBit returns eight characters, most significant first. Bits that are '0', or
                // left as '\0' for a size other than left8 or right8, disable their box. The
                // others are enabled and coloured yellow.
                char[] bits = this.getBit(nSignal, SELF_STRUCT.outputDevSize);

                for (int count = 0; count < bits.Length; count++)
                {
                    if (bits[count] == 0 || bits[count].ToString() == "0")
                    {
                        ((this.selfDiagBit.SignalItem[count]) as TextBox).IsEnabled = false;
                    }
                    else
                    {
                        TextBox text = (this.selfDiagBit.SignalItem[count]) as TextBox;
                        text.IsEnabled = true;
                        text.Background = Brushes.Yellow;
                    }
                }
            }
            else if (SELF_STRUCT.showType.Equals("number"))
            {
                string res;
                // For DG61 the value is zero-padded to five characters, using its last five. For
                // example, 42 becomes "00042" and -9981 becomes "-9981". The three listed results
                // are shown as the given replacement texts, and every other result is shown
                // padded.
                if (SELF_STRUCT.item_diagnosis_no.Equals("DG61"))
                {
                    string result = "00000" + nSignal.ToString();
                    res = result.Substring(result.Length - 5);
                    switch (res)
                    {
                        case "32203":
                            this.selfDiagNumber.textNumber.Text = "33333";
                            break;
                        case "21092":
                            this.selfDiagNumber.textNumber.Text = "44444";
                            break;
                        case "-9981":
                            this.selfDiagNumber.textNumber.Text = "55555";
                            break;
                        default:
                            this.selfDiagNumber.textNumber.Text = res;
                            break;
                    }
                }
                else
                {
                    // With zero precision the raw integer is shown. Otherwise the value is scaled
                    // by the precision and printed with as many decimals as it takes to multiply
                    // the precision up to at least 1.
                    string sendParams = "";
                    if (SELF_STRUCT.precision == 0)
                    {
                        sendParams = nSignal.ToString();
                    }
                    else
                    {
                        double value1 = nSignal * SELF_STRUCT.precision;
                        double value2 = SELF_STRUCT.precision;
                        int keta = 0;
                        // For example, precision 0.01 gives keta 2, so raw value 1234 prints as
                        // "12.34". Precision 1 gives keta 0, and precision 0.5 gives keta 1.
                        while (value2 < 1)
                        {
                            value2 = value2 * 10;
                            keta++;
                        }
                        sendParams = value1.ToString("f" + keta);
                    }
                    this.selfDiagNumber.textNumber.Text = sendParams;
                }
            }
            else if (SELF_STRUCT.showType.Equals("button"))
            {
                // Re-enables the panels that the stop path disabled.
                if (this.selfDiagDout != null)
                    this.selfDiagDout.IsEnabled = true;
                if (this.selfDiagDsel != null)
                    this.selfDiagDsel.IsEnabled = true;
                //出力＋８ビット＿８ビット反転フラグ
                if ((SELF_STRUCT.display_attribute & OUTPUT_SIGNAL) == OUTPUT_SIGNAL)
                {
                    // ボタンの数だけループ
                    for (int count = 0; count < this.selfDiagDout.SignalItem.Count(); count++)
                    {
                        SwitchBoxVPHButton signal1 = this.selfDiagDout.SignalItem[count] as SwitchBoxVPHButton;
                        // Exactly the button whose ResultArray entry equals the value is checked,
                        // and all others are unchecked. A value matching no entry clears them all.
                        if (nSignal == this.selfDiagDout.ResultArray[count])
                            signal1.IsChecked = true;
                        else
                            signal1.IsChecked = false;
                    }
                }
            }
        }
        #endregion タイマー表示イベント(1ｓ起動する)
        #region ウィンドウクローズイベント
        /// <summary>
        /// 画面を閉じる際に発生するイベント
        /// 単体動作確認が開始された場合、終了モードに設定状態を変更
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント発生状況</param>
        private void WindowBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused while a session runs. The user has to stop it first.
            if (diagStartStopButton.Content.Equals(SELF_DIAGNOSIS_END))
            {
                e.Cancel = true;
                return;
            }

            try
            {
                // The safety status is false while the closing checks run, and the finally block
                // sets it back to true on every exit from the try.
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SelfDiagWindow, false);
                if (timer != null)
                { this.timer.Stop(); } // 自己診断がINCHING_NOのまま入ると送られてくる

                // A window that never loaded, or one force-quit through ForcedQuit, closes without
                // the normal-mode prompt. ForcedQuit has already handled the restart.
                if (this.IsLoaded == false)
                {
                    // 強制終了時はLoadされていなければ再起動する必要がない
                    return;
                }

                if (this.forceQuitFlg)
                {
                    // 強制終了時はmeAutoModeを動作させない
                    return;
                }

				// 通常モード切替が許可されているかどうかを確認
				if (usb.IsEnableStopSelfDiagnosisMode() == false)
				{
					// 通常モード切替が許可されていない場合はチェックを行わずウィンドウを閉じる
					return;
				}

				// 通常モードに切り替えてよいか
				string message = string.Format(this.MESSAGE_SWITCH_NORMAL_MODE, this.SELF_TITLE);
				// Declining the switch back to normal mode keeps the window open.
				if (MessageBoxResult.OK != MessageBox.Show(message,
					DIALOG_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
				{
					// 通常モードへの切り替えを拒否された場合は
					// 画面を閉じるのをキャンセルする
					e.Cancel = true;
					return;
				}

				// デバイス再起動確認
				if (CheckDeviceRestart(Usb.Usb.ParameterStatus.Restart) == false)
				{
					// 再起動しない場合は再起動を行わず画面を閉じる
					e.Cancel = true;
					// Declining the restart also cancels the close. Accepting it restarts the
					// device through the connect service with the connection given to the
					// constructor.
					return;
				}
				else
				{
					ServiceFactory.Instance.DeviceConnectService.Restart(this.connection_);
				}
            }
            catch (RestartException exception)
            {
                // A failed restart is logged and reported, but the window still closes.
                Logger.ErrorException(LOG_EVENT_ID, exception);
                ShowUsbErrorMessage(usb, true);
            }
            catch (UsbException)
            {
                 // A USB error during the checks is reported and the window closes.
                 ShowUsbErrorMessage(usb, true);
                return;
            }

            finally
            {
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SelfDiagWindow, true);
            }
        }

        /// <summary>
        /// Undoes the constructor's SelfDiagnosisCountUp and the Loaded registration once the
        /// window has actually closed.
        /// </summary>
        private void WindowBase_Closed(object sender, EventArgs e)
        {
            usb.SelfDiagnosisCountDown();
            usb = null;
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.SelfDiag, this.serialNumber_);
        }

        /// <summary>
        /// Called when other code needs this window closed. It returns true when the close may go
        /// ahead, and false when the user declined the normal-mode switch or the restart. In both
        /// false cases the window is activated to draw attention.
        /// </summary>
        public override bool ForcedQuit()
        {

            if (!this.IsLoaded)
                return true;

            // 通常モード切替が許可されているかどうかを確認
            if (usb.IsEnableStopSelfDiagnosisMode() == false)
            {
                // 通常モード切替が許可されていない場合はチェックを行わずウィンドウを閉じる
                forceQuitFlg = true;
                // forceQuitFlg makes WindowBase_Closing skip the prompt and restart that this
                // method has already handled.
                return true;
            }
			 
            // 通常モードに切り替えてよいか
            string message = string.Format(this.MESSAGE_SWITCH_NORMAL_MODE, this.SELF_TITLE);
            if (MessageBoxResult.OK != MessageBox.Show(message, 
                DIALOG_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
            {
                // 通常モードへの切り替えは拒否されたが、ViewModel側で強制終了の対応を行っている為、
                // ウィンドウをアクティブにしてユーザに知らせるだけ
                this.Activate();
                return false;
            }

            // Set before the restart check and cleared again if the user declines, so a later
            // ordinary close prompts again.
            forceQuitFlg = true;
            try
            {
                // デバイス再起動確認
                if (CheckDeviceRestart(Usb.Usb.ParameterStatus.Restart) == false)
                {
                    // 再起動しない場合は再起動を行わず画面を閉じる
                    forceQuitFlg = false;
                    this.Activate();
                    return false;
                }

                ServiceFactory.Instance.DeviceConnectService.Restart(this.connection_);
            }
            catch (Exception ex)
            {
                // Restart or check failures are only logged, and the window is still allowed to
                // close.
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }

            return true;
        }

        #endregion ウィンドウクローズイベント

        #endregion SelfDiagWindow イベント

        #region 単体動作確認 設定ファイル読み込みと正常値とswitch

        #region 設定ファイル宣言
        /// <summary>
        /// 設定ファイル
        /// </summary>
        private readonly string SETTING_FILE = "";

        // 表示文言
        private readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("softwereName");
        private readonly string USB_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        /// <summary>
        /// The start and end texts double as the session-state markers compared against the button
        /// Content. They are read once per instance at field initialization, before the constructor
        /// body runs.
        /// </summary>
        private readonly string SELF_DIAGNOSIS_START = LanguageXmlSettings.getValue("selfDiagnosisStart");
        private readonly string SELF_DIAGNOSIS_END = LanguageXmlSettings.getValue("selfDiagnosisEnd");
        private readonly string MESSAGE_OPENED_SWITCH_BOX = LanguageXmlSettings.getValue("commonCantUseForOpenedSwitchBoxWindow");
        private readonly string MESSAGE_OPENED_AUTOMATIC_RESPONSE = LanguageXmlSettings.getValue("commonCantUseForOpenedAutomaticResponseAdjustmentWindow");
        private readonly string MESSAGE_OPENED_OSCOLOSCOPE = LanguageXmlSettings.getValue("commonCantUseForOpenedOscilloscopeWindow");
        private readonly string MESSAGE_OPENED_SELF_DIAG = LanguageXmlSettings.getValue("commonCantUseForOpenedSelfDiagWindow");
        private readonly string MESSAGE_OPENED_POSITON_TEST = LanguageXmlSettings.getValue("commonCantUseForOpenedPositioningTestOperationWindow");
        private readonly string MESSAGE_OPENED_FREQUENCY_RESPONSE = LanguageXmlSettings.getValue("commonCantUseForOpenedFrequencyResponseMeasurementWindow");
        private readonly string SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        private readonly string SETTING_FILE_NOREQUIRED_ERROR = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");
        private readonly string MAKER_SELF_TITLE = LanguageXmlSettings.getValue("selfMakerDiagnosisWindow");
        private readonly string SELF_TITLE = LanguageXmlSettings.getValue("selfDiagnosisTitle");
        private readonly string MOTER_WARNIG = LanguageXmlSettings.getValue("selfDiagnosisMoterWarnig");
        private readonly string CLOSEING_MSG = LanguageXmlSettings.getValue("selfDiagnosisCloseingMsg");
        private readonly string RE_POWER_SUPPLY_MSG = LanguageXmlSettings.getValue("selfDiagnosisWarningText");
        private readonly string PE_POWER_SUPPLY_VC2_MSG = LanguageXmlSettings.getValue("selfDiagnosisWarning_VC2_Text");
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
        private readonly string MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR = LanguageXmlSettings.getValue("commonExtensionBoardConnectError");
        private readonly string MESSAGE_SWITCH_NORMAL_MODE = LanguageXmlSettings.getValue("commonSwitchingNormalModeMessage");
        #endregion

        #region 設定メソッド
        /// <summary>
        /// 設定ファイルを読み込みメソッド
        /// </summary>
        private void ReadSettingFile()
        {
            // Loads the settings XML and reads four tables: switch_data for the switch device and
            // colours, self for normal items, meker_self for maker items, and self_stop for stop
            // entries. The colour arrays start as zeros, so without a switch_data node all colours
            // stay black.
            xml = XmlDocuments.GetXmlDocument(this.SETTING_FILE);
            this.switch_data_nodeList = xml.GetElementsByTagName("switch_data");
            this.self_nodeList = xml.GetElementsByTagName("self");
            this.meker_self_nodeList = xml.GetElementsByTagName("meker_self");
            this.self_stop_nodeList = xml.GetElementsByTagName("self_stop");
            this.setting_switch_device_no = "";
            this.setting_switch_device_value = 0;
            this.setting_back_color = new int[3];
            this.setting_text_color = new int[3];
            this.setting_maker_back_color = new int[3];
            this.setting_maker_text_color = new int[3];

            this.setting_self_item_list = new List<SelfDialogItem>();
            this.setting_meker_self_item_list = new List<SelfDialogItem>();
            this.setting_self_stop_item_list = new List<SelfDialogItem>();

            // Each switch_data node overwrites the same fields, so with several nodes the last one
            // wins.
            foreach (XmlNode node in this.switch_data_nodeList)
            {
                // 各入力項目内容が設定されなかった場合の省略値に設定するかどうかフラグ
                bool isWid = false;
                // These flags record whether each colour attribute appeared. After the attribute
                // loop, any colour not mentioned falls back to its default.
                bool isWitc = false;
                bool isMWid = false;
                bool isMWitc = false;

                foreach (XmlAttribute xmlata in node.Attributes)
                {
                    if (xmlata.Name == "switch_device_no")
                    { this.setting_switch_device_no = LanguageXmlSettings.getTranslatedValue(xmlata); }

                    else if (xmlata.Name == "switch_device_value")
                    {
                        // An empty or non-numeric switch_device_value becomes -1.
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        { this.setting_switch_device_value = -1; }
                        else
                        {
                            int val;
                            if (Int32.TryParse(LanguageXmlSettings.getTranslatedValue(xmlata), out val))
                            {
                                if (val < int.MinValue || val > int.MaxValue)
                                { this.setting_switch_device_value = -1; }
                                else
                                { this.setting_switch_device_value = val; }
                            }
                            else
                            { this.setting_switch_device_value = -1; }
                        }
                    }
                    else if (xmlata.Name == "diagWarning_back_color")
                    {
                        // 各入力項目内容が設定されているか確認
                        isWid = true;
                        // 値が去れていない場合は省略値に設定
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        {
                            // The default warning background is (102, 255, 255), used for an empty
                            // value, an unparsable value, or a missing attribute. The text colour
                            // and both maker colours default to (255, 0, 0).
                            this.setting_back_color[0] = 102; this.setting_back_color[1] = 255; this.setting_back_color[2] = 255;
                        }
                        // 値が取れなかった場合は省略値に設定
                        else if (GetColorInt(LanguageXmlSettings.getTranslatedValue(xmlata), out setting_back_color) == false)
                        {
                            // GetColorInt writes a fresh array into the field through its out
                            // parameter, so on failure these defaults are written into that new
                            // array.
                            this.setting_back_color[0] = 102; this.setting_back_color[1] = 255; this.setting_back_color[2] = 255;
                        }
                    }
                    else if (xmlata.Name == "diagWarning_text_color")
                    {
                        // 各入力項目内容が設定されているか確認
                        isWitc = true;
                        // 値が去れていない場合は省略値に設定
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        { this.setting_text_color[0] = 255; this.setting_text_color[1] = 0; this.setting_text_color[2] = 0; }
                        // 値が取れなかった場合は省略値に設定
                        else if (GetColorInt(LanguageXmlSettings.getTranslatedValue(xmlata), out setting_text_color) == false)
                        { this.setting_text_color[0] = 255; this.setting_text_color[1] = 0; this.setting_text_color[2] = 0; }
                    }
                    else if (xmlata.Name == "diagWarning_maker_back_color")
                    {
                        // 各入力項目内容が設定されているか確認
                        isMWid = true;
                        // 値が去れていない場合は省略値に設定
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        { this.setting_maker_back_color[0] = 255; this.setting_maker_back_color[1] = 0; this.setting_maker_back_color[2] = 0; }
                        // 値が取れなかった場合は省略値に設定
                        else if (GetColorInt(LanguageXmlSettings.getTranslatedValue(xmlata), out setting_maker_back_color) == false)
                        { this.setting_maker_back_color[0] = 255; this.setting_maker_back_color[1] = 0; this.setting_maker_back_color[2] = 0; }
                    }

                    else if (xmlata.Name == "diagWarning_maker_text_color")
                    {
                        // 各入力項目内容が設定されているか確認
                        isMWitc = true;
                        // 値が去れていない場合は省略値に設定
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        { this.setting_maker_text_color[0] = 255; this.setting_maker_text_color[1] = 0; this.setting_maker_text_color[2] = 0; }
                        // 値が取れなかった場合は省略値に設定
                        else if (GetColorInt(LanguageXmlSettings.getTranslatedValue(xmlata), out setting_maker_text_color) == false)
                        { this.setting_maker_text_color[0] = 255; this.setting_maker_text_color[1] = 0; this.setting_maker_text_color[2] = 0; }
                    }
                }

                // VPS needs a switch device number to start self-diagnosis mode. Without one, a
                // plain Exception reports a missing required item.
                if (modelType == ResourceUtility.ModelType.VPS &&
                    this.setting_switch_device_no == "")
                {
                    throw new Exception();
                }

                // 項目が省略された場合は省略値に設定
                if (!isWid) 
                {
                    this.setting_back_color[0] = 102; this.setting_back_color[1] = 255; this.setting_back_color[2] = 255;
                }
                if (!isWitc) 
                { 
                    this.setting_text_color[0] = 255; this.setting_text_color[1] = 0; this.setting_text_color[2] = 0;
                }
                if (!isMWid) 
                {
                    this.setting_maker_back_color[0] = 255; this.setting_maker_back_color[1] = 0; this.setting_maker_back_color[2] = 0; 
                }
                if (!isMWitc) 
                { 
                    this.setting_maker_text_color[0] = 255; this.setting_maker_text_color[1] = 0; this.setting_maker_text_color[2] = 0;
                }

            }
            // The self table is read for every series, the maker table only for VPS and VPH, and
            // the stop table last.
            ReadSelfDiagnosisItem(this.self_nodeList, this.setting_self_item_list);

            if (modelType == ResourceUtility.ModelType.VPS ||
                this.modelType == ResourceUtility.ModelType.VPH)
            {
                ReadSelfDiagnosisItem(this.meker_self_nodeList, this.setting_meker_self_item_list);
            }

            // A true result from the stop-table read shows the control-file error box. Loading
            // still continues and the window stays open.
            if (ReadSelfDiagnosisItem(this.self_stop_nodeList, this.setting_self_stop_item_list) == true)
            {
                // 読み込み時に不正値エラー時
                System.Windows.MessageBox.Show(SETTING_FILE_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Parses each node into a SelfDialogItem and appends it. Missing required items throw
        /// Exception, and malformed numbers throw InvalidCastException. Recoverable problems, such
        /// as a bad password code, precision or button value, are replaced by a default and
        /// reported through a true return.
        /// </summary>
        private bool ReadSelfDiagnosisItem(XmlNodeList selfDiagnosisNodeList, List<SelfDialogItem> selfDialogItemList)
        {
            bool ret = false;

            foreach (XmlNode subNode in selfDiagnosisNodeList)
            {
                XmlAttributeCollection xmlataSelf = subNode.Attributes;
                SelfDialogItem tempItem = new SelfDialogItem();

                // 「start_no」が省略されていないフラグ値
                bool isOkStartNo = false;
                // 「display_attribute」が省略されていないフラグ値
                bool isOkDisAtt = false;

                foreach (XmlAttribute xmlata in xmlataSelf)
                {
                    // 診断項番
                    if (xmlata.Name == "self_diagnosis_no")
                    {
                        tempItem.Self_diagnosis_no = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    // 診断対象実行コード
                    else if (xmlata.Name == "password_code")
                    {
                        // The raw string is always kept in Setting_password_code. The numeric code
                        // accepts 10..9999 and is set to 0 otherwise. For example, "5" and "abc"
                        // both give 0 and mark a soft error.
                        tempItem.Setting_password_code = LanguageXmlSettings.getTranslatedValue(xmlata);
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        {
                            tempItem.Password_code = 0;
                        }
                        else
                        {
                            Int32 val;
                            if (Int32.TryParse(LanguageXmlSettings.getTranslatedValue(xmlata), out val))
                            {
                                if (val < 10 || val > 9999)
                                {
                                    tempItem.Password_code = 0;
                                    //エラー処理
                                    ret = true;
                                }
                                else
                                {
                                    tempItem.Password_code = val;
                                }
                            }
                            else
                            {
                                tempItem.Password_code = 0;
                                //エラー処理
                                ret = true;
                            }
                        }
                    }
                    // 入力信号デバイス
                    else if (xmlata.Name == "input_device_no")
                    {
                        tempItem.Input_device_no = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    // 入力デバイスサイズ
                    else if (xmlata.Name == "input_device_size")
                    {
                        tempItem.Input_device_size = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    // 自己診断データ開始
                    else if (xmlata.Name == "start_no")
                    {
                        // start_no is required. An empty value throws Exception, and a non-numeric
                        // or negative value throws InvalidCastException.
                        isOkStartNo = true;
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        {
                            throw new Exception();
                        }
                        else
                        {
                            Int32 result;
                            if (Int32.TryParse(LanguageXmlSettings.getTranslatedValue(xmlata), out result))
                            {
                                if (result < 0 || result > int.MaxValue)
                                { throw new InvalidCastException(); }
                                else
                                { tempItem.Start_no = result; }
                            }
                            else
                                throw new InvalidCastException();
                        }
                    }
                    // 自己診断データ動作終了（省略可）
                    else if (xmlata.Name == "end_no")
                    {
                        // end_no is optional. When present it must be a number of -1 or above,
                        // otherwise an InvalidCastException is thrown.
                        if (!string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        {
                            Int32 result;
                            if (Int32.TryParse(LanguageXmlSettings.getTranslatedValue(xmlata), out result))
                            {
                                if (result < -1 || result > int.MaxValue)
                                { throw new InvalidCastException(); }
                                else
                                { tempItem.End_no = result; }
                            }
                            else
                                throw new InvalidCastException();
                        }
                    }
                    // 診断対象表題
                    else if (xmlata.Name == "label")
                    {
                        tempItem.Label = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    //診断対象名称
                    else if (xmlata.Name == "ref_device_no")
                    {
                        tempItem.Ref_device_no = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    // 参照デバイスサイズ
                    else if (xmlata.Name == "ref_device_size")
                    {
                        tempItem.Ref_device_size = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    // 出力デバイスno
                    else if (xmlata.Name == "output_device_no")
                    {
                        // The output device number and size are both required. An empty value
                        // throws Exception.
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        {
                            throw new Exception();
                        }
                        else
                        {
                            tempItem.Output_device_no = LanguageXmlSettings.getTranslatedValue(xmlata);
                        }
                    }
                    // 出力デバイスサイズ
                    else if (xmlata.Name == "output_device_size")
                    {
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        {
                            throw new Exception();
                        }
                        {
                            tempItem.Output_device_size = LanguageXmlSettings.getTranslatedValue(xmlata);
                        }
                    }
                    // 表示形式
                    else if (xmlata.Name == "show_type")
                    {
                        tempItem.Show_type = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    // 単位
                    else if (xmlata.Name == "unit")
                    {
                        tempItem.Unit = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    // 値精度
                    else if (xmlata.Name == "precision")
                    {
                        // Precision defaults to 1 when empty. A value outside 0.0000000001..1, or
                        // a non-numeric value, becomes 1 and marks a soft error.
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        {
                            tempItem.Precision = 1;
                        }
                        else
                        {
                            Double result;
                            if (Double.TryParse(LanguageXmlSettings.getTranslatedValue(xmlata), out result))
                            {
                                if (result < 0.0000000001 || result > 1)
                                {
                                    tempItem.Precision = 1;
                                    //エラー処理
                                    ret = true;
                                }
                                else
                                {
                                    tempItem.Precision = result;
                                }
                            }
                            else
                            {
                                tempItem.Precision = 1;
                                //エラー処理
                                ret = true;
                            }
                        }

                    }
                    // 自己診断表題
                    else if (xmlata.Name == "caption")
                    {
                        // The caption is required, because it appears in the combo entry and the
                        // dialogs.
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        {
                            throw new Exception();
                        }
                        else
                        {
                            tempItem.Caption = LanguageXmlSettings.getTranslatedValue(xmlata);
                        }
                    }
                    // 押しボタン文言候補
                    else if (xmlata.Name == "button_name_candidate")
                    {
                        tempItem.Button_name_candidate = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    // 押しボタン値
                    else if (xmlata.Name == "button_signal_no")
                    {
                        // 値が取れた場合は配列に文言をに設定
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)) == false)
                        {
                            // 押しボタン値内の値がなん置くバー分あるかで、配列の要素数を判断し定義。
                            string[] buttonSplitValue = LanguageXmlSettings.getTranslatedValue(xmlata).Split('|');
                            // Button values are '|'-separated integers. For example, "1|x|3"
                            // becomes [1, 0, 3] and marks a soft error.
                            tempItem.Button_signal_no = new int[buttonSplitValue.Count()];
                            for (int count = 0; count < buttonSplitValue.Count(); count++)
                            {
                                // Intolで受け取る時ぐらいに解析に失敗したらこの処理に飛んでくるようにしとかないと駄目。
                                Int32 result;
                                if (Int32.TryParse(buttonSplitValue[count], out result))
                                { tempItem.Button_signal_no[count] = result; }
                                else
                                { // 取れなかった場合
                                    ret = true;
                                    tempItem.Button_signal_no[count] = 0;
                                }
                            }
                        }
                    }
                    // 自己診断文言候補
                    else if (xmlata.Name == "candidate")
                    {
                        tempItem.Candidate = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                    // 表示属性
                    else if (xmlata.Name == "display_attribute")
                    {
                        // display_attribute is required and must be a non-negative integer. Its
                        // bits drive the gates and views described at the constants.
                        isOkDisAtt = true;
                        if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(xmlata)))
                        {
                            throw new Exception();
                        }
                        else
                        {
                            Int32 result;
                            if (Int32.TryParse(LanguageXmlSettings.getTranslatedValue(xmlata), out result))
                            {
                                if (result < 0 || result > int.MaxValue)
                                { throw new InvalidCastException(); }
                                else
                                { tempItem.Display_attribute = result; }
                            }
                            else
                                throw new InvalidCastException();
                        }

                    }
                    // 自己診断停止識別番号
                    else if (xmlata.Name == "stop_self_diagnosis_no")
                    {
                        tempItem.Self_stop_diagnosis_no = LanguageXmlSettings.getTranslatedValue(xmlata);
                    }
                }

                // An attribute that is absent leaves its property unset, so this check also
                // catches required attributes missing entirely, not just empty ones.
                if (string.IsNullOrEmpty(tempItem.Self_diagnosis_no)
                    || string.IsNullOrEmpty(tempItem.Input_device_no)
                    || string.IsNullOrEmpty(tempItem.Input_device_size)
                    || string.IsNullOrEmpty(tempItem.Output_device_no)
                    || string.IsNullOrEmpty(tempItem.Output_device_size)
                    || string.IsNullOrEmpty(tempItem.Caption)
                    || isOkDisAtt == false
                    || isOkStartNo == false)
                {
                    throw new Exception();
                }

                // 「Button_name_candidate」と「Button_signal_no」の 省略を認めない。
                if (!string.IsNullOrEmpty(tempItem.Button_name_candidate)
                    && tempItem.Button_signal_no == null)
                { throw new InvalidCastException(); }
                // Button names and values must be given together and in equal numbers. For
                // example, "A|B" with "1|2|3" throws InvalidCastException.
                if (string.IsNullOrEmpty(tempItem.Button_name_candidate)
                    && tempItem.Button_signal_no != null)
                { throw new InvalidCastException(); }
                else if (!string.IsNullOrEmpty(tempItem.Button_name_candidate)
                    && tempItem.Button_signal_no != null)
                {
                    if (tempItem.Button_name_candidate.Split('|').Count() != tempItem.Button_signal_no.Count())
                    { throw new InvalidCastException(); }
                }


                // Items are kept in document order, which becomes the combo order after the
                // Is_Show filter.
                selfDialogItemList.Add(tempItem);
            }
            return ret;
        }

        /// <summary>
        /// 色情報の取り出し
        /// </summary>
        /// <param name="value">取り出し対象</param>
        /// <param name="returnVal">色情報のint配列</param>
        /// <returns>True=成功</returns>
        private bool GetColorInt(string value, out int[] returnVal)
        {
            // Parses "r,g,b" into three ints in 0..255. For example, "255,0,0" returns [255, 0, 0]
            // and true. For "300,0", the first component fails the range check, the second becomes
            // 0 and the third is missing, so it returns false with [0, 0, 0].
            bool retVal = true;
            returnVal = new int[3];

            string[] setColor = value.Split(',');

            for (int i = 0; i < 3; i++)
            {
                int nMaster;
                if (i < setColor.Length && Int32.TryParse(setColor[i], out nMaster))
                {
                    if (nMaster < 0 || nMaster > 255)
                    { retVal = false; }
                    else
                    { returnVal[i] = nMaster; }
                }
                else
                    retVal = false;
            }

            return retVal;
        }
        #endregion   Set設定メソッド
        #region 正常値取得
        /// <summary>
        /// ロジックに当てた時、Highになるところをマッピングしているのが確認出来る。
        /// 8ビットを分解してタグに設定して色を変える画像の制御は動画に投げてる。
        /// デバイスサイズが16bitです。
        /// </summary>
        /// <param name="nValue">ビットマッピングさせるデータ</param>
        /// <param name="strType">デバイスサイズが8bit</param>
        /// <returns>tbit[番号]の配列</returns>
        private char[] getBit(int nValue, string strType)
        {
            // Turns a value into eight '0'/'1' characters. The value is rendered in binary and cut
            // or left-padded to 16 digits, then left8 takes the upper eight and right8 the lower
            // eight.
            char[] tbyte = new char[8];
            string bStr = Convert.ToString(nValue, 2);
            string result = "";
            // Negative numbers render as 32 binary digits, so only their low 16 are kept. For
            // example, -1 gives all ones.
            if (bStr.Length >= 16)
            {
                result = bStr.Substring(bStr.Length - 16);
            }
            else
            {
                // For example, 5 becomes "0000000000000101", so right8 yields "00000101", most
                // significant bit first.
                int gap = bStr.Length;
                for (int count = 0; count < (16 - gap); count++)
                {
                    bStr = "0" + bStr;
                }
                result = bStr;
            }
            char[] bit = result.ToCharArray();

            if (strType.Equals("left8"))
            {
                for (int count = 0; count < tbyte.Length; count++)
                {
                    tbyte[count] = bit[count];
                }
            }
            else if (strType.Equals("right8"))
            {
                for (int count = 0; count < tbyte.Length; count++)
                {
                    tbyte[count] = bit[bit.Length - tbyte.Length + count];
                }
            }
            // For any other size string the array keeps its '\0' characters, which
            // selfDiagResultDisplay treats as off.
            return tbyte;
        }
        #endregion 正常値取得
        #region 文言候補の定義
        /// <summary>
        /// Selfdiagのテーブルのcandidateで定義したデータを候補に併せた名称に設定する。
        /// </summary>
        /// <param name="str"></param>
        private void setNumber(String str)
        {
            // Labels the bit boxes from the end. With eight boxes and candidates "a|b|c", boxes 7,
            // 6 and 5 get "a", "b" and "c", and the rest get a blank. Box 7 shows the lowest bit,
            // so the first candidate names bit 0.
            List<string> candidateList = getCandidateList(str);
            for (int count = 0; count < selfDiagBit.SignalItem.Length; count++)
            {
                if (count >= (selfDiagBit.SignalItem.Length - candidateList.Count))
                {
                    (this.selfDiagBit.SignalItem[count] as TextBox).Text =
                        candidateList[(selfDiagBit.SignalItem.Length - count) - 1];
                }
                else
                {
                    (this.selfDiagBit.SignalItem[count] as TextBox).Text = " ";
                }
            }
        }
        /// <summary>
        /// Labels DOUT buttons in order. Buttons beyond the name list are blanked and hidden.
        /// </summary>
        private void SetDoutContent(List<string> contents)
        {
            for (int i = 0; i < this.selfDiagDout.SignalItem.Length; i++)
            {
                SwitchBoxVPHButton signal = (this.selfDiagDout.SignalItem[i] as SwitchBoxVPHButton);
                if (i < contents.Count)
                {
                    (signal).Caption = contents[i];
                }
                else
                {
                    (signal).Caption = "";
                    (signal).Visibility = Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Labels DSEL buttons from the end in the same reversed way as setNumber, and blanks the
        /// unused ones without hiding them.
        /// </summary>
        private void SetDselContent(List<string> contents)
        {
            for (int count = 0; count < this.selfDiagDsel.SignalItem.Length; count++)
            {
                if (count >= (this.selfDiagDsel.SignalItem.Length - contents.Count))
                {
                    (this.selfDiagDsel.SignalItem[count] as SwitchBoxVPHButton).Caption
                        = contents[(this.selfDiagDsel.SignalItem.Length - count) - 1];
                }
                else
                {
                    (this.selfDiagDsel.SignalItem[count] as SwitchBoxVPHButton).Caption = "";
                }
            }
        }
        #endregion Set設定メソッド

        #region データ読み込みと書き込みをするメソッド
        /// <summary>
        /// Writes a value with the width given by the size string. "32" and "16" write long and
        /// word data. "left8" and "right8" write eight bits taken from the upper or lower byte. Any
        /// other size writes nothing.
        /// </summary>
        private void WriteData(string device_size, Usb.Usb.DeviceTypes device_types, int device_no, int value)
        {
            if (device_size == "32")
                this.usb.WriteLongData(device_types, device_no, value);
            else if (device_size == "16")
                this.usb.WriteWordData(device_types, device_no, value);
            else if (device_size == "left8")
            {
                // For example, 0x0300 gives 3, so bitValue becomes [true, true, false, …], lowest
                // bit first.
                int maskedValue = (value & 0xFF00) >> 8;
                bool[] bitValue = new bool[8];
                for (int i = 0; i < 8; i++)
                {
                    if (maskedValue % 2 == 1)
                        bitValue[i] = true;
                    else
                        bitValue[i] = false;
                    maskedValue = maskedValue >> 1;
                }
                this.usb.WriteBitData(device_types, device_no, 8, bitValue);
            }
            else if (device_size == "right8")
            {
                // For example, 5 gives [true, false, true, false, …], lowest bit first.
                int maskedValue = value & 0xFF;
                bool[] bitValue = new bool[8];
                for (int i = 0; i < 8; i++)
                {
                    if (maskedValue % 2 == 1)
                        bitValue[i] = true;
                    else
                        bitValue[i] = false;
                    maskedValue = maskedValue >> 1;
                }
                this.usb.WriteBitData(device_types, device_no, 8, bitValue);
            }
        }

        /// <summary>
        /// Reads a value with the width given by the size string, returning 0 for an unknown size.
        /// left8 keeps the upper byte in place, so an upper byte of 0x03 reads as 0x0300 (768).
        /// right8 returns the lower byte alone.
        /// </summary>
        private int ReadData(string device_size, Usb.Usb.DeviceTypes device_types, int device_no)
        {
            int nSignal = 0;
            if (device_size == "32")
                nSignal = this.usb.ReadLongData(device_types, device_no, Usb.Usb.AccessModeCheck.none);
            else if (device_size == "16")
                nSignal = this.usb.ReadWordData(device_types, device_no, Usb.Usb.AccessModeCheck.none);
            else if (device_size == "left8")
                nSignal = this.usb.ReadWordData(device_types, device_no, Usb.Usb.AccessModeCheck.none) & 0xFF00;
            else if (device_size == "right8")
                nSignal = this.usb.ReadWordData(device_types, device_no, Usb.Usb.AccessModeCheck.none) & 0x00FF;
            return nSignal;
        }
        #endregion
        #endregion

    }
}
