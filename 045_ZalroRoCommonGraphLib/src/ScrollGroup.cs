/*
 * Holds an x scale, a y scale and an ordered list of graph sources, and draws the sources in list
 * order. Draw copies the target type and canvas from the DrawCondition into one reused
 * GraphPainter and gives it a ViewMap built from the current scales. While each source is drawn,
 * its color alpha is lowered to 175, and afterwards it is set to 255. With InfanticideSymbol on
 * and a WPF target, each visible Symbol after the first is drawn against the last symbol location
 * kept. The other members add, look up and remove sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ZalroRo.Common.Graph.Lib
{
    /// <summary>
    /// スクロールするグラフ領域
    /// </summary>
    public class ScrollGroup
    {
        // x軸
        private Scale xScale;
        // y軸
        private Scale yScale;
        // 描画対象
        private List<IGraphSource> graphSorceList;

        /// <summary>
        /// Reused by every Draw call; its target type, canvas and view map are overwritten before
        /// any source is drawn, so the nulls given here are never used for drawing.
        /// </summary>
        private GraphPainter graphPainter;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="xScale">x軸</param>
        /// <param name="yScale">y軸</param>
        public ScrollGroup(Scale xScale, Scale yScale)
        {
            this.xScale = xScale;
            this.yScale = yScale;
            this.graphSorceList = new List<IGraphSource>();

            this.graphPainter = new GraphPainter(null, null);

            // Off by default, so Draw uses the plain Draw(graphPainter) call for every source
            // until this is set.
            this.InfanticideSymbol = false;
        }

        /// <summary>
        /// X軸
        /// </summary>
        public Scale XScale
        {
            get
            {
                return xScale;
            }
        }

        /// <summary>
        /// Y軸
        /// </summary>
        public Scale YScale
        {
            get
            {
                return yScale;
            }
        }

        /// <summary>
        /// 現在のX軸・Y軸から作成した表示座標変換
        /// </summary>
        public ViewMap MyViewMap
        {
            get
            {
                // A new ViewMap is built on every read, so it reflects the scales as they are now,
                // including widths set by SetRectangle.
                return new ViewMap(this.xScale, this.yScale);
            }
        }

        /// <summary>
        /// 間引き描画を行うかどうか
        /// </summary>
        public bool InfanticideSymbol
        {
            get;

            set;
        }

        /// <summary>
        /// 描画する
        /// </summary>
        /// <param name="drawCondition">描画条件</param>
        public void Draw(DrawCondition drawCondition)
        {
            this.graphPainter.TargetType = drawCondition.TargetType;
            this.graphPainter.Canvas = drawCondition.Canvas;

            this.graphPainter.ViewMap = this.MyViewMap;

            // flg records whether a visible symbol has been drawn yet in this call, and befPoint
            // holds the last accepted symbol location; both persist across the loop, so a
            // non-symbol source between two symbols does not reset the comparison.
            bool flg = false;
            Point befPoint = new Point(0, 0);

            for (int i = 0; i < graphSorceList.Count; i++)
            {
                // Cleared before each source so no attribute set while drawing the previous source
                // is carried into this one.
                this.graphPainter.GraphAttribute = null;

                Color color = graphSorceList[i].Attribute.Color;
                Color changeColor = color;
                // Color is a struct, so changeColor is a copy; it must be written back through
                // Attribute.Color for the semi-transparent alpha to take effect.
                changeColor.A = 175;
                graphSorceList[i].Attribute.Color = changeColor;

                if (this.InfanticideSymbol)
                {
                    if (this.graphPainter.TargetType == GraphPainter.TargetTypes.TypeWpf)
                    {
                        if (graphSorceList[i] is Symbol)
                        {
                            Symbol sa = ((Symbol)graphSorceList[i]);
                            if (sa.Attribute.Visible == true)
                            {
                                if (flg == true)
                                {
                                        // Later visible symbols are drawn against the last
                                        // accepted location; only when Draw returns true does this
                                        // symbol become the new reference, so a run of rejected
                                        // symbols is all compared with the same earlier point.
                                        if (sa.Draw(graphPainter, befPoint) == true)
                                        {

                                            Symbol sb = ((Symbol)graphSorceList[i]);
                                            befPoint = new Point(sb.Location.X, sb.Location.Y);
                                        }
                                    }
                                else
                                {
                                    // The first visible symbol is always drawn normally and
                                    // becomes the first reference point.
                                    graphSorceList[i].Draw(graphPainter);

                                    Symbol sb = ((Symbol)graphSorceList[i]);
                                    befPoint = new Point(sb.Location.X, sb.Location.Y);
                                    flg = true;
                                }
                            }
                            else
                            {
                                graphSorceList[i].Draw(graphPainter);
                            }
                        }
                        else
                        {
                            graphSorceList[i].Draw(graphPainter);
                        }
                    }
                    else
                    {
                        graphSorceList[i].Draw(graphPainter);
                    }
                }
                else
                {
                    graphSorceList[i].Draw(graphPainter);
                }

                changeColor.A = 255;
                graphSorceList[i].Attribute.Color = changeColor;

            }
        }

        /// <summary>
        /// 四角形情報をセットする
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetRectangle(double width, double height)
        {
            xScale.Width = width;
            // Both scales keep their length in Width, so the y scale receives the height here.
            yScale.Width = height;
        }

        public void Add(IGraphSource graphSource)
        {
            this.graphSorceList.Add(graphSource);
        }

        /// <summary>
        /// 要素数
        /// </summary>
        public int Count
        {
            get { return this.graphSorceList.Count; }
        }

        /// <summary>
        /// 要素数から探す
        /// </summary>
        /// <param name="index">要素数</param>
        /// <returns>IGraphSource</returns>
        public IGraphSource this[int index]
        {
            get
            {
                // Out-of-range indexes give null instead of throwing, so callers must check the
                // result.
                if (index < 0 || index >= this.graphSorceList.Count)
                {
                    return null;
                }

                return this.graphSorceList[index];
            }
        }

        /// <summary>
        /// 全点削除
        /// </summary>
        public void RemoveAll()
        {
            this.graphSorceList.RemoveRange(0, this.graphSorceList.Count);
        }

        /// <summary>
        /// 指定した位置から後を削除
        /// </summary>
        /// <param name="removeStart">開始位置</param>
        public void RemoveTail(int removeStart)
        {
            // Example: with 5 sources and removeStart 3, removeCount is 2 and indices 3 and 4 are
            // removed; removeStart 5 or more removes nothing. A negative removeStart makes
            // RemoveRange throw ArgumentOutOfRangeException.
            int removeCount = this.graphSorceList.Count - removeStart;
            if (removeCount > 0)
            {
                this.graphSorceList.RemoveRange(removeStart, removeCount);
            }
        }

        /// <summary>
        /// 指定したアイテムを削除
        /// </summary>
        /// <param name="graphSource">ターゲットアイテム</param>
        public void Remove(IGraphSource graphSource)
        {
            for (int i = 0; i < this.graphSorceList.Count; i++)
            {
                // == on the interface type compares references, so only the same instance matches,
                // and only its first occurrence is removed.
                if (this.graphSorceList[i] == graphSource)
                {
                    this.graphSorceList.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
