/*
 * Describes a support flag as a device address, a data size and a bit position, each with a
 * Specified flag that XmlSerializer sets when the attribute is present. The data size is kept as a
 * byte and exposed as DeviceValueTypes by a cast. CopyTo fills the target's unspecified fields
 * from this instance and Copy clones it; Group merges it only into an existing flag, while Item
 * also clones it when the target has none.
 */
using System.Xml.Serialization;

using ZalroRo.DeviceValue;

namespace ZalroRo.DataEditingSoftware.WindowSettings
{
    /// <summary>
    /// サポートフラグの情報を保持するクラスです。
    /// </summary>
    public class SupportFlag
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
        /// 監視サイズを、実際の値の形で保持します。
        /// </summary>
        public DeviceValueTypes DeviceDataSize { get { return (DeviceValueTypes)this.DeviceDataSizeValue; } }
        /// <summary>
        /// データサイズの設定値を取得・設定します。
        /// </summary>
        [XmlAttribute("device_size")]
        public byte DeviceDataSizeValue { get; set; }
        /// <summary>
        /// デバイスデータサイズが定義されているかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceDataSizeValueSpecified { get; set; }

        /// <summary>
        /// ビット位置を取得・設定します。
        /// </summary>
        [XmlAttribute("bit")]
        public byte Bit { get; set; }
        /// <summary>
        /// ビット位置が指定されているかどうかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool BitSpecified { get; set; }

        /// <summary>
        /// 指定された制御設定にこのインスタンスの設定内容をコピーします。
        /// </summary>
        /// <param name="supportFlag">コピー先とする SupportFlag クラスのインスタンス</param>
        public void CopyTo(SupportFlag supportFlag)
        {
            // dst's own address, size and bit are kept; only missing ones come from here, and
            // dst's flags are left false, so a later merge from another source would replace them.
            if (!supportFlag.DeviceAddressSpecified)
            {
                supportFlag.DeviceAddress = this.DeviceAddress;
            }

            if (!supportFlag.DeviceDataSizeValueSpecified)
            {
                supportFlag.DeviceDataSizeValue = this.DeviceDataSizeValue;
            }

            if (!supportFlag.BitSpecified)
            {
                supportFlag.Bit = this.Bit;
            }
        }

        /// <summary>
        /// このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製された SupportFlag クラスのインスタンス</returns>
        public SupportFlag Copy()
        {
            SupportFlag flag = new SupportFlag();
            this.CopyTo(flag);

            return flag;
        }
    }
}
