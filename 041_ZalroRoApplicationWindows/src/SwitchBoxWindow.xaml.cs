/*
 * Shows a switch-box panel that mirrors device signals read over USB and lets the user drive X
 * bits, pick operating modes and edit parameters. The constructor refuses duplicate or blocked
 * openings and builds the settings path. OnInitialized then reads the XML settings into label,
 * button, mode and parameter lists, builds the controls from those lists and derives packet read
 * arrays from their addresses. Each RefreshTimerTick reads whole D and X packets, pushes the
 * values into the shared data set and repaints; OnDataChanged routes each change to the controls
 * registered under its key. Parameter edits are held as pending values and written to RAM-side R
 * devices, registered to EEPROM-side devices or restored from them, and OnClosing offers to
 * register or revert anything still unregistered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Windows.View;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.Service;
using CommonData = ZalroRo.Common.Data;

// UTF-8(BOM付き)で保存

namespace ZalroRo.Application.Windows
{
    using Usb = ZalroRo.Application.Usb.Usb;

    /// <summary>
    /// スイッチボックスウィンドウクラス
    /// </summary>
    public partial class SwitchBoxWindow : WindowBase
    {
        /// <summary>
        /// C020のデバイス番号
        /// </summary>
        private const int C020DeviceNum = 40;

        /// <summary>
        /// EEPROMとRAMのデバイス番号の差分
        /// </summary>
        private const int EEPROM_TO_RAM_OFFSET = 5000;

        /// <summary>
        /// Usbクラス
        /// </summary>
        private Usb usb;

        /// <summary>
        /// Usbユーティリティ
        /// </summary>
        private UsbUtility usbuti;

        /// <summary>
        /// 表示更新タイマー
        /// </summary>
        private System.Windows.Threading.DispatcherTimer RefreshTimer;

        /// <summary>
        /// 出力モニタ項目のリスト
        /// </summary>
        private List<AllocationLabelData> output_monitor_List;

        /// <summary>
        /// 入力信号のリスト
        /// </summary>
        private List<ButtonData> input_list;

        /// <summary>
        /// デバイスの状態
        /// </summary>
        private DeviceStatus devSt_;

        /// <summary>
        /// SEL番号の取得ID
        /// </summary>
        private const string SEL_NO_ID = "C106";

        /// <summary>
        /// コマンド番号の取得ID
        /// </summary>
        private const string COMMAND_NO_ID = "C108";

        /// <summary>
        /// Attribute names read from the node returned by ParameterSettingWindow.GetParameterNode
        /// in GetParameterItem; min_value and max_value become the bounds that inputvalue_LostFocus
        /// enforces on typed text.
        /// </summary>
        private const string XML_ATTRIBUTE_MIN_VALUE = "min_value";
        private const string XML_ATTRIBUTE_MAX_VALUE = "max_value";
        /// <summary>
        /// The device_no text loses its first character before parsing, and the number is then
        /// raised by EEPROM_TO_RAM_OFFSET, so the stored device is the RAM-side number.
        /// </summary>
        private const string XML_ATTRIBUTE_DEVICE_NO = "device_no";
        /// <summary>
        /// A precision p gives decimalpoint = 1 / p and a format of "f" plus the integer part of
        /// log10(1 / p); for example 0.01 gives 100 and "f2", and 1 gives 1 and "f0".
        /// </summary>
        private const string XML_ATTRIBUTE_PRECISION = "precision";
        /// <summary>
        /// init_value seeds the pending value, which is what a text box shows if the later device
        /// read fails.
        /// </summary>
        private const string XML_ATTRIBUTE_INIT_VALUE = "init_value";
        /// <summary>
        /// candidate is a '|'-separated caption list that makeparacombo splits into the items of a
        /// parameter combo box.
        /// </summary>
        private const string XML_ATTRIBUTE_CANDIDATE = "candidate";
        /// <summary>
        /// A reflection value of 0 sets restartpara, which makes DiffDataWrite report that a
        /// restart is needed when that parameter is written.
        /// </summary>
        private const string XML_ATTRIBUTE_REFLECTION = "reflection";

        /// <summary>
        /// 各コンボボックスの前回値
        /// </summary>
        private int speed_combo_value;
        /// <summary>
        /// Last value captured on GotFocus so an invalid entry can be put back; set by
        /// startadressComboBox_GotFocus, and 0 when the text was not an integer.
        /// </summary>
        private int auto_combo_value;
        /// <summary>
        /// Captured by mode2ComboBox_GotFocus and restored by mode2SetButton_Click when the typed
        /// value is rejected.
        /// </summary>
        private int mode2_combo_value;
        /// <summary>
        /// Numeric part of the mode4 combo text at focus time; mode4SetButton_Click restores the
        /// full nc_combo_text instead, because the items carry extra text after the number.
        /// </summary>
        private int nc_combo_value;
        /// <summary>
        /// Captured by mode3ComboBox_GotFocus and restored by mode3SetButton_Click on rejection.
        /// </summary>
        private int pulse_combo_value;

        /// <summary>
        /// コントロール名とコントロールの辞書
        /// </summary>
        private Dictionary<string, List<object>> targetObjectDictionary;

        /// <summary>
        /// Dデバイスの読み出し配列
        /// </summary>
        private PaketDAccessArray[] paketDAccessArray;

        /// <summary>
        /// Xデバイスの読み出し配列
        /// </summary>
        private PaketXAccessArray[] paketXAccessArray;

        /// <summary>
        /// 表示間隔の設定
        /// </summary>
        private TimeSpan timeSpan50mm = new TimeSpan(0, 0, 0, 0, 16);

        /// <summary>
        /// 160 ms tick interval chosen by TimerReset while an oscilloscope window is displayed, to
        /// lighten the USB load; the default interval is 16 ms.
        /// </summary>
        private TimeSpan timeSpan200mm = new TimeSpan(0, 0, 0, 0, 160);

        /// <summary>
        /// 48 ms tick interval chosen by TimerReset while one of the individual monitor windows
        /// listed in IsDispEachWin is displayed.
        /// </summary>
        private TimeSpan timeSpan100mm = new TimeSpan(0, 0, 0, 0, 48);

        /// <summary>
        /// Readonly but assigned in the constructor, which C# allows; ReadSettingFile loads the XML
        /// document from this path.
        /// </summary>
        private readonly string FileName = "";
        /// <summary>
        /// One ModeData per mode element, filled by ReadModeNodeList and handed to the data set by
        /// InitializeDataSet, so the window and the data set share the same objects.
        /// </summary>
        private List<ModeData> modeList_ = new List<ModeData>();

        /// <summary>
        /// Parallel to paraindexList_: entry i of that list is the control name of paraList_[i],
        /// and every name-based lookup uses IndexOf on it.
        /// </summary>
        private List<ParameterData> paraList_ = new List<ParameterData>();
        /// <summary>
        /// IndexOf returns the first match, so control names are expected to be unique across
        /// parameter entries.
        /// </summary>
        private List<string> paraindexList_ = new List<string>();

        /// <summary>
        /// Combo-box parameters; same pairing as paraList_, with paracmbindexList_ holding the
        /// control names in the same order.
        /// </summary>
        private List<ParameterCommboBoxData> paracmbList_ = new List<ParameterCommboBoxData>();
        /// <summary>
        /// Looked up with IndexOf by paraComboBox_SelectionChanged, UpdateComboBox, makeparacombo
        /// and ROMtoRAM.
        /// </summary>
        private List<string> paracmbindexList_ = new List<string>();

        /// <summary>
        /// Filled by makeparacontrolList through reflection; DiffDataWrite and ROMtoRAM index these
        /// with the same i as the parameter lists, so they line up only when every parameter name
        /// resolves to a control of the right type.
        /// </summary>
        private List<System.Windows.Controls.TextBox> paratextList_ = new List<System.Windows.Controls.TextBox>();
        /// <summary>
        /// Combo controls resolved the same way; paracomboList_[i] is assumed to belong to
        /// paracmbList_[i].
        /// </summary>
        private List<System.Windows.Controls.ComboBox> paracomboList_ = new List<System.Windows.Controls.ComboBox>();

        /// <summary>
        /// 起動時のフラグ
        /// </summary>
        private bool is_ReUsbStart = true;

        /// <summary>
        /// 通信先切り替えタイプ
        /// </summary>
        private string switchType = "";

        /// <summary>
        /// 黒色
        /// </summary>
        private SolidColorBrush black = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));

        /// <summary>
        /// 赤色
        /// </summary>
        private SolidColorBrush red = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));

        /// <summary>
        /// OFFのカラー
        /// </summary>
        private System.Windows.Media.Brush MODE_OFF_COLOR = new SolidColorBrush(System.Windows.Media.Colors.Transparent);

        /// <summary>
        /// ONのカラー
        /// </summary>
        private System.Windows.Media.Brush MODE_ON_COLOR = new SolidColorBrush(System.Windows.Media.Colors.Yellow);

        /// <summary>
        /// 通信エラー文言
        /// </summary>
        private readonly string CONSTANT_ERROR_MSG = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonUsbOpenError");

        /// <summary>
        /// 設定ファイルエラー文言
        /// </summary>
        private readonly string SETTING_FILE_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonControlSettingFileError");

        /// <summary>
        /// 設定ファイル必須エラー文言
        /// </summary>
        private readonly string SETTING_FILE_NOREQUIRED_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");

        /// <summary>
        /// 波形収集、一括データ送受信が開いている
        /// </summary>
        private readonly string BULKDATA_SENDRECEIVE = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");

        /// <summary>
        /// 整数ではないメッセージ
        /// </summary>
        private readonly string INPUT_ERROR_NOT_INT = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonNotIntegerMessage");

        /// <summary>
        /// 有効範囲の値でないメッセージ
        /// </summary>
        private readonly string INPUT_ERROR_OVERSCOPE = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        /// <summary>
        ///  拡張ボードバージョンエラー
        /// </summary>
        private readonly string MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings
            .getValue("commonExtensionBoardConnectError");

        /// <summary>
        /// 速度指令
        /// </summary>
        private readonly string TEXT_SPEED_SEL = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchboxSpeedSEL");

        /// <summary>
        /// 力制御指令
        /// </summary>
        private readonly string TEXT_TORQUE_SEL = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchboxTorqueSEL");

        /// <summary>
        /// パルス制御指令
        /// </summary>
        private readonly string TEXT_PULSE_SEL = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchboxPulseSEL");

        /// <summary>
        /// NC指令
        /// </summary>
        private readonly string TEXT_NC_SEL = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchboxNCSEL");

        /// <summary>
        /// モード切替指令
        /// </summary>
        private readonly string TEXT_COMMAND_ADDRESS = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchboxCommandAddress");

        /// <summary>
        /// 登録中確認
        /// </summary>
        private readonly string REGISTER_INFO_TEMP = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchbox_RegisterInfotemp");

        /// <summary>
        /// 登録中確認
        /// </summary>
        private readonly string REGISTER_INFO = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchbox_RegisterInfo");

        /// <summary>
        /// 初期値確認
        /// </summary>
        private readonly string CHECK_RESET = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchbox_CheckResetValue");

        /// <summary>
        /// 値変更有無確認
        /// </summary>
        private readonly string HAS_PENDING = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchbox_HasPendingValue");

        /// <summary>
        /// 値変更有無確認
        /// </summary>
        private readonly string CHANGE_CONFIRMATION = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchbox_ChangeConfirmationMessage");

        /// <summary>
        /// 再起動必要
        /// </summary>
        private readonly string NEED_RESTART = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchbox_WillNeedRestart");

        /// <summary>
        /// 再起動不可
        /// </summary>
        private readonly string CANT_RESTART = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonDialogWarningCantSendReStart");

        /// <summary>
        /// 再起動実施
        /// </summary>
        private readonly string RUN_RESTART = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonDialogWarningReStart");

        /// <summary>
        /// Same text key as INPUT_ERROR_NOT_INT; this copy serves the parameter text boxes in
        /// inputvalue_LostFocus.
        /// </summary>
        private readonly string INPUT_NO_INTEGER_MESSAGE = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonNotIntegerMessage");

        /// <summary>
        /// Same text key as INPUT_ERROR_OVERSCOPE; this copy serves the parameter range check in
        /// inputvalue_LostFocus.
        /// </summary>
        private readonly string INPUT_OUT_OF_RANGE_MESSAGE = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        /// <summary>
        /// テキストボックスによっては比較する値を変えないといけないので、違いが出ている
        /// </summary>
        private string nc_combo_text = string.Empty;

        //コンストラクタ// 

        /// <summary>
        /// スイッチボックスウィンドウコンストラクタ
        /// </summary>
        /// <param name="connection">通信接続</param>
        public SwitchBoxWindow(ConnectingDevice connection)
        {
            // usb stays null on every early return below, and Show checks it, so a window that
            // bailed out here is never displayed.
            usb = null;

            // Kept for RAMtoROM, which passes it to the restart service after registering
            // restart-relevant parameters.
            this.connection_ = connection;

            // 多重起動チェック
            WindowBase alreadyOpen = this.GetWindowByType(typeof(SwitchBoxWindow), this);
            // Only one switch-box window may exist: the existing one is restored and brought
            // forward and this instance closes before InitializeComponent runs.
            if(alreadyOpen != null) {
                alreadyOpen.WindowState = WindowState.Normal;
                alreadyOpen.Activate();
                this.Close();
                return;
            }
            else {
                // Another open window can block this one; a non-empty message means it is blocked,
                // and the window closes after showing it.
                string message = WindowBase.GetMessageAlreadyOpend(this, "VPV");
                if(message != "") {
                    System.Windows.MessageBox.Show(message, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Close();
                    return;
                }
            }

            // 波形収集、一括データ送受信開いているかどうかのチェック
            if(!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv)) {
                // The window refuses to open while the bulk data send/receive window reports an
                // unsafe state, because both would drive the same USB link.
                System.Windows.MessageBox.Show(this.BULKDATA_SENDRECEIVE, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }

            // Usbクラスのインスタンス取得
            usb = ZalroRo.Application.Usb.Usb.GetUsbObjet();
            // UsbUtility performs the multi-device R long reads and writes used by DiffDataWrite
            // and ROMtoRAM.
            usbuti = new UsbUtility();

            // ウィンドウ設定ファイルを融合ファイルから取得
            string fusionInfoPath = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());

            // The path must be set before InitializeComponent, because WPF raises OnInitialized
            // from inside InitializeComponent and OnInitialized reads this file at once.
            FileName = Path.Combine(fusionInfoPath ,
                ResourceUtility.GetFileName(ResourceUtility.FileName.Setting,
                    "VPV", ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.GUI_RemoteOperation,
                    ResourceUtility.MOTORCLS_ALL, "", true));

            //コンポーネント設定
            InitializeComponent();
        }

        /// <summary>
        /// Hides the base Show rather than overriding it; the window is shown only when the
        /// constructor got as far as obtaining the USB object.
        /// </summary>
        public void Show()
        {
            // アクティブなモデルが無ければ黙っていることにする。
            if(this.usb != null) {
                // Reached only when no early return happened in the constructor.
                base.Show();
            }
        }

        // ウィンドウを識別するタイトル名
        private static readonly string TITLE = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("switchboxWindowName");

        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <returns>インスタンス</returns>
        protected override CommonData.DataSet CreateDataSetInstance()
        {
            // The base class works with this data set type; InitializeDataSet fills it with the
            // lists read from the settings.
            return new SwitchBoxDataSetCommon();
        }

        /// <summary>
        /// Dataの初期化を行う
        /// </summary>
        /// <param name="data">データ</param>
        protected override void InitializeDataSet(CommonData.DataSet data)
        {
            (data as SwitchBoxDataSetCommon).InputDataList = this.input_list;
            (data as SwitchBoxDataSetCommon).OutPutMonitorDataList = this.output_monitor_List;
            (data as SwitchBoxDataSetCommon).ModeDataList = this.modeList_;
        }

        /// <summary>
        /// ウィンドウに共有しているデータが変わった時
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="chgVar">変化した内容</param>
        protected override void OnDataChanged(CommonData.DataSet data, object chgVar)
        {
            // A null change carries no key and is ignored.
            if(chgVar == null)
                return;

            SwitchBoxDataSetCommon ds = data as SwitchBoxDataSetCommon;

            // The key is either a control name registered by addTarget or a status name such as
            // SelNo or CmdNo set in RefreshTimerTick.
            string key = chgVar.ToString();
            if(this.targetObjectDictionary.ContainsKey(key)) {
                // Controls registered under this name are repainted from the data set.
                this.dataChagedCommon(this.targetObjectDictionary[key], ds);
            }
            else {
                // Keys with no registered control are treated as device status values.
                DeviceStatusChanged(key, ds);
            }
        }

        /// <summary>
        /// 共通処理の関数
        /// </summary>
        /// <param name="list">コントロールリスト</param>
        /// <param name="ds">データ</param>
        private void dataChagedCommon(List<object> list, SwitchBoxDataSetCommon ds)
        {
            // Stops after the first label or button in the list, because each of those branches
            // returns; tab items only recolor their header, and the loop goes on.
            foreach(object obj in list) {
                if(obj is SwitchBoxLabel) {
                    SwitchBoxLabel label = obj as SwitchBoxLabel;
                    // The label state comes from the value that UpdatingLabels or ClearAllControl
                    // stored under this name.
                    label.IsLabelChecked = ds.GetLabelValue(label.Name);
                    return;
                }
                else if(obj is MomentaryToggleButton) {
                    MomentaryToggleButton mbutton = obj as MomentaryToggleButton;
                    // MomentaryToggleButton is tested before SwitchBoxBaseButton, so a control
                    // that is both gets this branch.
                    mbutton.IsChecked = ds.GetButtonValue(mbutton.Name);
                    return;
                }
                else if(obj is SwitchBoxBaseButton) {
                    SwitchBoxBaseButton button = obj as SwitchBoxBaseButton;
                    button.IsChecked = ds.GetButtonValue(button.Name);
                    return;
                }
                else if(obj is TabItem) {
                    TabItem item = obj as TabItem;
                    // initControlSub also treats the header as a TextBlock; headers of other types
                    // are left alone here.
                    TextBlock tb = item.Header as TextBlock;
                    if(tb != null) {
                        // GetModeSignalValue reflects SetModeDeviceValue from UpdatingModeCheck,
                        // which marks at most one mode as on per tick.
                        if(ds.GetModeSignalValue(item.Name)) {
                            tb.Background = this.MODE_ON_COLOR;
                        }
                        else {
                            tb.Background = this.MODE_OFF_COLOR;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// デバイスの状態が変わった時
        /// </summary>
        /// <param name="target">変化したデバイスの値</param>
        /// <param name="data">使用データ</param>
        private void DeviceStatusChanged(string target, SwitchBoxDataSetCommon data)
        {
            // Only SelNo and CmdNo are handled; any other unregistered key is ignored.
            switch(target) {
                case "SelNo":
                    // The same SEL number fills the speed, torque and pulse captions through their
                    // format strings, so all three show the value read from the SEL status.
                    this.mode1SELNoTextBlock.Text = string.Format(this.TEXT_SPEED_SEL, data.SelNo);
                    this.mode2SELNoTextBlock.Text = string.Format(this.TEXT_TORQUE_SEL, data.SelNo);
                    this.mode3SELNoTextBlock.Text = string.Format(this.TEXT_PULSE_SEL, data.SelNo);
                    break;

                case "CmdNo":
                    // The command number read from the command status is shown only on the mode4
                    // tab.
                    this.mode4CommandNoTextBlock.Text = string.Format(this.TEXT_COMMAND_ADDRESS, data.CmdNo);
                    break;
            }
        }

        /// <summary>
        /// ウィンドウ内のボタンの状態が変わった時
        /// </summary>
        /// <param name="data">使われるデータ</param>
        /// <param name="chgCtrl">変化した内容</param>
        protected override void OnControlChanged(CommonData.DataSet data, System.Windows.Controls.Control chgCtrl)
        {
            // Called for control changes from the base class; each button's CheckChanged is hooked
            // to ControlChangedEventHandler in initControlSub.
            SwitchBoxDataSetCommon ds = data as SwitchBoxDataSetCommon;

            string name = chgCtrl.GetType().Name;

            // Defaults that stay in place when the control matches none of the branches below.
            int device = -1;
            bool isChecked = false;
            string Name = "";

            // ラベルの時は抜ける
            if(chgCtrl is System.Windows.Controls.Label) {
                // Labels only display state and never write to the device.
                return;
            }
            else if(chgCtrl is System.Windows.Controls.Button) {
                // SwitchBoxToggleButton is read first; if the control is also a
                // SwitchBoxBaseButton, the second branch overwrites the same three values.
                SwitchBoxToggleButton tgBtn = chgCtrl as SwitchBoxToggleButton;
                if(tgBtn != null) {
                    device = tgBtn.Device_x_address;
                    isChecked = tgBtn.IsChecked;
                    Name = tgBtn.Name;
                }

                SwitchBoxBaseButton btn = chgCtrl as SwitchBoxBaseButton;
                if(btn != null) {
                    device = btn.Device_x_address;
                    isChecked = btn.IsChecked;
                    Name = btn.Name;

                    // SyncButton returns at once for the button named ncmodeFjogButton.
                    this.SyncButton(btn, isChecked);
                }

                // Buttons of other types are not tied to an X address and leave without writing.
                if(tgBtn == null && btn == null) {
                    return;
                }
            }

            // The data set is updated before the write, and USB errors are swallowed, so after a
            // failed write the screen can show a state the device did not receive until the next
            // read replaces it.
            if(this.usb.IsOpen) {
                ds.SetButtonDeviceValue(Name, isChecked);
                try {
                    // A single X bit at the button's configured address is set or cleared to match
                    // the button.
                    usb.WriteBitData(ZalroRo.Application.Usb.Usb.DeviceTypes.X, device, isChecked);
                }
                catch(UsbException) {
                }
            }
        }

        private void SyncButton(SwitchBoxBaseButton button, bool isChecked)
        {
            if(button.Name == "ncmodeFjogButton") {
                return;
            }
        }

        /// <summary>
        /// コントロールの表示設定ファイル
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            // Relative path to the control visibility file read by the base class.
            get {
                return new Uri("./Visibilities/SampleVisibilities.xml", UriKind.Relative);
            }
        }

        /// <summary>
        /// 拡張ウィンドウのキーを取得する
        /// </summary>
        protected override string getExtWindowKey()
        {
            // Key the base class uses to find this window's extension settings.
            return "extCharForSwitchBox";
        }

        /// <summary>
        /// 機能を取得する
        /// </summary>
        protected override ResourceUtility.Function getFunction()
        {
            // Function and file-type selectors that the base class uses to pick this window's
            // resource files.
            return ResourceUtility.Function.AutoFunction;
        }

        /// <summary>
        /// GUIのファイル種別を取得する
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_RemoteOperation;
        }

        /// <summary>
        /// STDのファイル種別を取得する
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            // No STD or DAT file type is declared for this window.
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// DATのファイル種別を取得する
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// VISのファイル種別を取得する
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // Visibility file type passed to the base class.
            return ResourceUtility.FileType.VIS_RemoteOperation;
        }

        /// <summary>
        /// ウィンドウの初期化を行う前の処理
        /// </summary>
        /// <param name="e">初期化する前の状態</param>
        protected override void OnInitialized(EventArgs e)
        {
            // InvalidCastException means a bad address value, and any other exception means a
            // required item is missing. Both close the window. A ZalroRo exception closes it when
            // it is internal or when the device status was not created.
            try {
                // ReadSettingFile runs first so input_list, output_monitor_List and modeList_ are
                // filled before base.OnInitialized; InitializeDataSet then hands those same lists
                // to the data set.
                this.ReadSettingFile();
                GlobalVariableSet globals = GlobalVariableSet.Instance;
                // DeviceStatus supplies the SEL and command numbers that each tick reads through
                // GetDeviceOperationStatus.
                this.devSt_ = new DeviceStatus(this.usb, globals);
            }
            catch(InvalidCastException) {
                // Raised by ReadSettingFile for an address outside 0..255 or one that is not an
                // integer.
                System.Windows.MessageBox.Show(this.SETTING_FILE_ERROR, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
                return;
            }
            catch(ZalroRo.Common.Utility.ZalroRoException ex) {
                // The exception carries a message key that is translated before it is shown.
                System.Windows.MessageBox.Show(ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ex.MessageKey), ZalroRo.
                    Application.Xml.LanguageXmlSettings
                    .SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                // devSt_ is assigned as the last step of the try block, so it is still null
                // whenever that block throws, and this branch then closes the window.
                if(ex.ExType == ExceptionTypes.Internal || this.devSt_ == null) {
                    this.Close();
                    return;
                }
            }
            catch(Exception) {
                // Plain exceptions come from the required-item checks in ReadSettingFile and its
                // helpers.
                System.Windows.MessageBox.Show(this.SETTING_FILE_NOREQUIRED_ERROR, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
                return;
            }

            // Runs only after a successful settings read; every failure path above has already
            // returned.
            base.OnInitialized(e);

            // 拡張ボードの存在チェック
            bool isFault = false;
            // The extension-board check can close the window; isFault receives its fault flag.
            if(!this.CheckFunctionRestrictionVPH(this.usb, TITLE, out isFault)) {
                this.Close();
                return;
            }

            // A disconnected start still builds the window; the message is shown and the controls
            // are set up without live data.
            if(!usb.IsOpen)
                ShowUsbErrorMessage(usb, true);

            // InitControls needs the lists from ReadSettingFile and the data set from
            // base.OnInitialized, and it also reads parameter values, so it must follow both.
            this.InitControls();

            // SetDictionary writes the packet indexes into the label, button and mode entries,
            // which the first tick needs, so it has to run before the timer starts.
            SetDictionary();

            // The timer is created last so its first tick finds the packet arrays, the control
            // dictionary and the parameter lists ready.
            this.RefreshTimer = new System.Windows.Threading.DispatcherTimer();
            this.RefreshTimer.Tick += new EventHandler(RefreshTimerTick);
            // Starts at 16 ms; TimerReset slows it down while heavier windows are open.
            this.RefreshTimer.Interval = this.timeSpan50mm;
            this.RefreshTimer.Start();
        }

        /// <summary>
        /// ウィンドウがロードされた時の処理
        /// </summary>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // 切断された状態で開いたとき、デバイス状態表示をクリアする。
            if(!this.usb.IsOpen)
                this.ClearAllControl();

            // ウィンドウ管理用リストに登録する。
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.SwitchBox, new WindowStatus(this), out serialNumber_);
        }

        /// <summary>
        /// ウィンドウが開かれたときの処理
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // 詳細表示チェックボックスにフォーカスを当てます
            this.detailCheck.Focus();
        }

        /// <summary>
        /// Remembers the combo value when it gains focus so mode1SetButton_Click can put it back;
        /// non-integer text is remembered as 0.
        /// </summary>
        private void mode1ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            int tempVal;
            // int.TryParse rejects fractional text here, although the set button itself accepts
            // and rounds it.
            if(int.TryParse((sender as System.Windows.Controls.ComboBox).Text, out tempVal))
                this.speed_combo_value = tempVal;
            else
                this.speed_combo_value = 0;
        }

        /// <summary>
        /// Validates the mode1 combo value, writes it to the mode's X bits and copies it into the
        /// mode2 and mode3 combos.
        /// </summary>
        private void mode1SetButton_Click(object sender, RoutedEventArgs e)
        {
            int value;
            // Parsing as double lets text such as "3.6" through, and it is rounded below rather
            // than rejected.
            if(double.TryParse(this.mode1ComboBox.Text, out double tempVal)) {

                // The range is checked before rounding, so 7.4 is accepted and becomes 7 while 7.6
                // is rejected; -0.4 is rejected because it is below 0.
                if(tempVal < 0 || tempVal > 7) {
                    System.Windows.MessageBox.Show(this.INPUT_ERROR_OVERSCOPE, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.mode1ComboBox.Text = this.speed_combo_value.ToString();
                    return;
                }

                // Math.Round with zero digits rounds half to even, so 2.5 becomes 2 and 3.5
                // becomes 4.
                tempVal = Math.Round(tempVal, 0);
                value = (int)tempVal;
                this.mode1ComboBox.Text = value.ToString();
            }
            else {
                System.Windows.MessageBox.Show(this.INPUT_ERROR_NOT_INT, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.mode1ComboBox.Text = this.speed_combo_value.ToString();
                return;
            }

            // The mode entry is found through the tab name; its CommoData gives the first X
            // address and the number of bits to write.
            ModeData data = (this.Data as SwitchBoxDataSetCommon).GetModeData(this.mode1TabItem.Name);

            bool[] writeData = new bool[data.CommoData.Device_data_Length];
            // The array allocated just before is replaced; ConvertToSS_Signal puts the lowest bit
            // first, so 5 with length 3 gives true, false, true.
            writeData = ConvertToSS_Signal(value, data.CommoData.Device_data_Length);

            try {
                // SS09が先頭、SS08が末尾をなるようにしている。
                int writestart = data.CommoData.Start_device_x_address;
                // Goes through the local WriteBitData, which splits a write whose length is a
                // multiple of 8.
                this.WriteBitData(Usb.DeviceTypes.X, writestart, data.CommoData.Device_data_Length, writeData);
            }
            catch(UsbException) {
                // 例外は、特に何もしない。
            }

            // The three SEL combos are kept showing the same value after a set.
            this.mode3ComboBox.Text = this.mode1ComboBox.Text;
            this.mode2ComboBox.Text = this.mode1ComboBox.Text;
        }

        /// <summary>
        /// スタート補正用EEPROMアドレスのComboBoxがフォーカスを取得したことを検知して、前回値を保存
        /// </summary>
        /// <param name="sender">フォーカスを取得したオブジェクト</param>
        /// <param name="e">フォーカスのイベント引数</param>
        private void startadressComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            int tempVal;
            if(int.TryParse((sender as System.Windows.Controls.ComboBox).Text, out tempVal))
                this.auto_combo_value = tempVal;
            else
                this.auto_combo_value = 0;
        }

        /// <summary>
        /// Same capture as mode1ComboBox_GotFocus, for the mode2 combo.
        /// </summary>
        private void mode2ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            int tempVal;
            if(int.TryParse((sender as System.Windows.Controls.ComboBox).Text, out tempVal))
                this.mode2_combo_value = tempVal;
            else
                this.mode2_combo_value = 0;
        }

        /// <summary>
        /// Same checks and write as mode1SetButton_Click, using the mode2 tab's mode entry.
        /// </summary>
        private void mode2SetButton_Click(object sender, RoutedEventArgs e)
        {
            int value;
            if(double.TryParse(this.mode2ComboBox.Text, out double tempVal)) {

                // Accepted range 0..7 before rounding; out-of-range text is replaced by the value
                // captured at focus.
                if(tempVal < 0 || tempVal > 7) {
                    System.Windows.MessageBox.Show(this.INPUT_ERROR_OVERSCOPE, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.mode2ComboBox.Text = this.mode2_combo_value.ToString();
                    return;
                }

                tempVal = Math.Round(tempVal, 0);
                value = (int)tempVal;
                this.mode2ComboBox.Text = value.ToString();
            }
            else {
                System.Windows.MessageBox.Show(this.INPUT_ERROR_NOT_INT, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.mode2ComboBox.Text = this.mode2_combo_value.ToString();
                return;
            }

            // Bits go to the start address and length configured for the mode2 tab.
            ModeData data = (this.Data as SwitchBoxDataSetCommon).GetModeData(this.mode2TabItem.Name);

            bool[] writeData = new bool[data.CommoData.Device_data_Length];
            writeData = ConvertToSS_Signal(value, data.CommoData.Device_data_Length);

            try {
                // SS09が先頭、SS08が末尾をなるようにしている。
                int writestart = data.CommoData.Start_device_x_address;

                // Write errors are swallowed; the combo keeps the new text even when the device
                // did not take it.
                this.WriteBitData(Usb.DeviceTypes.X, writestart, data.CommoData.Device_data_Length, writeData);
            }
            catch(UsbException) {
                // 例外は、特に何もしない。
            }

            // Mirrors the set value into the mode1 and mode3 combos.
            this.mode1ComboBox.Text = this.mode2ComboBox.Text;
            this.mode3ComboBox.Text = this.mode2ComboBox.Text;

        }

        /// <summary>
        /// The mode4 items carry text after the number, so the number is pulled out with
        /// UnitUtility.GetNumberFromString and the full text is kept for restoring.
        /// </summary>
        private void mode4ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ComboBox select = sender as ComboBox;
            // Text with no number is remembered as 0.
            if(int.TryParse(UnitUtility.GetNumberFromString(select.Text), out int tempVal))
                this.nc_combo_value = tempVal;
            else
                this.nc_combo_value = 0;

            this.nc_combo_text = select.Text;
        }

        /// <summary>
        /// Validates a value of 0..255, shows the matching item and writes the bits configured for
        /// the mode4 tab.
        /// </summary>
        private void mode4SetButton_Click(object sender, RoutedEventArgs e)
        {
            int value;
            // The number is taken from the combo text first, so a selected item such as a number
            // followed by a caption still parses.
            if(double.TryParse(UnitUtility.GetNumberFromString(this.mode4ComboBox.Text), out double tempVal)) {

                // Rejected text is replaced by the full item text captured at focus, not by the
                // number alone.
                if(tempVal < 0 || tempVal > 255) {
                    System.Windows.MessageBox.Show(this.INPUT_ERROR_OVERSCOPE, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.mode4ComboBox.Text = this.nc_combo_text;
                    return;
                }

                // Rounds half to even, as in mode1SetButton_Click.
                tempVal = Math.Round(tempVal, 0);
                value = (int)tempVal;

                // The first item in list order whose text starts with the digits is shown; if none
                // matches, the typed text stays in the box.
                foreach(var item in mode4ComboBox.Items) {
                    if(item.ToString().StartsWith(value.ToString())) {
                        this.mode4ComboBox.Text = item.ToString();
                        break;
                    }
                }

            }
            else {
                System.Windows.MessageBox.Show(this.INPUT_ERROR_NOT_INT, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.mode4ComboBox.Text = this.nc_combo_text;
                return;
            }

            ModeData data = (this.Data as SwitchBoxDataSetCommon).GetModeData(this.mode4TabItem.Name);

            bool[] writeData = new bool[data.CommoData.Device_data_Length];
            // With the default length of 3, only values up to 7 reach the device in full;
            // ConvertToSS_Signal drops higher bits.
            writeData = ConvertToSS_Signal(value, data.CommoData.Device_data_Length);

            try {
                // SS09が先頭、SS16が末尾をなるようにしている。
                int writestart = data.CommoData.Start_device_x_address;
                // Written through the local WriteBitData, so a length that is a multiple of 8 is
                // split into two writes.
                this.WriteBitData(Usb.DeviceTypes.X, writestart , data.CommoData.Device_data_Length, writeData);
            }
            catch(UsbException) {
                // 例外は、特に何もしない。
            }
        }

        /// <summary>
        /// Same capture as mode1ComboBox_GotFocus, for the pulse combo.
        /// </summary>
        private void mode3ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            int tempVal;
            if(int.TryParse((sender as System.Windows.Controls.ComboBox).Text, out tempVal))
                this.pulse_combo_value = tempVal;
            else
                this.pulse_combo_value = 0;
        }

        /// <summary>
        /// Same checks and write as mode1SetButton_Click, using the mode3 tab's mode entry; unlike
        /// mode1 and mode2 it does not copy its value into the other combos.
        /// </summary>
        private void mode3SetButton_Click(object sender, RoutedEventArgs e)
        {
            int value;
            if(double.TryParse(this.mode3ComboBox.Text, out double tempVal)) {

                if(tempVal < 0 || tempVal > 7) {
                    System.Windows.MessageBox.Show(this.INPUT_ERROR_OVERSCOPE, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.mode3ComboBox.Text = this.pulse_combo_value.ToString();
                    return;
                }

                tempVal = Math.Round(tempVal, 0);
                value = (int)tempVal;
                this.mode3ComboBox.Text = value.ToString();
            }
            else {
                System.Windows.MessageBox.Show(this.INPUT_ERROR_NOT_INT, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.mode3ComboBox.Text = this.pulse_combo_value.ToString();
                return;
            }

            // Bits go to the start address and length configured for the mode3 tab.
            ModeData data = (this.Data as SwitchBoxDataSetCommon).GetModeData(this.mode3TabItem.Name);

            bool[] writeData = new bool[data.CommoData.Device_data_Length];
            writeData = ConvertToSS_Signal(value, data.CommoData.Device_data_Length);

            try {
                // SS09が先頭、SS08が末尾をなるようにしている。
                int writestart = data.CommoData.Start_device_x_address;

                this.WriteBitData(Usb.DeviceTypes.X, writestart, data.CommoData.Device_data_Length, writeData);
            }
            catch(UsbException) {
                // 例外は、特に何もしない。
            }
        }

        //ComboBoxの値からUSBの送信データを設定する。
        private bool[] ConvertToSS_Signal(int value, int length)
        {
            // Bit count of value goes into element count, lowest bit first; bits at or above
            // length are dropped, so 10 (binary 1010) with length 3 gives false, true, false,
            // which is 2.
            bool[] temp = new bool[length];

            // length must not exceed 31, since 1 << count is an int shift and the count wraps at
            // 32.
            for(int count = 0; count < length; count++) {
                if((value & (1 << count)) == 0) {
                    temp[count] = false;
                }
                else {
                    temp[count] = true;
                }
            }
            return temp;
        }


        /// <summary>
        /// Writes a bit run; when the length is a multiple of 8, the last bit goes in a separate
        /// single-bit write.
        /// </summary>
        private void WriteBitData(Usb.DeviceTypes deviceType,int deviceNo, int writeLength, bool[] writeData)
        {
            // For length 8 starting at address a, the first call writes a through a+6 and the
            // second writes a+7; writeData must then hold at least 1 element, so length 0 is not
            // allowed.
            if(writeLength % 8 == 0) {
                usb.WriteBitData(deviceType, deviceNo, writeLength - 1, writeData);
                usb.WriteBitData(deviceType, deviceNo + (writeLength - 1), writeData[writeData.Length - 1]);
            }
            else {
                // Other lengths are written in one call.
                usb.WriteBitData(deviceType, deviceNo, writeLength, writeData);
            }
        }

        /// <summary>
        /// モード切替のTabControlの選択が変更された通知を受ける
        /// </summary>
        /// <param name="sender">イベント発生源からの通知</param>
        /// <param name="e">引数</param>
        private void ModeTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The tab change writes mode-select bits, so nothing is sent until the data set exists
            // and the window is loaded, which keeps InitTabSelect during setup from writing.
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;
            if(ds == null) {
                return;
            }

            if(!this.IsLoaded) {
                return;
            }

            // Ignores changes whose sender is not a TabControl.
            TabControl mtabCntrl = sender as TabControl;
            if(mtabCntrl == null) {
                return;
            }

            TabItem mcurTabItem = mtabCntrl.SelectedItem as TabItem;
            if(mcurTabItem == null) {
                return;
            }

            // Defaults used when no mode matches the selected tab: two false bits are then written
            // at X11.
            int rwrite_readd = 0;
            int index = 11;

            // When several modes share the tab name, the last one in the list wins.
            foreach(ModeData modeItem in ds.ModeDataList) {
                if(mcurTabItem.Name == modeItem.Ctl_id) {
                    rwrite_readd = modeItem.Device_x_write_address;
                    index = modeItem.Device_x_start_address;
                }
            }

            // Two low bits of the mode's write address, lowest first; a write address of 2 gives
            // false, true.
            bool[] write_data = this.GetUnderBitSet(rwrite_readd, 2);

            try {
                // The two bits go to the mode's start address; the debug log records the tab name
                // and both bits.
                this.usb.WriteBitData(ZalroRo.Application.Usb.Usb.DeviceTypes.X, index, 2, write_data);
                this.usb.DebugLogging(mcurTabItem.Name + "を選択し、デバイスX11に" + write_data[0].ToString() + " " + write_data[1].ToString() + "を送信しました。");
            }
            catch(UsbException) {
            }
            // Shows the settings group of the newly selected tab when detail view is on.
            this.tabchangeforsetting(mtabCntrl.SelectedIndex);
        }

        private void tabchangeforsetting(int index)
        {
            // With detail view on, tab indexes 0 to 3 each show their own settings group and any
            // other index hides all four; with detail view off all four are hidden.
            if(this.detail) {
                switch(index) {
                    case 0:
                        this.speedmodeSettingGroupBox.Visibility = Visibility.Visible;
                        this.torquemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.pulsemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.ncmodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        break;
                    case 1:
                        this.speedmodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.torquemodeSettingGroupBox.Visibility = Visibility.Visible;
                        this.pulsemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.ncmodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        break;
                    case 2:
                        this.speedmodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.torquemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.pulsemodeSettingGroupBox.Visibility = Visibility.Visible;
                        this.ncmodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        break;
                    case 3:
                        this.speedmodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.torquemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.pulsemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.ncmodeSettingGroupBox.Visibility = Visibility.Visible;
                        break;
                    default:
                        this.speedmodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.torquemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.pulsemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        this.ncmodeSettingGroupBox.Visibility = Visibility.Collapsed;
                        break;
                }
            }
            else {
                this.speedmodeSettingGroupBox.Visibility = Visibility.Collapsed;
                this.torquemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                this.pulsemodeSettingGroupBox.Visibility = Visibility.Collapsed;
                this.ncmodeSettingGroupBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Detail-view flag set by detailCheck_Click and read by tabchangeforsetting.
        /// </summary>
        public bool detail
        {
            get; set;
        }
        private void detailCheck_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value assumes the checkbox never reports the null state.
            if(this.detailCheck.IsChecked.Value) {
                this.detail = true;
                this.tabchangeforsetting(this.operationModeSwitchTabControl.SelectedIndex);
                this.visibilityChange(Visibility.Visible);
            }
            else {
                this.detail = false;
                // Index -1 hides every settings group.
                this.tabchangeforsetting(-1);
                this.visibilityChange(Visibility.Collapsed);
            }

        }

        /// <summary>
        /// Shows or hides the soft OT group and the three parameter buttons together with detail
        /// view.
        /// </summary>
        private void visibilityChange(Visibility vis)
        {
            this.modeSoftOTGroupBox.Visibility = vis;
            this.ParaSetButton.Visibility = vis;
            this.resetButton.Visibility = vis;
            this.adjRegisterButton.Visibility = vis;
        }

        /// <summary>
        /// Checks a parameter text box when it loses focus and records its value as pending.
        /// </summary>
        private void inputvalue_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox sen = sender as TextBox;
            // The sender's name must appear in paraindexList_; the same index addresses paraList_
            // and paratextList_.
            int num = paraindexList_.IndexOf(sen.Name);
            double tryint;
            // Any number is accepted here, not only integers; the bounds come from min_value and
            // max_value in GetParameterItem.
            if(double.TryParse(sen.Text, out tryint)) {
                if(tryint < paraList_[num].MinValue || tryint > paraList_[num].MaxValue) {
                    System.Windows.MessageBox.Show(this.INPUT_OUT_OF_RANGE_MESSAGE, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    // A rejected value is replaced by the last accepted pending value.
                    sen.Text = paraList_[num].iniValue;
                    return;
                }

                // Reformats with the precision format, so 1.5 with "f2" becomes "1.50";
                // DiffDataWrite later removes the point to get 150 as the device value.
                sen.Text = tryint.ToString(paraList_[num].format);
                paraList_[num].iniValue = sen.Text;
                // Red marks a pending value that differs from what was last placed in RAM; black
                // means RAM already holds it.
                if(paraList_[num].iniValue == paraList_[num].ramValue)
                    paratextList_[num].Foreground = this.black;
                else
                    paratextList_[num].Foreground = this.red;
            }
            else {
                System.Windows.MessageBox.Show(this.INPUT_NO_INTEGER_MESSAGE, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                sen.Text = paraList_[num].iniValue;
                return;
            }
        }

        /// <summary>
        /// Records the selected index as the pending value and, for the first two combos, switches
        /// which speed or torque items are visible.
        /// </summary>
        private void paraComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox select = sender as ComboBox;
            // The combo name must appear in paracmbindexList_.
            int num = paracmbindexList_.IndexOf(select.Name);
            paracmbList_[num].iniValue = select.SelectedIndex;
            if(select.SelectedIndex == paracmbList_[num].ramValue)
                paracomboList_[num].Foreground = this.black;
            else
                paracomboList_[num].Foreground = this.red;

            // Entry 0 drives the speed items and entry 1 the torque items, in settings-file order;
            // index 0 shows the setting items and hides the analog ones, index 1 does the reverse,
            // and other indexes leave both as they were.
            if(num == 0) {
                this.spdallvisible(Visibility.Visible);
                if(select.SelectedIndex == 0) {
                    this.spdanalogvisible(Visibility.Collapsed);
                    this.spdsettingvisible(Visibility.Visible);
                }
                else if(select.SelectedIndex == 1) {
                    this.spdanalogvisible(Visibility.Visible);
                    this.spdsettingvisible(Visibility.Collapsed);
                }
            }
            else if(num == 1) {
                this.trqallvisible(Visibility.Visible);
                if(select.SelectedIndex == 0) {
                    this.trqanalogvisible(Visibility.Collapsed);
                    this.trqsettingvisible(Visibility.Visible);
                }
                else if(select.SelectedIndex == 1) {
                    this.trqanalogvisible(Visibility.Visible);
                    this.trqsettingvisible(Visibility.Collapsed);
                }
            }
            return;
        }
        /// <summary>
        /// Looks up each parameter's control through reflection on its name; a name with no
        /// matching field makes GetField return null, and the following GetValue call then throws,
        /// so every parameter of the mode needs a named control.
        /// </summary>
        private void spdallvisible(Visibility vis)
        {
            for(int i = 0; i < paraList_.Count; i++) {
                if(paraList_[i].mode == "Speed") {
                    var item = GetType().GetField(paraList_[i].name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                               .GetValue(this) as TextBox;
                    if(item != null)
                        item.Visibility = vis;
                }
            }
            return;
        }
        /// <summary>
        /// Same lookup as spdallvisible, for entries whose mode is SpeedAnalog.
        /// </summary>
        private void spdanalogvisible(Visibility vis)
        {
            for(int i = 0; i < paraList_.Count; i++) {
                if(paraList_[i].mode == "SpeedAnalog") {
                    var item = GetType().GetField(paraList_[i].name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                               .GetValue(this) as TextBox;
                    if(item != null)
                        item.Visibility = vis;
                }
            }
            return;
        }
        /// <summary>
        /// Same lookup as spdallvisible, for entries whose mode is SpeedSetting.
        /// </summary>
        private void spdsettingvisible(Visibility vis)
        {
            for(int i = 0; i < paraList_.Count; i++) {
                if(paraList_[i].mode == "SpeedSetting") {
                    var item = GetType().GetField(paraList_[i].name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                               .GetValue(this) as TextBox;
                    if(item != null)
                        item.Visibility = vis;
                }
            }
            return;
        }
        /// <summary>
        /// Same lookup as spdallvisible, for entries whose mode is Torque.
        /// </summary>
        private void trqallvisible(Visibility vis)
        {
            for(int i = 0; i < paraList_.Count; i++) {
                if(paraList_[i].mode == "Torque") {
                    var item = GetType().GetField(paraList_[i].name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                               .GetValue(this) as TextBox;
                    if(item != null)
                        item.Visibility = vis;
                }
            }
            return;
        }
        /// <summary>
        /// Same lookup as spdallvisible, for entries whose mode is TorqueAnalog.
        /// </summary>
        private void trqanalogvisible(Visibility vis)
        {
            for(int i = 0; i < paraList_.Count; i++) {
                if(paraList_[i].mode == "TorqueAnalog") {
                    var item = GetType().GetField(paraList_[i].name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                               .GetValue(this) as TextBox;
                    if(item != null)
                        item.Visibility = vis;
                }
            }
            return;
        }
        /// <summary>
        /// Same lookup as spdallvisible, for entries whose mode is TorqueSetting.
        /// </summary>
        private void trqsettingvisible(Visibility vis)
        {
            for(int i = 0; i < paraList_.Count; i++) {
                if(paraList_[i].mode == "TorqueSetting") {
                    var item = GetType().GetField(paraList_[i].name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                               .GetValue(this) as TextBox;
                    if(item != null)
                        item.Visibility = vis;
                }
            }
            return;
        }

        /// <summary>
        /// Sends pending parameter values to RAM after a confirmation.
        /// </summary>
        private void ParaSetButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is sent while disconnected.
            if(!usb.IsOpen) {
                //ウインドウが開いている時
                System.Windows.MessageBox.Show(CONSTANT_ERROR_MSG, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // 登録するか
            MessageBoxResult result = System.Windows.MessageBox.Show(REGISTER_INFO_TEMP, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Question);
            // Any answer other than OK cancels.
            if(result != MessageBoxResult.OK) {
                //　キャンセルの時
                return;
            }


            // DEStoRAM writes only values that differ from what the device holds.
            try {
                // 値の変更を検知し、ドライバにデータを送る
                this.DEStoRAM();
            }
            catch {
                // The error message is shown only while this window is active, so a background
                // failure does not raise a dialog.
                if(IsActive) {
                    System.Windows.MessageBox.Show(CONSTANT_ERROR_MSG, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        //初期値に戻す
        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            // Restores every parameter from the EEPROM side into RAM and the screen after a Yes
            // answer.
            if(!usb.IsOpen) {
                //ウインドウが開いている時
                System.Windows.MessageBox.Show(CONSTANT_ERROR_MSG, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            MessageBoxResult result = System.Windows.MessageBox.Show(CHECK_RESET, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Any answer other than Yes leaves all values as they are.
            if(result != MessageBoxResult.Yes) {
                // メッセージボックスで初期値設定確認　「はい」　以外の場合終了
                return;
            }

            try {
                // ROMtoRAM reads the EEPROM-side devices and writes back only entries that differ.
                this.ROMtoRAM();
            }
            catch {
                if(IsActive) {
                    System.Windows.MessageBox.Show(CONSTANT_ERROR_MSG, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void adjRegisterButton_Click(object sender, RoutedEventArgs e)
        {
            // Registers RAM values to EEPROM; the link must be open.
            if(!usb.IsOpen) {
                //ウインドウが開いている時
                System.Windows.MessageBox.Show(CONSTANT_ERROR_MSG, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            // RAMtoROM writes ramValue, so a pending edit not yet sent with the set button would
            // be left out; any such edit blocks registering.
            bool hasPending = false;
            for(int i = 0; i < paraList_.Count; i++) {
                if(paraList_[i].ramValue != paraList_[i].iniValue) {
                    hasPending = true;
                    break;
                }
            }
            // Combo parameters are checked the same way.
            for(int i = 0; i < paracmbList_.Count; i++) {
                if(paracmbList_[i].ramValue != paracmbList_[i].iniValue) {
                    hasPending = true;
                    break;
                }
            }
            if(hasPending) {
                System.Windows.MessageBox.Show(this.HAS_PENDING, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Registering needs an explicit OK.
            MessageBoxResult result = System.Windows.MessageBox.Show(REGISTER_INFO, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if(result != MessageBoxResult.OK) {
                //　キャンセルの時
                return;
            }

            try {
                // Errors during registering show the communication message when the window is
                // active.
                this.RAMtoROM();
            }
            catch {
                if(IsActive) {
                    System.Windows.MessageBox.Show(CONSTANT_ERROR_MSG, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Writes pending values to RAM and tells the user when a restart-relevant parameter was
        /// changed.
        /// </summary>
        private void DEStoRAM()
        {
            // The non-short-circuit | makes both lists get written even when the first already
            // reports a restart.
            if(DiffDataWrite(paraList_, paratextList_) | DiffDataWrite(paracmbList_, paracomboList_)) {
                System.Windows.MessageBox.Show(this.NEED_RESTART, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        private void RAMtoROM()
        {
            // Writes RAM values to the EEPROM side; the | again makes both lists get written.
            if(DiffDataWrite(paraList_, paratextList_, true) | DiffDataWrite(paracmbList_, paracomboList_, true)) {
                // The restart flag is set whenever a restart-relevant parameter was registered,
                // before the user is asked.
                this.usb.SetRestartFlag();
                // While the MTON signal is on, the device is not restarted and only a notice is
                // shown.
                if(usb.IsMTONSignalOn()) {
                    System.Windows.MessageBox.Show(this.CANT_RESTART, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else {
                    MessageBoxResult result = System.Windows.MessageBox.Show(this.RUN_RESTART, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if(result != MessageBoxResult.OK) {
                        return;
                    }
                    // The restart goes through the device connection service with the connection
                    // kept by the constructor.
                    ServiceFactory.Instance.DeviceConnectService.Restart(connection_);
                }

            }
        }

        /// <summary>
        /// Writes text parameters either as pending values to RAM or, when RAMtoROM is true, as RAM
        /// values to the EEPROM-side devices, and reports whether a restart-relevant parameter
        /// changed.
        /// </summary>
        private bool DiffDataWrite(List<ParameterData> list, List<System.Windows.Controls.TextBox> texts, bool RAMtoROM = false)
        {
            int writeval;
            // Devices are stored as RAM numbers; subtracting EEPROM_TO_RAM_OFFSET gives the EEPROM
            // number, so an entry at 5012 is written to R5012 for RAM and R12 for registering.
            int offset = 0;
            bool ret = false;
            List<int> devicelist = new List<int>();
            List<(int, int)> writelist = new List<(int, int)>();
            if(RAMtoROM == true)
                offset = EEPROM_TO_RAM_OFFSET;
            for(int i = 0; i < list.Count; i++) {
                // One read address per entry; entries that share a device add the same address
                // more than once.
                devicelist.Add(list[i].device - offset);
            }
            // The current device values are read in one batch and looked up by device number
            // below.
            var retlist = usbuti.ReadRLongDatas(usb, devicelist);
            for(int i = 0; i < list.Count; i++) {
                // Removing the point undoes the precision format, so "1.50" in "f2" format becomes
                // 150, the raw device value.
                if(RAMtoROM == false)
                    writeval = int.Parse(list[i].iniValue.Replace(".", ""));
                else
                    writeval = int.Parse(list[i].ramValue.Replace(".", ""));
                //一つの値にビットが被っている時
                while(i + 1 != list.Count && list[i].device == list[i + 1].device) {
                    // Entries that share a device must be adjacent; each further entry is scaled
                    // by 10^(start-1) and added, so a first value 3 and a second value 12 with
                    // start 3 pack to 3 + 12 * 100 = 1203, while the first entry is added
                    // unscaled.
                    if(RAMtoROM == false) {
                        writeval = writeval
                                 + (int)((int.Parse(list[++i].iniValue.Replace(".", "")) * Math.Pow(10, (list[
                                     i].start
                                     - 1))));
                    }
                    else {
                        writeval = writeval
                                 + (int)((int.Parse(list[++i].ramValue.Replace(".", "")) * Math.Pow(10, (list[
                                     i].start
                                     - 1))));
                    }
                }
                // After the packing loop, i points at the last entry of the group, so only a
                // changed group is written and its restartpara decides the result.
                if(writeval != retlist[list[i].device - offset]) {
                    writelist.Add(new System.ValueTuple<int, int>(list[i].device - offset, writeval));
                    if(list[i].restartpara) ret = true;
                }
            }
            // All changed devices go out in one batch write.
            usbuti.WriteRLongDatas(usb, writelist);
            // Every entry is marked as written, including unchanged ones, and its text turns
            // black; texts[i] must belong to list[i].
            for(int i = 0; i < list.Count; i++) {
                if(RAMtoROM == false)
                    list[i].ramValue = list[i].iniValue;
                else
                    list[i].romValue = list[i].ramValue;
                texts[i].Foreground = this.black;
            }
            // True when any written group's last entry is flagged restartpara.
            return ret;
        }
        /// <summary>
        /// Same flow as the text version, but the values are combo indexes, so no decimal point is
        /// removed.
        /// </summary>
        private bool DiffDataWrite(List<ParameterCommboBoxData> list, List<System.Windows.Controls.ComboBox> texts, bool RAMtoROM = false)
        {
            int writeval;
            int offset = 0;
            bool ret = false;
            List<int> devicelist = new List<int>();
            List<(int, int)> writelist = new List<(int, int)>();
            if(RAMtoROM == true)
                offset = EEPROM_TO_RAM_OFFSET;
            for(int i = 0; i < list.Count; i++) {
                devicelist.Add(list[i].device - offset);
            }
            // The current device values are read in one batch and looked up by device number
            // below.
            var retlist = usbuti.ReadRLongDatas(usb, devicelist);
            for(int i = 0; i < list.Count; i++) {
                if(RAMtoROM == false)
                    writeval = list[i].iniValue;
                else
                    writeval = list[i].ramValue;
                //一つの値にビットが被っている時
                while(i + 1 != list.Count && list[i].device == list[i + 1].device) {
                    if(RAMtoROM == false) {
                        // Packing as in the text version: index 2 in a second entry with start 2
                        // adds 2 * 10 = 20 to the first entry's index.
                        writeval = writeval
                                 + (int)((list[++i].iniValue * Math.Pow(10, (list[i].start - 1))));
                    }
                    else {
                        writeval = writeval
                                 + (int)((list[++i].ramValue * Math.Pow(10, (list[i].start - 1))));
                    }
                }
                // i is the last entry of the group here, as in the text version.
                if(writeval != retlist[list[i].device - offset]) {
                    writelist.Add(new System.ValueTuple<int, int>(list[i].device - offset, writeval));
                    if(list[i].restartpara) ret = true;
                }
            }
            // Changed devices are written in one batch, then every entry is marked and its combo
            // turns black.
            usbuti.WriteRLongDatas(usb, writelist);
            for(int i = 0; i < list.Count; i++) {
                if(RAMtoROM == false)
                    list[i].ramValue = list[i].iniValue;
                else
                    list[i].romValue = list[i].ramValue;
                texts[i].Foreground = this.black;
            }
            return ret;
        }
        /// <summary>
        /// Reads every parameter from the EEPROM side and writes it back to RAM, updating the
        /// stored values and the controls.
        /// </summary>
        private void ROMtoRAM()
        {
            int writeval;
            List<(int, int)> writelist = new List<(int, int)>();
            for(int i = 0; i < Enumerable.Count(paraList_); i++) {
                // The index found by name equals i when control names are unique.
                int index = paraindexList_.IndexOf(paraList_[i].name);
                // Reads the EEPROM-side device; the value is then split into the fields of every
                // entry that shares it.
                int val = usb.ReadLongData(Usb.DeviceTypes.R, paraList_[index].device - EEPROM_TO_RAM_OFFSET, 0);
                if(paraList_[index].start > 0) {
                    do {
                        // Unpacks digits start to end: with 1203, start 1 and end 2 give (1203 %
                        // 100) / 1 = 3, and start 3 and end 4 give (1203 % 10000) / 100 = 12.
                        int edit = (int)((val % Math.Pow(10, paraList_[index].end)) / Math.Pow(10, paraList_[index].start - 1));
                        // Dividing by decimalpoint restores the display value, so a raw 150 with
                        // decimalpoint 100 becomes "1.50"; index is advanced after the format is
                        // read, so it is the same entry's format.
                        paraList_[index].romValue = (edit / paraList_[index].decimalpoint).ToString(paraList_[index++].format);
                        // Stops at the end of the list when the last entries share a device.
                        if(paraList_.Count == index)
                            break;
                    } while(paraList_[index].device == paraList_[index - 1].device);
                }
                else {
                    // A start of 0 means the entry uses the whole device value.
                    paraList_[index].romValue = (val / paraList_[index].decimalpoint).ToString(paraList_[index].format);
                }
                // An entry is written back when RAM or the pending value differs from EEPROM.
                if(paraList_[i].ramValue != paraList_[i].romValue || paraList_[i].iniValue != paraList_[i].romValue) {
                    writeval = int.Parse(paraList_[i].romValue.Replace(".", ""));
                    // Re-packing here joins at most two fields of one device, the current entry
                    // and the next, or the previous entry and the current one.
                    if(i != 0 && paraList_[i].device == paraList_[i - 1].device) {
                        // The previous entry's value goes in unscaled and the current one is
                        // scaled by its start digit.
                        writeval = int.Parse(paraList_[i - 1].romValue.Replace(".", ""))
                                 + (int)(writeval * Math.Pow(10, (paraList_[i].start - 1)));
                    }
                    else if(i + 1 != paraList_.Count && paraList_[i].device == paraList_[i + 1].device) {
                        // Pairing with the next entry advances i, so that entry is handled here
                        // and skipped by the loop.
                        writeval = writeval
                                 + (int)((int.Parse(paraList_[++i].romValue.Replace(".", ""))
                                             * Math.Pow(10, (paraList_[i].start - 1))));
                    }
                    // The device number stored in the entry is the RAM one, so the EEPROM value is
                    // copied into RAM.
                    writelist.Add(new ValueTuple<int, int>(paraList_[i].device, writeval));
                    // RAM, pending and EEPROM values all agree afterwards and the text turns
                    // black.
                    paraList_[i].ramValue = paraList_[i].romValue;
                    paraList_[i].iniValue = paraList_[i].romValue;
                    paratextList_[i].Foreground = this.black;
                    paratextList_[i].Text = paraList_[i].romValue;
                    // After a pairing with the next entry, i - 1 is the entry that began the pair,
                    // so it is refreshed here as well.
                    if(i != 0 && paraList_[i].device == paraList_[i - 1].device) {
                        paraList_[i - 1].ramValue = paraList_[i - 1].romValue;
                        paraList_[i - 1].iniValue = paraList_[i - 1].romValue;
                        paratextList_[i - 1].Foreground = this.black;
                        paratextList_[i - 1].Text = paraList_[i - 1].romValue;
                    }
                }
            }
            // writelist is not cleared after this write, so the final write also sends these text
            // entries again together with the combo entries.
            usbuti.WriteRLongDatas(usb, writelist);
            // Combo parameters are handled the same way, with indexes instead of formatted text.
            for(int i = 0; i < Enumerable.Count(paracmbList_); i++) {
                int index = paracmbindexList_.IndexOf(paracmbList_[i].name);
                int val = usb.ReadLongData(Usb.DeviceTypes.R, paracmbList_[index].device - EEPROM_TO_RAM_OFFSET, 0);
                if(paracmbList_[index].start > 0) {
                    do {
                        // Same digit unpacking as for the text parameters.
                        int edit = (int)((val % Math.Pow(10, paracmbList_[index].end)) / Math.Pow(10, paracmbList_[index].start - 1));
                        paracmbList_[index++].romValue = edit;
                        if(paracmbList_.Count == index)
                            break;
                    } while(paracmbList_[index].device == paracmbList_[index - 1].device);
                }
                else {
                    paracmbList_[index].romValue = val;
                }
                if(paracmbList_[i].ramValue != paracmbList_[i].romValue || paracmbList_[i].iniValue != paracmbList_[i].romValue) {
                    writeval = paracmbList_[i].romValue;
                    // Pairs with the previous or next entry that shares the device, as in the text
                    // loop.
                    if(i != 0 && paracmbList_[i].device == paracmbList_[i - 1].device) {
                        writeval = paracmbList_[i - 1].romValue
                                 + (int)(writeval * Math.Pow(10, (paracmbList_[i].start - 1)));
                    }
                    else if(i + 1 != paracmbList_.Count && paracmbList_[i].device == paracmbList_[i + 1].device) {
                        writeval = writeval
                                 + (int)((paracmbList_[++i].romValue * Math.Pow(10, (paracmbList_[i].start - 1))));
                    }
                    writelist.Add(new ValueTuple<int, int>(paracmbList_[i].device, writeval));
                    paracmbList_[i].ramValue = paracmbList_[i].romValue;
                    paracmbList_[i].iniValue = paracmbList_[i].romValue;
                    paracomboList_[i].Foreground = this.black;
                    // The combo selection is set to the restored index.
                    paracomboList_[i].SelectedIndex = paracmbList_[i].romValue;
                    if(i != 0 && paracmbList_[i].device == paracmbList_[i - 1].device) {
                        paracmbList_[i - 1].ramValue = paracmbList_[i - 1].romValue;
                        paracmbList_[i - 1].iniValue = paracmbList_[i - 1].romValue;
                        paracomboList_[i - 1].Foreground = this.black;
                        paracomboList_[i - 1].SelectedIndex = paracmbList_[i - 1].romValue;
                    }
                }
            }
            // Sends the combo entries together with the text entries still held in writelist.
            usbuti.WriteRLongDatas(usb, writelist);
        }

        /// <summary>
        /// 閉じるボタンを押した時の挙動
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// ウィンドウが閉じる前の処理
        /// </summary>
        /// <param name="e">クローズする前の状態</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The prompt is given only while connected; a usb cleared by RefreshTimerTick skips
            // it.
            if(this.usb != null && this.usb.IsOpen) {

                bool hasPending = false;
                for(int i = 0; i < paraList_.Count; i++) {
                    // Text entries whose EEPROM value was never read are skipped; any other entry
                    // whose EEPROM value differs from RAM is still unregistered.
                    if(!string.IsNullOrEmpty(paraList_[i].romValue) && paraList_[i].romValue != paraList_[i].ramValue) {
                        hasPending = true;
                        break;
                    }
                }
                for(int i = 0; i < paracmbList_.Count; i++) {
                    if(paracmbList_[i].romValue != paracmbList_[i].ramValue) {
                        hasPending = true;
                        break;
                    }
                }
                if(hasPending) {
                    MessageBoxResult result;
                    // Yes registers RAM to EEPROM, No restores RAM from EEPROM, and Cancel keeps
                    // the window open.
                    result = System.Windows.MessageBox.Show(this.CHANGE_CONFIRMATION, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                    try {
                        if(MessageBoxResult.Yes == result) {
                            this.RAMtoROM();
                        }
                        else if(MessageBoxResult.No == result) {
                            this.ROMtoRAM();
                        }
                        else {
                            // Cancelling returns before the timer is stopped, so refreshing
                            // continues.
                            e.Cancel = true;
                            return;
                        }
                    }
                    catch {}
                }
            }

            // Stops refreshing before the base class closes the window.
            if(this.RefreshTimer != null) {
                this.RefreshTimer.Stop();
            }
            base.OnClosing(e);
            // Clears this window's busy state so other windows see it as safe.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SwitchBoxWindow, true);
        }

        /// <summary>
        /// ウィンドウをクローズした時
        /// </summary>
        private void WindowBase_Closed(object sender, EventArgs e)
        {
            // 閉じるウィンドウをウィンドウ管理用リストから削除する。
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.SwitchBox, this.serialNumber_);
        }

        /// <summary>
        /// タイマーの挙動
        /// </summary>
        private void RefreshTimerTick(object sender, EventArgs e)
        {
            // Stopping first keeps ticks from running inside the message boxes below, which pump
            // the dispatcher while they are open.
            this.RefreshTimer.Stop();
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;

            try {
                // Marks this window busy while it reads the device; it is marked free again at the
                // end of the tick.
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SwitchBoxWindow, false);

                // A closed link and a failed connection check both end up in the UsbException
                // handler.
                if(this.usb.IsOpen) {   // USB通信が存在しているかどうか
                    // 使用可能デバイスをチェック
                    if(!this.IsConnectionOK()) {
                        throw new UsbException(usb);
                    }
                }
                else {
                    throw new UsbException(usb);
                }

                // Adjusts the interval to the other windows that are open before this tick's
                // reads.
                TimerReset();


                // Reads every D and X packet once; the updates that follow use only these cached
                // values.
                this.ReadAllData();

                this.UpdatingLabels();

                this.UpdatingButtons();

                this.UpdatingModeCheck();

                // Reads D40 directly and shows it in its text box.
                this.UpdatingSC020();

                // True on the first tick and after any communication error, so tabs, combos and
                // parameter values are taken from the device once per connection.
                if(this.is_ReUsbStart) {


                    if(!this.CheckFunctionRestrictionVPH(this.usb, TITLE)) {
                        // Clearing usb makes OnClosing skip the unregistered-parameter prompt, and
                        // returning here skips the timer restart.
                        this.usb = null;
                        Close();
                        return;
                    }

                    this.UpdatingTabSelect();
                    this.UpdatingComboboxSelect();
                    this.UpdatingValue();

                    // Later ticks leave the tabs, combos and parameter boxes to the user.
                    this.is_ReUsbStart = false;
                }

                string commandValue = "";
                string adress = "";
                string modeNumber = "";
                // The SEL number comes from the C106 status and the command number from the C108
                // status; their address outputs go to SelNo and CmdNo, which DeviceStatusChanged
                // displays.
                this.devSt_.GetDeviceOperationStatus(SEL_NO_ID, out commandValue, out adress, out modeNumber);
                ds.SelNo = adress;
                this.devSt_.GetDeviceOperationStatus(COMMAND_NO_ID, out commandValue, out adress, out modeNumber);
                ds.CmdNo = adress;
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SwitchBoxWindow, true);
            }
            catch(UsbException) {
                //　通信エラー
                if(!this.is_ReUsbStart && this.IsActive) // 起動時はウィンドウがアクティブでなく接続直後に一回だけUsb通信が行われるため
                                                         // ウィンドウがアクティブでない時はUSB接続を再度一回だけ接続共通処理に渡す
                {
                    // After the first failure is_ReUsbStart is true, so repeated failures show no
                    // further message until a tick succeeds again.
                    System.Windows.MessageBox.Show(this.CONSTANT_ERROR_MSG, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }


                // All lamps, buttons and mode marks are turned off so stale states are not shown.
                this.ClearAllControl();

                ds.SelNo = "";
                ds.CmdNo = "";
                // The next successful tick repeats the one-time device sync.
                this.is_ReUsbStart = true;
            }
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SwitchBoxWindow, true);
            // Refreshing continues after both success and error; only the close path above returns
            // without restarting.
            this.RefreshTimer.Start();
        }
        private void TimerReset()
        {
            // An open oscilloscope window gives 160 ms, one of the individual windows gives 48 ms,
            // and otherwise 16 ms; the interval is only set when it changes.
            if(this.IsDispOscscopeWin()) {
                if(this.RefreshTimer.Interval != this.timeSpan200mm) {
                    this.RefreshTimer.Interval = this.timeSpan200mm;
                }
            }
            else if(this.IsDispEachWin()) {
                if(this.RefreshTimer.Interval != this.timeSpan100mm) {
                    this.RefreshTimer.Interval = this.timeSpan100mm;
                }
            }
            else {
                if(this.RefreshTimer.Interval != this.timeSpan50mm) {
                    this.RefreshTimer.Interval = this.timeSpan50mm;
                }
            }
        }

        /// <summary>
        /// 波形収集のウィンドウが開いていたらTrueを返す
        /// </summary>
        /// <returns></returns>
        private bool IsDispOscscopeWin()
        {
            // IsWindowDisplayed returns non-null when a window of the given type is open.
            if(this.IsWindowDisplayed(typeof(IOscilloscopeWindow)) != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 各個別画面が開いていたらTrueを返す
        /// </summary>
        /// <returns></returns>
        private bool IsDispEachWin()
        {
            bool ret = false;

            // Any one of these windows being open is enough.
            if(this.IsWindowDisplayed(new List<Type>() {
                typeof(DeviceMonitorWindow),
                typeof(IOStatusViewWindow),
                typeof(IStatusDisplayWindow),
                typeof(RealTimeGainAdjustmentWindow),
                typeof(SelfDiagWindow),
                typeof(AutoTuningLevelSettingWindow)
            }) != null) {
                ret = true;
                return ret;
            }
            return ret;
        }

        // SwitchBoxパラメータの書き込みアドレスと読込みアドレスは１：１の関連はない

        /// <summary>
        /// すべてのデータを読み込む
        /// </summary>
        private void ReadAllData()
        {
            // Each D packet is read as 14 long values from its first device, and each X packet as
            // 32 bits; every packet's AccessArrayList must hold that many entries.
            int startAddress;

            int[] longDataArrayD = new int[14];
            foreach(var item in this.paketDAccessArray) {
                startAddress = item.AccessArrayList[0].DeviceNo;

                // Entry i of a D packet was numbered start + 2i in Create_D_AccessArray, and the
                // read values are stored in that order.
                usb.ReadLongData(Usb.DeviceTypes.D, startAddress, 14, longDataArrayD, 0);

                for(var i = 0; i < 14; i++) {
                    item.AccessArrayList[i].DeviceValue = longDataArrayD[i];
                }
            }

            bool[] arrayX5 = new bool[32];
            int startAddressX;
            foreach(var item in this.paketXAccessArray) {
                startAddressX = item.AccessArrayList[0].DeviceNo;

                // One 32-bit read per X packet; the buffer is reused for every packet.
                usb.ReadBitData(Usb.DeviceTypes.X, startAddressX, 32, arrayX5, 0);
                for(var i = 0; i < 32; i++) {
                    item.AccessArrayList[i].DeviceValue = arrayX5[i];
                }
            }
        }

        /// <summary>
        /// ランプ表示を更新する
        /// </summary>
        private void UpdatingLabels()
        {
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;
            foreach(AllocationLabelData data in ds.OutPutMonitorDataList) {
                // Tests bit Read_bit of the cached D value: a value of 6 with Read_bit 1 gives 6 &
                // 2 = 2, so the lamp is on.
                int temp = this.paketDAccessArray[data.Packet_D_Index].AccessArrayList[data.Little_D_Index].DeviceValue
                         & (1 << data.Read_bit);
                bool value = false;
                if(temp == 0) {
                    value = false;
                }
                else {
                    value = true;
                }

                // The lamp state is stored under the control id; OnDataChanged later repaints the
                // control.
                ds.SetLabelDeviceValue(data.Ctrl_id, value);
            }
        }

        /// <summary>
        /// ボタンの表示を更新する
        /// </summary>
        private void UpdatingButtons()
        {
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;
            if(ds.InputDataList != null) {
                foreach(ButtonData data in ds.InputDataList) {


                    // Each button takes its cached X bit, found through the packet and entry
                    // indexes set by SetXDeviceIndex.
                    ds.SetButtonDeviceValue(ds.InputDataList, data.Ctrl_id, this.paketXAccessArray[data.PacketIndex].AccessArrayList[data.LittleIndex].DeviceValue);

                }
            }
            // Buttons inside the mode tabs are updated the same way.
            foreach(ModeData mdata in ds.ModeDataList) {
                foreach(ButtonData data in mdata.Button_list) {
                    ds.SetButtonDeviceValue(mdata.Button_list, data.Ctrl_id, this.paketXAccessArray[data.PacketIndex].AccessArrayList[data.LittleIndex].DeviceValue);
                }
            }
        }

        /// <summary>
        /// モード切替TabControlの選択状態
        /// </summary>
        private void UpdatingTabSelect()
        {
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;

            // タブの選択状態
            foreach(ModeData data in ds.ModeDataList) {
                if(string.IsNullOrEmpty(data.Ctl_id) == false) {
                    // The first mode whose status bit is set selects its tab, and the method
                    // returns.
                    if((this.paketDAccessArray[data.Packet_r_index].AccessArrayList[data.Little_r_index].DeviceValue
                        & (1 << data.Read_bit)) != 0) {
                        if(data.Ctl_id == this.mode1TabItem.Name) {
                            this.mode1TabItem.IsSelected = true;
                            return;
                        }
                        else if(data.Ctl_id == this.mode2TabItem.Name) {
                            this.mode2TabItem.IsSelected = true;
                            return;
                        }
                        else if(data.Ctl_id == this.mode3TabItem.Name) {
                            this.mode3TabItem.IsSelected = true;
                            return;
                        }
                        else if(data.Ctl_id == this.mode4TabItem.Name) {
                            this.mode4TabItem.IsSelected = true;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// モード切替のチェック表示
        /// </summary>
        private void UpdatingModeCheck()
        {
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;
            foreach(ModeData data in ds.ModeDataList) {
                // Every mode is cleared first, then only the first mode whose bit is set is
                // marked, so at most one mode shows as active.
                ds.SetModeDeviceValue(data, data.Ctl_id, false);
            }

            foreach(ModeData data in ds.ModeDataList) {
                if(string.IsNullOrEmpty(data.Ctl_id) == false) {
                    if((this.paketDAccessArray[data.Packet_r_index].AccessArrayList[data.Little_r_index].DeviceValue
                        & (1 << data.Read_bit)) != 0) {
                        ds.SetModeDeviceValue(data, data.Ctl_id, true);
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// モード切替のコンボボックス表示
        /// </summary>
        private void UpdatingComboboxSelect()
        {
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;
            // コンボボックスの選択項目（ゲイン調整係数）
            if(this.mode1TabItem.Visibility == Visibility.Visible && this.mode1TabItem.IsSelected ||
                this.mode2TabItem.Visibility == Visibility.Visible && this.mode2TabItem.IsSelected ||
                this.mode3TabItem.Visibility == Visibility.Visible && this.mode3TabItem.IsSelected) {
                try {
                    // Defaults used when the selected tab's mode has no combo data.
                    int device_no = 8;
                    int device_length = 1;
                    // When neither mode1 nor mode2 is selected, the mode3 tab is used, which the
                    // condition above guarantees is selected.
                    TabItem selectedTab = this.mode1TabItem.IsSelected ? this.mode1TabItem : this.mode2TabItem.IsSelected ? this.mode2TabItem : this.mode3TabItem;
                    // After this loop, the values from the mode of the selected tab are used. When it
                    // has no combo data, 3 ... are replaced by device 8 with a length of 1.
                    foreach(ModeData modeData in ds.ModeDataList) {
                        if(modeData.Ctl_id != selectedTab.Name) {
                            continue;
                        }
                        if(modeData.CommoData != null) {
                            device_no = modeData.CommoData.Start_device_x_address;
                            device_length = modeData.CommoData.Device_data_Length;
                        }
                        else {
                            device_no = 8;
                            device_length = 1;
                        }
                    }

                    bool[] read_data = new bool[device_length];

                    usb.ReadBitData(Usb.DeviceTypes.X, device_no, device_length, read_data, 0);

                    int result = 0;
                    // Bits are summed lowest first, so true, false, true gives 5.
                    for(int i = 0; i < device_length; i++) {
                        if(read_data[i] == true) {
                            double temp = Math.Pow(2, i);
                            result = result + (int)temp;
                        }
                    }

                    // Values 0 to 8 are copied into all three SEL combos; anything higher leaves
                    // them unchanged.
                    if(result >= 0 && result <= 8) {
                        this.mode1ComboBox.Text = Convert.ToString(result);
                        this.mode2ComboBox.Text = Convert.ToString(result);
                        this.mode3ComboBox.Text = result.ToString();
                    }
                }
                catch(UsbException) {
                }
            }

            if(this.mode4TabItem.Visibility == Visibility.Visible && this.mode4TabItem.IsSelected) {
                try {
                    // Defaults for the mode4 tab when its mode has no combo data.
                    int device_no = 24;
                    int device_length = 1;

                    // GetModeData looks up the mode by tab name.
                    ModeData mdata = ds.GetModeData(this.mode4TabItem.Name);
                    if(mdata.CommoData != null) {
                        device_no = mdata.CommoData.Start_device_x_address;
                        device_length = mdata.CommoData.Device_data_Length;
                    }
                    else {
                        device_no = 24;
                        device_length = 1;
                    }

                    bool[] read_data = new bool[device_length];
                    usb.ReadBitData(Usb.DeviceTypes.X, device_no, device_length, read_data, 0);

                    int result = 0;
                    for(int i = 0; i < device_length; i++) {
                        if(read_data[i] == true) {
                            result = (int)Math.Pow(2, i) + result;
                        }
                    }

                    // Shows the first item whose text starts with the read number, as in
                    // mode4SetButton_Click.
                    foreach(var item in mode4ComboBox.Items) {
                        if(item.ToString().StartsWith(result.ToString())) {
                            this.mode4ComboBox.Text = item.ToString();
                            break;
                        }
                    }
                }
                catch(UsbException) {
                }
            }
        }

        /// <summary>
        /// Reloads every parameter text box and combo box from the device.
        /// </summary>
        private void UpdatingValue()
        {
            foreach(System.Windows.Controls.TextBox text in this.paratextList_) {
                this.UpdateTextBox(text);
            }
            foreach(System.Windows.Controls.ComboBox combo in this.paracomboList_) {
                this.UpdateComboBox(combo);
            }
        }
        private void UpdateTextBox(System.Windows.Controls.TextBox text)
        {
            // Reads the RAM value into the pending value and the EEPROM value into romValue,
            // unpacking the digit field when start is above 0; with 1203, start 3 and end 4, the
            // field is 12.
            int index = paraindexList_.IndexOf(text.Name);
            try {
                int val = usb.ReadLongData(Usb.DeviceTypes.R, paraList_[index].device, 0);
                if(paraList_[index].start > 0) {
                    val = (int)((val % Math.Pow(10, paraList_[index].end)) / Math.Pow(10, paraList_[index].start - 1));
                }
                // Dividing by decimalpoint and applying the format turns a raw 150 with
                // decimalpoint 100 into "1.50".
                paraList_[index].iniValue = (val / paraList_[index].decimalpoint).ToString(paraList_[index].format);
                // EEPROM側の値
                val = usb.ReadLongData(Usb.DeviceTypes.R, paraList_[index].device - EEPROM_TO_RAM_OFFSET, 0);
                if(paraList_[index].start > 0) {
                    val = (int)((val % Math.Pow(10, paraList_[index].end)) / Math.Pow(10, paraList_[index].start - 1));
                }
                paraList_[index].romValue = (val / paraList_[index].decimalpoint).ToString(paraList_[index].format);
            }
            catch {
            }
            // When the reads fail, the text shows the existing pending value, such as init_value
            // from the definition.
            text.Text = paraList_[index].iniValue;
            // The shown value is taken as the RAM value, so the box starts black with nothing
            // pending.
            paraList_[index].ramValue = paraList_[index].iniValue;
            text.Foreground = this.black;
        }
        private void UpdateComboBox(System.Windows.Controls.ComboBox combo)
        {
            // Same reads as UpdateTextBox, storing the raw field value as the combo index.
            int index = paracmbindexList_.IndexOf(combo.Name);
            try {
                int val = usb.ReadLongData(Usb.DeviceTypes.R, paracmbList_[index].device, 0);
                if(paracmbList_[index].start > 0) {
                    val = (int)((val % Math.Pow(10, paracmbList_[index].end)) / Math.Pow(10, paracmbList_[index].start - 1));

                }
                paracmbList_[index].iniValue = val;
                // EEPROM側の値
                val = usb.ReadLongData(Usb.DeviceTypes.R, paracmbList_[index].device - EEPROM_TO_RAM_OFFSET, 0);
                if(paracmbList_[index].start > 0) {
                    val = (int)((val % Math.Pow(10, paracmbList_[index].end)) / Math.Pow(10, paracmbList_[index].start - 1));
                }
                paracmbList_[index].romValue = val;
            }
            catch {
            }
            // The combo shows the RAM value, which is also recorded as its RAM state.
            combo.SelectedIndex = paracmbList_[index].iniValue;
            paracmbList_[index].ramValue = paracmbList_[index].iniValue;
            combo.Foreground = this.black;
        }
        /// <summary>
        /// C020の表示を更新する
        /// </summary>
        private void UpdatingSC020()
        {
            // Read as a long at D40 each tick and shown as an integer.
            this.C020textBox.Text = usb.ReadLongData(Usb.DeviceTypes.D, C020DeviceNum, 0).ToString();
        }

        /// <summary>
        /// 表示を全てクリア
        /// </summary>
        private void ClearAllControl()
        {
            // Turns every lamp, input button, mode button and mode mark off; ModeDataList is
            // expected to be non-null.
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;
            if(ds.OutPutMonitorDataList != null) {
                foreach(LabelData data in ds.OutPutMonitorDataList) {
                    ds.SetLabelDeviceValue(data.Ctrl_id, false);
                }
            }
            if(ds.InputDataList != null) {
                foreach(ButtonData data in ds.InputDataList) {
                    ds.SetButtonDeviceValue(ds.InputDataList, data.Ctrl_id, false);
                }
            }

            foreach(ModeData mdata in ds.ModeDataList) {
                if(mdata.Button_list != null) {
                    foreach(ButtonData data in mdata.Button_list) {
                        ds.SetButtonDeviceValue(mdata.Button_list, data.Ctrl_id, false);
                    }
                }
            }

            foreach(ModeData data in ds.ModeDataList) {
                if(data != null) {
                    if(string.IsNullOrEmpty(data.Ctl_id) == false) {
                        ds.SetModeDeviceValue(data, data.Ctl_id, false);
                    }
                }
            }
        }

        /// <summary>
        /// 通信先のデバイスが合っているか
        /// </summary>
        /// <returns>使用可能なら、True</returns>
        private bool IsConnectionOK()
        {
            // Records the connected device name when the global holds a string; the result itself
            // depends only on whether the link is open.
            GlobalVariableSet globals = GlobalVariableSet.Instance;
            if(globals.Contains(GlobalVariableSet.GlobalKeys.DeviceName) && globals.GetValueType(GlobalVariableSet.GlobalKeys.DeviceName) == typeof(string)) {
                this.switchType = (globals.GetValue(GlobalVariableSet.GlobalKeys.DeviceName)) as string;
            }

            return usb.IsOpen;
        }

        /// <summary>
        /// ウィンドウのコントロールの初期化
        /// </summary>
        private void initControlSub(object obj)
        {
            // Walks the visual content recursively, applies captions and addresses from the
            // settings to matching controls, and registers them by name for OnDataChanged.
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;
            if(obj is StackPanel) {

                foreach(object item in (((StackPanel)obj).Children)) {
                    this.initControlSub(item);
                }
            }
            else if(obj is Grid) {

                foreach(object item in ((Grid)obj).Children) {
                    this.initControlSub(item);
                }
            }
            else if(obj is GroupBox) {
                GroupBox group = obj as GroupBox;
                this.initControlSub(group.Content);
            }
            else if(obj is System.Windows.Controls.Primitives.UniformGrid) {
                foreach(object item in ((System.Windows.Controls.Primitives.UniformGrid)obj).Children) {
                    this.initControlSub(item);
                }
            }
            else if(obj is TabControl) {
                // Every item of a TabControl is expected to be a TabItem.
                foreach(TabItem item in ((TabControl)obj).Items) {
                    this.initControlSub(item);
                }
            }
            else if(obj is TabItem) {
                TabItem item = obj as TabItem;

                // Tab items are registered so the mode-on color can be applied to their headers.
                this.addTarget(item.Name, obj);

                this.initControlSub(item.Content);
                // A tab with no matching mode gets an empty caption.
                string caption = "";
                foreach(ModeData modeData in ds.ModeDataList) {
                    if(item.Name == modeData.Ctl_id) {
                        caption = modeData.Caption;
                    }
                }
                ((System.Windows.Controls.TextBlock)item.Header).Text = caption;
            }
            else if(obj is Label) {
                // Labels that are not switch-box labels are only containers, so their content is
                // walked instead.
                SwitchBoxLabel label = obj as SwitchBoxLabel;

                if(label == null) {
                    // SwitchBoxLabel以外はその中身を見る。
                    Label lbl = obj as Label;
                    this.initControlSub(lbl.Content);
                }
                else {
                    if(ds.OutPutMonitorDataList != null) {
                        for(int i = 0; i < ds.OutPutMonitorDataList.Count; i++) {
                            if(ds.OutPutMonitorDataList[i].Ctrl_id == label.Name) {

                                // Properties come from the monitor entry whose id matches the
                                // label name; the last match wins.
                                label.Caption = ds.OutPutMonitorDataList[i].Caption;
                                label.Tooltip = ds.OutPutMonitorDataList[i].Tooltip;
                                label.On_color = ds.OutPutMonitorDataList[i].On_color;
                                label.Off_color = ds.OutPutMonitorDataList[i].Off_color;

                                label.Device_x_address = ds.OutPutMonitorDataList[i].Device_x_address;
                            }
                        }
                    }
                    if(ds.OutPutMonitorDataList != null) {
                        this.addTarget(label.Name, obj);
                    }
                }
            }
            else if(obj is SwitchBoxBaseButton) {
                // SwitchBoxBaseButton is checked before MomentaryToggleButton, so a control that
                // is both is handled here.
                SwitchBoxBaseButton button = obj as SwitchBoxBaseButton;

                if(ds.InputDataList != null) {
                    for(int i = 0; i < ds.InputDataList.Count; i++) {
                        if(ds.InputDataList[i].Ctrl_id == button.Name) {
                            button.Caption = ds.InputDataList[i].Caption;
                            button.Tooltip = ds.InputDataList[i].Tooltip;

                            button.Device_x_address = ds.InputDataList[i].Device_x_address;
                            button.Is_Italic = ds.InputDataList[i].Is_Italic;
                        }
                    }
                }

                // モード切替で入力されるもの
                foreach(ModeData modeData in ds.ModeDataList) {
                    // Mode buttons override input-list values when they share a name, because they
                    // are applied afterwards.
                    for(int i = 0; i < modeData.Button_list.Count; i++) {
                        if(modeData.Button_list[i].Ctrl_id == button.Name) {
                            button.Caption = modeData.Button_list[i].Caption;
                            button.Tooltip = modeData.Button_list[i].Tooltip;

                            button.Device_x_address = modeData.Button_list[i].Device_x_address;
                            button.Is_Italic = modeData.Button_list[i].Is_Italic;

                        }
                    }
                }

                // Registers the button and hooks its CheckChanged to ControlChangedEventHandler,
                // through which presses reach OnControlChanged.
                if(ds.InputDataList != null || ds.GetModeData(this.mode4TabItem.Name).Button_list != null) {
                    this.addTarget(button.Name, obj);

                    button.CheckChanged += new EventHandler(ControlChangedEventHandler);
                }
            }
            else if(obj is MomentaryToggleButton) {
                MomentaryToggleButton button = obj as MomentaryToggleButton;

                if(ds.InputDataList != null) {
                    for(int i = 0; i < ds.InputDataList.Count; i++) {
                        if(ds.InputDataList[i].Ctrl_id == button.Name) {
                            // SetProperties applies caption, tooltip, address and italic flag
                            // together.
                            button.SetProperties(ds.InputDataList[i].Caption,
                                ds.InputDataList[i].Tooltip,
                                ds.InputDataList[i].Device_x_address,
                                ds.InputDataList[i].Is_Italic);
                        }
                    }
                }

                // モード切替で入力されるもの
                foreach(ModeData modeData in ds.ModeDataList) {
                    for(int i = 0; i < modeData.Button_list.Count; i++) {
                        if(modeData.Button_list[i].Ctrl_id == button.Name) {
                            button.SetProperties(modeData.Button_list[i].Caption,
                            modeData.Button_list[i].Tooltip,
                            modeData.Button_list[i].Device_x_address,
                            modeData.Button_list[i].Is_Italic);
                        }
                    }
                }

                // Registration and the event hook are set up the same way as for base buttons.
                if(ds.InputDataList != null || ds.GetModeData(this.mode1TabItem.Name).Button_list != null
                    || ds.GetModeData(this.mode2TabItem.Name).Button_list != null || ds.GetModeData(this.mode3TabItem.Name).Button_list != null
                    || ds.GetModeData(this.mode4TabItem.Name).Button_list != null) {
                    this.addTarget(button.Name, obj);

                    button.SetCheckChangedEventHandler(new EventHandler(ControlChangedEventHandler));
                }
            }
        }

        /// <summary>
        /// ターゲットを追加する
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="obj">要素名</param>
        private void addTarget(string key, object obj)
        {
            // Several controls can share one name key, and all of them are kept in its list.
            List<object> list;
            if(this.targetObjectDictionary.ContainsKey(key)) {
                list = this.targetObjectDictionary[key];
            }
            else {
                list = new List<object>();
                this.targetObjectDictionary[key] = list;
            }
            list.Add(obj);
        }

        /// <summary>
        /// 可視化している項目があるか調べる
        /// </summary>
        /// <param name="obj">比べるObject</param>
        /// <returns>可視化している項目があればTrue</returns>
        private bool CheckVisibleContents(object obj)
        {
            // Returns true when any switch-box label or momentary button inside the Grid tree is
            // visible; only Grids are descended, and any other control counts as hidden.
            bool ret = false;

            if(obj is Grid) {
                foreach(object item in ((Grid)obj).Children) {
                    ret = CheckVisibleContents(item);
                    if(ret) break;
                }
            }
            else if(obj is SwitchBoxLabel) {
                if((((SwitchBoxLabel)obj).Visibility) == Visibility.Visible) {
                    ret = true;
                }
            }
            else if(obj is MomentaryToggleButton) {
                if((((MomentaryToggleButton)obj).Visibility) == Visibility.Visible) {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// コントロールの一括初期化
        /// </summary>
        private void InitControls()
        {
            // Order matters: the dictionary is reset, controls are configured, empty groups
            // hidden, combos filled, parameter controls resolved and their values read.
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;

            targetObjectDictionary = new Dictionary<string, List<object>>();

            // 各コントロールに設定を反映する。
            this.initControlSub(this.Content);

            // タブを表示するか、表示しないか
            this.InitTabVisibility(ds);

            // 入力シグナルを表示するか、表示しないかを決める。

            if(!this.CheckVisibleContents(this.mode1InputSignalGroupBox.Content)) {
                // An input group box with no visible control is collapsed.
                this.mode1InputSignalGroupBox.Visibility = Visibility.Collapsed;
            }

            if(!this.CheckVisibleContents(this.mode2InputSignalGroupBox.Content)) {
                this.mode2InputSignalGroupBox.Visibility = Visibility.Collapsed;
            }

            if(!this.CheckVisibleContents(this.mode3InputSignalGroupBox.Content)) {
                this.mode3InputSignalGroupBox.Visibility = Visibility.Collapsed;
            }

            if(!this.CheckVisibleContents(this.mode4InputSignalGroupBox.Content)) {
                this.mode4InputSignalGroupBox.Visibility = Visibility.Collapsed;
            }

            // Fills the mode combos from their candidate captions.
            this.InitCommbobox(ds);

            // ここに通信が入っている場合は、通信がしていないとtrueに誤認してしまう。
            if(!this.usb.IsOpen) {
                this.InitTabSelect(ds);
            }

            //パラメータリストを設定する。
            makeparacontrolList();

            // Items must exist before UpdatingValue sets SelectedIndex from the device.
            makeparacomboini();

            // Reads parameters even when disconnected; the read errors are caught in UpdateTextBox
            // and UpdateComboBox.
            UpdatingValue();
        }

        /// <summary>
        /// タブの表示の初期化
        /// </summary>
        private void InitTabVisibility(SwitchBoxDataSetCommon ds)
        {
        }

        /// <summary>
        /// コンボボックスの初期化
        /// </summary>
        private void InitCommbobox(SwitchBoxDataSetCommon ds)
        {
            // A mode whose id matches none of the four tabs falls back to the mode1 combo.
            foreach(ModeData mode_data in ds.ModeDataList) {

                System.Windows.Controls.ComboBox combo_box = this.mode1ComboBox;
                switch(mode_data.Ctl_id) {
                    case "mode1TabItem":
                        combo_box = this.mode1ComboBox;
                        break;
                    case "mode2TabItem":
                        combo_box = this.mode2ComboBox;
                        break;
                    case "mode3TabItem":
                        combo_box = this.mode3ComboBox;
                        break;
                    case "mode4TabItem":
                        combo_box = this.mode4ComboBox;
                        break;
                }
                combo_box.Items.Clear();

                // Candidate is split on '|', so "0|1|2" gives three items and index 0 is selected;
                // a text without '|' gives a single item.
                string[] temp_candidate = mode_data.CommoData.Candidate.Split('|');
                if(temp_candidate != null && temp_candidate.Length > 0) {
                    foreach(string item in temp_candidate) {
                        combo_box.Items.Add(item);
                    }
                    combo_box.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// パラメータ変更テキストボックスのアドレスをリスト化する
        /// </summary>
        private void makeparacontrolList()
        {
            // Resolves each parameter name to its named control field; a name with no field
            // throws, and a field that is not a TextBox is skipped, which shifts later controls
            // out of line with paraList_.
            foreach(var para in paraindexList_) {
                var field = this.GetType().GetField(para, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var value = field.GetValue(this);
                var textbox = value as System.Windows.Controls.TextBox;
                if(textbox != null) {
                    paratextList_.Add(textbox);
                }
            }
            // Combo parameters are resolved the same way into paracomboList_.
            foreach(var cmb in paracmbindexList_) {
                var field = this.GetType().GetField(cmb, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var value = field.GetValue(this);
                var combo = value as System.Windows.Controls.ComboBox;
                if(combo != null) {
                    paracomboList_.Add(combo);
                }
            }
        }

        /// <summary>
        /// ComboBoxのパラメータを入力する
        /// </summary>
        private void makeparacomboini()
        {
            foreach(var combo in paracomboList_) {
                this.makeparacombo(combo);
            }
        }
        private void makeparacombo(System.Windows.Controls.ComboBox combo)
        {
            // Fills the combo from the candidate captions of its parameter definition and selects
            // index 0.
            int index = paracmbindexList_.IndexOf(combo.Name);
            string[] temp_candidate = paracmbList_[index].candidate_caption.Split('|');
            if(temp_candidate != null) {
                foreach(string item in temp_candidate) {
                    combo.Items.Add(item);
                }
                combo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 標準のタブの初期化
        /// </summary>
        private void InitTabSelect(SwitchBoxDataSetCommon ds)
        {
            // The first mode flagged as default selected whose id names one of the four tabs is
            // selected.
            foreach(ModeData mtdata in ds.ModeDataList) {
                if(mtdata.IsDefaultSelect) {
                    if(this.mode1TabItem.Name == mtdata.Ctl_id) {
                        this.mode1TabItem.IsSelected = true;
                        break;
                    }
                    else if(this.mode2TabItem.Name == mtdata.Ctl_id) {
                        this.mode2TabItem.IsSelected = true;
                        break;
                    }
                    else if(this.mode3TabItem.Name == mtdata.Ctl_id) {
                        this.mode3TabItem.IsSelected = true;
                        break;
                    }
                    else if(this.mode4TabItem.Name == mtdata.Ctl_id) {
                        this.mode4TabItem.IsSelected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// デバイスの読み出し辞書を全て設定する
        /// </summary>
        private void SetDictionary()
        {
            // D packets first, then X packets; both write read indexes into the label, button and
            // mode entries.
            this.Create_D_AccessArray();
            this.Create_X_AccessArray();
        }

        /// <summary>
        /// デバイスのDラインの読み出し辞書を作成する
        /// </summary>
        private void Create_D_AccessArray()
        {
            // Collects the D device numbers of all monitor labels and modes keyed by control id; a
            // repeated id makes SortedDictionary.Add throw.
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;
            SortedDictionary<string, int> longDictionary = new SortedDictionary<string, int>();

            foreach(AllocationLabelData subData in ds.OutPutMonitorDataList) {
                Usb.DeviceTypes deviceType;
                int deviceNo;
                // SplitDeviceCode separates the device code into type and number; only the number
                // is used.
                ZalroRo.Application.Usb.Usb.SplitDeviceCode(subData.Device_d_address, out deviceType, out deviceNo);
                longDictionary.Add(subData.Ctrl_id, deviceNo);
            }
            foreach(ModeData subed in ds.ModeDataList) {
                Usb.DeviceTypes deviceType;
                int deviceNo;
                ZalroRo.Application.Usb.Usb.SplitDeviceCode(subed.Device_d_address, out deviceType, out deviceNo);
                longDictionary.Add(subed.Ctl_id, deviceNo);
            }
            // Max and Min throw on an empty set, so at least one label or mode is required.
            var max = longDictionary.Values.Max();
            var min = longDictionary.Values.Min();

            var sortFirstList = new List<int>();
            // Every number from min to max is listed, used or not.
            for(int i = min; i < max + 1; i++) {
                sortFirstList.Add(i);
            }

            sortFirstList.Sort();

            int checkMin = sortFirstList.Min();
            int checkMax = sortFirstList.Max();

            // The D packet count comes from the address span. Device numbers step by 2 and there
            // are 14 per packet. For example, min 100 and max 130 give 30 / 2 + 1 = 16 devices,
            // 16 / 14 = 1 remainder 2, so 2 packets. A span below 2 still gives one packet.
            int boardNum = 0;
            if((checkMax - checkMin) / 2 == 0) {
                boardNum = 1;
            }
            else {
                boardNum = (((checkMax - checkMin) / 2) + 1) / 14;
            }
            if((checkMax - checkMin) / 2 != 0 && (((checkMax - checkMin) / 2) + 1) % 14 > 0)
                boardNum++;

            this.paketDAccessArray = new PaketDAccessArray[boardNum];

            for(int i = 0; i < boardNum; i++) {
                this.paketDAccessArray[i] = new PaketDAccessArray();

                for(int y = 0; y < sortFirstList.Count; y++) {
                    // An even number not yet held by any packet starts a run of 14 entries
                    // stepping by 2, which is assigned to packet i.
                    if(((sortFirstList[y] % 2) <= 0) && (this.IsExist_long_D_DeviceAddress(this.paketDAccessArray, sortFirstList, y) == false)) {
                        AccessArray[] accessList = new AccessArray[14];

                        for(int count = 0; count < 14; count++) {
                            accessList[count] = new AccessArray();
                            // Labels and modes whose D device equals this entry record packet i
                            // and the entry position as their read indexes.
                            accessList[count].DeviceNo = sortFirstList[y] + (count * 2);
                            foreach(AllocationLabelData subData in ds.OutPutMonitorDataList) {
                                Usb.DeviceTypes deviceType;
                                int deviceNo;
                                Usb.SplitDeviceCode(subData.Device_d_address, out deviceType, out deviceNo);
                                if(deviceNo == accessList[count].DeviceNo) {
                                    subData.Packet_D_Index = i;
                                    subData.Little_D_Index = count;
                                }
                            }

                            foreach(ModeData subdc in ds.ModeDataList) {
                                Usb.DeviceTypes deviceType;
                                int deviceNo;
                                Usb.SplitDeviceCode(subdc.Device_d_address, out deviceType, out deviceNo);
                                if(deviceNo == accessList[count].DeviceNo) {
                                    subdc.Packet_r_index = i;
                                    subdc.Little_r_index = count;
                                }
                            }
                        }
                        this.paketDAccessArray[i].AccessArrayList = accessList;
                    }
                }
            }
        }

        /// <summary>
        /// デバイスのXラインの読み出し辞書を作成する
        /// </summary>
        private void Create_X_AccessArray()
        {

            // Builds X packets of 32 consecutive addresses covering every button and label
            // address.
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;

            SortedDictionary<string, int> device_x_List = new SortedDictionary<string, int>();

            SortedDictionary<string, int> data = this.GetAllXAddress(ds);

            var max = data.Values.Max();
            var min = data.Values.Min();

            // Packet count is the address span divided by 32, rounded up: min 0 and max 39 span
            // 40, giving 1 remainder 8, so 2 packets.
            int boardNum = ((max - min + 1) / 32);
            if((max - min + 1) % 32 > 0)
                boardNum++;

            this.paketXAccessArray = new PaketXAccessArray[boardNum];

            List<int> sortFirstList = new List<int>();
            for(int i = min; i < max + 1; i++) {
                sortFirstList.Add(i);
            }

            sortFirstList.Sort();

            for(int i = 0; i < boardNum; i++) {
                this.paketXAccessArray[i] = new PaketXAccessArray();

                for(int y = 0; y < sortFirstList.Count; y++) {
                    // A number not yet held by any packet starts a run of 32 consecutive addresses
                    // assigned to packet i.
                    if(this.IsExist_long_X_DeviceAddress(this.paketXAccessArray, sortFirstList, y) == false) {

                        AccessBitArray[] accessList = new AccessBitArray[32];

                        for(int count = 0; count < 32; count++) {
                            accessList[count] = new AccessBitArray();
                            accessList[count].DeviceNo = sortFirstList[y] + count;
                            // Every item at this address records packet i and the position in the
                            // run.
                            this.SetXDeviceIndex(i, count, accessList[count].DeviceNo);
                        }
                        this.paketXAccessArray[i].AccessArrayList = accessList;
                    }
                }
            }

        }

        /// <summary>
        /// データからX用のアドレス一覧を取得する
        /// </summary>
        /// <param name="data">制御データ</param>
        /// <returns>Xデバイスの一覧</returns>
        private SortedDictionary<string, int> GetAllXAddress(SwitchBoxDataSetCommon data)
        {
            // Keyed by control id, so a repeated id across monitor labels, inputs and mode buttons
            // makes Add throw.
            SortedDictionary<string, int> list = new SortedDictionary<string, int>();
            if(data.OutPutMonitorDataList != null) {
                foreach(LabelData item in data.OutPutMonitorDataList) {
                    list.Add(item.Ctrl_id, item.Device_x_address);
                }
            }
            if(data.InputDataList != null) {
                foreach(ButtonData item in data.InputDataList) {
                    list.Add(item.Ctrl_id, item.Device_x_address);
                }
            }
            foreach(ModeData item in data.ModeDataList) {
                if(item.Button_list != null) {
                    foreach(ButtonData subItem in item.Button_list) {
                        list.Add(subItem.Ctrl_id, subItem.Device_x_address);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 読み出し配列にアドレスを設定する
        /// </summary>
        /// <param name="bigArrayIndex">配列のインデックス</param>
        /// <param name="littleIndex">小さい配列のインデックス</param>
        /// <param name="address">デバイス番号</param>
        private void SetXDeviceIndex(int bigArrayIndex, int littleIndex, int address)
        {
            // Every item whose X address matches gets the indexes; a later call for the same
            // address overwrites them.
            SwitchBoxDataSetCommon ds = this.Data as SwitchBoxDataSetCommon;
            if(ds.OutPutMonitorDataList != null) {
                foreach(LabelData item in ds.OutPutMonitorDataList) {
                    if(address == item.Device_x_address) {
                        item.PacketIndex = bigArrayIndex;
                        item.LittleIndex = littleIndex;
                    }
                }
            }
            if(ds.InputDataList != null) {
                foreach(ButtonData item in ds.InputDataList) {
                    if(address == item.Device_x_address) {
                        item.PacketIndex = bigArrayIndex;
                        item.LittleIndex = littleIndex;
                    }
                }
            }
            foreach(ModeData item in ds.ModeDataList) {
                if(item.Button_list != null) {
                    foreach(ButtonData subItem in item.Button_list) {
                        if(address == subItem.Device_x_address) {
                            subItem.PacketIndex = bigArrayIndex;
                            subItem.LittleIndex = littleIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 引数で指定した rlongデバイス番号が存在しているか
        /// </summary>
        private bool IsExist_R_DeviceAddress(PaketRAccessArray[] paketRAccessArray, List<int> sortedList, int index)
        {
            // True when the number at index is already held by any packet's 14 entries; null
            // packets and entries are skipped.
            bool ret = false;

            foreach(var i in paketRAccessArray) {
                if(i != null) {
                    for(int y = 0; y < 14; y++) {
                        if(i.AccessArrayList[y] != null) {
                            if(sortedList[index] == i.AccessArrayList[y].DeviceNo) {
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// 引数で指定した長デバイス番号が存在しているか
        /// </summary>
        private bool IsExist_long_D_DeviceAddress(PaketDAccessArray[] packetDArrayList, List<int> sortedList, int index)
        {
            // Same check for D packets; break leaves only the inner loop, and ret stays true.
            bool ret = false;

            foreach(var packetDArray in packetDArrayList) {
                if(packetDArray != null) {
                    for(int i = 0; i < 14; i++) {
                        if(packetDArray.AccessArrayList[i] != null) {
                            if(sortedList[index] == packetDArray.AccessArrayList[i].DeviceNo) {
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 引数で指定したbitデバイス番号が存在しているか
        /// </summary>
        private bool IsExist_long_X_DeviceAddress(PaketXAccessArray[] packetXArrayList, List<int> sortedList, int index)
        {
            // Same check for X packets of 32 entries.
            bool ret = false;

            foreach(var packetXArray in packetXArrayList) {
                if(packetXArray != null) {
                    for(int i = 0; i < 32; i++) {
                        if(packetXArray.AccessArrayList[i] != null) {
                            if(sortedList[index] == packetXArray.AccessArrayList[i].DeviceNo) {
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 設定ファイルを読み込む
        /// </summary>
        private void ReadSettingFile()
        {
            // GetElementsByTagName matches at any depth, while SelectNodes follows the given path
            // from the root.
            XmlDocument xmlDoc = XmlDocuments.GetXmlDocument(this.FileName);
            XmlNodeList output_monitor_NodeList = xmlDoc.GetElementsByTagName("output_monitor");
            XmlNode monitor = xmlDoc.SelectSingleNode("settings/output_monitor/m_signal");
            XmlNodeList input_NodeList = xmlDoc.GetElementsByTagName("input");

            XmlNodeList mode_NodeList = xmlDoc.GetElementsByTagName("mode");

            XmlNodeList pulsemode_NodeList = xmlDoc.GetElementsByTagName("pulse_mode");
            XmlNodeList speedmode_NodeList = xmlDoc.GetElementsByTagName("speed_mode");
            XmlNodeList torquemode_NodeList = xmlDoc.GetElementsByTagName("torque_mode");
            XmlNodeList ncmode_NodeList = xmlDoc.GetElementsByTagName("nc_mode");
            XmlNodeList paraNodelist = xmlDoc.GetElementsByTagName("parameters");
            XmlNodeList itmnodelist = xmlDoc.SelectNodes("settings/controls/item");
            XmlNodeList paranodelist = xmlDoc.SelectNodes("settings/parameterstooltips/item");

            bool isException = false;

            // Collects recoverable problems, such as a bad bool or color replaced by a default;
            // hard problems throw and are mapped to messages in OnInitialized.
            isException = this.ReadAllocationLabelDataNode(output_monitor_NodeList);

            this.input_list = new List<ButtonData>();

            // Every element child of every input node becomes one button entry.
            foreach(var node_input in input_NodeList) {
                foreach(XmlNode childnode in ((XmlNode)node_input).ChildNodes) {
                    if(childnode.NodeType == XmlNodeType.Element) {
                        bool ck_input_integrity = false;
                        ButtonData data = new ButtonData();
                        foreach(XmlAttribute attribute in childnode.Attributes) {
                            if(attribute.Name == "ctrl_id") {
                                data.Ctrl_id = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if(attribute.Name == "caption") {
                                data.Caption = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if(attribute.Name == "tooltip") {
                                data.Tooltip = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if(attribute.Name == "device_x_address") {
                                // An empty address leaves the integrity flag false, which throws
                                // as a missing item after the attributes.
                                if(string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute))) {
                                    ck_input_integrity = false;
                                }
                                else {
                                    int tempdevice;
                                    if(int.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out tempdevice)) {
                                        // The flag is set before the range check, but an address
                                        // outside 0..255 throws anyway.
                                        ck_input_integrity = true;
                                        if(tempdevice >= 0 && tempdevice <= 255) {
                                            data.Device_x_address = tempdevice;
                                        }
                                        else {
                                            throw new InvalidCastException();
                                        }
                                    }
                                    else {
                                        throw new InvalidCastException();
                                    }

                                }
                            }
                            else if(attribute.Name == "is_Italic") {
                                if(string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute))) {
                                    data.Is_Italic = false;
                                }
                                else {
                                    bool temp_is_Italic;
                                    if(bool.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out temp_is_Italic)) {
                                        data.Is_Italic = temp_is_Italic;
                                    }
                                    else {
                                        isException = true;
                                        data.Is_Italic = false;
                                    }
                                }
                            }


                        }
                        // ctrl_id, caption and a numeric device_x_address are required for each
                        // input.
                        if(string.IsNullOrEmpty(data.Ctrl_id) || string.IsNullOrEmpty(data.Caption) || (ck_input_integrity == false)) {
                            throw new Exception();
                        }
                        this.input_list.Add(data);
                    }
                }
            }

            // |= keeps any earlier recoverable problem.
            isException |= this.ReadModeNodeList(mode_NodeList);

            isException |= ReadParaNodeList(paraNodelist);

            // Tooltip items are applied one by one; an error in one item is ignored and the rest
            // continue.
            foreach(XmlNode element in itmnodelist) {
                try {
                    string tooltip = "";
                    string name = LanguageXmlSettings.getTranslatedValue(element.Attributes["name"]);
                    if(LanguageXmlSettings.GetTargetAttributeValue(element, "tooltip", out tooltip)) {
                        SetTooltips(name, tooltip);
                    }
                }
                catch(Exception e) {

                }
            }
            foreach(XmlNode element in paranodelist) {
                try {
                    string tooltip = "";
                    string name = LanguageXmlSettings.getTranslatedValue(element.Attributes["name"]);
                    if(LanguageXmlSettings.GetTargetAttributeValue(element, "tooltip", out tooltip)) {
                        this.SetTooltips(name, tooltip);
                    }
                }
                catch(Exception e) {

                }
            }
            // Recoverable problems are reported once, after everything has been read.
            if(isException) {
                System.Windows.MessageBox.Show(this.SETTING_FILE_ERROR, ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads each mode element with its signal buttons and combo settings into modeList_ and
        /// returns whether a recoverable problem was found.
        /// </summary>
        private bool ReadModeNodeList(XmlNodeList nodeList)
        {
            bool isException = false;
            foreach(XmlNode node_mode in nodeList) {
                // A new entry is made for every node, but only element nodes are added to the
                // list.
                ModeData data = new ModeData();
                if(node_mode.NodeType == XmlNodeType.Element) {
                    XmlAttributeCollection childattributes = node_mode.Attributes;
                    if(childattributes != null) {
                        bool ck_write_d_integrity = false;
                        bool ck_start_w_x_integrity = false;
                        bool ck_data_length_integrity = false;

                        foreach(XmlAttribute attribute in childattributes) {
                            if(attribute.Name == "mode_ctrl_id") {
                                string str1 = LanguageXmlSettings.getTranslatedValue(attribute);
                                data.Ctl_id = str1;
                            }
                            else if(attribute.Name == "caption") {
                                string str = LanguageXmlSettings.getTranslatedValue(attribute);
                                data.Caption = str;
                            }
                            else if(attribute.Name == "is_selected") {
                                // An unparseable is_selected is flagged and treated as true.
                                bool temp;
                                if(bool.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out temp)) {
                                    data.IsDefaultSelect = temp;
                                }
                                else {
                                    isException = true;
                                    data.IsDefaultSelect = true;
                                }
                            }
                            else if(attribute.Name == "mode_write_address") {
                                // The write address must be an integer in 0..255; its two low bits
                                // are what ModeTabControl_SelectionChanged writes.
                                string value = LanguageXmlSettings.getTranslatedValue(attribute);
                                if(string.IsNullOrEmpty(value)) {
                                    ck_write_d_integrity = false;
                                }
                                else {
                                    int tempvalue;
                                    if(int.TryParse(value, out tempvalue)) {
                                        if(tempvalue >= 0 && tempvalue <= 255) {
                                            data.Device_x_write_address = tempvalue;
                                            ck_write_d_integrity = true;
                                        }
                                        else {
                                            throw new InvalidCastException();
                                        }
                                    }
                                    else {
                                        throw new InvalidCastException();
                                    }
                                }
                            }
                            else if(attribute.Name == "mode_start_w_address") {
                                // The X address where those two bits start; same 0..255 rule.
                                string value = LanguageXmlSettings.getTranslatedValue(attribute);
                                if(string.IsNullOrEmpty(value)) {
                                    ck_start_w_x_integrity = false;
                                }
                                else {
                                    int tempint;
                                    if(int.TryParse(value, out tempint)) {
                                        if(tempint >= 0 && tempint <= 255) {
                                            data.Device_x_start_address = tempint;
                                            ck_start_w_x_integrity = true;
                                        }
                                        else {
                                            throw new InvalidCastException();
                                        }
                                    }
                                    else {
                                        throw new InvalidCastException();
                                    }
                                }
                            }
                            else if(attribute.Name == "mode_read_address") {
                                // The read address is the third required value and sets the third
                                // integrity flag.
                                string value = LanguageXmlSettings.getTranslatedValue(attribute);
                                if(string.IsNullOrEmpty(value)) {
                                    ck_data_length_integrity = false;
                                }
                                else {
                                    int tempint;
                                    if(int.TryParse(value, out tempint)) {
                                        if(tempint >= 0 && tempint <= 255) {
                                            data.Device_x_read_address = tempint;
                                            ck_data_length_integrity = true;
                                        }
                                        else {
                                            throw new InvalidCastException();
                                        }
                                    }
                                    else {
                                        throw new InvalidCastException();
                                    }
                                }
                            }
                            else if(attribute.Name == "device_d_address") {
                                string str = LanguageXmlSettings.getTranslatedValue(attribute);
                                data.Device_d_address = str;
                            }
                            else if(attribute.Name == "read_bit") {
                                // An unparseable read_bit falls back to 1; a missing attribute
                                // leaves the default.
                                string str = LanguageXmlSettings.getTranslatedValue(attribute);
                                int value = 0;
                                if(int.TryParse(str, out value)) {
                                    data.Read_bit = value;
                                }
                                else {
                                    data.Read_bit = 1;
                                }
                            }
                        }
                        // Write, start and read addresses and the mode id are required; the
                        // caption is optional.
                        if((ck_write_d_integrity == false) || (ck_start_w_x_integrity == false) || (ck_data_length_integrity == false)
                        || string.IsNullOrEmpty(data.Ctl_id)) {
                            throw new Exception();
                        }
                    }

                    // Button_list and CommoData are always created, even when the mode has no such
                    // children.
                    data.Button_list = new List<ButtonData>();
                    data.CommoData = new CommboBoxData();
                    foreach(XmlNode childnode in node_mode.ChildNodes) {
                        bool ck_device_x_integrity = false;
                        var attributes = childnode.Attributes;
                        // signal children become the mode's buttons, with the same rules as input
                        // buttons.
                        if(childnode.Name == "signal") {
                            ButtonData buttondata = new ButtonData();
                            foreach(XmlAttribute attribute in attributes) {
                                if(attribute.Name == "ctrl_id") {
                                    buttondata.Ctrl_id = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                                else if(attribute.Name == "caption") {
                                    buttondata.Caption = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                                else if(attribute.Name == "tooltip") {
                                    buttondata.Tooltip = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                                else if(attribute.Name == "device_x_address") {
                                    if(string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute))) {
                                        ck_device_x_integrity = false;
                                    }
                                    else {
                                        int tempdevice;
                                        if(int.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out tempdevice)) {
                                            ck_device_x_integrity = true;
                                            if(tempdevice >= 0 && tempdevice <= 255) {
                                                buttondata.Device_x_address = tempdevice;
                                            }
                                            else {
                                                throw new InvalidCastException();
                                            }

                                        }
                                        else {
                                            throw new InvalidCastException();
                                        }
                                    }
                                }
                                else if(attribute.Name == "is_Italic") {
                                    if(string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute))) {
                                        buttondata.Is_Italic = false;
                                    }
                                    else {
                                        bool temp_is_Italic;
                                        if(bool.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out temp_is_Italic)) {
                                            buttondata.Is_Italic = temp_is_Italic;
                                        }
                                        else {
                                            isException = true;
                                            buttondata.Is_Italic = false;
                                        }
                                    }
                                }

                            }
                            // Each signal needs ctrl_id, caption and a numeric device_x_address.
                            if(string.IsNullOrEmpty(buttondata.Ctrl_id) || string.IsNullOrEmpty(buttondata.Caption)
                            || (ck_device_x_integrity == false)) {
                                throw new Exception();
                            }
                            data.Button_list.Add(buttondata);
                        }

                        else if(childnode.Name == "combobox") {
                            // The combobox child sets the mode's X start address, bit length,
                            // candidate captions and tooltip.
                            bool ck_output_integrity = false;
                            foreach(XmlAttribute attribute in attributes) {
                                if(attribute.Name == "start_device_x_address") {
                                    string value = LanguageXmlSettings.getTranslatedValue(attribute);
                                    if(string.IsNullOrEmpty(value)) {
                                        ck_output_integrity = false;
                                    }
                                    else {
                                        int tempint;
                                        if(int.TryParse(value, out tempint)) {
                                            ck_output_integrity = true;
                                            if(tempint >= 0 && tempint <= 255) {
                                                data.CommoData.Start_device_x_address = tempint;
                                            }
                                            else {
                                                throw new InvalidCastException();
                                            }
                                        }
                                        else {
                                            throw new InvalidCastException();
                                        }
                                    }
                                }

                                // The bit length falls back to 3 when it is empty, not an integer
                                // or outside 0..255.
                                if(attribute.Name == "device_data_length") {
                                    string value = LanguageXmlSettings.getTranslatedValue(attribute);
                                    if(string.IsNullOrEmpty(value)) {
                                        data.CommoData.Device_data_Length = 3;//3ビットに固定されてる
                                    }
                                    else {
                                        int tempint;
                                        if(int.TryParse(value, out tempint)) {
                                            if(tempint >= 0 && tempint <= 255) {
                                                data.CommoData.Device_data_Length = tempint;
                                            }
                                            else {
                                                data.CommoData.Device_data_Length = 3;
                                            }
                                        }
                                        else {
                                            data.CommoData.Device_data_Length = 3;
                                        }
                                    }
                                }
                                else if(attribute.Name == "candidate_caption") {
                                    data.CommoData.Candidate = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                                else if(attribute.Name == "add_caption") {
                                    // add_caption formats whatever Candidate holds at that point,
                                    // so candidate_caption is expected to come before it among the
                                    // attributes.
                                    data.CommoData.Candidate = LanguageXmlSettings.getFormatedValue(data.CommoData.Candidate.ToString(), attribute);
                                }
                                else if(attribute.Name == "tooltip") {
                                    data.CommoData.Tooltip = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                            }
                            // A combobox needs candidate captions and a start address.
                            if(string.IsNullOrEmpty(data.CommoData.Candidate) || !ck_output_integrity) {
                                throw new Exception();
                            }

                        }
                    }
                    // Only element nodes that passed every check are added.
                    this.modeList_.Add(data);
                }
            }

            return isException;
        }

        /// <summary>
        /// パラメータの設定を読み込む
        /// </summary>
        /// <param name="nodeList">ノードリスト</param>
        /// <returns>異常があればTrue</returns>
        private bool ReadParaNodeList(XmlNodeList nodeList)
        {
            // Reads parameter and combobox entries from every parameters node; any exception, such
            // as a non-numeric start or end, ends reading and the entries already added stay.
            bool ret = false;
            try {
                GlobalVariableSet globals = GlobalVariableSet.Instance;

                // Device series and motor class select the parameter definition used by
                // GetParameterItem.
                string deviceSeries = globals.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;
                string motorCls = globals.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
                foreach(XmlNode groupbox_Node in nodeList) {
                    if(groupbox_Node.NodeType == XmlNodeType.Element) {
                        //グループボックスごとに
                        foreach(XmlNode child_Node in groupbox_Node.ChildNodes) {
                            var attributes = child_Node.Attributes;
                            if(child_Node.Name == "parameter") {
                                ParameterData data = new ParameterData();
                                //textboxごとに
                                foreach(XmlAttribute attribute in attributes) {
                                    if(attribute.Name == "name") {
                                        data.name = LanguageXmlSettings.getTranslatedValue(attribute);
                                    }
                                    else if(attribute.Name == "parameter_no") {
                                        data.parameter_no = LanguageXmlSettings.getTranslatedValue(attribute);
                                    }
                                    else if(attribute.Name == "start") {
                                        data.start = int.Parse(LanguageXmlSettings.getTranslatedValue(attribute));
                                    }
                                    else if(attribute.Name == "end") {
                                        data.end = int.Parse(LanguageXmlSettings.getTranslatedValue(attribute));
                                    }
                                    else if(attribute.Name == "mode") {
                                        data.mode = LanguageXmlSettings.getTranslatedValue(attribute);
                                    }
                                }
                                //リストにパラメータを記録する
                                data = this.GetParameterItem(data, deviceSeries, motorCls, data.parameter_no, data.start);
                                // Name and entry are added together so both lists keep the same
                                // index.
                                this.paraindexList_.Add(data.name);
                                this.paraList_.Add(data);
                            }
                            else if(child_Node.Name == "combobox") {
                                ParameterCommboBoxData data = new ParameterCommboBoxData();
                                foreach(XmlAttribute attribute in attributes) {
                                    if(attribute.Name == "name") {
                                        data.name = LanguageXmlSettings.getTranslatedValue(attribute);
                                    }
                                    else if(attribute.Name == "parameter_no") {
                                        data.parameter_no = LanguageXmlSettings.getTranslatedValue(attribute);
                                    }
                                    else if(attribute.Name == "start") {
                                        data.start = int.Parse(LanguageXmlSettings.getTranslatedValue(attribute));
                                    }
                                    else if(attribute.Name == "end") {
                                        data.end = int.Parse(LanguageXmlSettings.getTranslatedValue(attribute));
                                    }
                                    else if(attribute.Name == "mode") {
                                        data.mode = LanguageXmlSettings.getTranslatedValue(attribute);
                                    }
                                }
                                //リストにパラメータを記録する
                                data = this.GetParameterItem(data, deviceSeries, motorCls, data.parameter_no, data.start);
                                this.paracmbindexList_.Add(data.name);
                                this.paracmbList_.Add(data);
                            }
                        }
                    }
                }
            }
            catch {
                ret = false;
            }
            return ret;
        }

        private ParameterData GetParameterItem(ParameterData item, string deviceSeries, string motorCls, string parameterNo, int startPos)
        {
            // The definition is looked up by parameter number and start position; when none is
            // found the entry is returned as read from the settings.
            XmlNode paranode = ParameterSettingWindow.GetParameterNode(deviceSeries, motorCls, parameterNo, null, null,
                                startPos.ToString());
            int tempint;
            double tempdouble = 0;
            string tempstring = "";

            if(paranode != null) {
                // A missing or unparseable bound leaves the existing value.
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_MIN_VALUE]);
                if(!string.IsNullOrEmpty(tempstring) && double.TryParse(tempstring, out tempdouble)) {
                    item.MinValue = tempdouble;
                }
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_MAX_VALUE]);
                if(!string.IsNullOrEmpty(tempstring) && double.TryParse(tempstring, out tempdouble)) {
                    item.MaxValue = tempdouble;
                }
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_DEVICE_NO]);
                // The device text must be a one-character prefix followed by an integer.
                if(!string.IsNullOrEmpty(tempstring) && int.TryParse(tempstring.Substring(1), out tempint)) {
                    item.device = tempint + EEPROM_TO_RAM_OFFSET;
                }
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_PRECISION]);
                if(!string.IsNullOrEmpty(tempstring) && double.TryParse(tempstring, out tempdouble)) {
                    // With precision 0.1, decimalpoint is 10 and the format becomes "f1".
                    item.decimalpoint = 1 / tempdouble;
                    tempdouble = Math.Log10(item.decimalpoint);
                    item.format = "f" + ((int)tempdouble).ToString();
                }
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_INIT_VALUE]);
                if(!string.IsNullOrEmpty(tempstring)) {
                    // The initial text is kept as given; UpdateTextBox replaces it when the device
                    // read succeeds.
                    item.iniValue = tempstring;
                }
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_REFLECTION]);
                if(!string.IsNullOrEmpty(tempstring) && int.TryParse(tempstring, out tempint)) {
                    // Only a reflection of exactly 0 marks the parameter as needing a restart.
                    item.restartpara = (tempint == 0);
                }

            }
            return item;
        }

        private ParameterCommboBoxData GetParameterItem(ParameterCommboBoxData item, string deviceSeries, string motorCls, string parameterNo, int startPos)
        {
            // Same lookup as the text version.
            XmlNode paranode = ParameterSettingWindow.GetParameterNode(deviceSeries, motorCls, parameterNo, null, null,
                                startPos.ToString());
            int tempint;
            string tempstring = "";
            if(paranode != null) {
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_DEVICE_NO]);
                if(!string.IsNullOrEmpty(tempstring) && int.TryParse(tempstring.Substring(1), out tempint)) {
                    item.device = tempint + EEPROM_TO_RAM_OFFSET;
                }
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_INIT_VALUE]);
                if(!string.IsNullOrEmpty(tempstring) && int.TryParse(tempstring, out tempint)) {
                    // A non-integer init_value leaves the index unchanged.
                    item.iniValue = tempint;
                }
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_REFLECTION]);
                if(!string.IsNullOrEmpty(tempstring) && int.TryParse(tempstring, out tempint)) {
                    item.restartpara = (tempint == 0);
                }
                tempstring = LanguageXmlSettings.getTranslatedValue(paranode.Attributes[XML_ATTRIBUTE_CANDIDATE]);
                if(!string.IsNullOrEmpty(tempstring)) {
                    item.candidate_caption = tempstring;
                }
            }
            return item;
        }

        /// <summary>
        /// 指定されたアドレスからBitsetを作る。
        /// </summary>
        /// <param name="device_no">判断する数値</param>
        /// <param name="underBit">取り出す下位ビット数</param>
        /// <returns>下位ビットの配列</returns>
        private bool[] GetUnderBitSet(int device_no, int underBit)
        {
            // Splits the low 8 bits of device_no, lowest first, and returns the first underBit of
            // them; 2 with underBit 2 gives false, true, and underBit above 8 would index past the
            // array.
            bool[] split_value = new bool[underBit];
            bool[] value = new bool[8];
            for(int i = 0; i < 8; i++) {
                if(device_no % 2 == 1) {
                    value[i] = true;
                }
                else {
                    value[i] = false;
                }
                device_no = device_no / 2;
            }
            for(int i = 0; i <underBit; i++) {
                split_value[i] = value[i];
            }
            return split_value;
        }

        /// <summary>
        /// rlong/wlongでデータを読み出す
        /// </summary>
        /// <param name="deviceTypes">デバイスの種類</param>
        /// <param name="deviceNo">デバイス番号</param>
        /// <param name="deviceSize">デバイスのサイズ</param>
        /// <returns>読み出した値</returns>
        private int ReadDeviceData(Usb.DeviceTypes deviceTypes, int deviceNo, int deviceSize)
        {
            // A size of 1 reads a long value; any other size reads a word value.
            int readData;
            if(deviceSize == 1) {
                readData = usb.ReadLongData(deviceTypes, deviceNo, 0);
            }
            else {
                readData = usb.ReadWordData(deviceTypes, deviceNo, 0);
            }

            return readData;
        }

        /// <summary>
        /// 出力モニタ項目のノードを読み込む
        /// </summary>
        /// <param name="output_monitor_NodeList">出力モニタ項目のリスト</param>
        /// <returns>異常があればTrue</returns>
        private bool ReadAllocationLabelDataNode(XmlNodeList output_monitor_NodeList)
        {
            // Creates the list anew, then turns each element child of output_monitor into one lamp
            // entry.
            this.output_monitor_List = new List<AllocationLabelData>();

            bool isException = false;

            foreach(var node_input in output_monitor_NodeList) {
                foreach(XmlNode childnode in ((XmlNode)node_input).ChildNodes) {
                    if(childnode.NodeType == XmlNodeType.Element) {

                        bool ck_output_integrity = false;

                        AllocationLabelData data = new AllocationLabelData();
                        foreach(XmlAttribute attribute in childnode.Attributes) {
                            if(attribute.Name == "ctrl_id") {
                                data.Ctrl_id = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if(attribute.Name == "caption") {
                                data.Caption = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if(attribute.Name == "tooltip") {
                                data.Tooltip = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if(attribute.Name == "device_d_address") {
                                // An empty D address leaves the integrity flag false, which throws
                                // after the attributes.
                                string value = LanguageXmlSettings.getTranslatedValue(attribute);
                                if(string.IsNullOrEmpty(value)) {
                                    ck_output_integrity = false;
                                }
                                else {
                                    data.Device_d_address = value;
                                    ck_output_integrity = true;
                                }
                            }
                            else if(attribute.Name == "read_bit") {
                                string temp = LanguageXmlSettings.getTranslatedValue(attribute);
                                // An unparseable read_bit falls back to 1, and an empty one leaves
                                // the default.
                                if(!string.IsNullOrEmpty(temp)) {
                                    int value = 0;
                                    if(int.TryParse(temp, out value)) {
                                        data.Read_bit = value;
                                    }
                                    else {
                                        data.Read_bit = 1;
                                    }
                                }
                            }
                            else if(attribute.Name == "on_color") {
                                try {
                                    // A color text that SetOn_color rejects is flagged and
                                    // replaced by a fixed fallback.
                                    data.SetOn_color(LanguageXmlSettings.getTranslatedValue(attribute));
                                }
                                catch(Exception) {
                                    isException = true;
                                    data.SetOn_color("0,255,0");
                                }
                            }
                            else if(attribute.Name == "off_color") {
                                try {
                                    // Same fallback handling for the off color.
                                    data.SetOff_color(LanguageXmlSettings.getTranslatedValue(attribute));
                                }
                                catch(Exception) {
                                    isException = true;
                                    data.SetOff_color("255,255,255");
                                }
                            }

                        }
                        // ctrl_id, caption and device_d_address are required for each lamp.
                        if(string.IsNullOrEmpty(data.Ctrl_id) || string.IsNullOrEmpty(data.Caption) || (ck_output_integrity == false)) {
                            throw new Exception();
                        }

                        this.output_monitor_List.Add(data);

                    }
                }
            }
            return isException;
        }
    }
}
