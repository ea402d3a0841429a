/*
 * Holds one measured sample: a trigger flag and one value for each of four channels. CopyFrom
 * overwrites this instance's existing array instead of replacing it, which lets GraphDataQueue
 * fill an existing item from an incoming one.
 */
using System.Diagnostics;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// グラフデータクラス
    /// </summary>
    public class GraphData
    {
        public bool IsTrigger { get; set; }

        public double[] ChannelDataList { get; private set; }

        public GraphData()
        {
            IsTrigger = false;
            // Fixed at four entries; CopyFrom reads that many values from the source.
            ChannelDataList = new double[4];
        }

        public void CopyFrom(GraphData data)
        {
            if (ChannelDataList == null || data == null)
            {
                // Trace.Assert(false) reports the failure through the Trace listeners when either
                // side is null.
                Trace.Assert(false, "CopyChannelDataListFrom Error.");
            }

            IsTrigger = data.IsTrigger;

            for (int i = 0; i < ChannelDataList.Length; i++)
            {
                ChannelDataList[i] = data.ChannelDataList[i];
            }
        }
    }
}
