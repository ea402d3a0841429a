/*
 * Pairs a sheet key and a cell address with an expected value key. Both keys are stored raw and
 * are translated only when read through SheetName and CheckValue.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ApcDataCreateFile
{
    public class FileCheck
    {
        [XmlAttribute("sheet_name")]
        public string SheetNameKey { get; set; }

        [XmlIgnore]
        public string SheetName
        {
            get { return ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(SheetNameKey); }
        }

        [XmlAttribute("cell_pos")]
        public string CellPosition { get; set; }

        /// <summary>
        /// Like the sheet name, this is a key, so the value callers compare against is whatever
        /// LanguageXmlSettings returns for it, not the key text.
        /// </summary>
        [XmlAttribute("check_value")]
        public string CheckValueKey { get; set; }

        [XmlIgnore]
        public string CheckValue
        {
            get { return ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(CheckValueKey); }
        }

        public FileCheck() { }

        public FileCheck(string sheetNameKey, string cellPosition, string checkValueKey)
        {
            SheetNameKey = sheetNameKey;
            CellPosition = cellPosition;
            CheckValueKey = checkValueKey;
        }
    }
}
