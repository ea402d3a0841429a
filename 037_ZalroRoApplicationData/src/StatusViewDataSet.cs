/*
 * Holds the status and alarm view data. Three StatusViewGroup values cover status, alarm and
 * signal items, each naming a start device, an optional clear device with its value and write
 * type, and two item lists. PacketArray pairs a start device number with a buffer of device
 * values. All members are plain storage with no change events.
 */
using System.Collections.Generic;
using ZalroRo.Common.Data;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// ステータス・アラーム表示DataSet
    /// </summary>
    public class StatusViewDataSet : DataSet
    {
        /// <summary>
        /// ステータス情報グループリスト
        /// </summary>
        private StatusViewGroup statusGroup;
        /// <summary>
        /// All three groups are null until assigned.
        /// </summary>
        public StatusViewGroup StatusGroup
        {
            get { return statusGroup; }
            set { statusGroup = value; }
        }

        /// <summary>
        /// アラーム情報グループリスト
        /// </summary>
        private StatusViewGroup alarmGroup;
        public StatusViewGroup AlarmGroup
        {
            get { return alarmGroup; }
            set { alarmGroup = value; }
        }

        /// <summary>
        /// シグナル情報グループリスト
        /// </summary>
        private StatusViewGroup signalGroup;
        public StatusViewGroup SignalGroup
        {
            get { return signalGroup; }
            set { signalGroup = value; }
        }
    }

    public class StatusViewGroup
    {
        private string item_type;
        /// <summary>
        /// 項目タイプ
        /// </summary>
        public string Item_type
        {
            get { return item_type; }
            set { item_type = value; }
        }

        /// <summary>
        /// Stored as text; nothing here converts it to a number.
        /// </summary>
        private string start_device_no;
        /// <summary>
        /// 項目情報開始デバイスNo
        /// </summary>
        public string Start_device_no
        {
            get { return start_device_no; }
            set { start_device_no = value; }
        }

        /// <summary>
        /// The clear device number and write type start as empty strings and the clear value at 0,
        /// so an unset clear device reads as empty rather than null.
        /// </summary>
        private string clear_device_no = "";
        /// <summary>
        /// クリアデバイスNo
        /// </summary>
        public string Clear_device_no
        {
            get { return clear_device_no; }
            set { clear_device_no = value; }
        }

        private int clear_device_value;
        /// <summary>
        /// クリアデバイス値
        /// </summary>
        public int Clear_device_value
        {
            get { return clear_device_value; }
            set { clear_device_value = value; }
        }

        private string clear_device_no_writetype = "";
        /// <summary>
        /// レジスタorビットクリアデバイスNo
        /// </summary>
        public string Clear_device_no_writetype
        {
            get { return clear_device_no_writetype; }
            set { clear_device_no_writetype = value; }
        }

        /// <summary>
        /// StatusViewItemList and StatusViewItemListAll are separate references, both null until
        /// assigned; assigning one does not fill the other.
        /// </summary>
        private List<StatusViewItem> statusViewItemList;
        /// <summary>
        /// 項目情報リスト
        /// </summary>
        public  List<StatusViewItem> StatusViewItemList
        {
            get { return statusViewItemList; }
            set { statusViewItemList = value; }
        }

        private List<StatusViewItem> statusViewItemListAll;
        /// <summary>
        /// 項目情報リスト
        /// </summary>
        public List<StatusViewItem> StatusViewItemListAll
        {
            get { return statusViewItemListAll; }
            set { statusViewItemListAll = value; }
        }

    }

    public class PacketArray
    {
        private int startDeviceNo;
        public int StartDeviceNo
        {
            get { return startDeviceNo; }
            set { startDeviceNo = value; }
        }

        /// <summary>
        /// Each instance starts with 28 zeroed elements. The setter accepts an array of any length,
        /// so code reading a fixed 28 values depends on what was assigned.
        /// </summary>
        private int[] deviceValArray = new int[28];
        public int[] DeviceValArray
        {
            get { return deviceValArray; }
            set { deviceValArray = value; }
        }
    }
}
