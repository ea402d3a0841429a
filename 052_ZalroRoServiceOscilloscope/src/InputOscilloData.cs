using ZalroRo.Service.IOData.Oscilloscope;
using System.Collections.Generic;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// csv入力オシロデータ
    /// </summary>
    public class InputOscilloData
    {
        /// <summary>
        /// 取得・設定 プロパティ
        /// </summary>
        public OscilloscopeData OscData { get; set; }

        /// <summary>
        /// 取得・設定 計測データリスト
        /// </summary>
        public List<MeasurementData> MeasurementDataList { get; set; }

        /// <summary>
        /// 取得・設定 計測データリスト 
        /// </summary>
        public List<MeasurementIOData> MeasurementIODataList { get; set; }

        /// <summary>
        /// 取得・設定 トリガタイミング
        /// </summary>
        public double StartTime { get; set; }
    }
}
