using ZalroRo.Service.IOData.OscTest;
using ZalroRo.Service.Oscilloscope;
using System.Collections.Generic;

namespace ZalroRo.Service.OscTest
{
    /// <summary>
    /// 入力オシロデータ（オシロテスト）
    /// </summary>
    public class InputOscilloData
    {
        /// <summary>
        /// 取得・設定 プロパティ
        /// </summary>
        public OscTestData OscData { get; set; }

        /// <summary>
        /// 取得・設定 計測データリスト
        /// </summary>
        public List<MeasurementData> MeasurementDataList { get; set; }

        /// <summary>
        /// 取得・設定 トリガタイミング
        /// </summary>
        public double StartTime { get; set; }
    }
}
