/*
 * Holds one sample row for the oscilloscope graph: a trigger flag and a fixed array of eight
 * channel values. CopyFrom overwrites the row in place from another row, so an existing instance
 * can be refilled.
 */
using System;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// チャンネルデータの行クラス
    /// </summary>
    public class GraphIOData
    {
        /// <summary>
        /// トリガー有効フラグ
        /// </summary>
        public Boolean IsTrigger { get; set; }

        public double[] ChannelDataList { get; private set; }
    
        public GraphIOData()
        {
            IsTrigger = false;
            // Every row built here has eight channel slots, and CopyFrom walks exactly this many.
            ChannelDataList = new double[8];
        }

        /// <summary>
        /// 値のコピー
        /// </summary>
        /// <param name="data">CopyChannelDataListFrom元</param>
        public void CopyFrom(GraphIOData data)
        {
            if ((ChannelDataList == null) || (data == null))
            {
                System.Diagnostics.Trace.Assert(false, "CopyChannelDataListFrom Error.");
            }

            IsTrigger = data.IsTrigger;
            // Values are copied element by element into the existing array, so the array reference
            // never changes. The count comes from this row's length, not the source's.
            for (int i = 0; i < ChannelDataList.Length; i++)
            {
                ChannelDataList[i] = data.ChannelDataList[i];
            }
        }
    }
}
