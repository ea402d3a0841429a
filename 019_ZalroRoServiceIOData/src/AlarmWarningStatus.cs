/*
 * Carries one status row as four plain string attributes, item_no, item, no and data, with no
 * conversion applied. The root data classes keep lists of it under several element names, such as
 * alarm_warning_info.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData
{
    public class AlarmWarningStatus
    {
        /// <summary>
        /// 項目番号ラベル
        /// </summary>
        [XmlAttribute("item_no")]
        public string Label { get; set; }

        /// <summary>
        /// 項目
        /// </summary>
        [XmlAttribute("item")]
        public string Caption { get; set; }

        /// <summary>
        /// アラーム番号
        /// </summary>
        [XmlAttribute("no")]
        public string AlarmNo { get; set; }

        /// <summary>
        /// データ
        /// </summary>
        [XmlAttribute("data")]
        public string Data { get; set; }
    }
}
