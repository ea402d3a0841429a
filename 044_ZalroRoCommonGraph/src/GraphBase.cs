/*
 * Provides a WPF user control that draws a graph either on an embedded OpenGL surface or with WPF
 * shapes on a canvas, and passes mouse presses on to callers as GraphEventArgs. The caller
 * supplies the axis scales and three lists: scroll groups, a display order of indices into them,
 * and cursors. The control keeps these lists by reference and walks them on every draw. Draw and
 * DrawGraph pick the target from isOpenGL: in WPF mode the frame and canvas are painted directly,
 * and in OpenGL mode the canvas is emptied and the hosted GraphGL, which holds this control as its
 * draw contents, is asked to draw. DrawGL runs the same passes for the GL target. CopyForPrint
 * builds a second instance without a GL surface that shares those lists, and ClearPanel empties
 * the lists and releases the GL surface and event subscriptions.
 */
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Graph.LibGL;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DrawPoint = System.Drawing.Point;

namespace ZalroRo.Common.Graph
{
    /// <summary>
    /// グラフイベント引数
    /// </summary>
    public class GraphEventArgs : System.EventArgs
    {
        /// <summary>
        /// イベント種別
        /// </summary>
        public enum EventTypes { 
            /// <summary>左ボタン押下</summary>
            EventMouseLeftButtonDown,          
            /// <summary>右ボタン押下</summary>
            EventMouseRightButtonDown,
            /// <summary>左ボタンダブルクリック</summary>
            EventMouseLeftButtonDoubleClick,   
            /// <summary>右ボタンダブルクリック</summary>
            EventMouseRightButtonDoubleClick
        }

        /// <summary>イベント種別</summary>
        private readonly EventTypes eventType;
        /// <summary>X座標</summary>
        private readonly double x;
        /// <summary>Y座標</summary>
        private readonly double y;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="eventType">イベント種別</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public GraphEventArgs(EventTypes eventType, double x, double y)
        {
            // The fields are readonly, so an instance never changes after construction. The units
            // depend on the handler that raised it: pixels divided by the DPI ratio and truncated
            // for the GL surface, or canvas-relative doubles for the WPF frame.
            this.eventType = eventType;
            this.x = x;
            this.y = y;
        }

        /// <summary>X座標取得</summary>
        public double X { get { return x; } }

        /// <summary>Y座標取得</summary>
        public double Y { get { return y; } }

        /// <summary>デバイス位置取得</summary>
        public Point DeviceLocation
        {
            // A new WPF Point is built from the stored x and y on each read, so it always carries
            // the same values as X and Y.
            get { return new Point(x, y); }
        }

        /// <summary>イベント種別取得</summary>
        public EventTypes EventType { get { return eventType; } }
    }

    /// <summary>
    /// グラフ基底コントロール
    /// </summary>
    public partial class GraphBase : UserControl, IDrawGL
    {
        /// <summary>X軸スケール</summary>
        private Scale scaleX;
        /// <summary>Y軸スケール</summary>
        private Scale scaleY;
        /// <summary>スクロールグループリスト</summary>
        private List<ScrollGroup> scrollGroup = null;
        /// <summary>表示順リスト</summary>
        private List<int> displayOrderList = null;
        /// <summary>カーソルリスト</summary>
        private List<GraphCursor> cusorList = null;
        /// <summary>グラフフレーム</summary>
        private GraphFrame frame;
        /// <summary>GLグラフフレーム</summary>
        private GraphGL glGraph = null;
        /// <summary>経過時間範囲</summary>
        private double time;
        /// <summary>描画条件情報</summary>
        private DrawCondition drawCondition;
        /// <summary>背景色</summary>
        private Color background = Colors.White;
        /// <summary>背景ブラシ</summary>
        private Brush backgroundBrush = null;
        /// <summary>フレーム線種</summary>
        private GraphFrame.LineTypes frameLineType = GraphFrame.LineTypes.Solid;
        /// <summary>フレーム色</summary>
        private Color frameColor = Color.FromArgb(255, 0, 0, 255);
        /// <summary>true:OpenGLで描画する</summary>
        private bool isOpenGL;

