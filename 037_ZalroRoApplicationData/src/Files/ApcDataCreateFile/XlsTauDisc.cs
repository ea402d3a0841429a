/*
 * Describes the Tau disc spreadsheet layout: a file check, master position and APC data cells, an
 * encoder resolution reference and a serial number cell, each naming its sheet by key.
 * CreateInitialData sets all of them to fixed defaults. Unlike XlsRenishaw, it holds no file name.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ApcDataCreateFile
{
    [XmlRoot("xls_tau_disc")]
    public class XlsTauDisc
    {
        [XmlElement("file_check")]
        public FileCheck FileCheckReference { get; set; }

        [XmlElement("master_pos")]
        public SheetAndCellReference MasterPosDataCell { get; set; }

        [XmlElement("apc_data")]
        public SheetAndCellReference ApcDataCell { get; set; }

        [XmlElement("encoder_resolution")]
        public EncoderResolution EncoderResolutionReference { get; set; }

        [XmlElement("serial_no")]
        public SheetAndCellReference SerialNumberCell { get; set; }

        public XlsTauDisc() { }

        public void CreateInitialData()
        {
            CreateInitialFileCheckReference();
            CreateInitialMasterPosDataCell();
            CreateInitialApcDataCell();
            CreateInitialEncoderResolutionReference();
            CreateInitialSerialNumberCell();
        }

        private void CreateInitialFileCheckReference()
        {
            // The file check, the encoder resolution and the serial number all use this same sheet
            // key. The master position (H8) and the APC data (J8) each use a different key.
            FileCheckReference = new FileCheck("_@_absoluteDataEditWindowTauDISCSheetName", "A1", "_@_absoluteDataEditWindowTauDISCFileCheck");
        }

        private void CreateInitialMasterPosDataCell()
        {
			MasterPosDataCell = new SheetAndCellReference("_@_absoluteDataEditWindowTauDISCRangeSheetName", "H8");
        }

        private void CreateInitialApcDataCell()
        {
            ApcDataCell = new SheetAndCellReference("_@_absoluteDataEditWindowTauDISCQuentitySheetName", "J8");
        }

        private void CreateInitialEncoderResolutionReference()
        {
			// B3 is the main resolution cell and I9 the auxiliary one, both on the shared sheet.
			EncoderResolutionReference = new EncoderResolution("_@_absoluteDataEditWindowTauDISCSheetName", "B3", "I9");
        }

        private void CreateInitialSerialNumberCell()
        {
			SerialNumberCell = new SheetAndCellReference("_@_absoluteDataEditWindowTauDISCSheetName", "E2");
        }
    }
}
