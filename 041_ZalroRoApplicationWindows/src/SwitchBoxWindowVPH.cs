/*
 * Runs a window that shows device signal states and sends signal and operating-mode commands over
 * USB. It reads an XML setting file describing output monitor labels, input signal buttons and
 * operating modes with their combo boxes, and binds those entries to named controls. At
 * initialization, initControlSub walks the visual tree and registers controls by name in a
 * dictionary, while SetDictionary groups the configured addresses into D packets of 14 values and
 * X packets of 32 bits so they can be read in bulk. Each DispatcherTimer tick reads every packet,
 * stores label, button and mode states in the data set and fetches the SEL and command numbers;
 * OnDataChanged maps a changed name back to its registered controls and repaints them. User
 * actions go the other way: button changes arrive at OnControlChanged and set X bits, tab
 * selection writes two mode bits, and the set buttons encode a combo value as X bits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;  
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Windows.View;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Controls;

namespace ZalroRo.Application.Windows
{
    using Usb = ZalroRo.Application.Usb.Usb;

    /// <summary>
    /// SwitchBoxWindowVPH.xaml の相互作用ロジック
    /// </summary>
    public partial class SwitchBoxWindowVPH : WindowBase
    {
        /// <summary>
        /// Window title text, passed to CheckFunctionRestrictionVPH both during initialization and
        /// on every USB resync in the refresh tick.
        /// </summary>
        private static readonly string TITLE = LanguageXmlSettings.getValue("switchboxWindowName");    // VPHのタイトルを取得する
        #region "メンバ変数"
        /// <summary>
        /// 設定ファイル名
        /// </summary>
        private readonly string FileName = "";

        /// <summary>
        /// USBオブジェクト
        /// </summary>
        private Usb usb = null;

        /// <summary>
        /// ディスプレイのリフレッシュタイマ
        /// </summary>
        private System.Windows.Threading.DispatcherTimer RefreshTimer;

        #region ControlList
        /// <summary>
        /// モニタ信号のリスト
        /// </summary>
        private List<AllocationLabelData> output_monitor_List = new List<AllocationLabelData>();

        /// <summary>
        /// 入力信号のリスト
        /// </summary>
        private List<ButtonData> input_list = null;

        /// <summary>
        /// 各動作モードのリスト
        /// </summary>
        private List<ModeData> modeList_ = new List<ModeData>();
        #endregion

        /// <summary>
        /// 装置の動作状態
        /// </summary>
        private DeviceStatus devSt_;

        #region "ディクショナリキー"
        private const string SPEED_R_DICKEY = "SpeedMode_ReadAddress";
        private const string SPEED_W_DICKEY = "SpeedMode_WriteAddress";
        private const string TORQUE_R_DICKEY = "TorqueMode_ReadAddress";
        private const string TORQUE_W_DICKEY = "TorqueMode_WriteAddress";
        private const string PULSE_R_DICKEY = "PulseMode_ReadAddress";
        private const string PULSE_W_DICKEY = "PulseMode_WriteAddress";
        private const string NC_R_DICKEY = "NCMode_ReadAddress";
        private const string NC_W_DICKEY = "NCMode_WriteAddress";
        private const string AUTO_R_DICKEY = "AutoMode_ReadAddress";
        private const string AUTO_W_DICKEY = "AutoMode_WriteAddress";
        #endregion

        /// <summary>
        /// SEL番号の取得ID
        /// </summary>
        private const string SEL_NO_ID = "C106";

        /// <summary>
        /// 指令番号の取得ID
        /// </summary>
        private const string COMMAND_NO_ID = "C108";

        #region "コンボボックスの直前値"
        /// <summary>
        /// Last integer shown in each combo box, captured when it gains focus. A set button
        /// restores its combo to this value when the input is rejected. Text that is not an integer
        /// is captured as 0.
        /// </summary>
        private int speed_combo_value;
        private int auto_combo_value;
        private int mode2_combo_value;
        private int nc_combo_value;
        private int pulse_combo_value;
        #endregion

        #region "TimeSpan一覧"
        /// <summary>
        /// Refresh intervals chosen by TimerReset: 16 ms by default, 160 ms while an oscilloscope
        /// window is shown, and 48 ms while any window type listed in IsDispEachWin is shown.
        /// </summary>
        private TimeSpan timeSpan50mm = new TimeSpan(0, 0, 0, 0, 16);
        private TimeSpan timeSpan200mm = new TimeSpan(0, 0, 0, 0, 160);
        private TimeSpan timeSpan100mm = new TimeSpan(0, 0, 0, 0, 48);
        #endregion

        /// <summary>
        /// D区のアクセスアレイ情報
        /// </summary>
        private ZalroRo.Application.Data.PaketDAccessArray[] paketDAccessArray;

        /// <summary>
        /// X区のアクセスアレイ情報
        /// </summary>
        private ZalroRo.Application.Data.PaketXAccessArray[] paketXAccessArray;

        /// <summary>
        /// True at start and after any USB failure in the tick. The next tick that reads
        /// successfully reruns the function restriction check, reselects the tab and reloads the
        /// combo values from the device, then clears it. While it is set, a repeated connection
        /// error shows no message.
        /// </summary>
        private bool is_ReUsbStart = true;

        /// <summary>
        /// 装置構成を格納する変数
        /// </summary>
        private string switchType = "";

        /// <summary>
        /// コントロール状態管理用ディクショナリ
        /// </summary>
        private Dictionary<string, List<object>> targetObjectDictionary;

        /// <summary>
        /// モード指令非表示時の色
        /// </summary>
        Brush MODE_OFF_COLOR = new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// モード指令表示時の色
        /// </summary>
        Brush MODE_ON_COLOR = new SolidColorBrush(Colors.Yellow);

        #endregion
        /// <summary>
        /// Caption for every message box this class shows itself.
        /// </summary>
        private readonly string CONSTANT_ERROR_TITLE = LanguageXmlSettings.getValue("softwereName");
        /// <summary>
        /// USB通信例外時のエラーメッセージ
        /// </summary>
        private readonly string CONSTANT_ERROR_MSG = LanguageXmlSettings.getValue("commonUsbOpenError");
        /// <summary>
        /// 設定ファイルエラーメッセージ
        /// </summary>
        private readonly string SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        /// <summary>
        /// 設定ファイルの目的の項目がない場合のエラー
        /// </summary>
        private readonly string SETTING_FILE_NOREQUIRED_ERROR = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");
        /// <summary>
        /// データ送受信を行っていないエラーメッセージ
        /// </summary>
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
        /// <summary>
        /// 整数のみ入力エラーメッセージ
        /// </summary>
        private readonly string INPUT_ERROR_NOT_INT = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        /// <summary>
        /// 整数範囲を超えているエラーメッセージ
        /// </summary>
        private readonly string INPUT_ERROR_OVERSCOPE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        private readonly string MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR = LanguageXmlSettings.getValue("commonExtensionBoardConnectError");

        /// <summary>
        /// Format strings for the SEL and command number texts. DeviceStatusChanged passes the
        /// polled number as their only format argument.
        /// </summary>
        private readonly string TEXT_SPEED_SEL =  LanguageXmlSettings.getValue("switchboxSpeedSEL");
        private readonly string TEXT_TORQUE_SEL = LanguageXmlSettings.getValue("switchboxTorqueSEL");
        private readonly string TEXT_PULSE_SEL = LanguageXmlSettings.getValue("switchboxPulseSEL");
        private readonly string TEXT_NC_SEL = LanguageXmlSettings.getValue("switchboxNCSEL");
        private readonly string TEXT_COMMAND_ADDRESS = LanguageXmlSettings.getValue("switchboxCommandAddress");

        /// <summary>
        /// Runs the window's entry checks before the XAML is built. Each failed check closes the
        /// window and returns early, leaving usb null so the hiding Show below does nothing. Only
        /// when every check passes are the USB object and the setting file path assigned and
        /// InitializeComponent called.
        /// </summary>
        public SwitchBoxWindowVPH()
        {
            this.usb = null;
            // A non-null result is treated as an existing window of this type: that window is
            // restored and activated, and this new instance is closed.
            WindowBase w = GetWindowByType(typeof(SwitchBoxWindowVPH), this);
            if (w != null)
            {
                w.WindowState = WindowState.Normal;
                w.Activate();
                this.Close();
                return;
            }
            //同時に起動できるのは排他仕様の場合１つ
            string windowName = GetMessageAlreadyOpend(this, "VPH");
            // A non-empty string is shown as the error text and this window closes; an empty
            // string lets construction continue.
            if(windowName != "")
            {
                MessageBox.Show(windowName, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }

            // データ送受信画面が開いているかどうか
            if(!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
            {
                // Opening is refused while the safety status for the bulk data send/receive window
                // reads false.
                MessageBox.Show(this.BULKDATA_SENDRECEIVE, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }

            // Assigning usb here is what lets Show display the window later, because every early
            // return above leaves it null.
            usb = Usb.GetUsbObjet();

            string mergedPath = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(
                GlobalVariableSet.getDataVersion());

            // The file name comes from ResourceUtility, built from the VPH key, the automatic
            // function, the remote operation GUI type and all motor classes. It is then joined to
            // the merged setting path for the current data version.
            FileName = System.IO.Path.Combine(mergedPath, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, "VPH", ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.GUI_RemoteOperation, ResourceUtility.MOTORCLS_ALL, "", true));

            // Because this comes after all checks, an early return skips building the XAML
            // controls and their handlers.
            InitializeComponent();
        }

        /// <summary>
        /// Hides the base Show and displays the window only when the constructor got as far as
        /// assigning usb, so a window closed during its checks is never shown. Because this is a
        /// new method rather than an override, the check applies only to calls made through a
        /// SwitchBoxVPH reference.
        /// </summary>
        public new void Show()
        {
            if (usb != null)
            {
                base.Show();
            }
        }
        #region 抽象メソッド共通
        /// <summary>
        /// Supplies the data set type that holds this window's label, button and mode state.
        /// </summary>
        protected override DataSet CreateDataSetInstance()
        {
            return new SwitchBoxVPHDataSet();
        }

        /// <summary>
        /// Hands the three lists to the data set by reference. ReadAllocationLabelDataNode and
        /// ReadSettingFile assign new instances to output_monitor_List and input_list, so this must
        /// run after the setting file is read or the data set keeps the earlier empty or null
        /// lists. modeList_ is only appended to, never replaced.
        /// </summary>
        protected override void InitializeDataSet(DataSet data)
        {
            (data as SwitchBoxVPHDataSet).InputDataList = this.input_list;
            (data as SwitchBoxVPHDataSet).OutPutMonitorDataList = this.output_monitor_List;
            (data as SwitchBoxVPHDataSet).ModeDataList = this.modeList_;
        }
        #endregion

        #region 抽象メソッド個別
        /// <summary>
        /// Receives the name of a changed data-set item. Names that initControlSub registered in
        /// targetObjectDictionary repaint their controls, and any other name is passed on as a
        /// status field such as SelNo or CmdNo. A null change is ignored.
        /// </summary>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
            if (chgVar == null)
            {
                return;
            }
            SwitchBoxVPHDataSet ds = data as SwitchBoxVPHDataSet;
            string target = chgVar.ToString();
            if (this.targetObjectDictionary.ContainsKey(target))
            {
                List<object> objList = this.targetObjectDictionary[target];

                dataChagedCommon(objList, ds);
            }
            else
            {
                DeviceStatusChanged(target, ds);
            }

        }

        /// <summary>
        /// Copies data-set values into the controls registered under one name. The first label,
        /// momentary button or VPS button found in the list is updated, and then the method
        /// returns, so later entries of those kinds under the same key are not visited. Tab items
        /// do not return, so the loop continues past them.
        /// </summary>
        private void dataChagedCommon(List<object> list, SwitchBoxVPHDataSet ds)
        {
            foreach (object innerObj in list)
            {
                if (innerObj is SwitchBoxLabel) //出力モニタ
                {
                    SwitchBoxLabel switchBoxLabel = innerObj as SwitchBoxLabel;
                    switchBoxLabel.IsLabelChecked = ds.GetLabelValue(switchBoxLabel.Name);
                    return;
                }
                else if (innerObj is MomentaryToggleButton) //モーメンタリでボタン
                {
                    MomentaryToggleButton tBtn = innerObj as MomentaryToggleButton;
                    tBtn.IsChecked = ds.GetButtonValue(tBtn.Name);
                    return;
                }
                else if(innerObj is SwitchBoxVPSButton) //VPSボタン
                {
                    SwitchBoxVPSButton vps = innerObj as SwitchBoxVPSButton;
                    vps.IsChecked = ds.GetButtonValue(vps.Name);
                    return;
                }
                else if (innerObj is TabItem)
                {
                    TabItem tabItem = innerObj as TabItem;
                    TextBlock controlHeader = tabItem.Header as TextBlock;
                    if (controlHeader != null)
                    {
                        // A tab header turns yellow when the mode signal for that tab name is on
                        // and transparent when it is off. A header that is not a TextBlock is left
                        // alone.
                        if (ds.GetModeSignalValue(tabItem.Name))
                        {
                            controlHeader.Background = MODE_ON_COLOR;
                        }
                        else
                        {
                            controlHeader.Background = MODE_OFF_COLOR;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites all four SEL texts from one SelNo value, or the command address text from
        /// CmdNo. Any other name leaves the window unchanged.
        /// </summary>
        private void DeviceStatusChanged(string target, SwitchBoxVPHDataSet data)
        {
            switch(target)
            {
                case "SelNo":
                    this.mode1SELNoTextBlock.Text = string.Format(TEXT_SPEED_SEL, data.SelNo);
                    this.mode2SELNoTextBlock.Text = string.Format(TEXT_TORQUE_SEL, data.SelNo);
                    this.mode3SELNoTextBlock.Text = string.Format(TEXT_PULSE_SEL, data.SelNo);
                    this.mode4SELNoTextBlock.Text = string.Format(TEXT_NC_SEL, data.SelNo);
                    break;
                case "CmdNo":
                    this.mode4CommandNoTextBlock.Text = string.Format(TEXT_COMMAND_ADDRESS, data.CmdNo);
                    break;
            }
        }

        /// <summary>
        /// Sends a user change on a toggle or VPS button to the device. The button's X address,
        /// checked state and name are taken from whichever of the two types it is; other button
        /// types return early.
        /// </summary>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {
            SwitchBoxVPHDataSet ds = data as SwitchBoxVPHDataSet;
            String type = chgCtrl.GetType().Name;
            int deviceNo = -1;
            bool isChecked = false;
            string target = "";
            // Label changes are ignored here, because labels only display device state.
            if (chgCtrl is Label)
            {
                return;
            }
            else if (chgCtrl is Button)
            {
                SwitchBoxToggleButton stBtn = (chgCtrl as SwitchBoxToggleButton);
                if (stBtn != null)
                {
                    deviceNo = stBtn.Device_x_address;
                    isChecked = stBtn.IsChecked;
                    target = stBtn.Name;
                }

                SwitchBoxVPSButton vpsBtn = (chgCtrl as SwitchBoxVPSButton);
                if (vpsBtn != null)
                {
                    deviceNo = vpsBtn.Device_x_address;
                    isChecked = vpsBtn.IsChecked;
                    target = vpsBtn.Name;

                    this.SyncButton(vpsBtn, isChecked);
                }

                if (stBtn == null && vpsBtn == null)
                {
                    return;
                }

            }

            // The data set is updated before the write, and only while USB is open. A UsbException
            // from the bit write is swallowed, so the data set keeps the new state even when the
            // device did not receive it.
            if (usb.IsOpen)
            {
                ds.SetButtonDeviceValue(target, isChecked);
                try
                {
                    usb.WriteBitData(Usb.DeviceTypes.X, deviceNo, isChecked);
                }
                catch (UsbException)
                {
                    //通信エラーが発生してもワーニングは出さない
                }
            }
        }

        /// <summary>
        /// Source Trigger live change.
        /// </summary>
        /// <param name="button">Label of the check box to live change the chekced value.</param>
        /// <param name="isChecked"></param>
        private void SyncButton(SwitchBoxVPSButton button, bool isChecked)
        {
        } 
        #endregion

        #region 抽象プロパティ

        /// <summary>
        /// Relative URI returned as this window's control visibility file.
        /// </summary>
        protected override System.Uri CtrlVisibilityFile
        {
            get
            {
                return new Uri("./Visibilities/SampleVisibilities.xml", UriKind.Relative);
            }
        }
        #endregion

        #region 抽象メソッド
        protected override string getExtWindowKey()
        {
            return "extCharForSwitchBox";
        }
        #endregion


        /// <summary>
        /// These overrides report this window's resource kinds: the automatic function, the remote
        /// operation GUI and visibility file types, and Unknown for the STD and DAT types.
        /// </summary>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.AutoFunction;
        }
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_RemoteOperation;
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
            return ResourceUtility.FileType.VIS_RemoteOperation;
        }


        /// <summary>
        /// Loads the setting file and creates the device status reader. If that succeeds, it lets
        /// the base initialize, checks function restrictions, binds controls, builds the packet
        /// maps and starts polling. The setting file is read first because InitControls and
        /// SetDictionary iterate the lists that reading fills.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            #region "設定ファイル読み込み"
            try
            {
                this.ReadSettingFile();
                GlobalVariableSet g = GlobalVariableSet.Instance;
                this.devSt_ = new DeviceStatus(this.usb, g);
            }
            catch (InvalidCastException)
            {
                // The readers throw InvalidCastException for an address that does not parse or
                // lies outside 0 to 255. It is reported as a setting file error and closes the
                // window.
                MessageBox.Show(SETTING_FILE_ERROR, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }
            catch (ZalroRo.Common.Utility.ZalroRoException ex)
            {
                MessageBox.Show(LanguageXmlSettings.getTranslatedValue(ex.MessageKey), CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                // A ZalroRoException closes the window when its type is ShowAndClose or when the
                // device status was not created. Otherwise initialization continues after the message.
                if (ex.ExType == ExceptionTypes.ShowAndClose || this.devSt_ == null)
                {
                    this.Close();
                    return;
                }
            }
            catch (Exception)
            {
                // Any other exception closes the window with the missing-item message. This
                // includes the bare Exception the readers throw when a ctrl_id, caption, address
                // or combo candidate list is absent.
                MessageBox.Show(SETTING_FILE_NOREQUIRED_ERROR, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }
            #endregion

            base.OnInitialized(e);

            // 拡張ウィンドウならコントロールの削除を行う
            Boolean retVal = false;
            // A false result from CheckFunctionRestrictionVPH closes the window before any
            // controls are bound.
            if (!CheckFunctionRestrictionVPH(this.usb, TITLE, out retVal))
            {
                this.Close();
                return;
            }

            // A closed USB link only produces the error message. Initialization still continues,
            // so the window opens and the timer keeps retrying the link on each tick.
            if (!this.usb.IsOpen)
            {
                ShowUsbErrorMessage(this.usb, true);
            }


            // InitControls binds captions and registers controls. SetDictionary then builds the D
            // and X packets and stores each entry's packet and slot index, which every tick needs
            // before ReadAllData can be used.
            this.InitControls();
            this.SetDictionary();


            // Polling starts at 16 ms; TimerReset adjusts the interval on each successful tick.
            RefreshTimer = new System.Windows.Threading.DispatcherTimer();
            RefreshTimer.Tick += new EventHandler(RefreshTimerTick);
            RefreshTimer.Interval = timeSpan50mm;
            RefreshTimer.Start();

        }

        /// <summary>
        /// Clears the controls when USB is closed at load time, then registers the window with
        /// WindowManager. WindowManager returns the serial number that WindowBase_Closed later uses
        /// to unregister the window.
        /// </summary>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.usb.IsOpen)
            {
                this.ClearAllControl();
            }
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.SwitchBox, new WindowStatus(this), out this.serialNumber_);
        }

        /// <summary>
        /// Saves the mode1 combo's current integer as the value to restore if a set is rejected;
        /// non-integer text saves 0.
        /// </summary>
        private void mode1ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            int result;

            if (int.TryParse((sender as System.Windows.Controls.ComboBox).Text, out result))
            {
                this.speed_combo_value = result;
            }
            else
            {
                this.speed_combo_value = 0;
            }
        }

        /// <summary>
        /// Checks the mode1 combo text and writes it to the device as X bits. Any number from 0 to
        /// 7 is accepted and rounded; Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5
        /// becomes 4. Text that is out of range or not a number restores the value saved on focus,
        /// and nothing is written.
        /// </summary>
        private void mode1SetButton_Click(object sender, RoutedEventArgs e)
        {
            int result;
            double resultValue;
            if (double.TryParse(this.mode1ComboBox.Text, out resultValue))
            {
                if (resultValue < 0 || resultValue > 7)
                {
                    MessageBox.Show(INPUT_ERROR_OVERSCOPE, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.mode1ComboBox.Text = this.speed_combo_value.ToString();
                    return;
                }

                resultValue = Math.Round(resultValue, 0);

                result = (int)resultValue;

                this.mode1ComboBox.Text = result.ToString();
            }
            else
            {
                MessageBox.Show(INPUT_ERROR_NOT_INT, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                this.mode1ComboBox.Text = this.speed_combo_value.ToString();
                return;
            }
            // The mode's combo data gives the first X address and the bit count. With a length of
            // 3, the value 5 becomes the bits true, false, true, written from that address upward.
            ModeData changeData = (this.Data as SwitchBoxVPHDataSet).GetModeData(mode1TabItem.Name);
            bool[] deviceData = new bool[changeData.CommoData.Device_data_Length];
            deviceData = ConvertToSS_Signal(result, changeData.CommoData.Device_data_Length);
            try
            {
                int deviceNo = changeData.CommoData.Start_device_x_address;
                // This goes through this class's WriteBitData, which splits writes whose length is
                // a multiple of 8.
                WriteBitData(Usb.DeviceTypes.X, deviceNo, changeData.CommoData.Device_data_Length, deviceData);
            }
            catch (UsbException)
            {
                //通信エラーが発生してもワーニングは出さない
            }

            // Mode1 to mode3 share one value, so the text is copied into the mode3 and mode2
            // combos. The copy happens even when the write above raised a swallowed UsbException.
            this.mode3ComboBox.Text = this.mode1ComboBox.Text;
            this.mode2ComboBox.Text = this.mode1ComboBox.Text;

        }

        /// <summary>
        /// Saves the start address combo's integer, or 0 for non-integer text.
        /// </summary>
        private void startadressComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            int result;
            if (int.TryParse((sender as System.Windows.Controls.ComboBox).Text, out result))
            {
                this.auto_combo_value = result;
            }
            else
            {
                this.auto_combo_value = 0;
            }
        }
        /// <summary>
        /// Saves the mode2 combo's integer as its restore value, or 0 for non-integer text.
        /// </summary>
        private void mode2ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            int result;
            if (int.TryParse((sender as System.Windows.Controls.ComboBox).Text, out result))
            {
                this.mode2_combo_value = result;
            }
            else
            {
                this.mode2_combo_value = 0;
            }
        }
        /// <summary>
        /// Same checks and write as mode1SetButton_Click, but for the mode2 tab and restoring from
        /// mode2_combo_value. After a valid set, the text is copied into the mode1 and mode3
        /// combos.
        /// </summary>
        private void mode2SetButton_Click(object sender, RoutedEventArgs e)
        {
            int result;
            double resultValue;
            if (double.TryParse(this.mode2ComboBox.Text, out resultValue))
            {
                if (resultValue < 0 || resultValue > 7)
                {
                    MessageBox.Show(INPUT_ERROR_OVERSCOPE, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.mode2ComboBox.Text = this.mode2_combo_value.ToString();
                    return;
                }

                resultValue = Math.Round(resultValue, 0);

                result = (int)resultValue;

                this.mode2ComboBox.Text = result.ToString();
            }
            else
            {
                MessageBox.Show(INPUT_ERROR_NOT_INT, CONSTANT_ERROR_TITLE , MessageBoxButton.OK, MessageBoxImage.Error);
                this.mode2ComboBox.Text = this.mode2_combo_value.ToString();
                return;
            }
            ModeData changeData = (this.Data as SwitchBoxVPHDataSet).GetModeData(mode2TabItem.Name);
            bool[] deviceData = new bool[changeData.CommoData.Device_data_Length];
            deviceData = ConvertToSS_Signal(result, changeData.CommoData.Device_data_Length);
            try
            {
                int deviceNo = changeData.CommoData.Start_device_x_address;
                WriteBitData(Usb.DeviceTypes.X, deviceNo, changeData.CommoData.Device_data_Length, deviceData);
            }
            catch (UsbException)
            {
                //通信エラーが発生してもワーニングは出さない
            }

            this.mode1ComboBox.Text = this.mode2ComboBox.Text;
            this.mode3ComboBox.Text = this.mode2ComboBox.Text;

        }

        /// <summary>
        /// Saves the mode4 combo's integer as its restore value, or 0 for non-integer text.
        /// </summary>
        private void mode4ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            int result;
            if (int.TryParse((sender as System.Windows.Controls.ComboBox).Text, out result))
            {
                this.nc_combo_value = result;
            }
            else
            {
                this.nc_combo_value = 0;
            }
        }
        /// <summary>
        /// Same flow for the mode4 tab, but the accepted range is 0 to 255 and the value is not
        /// copied to other combos. Example: 200 with a combo length of 8 becomes false, false,
        /// false, true, false, false, true, true from the lowest bit. Because 8 is a multiple of 8,
        /// WriteBitData sends this as seven bits plus the last one.
        /// </summary>
        private void mode4SetButton_Click(object sender, RoutedEventArgs e)
        {
            int result;
            double resultValue;
            if (double.TryParse(this.mode4ComboBox.Text, out resultValue))
            {
                if (resultValue < 0 || resultValue > 255)
                {
                    MessageBox.Show(INPUT_ERROR_OVERSCOPE, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.mode4ComboBox.Text = this.nc_combo_value.ToString();
                    return;
                }

                resultValue = Math.Round(resultValue, 0);

                result = (int)resultValue;

                this.mode4ComboBox.Text = result.ToString();
            }
            else
            {
                MessageBox.Show(INPUT_ERROR_NOT_INT, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                this.mode4ComboBox.Text = this.nc_combo_value.ToString();
                return;
            }
            ModeData changeData = (this.Data as SwitchBoxVPHDataSet).GetModeData(mode4TabItem.Name);
            bool[] deviceData = new bool[changeData.CommoData.Device_data_Length];
            deviceData = ConvertToSS_Signal(result, changeData.CommoData.Device_data_Length);
            try
            {
                int deviceNo = changeData.CommoData.Start_device_x_address;
                WriteBitData(Usb.DeviceTypes.X, deviceNo, changeData.CommoData.Device_data_Length, deviceData);
            }
            catch (UsbException)
            {
                //通信エラーが発生してもワーニングは出さない
            }
        }

        /// <summary>
        /// Saves the mode3 combo's integer as its restore value, or 0 for non-integer text.
        /// </summary>
        private void mode3ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            int result;
            if (int.TryParse((sender as System.Windows.Controls.ComboBox).Text, out result))
            {
                this.pulse_combo_value = result;
            }
            else
            {
                this.pulse_combo_value = 0;
            }
        }
        /// <summary>
        /// Same checks and write for the mode3 tab with the 0 to 7 range. Unlike mode1 and mode2,
        /// it does not copy its text into the other combos.
        /// </summary>
        private void mode3SetButton_Click(object sender, RoutedEventArgs e)
        {
            int result;
            double resultValue;
            if (double.TryParse(this.mode3ComboBox.Text, out resultValue))
            {
                if (resultValue < 0 || resultValue > 7)
                {
                    MessageBox.Show(INPUT_ERROR_OVERSCOPE, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.mode3ComboBox.Text = this.pulse_combo_value.ToString();
                    return;
                }

                resultValue = Math.Round(resultValue, 0);

                result = (int)resultValue;

                this.mode3ComboBox.Text = result.ToString();
            }
            else
            {
                MessageBox.Show(INPUT_ERROR_NOT_INT, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                this.mode3ComboBox.Text = this.pulse_combo_value.ToString();
                return;
            }
            ModeData changeData = (this.Data as SwitchBoxVPHDataSet).GetModeData(mode3TabItem.Name);
            bool[] deviceData = new bool[changeData.CommoData.Device_data_Length];
            deviceData = ConvertToSS_Signal(result, changeData.CommoData.Device_data_Length);
            try
            {
                int deviceNo = changeData.CommoData.Start_device_x_address;
                WriteBitData(Usb.DeviceTypes.X, deviceNo, changeData.CommoData.Device_data_Length, deviceData);
            }
            catch (UsbException)
            {
                //通信エラーが発生してもワーニングは出さない
            }
        }

        /// <summary>
        /// Turns the low length bits of value into an array, with index 0 holding bit 0; higher
        /// bits of value are ignored. Example: value 6 with length 3 gives false, true, true, and
        /// value 9 with length 3 gives true, false, false.
        /// </summary>
        private bool[] ConvertToSS_Signal(int value,int length)
        {
            bool[] returnVal = new bool[length];
            for (int i = 0; i < length; i++)
            {

                if ((value & (1 << i)) == 0)
                {
                    returnVal[i] = false;
                }
                else
                {
                    returnVal[i] = true;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Writes writeLength bits starting at deviceNo. When the length is a multiple of 8, the
        /// block write covers only the first writeLength-1 bits, and the last bit goes out as a
        /// single-bit write at deviceNo+writeLength-1. For length 8 at address 24, that means bits
        /// 24 to 30 and then bit 31. Any other length goes out in one call.
        /// </summary>
        private void WriteBitData(Usb.DeviceTypes deviceType, int deviceNo, int writeLength, bool[] writeData)
        {
            if (writeLength % 8 == 0)
            {
                this.usb.WriteBitData(deviceType, deviceNo, writeLength - 1, writeData);
                this.usb.WriteBitData(deviceType, deviceNo + writeLength - 1, writeData[writeData.Length - 1]);
            }
            else
            {
                this.usb.WriteBitData(deviceType, deviceNo, writeLength, writeData);
            }
        }

        /// <summary>
        /// Sends the operating mode of the newly selected tab. Nothing is written until Data exists
        /// and the window is loaded, so a selection made during initialization, such as by
        /// InitTabSelect, never reaches the device. A tab selected by UpdatingTabSelect after load
        /// does pass through here and writes its bits again.
        /// </summary>
        private void ModeTabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            SwitchBoxVPHDataSet data = this.Data as SwitchBoxVPHDataSet;
            if (data == null)
            {
                return;
            }
            if (!this.IsLoaded)
            {
                return;
            }
            TabControl tabControl = sender as TabControl;
            if (tabControl == null)
            {
                return;
            }
            TabItem modeTabItem = tabControl.SelectedItem as TabItem;
            if (modeTabItem == null)
            {
                return;
            }
            // If no mode matches the tab name, these defaults write the value 0 as two false bits
            // to X11 and X12.
            int writeAdress = 0;
            int writeDeviceIndex = 11;
            foreach (ModeData innerMode in data.ModeDataList)
            {
                if (modeTabItem.Name == innerMode.Ctl_id)
                {
                    writeAdress = innerMode.Device_x_write_address;
                    writeDeviceIndex = innerMode.Device_x_start_address;
                }
            }
            // Only the two lowest bits of the mode's write address are sent, lowest first. For
            // example, write address 2 gives false at the start address and true at the address
            // after it.
            bool[] valueBit2 = GetUnderBitSet(writeAdress, 2);
            try
            {
                this.usb.WriteBitData(Usb.DeviceTypes.X, writeDeviceIndex, 2, valueBit2);
                this.usb.DebugLogging(modeTabItem.Name + "を選択し、デバイスX11に" + valueBit2[0] + " " + valueBit2[1] + "を送信しました。");
            }
            catch (UsbException)
            {
                //通信エラーが発生してもワーニングは出さない
            }
        }
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Stops polling and sets the SwitchBoxWindow safety status back to true. This also covers
        /// a tick that closed the window and returned before resetting the status itself.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.RefreshTimer != null)
            {
                this.RefreshTimer.Stop();
            }
            base.OnClosing(e);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SwitchBoxWindow, true);

        }

        /// <summary>
        /// Unregisters using the serial number obtained in WindowBase_Loaded.
        /// </summary>
        private void WindowBase_Closed(object sender, EventArgs e)
        {
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.SwitchBox,this.serialNumber_);
        }
        /// <summary>
        /// Runs one polling pass. The timer is stopped on entry and restarted at the end, so the
        /// next interval counts from the end of this pass, and an interval changed by TimerReset
        /// applies from the restart. The SwitchBoxWindow safety status stays false while the device
        /// is being read and becomes true afterwards.
        /// </summary>
        private void RefreshTimerTick(object sender, EventArgs e)
        {
            RefreshTimer.Stop();
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;
            try
            {
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SwitchBoxWindow, false);
                // A closed link and a failed connection check both go through the UsbException
                // handler below.
                if (this.usb.IsOpen)
                {
                    if (!this.IsConnectionOK())
                    {
                        throw new ZalroRo.Application.Usb.UsbException(usb);
                    }
                }
                else
                {
                    throw new ZalroRo.Application.Usb.UsbException(usb);
                }
                this.TimerReset();
                // The order matters: ReadAllData fills the packet values that the label, button
                // and mode updates then look up by packet and slot index.
                this.ReadAllData();
                this.UpdatingLabels();
                this.UpdatingButtons();
                this.UpdatingModeCheck();

                // Only the first good tick after start or after a USB failure rechecks
                // restrictions and reloads the selected tab and combo values from the device.
                // Later ticks leave the user's tab choice and combo text alone.
                if (is_ReUsbStart)
                {
                    if (!this.CheckFunctionRestrictionVPH(usb, TITLE ))
                    {
                        this.Close();
                        return;
                    }
                    UpdatingTabSelect();
                    UpdatingComboboxSelect();
                    is_ReUsbStart = false;
                }

                String a = "";
                String b = "";
                String c = "";
                // Only the second output of GetDeviceOperationStatus is kept. SelNo and CmdNo are
                // the names that DeviceStatusChanged handles.
                this.devSt_.GetDeviceOperationStatus(SEL_NO_ID, out a, out b, out c);
                ds.SelNo = b;

                this.devSt_.GetDeviceOperationStatus(COMMAND_NO_ID, out a, out b, out c);
                ds.CmdNo = b;

                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SwitchBoxWindow, true);
            }
            catch (UsbException)
            {
                // The message appears only when the previous tick succeeded and this window is
                // active. Example: after one good tick, the first failed tick shows the message
                // and sets is_ReUsbStart, a second failed tick is silent, and the next good tick
                // resyncs and clears the flag.
                if (!is_ReUsbStart && IsActive)
                {
                    MessageBox.Show(CONSTANT_ERROR_MSG, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // While the device cannot be read, every label, button and mode indicator is
                // turned off and both status texts are emptied.
                this.ClearAllControl();
                ds.SelNo = "";
                ds.CmdNo = "";
                is_ReUsbStart = true;
            }
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SwitchBoxWindow, true);
            RefreshTimer.Start();
        }

        /// <summary>
        /// Picks the refresh interval based on which other windows are open: 160 ms while an
        /// oscilloscope window is displayed, otherwise 48 ms while any type from IsDispEachWin is
        /// displayed, otherwise 16 ms. The oscilloscope check comes first, so it wins when both
        /// apply. The interval is assigned only when it differs from the current one.
        /// </summary>
        private void TimerReset()
        {
            if (IsDispOscscopeWin())
            {
                if (this.RefreshTimer.Interval != timeSpan200mm)
                {
                    this.RefreshTimer.Interval = timeSpan200mm;
                }
            }
            else if (IsDispEachWin())
            {
                if (this.RefreshTimer.Interval != timeSpan100mm)
                {
                    this.RefreshTimer.Interval = timeSpan100mm;
                }
            }
            else
            {
                if (this.RefreshTimer.Interval != timeSpan50mm)
                {
                    this.RefreshTimer.Interval = timeSpan50mm;
                }
            }
        }

        /// <summary>
        /// A non-null result from IsWindowDisplayed counts as the window being shown.
        /// </summary>
        private bool IsDispOscscopeWin()
        {
            if (this.IsWindowDisplayed(typeof(IOscilloscopeWindow)) == null)
                return false;
            return true;
        }

        /// <summary>
        /// True when any of the six listed window types is displayed.
        /// </summary>
        private bool IsDispEachWin()
        {
            bool dispEachWin = false;
            if (this.IsWindowDisplayed(new List<Type>()
			{
				typeof(DeviceMonitorWindow),
				typeof(IOStatusViewWindowVPH),
				typeof(IStatusDisplayWindow),
				typeof(RealTimeGainAdjustmentWindow),
				typeof(SelfDiagWindow),
				typeof(AutoTuningLevelSettingWindow)
			}) != null)
            {
                dispEachWin = true;
            }
            return dispEachWin;
        }

        /// <summary>
        /// Refreshes every packet from the device. Each D packet is read as 14 long values starting
        /// at its first entry's device number and copied into its entries in order; each X packet
        /// is read as 32 bits the same way. The buffers are reused across packets, and any
        /// UsbException propagates to RefreshTimerTick.
        /// </summary>
        private void ReadAllData()
        {
            bool[] bitArray;

            int address;
            int[] buffer = new int[14];

            //一括通信
            for (int index = 0; index < this.paketDAccessArray.Length; index++)
            {
                address = this.paketDAccessArray[index].AccessArrayList[0].DeviceNo;
                this.usb.ReadLongData(Usb.DeviceTypes.D, address, 14, buffer, Usb.AccessModeCheck.Standard);

                for (int j = 0; j < 14; j++)
                {
                    this.paketDAccessArray[index].AccessArrayList[j].DeviceValue = buffer[j];
                }
            }
            bitArray = new bool[32];
            for (int index = 0; index < this.paketXAccessArray.Length; index++)
            {
                address = this.paketXAccessArray[index].AccessArrayList[0].DeviceNo;
                this.usb.ReadBitData(Usb.DeviceTypes.X, address, 32, bitArray, Usb.AccessModeCheck.Standard);
                for (int j = 0; j < 32; j++)
                {
                    this.paketXAccessArray[index].AccessArrayList[j].DeviceValue = bitArray[j];
                }
            }
        }

        private void UpdatingLabels()
        {
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;

            foreach (AllocationLabelData allLabel in ds.OutPutMonitorDataList)
            {
                // A label's state is one bit of its D value. Example: DeviceValue 10 with Read_bit
                // 1 gives 10 & 2 = 2, so the label is on; with Read_bit 0 it gives 10 & 1 = 0, so
                // the label is off.
                int readData = this.paketDAccessArray[allLabel.Packet_D_Index].AccessArrayList[allLabel.Little_D_Index].DeviceValue;
                readData = readData & (1 << allLabel.Read_bit);
                bool isChecked = false;
                if (readData == 0)
                {
                    isChecked = false;
                }
                else
                {
                    isChecked = true;
                }

                ds.SetLabelDeviceValue(allLabel.Ctrl_id, isChecked);
            }
        }

        /// <summary>
        /// Copies each input and mode button's X bit into the data set, finding it by the packet
        /// and slot index from SetXDeviceIndex. ReadModeNodeList creates a button list for every
        /// mode it adds, so mode lists are walked here without a null check.
        /// </summary>
        private void UpdatingButtons()
        {
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;
            if (ds.InputDataList != null)
            {
                foreach (ButtonData buttonData in ds.InputDataList)
                {
                    ds.SetButtonDeviceValue(ds.InputDataList, buttonData.Ctrl_id,
                        this.paketXAccessArray[buttonData.PacketIndex].AccessArrayList[buttonData.LittleIndex].DeviceValue);
                }
            }

            foreach (ModeData mode in ds.ModeDataList)
            {
                foreach (ButtonData buttonData in mode.Button_list)
                {
                    ds.SetButtonDeviceValue(mode.Button_list, buttonData.Ctrl_id, this.paketXAccessArray[buttonData.PacketIndex].AccessArrayList[buttonData.LittleIndex].DeviceValue);
                }
            }
        }

        /// <summary>
        /// Selects the tab of the first mode, in list order, whose read bit is set in its D value,
        /// then stops. If no bit is set, the current selection is left as it is. Modes with an
        /// empty Ctl_id are skipped.
        /// </summary>
        private void UpdatingTabSelect()
        {
            foreach (ModeData innerMode in (this.Data as SwitchBoxVPHDataSet).ModeDataList)
            {
                if (!String.IsNullOrEmpty(innerMode.Ctl_id))
                {
                    if ((paketDAccessArray[innerMode.Packet_r_index].AccessArrayList[innerMode.Little_r_index].DeviceValue & (1 << innerMode.Read_bit)) != 0)
                    {
                        if (innerMode.Ctl_id == mode1TabItem.Name)
                        {
                            mode1TabItem.IsSelected = true;
                            return;
                        }
                        if (innerMode.Ctl_id == mode2TabItem.Name)
                        {
                            mode2TabItem.IsSelected = true;
                            return;
                        }
                        if (innerMode.Ctl_id == mode3TabItem.Name)
                        {
                            mode3TabItem.IsSelected = true;
                            return;
                        }
                        if (innerMode.Ctl_id == mode4TabItem.Name)
                        {
                            mode4TabItem.IsSelected = true;
                            return;
                        }

                    }
                }
            }

        }
        /// <summary>
        /// Clears every mode indicator, then turns on only the first mode in list order whose read
        /// bit is set, so at most one mode is marked on per tick.
        /// </summary>
        private void UpdatingModeCheck()
        {
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;
            foreach (ModeData innerMode in ds.ModeDataList)
            {
                ds.SetModeDeviceValue(innerMode,innerMode.Ctl_id, false);
            }
            foreach (ModeData innerMode in ds.ModeDataList)
            {
                if (!String.IsNullOrEmpty(innerMode.Ctl_id))
                {
                    if ((paketDAccessArray[innerMode.Packet_r_index].AccessArrayList[innerMode.Little_r_index].DeviceValue & (1 << innerMode.Read_bit)) != 0)
                    {
                        ds.SetModeDeviceValue(innerMode, innerMode.Ctl_id, true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads combo text from the device bits of the selected tab's mode. The bits are read
        /// lowest first and summed as powers of two, so true, false, true gives 1 + 4 = 5. Values
        /// from 0 to 8 are written to all of the mode1 to mode3 combos, and larger values leave
        /// them unchanged. Read failures are silent.
        /// </summary>
        private void UpdatingComboboxSelect()
        {
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;
            if (
                (mode1TabItem.Visibility == System.Windows.Visibility.Visible && mode1TabItem.IsSelected) ||
                (mode2TabItem.Visibility == System.Windows.Visibility.Visible && mode2TabItem.IsSelected) ||
                (mode3TabItem.Visibility == System.Windows.Visibility.Visible && mode3TabItem.IsSelected)
                )
            {
                try
                {
                    int writeDeviceNo = 8;
                    int writeDeviceLength = 1;
                    // The mode of the selected tab decides which address and length are read. A
                    // mode without combo data falls back to address 8 with length 1.
                    TabItem selectedTab = mode1TabItem.IsSelected ? mode1TabItem : (mode2TabItem.IsSelected ? mode2TabItem : mode3TabItem);
                    foreach (ModeData innerMode in ds.ModeDataList)
                    {
                        if (innerMode.Ctl_id != selectedTab.Name)
                        {
                            continue;
                        }
                        if(innerMode.CommoData != null)
                        {
                            writeDeviceNo = innerMode.CommoData.Start_device_x_address;
                            writeDeviceLength = innerMode.CommoData.Device_data_Length;
                        }
                        else
                        {
                            writeDeviceNo = 8;
                            writeDeviceLength = 1;
                        }
                    }


                    bool[] cBit = new bool[writeDeviceLength];
                    usb.ReadBitData(Usb.DeviceTypes.X, writeDeviceNo, writeDeviceLength, cBit, Usb.AccessModeCheck.Standard);
                    int value = 0;
                    for (int i = 0; i < writeDeviceLength; i++)
                    {
                        if (cBit[i])
                        {
                            double baseValue = Math.Pow(2, i);
                            value += (int)baseValue;
                        }
                    }

                    if (value >= 0 && value <= 8)
                    {
                        mode1ComboBox.Text = Convert.ToString(value);
                        mode2ComboBox.Text = Convert.ToString(value);
                        mode3ComboBox.Text = value.ToString();
                    }
                }
                catch (UsbException)
                {
                    //通信エラーが発生してもワーニングは出さない
                }
            }
            // The mode4 value is read the same way from its own combo data, defaulting to X24 with
            // one bit, and is always written to the mode4 combo as decimal text.
            if (mode4TabItem.Visibility == System.Windows.Visibility.Visible && mode4TabItem.IsSelected)
            {
                try
                {
                    int writeDeviceNo = 24;
                    int writeDeviceLength = 1;
                    ModeData innerMode = ds.GetModeData(mode4TabItem.Name);

                    if (innerMode.CommoData != null)
                    {
                        writeDeviceNo = innerMode.CommoData.Start_device_x_address;
                        writeDeviceLength = innerMode.CommoData.Device_data_Length;
                    }
                    else
                    {
                        writeDeviceNo = 24;
                        writeDeviceLength = 1;
                    }

                    bool[] readBit = new bool[writeDeviceLength];
                    usb.ReadBitData(Usb.DeviceTypes.X, writeDeviceNo, writeDeviceLength, readBit, Usb.AccessModeCheck.Standard);
                    int ncCommandValue = 0;
                    for (int i = 0; i < writeDeviceLength; i++)
                    {
                        if (readBit[i])
                        {
                            ncCommandValue = (int)Math.Pow(2, i) + ncCommandValue;
                        }
                    }
                    if (ncCommandValue != 8)
                    {
                        mode4ComboBox.Text = ncCommandValue.ToString();
                    }
                    else
                    {
                        mode4ComboBox.Text = "8";
                    }

                }
                catch (UsbException)
                {
                    //通信エラーが発生してもワーニングは出さない
                }

            }

        }
        /// <summary>
        /// Turns off every label, input button, mode button and mode indicator in the data set. It
        /// runs when USB is closed at load and after each failed tick.
        /// </summary>
        private void ClearAllControl()
        {
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;
            if (ds.OutPutMonitorDataList != null)
            {
                foreach (AllocationLabelData allLabel in ds.OutPutMonitorDataList)
                {
                    ds.SetLabelDeviceValue(allLabel.Ctrl_id, false);
                }
            }
            if (ds.InputDataList != null)
            {
                foreach (ButtonData inputData in ds.InputDataList)
                {
                    ds.SetButtonDeviceValue(ds.InputDataList, inputData.Ctrl_id, false);
                }
            }
            foreach (ModeData mode in ds.ModeDataList)
            {
                if(mode.Button_list != null)
                {
                    foreach (ButtonData modeButton in mode.Button_list)
                    {
                        ds.SetButtonDeviceValue(mode.Button_list, modeButton.Ctrl_id, false);
                    }
                }
            }
            foreach (ModeData mode in ds.ModeDataList)
            {
                if(mode != null && !String.IsNullOrEmpty(mode.Ctl_id))
                {
                ds.SetModeDeviceValue(mode, mode.Ctl_id, false);
                }
            }
        }

        /// <summary>
        /// USB未接続の検出、USB再接続時の処理
        /// 安全性確保用のフラグが立っていなければすぐに終了する
        /// </summary>
        /// <returns></returns>
        private bool IsConnectionOK()
        {
            // Refreshes the cached switch type from the global settings when it is stored there as
            // a string, then reports only whether the USB link is open.
            GlobalVariableSet gVarSet = GlobalVariableSet.Instance;
            if (gVarSet.Contains(GlobalVariableSet.GlobalKeys.SwicthType) && gVarSet.GetValueType(GlobalVariableSet.GlobalKeys.SwicthType) == typeof(String))
            {
                this.switchType = gVarSet.GetValue(GlobalVariableSet.GlobalKeys.SwicthType) as String;
            }

            return this.usb.IsOpen;
        }

        /// <summary>
        /// to collect information about the control which should controll by the window.
        /// </summary>
        /// <param name="obj"></param>
        private void initControlSub(object obj)
        {
            // Walks the window content recursively through stack panels, grids, group boxes,
            // uniform grids, tab controls and plain labels, and binds each named control it meets
            // to its setting file entry. Containers of other types are not entered, so controls
            // placed inside them are never bound or registered.
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;
            if (obj is StackPanel)
            {
                foreach (object innerCtrl in (obj as StackPanel).Children)
                {
                    this.initControlSub(innerCtrl);
                }
            }
            else if (obj is Grid)
            {
                foreach (object innerCtrl in (obj as Grid).Children)
                {
                    this.initControlSub(innerCtrl);
                }
            }
            else if (obj is GroupBox)
            {
                GroupBox gropuBoxCtrl = (obj as GroupBox);
                this.initControlSub(gropuBoxCtrl.Content);
            }
            else if (obj is System.Windows.Controls.Primitives.UniformGrid)
            {
                foreach (object innerCtrl in (obj as System.Windows.Controls.Primitives.UniformGrid).Children)
                {
                    this.initControlSub(innerCtrl);
                }
            }
            else if (obj is TabControl)
            {
                foreach (TabItem ti in (obj as TabControl).Items)
                {
                    this.initControlSub(ti);
                }
            }
            else if (obj is TabItem)
            {
                // A tab registers under its own name and its content is walked. Its header text
                // becomes the caption of the mode whose Ctl_id equals the tab name, or an empty
                // string when none matches. The header must be a TextBlock; otherwise the cast
                // gives null and setting Text throws.
                TabItem ti = obj as TabItem;
                this.addTarget(ti.Name, obj);
                this.initControlSub(ti.Content);
                string headerText = "";
                foreach (ModeData mode in ds.ModeDataList)
                {
                    if (ti.Name == mode.Ctl_id)
                    {
                        headerText = mode.Caption;
                    }
                }
                (ti.Header as TextBlock).Text = headerText;
            }
            else if (obj is Label)
            {
                // Only SwitchBoxLabel instances are bound. A plain Label is treated as a
                // container, and its Content is walked instead.
                SwitchBoxLabel switchBoxLabel = obj as SwitchBoxLabel;
                //void型のラベルはこちらのルート
                if (switchBoxLabel == null)
                {
                    Label lbl = obj as Label;
                    this.initControlSub(lbl.Content);
                    return;
                }

                // Caption, tooltip, colors and X address are copied from the matching output
                // monitor entry. If several entries share the control name, the last one wins.
                if (ds.OutPutMonitorDataList != null)
                {
                    for (int i = 0; i < ds.OutPutMonitorDataList.Count; i++)
                    {
                        if (ds.OutPutMonitorDataList[i].Ctrl_id == switchBoxLabel.Name)
                        {
                            switchBoxLabel.Caption = ds.OutPutMonitorDataList[i].Caption;
                            switchBoxLabel.Tooltip = ds.OutPutMonitorDataList[i].Tooltip;
                            switchBoxLabel.On_color = ds.OutPutMonitorDataList[i].On_color;
                            switchBoxLabel.Off_color = ds.OutPutMonitorDataList[i].Off_color;
                            switchBoxLabel.Device_x_address = ds.OutPutMonitorDataList[i].Device_x_address;
                        }
                    }
                }

                if (ds.OutPutMonitorDataList != null)
                {
                    this.addTarget(switchBoxLabel.Name, obj);
                }
            }
            else if (obj is SwitchBoxVPSButton)
            {
                // A VPS button takes its caption, tooltip, X address and italic flag first from an
                // input entry and then from a mode button entry with the same name, so the mode
                // entry wins when both exist.
                SwitchBoxVPSButton skBt = obj as SwitchBoxVPSButton;
                if (ds.InputDataList != null)
                {
                    for (int i = 0; i < ds.InputDataList.Count; i++)
                    {
                        if (ds.InputDataList[i].Ctrl_id == skBt.Name)
                        {
                            skBt.Caption = ds.InputDataList[i].Caption;
                            skBt.Tooltip = ds.InputDataList[i].Tooltip;
                            skBt.Device_x_address = ds.InputDataList[i].Device_x_address;
                            skBt.Is_Italic =ds.InputDataList[i].Is_Italic;
                        }
                    }
                }

                foreach (ModeData mode in ds.ModeDataList)
                {
                    for (int i = 0; i < mode.Button_list.Count; i++)
                    {
                        if (mode.Button_list[i].Ctrl_id == skBt.Name)
                        {
                            skBt.Caption = mode.Button_list[i].Caption;
                            skBt.Tooltip = mode.Button_list[i].Tooltip;
                            skBt.Device_x_address = mode.Button_list[i].Device_x_address;
                            skBt.Is_Italic = mode.Button_list[i].Is_Italic;
                        }
                    }
                }

                // Registering the button also subscribes its CheckChanged event to
                // ControlChangedEventHandler. A button that is not registered still appears but
                // has no handler attached here.
                if (ds.InputDataList != null || ds.GetModeData(mode4TabItem.Name).Button_list != null)
                {
                    this.addTarget(skBt.Name, obj);
                    skBt.CheckChanged += new EventHandler(this.ControlChangedEventHandler);
                }
            }
            else if (obj is MomentaryToggleButton)
            {
                // Momentary buttons follow the same order, input entry then mode button entry, but
                // receive all four values through SetProperties.
                MomentaryToggleButton tBtn = obj as MomentaryToggleButton;

                if (ds.InputDataList != null)
                {
                    for (int i = 0; i < ds.InputDataList.Count; i++)
                    {
                        if (ds.InputDataList[i].Ctrl_id == tBtn.Name)
                        {
                            tBtn.SetProperties(ds.InputDataList[i].Caption, ds.InputDataList[i].Tooltip,
                                ds.InputDataList[i].Device_x_address, ds.InputDataList[i].Is_Italic);
                        }
                    }
                }
                foreach (ModeData mode in ds.ModeDataList)
                {
                    for (int i = 0; i < mode.Button_list.Count; i++)
                    {
                        if (mode.Button_list[i].Ctrl_id == tBtn.Name)
                        {
                            tBtn.SetProperties(mode.Button_list[i].Caption, mode.Button_list[i].Tooltip,
                                mode.Button_list[i].Device_x_address, mode.Button_list[i].Is_Italic);
                        }
                    }
                }

                // ReadSettingFile always creates input_list, so the first operand decides this
                // condition and the mode lookups after it are not evaluated.
                if (ds.InputDataList != null || ds.GetModeData(mode1TabItem.Name).Button_list != null
                    || ds.GetModeData(mode2TabItem.Name).Button_list != null
                    ||ds.GetModeData(mode3TabItem.Name).Button_list != null
                    || ds.GetModeData(mode4TabItem.Name).Button_list != null)
                {
                    this.addTarget(tBtn.Name, obj);
                    tBtn.SetCheckChangedEventHandler(this.ControlChangedEventHandler);
                }
            }

            return;
        }

        /// <summary>
        /// Appends obj to the list stored under key, creating the list on first use, so several
        /// controls can be registered under one name.
        /// </summary>
        private void addTarget(string key, object obj)
        {
            List<object> list;
            if (this.targetObjectDictionary.ContainsKey(key))
            {
                list = this.targetObjectDictionary[key];
            }
            else
            {
                list = new List<object>();
                this.targetObjectDictionary[key] = list;
            }
            list.Add(obj);
        }

        /// <summary>
        /// Reports whether a grid subtree holds at least one visible SwitchBoxLabel or
        /// MomentaryToggleButton, stopping at the first one found. Only grids are descended into;
        /// any other container or control type counts as nothing visible.
        /// </summary>
        private bool CheckVisibleContents(object obj)
        {
            bool result = false;
            if (obj is Grid)
            {
                foreach (object innerCtrl in (obj as Grid).Children)
                {
                    result = CheckVisibleContents(innerCtrl);
                    if (result)
                    {
                        break;
                    }
                }
            }
            else if(obj is SwitchBoxLabel)
            {
                if((obj as SwitchBoxLabel).Visibility == Visibility.Visible)
                {
                    result = true;
                }
            }
            else if(obj is MomentaryToggleButton)
            {
                if ((obj as MomentaryToggleButton).Visibility == Visibility.Visible)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void InitControls()
        {
            // A fresh registration dictionary is created before the content walk, because
            // addTarget writes into it.
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;

            this.targetObjectDictionary = new Dictionary<string, List<object>>();

            this.initControlSub(this.Content);

            this.InitTabVisibility(ds);

            // An input signal group box whose grid holds no visible label or momentary button is
            // collapsed.
            if(!CheckVisibleContents(this.mode1InputSignalGroupBox.Content))
            {
                this.mode1InputSignalGroupBox.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (!CheckVisibleContents(this.mode2InputSignalGroupBox.Content))
            {
                this.mode2InputSignalGroupBox.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (!CheckVisibleContents(this.mode3InputSignalGroupBox.Content))
            {
                this.mode3InputSignalGroupBox.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (!CheckVisibleContents(this.mode4InputSignalGroupBox.Content))
            {
                this.mode4InputSignalGroupBox.Visibility = System.Windows.Visibility.Collapsed;
            }

            this.InitCommbobox(ds);


            // With USB closed, the mode marked as default in the setting file picks the tab. With
            // USB open, the first good tick picks the tab from the device instead.
            if (!this.usb.IsOpen)
            {
                this.InitTabSelect(ds);
            }

        }


        private void InitTabVisibility(SwitchBoxVPHDataSet ds)
        {

        }

        /// <summary>
        /// Fills each mode's combo box from its candidate list, split on the pipe character, and
        /// selects the first entry; for example 0|1|2 gives three items with 0 selected. A Ctl_id
        /// that matches no case falls back to the mode1 combo, which is then cleared and refilled
        /// for that mode.
        /// </summary>
        private void InitCommbobox(SwitchBoxVPHDataSet ds)
        {
            foreach (ModeData mode in ds.ModeDataList)
            {
                ComboBox cBoboCtrl = this.mode1ComboBox;
                switch (mode.Ctl_id)
                {
                    case "mode1TabItem":
                        cBoboCtrl = this.mode1ComboBox;
                        break;
                    case "mode2TabItem":
                        cBoboCtrl = this.mode2ComboBox;
                        break;
                    case "mode3TabItem":
                        cBoboCtrl = this.mode3ComboBox;
                        break;
                    case "mode4TabItem":
                        cBoboCtrl = this.mode4ComboBox;
                        break;
                }
                cBoboCtrl.Items.Clear();
                string[] candidates = mode.CommoData.Candidate.Split('|');
                if (candidates != null && candidates.Length != 0)
                {
                    foreach (string candy in candidates)
                    {
                        cBoboCtrl.Items.Add(candy);
                    }
                    cBoboCtrl.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Selects the tab of the first mode that has IsDefaultSelect set and whose Ctl_id names
        /// one of the four tabs, then stops. An unreadable is_selected value already counts as set.
        /// </summary>
        private void InitTabSelect(SwitchBoxVPHDataSet ds)
        {
            //初期選択状態のタブがあれば選択
            foreach (ModeData mode in ds.ModeDataList)
            {
                if (mode.IsDefaultSelect)
                {
                    if (this.mode1TabItem.Name == mode.Ctl_id)
                    {
                        this.mode1TabItem.IsSelected = true;
                        return;
                    }
                    else if (this.mode2TabItem.Name == mode.Ctl_id)
                    {
                        this.mode2TabItem.IsSelected = true;
                        return;
                    }
                    else if (this.mode3TabItem.Name == mode.Ctl_id)
                    {
                        this.mode3TabItem.IsSelected = true;
                        return;
                    }
                    else if (this.mode4TabItem.Name == mode.Ctl_id)
                    {
                        this.mode4TabItem.IsSelected = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// コントロールと読み書きするデバイスとのディクショナリ作成のために、デバイスのアドレスを格納しておく。
        /// </summary>
        private void SetDictionary()
        {
            // D packets are built before X packets. Both store packet and slot indexes in the same
            // data set entries that the tick later reads.
            this.Create_D_AccessArray();
            this.Create_X_AccessArray();
        }

        /// <summary>
        /// Groups the D addresses of monitor labels and modes into packets of 14 entries whose
        /// device numbers step by 2 from an even start. For each label and mode it records the
        /// packet p and slot n that hold its address. The dictionary Add throws ArgumentException
        /// when two entries share an id, and Max throws InvalidOperationException when both lists
        /// are empty.
        /// </summary>
        private void Create_D_AccessArray()
        {
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;
            SortedDictionary<string, int> controlToDeviceDictionary = new SortedDictionary<string, int>();

            Usb.DeviceTypes arrayType;
            int deviceNo;

            foreach (AllocationLabelData innerLbl in ds.OutPutMonitorDataList)
            {
                // SplitDeviceCode separates the device type from the number; only the number is
                // used here.
                Usb.SplitDeviceCode(innerLbl.Device_d_address, out arrayType, out deviceNo);
                controlToDeviceDictionary.Add(innerLbl.Ctrl_id, deviceNo);
            }
            foreach (ModeData innerMode in ds.ModeDataList)
            {
                Usb.SplitDeviceCode(innerMode.Device_d_address, out arrayType, out deviceNo);
                controlToDeviceDictionary.Add(innerMode.Ctl_id, deviceNo);
            }

            int maxValue = controlToDeviceDictionary.Values.Max();
            int minValue = controlToDeviceDictionary.Values.Min();

            List<int> sortedList = new List<int>();
            // sortedList holds every integer from minValue to maxValue, already in order, so the
            // Sort, Min and Max after it give back the same bounds.
            for (int i = minValue; i < maxValue + 1; i++)
            {
                sortedList.Add(i);
            }

            sortedList.Sort();

            int fromValue = sortedList.Min();
            int toValue = sortedList.Max();
            int accessArrayNeedCount = 0;
            // Packet count from the longs covered. With min 100 and max 130: (130 - 100) / 2 + 1 = 16
            // longs, 16 / 14 = 1 packet, and the remainder 2 adds one more, giving 2. With min
            // equal to max the span is 0 and exactly one packet is made.
            if ((toValue - fromValue) / 2 == 0)
            {
                accessArrayNeedCount = 1;
            }
            else
            {
                accessArrayNeedCount = ((toValue - fromValue) / 2 + 1) / 14;
            }
            if ((toValue - fromValue) / 2 > 0 && ((toValue - fromValue) / 2 + 1) % 14 > 0)
            {
                accessArrayNeedCount++;
            }

            //一括アクセス用インスタンスを生成
            this.paketDAccessArray = new PaketDAccessArray[accessArrayNeedCount];

            for (int p = 0; p < accessArrayNeedCount; p++)
            {
                this.paketDAccessArray[p] = new PaketDAccessArray();
                for (int i = 0; i < sortedList.Count; i++)
                {

                    // Odd numbers cannot start a block, and numbers already inside a block built
                    // so far are skipped. Each remaining even number starts a new 14-slot block
                    // for packet p; starting at 100, the slots hold 100, 102 and so on up to 126.
                    if (sortedList[i] % 2 > 0) { continue; }

                    if (this.IsExist_long_D_DeviceAddress(this.paketDAccessArray, sortedList, i)) { continue; }

                    AccessArray[] retObj = new AccessArray[14];
                    for (int n = 0; n < 14; n++)
                    {
                        retObj[n] = new AccessArray();
                        retObj[n].DeviceNo = sortedList[i] + n * 2;

                        // A label or mode whose D number equals slot n's number gets the index
                        // pair (p, n), which UpdatingLabels and the mode updates use to find its
                        // value.
                        foreach (AllocationLabelData innerLabel in ds.OutPutMonitorDataList)
                        {
                            Usb.SplitDeviceCode(innerLabel.Device_d_address, out arrayType, out deviceNo);
                            if (deviceNo == retObj[n].DeviceNo)
                            {
                                innerLabel.Packet_D_Index = p;
                                innerLabel.Little_D_Index = n;
                            }
                        }
                        foreach(ModeData innerMode in ds.ModeDataList)
                        {
                            Usb.SplitDeviceCode(innerMode.Device_d_address, out arrayType, out deviceNo);
                            if (deviceNo == retObj[n].DeviceNo)
                            {
                                innerMode.Packet_r_index = p;
                                innerMode.Little_r_index = n;
                            }
                        }
                    }

                    this.paketDAccessArray[p].AccessArrayList = retObj;
                }
            }
        }

        /// <summary>
        /// Groups X addresses into packets of 32 consecutive bit numbers, rounding the count up.
        /// For example, min 0 and max 40 give a span of 41: 41 / 32 = 1, plus one more for the
        /// remainder of 9, so two packets. Each block starts at the first number not yet covered,
        /// and SetXDeviceIndex records the packet and slot of every entry at each address.
        /// </summary>
        private void Create_X_AccessArray()
        {
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;
            SortedDictionary<string, int> controlToDeviceDictionary = new SortedDictionary<string, int>();
            SortedDictionary<string, int> ctrlIdToDevieceAddress = GetAllXAddress(ds);
            int maxValue = ctrlIdToDevieceAddress.Values.Max();
            int minValue = ctrlIdToDevieceAddress.Values.Min();

            int fromValue = minValue;
            int toValue = maxValue;

            int accessArrayNeedCount = (toValue - fromValue +1) / 32;
            if ((toValue - fromValue +1) % 32 > 0)
            {
                accessArrayNeedCount++;
            }

            //一括アクセス用インスタンスを生成
            this.paketXAccessArray = new PaketXAccessArray[accessArrayNeedCount];
            List<int> sortedList = new List<int>();
            for (int i = minValue; i < maxValue + 1; i++)
            {
                sortedList.Add(i);
            }
            sortedList.Sort();
            for (int index = 0; index < accessArrayNeedCount; index++)
            {
                this.paketXAccessArray[index] = new PaketXAccessArray();
                for (int i = 0; i < sortedList.Count; i++)
                {
                    if (this.IsExist_long_X_DeviceAddress(this.paketXAccessArray, sortedList, i)) { continue; }

                    AccessBitArray[] retObj = new AccessBitArray[32];
                    for (int n = 0; n < 32; n++)
                    {
                        retObj[n] = new AccessBitArray();
                        retObj[n].DeviceNo = sortedList[i] + n;
                        SetXDeviceIndex(index, n, retObj[n].DeviceNo);
                    }
                    this.paketXAccessArray[index].AccessArrayList = retObj;

                }
            }

        }

        /// <summary>
        /// Collects the X address of every monitor label, input button and mode button, keyed by
        /// control id. SortedDictionary.Add throws ArgumentException if the same id appears twice
        /// across the three sources.
        /// </summary>
        private SortedDictionary<string, int> GetAllXAddress(SwitchBoxVPHDataSet data)
        {
            SortedDictionary<string, int> ctrlIdToDevieceAddress = new SortedDictionary<string, int>();
            if (data.OutPutMonitorDataList != null)
            {
                foreach (LabelData item in data.OutPutMonitorDataList)
                {
                    ctrlIdToDevieceAddress.Add(item.Ctrl_id, item.Device_x_address);
                }
            }
            if (data.InputDataList != null)
            {
                foreach (ButtonData item in data.InputDataList)
                {
                    ctrlIdToDevieceAddress.Add(item.Ctrl_id, item.Device_x_address);
                }
            }
            foreach (ModeData mode in data.ModeDataList)
            {
                if (mode.Button_list != null)
                {
                    foreach (ButtonData item in mode.Button_list)
                    {
                        ctrlIdToDevieceAddress.Add(item.Ctrl_id, item.Device_x_address);
                    }
                }
            }
            return ctrlIdToDevieceAddress;
        }
        
        /// <summary>
        /// ラベル・ボタンにX区のインデックスをセット
        /// PacketはPAKETの何個目のインスタンスを読み取るか、LittleはそのPacketクラスのPacketの内、どのデバイスを読み取るのか
        /// </summary>
        private void SetXDeviceIndex(int bigArrayIndex, int littleIndex, int address)
        {
            // Every entry whose X address equals address gets this packet and slot index, so
            // entries sharing an address all point at the same slot. An entry whose address falls
            // in no block keeps its previous index.
            SwitchBoxVPHDataSet ds = this.Data as SwitchBoxVPHDataSet;
            if (ds.OutPutMonitorDataList != null)
            {
                foreach (LabelData item in ds.OutPutMonitorDataList)
                {
                    if (address == item.Device_x_address)
                    {
                        item.PacketIndex = bigArrayIndex;
                        item.LittleIndex = littleIndex;
                    }
                }
            }
            if (ds.InputDataList != null)
            {
                foreach (ButtonData item in ds.InputDataList)
                {
                    if (address == item.Device_x_address)
                    {
                        item.PacketIndex = bigArrayIndex;
                        item.LittleIndex = littleIndex;
                    }
                }
            }
            foreach (ModeData mode in ds.ModeDataList)
            {
                if (mode.Button_list != null)
                {
                    foreach (ButtonData item in mode.Button_list)
                    {
                        if (address == item.Device_x_address)
                        {
                            item.PacketIndex = bigArrayIndex;
                            item.LittleIndex = littleIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the number at sortedList[index] already appears among the first 14
        /// entries of any packet in the array. Null packets and null entries are skipped, and break
        /// leaves only the entry loop, which does not change the result.
        /// </summary>
        private bool IsExist_R_DeviceAddress(PaketRAccessArray[] paketRAccessArray, List<int> sortedList, int index)
        {
            bool isExist = false;
            foreach (PaketRAccessArray paketAccessArray in paketRAccessArray)
            {
                if (paketAccessArray != null)
                {
                    for (int i = 0; i < 14; i++)
                    {
                        if (paketAccessArray.AccessArrayList[i] != null)
                        {
                            if (sortedList[index] == paketAccessArray.AccessArrayList[i].DeviceNo)
                            {
                                isExist = true;
                                break;
                            }
                        }
                    }
                }
            }

            return isExist;
        }

        /// <summary>
        /// Same search over D packets, checking their first 14 entries.
        /// </summary>
        private bool IsExist_long_D_DeviceAddress(PaketDAccessArray[] packetDArrayList, List<int> sortedList, int index)
        {
            bool isExist = false;
            foreach (PaketDAccessArray paketAccessArray in packetDArrayList)
            {
                if (paketAccessArray != null)
                {
                    for (int i = 0; i < 14; i++)
                    {
                        if (paketAccessArray.AccessArrayList[i] != null)
                        {
                            if (sortedList[index] == paketAccessArray.AccessArrayList[i].DeviceNo)
                            {
                                isExist = true;
                                break;
                            }
                        }
                    }
                }
            }

            return isExist;
        }
        /// <summary>
        /// Same search over X packets, checking all 32 bit entries of each.
        /// </summary>
        private bool IsExist_long_X_DeviceAddress(PaketXAccessArray[] packetXArrayList, List<int> sortedList, int index)
        {
            bool isExist = false;
            foreach (PaketXAccessArray paketAccessArray in packetXArrayList)
            {
                if (paketAccessArray != null)
                {
                    for (int i = 0; i < 32; i++)
                    {
                        if (paketAccessArray.AccessArrayList[i] != null)
                        {
                            if (sortedList[index] == paketAccessArray.AccessArrayList[i].DeviceNo)
                            {
                                isExist = true;
                                break;
                            }
                        }
                    }
                }
            }

            return isExist;
        }
        /// <summary>
        /// Finds the parameter element whose device_no matches key in the STD parameter file for
        /// the current motor classification. It returns that element's pipe-separated candidates
        /// and its initial value as doubles. A candidate that does not parse stays 0, so 1|2.5|x
        /// gives 1, 2.5, 0. No match, or any exception, leaves returnVal null and initValue 0.
        /// </summary>
        private void GetParameterCandi(string key, out double[] returnVal, out double initValue)
        {
            returnVal = null;
            initValue = 0;
            GlobalVariableSet g = GlobalVariableSet.Instance;
            String settingType = g.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            string filepath = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting,
                "VC2",
                ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.STD_Parameter, settingType, "", false);

            string mergedPath = GlobalVariableSet.getMergedSTDRelativePath(
    GlobalVariableSet.getDataVersion());
            filepath = System.IO.Path.Combine(mergedPath, filepath);

            
            try
            {
                XmlDocument parameter = XmlDocuments.GetXmlDocument(filepath);
                XmlNodeList parameterList = parameter.GetElementsByTagName("parameter");
                foreach (XmlNode xmlNode in parameterList)
                {
                    bool isTarget = false;
                    string candie = "";
                    string initialValue = "";
                    foreach (XmlAttribute attribute in xmlNode.Attributes)
                    {
                        if (attribute.Name == "device_no")
                        {
                            if (LanguageXmlSettings.getTranslatedValue(attribute) == key)
                            {
                                isTarget = true;
                            }
                        }
                        else if (attribute.Name == "candidate")
                        {
                            candie = LanguageXmlSettings.getTranslatedValue(attribute);
                        }
                        else if (attribute.Name == "init_value")
                        {
                            initialValue = LanguageXmlSettings.getTranslatedValue(attribute);
                        }
                    }
                    if (isTarget)
                    {
                        string[] candidate = candie.Split('|');
                        returnVal = new double[candidate.Length];
                        for (int i = 0; i < candidate.Length; i++)
                        {
                            double cValue;
                            if (double.TryParse(candidate[i], out cValue))
                            {
                                returnVal[i] = cValue;
                            }
                        }
                        double iValue;
                        if (double.TryParse(initialValue, out iValue))
                        {
                            initValue = iValue;
                        }
                        break;
                    }
                }
            }
            catch (Exception)
            {
                //何もしない
            }
            return;
        }

        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        private void ReadSettingFile()
        {
            // Loads the setting XML, fills the monitor label, input button and mode lists, then
            // applies tooltips from settings/controls/item. Missing required items throw a bare
            // Exception and bad addresses throw InvalidCastException, and OnInitialized handles
            // both. Problems that have a fallback, such as a bad color or flag, only set
            // colorException and produce one message after everything is read.
            XmlDocument doc = XmlDocuments.GetXmlDocument(FileName);

            XmlNodeList output_monitor_NodeList = doc.GetElementsByTagName("output_monitor");
            XmlNode output_monitor_m_signal_Node = doc.SelectSingleNode("settings/output_monitor/m_signal");
            XmlNodeList input_NodeList = doc.GetElementsByTagName("input");
            XmlNodeList modeNodelist = doc.GetElementsByTagName("mode");
            XmlNodeList Pulse_mode_NodeList = doc.GetElementsByTagName("pulse_mode");
            XmlNodeList Spped_mode_NodeList = doc.GetElementsByTagName("speed_mode");
            XmlNodeList Torque_mode_NodeList = doc.GetElementsByTagName("torque_mode");
            XmlNodeList NC_mode_NodeList = doc.GetElementsByTagName("nc_mode");
            XmlNodeList controls_item = doc.SelectNodes("settings/controls/item");


            //出力モニタ部の読み込み
            bool colorException = false;
            colorException = this.ReadAllocationLabelDataNode(output_monitor_NodeList);

            // input_list is replaced even when the file has no input section, so the data set
            // always receives a non-null list.
            this.input_list = new List<ButtonData>();
            foreach (XmlNode inputNodeList in input_NodeList)
            {
                foreach (XmlNode signalNode in inputNodeList.ChildNodes)
                {
                    if (signalNode.NodeType == XmlNodeType.Element)
                    {
                        bool deviceFlag = false;
                        ButtonData innerBd = new ButtonData();
                        foreach (XmlAttribute attribute in signalNode.Attributes)
                        {
                            if (attribute.Name == "ctrl_id")
                            {
                                innerBd.Ctrl_id = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if (attribute.Name == "caption")
                            {
                                innerBd.Caption = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if (attribute.Name == "tooltip")
                            {
                                innerBd.Tooltip = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if (attribute.Name == "device_x_address")
                            {
                                if (String.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                                {
                                    deviceFlag = false;
                                }
                                else
                                {
                                    int x;
                                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out x))
                                    {
                                        deviceFlag = true;
                                        // An address must parse and lie in 0 to 255, otherwise
                                        // InvalidCastException aborts the whole read. An empty
                                        // address only leaves deviceFlag false, which the
                                        // completeness check below turns into an Exception.
                                        if (x >= 0 && x <= 255)
                                        {
                                            innerBd.Device_x_address = x;
                                        }
                                        else
                                        {
                                            throw new InvalidCastException();
                                        }
                                    }
                                    else
                                    {
                                        throw new InvalidCastException();
                                    }
                                }
                            }
                            else if (attribute.Name == "is_Italic")
                            {
                                if (String.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                                {
                                    innerBd.Is_Italic = false;
                                }
                                else
                                {
                                    bool result;
                                    // An unparsable is_Italic value is flagged but does not stop
                                    // the read; the caption is then not italic.
                                    if (Boolean.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out result))
                                    {
                                        innerBd.Is_Italic = result;
                                    }
                                    else
                                    {
                                        colorException = true;
                                        innerBd.Is_Italic = false;
                                    }
                                }
                            }
                        }
                        // Every input signal needs a ctrl_id, a caption and a device address. A
                        // single incomplete signal stops the whole read.
                        if (String.IsNullOrEmpty(innerBd.Ctrl_id)
                            || String.IsNullOrEmpty(innerBd.Caption) || !deviceFlag)
                        {
                            throw new Exception();
                        }
                        else
                        {
                            this.input_list.Add(innerBd);
                        }

                    }
                }
            }

            // Flags from the mode reader are OR-ed in, so a single message covers both readers.
            colorException |= this.ReadModeNodeList(modeNodelist);

            foreach (XmlNode selectcontrolItem in controls_item)
            {
                try
                {
                    String displayText;
                    String key = LanguageXmlSettings.getTranslatedValue(selectcontrolItem.Attributes["name"]);
                    // Tooltips are applied by the item's name attribute; a failure for one item is
                    // swallowed and the loop moves on.
                    if (LanguageXmlSettings.GetTargetAttributeValue(selectcontrolItem, "tooltip", out displayText))
                    {
                        this.SetTooltips(key, displayText);
                    }
                }
                catch (Exception)
                {
                    // 動作モードタブは端子割付に依存したものが存在しないが、ここで設定しているため、見つからないとかがおきる
                }
            }

            // Problems that had a fallback are reported once here, after all lists are complete,
            // and the window still opens.
            if (colorException == true)
            {
                MessageBox.Show(SETTING_FILE_ERROR, CONSTANT_ERROR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Parses each mode element into a ModeData and appends it to modeList_. A mode needs
        /// mode_ctrl_id and its write, start and read addresses; signal children become mode
        /// buttons under the same rules as input signals. A combobox child sets the combo start
        /// address, bit length and candidates. Any failure throws and leaves the modes added so far
        /// in the list.
        /// </summary>
        private bool ReadModeNodeList(XmlNodeList nodeList)
        {
            bool colorException = false;
            foreach (XmlNode modeNode in nodeList)
            {
                ModeData modeData = new ModeData();
                if (modeNode.NodeType == XmlNodeType.Element)
                {
                    XmlAttributeCollection modeNodeAttribute = modeNode.Attributes;
                    if (modeNodeAttribute != null)
                    {
                        bool isWriteAdressSet = false;
                        bool isStartWAdressSet = false;
                        bool isReadAdressSet = false;
                        foreach (XmlAttribute attribute in modeNodeAttribute)
                        {
                            if (attribute.Name == "mode_ctrl_id")
                            {
                                string translatedValue = LanguageXmlSettings.getTranslatedValue(attribute);

                                modeData.Ctl_id = translatedValue;
                            }
                            else if (attribute.Name == "caption")
                            {
                                string translatedValue = LanguageXmlSettings.getTranslatedValue(attribute);

                                modeData.Caption = translatedValue;
                            }
                            else if(attribute.Name == "is_selected")
                            {
                                bool is_selected;
                                if(Boolean.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out is_selected))
                                {
                                    modeData.IsDefaultSelect = is_selected;
                                }
                                else
                                {
                                    // An unreadable is_selected value is flagged, and the mode is
                                    // treated as the default selection.
                                    colorException = true;
                                    modeData.IsDefaultSelect = true;
                                }
                            }
                            else if (attribute.Name == "mode_write_address")
                            {
                                // All three mode addresses follow one rule: an empty value leaves
                                // its flag false and fails the completeness check, while text that
                                // is not a number from 0 to 255 throws InvalidCastException at
                                // once.
                                string buff = LanguageXmlSettings.getTranslatedValue(attribute);
                                if (String.IsNullOrEmpty(buff))
                                {
                                    isWriteAdressSet = false;
                                }
                                else
                                {
                                    int result;
                                    if (int.TryParse(buff, out result))
                                    {
                                        if (result >= 0 && result <= 255)
                                        {
                                            modeData.Device_x_write_address = result;
                                            isWriteAdressSet = true;
                                        }
                                        else
                                        {
                                            throw new InvalidCastException();
                                        }
                                    }
                                    else
                                    {
                                        throw new InvalidCastException();
                                    }
                                }
                            }
                            else if (attribute.Name == "mode_start_w_address")
                            {

                                string buff = LanguageXmlSettings.getTranslatedValue(attribute);
                                if (String.IsNullOrEmpty(buff))
                                {
                                    isStartWAdressSet = false;
                                }
                                else
                                {
                                    int result;
                                    if (int.TryParse(buff, out result))
                                    {
                                        if (result >= 0 && result <= 255)
                                        {
                                            modeData.Device_x_start_address = result;
                                            isStartWAdressSet = true;
                                        }
                                        else
                                        {
                                            throw new InvalidCastException();
                                        }
                                    }
                                    else
                                    {
                                        throw new InvalidCastException();
                                    }
                                }
                            }
                            else if (attribute.Name == "mode_read_address")
                            {

                                string buff = LanguageXmlSettings.getTranslatedValue(attribute);
                                if (String.IsNullOrEmpty(buff))
                                {
                                    isReadAdressSet = false;
                                }
                                else
                                {
                                    int result;
                                    if (int.TryParse(buff, out result))
                                    {
                                        if (result >= 0 && result <= 255)
                                        {
                                            modeData.Device_x_read_address = result;
                                            isReadAdressSet = true;
                                        }
                                        else
                                        {
                                            throw new InvalidCastException();
                                        }
                                    }
                                    else
                                    {
                                        throw new InvalidCastException();
                                    }
                                }
                            }
                            else if (attribute.Name == "device_d_address")
                            {
                                string buff = LanguageXmlSettings.getTranslatedValue(attribute);
                                modeData.Device_d_address = buff;
                            }
                            else if(attribute.Name == "read_bit")
                            {
                                string buff = LanguageXmlSettings.getTranslatedValue(attribute);
                                int readBit = 0;
                                if(Int32.TryParse(buff,out readBit))
                                {
                                    modeData.Read_bit = readBit;
                                }
                                else
                                {
                                    // An unreadable read_bit becomes 1; a missing one leaves the
                                    // ModeData default.
                                    modeData.Read_bit = 1;
                                }
                            }
                            
                        }
                        // A mode is kept only if it has all three addresses and a control id.
                        if (!isWriteAdressSet || !isStartWAdressSet ||!isReadAdressSet || String.IsNullOrEmpty(modeData.Ctl_id))
                        {
                            throw new Exception();
                        }
                    }
                    // Button_list and CommoData are created for every mode element, even one with
                    // no signal or combobox children.
                    modeData.Button_list = new List<ButtonData>();
                    modeData.CommoData = new CommboBoxData();
                    foreach (XmlNode innerNode in modeNode.ChildNodes)
                    {
                        bool deviceFlag = false;
                        XmlAttributeCollection innerAttri = innerNode.Attributes;
                        // Children other than signal and combobox, such as text or comment nodes,
                        // are ignored.
                        if (innerNode.Name == "signal")
                        {
                            ButtonData innerBd = new ButtonData();
                            foreach (XmlAttribute attribute in innerAttri)
                            {
                                if (attribute.Name == "ctrl_id")
                                {
                                    innerBd.Ctrl_id = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                                else if (attribute.Name == "caption")
                                {
                                    innerBd.Caption = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                                else if (attribute.Name == "tooltip")
                                {
                                    innerBd.Tooltip = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                                else if (attribute.Name == "device_x_address")
                                {
                                    if (String.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                                    {
                                        deviceFlag = false;
                                    }
                                    else
                                    {
                                        int x;
                                        if (int.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out x))
                                        {
                                            deviceFlag = true;
                                            if (x >= 0 && x <= 255)
                                            {
                                                innerBd.Device_x_address = x;
                                            }
                                            else
                                            {
                                                throw new InvalidCastException();
                                            }
                                        }
                                        else
                                        {
                                            throw new InvalidCastException();
                                        }
                                    }
                                }
                                else if (attribute.Name == "is_Italic")
                                {
                                    if (String.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(attribute)))
                                    {
                                        innerBd.Is_Italic = false;
                                    }
                                    else
                                    {
                                        bool result;
                                        if (Boolean.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out result))
                                        {
                                            innerBd.Is_Italic = result;
                                        }
                                        else
                                        {
                                            colorException = true;
                                            innerBd.Is_Italic = false;
                                        }
                                    }
                                }
                            }
                            if (String.IsNullOrEmpty(innerBd.Ctrl_id)
                                || String.IsNullOrEmpty(innerBd.Caption) || !deviceFlag)
                            {
                                throw new Exception();
                            }
                            else
                            {
                                modeData.Button_list.Add(innerBd);
                            }
                        }
                        else if (innerNode.Name == "combobox")
                        {
                            bool readAdressFlag = false;
                            foreach (XmlAttribute attribute in innerAttri)
                            {
                                if (attribute.Name == "start_device_x_address")
                                {
                                    string str = LanguageXmlSettings.getTranslatedValue(attribute);
                                    if (String.IsNullOrEmpty(str))
                                    {
                                        readAdressFlag = false;
                                    }
                                    else
                                    {
                                        int x;
                                        if (int.TryParse(str, out x))
                                        {
                                            readAdressFlag = true;
                                            if (x >= 0 && x <= 255)
                                            {
                                                modeData.CommoData.Start_device_x_address = x;
                                            }
                                            else
                                            {
                                                throw new InvalidCastException();
                                            }
                                        }
                                        else
                                        {
                                            throw new InvalidCastException();
                                        }
                                    }
                                }
                                // This is a separate if rather than part of the chain above, so
                                // each attribute is tested against both names. A missing,
                                // unparsable or out-of-range length falls back to 3 bits, which
                                // cover the values 0 to 7.
                                if (attribute.Name == "device_data_length")
                                {
                                    string str = LanguageXmlSettings.getTranslatedValue(attribute);
                                    if (String.IsNullOrEmpty(str))
                                    {
                                        modeData.CommoData.Device_data_Length = 3;
                                    }
                                    else
                                    {
                                        int x;
                                        if (int.TryParse(str, out x))
                                        {
                                            if (x >= 0 && x <= 255)
                                            {
                                                modeData.CommoData.Device_data_Length = x;
                                            }
                                            else
                                            {
                                                modeData.CommoData.Device_data_Length = 3;
                                            }
                                        }
                                        else
                                        {
                                            modeData.CommoData.Device_data_Length = 3;
                                        }
                                    }
                                }
                                else if (attribute.Name == "candidate_caption")
                                {
                                    modeData.CommoData.Candidate = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                                else if (attribute.Name == "tooltip")
                                {
                                    modeData.CommoData.Tooltip = LanguageXmlSettings.getTranslatedValue(attribute);
                                }
                            }
                            // A combobox child must have a candidate caption and a start address;
                            // the length is optional.
                            if (String.IsNullOrEmpty(modeData.CommoData.Candidate) || !readAdressFlag)
                            {
                                throw new Exception();
                            }
                        }
                    }
                    //ここまで何も起きなければ
                    this.modeList_.Add(modeData);
                }
            }
            return colorException;
        }
        /// <summary>
        /// 下位桁から定数のビット数分取得する
        /// </summary>
        /// <param name="device_no"></param>
        /// <returns></returns>
        private bool[] GetUnderBitSet(int device_no, int underBit)
        {
            // Returns the lowest underBit bits of device_no, lowest first, taken from its low 8
            // bits, so underBit must not exceed 8. Example: device_no 6 with underBit 2 gives
            // false, true.
            bool[] returnVal = new bool[underBit];
            bool[] kihon = new bool[8];
            for (int i = 0; i < 8; i++)
            {
                if (device_no % 2 == 1)
                {
                    kihon[i] = true;
                }
                else
                {
                    kihon[i] = false;
                }
                device_no = device_no / 2;
            }

            for (int i = 0; i < underBit; i++)
            {
                returnVal[i] = kihon[i];

            }
            return returnVal;
        }

        /// <summary>
        /// Word型、Long型によって読み分ける。
        /// </summary>
        /// <param name="deviceTypes"></param>
        /// <param name="deviceNo"></param>
        /// <param name="deviceSize"></param>
        /// <returns></returns>
        private int ReadDeviceData(Usb.DeviceTypes deviceTypes, int deviceNo, int deviceSize)
        {
            // A deviceSize of 1 reads long data, and any other size reads word data; read errors
            // propagate to the caller.
            int returnVal;

            if (deviceSize == 1)
            {
                returnVal = this.usb.ReadLongData(deviceTypes, deviceNo, Usb.AccessModeCheck.Standard);
            }
            else
            {
                returnVal = this.usb.ReadWordData(deviceTypes, deviceNo, Usb.AccessModeCheck.Standard);
            }

            return returnVal;
        }

        /// <summary>
        /// 出力モニタ部の読み込み
        /// </summary>
        /// <param name="output_monitor_NodeList"></param>
        /// <returns></returns>
        private bool ReadAllocationLabelDataNode(XmlNodeList output_monitor_NodeList)
        {
            // Replaces output_monitor_List and reads every element child of output_monitor. A
            // label needs a ctrl_id, a caption and a non-empty device_d_address, or the read
            // aborts with an Exception. A read_bit that does not parse becomes 1, and an invalid
            // on_color or off_color falls back to a fixed default string and sets the returned
            // flag.
            this.output_monitor_List = new List<AllocationLabelData>();
            bool colorException = false;
            //出力モニタ部の読み込み
            foreach (XmlNode internodeList in output_monitor_NodeList)
            {
                foreach (XmlNode internode in internodeList.ChildNodes)
                {
                    if (internode.NodeType == XmlNodeType.Element)
                    {
                        bool deviceFlag = false;
                        AllocationLabelData allocationLabelData = new AllocationLabelData();
                        foreach (XmlAttribute attribute in internode.Attributes)
                        {
                            if (attribute.Name == "ctrl_id")
                            {
                                allocationLabelData.Ctrl_id = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if (attribute.Name == "caption")
                            {
                                allocationLabelData.Caption = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if (attribute.Name == "tooltip")
                            {
                                allocationLabelData.Tooltip = LanguageXmlSettings.getTranslatedValue(attribute);
                            }
                            else if (attribute.Name == "device_d_address")
                            {
                                string translatedValue = LanguageXmlSettings.getTranslatedValue(attribute);
                                if (String.IsNullOrEmpty(translatedValue))
                                {
                                    deviceFlag = false;
                                    // An empty address only clears deviceFlag, and continue moves
                                    // on to the next attribute.
                                    continue;
                                }
                                else
                                {
                                    allocationLabelData.Device_d_address = translatedValue;
                                    deviceFlag = true;
                                }
                            }
                            else if (attribute.Name == "read_bit")
                            {
                                string translatedValue = LanguageXmlSettings.getTranslatedValue(attribute);
                                if(!String.IsNullOrEmpty(translatedValue))
                                {
                                    int readbit = 0;
                                    if(int.TryParse(translatedValue,out readbit))
                                    {
                                        allocationLabelData.Read_bit = readbit;
                                    }
                                    else
                                    {
                                        allocationLabelData.Read_bit = 1;
                                    }
                                }

                            }
                            else if (attribute.Name == "on_color")
                            {
                                try
                                {
                                    allocationLabelData.SetOn_color(LanguageXmlSettings.getTranslatedValue(attribute));
                                    continue;
                                }
                                catch (Exception)
                                {
                                    colorException = true;
                                    allocationLabelData.SetOn_color("0,255,0");
                                    continue;
                                }
                            }
                            else if (attribute.Name == "off_color")
                            {
                                try
                                {
                                    allocationLabelData.SetOff_color(LanguageXmlSettings.getTranslatedValue(attribute));
                                }
                                catch (Exception)
                                {
                                    colorException = true;
                                    allocationLabelData.SetOff_color("255,255,255");
                                    continue;
                                }
                            }
                        }
                        if (String.IsNullOrEmpty(allocationLabelData.Ctrl_id)
                            || String.IsNullOrEmpty(allocationLabelData.Caption) || !deviceFlag)
                        {
                            throw new Exception();
                        }
                        this.output_monitor_List.Add(allocationLabelData);
                    }
                }
            }
            return colorException;
        }
    }
}
