/*
 * Holds a series of 2-D points kept in ascending X order, optionally with one flag per point, and
 * draws them as a polyline through a GraphPainter. Add inserts each point at its X position and
 * makes the same insert in the flag list when that list exists. Draw asks GetPoints for the part
 * inside the ViewMap's X range, converted to device coordinates. Index lookup, the X-range queries
 * and removal all depend on that X ordering and on both lists staying the same length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ZalroRo.Common.Graph.Lib
{
    public class PointsGraph : IGraphSource, IPolyLineData
    {
        private List<System.Windows.Point> pointList;

        /// <summary>
        /// One flag per point at the same index as pointList; it is null after the list
        /// constructor, and then Add ignores its isLine argument.
        /// </summary>
        private List<bool> isLineList;
        private GraphAttribute attribute;

        public PointsGraph()
        {
            pointList = new List<System.Windows.Point>();
            isLineList = new List<bool>();
            attribute = new GraphAttribute();
        }

        /// <summary>
        /// Copies the given points as they are, without sorting them, while Add and GetIndexFromX
        /// expect ascending X.
        /// </summary>
        public PointsGraph(List<System.Windows.Point> pointList)
        {
            this.pointList = new List<Point>();
            this.pointList.AddRange(pointList);
            this.isLineList = null;
            this.attribute = new GraphAttribute();
        }

        public void Clean()
        {
            pointList.Clear();
            if (isLineList != null)
                isLineList.Clear();
        }

        public void Draw(GraphPainter graphPainter)
        {
            if (!attribute.Visible)
                return;

            // Set before PolyLine so the line is drawn with this graph's attribute.
            graphPainter.GraphAttribute = attribute;

            // Thinning is used for every target except WPF (used for printing), which gets every visible
            // point.
            bool thinOut = false;

            if ((graphPainter.TargetType == GraphPainter.TargetTypes.TypeWpf))
            {
                thinOut = false;
            }
            else
            {
                thinOut = true;
            }

            // The third argument is the one that drops any device point closer than 2 units to the
            // previous kept point.
            var pointList = GetPoints(graphPainter.ViewMap, false, thinOut);
            graphPainter.PolyLine(pointList);
        }

        // --- access method

        public GraphAttribute Attribute
        {
            get { return attribute; }
        }

        public double StartX
        {
            get
            {
                if (pointList.Count <= 0)
                    return 0;

                return pointList[0].X;
            }
        }

        /// <summary>
        /// Returns the live list, so edits made through it skip Add's ordering and leave the flag
        /// list unchanged.
        /// </summary>
        public List<Point> PointList
        {
            get { return pointList; }
        }

        public List<bool> IsLineList
        {
            get { return isLineList; }
        }

        public int Count
        {
            get { return pointList.Count; }
        }

        public double EndX
        {
            get
            {
                if (pointList.Count <= 0)
                    return 0;

                return pointList[pointList.Count - 1].X;
            }
        }

        public void SetAttribute(GraphAttribute attribute)
        {
            this.attribute = new GraphAttribute(attribute);
        }

        /// <summary>
        /// A point at or beyond the last X is appended; any other point is inserted before the
        /// first point with a larger X.
        /// </summary>
        public void Add(System.Windows.Point point, bool isLine)
        {
            if (isLineList == null)
            {
                if (pointList.Count <= 0)
                {
                    pointList.Add(point);
                }
                else
                {
                    if (point.X >= EndX)
                    {
                        pointList.Add(point);
                    }
                    else
                    {
                        // Only a strictly larger X stops the scan, so an equal X lands after the
                        // existing ones: adding X=10 to 0,10,20 inserts at index 2.
                        for (int i = 0; i < pointList.Count; i++)
                        {
                            if (point.X < pointList[i].X)
                            {
                                pointList.Insert(i, point);
                                return;
                            }
                        }
                    }
                }
            }
            else
            {

                if (pointList.Count <= 0)
                {
                    pointList.Add(point);
                    isLineList.Add(isLine);
                }
                else
                {
                    if (point.X >= EndX)
                    {
                        pointList.Add(point);
                        isLineList.Add(isLine);
                    }
                    else
                    {
                        for (int i = 0; i < pointList.Count; i++)
                        {
                            if (point.X < pointList[i].X)
                            {
                                pointList.Insert(i, point);
                                isLineList.Insert(i, isLine);
                                return;
                            }
                        }
                    }
                }
            }
        }

        public void Add(System.Windows.Point point)
        {
            Add(point, false);
        }

        /// <summary>
        /// Out-of-range indexes are clamped, so with 4 points -3 reads index 0 and 10 reads index
        /// 3; an empty list clamps to -1, which the list rejects with an exception.
        /// </summary>
        public System.Windows.Point this[int index]
        {
            get
            {
                if (index < 0)
                {
                    index = 0;
                }
                if (index >= pointList.Count)
                {
                    index = pointList.Count - 1;
                }
                return pointList[index];
            }
        }

        /// <summary>
        /// Returns the index of the point nearest in X, with ties going to the later point. With X
        /// values 0,10,20, x=5 gives 1 and x=4 gives 0, and any x past the end gives the last
        /// index. An empty list throws on the first access.
        /// </summary>
        public int GetIndexFromX(double x)
        {
            if (x <= pointList[0].X)
            {
                return 0;
            }

            int i = 1;

            for (; i < pointList.Count; i++)
            {
                if (x < pointList[i].X)
                {
                    if (x - pointList[i - 1].X >= pointList[i].X - x)
                        return i;
                    else
                        return i - 1;
                }
            }

            return i - 1;
        }

        /// <summary>
        /// Scales and offsets X and Y using only M11, M22 and the offsets of the graph-to-device
        /// matrix.
        /// </summary>
        public List<Point> GetPoints(ViewMap viewMap, bool thinOut, bool infanticide = false)
        {
            var pointList = new List<System.Windows.Point>();
            Matrix matrix = viewMap.GraphToDiviceMatrix;
            int i = 0;
            for (i = 0; i < this.pointList.Count; i++)
            {
                if (this.pointList[i].X > viewMap.StartX)
                    break;
            }
            // Stepping back one point keeps the segment that enters the view from the left. With X
            // values 0,10,20,30 and a view from 12 to 25, the result is 10, 20 and 30.
            i = i - 1;
            if (i < 0)
                i = 0;
            for (; i < this.pointList.Count; i++)
            {
                double xp = matrix.M11 * this.pointList[i].X + matrix.OffsetX;
                double yp = matrix.M22 * this.pointList[i].Y + matrix.OffsetY;
                var p = new Point(xp, yp);

                // When thinning, a point less than 2 device units from the last kept point is
                // skipped.
                if (infanticide && pointList.Count != 0 && Math.Abs(Math.Sqrt((pointList[pointList.Count - 1].X - p.X) * (pointList[pointList.Count - 1].X - p.X) + (pointList[pointList.Count - 1].Y - p.Y) * (pointList[pointList.Count - 1].Y - p.Y))) < 2)
                    continue;
                pointList.Add(new Point(xp, yp));

                // Stops after the first point at or past EndX so that the segment leaving the view
                // on the right is still drawn.
                if (this.pointList[i].X >= viewMap.EndX)
                    break;
            }
            return pointList;
        }

        public List<Point> GetAllPoints(ViewMap viewMap, bool thinOut)
        {
            return viewMap.DivicePointList(pointList);
        }

        /// <summary>
        /// Removes the matching flag too, so both lists stay aligned by index.
        /// </summary>
        public void RemoveAt(int index)
        {
            pointList.RemoveAt(index);
            if (isLineList != null)
                isLineList.RemoveAt(index);
        }
    }
}
