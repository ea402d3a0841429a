/*
 * Describes the Renishaw spreadsheet layout: a file name key, sheet keys for the serial and pulse
 * encoder sheets, and five cell addresses. CreateInitialData sets every property to a fixed
 * default, one private helper per property, and this is what FileOperation.Save writes into a new
 * apc_data_create file. Only keys and addresses are stored. The readable file name is produced on
 * demand.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ApcDataCreateFile
{
    [XmlRoot("xls_renishaw")]
    public class XlsRenishaw
    {
        [XmlAttribute("file_name")]
        public string FileNameKey { get; set; }

        /// <summary>
        /// Returns FileNameKey passed through getTranslatedValue, not the raw key stored in the
        /// XML.
        /// </summary>
        [XmlIgnore]
        public string FileName
        {
            get { return ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(FileNameKey); }
        }


        [XmlElement("serial_encoder")]
        public SheetReference SerialEncoderSheet { get; set; }

        [XmlElement("pulse_encoder")]
        public SheetReference PulseEncoderSheet { get; set; }

        /// <summary>
        /// The five CellReference properties carry no sheet of their own, so this object does not
        /// tie them to either of the two sheets.
        /// </summary>
        [XmlElement("encoder_resolution")]
        public CellReference EncoderResolutionCell { get; set; }

        [XmlElement("input_measure_pos")]
        public CellReference InputMeasurePosCell { get; set; }

        [XmlElement("input_correct_data")]
        public CellReference InputCorrectDataCell { get; set; }

        [XmlElement("output_correct_data")]
        public CellReference OutputCorrectDataCell { get; set; }

        [XmlElement("ipu_magnification")]
        public CellReference IpuMagnificationCell { get; set; }

        public XlsRenishaw() { }

        /// <summary>
        /// Each helper runs once. Their order does not matter because no helper reads another
        /// helper's result.
        /// </summary>
        public void CreateInitialData()
        {
            CreateInitialFileName();
            CreateInitialSerialEncoderSheet();
            CreateInitialPulseEncoderSheet();
            CreateInitialEncoderResolutionCell();
            CreateInitialInputMeasurePosCell();
            CreateInitialInputCorrectDataCell();
            CreateInitialOutputCorrectDataCell();
            CreateInitialIpuMagnificationCell();
        }

        private void CreateInitialFileName()
        {
            FileNameKey = "AbsCreateTemplete.xls";
        }

        private void CreateInitialSerialEncoderSheet()
        {
            SerialEncoderSheet = new SheetReference("_@_absoluteDataEditWindowRENISHAWSheetNameSirialEncoder");
        }

        private void CreateInitialPulseEncoderSheet()
        {
            PulseEncoderSheet = new SheetReference("_@_absoluteDataEditWindowRENISHAWSheetNamePulseEncoder");
        }

        private void CreateInitialEncoderResolutionCell()
        {
            // The defaults put the resolution at F3 and the magnification at F2. The input measure
            // position, input correct data and output correct data cells sit on row 5 in columns
            // B, C and E.
            EncoderResolutionCell = new CellReference("F3");
        }

        private void CreateInitialInputMeasurePosCell()
        {
            InputMeasurePosCell = new CellReference("B5");
        }

        private void CreateInitialInputCorrectDataCell()
        {
            InputCorrectDataCell = new CellReference("C5");
        }

        private void CreateInitialOutputCorrectDataCell()
        {
            OutputCorrectDataCell = new CellReference("E5");
        }


        private void CreateInitialIpuMagnificationCell()
        {
            IpuMagnificationCell = new CellReference("F2");
        }
    }
}
