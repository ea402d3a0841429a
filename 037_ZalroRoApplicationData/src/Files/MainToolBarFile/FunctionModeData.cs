/*
 * Holds function mode settings: a mode device, a switch flag device, and a list of modes, each
 * with a number, an icon file and a tooltip string. CreateInitialData fills all three with fixed
 * defaults. GetMode finds a mode by number.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
    public class FunctionModeData : ConfigDataBase
    {
        [XmlElement("mode_device")]
        public DeviceData ModeDevice { get; set; }
        
        [XmlElement("switch_flag_device")]
        public DeviceData SwitchFlagDevice { get; set; }

        [XmlArray("modes")]
        [XmlArrayItem("mode")]
        public List<Mode> Modes { get; set; }

        public FunctionModeData() { }

        public override void CreateInitialData()
        {
            CreateInitialModeDevice();
            CreateInitialSwitchFlagDevice();
            CreateInitialModes();
        }

        /// <summary>
        /// List.Find returns the first mode whose No matches, or null when none does. Modes must
        /// already be set, by loading or by CreateInitialData, or this throws
        /// NullReferenceException.
        /// </summary>
        public Mode GetMode(int modeNo)
        {
            return Modes.Find(m => m.No == modeNo);
        }

        private void CreateInitialModeDevice()
        {
            // The mode device is Long sized and the switch flag device is Word sized. Both
            // addresses are kept as text.
            ModeDevice = new DeviceData("D0224",  DeviceSizes.Long);
        }

        private void CreateInitialSwitchFlagDevice()
        {
            SwitchFlagDevice = new DeviceData("D0979", DeviceSizes.Word);
        }

        private void CreateInitialModes()
        {
            // Four modes are added, each numbered by casting a FunctionModeValueType member to
            // int, so the stored numbers follow that enum.
            Modes = new List<Mode>();

            Modes.Add(new Mode((int)FunctionModeValueType.VALUE_COMMUNICATION_SWITCHABLE,
                               "CommunicationSwitchable.png",
                               "_@_mainToolBarComModeSwitchable"));

            Modes.Add(new Mode((int)FunctionModeValueType.VALUE_COMMUNICATION_NOT_SWITCHABLE,
                               "CommunicationNotSwitchable.png",
                               "_@_mainToolBarComModeNotSwitchable"));

            Modes.Add(new Mode((int)FunctionModeValueType.VALUE_MAINTENANCE_SWITCHABLE,
                               "MaintenanceSwitchable.png",
                               "_@_mainToolBarMainteModeSwitchableTooltip"));

            Modes.Add(new Mode((int)FunctionModeValueType.VALUE_MAINTENANCE_NOT_SWITCHABLE,
                               "MaintenanceNotSwitchable.png",
                               "_@_mainToolBarMainteModeNotSwitchableTooltip"));
        }
    }
}
