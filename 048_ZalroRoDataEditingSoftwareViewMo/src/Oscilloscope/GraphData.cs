/*
 * One sample for the waveform view: a trigger flag and four scaled channel values. CopyFrom
 * refills an instance in place, so a reused sample needs no new array.
 */
using System.Diagnostics;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Mvvm.ViewModel;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    public class GraphData {
        /// <summary>
        /// True=トリガあり
        /// </summary>
        public bool IsTrigger { get; set; }
        
        /// <summary>
        /// チャンネルそれぞれの値
        /// デバイス値ではなく波形表示のためにスケールなどを適用した値
        /// </summary>
        public double[] ChannelDataList { get; private set; }

        public GraphData()
        {
            IsTrigger = false;
            ChannelDataList = new double[4];
        }

        public void CopyFrom(GraphData data)
        {
            if ((ChannelDataList == null) || (data == null)) {
                Trace.Assert(false, "CopyChannelDataListFrom Error.");
            }

            IsTrigger = data.IsTrigger;

            // The loop runs over this instance's array length (four), so data.ChannelDataList must
            // have at least that many entries.
            for (int i = 0; i < ChannelDataList.Length; ++i) {
                ChannelDataList[i] = data.ChannelDataList[i];
            }
        }
    }
}
