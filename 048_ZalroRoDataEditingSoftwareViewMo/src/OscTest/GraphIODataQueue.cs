/*
 * Specializes a RecycleQueue for GraphIOData samples. Each new entry is filled by copying a given
 * sample into a reused instance. In infinite-measurement mode the queue never reports itself full.
 */
#region Using

using Microsoft.Practices.Prism;
using ZalroRo.Service;
#endregion

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class GraphIODataQueue : RecycleQueue<GraphIOData>
    {
        public GraphIODataQueue(int storableMaxSize, bool isInfinityMeasuring) : base(storableMaxSize)
        {
            this.isInfinityMeasuring_ = isInfinityMeasuring;
        }

        public override bool IsFull
        {
            get
            {
                // With infinite measuring on, IsFull is false whatever the base capacity says.
                return !isInfinityMeasuring_ && base.IsFull;
            }
        }

        /// <summary>
        /// initialize
        /// </summary>
        public override void InitializeData(GraphIOData data, GraphIOData param)
        {
            data.CopyFrom(param);
        }

        #region Private

        private bool isInfinityMeasuring_;

        #endregion
    }
}
