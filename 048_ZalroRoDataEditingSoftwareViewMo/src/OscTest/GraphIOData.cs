/*
 * Holds one input sample, a trigger flag plus eight channel values; CopyFrom overwrites an
 * existing instance in place so that it can be reused.
 */
#region Using

using System.Diagnostics;
#endregion

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class GraphIOData
    {
        public bool IsTrigger { get; set; }

        public double[] ChannelDataList { get; private set; }

        public GraphIOData()
        {
            this.IsTrigger = false;
            this.ChannelDataList = new double[8];
        }

        public void CopyFrom(GraphIOData data)
        {
            if (this.ChannelDataList == null || data == null)
            {
                Trace.Assert(false, "CopyChannelDataListFrom Error.");
            }

            this.IsTrigger = data.IsTrigger;

            // The loop runs over this array's length, so the source array must hold at least as
            // many values.
            for (int i = 0; i < ChannelDataList.Length; i++)
            {
                ChannelDataList[i] = data.ChannelDataList[i];
            }
        }

    }
}
