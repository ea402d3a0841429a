/*
 * Runs a monitor window that reads and writes eight device values over USB, with each value shown
 * in its own DeviceInformationUserControl panel. Each panel maps by its UsercontrolNames value to
 * the row of the same index in a DeviceMonitorDataSet. When the window loads, a settings XML file
 * configures each panel. Panel edits are copied into the rows by OnControlChanged. The read and
 * write buttons, and a DispatcherTimer for real-time refresh, call accessUsb, which checks the
 * row, performs the USB transfer and writes the result text and value back into the row, and
 * OnDataChanged then pushes them to the panel. Only one instance opens at a time, and none opens
 * while the bulk data send/receive window blocks it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.Common.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Config;
using ZalroRo.DeviceValue;
using ZalroRo.Application.Xml;
using ZalroRo.Service.Frequency;
using ResourceUtility = ZalroRo.Application.Windows.ResourceUtility;
using static ZalroRo.Application.Data.GlobalVariableSet;
using static ZalroRo.Application.Usb.Usb;
using static ZalroRo.Application.Xml.LanguageXmlSettings;

namespace ZalroRo.Application.Windows
{
    public partial class DeviceMonitorWindow : WindowBase
    {
        /// <summary>
        /// CORRECT, OPTION__ATTRIBUTE_ERROR and REQUIRED_ATTRIBUTE_ERROR form an ordered severity
        /// scale. UpdateErrorLevel keeps the larger number, so a required-attribute error (2)
        /// outranks an optional-attribute error (1), which outranks success (0). The final switch
        /// in ReadSettingFile turns the highest level reached into a message.
        /// </summary>
        private const int CORRECT = 0;
        private const int OPTION__ATTRIBUTE_ERROR = 1;
        private const int REQUIRED_ATTRIBUTE_ERROR = 2;
        /// <summary>
        /// Shared global settings store. accessUsb reads the device series from it to decide which
        /// device symbols are allowed.
        /// </summary>
        private GlobalVariableSet global = GlobalVariableSet.Instance;

        #region For timer
        /// <summary>
        /// The refresh timer alternates between these two intervals: 46 milliseconds normally and
        /// 200 milliseconds while checkActiveWindows finds an oscilloscope window open.
        /// checkActiveWindows compares the timer's Interval against these exact values, so both
        /// fields must stay distinct for the switch to work.
        /// </summary>
        TimeSpan timeSpan50mm = new TimeSpan(0, 0, 0, 0, 46);
        TimeSpan timeSpan200mm = new TimeSpan(0, 0, 0, 0, 200);
        #endregion For timer


        #region For file name
        private const string ZERO = "0";
        /// <summary>
        /// ConvertStringToBoolean lowercases the attribute text before comparing it with these
        /// values, so they must stay lowercase.
        /// </summary>
        private const string CHECK_TRUE = "true";
        private const string CHECK_FALSE = "false";

        // 進数
        private const string CARDINAL_BINARY = "binarydigit";
        /// <summary>
        /// ConvertStringToCardinalNumbers matches the three cardinal names against lowercased text,
        /// so they must stay lowercase. CARDINAL_DECIMAL is also written into the selectable
        /// cardinal list when ReadSettingFile falls back to single-item lists.
        /// </summary>
        private const string CARDINAL_DECIMAL = "decimaldigit";
        private const string CARDINAL_HEXA = "hexadecimal";
        // 倍率
        private const string STEPS_SINGLE = "single";
        /// <summary>
        /// ConvertStringToSteps compares lowercased text against these names. Any other text,
        /// including a failed read, maps to Steps.single.
        /// </summary>
        private const string STEPS_DOUBLE = "double";
        // モーター・機種種別
        private const string MOTOR_TYPE_VC2 = "VC2";
        /// <summary>
        /// GetMaxDeviceAddress compares the series only with MOTOR_TYPE_VC2 and the literal "VPH".
        /// Every other series, this value included, uses its last table.
        /// </summary>
        private const string MOTOR_TYPE_VPS = "VPS";

        // 言語設定ファイル　属性名
        private const string NAME = "name";
        /// <summary>
        /// The names below are attribute names on the child elements of each "devices" element in
        /// the settings file. ReadSettingFile uses them as case labels, so they must match the
        /// XmlAttribute.Name exactly, including case. NAME is read from the "devices" element
        /// itself.
        /// </summary>
        private const string DEVICE_NAME = "device_name";
        private const string DATA_TYPE = "data_type";
        private const string INIT_DEVICE_TYPE = "init_device_type";
        private const string DEVICE_TYPES_CANDIDATE = "device_types_candidate";
        private const string IS_DEVICE_TYPE_ACTIVE = "is_device_type_active";
        private const string REAL_TIME_UPDATE = "real_time_update";
        private const string STEP_NUMBER = "step_number";
        private const string SPIN_CARDINAL_NUMBER = "spin_cardinal_number";
        private const string DATA_CARDINAL_NUMBER = "data_cardinal_number";
        private const string INIT_DEVICE_ADDRESS = "init_device_address";
        private const string MAX_DEVICE_ADDRESS = "max_device_address";
        private const string INIT_DEVICE_DATA = "init_device_data";
        private const string MIN_DEVICE_DATA = "min_device_data";
        private const string MAX_DEVICE_DATA = "max_device_data";
        private const string INCREASE_CANDIDATE = "increase_candidate";
        private const string INCREASE_GAIN = "increase_gain";
        private const string SELECTABLE_DEVICE_TYPES = "selectable_device_types";
        private const string SELECTABLE_DATA_TYPES = "selectable_data_types";
        private const string SELECTABLE_CARDINAL_NUMBERS = "selectable_cardinal_numbers";
        /// <summary>
        /// ReadSettingFile accepts these two lengths from 0 to 100. If an attribute is absent or
        /// invalid, they fall back to 8 and 12.
        /// </summary>
        private const string DEVICE_ADDRESS_LENGTH = "device_address_length";
        private const string DEVICE_DATA_LENGTH = "device_data_length";
        private const string CARDINAL_COMBOBOX_ENABLE = "cardinal_combobox_enable";
        #endregion For file name


        #region For File Path
        /// <summary>
        /// This initial empty value is replaced in the constructor by getSettingsFile(). Being
        /// readonly, it can be assigned only in an initializer or the constructor.
        /// </summary>
        private readonly string SETTING_FILE = "";
        private readonly string LANGUAGE_FILE = @".\Resources\Strings_ja-JP.xml";
        /// <summary>
        /// A relative path. CtrlVisibilityFile wraps it in a relative Uri each time the property is
        /// read.
        /// </summary>
        private readonly string VISIBILITY_FILE = @".\Visibilities\DeviceMonitorVisibilities.xml";
        #endregion For File Path

        #region For 言語言語設定ファイル

        #region For ダイアログ
        /// <summary>
        /// These texts are looked up by key through LanguageXmlSettings.getValue while the instance
        /// is constructed, before the constructor body runs. Each message therefore reflects the
        /// language settings active when the window object is created, not when the message is
        /// shown.
        /// </summary>
        private readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        private readonly string USB_READ_ERROR = LanguageXmlSettings.getValue("commonUsbReadError");
        private readonly string USB_WRITE_ERROR = LanguageXmlSettings.getValue("commonUsbWriteError");
        private readonly string DEVICE_TYPE_FAULT = LanguageXmlSettings.getValue("commonUsbDeviceTypeFault");
        private readonly string DATA_TYPE_FAULT = LanguageXmlSettings.getValue("commonUsbDataTypeFault");
        private readonly string DATA_ERROR = LanguageXmlSettings.getValue("commonDialogDataError");
        private readonly string OUT_OF_VALUE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");
        private readonly string INPUT_ERROR = LanguageXmlSettings.getValue("deviceMonitorInputError");
        private readonly string NOT_NUMERIC = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        private readonly string CONTROL_SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");

        // 入力された内容が不正な場合のメッセージ
        private readonly string MESSAGE_SETTING_DATA_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");

        // 必要な要素属性がない場合のメッセージ
        private readonly string MESSAGE_NO_REQUIRED_ITEM = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");

        /// <summary>
        /// The constructor shows this message when GetSafetyStatus reports the bulk data
        /// send/receive window as blocking this one.
        /// </summary>
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");

        #endregion For ダイアログ
        #endregion For 言語言語設定ファイル

        #region For USB
        /// <summary>
        /// Stays null when the constructor returns early. Show relies on that to suppress the
        /// window.
        /// </summary>
        private Usb.Usb usb;
        #endregion For USB

        #region For refresh
        /// <summary>
        /// Created and started in OnInitialized. Because it is a DispatcherTimer, its Tick handler
        /// runs on the UI thread, so it may touch panels and show message boxes directly.
        /// </summary>
        private DispatcherTimer refreshTimer;
        #endregion For refresh


        #region For user control setting

        /// <summary>
        /// Panels are stored in the order they appear under deviceContorols. ReflectToDeviceData
        /// indexes this list by UsercontrolNames value, so that child order has to follow the enum
        /// order.
        /// </summary>
        private List<DeviceInformationUserControl> deviceControlList;
        #endregion For user control setting


        /// <summary>
        /// The constructor keeps a single monitor window and refuses to open while bulk data
        /// send/receive is active. Only when both checks pass does it obtain the USB object and
        /// build the XAML content.
        /// </summary>
        public DeviceMonitorWindow()
        {
            // The settings path is resolved before either early return, so SETTING_FILE is set
            // even on an instance that closes itself at once.
            SETTING_FILE = getSettingsFile();
            usb = null;
            // If another DeviceMonitorWindow is already open, that window is restored from
            // minimized, activated, and this new instance closes itself without loading its
            // content.
            WindowBase onlyWindow = GetWindowByType(typeof(DeviceMonitorWindow), this);
            if (onlyWindow != null)
            {
                onlyWindow.WindowState = System.Windows.WindowState.Normal;
                onlyWindow.Activate();
                Close();
                return;
            }
            else if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
            {
                // When GetSafetyStatus for BulkDataSendRecv is false, the user gets a hand-icon
                // dialog and this instance closes. usb stays null, so Show will not display it.
                System.Windows.MessageBox.Show(BULKDATA_SENDRECEIVE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                Close();
                return;
            }
            // The USB object is fetched, and InitializeComponent runs, only after both checks
            // pass. A rejected instance never creates its panels or its named control fields.
            usb = Usb.Usb.GetUsbObjet();
            InitializeComponent();
        }

        /// <summary>
        /// Declared as a plain public method, so it hides Window.Show instead of overriding it. The
        /// null check applies only when the call goes through a DeviceMonitorWindow-typed
        /// reference. It prevents showing an instance whose constructor closed early.
        /// </summary>
        public void Show()
        {
            if (this.usb != null)
            {
                base.Show();
            }
        }

        #region WindowBase methods

        /// <summary>
        /// Supplies the data set type that the other overrides cast back with "as
        /// DeviceMonitorDataSet".
        /// </summary>
        protected override DataSet CreateDataSetInstance()
        {
            return new DeviceMonitorDataSet();
        }

        /// <summary>
        /// Creates exactly eight rows, one per UsercontrolNames member. Each row starts unchecked,
        /// with an empty result text, address 0 and cardinal index 0. Each row then gets its device
        /// and data type in enum order: 0 IX/Long, 1 R/Long, 2 D/Word, 3 D/Long, 4 X/Bit, 5 P/Long,
        /// 6 CN/Word, 7 CN/Long.
        /// </summary>
        protected override void InitializeDataSet(DataSet data)
        {
            DeviceMonitorDataSet dataSet = data as DeviceMonitorDataSet;
            // The count 8 must match the number of UsercontrolNames members, because every handler
            // uses the enum value directly as the row index.
            for (int i = 0; i < 8; i++)
            {
                dataSet.NewDataSet();
                dataSet.IsChecked(i, false);
                dataSet.IoResult(i, "");
                dataSet.DataAddress(i, 0);
                dataSet.CardinalNumber(i, 0);
            }
            dataSet.DataType(0, "Long");
            dataSet.DeviceType(0, "IX");
            dataSet.DataType(1, "Long");
            dataSet.DeviceType(1, "R");
            dataSet.DataType(2, "Word");
            dataSet.DeviceType(2, "D");
            dataSet.DataType(3, "Long");
            dataSet.DeviceType(3, "D");
            dataSet.DataType(4, "Bit");
            dataSet.DeviceType(4, "X");
            dataSet.DataType(5, "Long");
            dataSet.DeviceType(5, "P");
            dataSet.DataType(6, "Word");
            dataSet.DeviceType(6, "CN");
            dataSet.DataType(7, "Long");
            dataSet.DeviceType(7, "CN");
        }


        /// <summary>
        /// Prepares the refresh timer and the panel list once the XAML content exists, then clears
        /// every row's result text.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            try
            {
                // Only reads IsOpen and discards any UsbException, so an unavailable USB interface
                // does not stop the window from initializing. accessUsb checks IsOpen again before
                // every transfer and reports "NG" when it is closed.
                bool open = this.usb.IsOpen;
            }
            catch (UsbException)
            {
                // do nothing
            }
            // The timer is started before deviceControlList exists. RefreshTimerTick returns at
            // once while the list is null, so an early tick has no effect.
            refreshTimer = new DispatcherTimer();
            refreshTimer.Tick += RefreshTimerTick;
            refreshTimer.Interval = timeSpan50mm;

            // Chooses 46 ms or 200 ms according to whether an oscilloscope window is open. The
            // tick handler repeats this check on every tick so the rate follows later window
            // changes.
            this.checkActiveWindows();

            refreshTimer.Start();

            this.checkActiveWindows();

            deviceControlList = new List<DeviceInformationUserControl>();
            // Keeps only children whose runtime type name is exactly
            // "DeviceInformationUserControl", preserving their order in Children. That order is
            // what ReflectToDeviceData relies on.
            foreach (var control in this.deviceContorols.Children)
            {
                if (control.GetType().Name == "DeviceInformationUserControl")
                {
                    deviceControlList.Add((DeviceInformationUserControl)control);
                }
            }

            DeviceMonitorDataSet dataSet = this.Data as DeviceMonitorDataSet;
            // Every row's result text starts empty, the same value ClearIoResultEventHandler uses.
            for (int i = 0; i < 8; i++)
            {
                dataSet.IoResult(i, "");
            }
        }

        /// <summary>
        /// Copies a row back to its panel. chgVar must be a boxed int row index, because the (int)
        /// cast throws for any other type. A null chgVar is ignored, and an index outside 0–7
        /// reaches the default branch and changes nothing.
        /// </summary>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
            DeviceMonitorDataSet dataSet = data as DeviceMonitorDataSet;
            if (chgVar != null)
            {
                switch ((int)chgVar)
                {
                    case (int)UsercontrolNames.IXLongDeviceInfomation:
                        IXLongDeviceInfomation.IoResult = dataSet.IoResult(0);
                        IXLongDeviceInfomation.DeviceDataDouble = dataSet.DeviceDataDouble(0);
                        break;
                    case (int)UsercontrolNames.RLongDeviceInfomation:
                        RLongDeviceInfomation.IoResult = dataSet.IoResult(1);
                        RLongDeviceInfomation.DeviceDataDouble = dataSet.DeviceDataDouble(1);
                        break;
                    case (int)UsercontrolNames.DWordDeviceInfomation:
                        DWordDeviceInfomation.IoResult = dataSet.IoResult(2);
                        DWordDeviceInfomation.DeviceDataDouble = dataSet.DeviceDataDouble(2);
                        break;
                    case (int)UsercontrolNames.DLongDeviceInfomation:
                        DLongDeviceInfomation.IoResult = dataSet.IoResult(3);
                        DLongDeviceInfomation.DeviceDataDouble = dataSet.DeviceDataDouble(3);
                        break;
                    case (int)UsercontrolNames.XBitDeviceInfomation:
                        XBitDeviceInfomation.IoResult = dataSet.IoResult(4);
                        XBitDeviceInfomation.DeviceDataDouble = dataSet.DeviceDataDouble(4);
                        break;
                    case (int)UsercontrolNames.PLongDeviceInfomation:
                        PLongDeviceInfomation.IoResult = dataSet.IoResult(5);
                        PLongDeviceInfomation.DeviceDataDouble = dataSet.DeviceDataDouble(5);
                        break;
                    case (int)UsercontrolNames.WordDeviceInfomation:
                        // Only the two CN rows (6 and 7) also push device type and data type text
                        // back to their panels. The other six panels keep what they show.
                        WordDeviceInfomation.DeviceType = dataSet.DeviceType(6);
                        WordDeviceInfomation.DataTypeText = dataSet.DataType(6);
                        WordDeviceInfomation.IoResult = dataSet.IoResult(6);
                        WordDeviceInfomation.DeviceDataDouble = dataSet.DeviceDataDouble(6);
                        break;
                    case (int)UsercontrolNames.LongDeviceInfomation:
                        LongDeviceInfomation.DeviceType = dataSet.DeviceType(7);
                        LongDeviceInfomation.DataTypeText = dataSet.DataType(7);
                        LongDeviceInfomation.IoResult = dataSet.IoResult(7);
                        LongDeviceInfomation.DeviceDataDouble = dataSet.DeviceDataDouble(7);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The reverse of OnDataChanged. It finds the changed panel's row and copies the panel's
        /// device type, data type text, address, cardinal index and raw data into it. accessUsb
        /// reads only the row, so a transfer uses whatever this method last copied. An index of -1
        /// matches no case.
        /// </summary>
        protected override void OnControlChanged(DataSet data, System.Windows.Controls.Control chgCtrl)
        {
            DeviceMonitorDataSet dataSet = data as DeviceMonitorDataSet;
            string mode = global.GetValue(GlobalKeys.MotorType) as string;
            // chgCtrl must be a DeviceInformationUserControl, because
            // checkCurrentDeviceInformation dereferences the result of its "as" cast.
            int chgCtrlIndex = checkCurrentDeviceInformation(chgCtrl);
            if (dataSet != null)
            {
                switch (chgCtrlIndex)
                {
                    case (int)UsercontrolNames.IXLongDeviceInfomation:
                        dataSet.DeviceType(0, IXLongDeviceInfomation.DeviceType);
                        dataSet.DataType(0, IXLongDeviceInfomation.DataTypeText);
                        dataSet.DataAddress(0, IXLongDeviceInfomation.DataAddress);
                        dataSet.CardinalNumber(0, IXLongDeviceInfomation.CardinalNumberIndex);
                        dataSet.OrgDeviceData(0, IXLongDeviceInfomation.OrgDeviceData);
                        break;
                    case (int)UsercontrolNames.RLongDeviceInfomation:
                        dataSet.DeviceType(1, RLongDeviceInfomation.DeviceType);
                        dataSet.DataType(1, RLongDeviceInfomation.DataTypeText);
                        dataSet.DataAddress(1, RLongDeviceInfomation.DataAddress);
                        dataSet.CardinalNumber(1, RLongDeviceInfomation.CardinalNumberIndex);
                        dataSet.OrgDeviceData(1, RLongDeviceInfomation.OrgDeviceData);
                        break;
                    case (int)UsercontrolNames.DWordDeviceInfomation:
                        dataSet.DeviceType(2, DWordDeviceInfomation.DeviceType);
                        dataSet.DataType(2, DWordDeviceInfomation.DataTypeText);
                        dataSet.DataAddress(2, DWordDeviceInfomation.DataAddress);
                        dataSet.CardinalNumber(2, DWordDeviceInfomation.CardinalNumberIndex);
                        dataSet.OrgDeviceData(2, DWordDeviceInfomation.OrgDeviceData);
                        break;
                    case (int)UsercontrolNames.DLongDeviceInfomation:
                        dataSet.DeviceType(3, DLongDeviceInfomation.DeviceType);
                        dataSet.DataType(3, DLongDeviceInfomation.DataTypeText);
                        dataSet.DataAddress(3, DLongDeviceInfomation.DataAddress);
                        dataSet.CardinalNumber(3, DLongDeviceInfomation.CardinalNumberIndex);
                        dataSet.OrgDeviceData(3, DLongDeviceInfomation.OrgDeviceData);
                        break;
                    case (int)UsercontrolNames.XBitDeviceInfomation:
                        dataSet.DeviceType(4, XBitDeviceInfomation.DeviceType);
                        dataSet.DataType(4, XBitDeviceInfomation.DataTypeText);
                        dataSet.DataAddress(4, XBitDeviceInfomation.DataAddress);
                        dataSet.CardinalNumber(4, XBitDeviceInfomation.CardinalNumberIndex);
                        dataSet.OrgDeviceData(4, XBitDeviceInfomation.OrgDeviceData);
                        break;
                    case (int)UsercontrolNames.PLongDeviceInfomation:
                        dataSet.DeviceType(5, PLongDeviceInfomation.DeviceType);
                        dataSet.DataType(5, PLongDeviceInfomation.DataTypeText);
                        dataSet.DataAddress(5, PLongDeviceInfomation.DataAddress);
                        dataSet.OrgDeviceData(5, PLongDeviceInfomation.OrgDeviceData);
                        dataSet.CardinalNumber(5, PLongDeviceInfomation.CardinalNumberIndex);
                        break;
                    case (int)UsercontrolNames.WordDeviceInfomation:
                        dataSet.DeviceType(6, WordDeviceInfomation.DeviceType);
                        dataSet.DataType(6, WordDeviceInfomation.DataTypeText);
                        dataSet.DataAddress(6, WordDeviceInfomation.DataAddress);
                        dataSet.OrgDeviceData(6, WordDeviceInfomation.OrgDeviceData);
                        dataSet.CardinalNumber(6, WordDeviceInfomation.CardinalNumberIndex);
                        break;
                    case (int)UsercontrolNames.LongDeviceInfomation:
                        dataSet.DeviceType(7, LongDeviceInfomation.DeviceType);
                        dataSet.DataType(7, LongDeviceInfomation.DataTypeText);
                        dataSet.DataAddress(7, LongDeviceInfomation.DataAddress);
                        dataSet.OrgDeviceData(7, LongDeviceInfomation.OrgDeviceData);
                        dataSet.CardinalNumber(7, LongDeviceInfomation.CardinalNumberIndex);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion WindowBase methods

        #region WindowBase abstract properties

        /// <summary>
        /// Key passed to WindowBase to identify this window's extra character settings.
        /// </summary>
        protected override string getExtWindowKey()
        {
            return "extCharForDeviceMonitor";
        }

        /// <summary>
        /// Returns a new relative Uri built from VISIBILITY_FILE on every read.
        /// </summary>
        protected override System.Uri CtrlVisibilityFile
        {
            get { return new Uri(VISIBILITY_FILE, UriKind.Relative); }
        }
        #endregion WindowBase abstract properties

        #region WindowCommonControl abstract methods
        /// <summary>
        /// These overrides identify this window to the shared resource handling. It uses
        /// AutoFunction, has its own GUI and VIS file types, and reports Unknown for DAT and STD.
        /// </summary>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.AutoFunction;
        }

        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_DeviceMonitor;
        }

        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }

        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_DeviceMonitor;
        }

        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }
        #endregion WindowCommonControl abstract methods

        #region Event Handler

        /// <summary>
        /// 画面ロード後に発生するイベント:設定ファイルの読み込みを行う。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // ReadSettingFile returns false only for required-attribute errors. Optional-attribute
            // errors show a warning but keep the window open, with defaults in place of the bad
            // values.
            if (!ReadSettingFile(SETTING_FILE))
            {
                Close();
                return;
            }
        }

        /// <summary>
        /// リフレッシュ用のタイマで使用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshTimerTick(object sender, EventArgs e)
        {
            // Polls every panel flagged for refresh. A panel whose read fails has its real-time
            // update flag cleared.
            if (this.deviceControlList == null)
            {
                return;
            }
            // Rechecked on every tick, so the polling rate drops to 200 ms when an oscilloscope
            // window opens and returns to 46 ms when it closes.
            this.checkActiveWindows();

            // The timer stays stopped while panels are polled. MessageBox.Show in CheckDeviceData
            // runs a nested dispatcher loop, and a running timer could start another tick inside
            // it. Restarting afterwards also measures the next interval from the end of this pass.
            refreshTimer.Stop();
            foreach (DeviceInformationUserControl item in this.deviceControlList)
            {
                // Panels not reporting IsRefresh are skipped and never touch USB.
                if (item.IsRefresh)
                {
                    // The row index comes from the panel's Name matched against the enum member
                    // names, and stays -1 if no name matches.
                    int index = -1;
                    if (item.Name.Equals(UsercontrolNames.IXLongDeviceInfomation.ToString()))
                    {
                        index = (int)UsercontrolNames.IXLongDeviceInfomation;
                    }
                    if (item.Name.Equals(UsercontrolNames.RLongDeviceInfomation.ToString()))
                    {
                        index = (int)UsercontrolNames.RLongDeviceInfomation;
                    }
                    if (item.Name.Equals((UsercontrolNames.DWordDeviceInfomation.ToString())))
                    {
                        index = (int)UsercontrolNames.DWordDeviceInfomation;
                    }
                    if (item.Name.Equals(UsercontrolNames.DLongDeviceInfomation.ToString()))
                    {
                        index = (int)UsercontrolNames.DLongDeviceInfomation;
                    }
                    if (item.Name.Equals(UsercontrolNames.XBitDeviceInfomation.ToString()))
                    {
                        index = (int)UsercontrolNames.XBitDeviceInfomation;
                    }
                    if (item.Name.Equals(UsercontrolNames.PLongDeviceInfomation.ToString()))
                    {
                        index = (int)UsercontrolNames.PLongDeviceInfomation;
                    }
                    if (item.Name.Equals(UsercontrolNames.WordDeviceInfomation.ToString()))
                    {
                        index = (int)UsercontrolNames.WordDeviceInfomation;
                    }
                    if (item.Name.Equals(UsercontrolNames.LongDeviceInfomation.ToString()))
                    {
                        index = (int)UsercontrolNames.LongDeviceInfomation;
                    }

                    // Reflesh fails on invalid panel input or on any failed transfer check.
                    // Clearing RealTimeUpdateCheck turns that panel's automatic refresh off until
                    // the user re-enables it.
                    if (!Reflesh(index, item))
                    {
                        item.RealTimeUpdateCheck = false;
                    }
                }
            }
            // Restarts with whatever interval checkActiveWindows set at the start of this tick.
            refreshTimer.Start();
        }

        #region Appears to be unused method

        /// <summary>
        /// Returns the largest address allowed for a device symbol in a given series, or 0 for a
        /// symbol the series does not list. The series is compared exactly, but deviceType is
        /// upper-cased, so ("VC2", "ix") gives 99.
        /// </summary>
        private int GetMaxDeviceAddress(string deviceSeries, string deviceType)
        {
            int MAX_ADDRESS = 0;

            // モーター・機種種別が「VC2」の場合
            if (deviceSeries == MOTOR_TYPE_VC2)
            {
                // VC2 table: R, D, N, Q and P reach 999999, X 65535, IX 99 and CN 99999. The IX
                // limit of 99 matches the check in accessUsb that rejects IX addresses of 100 or
                // more.
                switch (deviceType.ToUpper())
                {
                    case "R":
                    case "D":
                    case "N":
                    case "Q":
                    case "P":
                        MAX_ADDRESS = 999999;
                        break;

                    case "X":
                        MAX_ADDRESS = 65535;
                        break;

                    case "IX":
                        MAX_ADDRESS = 99;
                        break;

                    case "CN":
                        MAX_ADDRESS = 99999;
                        break;

                    default:
                        MAX_ADDRESS = 0;
                        break;

                }
            }
            // モーター・機種種別が「VPH」の場合
            else if (deviceSeries == "VPH")
            {
                // "VPH" table: R, D, X, IX and Z all reach 999999. Every other symbol, CN
                // included, gives 0.
                switch (deviceType.ToUpper())
                {
                    case "R":
                        MAX_ADDRESS = 999999;
                        break;

                    case "D":
                        MAX_ADDRESS = 999999;
                        break;

                    case "X":
                        MAX_ADDRESS = 999999;
                        break;

                    case "IX":
                        MAX_ADDRESS = 999999;
                        break;

                    case "Z":
                        MAX_ADDRESS = 999999;
                        break;

                    default:
                        MAX_ADDRESS = 0;
                        break;
                }
            }
            // モーター・機種種別が「それ以外」の場合 → VPS
            else
            {
                // Table for any other series: R, D and CN reach 9999, X 159 and Z 16777214. An
                // empty or unknown series string also lands here.
                switch (deviceType.ToUpper())
                {
                    case "R":
                    case "D":
                    case "CN":
                        MAX_ADDRESS = 9999;
                        break;

                    case "X":
                        MAX_ADDRESS = 159;
                        break;

                    case "Z":
                        MAX_ADDRESS = 16777214;
                        break;

                    default:
                        MAX_ADDRESS = 0;
                        break;
                }
            }
            return MAX_ADDRESS;
        }

        #endregion


        /// <summary>
        /// 画面の終了時
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // refreshTimer is null if OnInitialized never created it, for example on an instance
            // closed from its constructor.
            if (refreshTimer != null)
            {
                refreshTimer.Stop();
            }
            base.OnClosing(e);
        }


        /// <summary>
        /// 閉じるボタンの操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles a panel's read request. The request runs only when the panel's input passes
        /// CheckDeviceData, and errors are reported by dialog because the mode is "R".
        /// </summary>
        private void DataReadEventHandler(object sender, EventArgs e)
        {
            bool flg = false;
            int currentDeviceInformationIndex = -1;
            DeviceMonitorDataSet dataSet = this.Data as DeviceMonitorDataSet;
            currentDeviceInformationIndex = this.checkCurrentDeviceInformation(sender);
            // CheckDeviceData shows its own dialog for bad input, so this handler only decides
            // whether to continue.
            flg = CheckDeviceData(sender);

            if (flg)
            {
                accessUsb("R", currentDeviceInformationIndex);
            }

        }

        /// <summary>
        /// Handles a panel's write request. The value written is the row's OrgDeviceData, which
        /// OnControlChanged or ButtonDownEventHandler copied from the panel.
        /// </summary>
        private void DataWriteEventHandler(object sender, EventArgs e)
        {
            bool flg = false;
            int indexOfTarget = -1;
            DeviceMonitorDataSet dataSet = this.Data as DeviceMonitorDataSet;

            indexOfTarget = this.checkCurrentDeviceInformation(sender);
            flg = CheckDeviceData(sender);

            if (flg)
            {
                accessUsb("W", indexOfTarget);
            }
        }

        /// <summary>
        /// Copies the panel's current address and raw data into its row and sets the result text to
        /// a single space. accessUsb also writes that single space at the start of every transfer.
        /// sender must be a DeviceInformationUserControl for the casts to succeed.
        /// </summary>
        private void ButtonDownEventHandler(object sender, EventArgs e)
        {
            int indexOfTarget = -1;
            DeviceMonitorDataSet dataSet = this.Data as DeviceMonitorDataSet;

            indexOfTarget = checkCurrentDeviceInformation(sender);

            var DataAddressUndo = ((DeviceInformationUserControl)sender).DataAddress;
            var OrgDeviceDataUndo = ((DeviceInformationUserControl)sender).OrgDeviceData;

            dataSet.IoResult(indexOfTarget, " ");
            dataSet.DataAddress(indexOfTarget, DataAddressUndo);
            dataSet.OrgDeviceData(indexOfTarget, OrgDeviceDataUndo);

            
        }

        /// <summary>
        /// Empties the row's result text. An empty string is the initial state set in
        /// OnInitialized, while a single space marks a transfer in progress.
        /// </summary>
        private void ClearIoResultEventHandler(object sender, EventArgs e)
        {
            DeviceMonitorDataSet dataSet = this.Data as DeviceMonitorDataSet;
            int indexOfTarget = this.checkCurrentDeviceInformation(sender);
            dataSet.IoResult(indexOfTarget, "");
        }

        /// <summary>
        /// Raised when a panel cannot set up its combo box from the settings. The window reports a
        /// settings-file error and closes itself.
        /// </summary>
        private void ComboBoxExceptionEventHandler(object sender, EventArgs e)
        {
            System.Windows.MessageBox.Show(CONTROL_SETTING_FILE_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            Close();
            return;
        }

        #endregion Event Handler

        /// <summary>
        /// Used by the refresh timer. It validates the panel's input, then reads in mode "N", which
        /// suppresses every dialog in accessUsb. The result is true only when the read completed
        /// with "OK".
        /// </summary>
        public bool Reflesh(int index, DeviceInformationUserControl item)
        {
            bool retVal = false;
            if (CheckDeviceData(item))
            {
                retVal = accessUsb("N", index);
            }
            return retVal;
        }

        /// <summary>
        /// Performs one transfer for a row. readWriteType "W" writes; "R" and "N" both read, but
        /// "N" suppresses the dialogs. Checks run in order: device symbol, IX address range, data
        /// type, USB open, then long-word alignment. Each failure returns false before any USB
        /// call. On success the result text becomes "OK" and the float display text is updated.
        /// </summary>
        private bool accessUsb(string readWriteType, int index)
        {
            DeviceMonitorDataSet dataSet = this.Data as DeviceMonitorDataSet;
            // The device symbols allowed depend on the device series (VC2, VPS, VPH).
            string mode = global.GetValue(GlobalKeys.DeviceSeriesEng) as string;
            // The result text is set to a single space before any check. A failure rejected before
            // the USB-open test leaves it as that space, while later failures set "NG".
            dataSet.IoResult(index, " ");
            string devStr = dataSet.DeviceType(index);

            // A symbol not valid for the current series fails here. For "R" and "W" the dialog
            // shows the rejected symbol appended to the message.
            if (!Usb.Usb.CheckDeviceString(devStr, mode))
            {
                if (readWriteType != "N")
                {
                    System.Windows.MessageBox.Show(DEVICE_TYPE_FAULT + devStr
                        , DIALOG_TITLE
                        , MessageBoxButton.OK
                        , MessageBoxImage.Hand);
                }
                return false;
            }
            int devAddr = dataSet.DataAddress(index);
            // IX addresses of 100 or more are rejected before conversion, so IX 99 passes and IX
            // 100 fails.
            if (devStr == "IX")
            {
                if (devAddr >= 100)
                {
                    if (readWriteType != "N")
                    {
                        System.Windows.MessageBox.Show(
                          DATA_ERROR + OUT_OF_VALUE
                          , DIALOG_TITLE
                          , MessageBoxButton.OK
                          , MessageBoxImage.Hand);
                    }

                    return false;
                }
            }
            Usb.Usb.DeviceTypes dev;
            int addr;
            // Converts the symbol and the panel address into the USB device type and address used
            // for the transfer. The even-address rule below tests this converted address, not the
            // one the panel shows.
            Usb.Usb.ConvertDeviceCode(devStr, devAddr, out dev, out addr);

            // The stored data type is lowercased, so "Long", "LONG" and "long" are all accepted.
            // Anything besides long, word or bit is refused.
            string strDataType = dataSet.DataType(index).ToString().ToLower();
            if (strDataType != "long" && strDataType != "word" && strDataType != "bit")
            {
                if (readWriteType != "N")
                {
                    System.Windows.MessageBox.Show(
                      DATA_TYPE_FAULT
                      , DIALOG_TITLE
                      , MessageBoxButton.OK
                      , MessageBoxImage.Hand);
                }
                return false;
            }
            // A closed USB connection reports "NG" without a dialog, even for an explicit read or
            // write.
            if (!usb.IsOpen)
            {
                dataSet.IoResult(index, "NG");
                return false;
            }

            // Reads cover both "R" and "N". Only "W" takes the write branch.
            if (readWriteType != "W")
            {
                int readValue = 0;
                try
                {
                    switch (strDataType)
                    {
                        case "long":
                            // Long transfers need an even converted address unless the symbol is
                            // IX. For example, D with converted address 5 sets "NG" and returns
                            // without calling the USB object.
                            if ((addr % 2) == 0)
                            {
                                readValue = usb.ReadLongData(dev, addr, Usb.Usb.AccessModeCheck.None);
                                break;
                            }
                            if (devStr == "IX")
                            {
                                readValue = usb.ReadLongData(dev, addr, Usb.Usb.AccessModeCheck.None);
                                break;
                            }
                            dataSet.IoResult(index, "NG");
                            return false;
                        case "word":
                            readValue = usb.ReadWordData(dev, addr, Usb.Usb.AccessModeCheck.None);
                            break;
                        case "bit":
                            // Bit reads are stored as 1 for set and 0 for clear, so they share the
                            // int path used by long and word values.
                            readValue = (usb.ReadBitData(dev, addr, Usb.Usb.AccessModeCheck.None)) ? 1 : 0;
                            break;
                    }
                }
                catch (UsbException)
                {
                    // A USB failure leaves OrgDeviceData and the panel value unchanged and only
                    // marks the row "NG".
                    dataSet.IoResult(index, "NG");
                    return false;
                }
                // On success the raw value is stored in the row and pushed straight to the panel
                // through ReflectToDeviceData, which bypasses OnDataChanged.
                dataSet.IoResult(index, "OK");
                dataSet.OrgDeviceData(index, readValue);
                this.ReflectToDeviceData(index, readValue);
                // Reinterprets the 32 bits of the int as an IEEE 754 single, not as a numeric
                // conversion. For example, 1065353216 (0x3F800000) shows as 1, and 1 shows as
                // about 1.4E-45. This is done for word and bit reads too.
                float DevicePosition = BitConverter.ToSingle(BitConverter.GetBytes(readValue), 0);
                dataSet.DeviceDataDouble(index, DevicePosition.ToString());

            }
            else
            {
                // The value written comes from the row, not directly from the panel, so the row
                // must already hold the panel's current data.
                int orgDeviceData = dataSet.OrgDeviceData(index);
                try
                {
                    switch (strDataType)
                    {
                        case "long":
                            if ((addr % 2) == 0)
                            {
                                usb.WriteLongData(dev, addr, orgDeviceData);
                                break;
                            }
                            if (devStr == "IX")
                            {
                                usb.WriteLongData(dev, addr, orgDeviceData);
                                break;
                            }
                            dataSet.IoResult(index, "NG");
                            return false;
                        case "word":
                            usb.WriteWordData(dev, addr, orgDeviceData);
                            break;
                        case "bit":
                            // Any nonzero value writes the bit as set. For example, 5 and -1 both
                            // write true.
                            usb.WriteBitData(dev, addr, orgDeviceData != 0);
                            break;
                    }
                    // Updates the float display text only after a successful write. If the write
                    // throws, the display keeps its previous text.
                    float DevicePosition = BitConverter.ToSingle(BitConverter.GetBytes(orgDeviceData), 0);
                    dataSet.DeviceDataDouble(index, DevicePosition.ToString());
                }
                catch (UsbException)
                {
                    dataSet.IoResult(index, "NG");
                    return false;
                }
                dataSet.IoResult(index, "OK");
            }
            return true;
        }

        /// <summary>
        /// index must be between 0 and 7, and deviceControlList must be ordered by UsercontrolNames
        /// for the value to reach the right panel.
        /// </summary>
        private void ReflectToDeviceData(int index, int deviceValue)
        {
            this.deviceControlList[index].ReflectToDeviceData(deviceValue);
        }

        /// <summary>
        /// Sets the refresh interval to 200 ms if any open application window is an oscilloscope
        /// window, and to 46 ms otherwise.
        /// </summary>
        private void checkActiveWindows()
        {
            bool isOpenOscilloscopeWindow = false;
            foreach (System.Windows.Window win in System.Windows.Application.Current.Windows)
            {
                if (CommonMethods.IsOscilloscopeWindow(win))
                {
                    isOpenOscilloscopeWindow = true;
                    break;
                }
            }
            if (isOpenOscilloscopeWindow == true)
            {
                // Only the other preset is ever replaced. A timer holding an interval equal to
                // neither field keeps it.
                if (refreshTimer.Interval == timeSpan50mm)
                {
                    refreshTimer.Interval = timeSpan200mm;
                }
            }
            else
            {
                if (refreshTimer.Interval == timeSpan200mm)
                {
                    refreshTimer.Interval = timeSpan50mm;
                }
            }

        }

        /// <summary>
        /// Maps a panel to its row index by comparing its Name with each enum member name, and
        /// returns -1 when none matches. sender must be a DeviceInformationUserControl, because a
        /// failed "as" cast yields null and the Name access then throws.
        /// </summary>
        private int checkCurrentDeviceInformation(object sender)
        {
            int currentDeviceIndex = -1;
            if ((sender as DeviceInformationUserControl).Name.Equals(UsercontrolNames.IXLongDeviceInfomation.ToString()))
            {
                currentDeviceIndex = (int)UsercontrolNames.IXLongDeviceInfomation;
            }
            if ((sender as DeviceInformationUserControl).Name.Equals(UsercontrolNames.RLongDeviceInfomation.ToString()))
            {
                currentDeviceIndex = (int)UsercontrolNames.RLongDeviceInfomation;
            }
            if ((sender as DeviceInformationUserControl).Name.Equals(UsercontrolNames.DWordDeviceInfomation.ToString()))
            {
                currentDeviceIndex = (int)UsercontrolNames.DWordDeviceInfomation;
            }
            if ((sender as DeviceInformationUserControl).Name.Equals(UsercontrolNames.DLongDeviceInfomation.ToString()))
            {
                currentDeviceIndex = (int)UsercontrolNames.DLongDeviceInfomation;
            }
            if ((sender as DeviceInformationUserControl).Name.Equals(UsercontrolNames.XBitDeviceInfomation.ToString()))
            {
                currentDeviceIndex = (int)UsercontrolNames.XBitDeviceInfomation;
            }
            if ((sender as DeviceInformationUserControl).Name.Equals(UsercontrolNames.PLongDeviceInfomation.ToString()))
            {
                currentDeviceIndex = (int)UsercontrolNames.PLongDeviceInfomation;
            }
            if ((sender as DeviceInformationUserControl).Name.Equals(UsercontrolNames.WordDeviceInfomation.ToString()))
            {
                currentDeviceIndex = (int)UsercontrolNames.WordDeviceInfomation;
            }
            if ((sender as DeviceInformationUserControl).Name.Equals(UsercontrolNames.LongDeviceInfomation.ToString()))
            {
                currentDeviceIndex = (int)UsercontrolNames.LongDeviceInfomation;
            }

            return currentDeviceIndex;
        }


        /// <summary>
        /// Shows the out-of-range message that a panel raises for input outside its limits.
        /// </summary>
        private void InputErrorEventHandler(object sender, EventArgs e)
        {
            System.Windows.MessageBox.Show(
                           OUT_OF_VALUE
                           , DIALOG_TITLE
                           , MessageBoxButton.OK
                           , MessageBoxImage.Hand);
        }


        /// <summary>
        /// The declaration order defines the row index used everywhere: 0 IX long through 7 generic
        /// long. The member names must also equal the panels' XAML Names, because panels are
        /// matched by Name and the settings file's name attribute is matched against these names.
        /// </summary>
        private enum UsercontrolNames
        {
            IXLongDeviceInfomation,
            RLongDeviceInfomation,
            DWordDeviceInfomation,
            DLongDeviceInfomation,
            XBitDeviceInfomation,
            PLongDeviceInfomation,
            WordDeviceInfomation,
            LongDeviceInfomation,
        }

        /// <summary>
        /// Returns false for every sender without inspecting it.
        /// </summary>
        private bool CheckDeviceAddress(object sender)
        {
            return false;
        }


        /// <summary>
        /// Turns the panel's parse status into a yes/no decision. Only Status.correct returns true.
        /// The format, non-numeric and out-of-range statuses each show their own dialog and return
        /// false, and any other status returns false without a dialog.
        /// </summary>
        private bool CheckDeviceData(object sender)
        {
            bool valid = false;
            switch (((DeviceInformationUserControl)sender).DataStatus)
            {
                case DeviceInformationUserControl.Status.correct:
                    valid = true;
                    break;
                case DeviceInformationUserControl.Status.format_error:
                    System.Windows.MessageBox.Show(
                              INPUT_ERROR
                              , DIALOG_TITLE
                              , MessageBoxButton.OK
                              , MessageBoxImage.Hand);
                    break;
                case DeviceInformationUserControl.Status.not_numeric:
                    System.Windows.MessageBox.Show(
                              NOT_NUMERIC
                              , DIALOG_TITLE
                              , MessageBoxButton.OK
                              , MessageBoxImage.Hand);
                    break;
                case DeviceInformationUserControl.Status.out_of_value:
                    System.Windows.MessageBox.Show(
                              OUT_OF_VALUE
                              , DIALOG_TITLE
                              , MessageBoxButton.OK
                              , MessageBoxImage.Hand);
                    break;

            }

            return valid;
        }

        /// <summary>
        /// Applies each "devices" element in the settings document to the panel it names. It
        /// returns false when a required attribute is missing, a name matches no panel, or list
        /// lengths disagree. Bad optional values are replaced with defaults and only trigger a
        /// warning. error_level accumulates across all elements, so one dialog at the end reports
        /// the worst problem found.
        /// </summary>
        private bool ReadSettingFile(string path)
        {
            bool result = true;
            int error_level = CORRECT;

            // XMLドキュメントの読み込み
            System.Xml.XmlDocument xmlDocuments = XmlDocuments.GetXmlDocument(SETTING_FILE);
            // The document is loaded from SETTING_FILE. Every "devices" element anywhere in it
            // describes one panel.
            var deviceNodes = xmlDocuments.GetElementsByTagName("devices");

            foreach (System.Xml.XmlNode deviceNode in deviceNodes)
            {

                #region For variables on XMLfile
                // These defaults apply for any attribute the element's children do not supply, and
                // are reset for each "devices" element.
                string targetDevice = "";
                string devicename = "";
                string dataType = "";
                string initDeviceType = "";
                // This candidate list is used unless device_types_candidate is present and
                // translates to a non-empty string.
                string deviceTypes = "CN|N|Q|Z";
                bool isEnableDeviceType = false;
                bool realTimeUpdate = false;
                bool cardinalComboEnable = true;
                var stepNumber = DeviceInformationUserControl.Steps.single;
                var spinCardinalNumber = DeviceInformationUserControl.CardinalNumbers.decimalDigit;
                var cardinalNumber = DeviceInformationUserControl.CardinalNumbers.decimalDigit;
                int initAddress = 0;
                int maxAddress = 999999;
                string maxAddressStr = "";
                int initData = 0;
                int minData = 0;
                int maxData = Int32.MaxValue;
                string increaseCandidate = "";
                string incrementGain = "1";
                string selectableDeviceTypes = "";
                string selectableDataTypes = "";
                string selectableCardinalNumbers = "";
                int deviceAddressLength = 8;   // アドレスの初期値は8
                int deviceDataLength = 12;     // データの初期値は12
                int localErrorLevel = 0;
                #endregion For variables on XMLfile


                #region Get Node Attributes
                // Only the name attribute of the "devices" element is read. Its translated value
                // must equal one of the UsercontrolNames member names.
                foreach (System.Xml.XmlAttribute attribute in deviceNode.Attributes)
                {
                    if (attribute.Name == NAME)
                    {
                        targetDevice = getTranslatedValue(attribute);
                    }
                    else
                    {
                        //do nothing
                    }
                }
                // Attributes from every child element feed the same variables, so when two
                // children set the same attribute, the later child wins.
                foreach (System.Xml.XmlElement node in deviceNode.SelectNodes("*"))
                {

                    foreach (System.Xml.XmlAttribute attribute in node.Attributes)
                    {
                        switch (attribute.Name)
                        {
                            case DEVICE_NAME:
                                devicename = LanguageXmlSettings.getTranslatedValue(attribute);
                                break;

                            case DATA_TYPE:
                                dataType = LanguageXmlSettings.getTranslatedValue(attribute);
                                break;

                            case INIT_DEVICE_TYPE:
                                initDeviceType = LanguageXmlSettings.getTranslatedValue(attribute);
                                break;

                            case DEVICE_TYPES_CANDIDATE:
                                string str = LanguageXmlSettings.getTranslatedValue(attribute);
                                if (!string.IsNullOrEmpty(str))
                                {
                                    deviceTypes = str;
                                }
                                break;

                            case IS_DEVICE_TYPE_ACTIVE:
                                isEnableDeviceType = ConvertStringToBoolean(LanguageXmlSettings.getTranslatedValue(attribute), out localErrorLevel);

                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case REAL_TIME_UPDATE:
                                realTimeUpdate = ConvertStringToBoolean(LanguageXmlSettings.getTranslatedValue(attribute), out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case CARDINAL_COMBOBOX_ENABLE:
                                cardinalComboEnable = ConvertStringToBoolean(LanguageXmlSettings.getTranslatedValue(attribute), out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case SPIN_CARDINAL_NUMBER:
                                spinCardinalNumber = ConvertStringToCardinalNumbers(LanguageXmlSettings.getTranslatedValue(attribute), out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case DATA_CARDINAL_NUMBER:
                                cardinalNumber = ConvertStringToCardinalNumbers(LanguageXmlSettings.getTranslatedValue(attribute), out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case INIT_DEVICE_ADDRESS:
                                // CheckOptionalIntegerAttribute reads the attribute again from the
                                // node by name and applies the range 0–999999. An invalid value
                                // falls back to 0.
                                initAddress = CheckOptionalIntegerAttribute(node, INIT_DEVICE_ADDRESS, 0, 999999, 0, out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case MAX_DEVICE_ADDRESS:
                                int tempAddr = 0;
                                // A value with '|' is a per-device-type list. Each part must parse
                                // as a non-negative int. For example, "100|200" is kept as is, but
                                // "100|abc" makes the whole list "9999|9999|9999|9999" with an
                                // optional-attribute error. In that case maxAddress keeps 999999.
                                maxAddressStr = LanguageXmlSettings.getTranslatedValue(attribute);

                                String[] splitValue = maxAddressStr.Split('|');
                                if (splitValue.Length > 1)
                                {
                                    for (int i = 0; i < splitValue.Length; i++)
                                    {
                                        if (!CheckAndConvertIntValue(splitValue[i], CORRECT, Int32.MaxValue, out tempAddr))
                                        {
                                            maxAddressStr = "9999|9999|9999|9999";
                                            localErrorLevel = OPTION__ATTRIBUTE_ERROR;
                                            // 読み込んだデータからエラーレベルを格納していく
                                            error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                        }
                                    }
                                }
                                else
                                {
                                    // A single value must lie between 0 and 999999, and defaults
                                    // to 999999. maxAddressStr still keeps the raw single string
                                    // for the count check below.
                                    maxAddress = CheckOptionalIntegerAttribute(node, MAX_DEVICE_ADDRESS, 0, 999999, 999999, out localErrorLevel);
                                    // 読み込んだデータからエラーレベルを格納していく
                                    error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                }
                                break;

                            case INIT_DEVICE_DATA:
                                initData = CheckOptionalIntegerAttribute(node, INIT_DEVICE_DATA, Int32.MinValue, Int32.MaxValue, 0, out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case MIN_DEVICE_DATA:
                                minData = CheckOptionalIntegerAttribute(node, MIN_DEVICE_DATA, Int32.MinValue, Int32.MaxValue, 0, out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case MAX_DEVICE_DATA:
                                maxData = CheckOptionalIntegerAttribute(node, MAX_DEVICE_DATA, Int32.MinValue, Int32.MaxValue, Int32.MaxValue, out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case INCREASE_CANDIDATE:
                                increaseCandidate = LanguageXmlSettings.getTranslatedValue(attribute);
                                break;

                            case INCREASE_GAIN:
                                // Every '|'-separated part must parse as an int. Otherwise the
                                // gain falls back to "1".
                                incrementGain = CheckincreaseGain(LanguageXmlSettings.getTranslatedValue(attribute), "1", out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case SELECTABLE_DEVICE_TYPES:
                                selectableDeviceTypes = LanguageXmlSettings.getTranslatedValue(attribute);
                                break;

                            case SELECTABLE_DATA_TYPES:
                                selectableDataTypes = LanguageXmlSettings.getTranslatedValue(attribute);
                                break;

                            case SELECTABLE_CARDINAL_NUMBERS:
                                selectableCardinalNumbers = LanguageXmlSettings.getTranslatedValue(attribute);
                                break;

                            case DEVICE_ADDRESS_LENGTH:
                                deviceAddressLength = CheckOptionalIntegerAttribute(node, DEVICE_ADDRESS_LENGTH, 0, 100, 8, out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;

                            case DEVICE_DATA_LENGTH:
                                deviceDataLength = CheckOptionalIntegerAttribute(node, DEVICE_DATA_LENGTH, 0, 100, 12, out localErrorLevel);
                                // 読み込んだデータからエラーレベルを格納していく
                                error_level = UpdateErrorLevel(error_level, localErrorLevel);
                                break;
                        }

                    }

                    // If any of the three selectable lists is empty, all three are replaced by
                    // one-item lists: the initial device type, the data type and "decimaldigit".
                    // Their counts then agree at one each.
                    if (string.IsNullOrEmpty(selectableDeviceTypes) || string.IsNullOrEmpty(selectableDataTypes) || string.IsNullOrEmpty(selectableCardinalNumbers))
                    {
                        selectableDeviceTypes = initDeviceType;
                        selectableDataTypes = dataType;
                        selectableCardinalNumbers = CARDINAL_DECIMAL;
                    }

                    // エラーレベルの上方修正を行う

                    // 選択できる増分候補のチェック
                    CheckElementCount(increaseCandidate, incrementGain, out localErrorLevel);
                    // 読み込んだデータからエラーレベルを格納していく
                    error_level = UpdateErrorLevel(error_level, localErrorLevel);

                    // デバイスタイプの候補とデータタイプの候補の項目数をチェック
                    CheckElementCount(selectableDeviceTypes, selectableDataTypes, out localErrorLevel);
                    // 読み込んだデータからエラーレベルを格納していく
                    error_level = UpdateErrorLevel(error_level, localErrorLevel);

                    // デバイスタイプの候補と進数の候補の項目数をチェック
                    CheckElementCount(selectableDeviceTypes, selectableCardinalNumbers, out localErrorLevel);
                    // 読み込んだデータからエラーレベルを格納していく
                    error_level = UpdateErrorLevel(error_level, localErrorLevel);

                    // デバイスタイプの候補と最大アドレスの候補の項目数をチェック
                    CheckElementCount(selectableDeviceTypes, maxAddressStr, out localErrorLevel);
                    // 読み込んだデータからエラーレベルを格納していく
                    error_level = UpdateErrorLevel(error_level, localErrorLevel);
                }
                #endregion Get Node Attributes

                // All four values are mandatory. The non-short-circuit | evaluates every test, and
                // any empty value fails the whole file.
                if (string.IsNullOrEmpty(targetDevice) |
                    string.IsNullOrEmpty(devicename) |
                    string.IsNullOrEmpty(dataType) |
                    string.IsNullOrEmpty(initDeviceType))
                {
                    error_level = REQUIRED_ATTRIBUTE_ERROR;
                    result = false;
                }

                // 書き込み先のユーザーコントロールを取得
                DeviceInformationUserControl dic = this.SelectedUserControl(targetDevice);
                // A name that matches no panel leaves dic null and counts as a missing required
                // attribute. The panel settings are still applied for any element whose name does
                // match.
                if (dic != null)
                {
                    dic.DeviceNameText = devicename;
                    dic.DataTypeText = dataType;
                    // The initial device type is both the current selection and the value stored
                    // as InitDeviceType.
                    dic.DeviceType = initDeviceType;
                    dic.InitDeviceType = initDeviceType;
                    dic.DeviceTypeCandidate = deviceTypes;
                    dic.IsEnableDeviceType = isEnableDeviceType;
                    dic.RealTimeUpdateCheck = realTimeUpdate;
                    dic.CardinalComboEnable = cardinalComboEnable;
                    dic.StepsNumber = stepNumber;
                    dic.SpinCardinalNumber = spinCardinalNumber;
                    dic.CardinalNumber = cardinalNumber;
                    dic.DataAddress = initAddress;
                    dic.MaxDeviceAddress = maxAddress;
                    dic.MaxDeviceAddressCandidate = maxAddressStr;
                    dic.DeviceData = initData.ToString();
                    dic.MinDeviceData = minData;
                    dic.MaxDeviceData = maxData;
                    dic.IncreaseCandidate = increaseCandidate;
                    dic.IncreaseGain = incrementGain;
                    dic.SelectableDeviceTypes = selectableDeviceTypes;
                    dic.SelectableDataTypes = selectableDataTypes;
                    dic.SelectableCardinalNumbers = selectableCardinalNumbers;
                    dic.DeviceAddressLength = deviceAddressLength;
                    dic.DeviceDataLength = deviceDataLength;
                    // The comparison is exact and case-sensitive, so only a data type of "Long"
                    // keeps the double-value text box visible. "long" or "Word" collapses it.
                    if (dataType != ("Long")) //単精度と倍精度で処理を分岐させる
                    {
                        dic.DoubleValueTextBoxVisivility = System.Windows.Visibility.Collapsed;
                    }
                }
                else
                {
                    error_level = REQUIRED_ATTRIBUTE_ERROR;
                    result = false;
                }
            }

            // An optional-attribute error only warns, and result stays as it is. A
            // required-attribute error warns and forces false, so WindowBase_Loaded closes the
            // window.
            switch (error_level)
            {
                case OPTION__ATTRIBUTE_ERROR:
                    System.Windows.MessageBox.Show(
                        MESSAGE_SETTING_DATA_ERROR,
                        DIALOG_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    break;

                case REQUIRED_ATTRIBUTE_ERROR:
                    System.Windows.MessageBox.Show(
                        MESSAGE_NO_REQUIRED_ITEM,
                        DIALOG_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    result = false;
                    break;

                case CORRECT:
                default:
                    break;
            }
            return result;
        }


        #region Some Methods

        /// <summary>
        /// エラーレベルの更新を行う
        /// どちらの引数も、errorLevelクラスで定義したエラー定数を使用する
        /// </summary>
        /// <param name="current">現在設定されているエラーレベル</param>
        /// <param name="errorLevel">今回のエラーレベル</param>
        /// <returns>高い方のエラーレベルを返す。</returns>
        private int UpdateErrorLevel(int current, int errorLevel)
        {
            // Returns the larger of the two levels. For example, current 1 with errorLevel 0 stays
            // 1, and current 1 with errorLevel 2 becomes 2, so one later success cannot hide an
            // earlier error.
            int newErrorLevel = CORRECT;

            if (current < errorLevel)
            {
                newErrorLevel = errorLevel;
            }
            else
            {
                newErrorLevel = current;
            }
            return newErrorLevel;
        }



        /// <summary>
        /// Returns the panel field whose enum name exactly equals name, or null when none matches.
        /// ReadSettingFile treats null as a missing required attribute.
        /// </summary>
        private DeviceInformationUserControl SelectedUserControl(string name)
        {
            DeviceInformationUserControl target = null;
            if (name.Equals(UsercontrolNames.IXLongDeviceInfomation.ToString()))
            {
                target = IXLongDeviceInfomation;
            }
            else if (name.Equals(UsercontrolNames.DLongDeviceInfomation.ToString()))
            {
                target = DLongDeviceInfomation;
            }
            else if (name.Equals(UsercontrolNames.DWordDeviceInfomation.ToString()))
            {
                target = DWordDeviceInfomation;
            }
            else if (name.Equals(UsercontrolNames.LongDeviceInfomation.ToString()))
            {
                target = LongDeviceInfomation;
            }
            else if (name.Equals(UsercontrolNames.PLongDeviceInfomation.ToString()))
            {
                target = PLongDeviceInfomation;
            }
            else if (name.Equals(UsercontrolNames.RLongDeviceInfomation.ToString()))
            {
                target = RLongDeviceInfomation;
            }
            else if (name.Equals(UsercontrolNames.WordDeviceInfomation.ToString()))
            {
                target = WordDeviceInfomation;
            }
            else if (name.Equals(UsercontrolNames.XBitDeviceInfomation.ToString()))
            {
                target = XBitDeviceInfomation;
            }
            else
            {
                target = null;
            }
            return target;
        }

        /// <summary>
        /// 文字列の進数表記の値を、進数表記enumの値に変換して返す。
        /// メソッド呼び出しで指定した、文字列が割り当てられていない場合、
        /// enumの初期値を返す。
        /// いずれの場合もerrorLevelには表記が間違っている旨の数字が格納される。
        /// </summary>
        /// <param name="cardinal"></param>
        /// <param name="errorLevel"></param>
        /// <returns></returns>
        private DeviceInformationUserControl.CardinalNumbers ConvertStringToCardinalNumbers(string cardinal, out int errorLevel)
        {
            // The text is lowercased before matching, so "HexaDecimal" is accepted. An empty
            // string quietly gives decimalDigit with no error, while unknown text also gives
            // decimalDigit but raises OPTION__ATTRIBUTE_ERROR.
            DeviceInformationUserControl.CardinalNumbers result;

            errorLevel = CORRECT;

            switch (cardinal.ToLower())
            {
                case CARDINAL_BINARY:
                    result = DeviceInformationUserControl.CardinalNumbers.binaryDigit;
                    break;
                case CARDINAL_DECIMAL:
                    result = DeviceInformationUserControl.CardinalNumbers.decimalDigit;
                    break;
                case CARDINAL_HEXA:
                    result = DeviceInformationUserControl.CardinalNumbers.hexadecimal;
                    break;
                case "":
                    result = DeviceInformationUserControl.CardinalNumbers.decimalDigit;
                    break;
                default:
                    errorLevel = OPTION__ATTRIBUTE_ERROR;
                    result = DeviceInformationUserControl.CardinalNumbers.decimalDigit;
                    break;
            }

            return result;
        }

        /// <summary>
        /// 文字列のbool表記を、bool型に変換する
        /// メソッド呼び出しで不正な引数が渡された場合は、false値を返す。
        /// </summary>
        /// <param name="boolean"></param>
        /// <param name="errorLevel"></param>
        /// <returns></returns>
        private bool ConvertStringToBoolean(string boolean, out int errorLevel)
        {
            // Accepts "true" or "false" in any case. An empty string gives false with no error,
            // and any other text, such as "yes", gives false with OPTION__ATTRIBUTE_ERROR.
            bool result = false;
            errorLevel = CORRECT;

            switch (boolean.ToLower())
            {
                case CHECK_TRUE:
                    result = true;
                    break;

                case CHECK_FALSE:
                    result = false;
                    break;

                case "":
                    result = false;
                    break;

                default:
                    errorLevel = OPTION__ATTRIBUTE_ERROR;
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// 文字列の倍率表記を、倍率表記enumの値に変換して返す。
        /// なお、文字列のただ数表記が上記以外（読み込み失敗含む）の場合、倍率表記は"single"として処理される。
        /// </summary>
        /// <param name="steps"></param>
        /// <returns></returns>
        private DeviceInformationUserControl.Steps ConvertStringToSteps(string steps)
        {
            // Matches lowercased text, so "DOUBLE" gives Steps.Double. No error level is reported
            // for unknown text.
            DeviceInformationUserControl.Steps result;

            switch (steps.ToLower())
            {
                case STEPS_SINGLE:
                    result = DeviceInformationUserControl.Steps.single;
                    break;
                case STEPS_DOUBLE:
                    result = DeviceInformationUserControl.Steps.Double;
                    break;
                default:
                    result = DeviceInformationUserControl.Steps.single;
                    break;
            }

            return result;
        }

        /// <summary>
        /// TryParse版
        /// 引数に与えた文字列が指定範囲内のint型に変換できれば「true」、初期値の範囲をはみ出る or アノテーションのない文字列の場合は「false」を返す
        /// </summary>
        /// <param name="initValue">変換対象の文字列</param>
        /// <param name="minVal">許容する最小値</param>
        /// <param name="maxVal">許容する最大値</param>
        /// <returns></returns>
        private bool CheckAndConvertIntValue(string initValue, int minVal, int maxVal, out int retVal)
        {
            // Both bounds are inclusive. For example, "999999" with range 0–999999 passes, while
            // "1000000" or "12a" returns false. On a parse failure retVal is 0; on a range failure
            // retVal holds the parsed number even though the result is false.
            bool isConvert = false;

            retVal = 0;

            if (int.TryParse(initValue, out retVal))
            {
                if (minVal <= retVal && retVal <= maxVal)
                {
                    isConvert = true;
                }
                else
                {
                    isConvert = false;
                }
            }
            else
            {
                isConvert = false;
            }

            return isConvert;
        }

        /// <summary>
        /// オプション属性のチェックを行う整数型のもののみ
        /// </summary>
        /// <param name="node">チェック対象XMLドキュメント</param>
        /// <param name="attrName">チェック対象の属性名</param>
        /// <param name="minVal">属性値許容最小値</param>
        /// <param name="maxVal">属性値許容最大値</param>
        /// <param name="defaultVal">初期値</param>
        /// <returns>属性が存在しなかったり空白だったばあいはdefaultvalを返す。属性値が不適切な場合は初期値に代入してそれを返す。</returns>
        private int CheckOptionalIntegerAttribute(System.Xml.XmlElement node, string attrName, int minVal, int maxVal, int defaultVal, out int errorLevel)
        {
            // An absent attribute yields defaultVal with no error. A value that fails parsing or
            // the range check also yields defaultVal, and it raises OPTION__ATTRIBUTE_ERROR only
            // when its translated text is non-empty. So a blank value is treated like a missing
            // one.
            int returnValue = 0;
            errorLevel = CORRECT;
            int localValue = 0;

            // attributeが存在するか
            if (node.HasAttribute(attrName))
            {
                // 読み込んだ値が検証を通るか？
                if (CheckAndConvertIntValue(node.Attributes[attrName].Value, minVal, maxVal, out localValue))
                {
                    returnValue = localValue;
                }
                else
                {
                    //lang対応したものが空白だったらなにもしない
                    if (string.IsNullOrEmpty(LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName])))
                    {
                        returnValue = defaultVal;
                    }
                    else
                    {
                        returnValue = defaultVal;
                        errorLevel = OPTION__ATTRIBUTE_ERROR;
                    }
                }
            }
            else
            {
                returnValue = defaultVal;
            }

            return returnValue;
        }

        /// <summary>
        /// 増分候補の文字列の形式が正しいか調べ、正しければその文字列を、
        /// 不正な場合はdefaultVal値を返して、errorLevelにエラー状態として「OPTION__ATTRIBUTE_ERROR」を入れて返す。
        /// </summary>
        /// <param name="checkVal"></param>
        /// <param name="defaultVal"></param>
        /// <param name="errorLevel"></param>
        /// <returns></returns>
        private string CheckincreaseGain(string checkVal, string defaultVal, out int errorLevel)
        {
            // Returns checkVal unchanged when every '|' part parses as an int. Otherwise it
            // returns defaultVal with OPTION__ATTRIBUTE_ERROR.
            string returnValue = "";

            errorLevel = CORRECT;

            // An empty string splits into one empty part, which fails TryParse. So "" is rejected,
            // and "1|10|100" passes while "1|x" falls back to the default.
            string[] splitValue = checkVal.Split('|');
            int localValue = 0;

            // 文字列の分割が終わった時点で、どれも整数値に変換可能であるか？
            foreach (string isNum in splitValue)
            {
                if (!Int32.TryParse(isNum, out localValue))
                {
                    errorLevel = OPTION__ATTRIBUTE_ERROR;
                    returnValue = defaultVal;
                    break;
                }
            }

            // エラーレベルが相変わらずの0の場合のみ、ここに書かれた文字列を返す。
            if (errorLevel == CORRECT)
            {
                returnValue = checkVal;
            }

            return returnValue;
        }

        /// <summary>
        /// 2つのパイプライン区切りの文字列の要素数を比較して、要素数が一致しなければエラーを起こす。
        /// 呼び出し側は、エラーてんこ盛りにならないようにエラーレベルに注意してチェックしていくようにして欲しい。
        /// </summary>
        /// <param name="valA"></param>
        /// <param name="valB"></param>
        /// <param name="errorLevel"></param>
        private void CheckElementCount(string valA, string valB, out int errorLevel)
        {
            // Only item counts are compared, not contents. "a|b" against "1|2" passes, while "a|b"
            // against "1" sets REQUIRED_ATTRIBUTE_ERROR.
            errorLevel = CORRECT;

            String[] array_valA = valA.Split('|');
            String[] array_valB = valB.Split('|');
            // 「比較元」要素数と、「比べる値」の要素数が
            // 一致しない場合は「必要属性がない」エラーを発生させる。
            if (array_valA.Length != array_valB.Length)
            {
                errorLevel = REQUIRED_ATTRIBUTE_ERROR;
            }
        }

        #endregion Some Methods

    }
}
