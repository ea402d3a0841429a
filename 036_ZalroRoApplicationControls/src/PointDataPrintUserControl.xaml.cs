/*
 * Renders one printable page of free-curve pattern points as a ruled table on a fixed-size canvas.
 * The data-set constructor copies the master position, slave position and interpolation type of up
 * to MaxRowCount points into three parallel lists. The Initialized handler then draws the title,
 * grid lines, column headers and one text row per copied point, and empties the lists afterward.
 * The grid is ruled for MaxRowCount rows whatever the data length, so short data leaves blank
 * ruled rows at the bottom. ChildrenClear wipes everything drawn from the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using ZalroRo.Common.Data;
using System.Windows.Resources;
using ZalroRo.Application.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Graph;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// Interaction logic for PointDataPrintUserControl.xaml
    /// </summary>
    public partial class PointDataPrintUserControl : UserControl
    {
        /// <summary>
        /// 最大行数
        /// </summary>
        public int MaxRowCount { get { return MAX_ROW; } }
        /// <summary>
        /// 印刷ページ
        /// </summary>
        public int PrintPageNumber { get; set; }
        /// <summary>
        /// Rows per page. The grid draws this many ruled rows and the data constructor copies at
        /// most this many points. With 60 points, for example, only the first 52 are copied and the
        /// last 8 do not appear on this page.
        /// </summary>
        private const int MAX_ROW = 52;
        /// <summary>
        /// CANVASの幅
        /// </summary>
        private const double CANVAS_WIDTH = 624;
        /// <summary>
        /// CANVASの縦幅
        /// </summary>
        private const double CANVAS_HEIGHT = 970;

        /// <summary>
        /// 表の左上のX座標
        /// </summary>
        private const double FRAME_TOP_LEFT_X = 0;
        /// <summary>
        /// 表の左上のY座標
        /// </summary>
        private const double FRAME_TOP_LEFT_Y = 20;

        /// <summary>
        /// 表の見出しの縦幅
        /// </summary>
        private const double FRAME_HEADER_HEIGHT = 22;
        /// <summary>
        /// 表の行の縦幅
        /// </summary>
        private const double FRAME_ROW_HEIGHT = 17;

        /// <summary>
        /// 表の列の横幅1
        /// </summary>
        private const double FRAME_COLUMN_WIDTH1 = 39;
        /// <summary>
        /// 表の列の横幅2
        /// </summary>
        private const double FRAME_COLUMN_WIDTH2 = 234;
        /// <summary>
        /// 表の列の横幅3
        /// </summary>
        private const double FRAME_COLUMN_WIDTH3 = 234;
        /// <summary>
        /// 表の列の横幅4
        /// </summary>
        private const double FRAME_COLUMN_WIDTH4 = 117;

        /// <summary>
        /// 表の線の太さ
        /// </summary>
        private const double FRAME_LINE_THICKNESS = 1;

        /// <summary>
        /// The caption strings are looked up by key through LanguageXmlSettings in field
        /// initializers. They are therefore fetched once per instance, before either constructor
        /// body runs and before any drawing.
        /// </summary>
        private readonly string POINT_DATA_TITLE = LanguageXmlSettings.getValue("printPointData");

        private readonly string POINT_NUMBER = LanguageXmlSettings.getValue("commonNumber");
        private readonly string POINT_MASTER = LanguageXmlSettings.getValue("printCorrectRange");
        private readonly string POINT_SLAVE = LanguageXmlSettings.getValue("printCorrectQuentity");
        private readonly string POINT_OUTPUT = LanguageXmlSettings.getValue("commonPointOutput");
        private readonly string POINT_INTERPOLATION = LanguageXmlSettings.getValue("commonInterpolation");


        /// <summary>
        ///  指示位置マスタ候補データリスト
        /// </summary>
        private List<string> MasterPositionList = new List<string>();

        /// <summary>
        /// 指示位置スレーブ候補データリスト
        /// </summary>
        private List<string> SlavePositionList = new List<string>();

        /// <summary>
        /// 補間種別候補リスト
        /// </summary>
        private List<string> InterpolationTypeList = new List<string>();


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PointDataPrintUserControl()
        {
            // With this constructor the three lists stay empty, so the drawing handler produces
            // only the title, the grid and the column headers.
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="printData">印刷対象データ</param>
        public PointDataPrintUserControl(DataSet printData)
        {
            // The argument has to be a SetFreeCurvePatternDataSet. For any other type the as-cast
            // yields null, and the loop below dereferences the result.
            SetFreeCurvePatternDataSet freeCurveData = printData as SetFreeCurvePatternDataSet;
            for (int i = 0; i < MaxRowCount; i++)
            {
                // Stops early when the pattern list is shorter than a page. For example, 10 points
                // fill indices 0 to 9, and the loop breaks at i = 10.
                if (i >= freeCurveData.PatternDataList.Count)
                {
                    break;
                }

                // The three lists stay parallel: index i in each comes from the same pattern
                // entry. The drawing loop relies on this when it reads all three with one index.
                MasterPositionList.Add(freeCurveData.PatternDataList[i].MasterPosition);
                SlavePositionList.Add(freeCurveData.PatternDataList[i].SlavePosition);
                InterpolationTypeList.Add(freeCurveData.PatternDataList[i].InterpolationType);
            }

            // The lists are filled before InitializeComponent. The drawing handler reads them and
            // draws no data rows if they are still empty when it runs.
            InitializeComponent();
        }

        /// <summary>
        /// 初期化時処理（表の描画を行う）
        /// </summary>
        private void PointDataPrintUserControl_Initialized(object sender, EventArgs e)
        {
            // Fixed canvas size. The right border and every horizontal line take their end X from
            // this width, and the four column widths 39 + 234 + 234 + 117 add up to the same 624.
            this.drawAreaCanvas.Width = CANVAS_WIDTH;
            this.drawAreaCanvas.Height = CANVAS_HEIGHT;

            Brush black = System.Windows.Media.Brushes.Black;

            // The title gets no Canvas.SetTop or SetLeft, so it sits at the canvas origin. That
            // places it in the 20-unit band above the top line.
            TextBlock titleTextBlock = new TextBlock();
            titleTextBlock.Text = POINT_DATA_TITLE;
            titleTextBlock.FontSize = 12;
            drawAreaCanvas.Children.Add(titleTextBlock);

            //上左右の線を描く
            //上の線はタイトル用
            Line topHorizonLine = new Line();
            topHorizonLine.Stroke = black;
            topHorizonLine.StrokeThickness = FRAME_LINE_THICKNESS;
            topHorizonLine.X1 = FRAME_TOP_LEFT_X;
            topHorizonLine.Y1 = FRAME_TOP_LEFT_Y;
            topHorizonLine.X2 = this.drawAreaCanvas.Width;
            topHorizonLine.Y2 = FRAME_TOP_LEFT_Y;
            this.drawAreaCanvas.Children.Add(topHorizonLine);

            // This line closes the header band at y = 20 + 22 = 42, which is where the data rows
            // begin.
            Line secondHorizonLine = new Line();
            secondHorizonLine.Stroke = black;
            secondHorizonLine.StrokeThickness = FRAME_LINE_THICKNESS;
            secondHorizonLine.X1 = FRAME_TOP_LEFT_X;
            secondHorizonLine.Y1 = FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT;
            secondHorizonLine.X2 = this.drawAreaCanvas.Width;
            secondHorizonLine.Y2 = FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT;
            this.drawAreaCanvas.Children.Add(secondHorizonLine);

            

            // One line is drawn under each of the MaxRowCount rows, whether or not data exists for
            // that row. The bottom of row i is at 42 + 17 * (i + 1), so the last line (i = 51)
            // lands at 926, inside the 970-high canvas.
            for (int i = 0; i < MaxRowCount; i++)
            {
                Line horizonLine = new Line();
                horizonLine.Stroke = black;
                horizonLine.StrokeThickness = FRAME_LINE_THICKNESS;
                horizonLine.X1 = FRAME_TOP_LEFT_X;
                horizonLine.Y1 = FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT  + FRAME_ROW_HEIGHT * (i + 1);
                horizonLine.X2 = this.drawAreaCanvas.Width;
                horizonLine.Y2 = FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT +  FRAME_ROW_HEIGHT * (i + 1);
                this.drawAreaCanvas.Children.Add(horizonLine);
            }

            // Every vertical line runs from the top line at 20 down to the last row line at 42 +
            // 17 * 52 = 926, so the vertical and horizontal lines meet exactly.
            Line leftVertialLine = new Line();
            leftVertialLine.Stroke = black;
            leftVertialLine.StrokeThickness = FRAME_LINE_THICKNESS;
            leftVertialLine.X1 = FRAME_TOP_LEFT_X;
            leftVertialLine.Y1 = FRAME_TOP_LEFT_Y;
            leftVertialLine.X2 = FRAME_TOP_LEFT_X;
            leftVertialLine.Y2 = FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT +  FRAME_ROW_HEIGHT * MaxRowCount;
            this.drawAreaCanvas.Children.Add(leftVertialLine);

            // Column separators sit at x = 39, 273 (39 + 234) and 507 (273 + 234). The right
            // border at 624 closes the fourth column, which is 117 wide.
            Line secondVerticalLine = new Line();
            secondVerticalLine.Stroke = black;
            secondVerticalLine.StrokeThickness = FRAME_LINE_THICKNESS;
            secondVerticalLine.X1 = FRAME_COLUMN_WIDTH1;
            secondVerticalLine.Y1 = FRAME_TOP_LEFT_Y;
            secondVerticalLine.X2 = FRAME_COLUMN_WIDTH1;
            secondVerticalLine.Y2 = FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT +  FRAME_ROW_HEIGHT * MaxRowCount;
            this.drawAreaCanvas.Children.Add(secondVerticalLine);

            Line thirdVerticalLine = new Line();
            thirdVerticalLine.Stroke = black;
            thirdVerticalLine.StrokeThickness = FRAME_LINE_THICKNESS;
            thirdVerticalLine.X1 = FRAME_COLUMN_WIDTH1 + FRAME_COLUMN_WIDTH2;
            thirdVerticalLine.Y1 = FRAME_TOP_LEFT_Y;
            thirdVerticalLine.X2 = FRAME_COLUMN_WIDTH1 + FRAME_COLUMN_WIDTH2;
            thirdVerticalLine.Y2 = FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT +  FRAME_ROW_HEIGHT * MaxRowCount;
            this.drawAreaCanvas.Children.Add(thirdVerticalLine);

            Line fourthVerticalLine = new Line();
            fourthVerticalLine.Stroke = black;
            fourthVerticalLine.StrokeThickness = FRAME_LINE_THICKNESS;
            fourthVerticalLine.X1 = FRAME_COLUMN_WIDTH1 + FRAME_COLUMN_WIDTH2 + FRAME_COLUMN_WIDTH3;
            fourthVerticalLine.Y1 = FRAME_TOP_LEFT_Y;
            fourthVerticalLine.X2 = FRAME_COLUMN_WIDTH1 + FRAME_COLUMN_WIDTH2 + FRAME_COLUMN_WIDTH3;
            fourthVerticalLine.Y2 = FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT + FRAME_ROW_HEIGHT * MaxRowCount;
            this.drawAreaCanvas.Children.Add(fourthVerticalLine);

            Line fifthVerticalLine = new Line();
            fifthVerticalLine.Stroke = black;
            fifthVerticalLine.StrokeThickness = FRAME_LINE_THICKNESS;
            fifthVerticalLine.X1 = this.drawAreaCanvas.Width;
            fifthVerticalLine.Y1 = FRAME_TOP_LEFT_Y;
            fifthVerticalLine.X2 = this.drawAreaCanvas.Width;
            fifthVerticalLine.Y2 = FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT +  FRAME_ROW_HEIGHT * MaxRowCount;
            this.drawAreaCanvas.Children.Add(fifthVerticalLine);

            //見出しを書く
            titleTextBlock = new TextBlock();
            // Each header block is sized to its column width and the header height, so it fills
            // one header cell. Its look comes from the PrintTextBlockHeader application resource;
            // if that key is missing, the indexer returns null and Style is left null.
            titleTextBlock.Text = POINT_NUMBER;
            titleTextBlock.Width = FRAME_COLUMN_WIDTH1;
            titleTextBlock.Height = FRAME_HEADER_HEIGHT;
            titleTextBlock.Style = System.Windows.Application.Current.Resources["PrintTextBlockHeader"] as Style;
            Canvas.SetTop(titleTextBlock, FRAME_TOP_LEFT_Y);
            Canvas.SetLeft(titleTextBlock, FRAME_TOP_LEFT_X);
            drawAreaCanvas.Children.Add(titleTextBlock);

            titleTextBlock = new TextBlock();
            titleTextBlock.Text = POINT_MASTER;
            titleTextBlock.Width = FRAME_COLUMN_WIDTH2;
            titleTextBlock.Height = FRAME_HEADER_HEIGHT;
            titleTextBlock.Style = System.Windows.Application.Current.Resources["PrintTextBlockHeader"] as Style;
            Canvas.SetTop(titleTextBlock, FRAME_TOP_LEFT_Y);
            Canvas.SetLeft(titleTextBlock, FRAME_COLUMN_WIDTH1);
            drawAreaCanvas.Children.Add(titleTextBlock);

            titleTextBlock = new TextBlock();
            titleTextBlock.Text = POINT_SLAVE;
            titleTextBlock.Width = FRAME_COLUMN_WIDTH3;
            titleTextBlock.Height = FRAME_HEADER_HEIGHT;
            titleTextBlock.Style = System.Windows.Application.Current.Resources["PrintTextBlockHeader"] as Style;
            Canvas.SetTop(titleTextBlock, FRAME_TOP_LEFT_Y);
            Canvas.SetLeft(titleTextBlock, FRAME_COLUMN_WIDTH1 + FRAME_COLUMN_WIDTH2);
            drawAreaCanvas.Children.Add(titleTextBlock);

            titleTextBlock = new TextBlock();
            titleTextBlock.Text = POINT_INTERPOLATION;
            titleTextBlock.Width = FRAME_COLUMN_WIDTH4;
            titleTextBlock.Height = FRAME_HEADER_HEIGHT;
            titleTextBlock.Style = System.Windows.Application.Current.Resources["PrintTextBlockHeader"] as Style;
            Canvas.SetTop(titleTextBlock, FRAME_TOP_LEFT_Y);
            Canvas.SetLeft(titleTextBlock, FRAME_COLUMN_WIDTH1 + FRAME_COLUMN_WIDTH2
                + FRAME_COLUMN_WIDTH3);
            drawAreaCanvas.Children.Add(titleTextBlock);

            // Displayed point numbers start at 1 and grow by one per row, so row i shows i + 1.
            int outputPointNum = 1;
            for (int i = 0; i < MaxRowCount; i++)
            {
                // The loop stops at the end of the copied data. Grid rows beyond it keep their
                // ruled lines but receive no text.
                if (i >= MasterPositionList.Count)
                {
                    break;
                }
                TextBlock pointNoTextBlock = new TextBlock();
                pointNoTextBlock.Text = outputPointNum.ToString();
                pointNoTextBlock.Width = FRAME_COLUMN_WIDTH1 ;
                pointNoTextBlock.Height = FRAME_ROW_HEIGHT;
                pointNoTextBlock.Style = System.Windows.Application.Current.Resources["PrintTextBlock"] as Style;
                // Row i's text top is 42 + 17 * i; row 0 is at 42 and row 3 at 93. Each block is
                // one row high, so it fills the cell between the line above and the line below.
                Canvas.SetTop(pointNoTextBlock, FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT + FRAME_ROW_HEIGHT * (i));
                Canvas.SetLeft(pointNoTextBlock, FRAME_TOP_LEFT_X);
                drawAreaCanvas.Children.Add(pointNoTextBlock);

                TextBlock masterTextBlock = new TextBlock();
                // The master, slave and interpolation values go into columns two to four, at left
                // edges 39, 273 and 507. These match the separator positions drawn above.
                masterTextBlock.Text = MasterPositionList[i];
                masterTextBlock.Width = FRAME_COLUMN_WIDTH2;
                masterTextBlock.Height = FRAME_ROW_HEIGHT;
                masterTextBlock.Style = System.Windows.Application.Current.Resources["PrintTextBlock"] as Style;
                Canvas.SetTop(masterTextBlock, FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT +  FRAME_ROW_HEIGHT * (i));
                Canvas.SetLeft(masterTextBlock, FRAME_COLUMN_WIDTH1);
                drawAreaCanvas.Children.Add(masterTextBlock);

                TextBlock slaveTextBlock = new TextBlock();
                slaveTextBlock.Text = SlavePositionList[i];
                slaveTextBlock.Width = FRAME_COLUMN_WIDTH3;
                slaveTextBlock.Height = FRAME_ROW_HEIGHT;
                slaveTextBlock.Style = System.Windows.Application.Current.Resources["PrintTextBlock"] as Style;
                Canvas.SetTop(slaveTextBlock, FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT +  FRAME_ROW_HEIGHT * (i));
                Canvas.SetLeft(slaveTextBlock, FRAME_COLUMN_WIDTH1 + FRAME_COLUMN_WIDTH2);
                drawAreaCanvas.Children.Add(slaveTextBlock);

                TextBlock outputTextBlock = new TextBlock();
                // The fourth column holds the interpolation type from the third list, under the
                // POINT_INTERPOLATION header.
                outputTextBlock.Text = InterpolationTypeList[i];
                outputTextBlock.Width = FRAME_COLUMN_WIDTH4;
                outputTextBlock.Height = FRAME_ROW_HEIGHT;
                outputTextBlock.Style = System.Windows.Application.Current.Resources["PrintTextBlock"] as Style;
                Canvas.SetTop(outputTextBlock, FRAME_TOP_LEFT_Y + FRAME_HEADER_HEIGHT +  FRAME_ROW_HEIGHT * (i));
                Canvas.SetLeft(outputTextBlock, FRAME_COLUMN_WIDTH1 + FRAME_COLUMN_WIDTH2
                    + FRAME_COLUMN_WIDTH3);
                drawAreaCanvas.Children.Add(outputTextBlock);

                outputPointNum = outputPointNum + 1 ;
            }

            // The page number is set to 1 every time the table is drawn, and nothing in this class
            // changes it later.
            PrintPageNumber = 1;

            // The text blocks already hold their strings, so the lists are emptied once drawing is
            // done. Any later run of this handler would draw the grid and headers but no data
            // rows.
            MasterPositionList.Clear();
            SlavePositionList.Clear();
            InterpolationTypeList.Clear();

        }

        /// <summary>
        /// Child Canvasの描画するもののクリア
        /// </summary>
        public void ChildrenClear()
        {
            // Removes the title, grid, headers and rows together. Nothing in this class redraws
            // them, so the canvas stays blank until new children are added.
            this.drawAreaCanvas.Children.Clear();
        }
    }
}
