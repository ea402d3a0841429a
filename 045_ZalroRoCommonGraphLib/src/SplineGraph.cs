/*
 * Draws one curve from a SplineFit, chosen by degree. Degree 0 draws the value and degree 1 the
 * first derivative, both sampled across the view and drawn as a polyline. Degree 2 draws the
 * second-derivative points through a PointsGraph, and degree 3 draws a step plot of the third
 * derivative. SetGraph must be called before Draw, because it precomputes the degree 2 and 3
 * points and scales them by yRatio.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ZalroRo.Common.Graph.Lib
{
    public class SplineGraph : IGraphSource
    {
        #region メンバー変数

        /// <summary>
        /// Null until SetGraph is called.
        /// </summary>
        private SplineFit splineFit;
        /// <summary>
        /// 0 = value, 1 = first derivative, 2 = second derivative, 3 = third derivative. Any other
        /// number draws the value.
        /// </summary>
        private int degree;
        private GraphAttribute attribute;
        /// <summary>
        /// Derivative points already scaled by yRatio; kept only for degrees 2 and 3.
        /// </summary>
        List<Point> pointList;
        /// <summary>
        /// Created only for degree 2.
        /// </summary>
        PointsGraph pointGraph;

        #endregion 

        #region プロパティ

        /// <summary>
        /// Vertical factor applied to derivative curves (degrees 1 to 3), not to the value curve.
        /// </summary>
        public double yRatio { get; set; }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SplineGraph()
        {
            splineFit = null;
            degree = 0;
            attribute = new GraphAttribute();
        }

        /// <summary>
        /// スプラインジオメトリーをセットする
        /// </summary>
        /// <param name="splineFit">スプラインジオメトリー</param>
        public void SetGraph(SplineFit splineFit, int degree, double yRatio = 1.0)
        {
            this.splineFit = splineFit;
            this.degree = degree;
            // Clearing both fields first keeps points from an earlier degree from being reused.
            this.pointList = null;
            this.pointGraph = null;
            this.yRatio = yRatio;

            switch (degree)
            {
                case 2:
                    this.pointList = splineFit.SplineD2Points();
                    for (int i = 0; i < this.pointList.Count; i++)
                    {
                        // Point is a struct, so each scaled element is written back as a new
                        // value.
                        this.pointList[i] = new Point(this.pointList[i].X, this.pointList[i].Y * this.yRatio);
                    }
                    pointGraph = new PointsGraph(pointList);
                    break;
                case 3:
                    this.pointList = splineFit.SplineD3Points();
                    for (int i = 0; i < this.pointList.Count; i++)
                    {
                        this.pointList[i] = new Point(this.pointList[i].X, this.pointList[i].Y * this.yRatio);
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion 

        #region IGraphSourceインターフェースメソッド

        /// <summary>
        /// グラフを描画する
        /// </summary>
        /// <param name="graphPainter">グラフ描画クラス</param>
        public void Draw(GraphPainter graphPainter)
        {
            if (!attribute.Visible)
            {
                return;
            }
            switch (degree)
            {
                case 2:
                    pointGraph.SetAttribute(Attribute);
                    pointGraph.Draw(graphPainter);
                    break;
                case 3:
                    graphPainter.GraphAttribute = attribute;
                    // The step points are converted to device coordinates here, at draw time, so
                    // they follow the current view.
                    List<Point> retList = GetPointsD3(graphPainter.ViewMap);
                    graphPainter.Lines(retList);
                    break;
                default:
                    graphPainter.GraphAttribute = attribute;
                    List<Point> pList = GetPoints(graphPainter.ViewMap);
                    graphPainter.PolyLine(pList);
                    break;
            }
        }

        public GraphAttribute Attribute
        {
            get { return attribute; }
        }

        #endregion 

        #region プライベートメソッド

        /// <summary>
        /// Builds device-space point pairs for the third-derivative step plot. Each step is a
        /// horizontal pair from its knot to the next knot, at the step's value. From the second
        /// step on, a vertical pair first joins the previous step's end to the new height.
        /// </summary>
        private List<Point> GetPointsD3(ViewMap viewMap)
        {
            List<Point> retList = new List<Point>();
            Matrix m = viewMap.GraphToDiviceMatrix;
            int i;
            // Finds the first step starting after StartX, then steps back one so the step already
            // under StartX is drawn.
            for (i = 0; i < pointList.Count - 1; i++)
            {
                if (pointList[i].X > viewMap.StartX)
                {
                    break;
                }
            }
            i--;
            if (i < 0)
            {
                i = 0;
            }
            double xp = 0.0;
            double yp = 0.0;
            int n = 0;
            for (; i < pointList.Count - 1; i++)
            {
                if (pointList[i].X > viewMap.EndX)
                {
                    break;
                }
                // Only scale and offset of the matrix are used, since the graph-to-device map is
                // axis-aligned here.
                double x = m.M11 * pointList[i].X + m.OffsetX;
                double x2 = m.M11 * pointList[i + 1].X + m.OffsetX;
                double y = m.M22 * pointList[i].Y + m.OffsetY;
                // The previous step's end x equals this step's start x, so the joining pair is
                // vertical.
                if (n == 1)
                {
                    retList.Add(new Point(xp, yp));
                    retList.Add(new Point(x, y));
                }
                retList.Add(new Point(x, y));
                retList.Add(new Point(x2, y));
                xp = x2;
                yp = y;
                n = 1;
            }
            return retList;
        }

        /// <summary>
        /// Samples the value or the first derivative along the view and maps each sample to device
        /// space.
        /// </summary>
        private List<Point> GetPoints(ViewMap viewMap)
        {
            List<Point> retList = new List<Point>();
            Matrix m = viewMap.GraphToDiviceMatrix;
            // Roughly one sample per 3 units of view width. For example, width 300 and span 10
            // give dx = 0.1.
            int num = (int)(viewMap.Width / 3.0);
            double x;
            double dx = viewMap.SpanX / num;
            double y;
            double d1;
            switch (degree)
            {
                case 1:
                    x = viewMap.StartX;
                    // Looping to EndX + dx lets the last sample reach or pass EndX, so the curve
                    // meets the right edge.
                    for (; x < viewMap.EndX + dx; x += dx)
                    {
                        d1 = splineFit.SplineD1Value(x);
                        // Only the derivative is scaled by yRatio; the value curve below is not.
                        d1 = d1 * yRatio;
                        retList.Add(new Point(m.M11 * x + m.OffsetX, m.M22 * d1 + m.OffsetY));
                    }
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 0:
                default:
                    x = viewMap.StartX;
                    for (; x < viewMap.EndX + dx; x += dx)
                    {
                        y = splineFit.SplineValue(x);
                        retList.Add(new Point(m.M11 * x + m.OffsetX, m.M22 * y + m.OffsetY));
                    }
                    break;
            }
            return retList;
        }

        #endregion 
    }
}
