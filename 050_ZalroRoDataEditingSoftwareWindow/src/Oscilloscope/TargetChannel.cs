/*
 * Maps the trigger's list of watched channels, each with a number and a caption, where init_no
 * names the channel selected at startup.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 監視対象チャンネルを定義するクラスです。
    /// </summary>
    public class TargetChannel
    {
        /// <summary>
        /// 固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        /// <summary>
        /// 表示するcaptionを取得、または設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }
    }

    /// <summary>
    /// 監視対象チャンネル設定クラスを定義するクラスです。
    /// </summary>
    public class TargetChannels
    {
        /// <summary>
        /// 起動時の監視対象チャンネルの固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 監視対象チャンネル設定の一覧を取得、または設定します。
        /// </summary>
        [XmlElement("target_channel")]
        public List<TargetChannel> ValueList { get; set; }

        /// <summary>
        /// With a serializer that honors OnDeserializing, InitNo is reset to 0 before the XML
        /// members are applied, so an absent init_no leaves it at 0.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            this.InitNo = 0;
        }
    }
}