        /// <summary>マウス左ボタン押下イベント</summary>
        public GraphEventHandler GraphMouseLeftDown;
        /// <summary>マウス右ボタン押下イベント</summary>
        public GraphEventHandler GraphMouseRightDown;
        /// <summary>マウス左ボタンダブルクリックイベント</summary>
        public GraphEventHandler GraphMouseLeftDoubleClick;
        /// <summary>マウス右ボタンダブルクリックイベント</summary>
        public GraphEventHandler GraphMouseRightDoubleClick;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="scaleX">X軸スケール</param>
        /// <param name="scaleY">Y軸スケール</param>
        /// <param name="scrollGroup">スクロールグループリスト</param>
        /// <param name="displayOrderList">表示順リスト</param>
        /// <param name="cusorList">カーソルリスト</param>
        public GraphBase(Scale scaleX, Scale scaleY, List<ScrollGroup> scrollGroup, List<int> displayOrderList, List<GraphCursor> cusorList)
        {
            // Public construction always passes noAdd false, so a public instance starts in OpenGL
            // mode and creates its own GraphGL surface.
            graphBase(false, scaleX, scaleY, scrollGroup, displayOrderList, cusorList);
        }

        /// <summary>
        /// コンストラクタ（プライベート）
        /// </summary>
        /// <param name="noAdd">true：GLグラフを追加しない</param>
        /// <param name="scaleX">X軸スケール</param>
        /// <param name="scaleY">Y軸スケール</param>
        /// <param name="scrollGroup">スクロールグループリスト</param>
        /// <param name="displayOrderList">表示順リスト</param>
        /// <param name="cusorList">カーソルリスト</param>
        private GraphBase(bool noAdd, Scale scaleX, Scale scaleY, List<ScrollGroup> scrollGroup, List<int> displayOrderList, List<GraphCursor> cusorList)
        {
            // CopyForPrint uses this overload to pass noAdd true and get an instance that has no
            // GL surface and draws with WPF.
            graphBase(noAdd, scaleX, scaleY, scrollGroup, displayOrderList, cusorList);
        }

