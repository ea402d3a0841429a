using Xunit;
using ZalroRo.Common.Graph.Lib;

namespace ZalroRo.Tests.Graph
{
    public class MultiDeltaDataTests
    {
        [Fact]
        public void RollingDataKeepsTheLastSampleAtZeroUntilTheTriggerFixesTheOrigin()
        {
            var list = new MultiDeltaDataList { DeltaX = 0.5, LastXisZero = true };
            list.Add(new MultiDeltaData());
            for (int i = 0; i < 4; i++)
            {
                list[0].Add(i);
            }
            Assert.Equal(-1.5, list[0].StartX, 12);
            Assert.Equal(0, list[0].EndX, 12);

            // The next sample to come is the trigger point: it lands on x = 0 and later ones go right.
            list.LastXisZero = false;
            list.SetOriginX(list[0].Count);
            list[0].Add(4);
            list[0].Add(5);
            Assert.Equal(new System.Windows.Point(0, 4), list[0][4]);
            Assert.Equal(0.5, list[0].EndX, 12);

            list.TrimOld(1.0);
            Assert.Equal(3, list[0].Count);
            Assert.Equal(3, list[0].GetMeasureData(0));
        }

        [Fact]
        public void IndexesRunAcrossSectionsAndClampAtTheEnds()
        {
            var data = new MultiDeltaData { DeltaX = 1, StartX = 10 };
            data.Add(5);
            data.Add(7);
            data.Add(1, true);
            data.Add(9);

            Assert.Equal(4, data.Count);
            Assert.Equal(new System.Windows.Point(12, 1), data[2]);
            Assert.Equal(2, data.GetIndexFromX(12.2));
            Assert.Equal(3, data.GetIndexFromX(99));
            Assert.Equal(0, data.GetIndexFromX(-5));
            Assert.Equal(9, data.GetMeasureData(10));

            double min, max;
            data.GetMinMaxValue(3, 1, out min, out max);
            Assert.Equal(1, min);
            Assert.Equal(9, max);
        }
    }
}
