using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest
{
    /// <summary>
    /// チャンネルの情報を保持するクラス。
    /// </summary>
    public class Channel
    {
        /// <summary>
        /// チャンネルの番号を取得・設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        /// <summary>
        /// チャンネルの表示文言を取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// チャンネルを使用するかどうかを表す値を取得・設定します。
        /// true の場合、データ取得を行い、波形表示や測定・記録の対象となります。
        /// </summary>
        [XmlAttribute("is_valid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// チャンネルの波形表示に関する情報を取得・設定します。
        /// </summary>
        [XmlElement("graph")]
        public Graph Graph { get; set; }

        /// <summary>
        /// 測定対象の情報を取得・設定します。
        /// </summary>
        [XmlElement("measuring_targets")]
        public MeasuringTargets MeasuringTargetList { get; set; }

        /// <summary>
        /// 設定ファイルのデフォルト値を設定します。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            // Marked as a deserialization callback. When it runs it makes a channel valid by
            // default, so any is_valid attribute read afterwards decides the final value.
            IsValid = true;
        }
    }
}
