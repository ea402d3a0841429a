/*
 * Extends the base channel condition with a settable signed 16-bit trigger threshold for each
 * channel.
 */
using ZalroRo.DeviceCommunication;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// チャンネル別のオシロ計測条件を含むクラス
    /// </summary>
    public class ChannelMeasurmentCondition : OscilloChannelCondition
    {
        /// <summary>
        /// 取得・設定 チャンネル別のオシロ計測条件に対するトリガ閾値
        /// </summary>
        public short TriggerThreshold
        {
            get;
            set;
        }
    }
}
