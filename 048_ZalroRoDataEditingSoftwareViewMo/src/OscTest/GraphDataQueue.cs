/*
 * Buffer of GraphData samples sized by storableMaxSize, whose InitializeData fills an existing
 * item by copying the incoming sample's values into it. When built for infinite measuring, IsFull
 * is always false; otherwise the base class decides.
 */
using ZalroRo.Service;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// 計測データのリングバッファ
    /// </summary>
    public class GraphDataQueue : RecycleQueue<GraphData>
    {
        bool isInfinityMeasuring_;
        public override bool IsFull
        {
            get
            {
                return isInfinityMeasuring_ ? false : base.IsFull;
            }
        }

        public GraphDataQueue(int storableMaxSize, bool isInfinityMeasuring) : base(storableMaxSize) 
        {
            // Fixed at construction, so the IsFull behaviour cannot change for the lifetime of the
            // queue.
            isInfinityMeasuring_ = isInfinityMeasuring;
        }

        public override void InitializeData(GraphData data, GraphData param)
        {
            data.CopyFrom(param);
        }

    }
}
