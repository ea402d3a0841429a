/*
 * Locates an encoder resolution in a spreadsheet as a sheet key plus a main and an auxiliary cell
 * address, all stored as XML attributes.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ApcDataCreateFile
{
    public class EncoderResolution
    {
        [XmlAttribute("sheet_name")]
        public string SheetNameKey { get; set; }

        /// <summary>
        /// Looked up through LanguageXmlSettings on every read and never serialized, so the file
        /// keeps the key while callers get the translated sheet name.
        /// </summary>
        [XmlIgnore]
        public string SheetName
        {
            get { return ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(SheetNameKey); }
        }

        [XmlAttribute("cell_pos")]
        public string CellPosition { get; set; }

        [XmlAttribute("auxiliary_cell_pos")]
        public string AuxiliaryCellPosition { get; set; }

        public EncoderResolution() { }

        public EncoderResolution(string sheetNameKey, string cellPosition, string auxiliaryCellPosition)
        {
            SheetNameKey = sheetNameKey;
            CellPosition = cellPosition;
            AuxiliaryCellPosition = auxiliaryCellPosition;
        }
    }
}
