using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    ///     実データ表示をするのに必要な情報を保持するクラスです。
    /// </summary>
    public class Data
    {
        /// <summary>
        ///     実値に対応する表示文言を取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }
        /// <summary>
        ///     実値に対応する表示文言が定義されているかを示す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        ///     実値に対応するデバイスの値を取得・設定します。
        /// </summary>
        [XmlAttribute("device_value")]
        public int DeviceValue { get; set; }
        /// <summary>
        ///     実値に対応するデバイスの値が定義されているかどうかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceValueSpecified { get; set; }

        /// <summary>
        ///     このインスタンスの設定内容を、指定されたインスタンスにコピーします。
        /// </summary>
        /// <param name="dst">コピー先とする Data クラスのインスタンス</param>
        public void CopyTo(Data dst)
        {
            // A caption given on dst wins over this one. The device value is inherited separately
            // below.
            if (!dst.CaptionSpecified) dst.Caption = Caption;

            // Callers match Data entries by DeviceValue, so an inherited value on an unmatched
            // entry equals this one's.
            if (!dst.DeviceValueSpecified) dst.DeviceValue = DeviceValue;
        }

        /// <summary>
        ///     このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製された Data クラスのインスタンス</returns>
        public Data Copy()
        {
            var clone = new Data();
            CopyTo(clone);

            return clone;
        }
    }
}
