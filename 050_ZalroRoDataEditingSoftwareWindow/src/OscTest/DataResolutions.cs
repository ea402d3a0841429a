using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest
{
    /// <summary>
    /// データ分解能の情報を保持するクラス。
    /// </summary>
    public class DataResolutions
    {
        /// <summary>
        /// 分解能の初期値となる番号を取得・設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 計測器のデフォルトのサンプリング周波数を取得・設定します。
        /// これは digi-con からデータ取得する式で使用されます。
        /// </summary>
        [XmlAttribute("init_osc_frequency")]
        public int InitOscFrequency { get; set; }

        /// <summary>
        /// データ分解能の値を保持する List を取得・設定します。
        /// </summary>
        [XmlElement("data_resolution")]
        public List<DataResolution> ValueList { get; set; }

        /// <summary>
        /// 設定ファイルのデフォルト値を設定します。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            // When this callback runs it makes resolution number 0 the initial one unless init_no
            // is given in the file.
            InitNo = 0;
        }
    }
}
