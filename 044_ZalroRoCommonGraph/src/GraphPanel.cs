/*
 * Hosts a GraphBase inside a canvas and lays out axis scales and a one-row legend around it.
 * Initialize must run first: it creates the GraphBase and hands it the panel's scroll group, draw
 * order and cursor lists. SetDisplayOrder refills the draw order list in place rather than
 * replacing it. Draw, which also runs on every size change, recomputes the layout through
 * LayoutScale and then has the GraphBase draw. Print copies and clipboard images are rendered with
 * WPF drawing.
 */
using ZalroRo.Common.Graph.Lib;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ZalroRo.Common.Graph
{
    /// <summary>
    /// グラフイベントハンドラ
    /// </summary>
    public delegate void GraphEventHandler(object sender, GraphEventArgs e);

    /// <summary>
    /// グラフパネル：グラフ基底コントロールの周りに目盛と凡例を並べる
    /// </summary>
    public class GraphPanel : UserControl
    {
        /// <summary>目盛ラベル、凡例1行分の余白</summary>
        private const double LABEL_SPACE = 20;
        /// <summary>凡例の線の長さ</summary>
        private const double LEGEND_LINE = 20;

        /// <summary>パネル全体</summary>
        private Canvas panelCanvas = new Canvas();
        /// <summary>目盛、凡例の描画先</summary>
        private Canvas scaleCanvas = new Canvas();
        /// <summary>グラフ基底コントロール</summary>
        private GraphBase graphBase;
        /// <summary>X軸スケール(枠の縦線)</summary>
        private Scale xScale;
        /// <summary>Y軸スケール(枠の横線)</summary>
        private Scale yScale;
        /// <summary>スクロールグループリスト</summary>
        private List<ScrollGroup> scrollGroupList = new List<ScrollGroup>();
        /// <summary>描画順(後ろほど手前)</summary>
        private List<int> displayOrderList = new List<int>();
        /// <summary>カーソルリスト</summary>
        private List<GraphCursor> cursorList = new List<GraphCursor>();
        /// <summary>凡例の名前と線</summary>
        private SortedDictionary<int, string> graphNames = new SortedDictionary<int, string>();
        /// <summary>
        /// Line attribute for each legend index; a name with no entry here is shown without a line
        /// sample, and keys missing from graphNames are never drawn.
        /// </summary>
        private Dictionary<int, GraphAttribute> graphLineInfos = new Dictionary<int, GraphAttribute>();

        /// <summary>マウス左ボタン押下イベント(sender はこのパネル)</summary>
        public event GraphEventHandler GraphMouseLeftDown;
        /// <summary>マウス左ボタンダブルクリックイベント(sender はこのパネル)</summary>
        public event GraphEventHandler GraphMouseLeftDoubleClick;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GraphPanel()
        {
            // scaleCanvas is added first, so the GraphBase added later in SetGraphBase lies above
            // the scales and the legend.
            panelCanvas.Children.Add(scaleCanvas);
            Content = panelCanvas;
            // Draw returns at once on resizes that come before Initialize has created the
            // GraphBase.
            SizeChanged += (sender, e) => Draw();
        }

        /// <summary>描画中か</summary>
        public bool IsBusy { get; private set; }

        /// <summary>スクロールグループ</summary>
        public ScrollGroup this[int index]
        {
            // The index follows the order of Add calls, not the draw order.
            get { return scrollGroupList[index]; }
        }

        /// <summary>true:OpenGLで描画する、false:WPFで描画する</summary>
        public bool IsOpenGL
        {
            // This and the other pass-through properties need Initialize to have run, because
            // graphBase is null before it.
            get { return graphBase.IsOpenGL; }
            set { graphBase.IsOpenGL = value; }
        }

        /// <summary>フレーム線種</summary>
        public GraphFrame.LineTypes FrameLineType
        {
            get { return graphBase.FrameLineType; }
            set { graphBase.FrameLineType = value; }
        }

        /// <summary>フレーム色</summary>
        public Color FrameColor
        {
            get { return graphBase.FrameColor; }
            set { graphBase.FrameColor = value; }
        }

        /// <summary>グラフ領域の背景色</summary>
        public Color GraphBackground
        {
            get { return graphBase.Background; }
            set { graphBase.Background = value; }
        }

        /// <summary>
        /// 枠の基準となるスケールでグラフ基底コントロールを作る
        /// </summary>
        public void Initialize(Scale xScale, Scale yScale)
        {
            this.xScale = xScale;
            this.yScale = yScale;
            SetGraphBase(new GraphBase(xScale, yScale, scrollGroupList, displayOrderList, cursorList));
        }

        /// <summary>スクロールグループを追加(描画順の最後＝最も手前)</summary>
        public void Add(ScrollGroup scrollGroup)
        {
            scrollGroupList.Add(scrollGroup);
            displayOrderList.Add(scrollGroupList.Count - 1);
        }

        /// <summary>カーソルを追加</summary>
        public void AddCursor(GraphCursor cursor)
        {
            cursorList.Add(cursor);
        }

        /// <summary>カーソルを取得</summary>
        public GraphCursor GetCursor(int index)
        {
            return cursorList[index];
        }

        /// <summary>凡例に出すグラフ名</summary>
        public void SetGraphName(int index, string name)
        {
            // The dictionary keeps its keys sorted, so the legend runs left to right by index
            // whatever order the calls come in; setting an index again replaces its name.
            graphNames[index] = name;
        }

        /// <summary>凡例に出すグラフの線</summary>
        public void SetGraphLineInfo(int index, GraphAttribute attribute)
        {
            graphLineInfos[index] = attribute;
        }

        /// <summary>
        /// 表示順を設定する
        /// </summary>
        /// <param name="order">手前から順のスクロールグループ番号</param>
        /// <param name="autoSort">true:指定の無いグループを番号順に奥へ加える</param>
        public void SetDisplayOrder(IEnumerable<int> order, bool autoSort)
        {
            List<int> frontToBack = order.ToList();
            if (autoSort)
            {
                // For example, with 4 groups, order [2, 0] and autoSort true, the list becomes [2,
                // 0, 1, 3]; with autoSort false, groups that are not named are left out.
                frontToBack.AddRange(Enumerable.Range(0, scrollGroupList.Count).Except(frontToBack));
            }
            // The list is reversed to [3, 1, 0, 2] because displayOrderList is drawn back to
            // front, so group 2 is drawn last and appears in front.
            frontToBack.Reverse();
            displayOrderList.Clear();
            displayOrderList.AddRange(frontToBack);
        }

        /// <summary>
        /// 目盛を計算し、グラフ領域の大きさと位置、目盛と凡例を決めて描く
        /// </summary>
        public void LayoutScale()
        {
            if (graphBase == null)
            {
                return;
            }
            // All scale and legend visuals are rebuilt from scratch on each layout.
            scaleCanvas.Children.Clear();

            List<Scale> xScales = new List<Scale> { xScale };
            List<Scale> yScales = new List<Scale> { yScale };
            foreach (ScrollGroup group in scrollGroupList)
            {
                xScales.Add(group.XScale);
                yScales.Add(group.YScale);
            }
            // Duplicates (by Scale's own equality) are removed, so a scale shared by several
            // groups, or with the frame, is sized and drawn once and reserves its margin once.
            xScales = xScales.Distinct().ToList();
            yScales = yScales.Distinct().ToList();
            // Y scales marked DirectionRIGHT go on the right and all others on the left; the frame
            // y scale comes first in its list, followed by the groups in the order they were
            // added.
            List<Scale> rightScales = yScales.Where(s => s.DirectionType == Scale.DirectionTypes.DirectionRIGHT).ToList();
            List<Scale> leftScales = yScales.Except(rightScales).ToList();

            // Each scale reserves its label width plus 20: two left scales with text widths 30 and
            // 40 give left = 50 + 60 = 110.
            double left = leftScales.Sum(s => s.ScaleTextWidth + LABEL_SPACE);
            double right = rightScales.Sum(s => s.ScaleTextWidth + LABEL_SPACE);
            // The graph gets one 20-unit row above it, or two when there is a legend, and 40 units
            // below it. A 600×400 panel with a legend, left 110 and right 0 gives top 40, width
            // 490 and height 320.
            double top = LABEL_SPACE * (graphNames.Count > 0 ? 2 : 1);
            // Clamped at 0, so a panel smaller than its margins gets an empty graph area instead
            // of a negative Width, which WPF rejects.
            double width = System.Math.Max(ActualWidth - left - right, 0);
            double height = System.Math.Max(ActualHeight - top - 2 * LABEL_SPACE, 0);

            Canvas.SetLeft(graphBase, left);
            Canvas.SetTop(graphBase, top);
            graphBase.Width = width;
            graphBase.Height = height;

            // A scale's Width is its length along its axis: the graph width for x scales and the
            // graph height for y scales. It is set before SetScale runs.
            foreach (Scale scale in xScales)
            {
                scale.Width = width;
                scale.SetScale();
            }
            foreach (Scale scale in yScales)
            {
                scale.Width = height;
                scale.SetScale();
            }

            // Only the frame x scale is drawn, on the bottom edge; the groups' x scales are sized
            // above but not drawn.
            xScale.SetPosition(left, top + height);
            xScale.DrawScale(scaleCanvas);
            // 内側の目盛から順に外へ並べる
            double x = left;
            // The first scale in the list sits at the graph's left edge, and each one after it
            // steps further left by the previous scale's label width plus 20.
            foreach (Scale scale in leftScales)
            {
                scale.SetPosition(x, top);
                scale.DrawScale(scaleCanvas);
                x -= scale.ScaleTextWidth + LABEL_SPACE;
            }
            x = left + width;
            // Right scales start at the graph's right edge and step outward to the right in the
            // same way.
            foreach (Scale scale in rightScales)
            {
                scale.SetPosition(x, top);
                scale.DrawScale(scaleCanvas);
                x += scale.ScaleTextWidth + LABEL_SPACE;
            }

            // 凡例：線と名前をグラフ領域の上に横に並べる
            x = left;
            // Each entry advances x by the line length, the text width and 20, so a name 60 wide
            // moves the next entry 100 to the right.
            foreach (KeyValuePair<int, string> name in graphNames)
            {
                GraphAttribute attribute;
                if (graphLineInfos.TryGetValue(name.Key, out attribute))
                {
                    // The sample line is drawn in the top legend row at half the row height, y =
                    // 10.
                    scaleCanvas.Children.Add(new Line
                    {
                        X1 = x, X2 = x + LEGEND_LINE, Y1 = LABEL_SPACE / 2, Y2 = LABEL_SPACE / 2,
                        Stroke = new SolidColorBrush(attribute.Color), StrokeThickness = attribute.Thickness
                    });
                }
                // The name is placed 2 units right of where the line sample goes even when no line
                // is drawn; with no top set, it sits at the top of the canvas.
                TextBlock text = new TextBlock { Text = name.Value };
                Canvas.SetLeft(text, x + LEGEND_LINE + 2);
                scaleCanvas.Children.Add(text);
                // The TextBlock has not been laid out yet, so it is measured here to get the width
                // needed to place the next entry.
                text.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                x += LEGEND_LINE + text.DesiredSize.Width + LABEL_SPACE;
            }
        }

        /// <summary>
        /// 目盛を計算し直してグラフを描く
        /// </summary>
        public void Draw()
        {
            if (graphBase == null)
            {
                return;
            }
            // IsBusy is true only while the layout and draw calls below run.
            IsBusy = true;
            LayoutScale();
            graphBase.Draw();
            IsBusy = false;
        }

        /// <summary>WPF描画に使用したデータクリア</summary>
        public void ClearWpfDrawData()
        {
            // Like UnloadPanel, this needs Initialize to have run first.
            graphBase.ClearWpfDrawData();
        }

        /// <summary>GLグラフ、スクロールグループ、カーソルを解放する</summary>
        public void UnloadPanel()
        {
            graphBase.ClearPanel();
        }

        /// <summary>
        /// 印刷用のコピー(WPF描画)。スクロールグループ、カーソルは共有し、枠のスケールは複製する
        /// </summary>
        public GraphPanel CopyForPrint()
        {
            // The copy shares the panel's lists and legend dictionaries, so later changes to
            // groups, cursors or legend entries show in both panels. Only the frame scales are
            // separate copies, and the copy's size is fixed at the current actual size.
            GraphPanel copy = new GraphPanel
            {
                Width = ActualWidth,
                Height = ActualHeight,
                xScale = xScale.CopyForPrint(),
                yScale = yScale.CopyForPrint(),
                scrollGroupList = scrollGroupList,
                displayOrderList = displayOrderList,
                cursorList = cursorList,
                graphNames = graphNames,
                graphLineInfos = graphLineInfos
            };
            // The copy's GraphBase is built on the copied frame scales, which the initializer
            // above has already set.
            copy.SetGraphBase(graphBase.CopyForPrint(copy.xScale, copy.yScale));
            return copy;
        }

        /// <summary>
        /// パネルの画像をクリップボードにコピーする(OpenGLの画面は写らないのでWPFで描き直す)
        /// </summary>
        public void HardCopy()
        {
            // The current mode is saved so that it can be restored after the capture.
            bool isOpenGL = IsOpenGL;
            IsOpenGL = false;
            Draw();
            // The size is truncated to whole pixels at 96 dpi, so a panel 640.7 wide gives a
            // 640-pixel-wide image.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)ActualWidth, (int)ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            Clipboard.SetImage(bitmap);
            // The WPF drawing data used only for the capture is cleared before switching back and
            // redrawing in the saved mode.
            ClearWpfDrawData();
            IsOpenGL = isOpenGL;
            Draw();
        }

        private void SetGraphBase(GraphBase graphBase)
        {
            this.graphBase = graphBase;
            panelCanvas.Children.Add(graphBase);
            // Mouse events are re-raised with this GraphPanel as the sender, so handlers never see
            // the inner GraphBase.
            graphBase.GraphMouseLeftDown += (sender, e) => GraphMouseLeftDown?.Invoke(this, e);
            graphBase.GraphMouseLeftDoubleClick += (sender, e) => GraphMouseLeftDoubleClick?.Invoke(this, e);
        }
    }
}
