using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest
{
    /// <summary>
    /// チャンネルに関する情報を保持するクラス。
    /// </summary>
    public class Channels
    {
        /// <summary>
        /// 初期表示チャンネルの番号を取得・設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 個々のチャンネルに関する情報を保持する List を取得・設定します。
        /// </summary>
        [XmlElement("channel")]
        public List<Channel> ValueList { get; set; }

        /// <summary>
        /// スケールの情報を保持した List を取得・設定します。
        /// </summary>
        [XmlElement("scales")]
        public Scales ScaleList { get; set; }

        /// <summary>
        /// オフセットの情報を保持した List を取得・設定します。
        /// </summary>
        [XmlElement("offsets")]
        public Offsets OffsetList { get; set; }

        /// <summary>
        /// 設定ファイルのデフォルト値を設定します。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            // When this callback runs it makes channel 0 the initial channel unless init_no is
            // read afterwards.
            InitNo = 0;
        }
    }
}
