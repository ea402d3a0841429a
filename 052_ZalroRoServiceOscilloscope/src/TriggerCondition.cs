namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロトリガ条件
    /// </summary>
    public class TriggerCondition
    {
        /// <summary>
        ///　取得・設定 トリガ設定
        /// </summary>
        public bool IsValid
        {
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 True：ディレイ有り, False：ディレイ無し
        /// </summary>
        public bool IsTimingOn
        {
            // Separate from IsValid; this flag only tells whether DelayTime applies.
            get;
            set;
        }

        /// <summary>        
        /// 取得・設定 ディレイタイム(単位：msec)
        /// </summary>
        public double DelayTime
        {
            // Converted to a sample count by MeasurementCondition.CalculateTriggerDelayDataSize
            // using DataResolution.
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 トリガ対象CHインデックス。-1の時は超音波指定
        /// </summary>
        public int TargetChIndex
        {
            // -1 is a special target rather than a channel index, so check for it before indexing
            // channel lists.
            get;
            set;
        }
    }
}
