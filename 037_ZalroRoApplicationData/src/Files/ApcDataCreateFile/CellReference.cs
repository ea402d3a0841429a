/*
 * Serializes one spreadsheet cell address, such as "F3", as the cell_pos attribute without naming
 * any sheet.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ApcDataCreateFile
{
    public class CellReference
    {
        [XmlAttribute("cell_pos")]
        public string CellPosition { get; set; }

        public CellReference() { }

        public CellReference(string cellPosition)
        {
            CellPosition = cellPosition;
        }
    }
}
