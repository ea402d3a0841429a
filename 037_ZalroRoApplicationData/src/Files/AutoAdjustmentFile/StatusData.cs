/*
 * XML-serializable status entry: a device address, '|'-separated candidate labels, their values
 * and optional tooltip texts, all plain auto-properties that default to null.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.AutoAdjustmentFile
{
    /// <summary>
    /// ステータス型データ管理クラス
    /// </summary>
    public class StatusData
    {
        /// <summary>
        /// XmlSerializer uses this constructor; every property stays null until an attribute is
        /// read.
        /// </summary>
        public StatusData() { }

        /// <summary>
        /// TooltipCandidate is set to null, which matches its state when the attribute is absent
        /// after deserialization.
        /// </summary>
        public StatusData(string address, string candidate, string candidateValue)
        {
            Address = address;
            Candidate = candidate;
            CandidateValue = candidateValue;
            TooltipCandidate = null;
        }

        /// <summary>
        /// Gets or sets アドレス
        /// </summary>
        [XmlAttribute("Address")]
        public string Address { get; set; }

        /// <summary>
        /// 状態候補. 区切り文字「|」
        /// </summary>
        [XmlAttribute("Candidate")]
        public string Candidate { get; set; }

        /// <summary>
        /// 状態候補. 区切り文字「|」
        /// </summary>
        [XmlAttribute("CandidateValue")]
        public string CandidateValue { get; set; }

        [XmlAttribute("TooltipCandidate")]
        public string TooltipCandidate { get; set; }
    }
}
