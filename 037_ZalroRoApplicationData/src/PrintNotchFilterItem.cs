namespace ZalroRo.Application.Data
{
    /// <summary>
    /// ノッチフィルタ印字情報
    /// </summary>
    public class PrintNotchFilterItem
    {
        /// <summary>
        /// パラメータ名称プロパティ
        /// </summary>
        public string ParameterNo { get; set; }

        /// <summary>
        /// 中心周波数プロパティ
        /// </summary>
        public string CentralFrequency { get; set; }

        /// <summary>
        /// 帯域幅比プロパティ
        /// </summary>
        public string BandwidthRatio { get; set; }

        /// <summary>
        /// 深さプロパティ
        /// </summary>
        public string Depth { get; set; }
    }
}
