/*
 * Holds one unit choice: a caption and the device value that selects it, each with a Specified
 * flag set by XmlSerializer. Unit matches options by DeviceValue and uses CopyTo to fill the
 * caption or value a matching option left out, and Copy to clone options into an empty target.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    /// 単位の候補を保持するクラスです。
    /// </summary>
    public class Option
    {
        /// <summary>
        /// 表示する文言を取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }
        /// <summary>
        /// 表示する文言が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        /// 表示する文言に対応するデバイスの値を取得・設定します。
        /// </summary>
        [XmlAttribute("device_value")]
        public int DeviceValue { get; set; }
        /// <summary>
        /// 表示する文言に対応するデバイスの値が定義されているかどうかを示す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceValueSpecified { get; set; }

        /// <summary>
        /// このインスタンスの設定内容を、指定されたインスタンスにコピーします。
        /// </summary>
        /// <param name="dst">コピー先とする Option クラスのインスタンス</param>
        public void CopyTo(Option dst)
        {
            // A caption given in dst's own XML is kept; otherwise this option's caption, which may
            // be null, is used.
            if (!dst.CaptionSpecified)
            {
                dst.Caption = this.Caption;
            }

            if (!dst.DeviceValueSpecified)
            {
                dst.DeviceValue = this.DeviceValue;
            }
        }

        /// <summary>
        /// このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製された Option クラスのインスタンス</returns>
        public Option Copy()
        {
            var clone = new Option();
            this.CopyTo(clone);

            return clone;
        }
    }
}