        /// <summary>
        /// グラフベース初期化
        /// </summary>
        /// <param name="noAdd">true：GLグラフを追加しない</param>
        /// <param name="scaleX">X軸スケール</param>
        /// <param name="scaleY">Y軸スケール</param>
        /// <param name="scrollGroup">スクロールグループリスト</param>
        /// <param name="displayOrderList">表示順リスト</param>
        /// <param name="cusorList">カーソルリスト</param>
        private void graphBase(bool noAdd, Scale scaleX, Scale scaleY, List<ScrollGroup> scrollGroup, List<int> displayOrderList, List<GraphCursor> cusorList)
        {
            // InitializeComponent must run first because MyCanvas, MyFrame, glFrame and MyMain are
            // elements it creates from the markup; before it runs they are null.
            InitializeComponent();
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            // The three lists are stored by reference, not copied. Later changes the caller makes
            // to them show up in the next draw, and ClearPanel empties the caller's own lists.
            this.scrollGroup = scrollGroup;
            this.displayOrderList = displayOrderList;
            this.cusorList = cusorList;

            // noAdd decides both the drawing mode and whether a GL surface is built. False gives
            // OpenGL mode with a GraphGL; true gives WPF mode with glGraph left null.
            isOpenGL = (noAdd == false);

            // 描画条件作成
            drawCondition = new DrawCondition();
            // drawCondition is one shared object reused by every draw. Width, height and target
            // type are overwritten before the scroll groups and cursors read it.
            drawCondition.Canvas = MyCanvas;
            drawCondition.TargetType = GraphPainter.TargetTypes.TypeOpenGL;
            MyCanvas.ClipToBounds = true;

            // This sets the Color-typed Background declared below, which also builds
            // backgroundBrush. That brush is applied to MyFrame in the WPF draw path, not to the
            // control itself.
            Background = Colors.White;
            frameColor = Color.FromArgb(255, 0, 0, 255); frameLineType = GraphFrame.LineTypes.Solid;
            // The frame is built with the scales passed to this instance, so a print copy made
            // with other scales draws its frame against those scales.
            frame = new GraphFrame(this.scaleX, this.scaleY, frameColor, frameLineType);
            
            if (isOpenGL)
            {
                // Only one set of layers is hidden here: the WPF canvas and frame in OpenGL mode,
                // or the GL host otherwise. The other set keeps the visibility it has in the
                // markup.
                MyCanvas.Visibility = Visibility.Hidden;
                MyFrame.Visibility = Visibility.Hidden;
            }

            if (!isOpenGL)
            {
                glFrame.Visibility = Visibility.Hidden;
            }
            glGraph = null;
			
            if (!noAdd)
            {
                // The GL surface receives this control as its draw contents through IDrawGL and is
                // placed inside glFrame. Its WinForms mouse events are routed to the handlers
                // below, and ClearPanel detaches them later.
                glGraph = new GraphGL();
                glGraph.SetDrawContents(this);
                glFrame.Child = glGraph;                
                glGraph.MouseDown += glGraph_MouseDown;
                glGraph.MouseDoubleClick += glGraph_MouseDoubleClick;                
            }

            // The WPF frame's mouse handlers are attached in both modes, even though MyFrame is
            // hidden in OpenGL mode.
            MyFrame.MouseLeftButtonDown += MyFrame_MouseLeftButtonDown;
            MyFrame.MouseRightButtonDown += MyFrame_MouseRightButtonDown;
        }

        /// <summary>
        /// プリント用グラフ情報作成
        /// </summary>
        /// <param name="xScale">X軸スケール</param>
        /// <param name="yScale">Y軸スケール</param>
        /// <returns>グラフ基底コントロール</returns>
        public GraphBase CopyForPrint(Scale xScale, Scale yScale)
        {
            // The constructor body runs before the object initializer. The copy therefore starts
            // with a white background and a blue solid frame, and the initializer then overwrites
            // these through the property setters, which also update the copy's frame and brush.
            // The copy shares this instance's scroll group, display order and cursor lists.
            GraphBase newGB = 
                new GraphBase(true, xScale, yScale, scrollGroup, displayOrderList, cusorList)
                { 
                    Width = this.Width, 
                    Height = this.Height, 
                    glGraph = null,
                    Background = background, 
                    time = time,
                    FrameLineType = frameLineType,
                    FrameColor = frameColor,
                    Margin = this.Margin,
                    IsOpenGL = false
                };
            return newGB;
        }

