/*
 * Points to where a value is read from: a device address or parameter number, a start and end
 * position within the read data, and a suffix. Every attribute has a Specified flag that
 * XmlSerializer sets when it appears, and CopyTo fills the destination's unspecified attributes
 * from this instance. Precision and Unit both hold one and merge it with this CopyTo, or clone it
 * with Copy.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    /// 値を参照で決める場合の情報を保持するクラスです。
    /// </summary>
    public class Reference
    {
        /// <summary>
        /// 監視アドレスを文字列の形で取得・設定します。
        /// </summary>
        [XmlAttribute("device_address")]
        public string DeviceAddress { get; set; }
        /// <summary>
        /// 監視アドレスが定義されているかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceAddressSpecified { get; set; }

        /// <summary>
        /// 参照するパラメーター番号を文字列の形で取得・設定します。
        /// </summary>
        [XmlAttribute("parameter_no")]
        public string ParameterNo { get; set; }
        /// <summary>
        /// 参照するパラメーター番号が定義されているかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool ParameterNoSpecified { get; set; }

        /// <summary>
        /// 監視アドレスで読み出したデータ中で、値の表示精度を表す値がある開始桁数。
        /// </summary>
        [XmlAttribute("start_pos")]
        public int StartPos { get; set; }
        /// <summary>
        /// 開始桁数が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool StartPosSpecified { get; set; }

        /// <summary>
        /// 監視アドレスで読み出したデータ中で、値の表示精度を表す値がある終了桁数。
        /// </summary>
        [XmlAttribute("end_pos")]
        public int EndPos { get; set; }
        /// <summary>
        /// 終了桁数が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool EndPosSpecified { get; set; }

        /// <summary>
        /// 値の表示精度に追加する接尾辞を取得・設定します。
        /// </summary>
        [XmlAttribute("suffix")]
        public string Suffix { get; set; }
        /// <summary>
        /// 値の表示精度に追加する接尾辞が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool SuffixSpecified { get; set; }

        /// <summary>
        /// The empty default means a reference without a suffix attribute yields an empty string
        /// rather than null, though CopyTo can still overwrite it with the source's value because
        /// SuffixSpecified stays false.
        /// </summary>
        public Reference()
        {
            this.Suffix = string.Empty;
        }

        /// <summary>
        /// このインスタンスの設定内容を、指定されたインスタンスにコピーします。
        /// </summary>
        /// <param name="dst">コピー先とする Reference クラスのインスタンス</param>
        public void CopyTo(Reference dst)
        {
            // Each of the five attributes is checked separately, so dst may keep its own device
            // address while taking StartPos and EndPos from here.
            if (!dst.DeviceAddressSpecified)
            {
                dst.DeviceAddress = this.DeviceAddress;
            }

            if (!dst.ParameterNoSpecified)
            {
                dst.ParameterNo = this.ParameterNo;
            }

            if (!dst.StartPosSpecified)
            {
                dst.StartPos = this.StartPos;
            }

            if (!dst.EndPosSpecified)
            {
                dst.EndPos = this.EndPos;
            }

            if (!dst.SuffixSpecified)
            {
                dst.Suffix = this.Suffix;
            }
        }

        /// <summary>
        /// このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製された Reference クラスのインスタンス</returns>
        public Reference Copy()
        {
            // The constructor's empty suffix is overwritten here, since the fresh instance has
            // SuffixSpecified false.
            var clone = new Reference();
            this.CopyTo(clone);

            return clone;
        }
    }
}
