/*
 * Holds only a sheet key, serialized as sheet_name. SheetName is a computed lookup through
 * LanguageXmlSettings and is excluded from XML, so changing the sheet means changing the key.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ApcDataCreateFile
{
    public class SheetReference
    {
        [XmlAttribute("sheet_name")]
        public string SheetNameKey { get; set; }

        [XmlIgnore]
        public string SheetName
        {
            get { return ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(SheetNameKey); }
        }


        public SheetReference() { }

        public SheetReference(string sheetNameKey)
        {
            SheetNameKey = sheetNameKey;
        }
    }
}
