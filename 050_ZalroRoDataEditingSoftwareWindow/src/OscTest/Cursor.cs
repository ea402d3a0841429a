/*
 * Holds a cursor's type number and its line colour list, which XmlSerializer fills from the type
 * attribute and the line_colors element.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest
{
    /// <summary>
    /// カーソルの情報を保持するクラス。
    /// </summary>
    public class Cursor
    {
        /// <summary>
        /// カーソルの種類を取得・設定します。
        /// </summary>
        [XmlAttribute("type")]
        public byte Type { get; set; }

        [XmlElement("line_colors")]
        public LineColors LineColorList { get; set; }
    }
}
