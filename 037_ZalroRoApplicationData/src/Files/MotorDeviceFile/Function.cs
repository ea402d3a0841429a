/*
 * Describes one motor function by type value, English name and network kind, stored as raw int
 * attributes. FunctionType and NetworkType expose them as enums through get-only properties, which
 * XmlSerializer skips because they cannot be set.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MotorDeviceFile
{
    public class Function
    {
        /// <summary>
        /// Modbus, Analog and Ethernet follow Available as 2, 3 and 4. HighOrderCommunication is an
        /// alias equal to Available.
        /// </summary>
        public enum NetworkTypes
        {
            Unavailable = 0,
            Available = 1,
            /// <summary>
            /// Modbus 通信
            /// </summary>
            Modbus,
            /// <summary>
            /// アナログ
            /// </summary>
            Analog,
            /// <summary>
            /// Ethernet 通信
            /// </summary>
            Ethernet,
            // 上位通信あり
            HighOrderCommunication = Available,
        }

        public enum FunctionTypes
        {
            IOOld = 0,
            IONew = 1,
            EtherCAT = 4,
            None = -1,
        }

        [XmlAttribute("function_value")]
        public int FunctionTypeValue { get; set; }

        [XmlAttribute("function_en")]
        public string FunctionName { get; set; }

        [XmlAttribute("function_kind")]
        public int NetworkTypeValue { get; set; }

        /// <summary>
        /// The cast never fails, so a stored value such as 7 yields an unnamed FunctionTypes value
        /// instead of an error.
        /// </summary>
        public FunctionTypes FunctionType
        {
            get { return (FunctionTypes)FunctionTypeValue; }
        }

        public NetworkTypes NetworkType
        {
            get { return (NetworkTypes)NetworkTypeValue; }
        }

        public Function() { }

        public Function(FunctionTypes functionType, string name, NetworkTypes networkType)
        {
            FunctionTypeValue = (int)functionType;
            FunctionName = name;
            NetworkTypeValue = (int)networkType;
        }
    }
}
