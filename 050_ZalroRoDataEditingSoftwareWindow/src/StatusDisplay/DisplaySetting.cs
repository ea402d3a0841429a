using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    /// 実データ表示の全体設定を保持するクラスです。
    /// </summary>
    public class DisplaySetting
    {
        /// <summary>
        /// データ取得のタイマー間隔を取得・設定します。
        /// </summary>
        [XmlAttribute("timer_interval")]
        public int TimerInterval { get; set; }
    }
}
