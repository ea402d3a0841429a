/*
 * Checks that SplineFit passes through each input point and that its first derivative joins
 * without a jump at interior points. Three points are fitted exactly, and points on a straight
 * line give that line, with a constant slope range.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Xunit;
using ZalroRo.Common.Graph.Lib;

namespace ZalroRo.Tests.Graph
{
    public class SplineFitTests
    {
        [Fact]
        public void CurvePassesThroughEveryPointWithASmoothSlope()
        {
            var points = new List<Point> { new Point(0, 0), new Point(1, 2), new Point(2, 1), new Point(4, 3), new Point(5, 5) };
            var fit = new SplineFit(points);

            foreach (Point p in points)
            {
                Assert.Equal(p.Y, fit.SplineValue(p.X), 9);
            }
            for (int i = 1; i < points.Count - 1; i++)
            {
                double x = points[i].X;
                // The slopes just left and just right of each interior point agree to 4 places;
                // the two end points have no neighbour on one side, so they are skipped.
                Assert.Equal(fit.SplineD1Value(x - 1e-7), fit.SplineD1Value(x + 1e-7), 4);
            }
        }

        [Fact]
        public void ThreePointsAndStraightLinesAreFittedExactly()
        {
            var three = new SplineFit(new List<Point> { new Point(0, 1), new Point(2, 4), new Point(3, 0) });
            Assert.Equal(4, three.SplineValue(2), 9);
            Assert.Equal(0, three.SplineValue(3), 9);

            // Points on y = 2x + 1 give that line and its slope everywhere.
            var line = new SplineFit(new List<Point> { new Point(0, 1), new Point(1, 3), new Point(3, 7), new Point(4, 9) });
            // 2 × 2.5 + 1 = 6 at x = 2.5, which lies between the input points at 1 and 3.
            Assert.Equal(6, line.SplineValue(2.5), 9);
            Assert.Equal(2, line.SplineD1Value(0.5), 9);
            // For a line both ends of the slope range, X and Y, equal its slope 2.
            Vector range = line.SplineD1Range();
            Assert.Equal(2, range.X, 9);
            Assert.Equal(2, range.Y, 9);
        }
    }
}
