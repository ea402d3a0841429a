/*
 * Plain value structs that describe UI controls bound to a device: most pair a Usb.Usb.DeviceTypes
 * value and a device number with display data such as tooltips, captions, ranges or candidate
 * lists. SELStruct nests three SettingStructs and a CheckBoxStruct, and DisconnectionSettingStruct
 * nests a DeviceStruct, so copying them copies the nested structs by value. Their List fields,
 * however, are references shared between copies.
 */
using ZalroRo.Application.Usb;

namespace ZalroRo.Application.Data.Files.TestOperation
{
    public struct CheckBoxStruct
    {
        public Usb.Usb.DeviceTypes device_type;
        public int device_number;
        public string tooltip;
        public string caption;
        public string CopyMessage;
    }

    public struct DeviceStruct
    {
        public Usb.Usb.DeviceTypes device_type;
        public int device_number;
        public string tooltip;
    }

    public struct DisconnectionSettingStruct
    {
        public DeviceStruct device;
        public int ContinueValue;
        public int AlarmStopValue;
    }

    /// <summary>
    /// DeviceSize uses DeviceValue.DeviceValueTypes, a different enum from DeviceArea.DeviceSizes.
    /// </summary>
    public struct OperationStruct
    {
        public Usb.Usb.DeviceTypes DeviceType;
        public int DeviceNo;
        public ZalroRo.DeviceValue.DeviceValueTypes DeviceSize;
        public int DeviceValue;
    }

    public struct SELStruct
    {
        public SettingStruct accel;
        public SettingStruct decel;
        public SettingStruct sShape;
        public CheckBoxStruct pulseSynchro;
        public string tooltip;
    }
   
    /// <summary>
    /// Holds only the three integer time values, with no device type or number attached.
    /// </summary>
    public struct SELValues
    {
        public int accelerationTimeValue;
        public int decelerationTimeValue;
        public int sShapeAccelDecelTimeValue;
    }

    /// <summary>
    /// Both lists are reference types, so copies of a SelectStruct share them; in a default
    /// SelectStruct both are null.
    /// </summary>
    public struct SelectStruct
    {
        public Usb.Usb.DeviceTypes device_type;
        public int device_number;
        public int init_value;
        public System.Collections.Generic.List<string> candidate_list;
        public System.Collections.Generic.List<int> candidate_value_list;
        public int start_pos;
        public int end_pos;
        public string tooltip;
    }

    /// <summary>
    /// In default(SettingStruct), min_value and max_value are both 0, so a range has to be filled
    /// in explicitly.
    /// </summary>
    public struct SettingStruct
    {
        public Usb.Usb.DeviceTypes device_type;
        public int device_number;
        public int init_value;
        public int min_value;
        public int max_value;
        public int start_pos;
        public int end_pos;
        public string tooltip;
        public string caption;
    }

    public struct StatusStruct
    {
        public Usb.Usb.DeviceTypes device_type;
        public int device_number;
        public System.Collections.Generic.List<string> candidate_list;
        public System.Collections.Generic.List<int> candidate_value_list;
    }

    public enum Statuses
    {
        /// <summary>
        /// 動作中
        /// </summary>
        Running = 1,

        /// <summary>
        /// 停止中
        /// </summary>
        Stop = 2,

        /// <summary>
        /// アラーム停止中
        /// </summary>
        AlarmStop = 11,

        /// <summary>
        /// 強制停止中
        /// </summary>
        ForcedStop = 11,

        /// <summary>
        /// USB接続が切断した
        /// </summary>
        UsbClose = 12,

        /// <summary>
        /// その他
        /// </summary>
        None = 13,
    }

    public struct UnitStruct
    {
        public Usb.Usb.DeviceTypes device_type;
        public int device_number;
        public System.Collections.Generic.List<string> candidate_list;
        public System.Collections.Generic.List<int> candidate_value_list;
    }

   
}
