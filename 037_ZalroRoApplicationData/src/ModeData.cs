using System.Collections.Generic;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// モードデータを保持するクラス
    /// </summary>
    public class ModeData
    {

        #region プロパティ

        /// <summary>
        /// CtlID
        /// </summary>
        private string ctl_id;
        /// <summary>
        /// CtlID
        /// </summary>
        public string Ctl_id
        {
            // Plain get and set with no validation, so null or an empty id is stored as given.
            get { return ctl_id; }
            set { ctl_id = value; }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// 初期選択
        /// </summary>
        private bool isDefaultSelect;
        /// <summary>
        /// 初期選択
        /// </summary>
        public bool IsDefaultSelect
        {
            // Only one flag per mode; nothing here keeps two modes from both being marked as the
            // default.
            get { return isDefaultSelect; }
            set { isDefaultSelect = value; }
        }
        /// <summary>
        /// 筐体操作ボタンを押下した際の有効状態
        /// </summary>
        private bool isSignalOn;
        /// <summary>
        /// 筐体操作ボタンを押下した際の有効状態
        /// </summary>
        public bool IsSignalOn
        {
            get { return isSignalOn; }
            set { isSignalOn = value; }
        }
        /// <summary>
        /// 書き込みデバイスアドレス
        /// </summary>
        private int device_x_write_address;
        /// <summary>
        /// 書き込みデバイスアドレス
        /// </summary>
        public int Device_x_write_address
        {
            // The three device addresses are independent ints with no range check, and each
            // defaults to 0 until it is set.
            get { return device_x_write_address; }
            set { device_x_write_address = value; }
        }
        /// <summary>
        /// 開始デバイスアドレス
        /// </summary>
        private int device_x_start_address;
        /// <summary>
        /// 開始デバイスアドレス
        /// </summary>
        public int Device_x_start_address
        {
            get { return device_x_start_address; }
            set { device_x_start_address = value; }
        }
        /// <summary>
        /// 読み込みデバイスアドレス
        /// </summary>
        private int device_x_read_address;
        /// <summary>
        /// 読み込みデバイスアドレス
        /// </summary>
        public int Device_x_read_address
        {
            get { return device_x_read_address; }
            set { device_x_read_address = value; }
        }
        /// <summary>
        /// 読込みパケットiNeMONR
        /// </summary>
        private int packet_r_index;
        /// <summary>
        /// 読込みパケットiNeMONR
        /// </summary>
        public int Packet_r_index
        {
            // Index into the packet array that is read; PaketRAccessArray holds 14 entries, so
            // valid values there are 0 to 13.
            get { return packet_r_index; }
            set { packet_r_index = value; }
        }
        /// <summary>
        /// 読み込みリトルiNeMONR
        /// </summary>
        private int little_r_index;
        /// <summary>
        /// 読み込みリトルNoMONR
        /// </summary>
        public int Little_r_index
        {
            get { return little_r_index; }
            set { little_r_index = value; }
        }
        /// <summary>
        /// ボタンリスト
        /// </summary>
        private List<ButtonData> button_list;
        /// <summary>
        /// ボタンリスト
        /// </summary>
        public List<ButtonData> Button_list
        {
            // Defaults to null rather than an empty list, so callers must allocate the list before
            // they add to it.
            get { return button_list; }
            set { button_list = value; }
        }
        /// <summary>
        /// ラジオボタンリシト
        /// </summary>
        private List<RadioButtonData> radio_list;
        /// <summary>
        /// ラジオボタンリスト
        /// </summary>
        public List<RadioButtonData> Radio_list
        {
            // Also null until assigned, like the button list.
            get { return radio_list; }
            set { radio_list = value; }
        }
        /// <summary>
        /// コンボボックス
        /// </summary>
        private CommboBoxData commoData;
        /// <summary>
        /// コンボボックス
        /// </summary>
        public CommboBoxData CommoData
        {
            // A single combo box per mode; null when the mode has none.
            get { return commoData; }
            set { commoData = value; }
        }
        /// <summary>
        /// デバイス情報Desc
        /// </summary>
        private string device_d_address;
        /// <summary>
        /// デバイス情報Desc
        /// </summary>
        public string Device_d_address
        {
            get { return device_d_address; }
            set { device_d_address = value; }
        }
        /// <summary>
        /// デバイス情報Bit
        /// </summary>
        private int read_bit;
        /// <summary>
        /// Bit position inside the device named by Device_d_address; this setter does not raise
        /// change notification, unlike the one in AllocationLabelData.
        /// </summary>
        public int Read_bit
        {
            get { return read_bit; }
            set { read_bit = value; }
        }
        #endregion

    }

    /// <summary>
    /// ボタンデータ
    /// </summary>
    public class ButtonData
    {
        #region プロパティ
        /// <summary>
        /// データ
        /// </summary>
        private bool deviceValue;
        /// <summary>
        /// データ
        /// </summary>
        public bool DeviceValue
        {
            // A plain bool with no notification, so bound views do not refresh when it is changed
            // here.
            get { return deviceValue; }
            set { deviceValue = value; }
        }

        /// <summary>
        /// CtlID
        /// </summary>
        private string ctrl_id;
        /// <summary>
        /// CtlID
        /// </summary>
        public string Ctrl_id
        {
            get { return ctrl_id; }
            set { ctrl_id = value; }
        }
        /// <summary>
        /// キャプション
        /// </summary>
        private string caption;
        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>
        /// ツールチップ
        /// </summary>
        private string tooltip = "";
        /// <summary>
        /// ツールチップ
        /// </summary>
        public string Tooltip
        {
            // Starts as an empty string, so readers get "" and not null unless null is assigned.
            get { return tooltip; }
            set { tooltip = value; }
        }
        /// <summary>
        /// デバイスアドレスX
        /// </summary>
        private int device_x_address;
        /// <summary>
        /// デバイスアドレスX
        /// </summary>
        public int Device_x_address
        {
            get { return device_x_address; }
            set { device_x_address = value; }
        }
        /// <summary>
        /// 表示桁イタリック
        /// </summary>
        private bool is_Italic;
        /// <summary>
        /// 表示桁イタリック
        /// </summary>
        public bool Is_Italic
        {
            get { return is_Italic; }
            set { is_Italic = value; }
        }
        /// <summary>
        /// パケットインデックスR
        /// </summary>
        private int packetIndex;
        /// <summary>
        /// パケットインデックスR
        /// </summary>
        public int PacketIndex
        {
            // Index of the read packet; it pairs with LittleIndex to locate the data for this
            // button.
            get { return packetIndex; }
            set { packetIndex = value; }
        }
        /// <summary>
        /// 読み込みリトルインデックスNoMONR
        /// </summary>
        private int littleIndex;
        /// <summary>
        /// 読み込みリトルインデックスNoMONR
        /// </summary>
        public int LittleIndex
        {
            get { return littleIndex; }
            set { littleIndex = value; }
        }
        #endregion
    }

    /// <summary>
    /// ラジオボタン
    /// </summary>
    public class RadioButtonData
    {
        #region プロパティ

        /// <summary>
        /// CtlID
        /// </summary>
        private string ctrl_id;
        /// <summary>
        /// CtlID
        /// </summary>
        public string Ctrl_id
        {
            get { return ctrl_id; }
            set { ctrl_id = value; }
        }
        /// <summary>
        /// デバイスアドレス
        /// </summary>
        private int device_x_address;
        /// <summary>
        /// デバイスアドレス
        /// </summary>
        public int Device_x_address
        {
            get { return device_x_address; }
            set { device_x_address = value; }
        }
        /// <summary>
        /// SettingData
        /// </summary>
        private bool setting_deviceValue;
        /// <summary>
        /// SettingData
        /// </summary>
        public bool SettingDeviceValue
        {
            // Kept separate from DeviceValue, so the value to be written and the value read back
            // can differ.
            get { return setting_deviceValue; }
            set { setting_deviceValue = value; }
        }
        /// <summary>
        /// データ
        /// </summary>
        private bool deviceValue;
        /// <summary>
        /// データ
        /// </summary>
        public bool DeviceValue
        {
            get { return deviceValue; }
            set { deviceValue = value; }
        }
        /// <summary>
        /// 読込みパケットインデックスR
        /// </summary>
        private int packetIndex;
        /// <summary>
        /// 読込みパケットインデックスR
        /// </summary>
        public int PacketIndex
        {
            get { return packetIndex; }
            set { packetIndex = value; }
        }
        /// <summary>
        /// 読み込みリトルインデックスNoMONR
        /// </summary>
        private int littleIndex;
        /// <summary>
        /// 読み込みリトルインデックNoMONR
        /// </summary>
        public int LittleIndex
        {
            get { return littleIndex; }
            set { littleIndex = value; }
        }

        #endregion
    }

    /// <summary>
    /// コンボボックス
    /// </summary>
    public class CommboBoxData
    {
        #region プロパティ

        /// <summary>
        /// CtlID
        /// </summary>
        private string ctl_id;
        /// <summary>
        /// CtlID
        /// </summary>
        public string Ctl_id
        {
            get { return ctl_id; }
            set { ctl_id = value; }
        }

        /// <summary>
        /// 開始デバイスアドレスX
        /// </summary>
        private int start_device_x_address;
        /// <summary>
        /// 開始デバイスアドレスX
        /// </summary>
        public int Start_device_x_address
        {
            // The first address of a run that is Device_data_Length long.
            get { return start_device_x_address; }
            set { start_device_x_address = value; }
        }
        /// <summary>
        /// デバイスデータ長
        /// </summary>
        private int device_data_Length;
        /// <summary>
        /// デバイスデータ長
        /// </summary>
        public int Device_data_Length
        {
            get { return device_data_Length; }
            set { device_data_Length = value; }
        }
        /// <summary>
        /// コンボボックスの候補
        /// </summary>
        private string candidate;
        /// <summary>
        /// コンボボックスの候補
        /// </summary>
        public string Candidate
        {
            // Stored as one raw string, and nothing here splits it into the separate options.
            get { return candidate; }
            set { candidate = value; }
        }

        /// <summary>
        /// ツールチップ
        /// </summary>
        private string tooltip = "";
        /// <summary>
        /// ツールチップ
        /// </summary>
        public string Tooltip
        {
            get { return tooltip; }
            set { tooltip = value; }
        }
        /// <summary>
        /// 選択データ
        /// </summary>
        private int selectValue;
        /// <summary>
        /// 選択データ
        /// </summary>
        public int SelectValue
        {
            // A plain int, so nothing ties it to a valid position among the candidates.
            get { return selectValue; }
            set { selectValue = value; }
        }
        #endregion
    }
}
