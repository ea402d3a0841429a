/*
 * Holds the selectable measurement times and the number of the initial one. Unlike the other lists
 * here, it has no Specified flag and no merge method.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 測定時間情報を保持
    /// </summary>
    public class MeasuringTimes {
        /// <summary>
        /// 初期値の測定時間のNoを取得・設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 測定時間のリストを取得・設定します。
        /// </summary>
        [XmlElement("measurement_time")]
        public List<MeasuringTime> ValueList { get; set; }

        /// <summary>
        /// デシリアルライズする前の処理
        /// </summary>
        /// <param name="context">ストリーミングコンテキスト</param>
        /// <remarks>このメソッドは、共通モジュールから呼ばれる。</remarks>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context) {
            // Sets InitNo to 0 before filling, so a missing init_no attribute yields 0.
            this.InitNo = 0;
        }
    }

}
