/*
 * A RecycleQueue of GraphData samples whose slots are refilled by copying, and which never reports
 * full while measuring without limit.
 */
using ZalroRo.Service;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// グラフデータキュー
    /// </summary>
    public class GraphDataQueue : RecycleQueue<GraphData>
    {
        private bool isInfinityMeasuring_;
        public GraphDataQueue(int storableMaxSize, bool isInfinityMeasuring)
            : base(storableMaxSize)
        {
            this.isInfinityMeasuring_ = isInfinityMeasuring;
        }

        /// <summary>
        /// Storableが満杯か
        /// </summary>
        public override bool IsFull {
            get {
                // With isInfinityMeasuring true this is always false, whatever storable size was
                // given.
                return isInfinityMeasuring_ ? false : base.IsFull;
            }
        }

        public override void InitializeData(GraphData data, GraphData param)
        {
            // Overwrites the recycled data in place with the values from param.
            data.CopyFrom(param);
        }
    }
}