        /// <summary>
        /// OpenGLによる描画を行うかどうかの判定
        /// true：OpenGLで描画する
        /// false：Wpfで描画する
        /// </summary>
        public bool IsOpenGL
        {
            get { return isOpenGL;}
            set
            { 
                // Visibility is swapped only when the mode actually changes, but the flag is
                // assigned either way. Turning OpenGL on does not create a GraphGL, so an instance
                // built without one only has its canvas cleared when drawn.
                if (isOpenGL != value)
                {
                    if (value)
                    {
                        MyCanvas.Visibility = System.Windows.Visibility.Hidden;
                        MyFrame.Visibility = System.Windows.Visibility.Hidden;
                        glFrame.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        MyCanvas.Visibility = System.Windows.Visibility.Visible;
                        MyFrame.Visibility = System.Windows.Visibility.Visible;
                        glFrame.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
                isOpenGL = value;
            }
        }

        /// <summary>
        /// フレーム線種
        /// </summary>
        public GraphFrame.LineTypes FrameLineType
        {
            get { return frameLineType; }
            // Both this setter and FrameColor push the value into the existing frame, so the next
            // frame draw uses it without rebuilding the GraphFrame.
            set { frameLineType = value; frame.LineType = value; }
        }

        /// <summary>
        /// フレーム色
        /// </summary>
        public Color FrameColor
        {
            get { return frameColor; }
            set { frameColor = value; frame.LineColor = value; }
        }

        /// <summary>
        /// アンチエイリアスの有り、なし
        /// （true：有効　false：無効）
        /// </summary>
        public bool Antialiasing
        {
            // Antialiasing reads and writes the GL surface directly and keeps no copy here, so
            // glGraph must exist when it is used.
            get { return glGraph.Antialiasing; }
            set { glGraph.Antialiasing = value; }
        }

        /// <summary>
        /// 背景色
        /// </summary>
        public Color Background
        {
            get { return background; }
            set 
            { 
                background = value;
                // A new SolidColorBrush is made on every set, so backgroundBrush always matches
                // background.
                backgroundBrush = new SolidColorBrush(value);
            }
        }

        /// <summary>
        /// グラフ領域のみ描画
        /// </summary>
        public void DrawGraph()
        {
            // DrawGraph skips the WPF frame pass. In OpenGL mode it behaves the same as Draw,
            // because there the frame grid is drawn inside DrawGL.
            draw(true);
        }

        /// <summary>
        /// グラフフレーム／グラフ領域描画
        /// </summary>
        public void Draw()
        {
            draw(false);
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="isGraphOnly">true：グラフのみ描画{GLのみ}</param>
        private void draw(bool isGraphOnly)
        {
            // OpenGLの座標軸=(中心0,0),左下-1、右上+1
            drawCondition.Width = this.ActualWidth;
            // The painters receive the control's rendered size at call time. Before the first
            // layout both values are zero.
            drawCondition.Height = this.ActualHeight;

            // 枠を描く
            if (!isGraphOnly)
            {
                // The WPF frame is painted only in WPF mode; in OpenGL mode DrawGL draws the frame
                // grid instead.
                if (!isOpenGL)
                {
                    MyFrame.Background = backgroundBrush;
                    frame.Draw(MyFrame, true);
                }
            }

            // OpenGLで描画
            if (isOpenGL)
            {
                // Clearing the canvas in OpenGL mode removes any shapes left over from an earlier
                // WPF-mode draw.
                MyCanvas.Children.RemoveRange(0, MyCanvas.Children.Count);
                drawCondition.TargetType = GraphPainter.TargetTypes.TypeOpenGL;
                if (glGraph != null)
                {
                    glGraph.Draw();
                }
            }

            // Wpfで描画する
            else
            {
                drawCondition.TargetType = GraphPainter.TargetTypes.TypeWpf;
                MyCanvas.Children.RemoveRange(0, MyCanvas.Children.Count);
                // スクロールグループの中のデータを表示順に従ってスクロール
                for (int i = 0; i < scrollGroup.Count; i++)
                {
                    // Scroll groups are visited in the order given by displayOrderList. That list
                    // must hold at least as many entries as scrollGroup, and each entry must be a
                    // valid index into it. With three groups and an order of 2, 0, 1, group 2 is
                    // drawn first and group 1 last.
                    scrollGroup[displayOrderList[i]].Draw(drawCondition);
                }

				// カーソル描画
				for (int i = 0; i < cusorList.Count; i++)
				{
					// Cursors are drawn after all scroll groups, in list order.
					cusorList[i].Draw(drawCondition, false);
				}
            }
        }

        /// <summary>
        /// OpenGLでの描画
        /// </summary>
        public void DrawGL()
        {
            // 背景色設定。
            GraphPainter.ReflectBackColorGL(background);

            // 枠を描く
            frame.DrawGridGL();

            // スクロールグループの中のデータを表示順に従ってスクロール
            drawCondition.TargetType = GraphPainter.TargetTypes.TypeOpenGL;
            // This is the same pass as the WPF branch of draw. Here it comes after the GL
            // background color and frame grid, and the target is always OpenGL.
            for (int i = 0; i < scrollGroup.Count; i++)
            {
                scrollGroup[displayOrderList[i]].Draw(drawCondition);
            }

            // カーソル描画
            for (int i = 0; i < cusorList.Count; i++)
            {
                cusorList[i].Draw(drawCondition, false);
            }
        }
       
		/// <summary>
		/// WPF描画に使用したデータクリア処理
		/// </summary>
		public void ClearWpfDrawData()
		{
			// OpenGLでの描画以外の場合
			// 画面に一度でも表示されてなおかつ削除していないとエラー
			// Drawingでパスから点情報を作った時にストアへ納めている = GC対象にならないのでここで明示的にクリアする
			for (int i = 0; i < MyCanvas.Children.Count; i++)
			{
               	((StreamGeometry)((Path)MyCanvas.Children[i]).Data).Clear();
			}

            // Children are removed only after the loop above has cleared each one's
            // StreamGeometry. That loop casts every child to a Path with StreamGeometry data, so
            // the canvas must hold nothing else when this is called.
            MyCanvas.Children.Clear();
		}

        /// <summary>
        /// GLグラフ、スクロールグループ、カーソルをクリアする
        /// </summary>
        public void ClearPanel()
        {
            if (scrollGroup != null)
            {
                // The lists are emptied in place rather than replaced, so every holder of the same
                // list, including print copies, also sees them empty.
                scrollGroup.RemoveRange(0, scrollGroup.Count);
            }
            if (cusorList != null)
            {
                cusorList.RemoveRange(0, cusorList.Count);
            }

            if (glGraph != null)
            {
                // The GL surface is detached from this control and its mouse events are unhooked
                // before Dispose. It is then dropped, so later draws skip it through the null
                // check.
                glGraph.SetDrawContents(null);
                glGraph.MouseDown -= glGraph_MouseDown;
                glGraph.MouseDoubleClick -= glGraph_MouseDoubleClick;
                glGraph.Dispose();
                glGraph = null;
            }
            scaleX = null;
            scaleY = null;
            // These remove the WPF frame handlers that graphBase attached, so this control no
            // longer raises events from frame clicks.
            MyFrame.MouseLeftButtonDown -= MyFrame_MouseLeftButtonDown;
            MyFrame.MouseRightButtonDown -= MyFrame_MouseRightButtonDown;
        }

        /// <summary>
        /// 親キャンバスのサイズに、フレームサイズを合わせる
        /// </summary>
        private void SyncFrameSize()
        {
            // All three layers are sized to MyMain, so the WPF canvas, the WPF frame and the GL
            // host overlap exactly, whichever of them is visible.
            MyCanvas.Width = MyMain.ActualWidth;
            MyCanvas.Height = MyMain.ActualHeight;
            MyFrame.Width = MyMain.ActualWidth;
            MyFrame.Height = MyMain.ActualHeight;
            glFrame.Width = MyMain.ActualWidth;
            glFrame.Height = MyMain.ActualHeight;
        }

        /// <summary>
        /// コントロールロードイベント
        /// </summary>
        /// <param name="sender">コントロール</param>
        /// <param name="e">イベントパラメータ</param>
        private void MyMain_Loaded(object sender, RoutedEventArgs e)
        {
            // The layers are sized first, then a full draw with the frame runs so the control
            // shows content as soon as it loads.
            SyncFrameSize();
            draw(false);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // On resize only the layer sizes are synced; this override does not call draw.
            base.OnRenderSizeChanged(sizeInfo);
            SyncFrameSize();
        }

        /// <summary>
        /// マウスボタン押下
        /// </summary>
        /// <param name="sender">イベント送信コントロール</param>
        /// <param name="e">イベントパラメータ</param>
        private void glGraph_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            GraphGL gb = (GraphGL)sender;
            float dpiWidth;
            float dpiHeight;

            gb.CalcDpiRatio(out dpiWidth, out dpiHeight);
            // WinForms reports the click in client pixels of the GL surface. Dividing by the ratio
            // from CalcDpiRatio and casting to int truncates the result: with a ratio of 1.5, X
            // 151 gives 100.
            DrawPoint p = new DrawPoint((int)(e.Location.X / dpiWidth), (int)(e.Location.Y / dpiHeight));

            // Only the left and right buttons raise events; middle and extra buttons are ignored,
            // and nothing fires when no handler is attached.
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    if (GraphMouseLeftDown != null)
                    {
                        GraphMouseLeftDown(this, new GraphEventArgs(GraphEventArgs.EventTypes.EventMouseLeftButtonDown, p.X, p.Y));
                    }
                    break;

                case System.Windows.Forms.MouseButtons.Right:
                    if (GraphMouseRightDown != null)
                    {
                        GraphMouseRightDown(this, new GraphEventArgs(GraphEventArgs.EventTypes.EventMouseRightButtonDown, p.X, p.Y));
                    }
                    break;
            }
        }

        /// <summary>
        /// マウスボタン(ダブルクリック)
        /// </summary>
        /// <param name="sender">イベント送信コントロール</param>
        /// <param name="e">イベントパラメータ</param>
        private void glGraph_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            GraphGL gb = (GraphGL)sender;
            float dpiWidth;
            float dpiHeight;

            gb.CalcDpiRatio(out dpiWidth, out dpiHeight);
            // Double clicks use the same conversion as single presses. WinForms also raises
            // MouseDown for the presses of a double click, so GraphMouseLeftDown handlers see
            // those presses too.
            DrawPoint p = new DrawPoint((int)(e.Location.X / dpiWidth), (int)(e.Location.Y / dpiHeight));

            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    if (GraphMouseLeftDoubleClick != null)
                    {
                        GraphMouseLeftDoubleClick(this, new GraphEventArgs(GraphEventArgs.EventTypes.EventMouseLeftButtonDoubleClick, p.X, p.Y));
                    }
                    break;

                case System.Windows.Forms.MouseButtons.Right:
                    if (GraphMouseRightDoubleClick != null)
                    {
                        GraphMouseRightDoubleClick(this, new GraphEventArgs(GraphEventArgs.EventTypes.EventMouseRightButtonDoubleClick, p.X, p.Y));
                    }
                    break;
            }
        }

        /// <summary>
        /// フレーム左ボタンクリックイベント
        /// </summary>
        /// <param name="sender">コントロール</param>
        /// <param name="e">イベントパラメータ</param>
        private void MyFrame_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to MyCanvas in WPF units and kept as a double. Unlike
            // the GL handlers, no DPI ratio is applied and nothing is truncated.
            Point p = e.GetPosition(MyCanvas);
            if (GraphMouseLeftDown != null)
            {
                GraphMouseLeftDown(this, new GraphEventArgs(GraphEventArgs.EventTypes.EventMouseLeftButtonDown, p.X, p.Y));
            }
        }

        /// <summary>
        /// フレーム右ボタンクリックイベント
        /// </summary>
        /// <param name="sender">コントロール</param>
        /// <param name="e">イベントパラメータ</param>
        private void MyFrame_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Works the same as the left-button handler but raises GraphMouseRightDown with the
            // right-button event type.
            Point p = e.GetPosition(MyCanvas);
            if (GraphMouseRightDown != null)
            {
                GraphMouseRightDown(this, new GraphEventArgs(GraphEventArgs.EventTypes.EventMouseRightButtonDown, p.X, p.Y));
            }
        }
    }
}
