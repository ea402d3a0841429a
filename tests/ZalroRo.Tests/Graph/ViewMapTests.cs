/*
 * Checks ViewMap's mapping between graph coordinates and a 200 by 100 view with Y pointing upward,
 * and its fallback when every size is zero.
 */
using System.Windows;
using Xunit;
using ZalroRo.Common.Graph.Lib;

namespace ZalroRo.Tests.Graph
{
    public class ViewMapTests
    {
        [Fact]
        public void GraphRangeMapsOntoTheViewWithYUpward()
        {
            // The graph spans X from 10 across 20 and Y from -1 across 2. So (10, -1) lands at the
            // bottom-left (0, 100), and (30, 1) at the top-right (200, 0).
            var map = new ViewMap(200, 100, 10, 20, -1, 2);

            AssertPoint(0, 100, map.DivicePoint(new Point(10, -1)));
            AssertPoint(200, 0, map.DivicePoint(new Point(30, 1)));
            AssertPoint(20, 0, map.GraphPoint(new Point(100, 50)));
            // 20 graph units across 200 pixels gives 0.1 per pixel.
            Assert.Equal(0.1, map.DeltaDotX, 12);
        }

        [Fact]
        public void ZeroSizesFallBackSoTheMatrixStaysInvertible()
        {
            var map = new ViewMap(0, 0, 0, 0, 0, 0);

            Point device = map.DivicePoint(new Point(1, 1));
            // The expected point comes from the fallback sizes, since every input is zero. The
            // round trip back to (1, 1) shows the matrix can still be inverted.
            AssertPoint(200, 150, device);
            AssertPoint(1, 1, map.GraphPoint(device));
        }

        private static void AssertPoint(double x, double y, Point actual)
        {
            Assert.Equal(x, actual.X, 9);
            Assert.Equal(y, actual.Y, 9);
        }
    }
}
