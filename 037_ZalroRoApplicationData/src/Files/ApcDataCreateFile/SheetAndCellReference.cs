/*
 * Pairs a sheet key with a cell address. The key is written as sheet_name, and SheetName looks up
 * the readable name through LanguageXmlSettings on each read without storing it.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ApcDataCreateFile
{
    public class SheetAndCellReference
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

        public SheetAndCellReference() { }

        public SheetAndCellReference(string sheetNameKey, string cellPosition)
        {
            SheetNameKey = sheetNameKey;
            CellPosition = cellPosition;
        }
    }
}
