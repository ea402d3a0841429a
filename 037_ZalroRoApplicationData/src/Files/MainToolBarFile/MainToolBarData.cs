/*
 * Root of a window_info XML file for the main toolbar. It combines a USB status, two device-backed
 * status entries, a device recognition code and nested function mode data. CreateInitialData sets
 * defaults for everything except DeviceRecognitionCode. That property stays null, so
 * FileOperation.Save leaves it out of the written file.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
    [XmlRoot("window_info")]
    public class MainToolBarData : ConfigDataBase
    {
        [XmlElement("usb_status")]
        public StatusData UsbStatus { get; set; }

        [XmlElement("absolute_position_correction_option_status")]
        public DeviceStatusData AbsolutePositionCorrectionOptionStatus { get; set; }

        [XmlElement("absolute_position_correction_data_status")]
        public DeviceStatusData AbsolutePositionCorrectionDataStatus { get; set; }

        [XmlElement("device_recognition_code")]
        public DeviceData DeviceRecognitionCode {get;set;}

        [XmlElement("function_mode")]
        public FunctionModeData FunctionMode { get; set; }

        public MainToolBarData() { }

        public override void CreateInitialData()
        {
            CreateInitialUsbStatus();
            CreateInitialAbsolutePositionCorrectionOptionStatus();
            CreateInitialAbsolutePositionCorrectionDataStatus();
            CreateInitialFunctionMode();
        }

        private void CreateInitialUsbStatus()
        {
            UsbStatus = new StatusData("_@_mainToolBarUsbStatusContents");
        }

        private void CreateInitialAbsolutePositionCorrectionOptionStatus()
        {
            // Both correction status entries share one candidate string and a Long size but name
            // different device addresses.
            AbsolutePositionCorrectionOptionStatus = new DeviceStatusData("_@_mainToolBarAbsolutePositionCorrectionStatusContents", "D0416", DeviceSizes.Long);
        }

        private void CreateInitialAbsolutePositionCorrectionDataStatus()
        {
            AbsolutePositionCorrectionDataStatus = new DeviceStatusData("_@_mainToolBarAbsolutePositionCorrectionStatusContents", "D0442", DeviceSizes.Long);
        }

        private void CreateInitialFunctionMode()
        {
            // FunctionModeData is also a ConfigDataBase, but here it is only a nested element, so
            // its defaults must be requested explicitly.
            FunctionMode = new FunctionModeData();
            FunctionMode.CreateInitialData();
        }
    }
}
