/*
 * Fills a WPF window with WinForms line charts of per-record measurement values, with the record
 * index on the X axis. The constructor picks one of two paths. If
 * ObdeLorChartViewModel.DrawInstance is set, all six charts are prepared and drawn from its
 * PosDataList. Otherwise only the first three charts are prepared and drawn from the shared
 * ObdeLorData.Instance. Both drawing methods parse each record, build fresh series, track value
 * ranges, and then derive each chart's Y limits, scroll view and tick interval from those ranges.
 * The ch array is the shared state: iniChart and iniChart2 must fill it before either drawing
 * method runs.
 */
namespace ZalroRo.DataEditingSoftware.Views
{
    using ZalroRo.DataEditingSoftware.ViewModels;
    using ZalroRo.DataEditingSoftware.ViewModels.ObdeLor;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using ZalroRo.Application.Windows;


    public partial class ObdeLorChartWindow : WindowBase
    {
        #region Public Methods

        /// <summary>Removes the minimize and maximize boxes once the window handle has been created.</summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The native window handle exists only from OnSourceInitialized onward, so the style
            // edit is done here and not in the constructor.
            var interop = new WindowInteropHelper(this);
            var hwnd = interop.Handle;

            // Read-modify-write. The current style is read, only the bits in WS_MAX_MINBOX are
            // cleared, and the result is written back, so every other style bit is kept.
            var style = GetWindowLong(hwnd, GWL_STYLE);
            style &= ~(WS_MAX_MINBOX);
            SetWindowLong(hwnd, GWL_STYLE, style);
        }

        // Windowのスタイルを取得するインポート
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);

        // Windowのスタイルを変更するインポート
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);

        private const int GWL_STYLE = -16; // スタイル変更を指定する定数
        private const int WS_SYSMENU = 0x00080000; // システムメニューのスタイルを定義する定数
        /// <summary>
        /// Bit mask cleared from the window style in OnSourceInitialized.
        /// </summary>
        private const int WS_MAX_MINBOX = 196608;



        /// <summary>Initializes a new instance of the ObdeLorChartWindow class.</summary>
        public ObdeLorChartWindow()
        {
            // Must run first, because iniChart and iniChart2 read the chart hosts out of grid1 and
            // grid2, which InitializeComponent creates.
            this.InitializeComponent();

            // A non-null DrawInstance means the window was opened from saved data. Then all six
            // charts are set up and filled from it. Otherwise only the three left-hand charts are
            // set up and filled from the live ObdeLorData.
            var vm = ObdeLorChartViewModel.DrawInstance;
            // Read here only for the null check in the else branch; UpdateChartData fetches the
            // instance again itself.
            var data = ZalroRo.Application.Data.ObdeLorData.Instance;
            if (vm != null)
            {
                // The flag is set on the shared Instance, not on vm.
                ObdeLorChartViewModel.Instance.AddVisibility = true;
                // Marks the saved-data path so that OnClosed leaves the shared Instance alone.
                this.drawflag = true;
                this.iniChart();
                this.iniChart2();

                // drawfiledata touches ch[0] through ch[5], so iniChart and iniChart2 must both
                // have run before it.
                this.drawfiledata(vm);
                // DrawInstance is cleared once used, so a later window opened without a new
                // DrawInstance takes the live-data path.
                ObdeLorChartViewModel.DestroyDrawInstance();
            }
            else
            {
                this.iniChart();
                if (data != null)
                {
                    // If PosDataList is empty, UpdateChartData returns at once and each chart
                    // keeps the single (0,0) placeholder point added by iniChart.
                    this.UpdateChartData();
                }
            }
        }
        #endregion

        #region class変数
        /// <summary>
        /// Set to true only when the constructor took the DrawInstance path; read in OnClosed.
        /// </summary>
        private bool drawflag;

        /// <summary>
        /// Six chart slots: 0 to 2 come from grid1 and 3 to 5 from grid2. On the live-data path
        /// only slots 0 to 2 are filled, and 3 to 5 stay null.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Chart[] ch = new System.Windows.Forms.DataVisualization.Charting.Chart[6];
        #endregion

        #region Protected Methods

        /// <summary>Raises the Closed event.</summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (!this.drawflag)
            {
                // The shared Instance is destroyed only for a window that showed live data; a
                // window drawn from DrawInstance leaves it in place.
                ObdeLorChartViewModel.DestroyInstance();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>chartの初期化処理を行います</summary>
        private void iniChart()
        {
            //chartに軸とSeriesの追加
            for (int i = 0; i < 3; i++)
            {
                //gridにchartの設定の反映
                var host = (System.Windows.Forms.Integration.WindowsFormsHost)this.grid1.Children[i];
                // grid1 needs at least three children, each a WindowsFormsHost whose Child is a
                // Chart; otherwise the index or the cast throws.
                this.ch[i] = (System.Windows.Forms.DataVisualization.Charting.Chart)host.Child;

                // Everything below addresses ChartAreas[0], so these settings land on this new
                // area only if the chart had no area before.
                this.ch[i].ChartAreas.Add("ChartArea");

                var x = this.ch[i].ChartAreas[0].AxisX;
                var y = this.ch[i].ChartAreas[0].AxisY;
                // Clearing before adding makes the new series Series[0], which later code relies
                // on.
                this.ch[i].Series.Clear();
                this.ch[i].Series.Add("Series");

                this.ch[i].ChartAreas[0].AxisX.StripLines.Clear();
                this.ch[i].ChartAreas[0].AxisY.StripLines.Clear();


                this.ch[i].Series[0].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;

                x.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
                // The view starts 10 X units wide with a tick every 1 unit (10 / 10). Labels use
                // f0 because X is a whole record index.
                x.ScaleView.Size = 10;
                x.IsMarginVisible = false;
                x.ScaleView.Zoomable = true;
                x.Interval = x.ScaleView.Size / 10;
                x.ScaleView.Position = 0;
                x.LabelStyle.Format = "f0";


                // ScrollBarの表示を有効にします。
                x.ScrollBar.Enabled = true;
                // ScrollBarが軸ラベルの内側に表示されるという指定を無効にします。
                //             その結果、ScrollBarは軸上に表示されます。
                x.ScrollBar.IsPositionedInside = false;
                // スクロールボタンに“小”というスタイルを設定します。
                x.ScrollBar.ButtonStyle = System.Windows.Forms.DataVisualization.Charting.ScrollBarButtonStyles.SmallScroll;
                // スクロール対象の範囲が最小範囲より小さい場合、
                // ScrollBarがすぐ消えてしまう現象を防ぎます。
                x.ScaleView.SmallScrollSize = double.NaN;
                x.ScaleView.SmallScrollMinSize = 1;


                y.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
                // The view starts 2 Y units tall with a tick every 0.4 units (2 / 5). The drawing
                // methods later replace both values with ranges taken from the data.
                y.ScaleView.Size = 2;
                y.Interval = y.ScaleView.Size / 5;
                y.ScaleView.Position = 0;

                // ScrollBarの表示を有効にします。
                y.ScrollBar.Enabled = true;
                // ScrollBarが軸ラベルの内側に表示されるという指定を無効にします。
                //             その結果、ScrollBarは軸上に表示されます。
                y.ScrollBar.IsPositionedInside = false;
                // スクロールボタンに“小”というスタイルを設定します。
                y.ScrollBar.ButtonStyle = System.Windows.Forms.DataVisualization.Charting.ScrollBarButtonStyles.SmallScroll;
                // スクロール対象の範囲が最小範囲より小さい場合、
                // ScrollBarがすぐ消えてしまう現象を防ぎます。
                y.ScaleView.SmallScrollSize = double.NaN;
                // The smallest Y scroll step is 0.1, against 1 on the X axis.
                y.ScaleView.SmallScrollMinSize = 0.1;
                // Placeholder point. UpdateChartData and drawfiledata clear all series on charts 0
                // to 2 before adding real data, so this point does not remain next to the data.
                this.ch[i].Series[0].Points.AddXY(0, 0);
            }

            // Y label format for Positioning Time
            this.ch[0].ChartAreas[0].AxisY.LabelStyle.Format = "f2";
            // Y label format for Chattering
            this.ch[1].ChartAreas[0].AxisY.LabelStyle.Format = "f0";
            // Y label format for Absolute Value of Torque
            this.ch[2].ChartAreas[0].AxisY.LabelStyle.Format = "f1";

            // Titles[0] below refers to these titles only while each chart had none before.
            this.ch[0].Titles.Add("Positioning Time");
            this.ch[1].Titles.Add("Chattering");
            this.ch[2].Titles.Add("Absolute Value of Torque");

            this.ch[0].Titles[0].Alignment = System.Drawing.ContentAlignment.TopCenter;
            this.ch[1].Titles[0].Alignment = System.Drawing.ContentAlignment.TopCenter;
            this.ch[2].Titles[0].Alignment = System.Drawing.ContentAlignment.TopCenter;
        }

        /// <summary>
        /// Applies the same setup as iniChart to ch[3] to ch[5], taken from grid2 with the offset i
        /// - 3. Differences: all three get an f1 Y label format (ch[3] is then set to f0), and they
        /// get X axis titles instead of chart titles. Only the DrawInstance path calls it.
        /// </summary>
        private void iniChart2()
        {
            //chartに軸とSeriesの追加
            for (int i = 3; i < 6; i++)
            {
                //gridにchartの設定の反映
                var host = (System.Windows.Forms.Integration.WindowsFormsHost)this.grid2.Children[i - 3];
                // grid2 needs at least three WindowsFormsHost children holding Chart controls.
                this.ch[i] = (System.Windows.Forms.DataVisualization.Charting.Chart)host.Child;

                this.ch[i].ChartAreas.Add("ChartArea");

                var x = this.ch[i].ChartAreas[0].AxisX;
                var y = this.ch[i].ChartAreas[0].AxisY;
                this.ch[i].Series.Clear();
                this.ch[i].Series.Add("Series");

                this.ch[i].ChartAreas[0].AxisX.StripLines.Clear();
                this.ch[i].ChartAreas[0].AxisY.StripLines.Clear();

                this.ch[i].Series[0].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;

                x.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
                x.ScaleView.Size = 10;
                x.IsMarginVisible = false;
                x.ScaleView.Zoomable = true;
                x.Interval = x.ScaleView.Size / 10;
                x.ScaleView.Position = 0;
                x.LabelStyle.Format = "f0";
                // ScrollBarの表示を有効にします。
                x.ScrollBar.Enabled = true;
                // ScrollBarが軸ラベルの内側に表示されるという指定を無効にします。
                //             その結果、ScrollBarは軸上に表示されます。
                x.ScrollBar.IsPositionedInside = false;
                // スクロールボタンに“小”というスタイルを設定します。
                x.ScrollBar.ButtonStyle = System.Windows.Forms.DataVisualization.Charting.ScrollBarButtonStyles.SmallScroll;
                // スクロール対象の範囲が最小範囲より小さい場合、
                // ScrollBarがすぐ消えてしまう現象を防ぎます。
                x.ScaleView.SmallScrollSize = double.NaN;
                x.ScaleView.SmallScrollMinSize = 1;

                y.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
                y.ScaleView.Size = 2;
                y.Interval = y.ScaleView.Size / 5;
                y.ScaleView.Position = 0;
                // ch[3] overrides this with f0 after the loop.
                y.LabelStyle.Format = "f1";
                // ScrollBarの表示を有効にします。
                y.ScrollBar.Enabled = true;
                // ScrollBarが軸ラベルの内側に表示されるという指定を無効にします。
                //             その結果、ScrollBarは軸上に表示されます。
                y.ScrollBar.IsPositionedInside = false;
                // スクロールボタンに“小”というスタイルを設定します。
                y.ScrollBar.ButtonStyle = System.Windows.Forms.DataVisualization.Charting.ScrollBarButtonStyles.SmallScroll;
                // スクロール対象の範囲が最小範囲より小さい場合、
                // ScrollBarがすぐ消えてしまう現象を防ぎます。
                y.ScaleView.SmallScrollSize = double.NaN;
                y.ScaleView.SmallScrollMinSize = 0.1;
                this.ch[i].Series[0].Points.AddXY(0, 0);
            }

            // Y label format for Auto Tuning Level
            this.ch[3].ChartAreas[0].AxisY.LabelStyle.Format = "f0";

            // X Title Configuration for Auto Tuning Level
            this.ch[3].ChartAreas[0].AxisX.Title = "Auto Tuning Level";
            // X Title Configuration for Speed Integral
            this.ch[4].ChartAreas[0].AxisX.Title = "Speed Integral";
            // X Title Configuration for Position Gain
            this.ch[5].ChartAreas[0].AxisX.Title = "Position Gain";

        }
        /// <summary>測定データでグラフを更新します</summary>
        private void UpdateChartData()
        {
            // Reads the singleton again and returns without changing the charts if it is null or
            // has no records.
            var data = ZalroRo.Application.Data.ObdeLorData.Instance;
            if (data == null)
            {
                return;
            }

            var count = data.PosDataList.Count;
            if (count == 0)
            {
                return;
            }

            // Removes the iniChart placeholder series from the three live charts.
            this.ch[0].Series.Clear();
            this.ch[1].Series.Clear();
            this.ch[2].Series.Clear();

            //Seriesを作成
            var ser1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            // ser1 to ser4 hold time, chat, |ptrq| and |ntrq|. ser5 is the horizontal reference
            // line drawn on ch[0].
            var ser2 = new System.Windows.Forms.DataVisualization.Charting.Series();
            var ser3 = new System.Windows.Forms.DataVisualization.Charting.Series();
            var ser4 = new System.Windows.Forms.DataVisualization.Charting.Series();
            var ser5 = new System.Windows.Forms.DataVisualization.Charting.Series();

            // The trackers start at the opposite extreme, so the first compared value replaces
            // them. ax3 and ix3 are shared by both torque series, so the ch[2] range covers both.
            double ax1 = double.MinValue, ix1 = double.MaxValue;
            int ax2 = int.MinValue;
            double ax3 = double.MinValue, ix3 = double.MaxValue;
            int index = 0;
            // Up to three records all count toward the ranges. From four records on, records 0 to
            // 2 are plotted but skipped when computing ranges. For example, with 5 records,
            // records 3 and 4 alone set the Y limits.
            if (count < 4)
            {
                for (; index < count; index++)
                {
                    // double.Parse and int.Parse use the current culture and throw on text that is
                    // not a number, which stops the drawing part way through.
                    double val = double.Parse(data.PosDataList[index].time);
                    ser1.Points.AddXY(index, val);
                    if (ax1 < val)
                    {
                        ax1 = val;
                    }

                    if (ix1 > val)
                    {
                        ix1 = val;
                    }

                    int ival = int.Parse(data.PosDataList[index].chat);
                    ser2.Points.AddXY(index, ival);
                    if (ax2 < ival)
                    {
                        ax2 = ival;
                    }

                    // Torque is plotted as a magnitude, so positive and negative values share one
                    // non-negative axis.
                    val = Math.Abs(double.Parse(data.PosDataList[index].ptrq));
                    ser3.Points.AddXY(index, val);
                    if (ax3 < val)
                    {
                        ax3 = val;
                    }
                    if (ix3 > val)
                    {
                        ix3 = val;
                    }
                    val = Math.Abs(double.Parse(data.PosDataList[index].ntrq));
                    ser4.Points.AddXY(index, val);
                    if (ax3 < val)
                    {
                        ax3 = val;
                    }

                    if (ix3 > val)
                    {
                        ix3 = val;
                    }
                }
            }
            else
            {
                // 先頭3件は軸範囲の計算に含めません
                for (; index < 3; index++)
                {
                    double val = double.Parse(data.PosDataList[index].time);
                    ser1.Points.AddXY(index, val);
                    int ival = int.Parse(data.PosDataList[index].chat);
                    ser2.Points.AddXY(index, ival);
                    val = Math.Abs(double.Parse(data.PosDataList[index].ptrq));
                    ser3.Points.AddXY(index, val);
                    val = Math.Abs(double.Parse(data.PosDataList[index].ntrq));
                    ser4.Points.AddXY(index, val);
                }

                // index carries on from 3, and after this loop it equals count.
                for (; index < count; index++)
                {
                    double val = double.Parse(data.PosDataList[index].time);
                    ser1.Points.AddXY(index, val);
                    if (ax1 < val)
                    {
                        ax1 = val;
                    }

                    if (ix1 > val)
                    {
                        ix1 = val;
                    }

                    int ival = int.Parse(data.PosDataList[index].chat);
                    ser2.Points.AddXY(index, ival);
                    if (ax2 < ival)
                    {
                        ax2 = ival;
                    }

                    val = Math.Abs(double.Parse(data.PosDataList[index].ptrq));
                    ser3.Points.AddXY(index, val);
                    if (ax3 < val)
                    {
                        ax3 = val;
                    }
                    if (ix3 > val)
                    {
                        ix3 = val;
                    }
                    val = Math.Abs(double.Parse(data.PosDataList[index].ntrq));
                    ser4.Points.AddXY(index, val);
                    if (ax3 < val)
                    {
                        ax3 = val;
                    }

                    if (ix3 > val)
                    {
                        ix3 = val;
                    }
                }
            }

            //表示させる 
            this.ch[0].Series.Add(ser1);
            this.ch[1].Series.Add(ser2);
            this.ch[2].Series.Add(ser3);
            // ch[2] gets two series: ser3 becomes Series[0] and ser4 becomes Series[1].
            this.ch[2].Series.Add(ser4);

            // The parsed value picks the rounding precision below and is also the height of the
            // reference line.
            double move = double.Parse(data.movetimeTextBox);
            // Y limits for ch[0] at one decimal: the maximum is ax1 plus 1% rounded up, and the
            // minimum is ix1 less 1% truncated. For example, ax1 = 0.52 gives ceil(5.252) / 10 =
            // 0.6, and ix1 = 0.31 gives (int)3.069 / 10 = 0.3.
            if (move >= 0.1)
            {
                this.ch[0].ChartAreas[0].AxisY.Maximum = Math.Ceiling(ax1 * 10.1) / 10;
                this.ch[0].ChartAreas[0].AxisY.Minimum = (int)(ix1 * 9.9) / 10d;
            }
            else
            {
                // Same rule at two decimals for small values. For example, ax1 = 0.052 gives
                // ceil(5.252) / 100 = 0.06, and ix1 = 0.031 gives (int)3.069 / 100 = 0.03.
                this.ch[0].ChartAreas[0].AxisY.Maximum = Math.Ceiling(ax1 * 101) / 100;
                this.ch[0].ChartAreas[0].AxisY.Minimum = (int)(ix1 * 99) / 100d;
            }

            // The chattering axis always runs from 0 to at least 5. A peak of 2 still gives 0 to
            // 5.
            if (ax2 < 5)
            {
                ax2 = 5;
            }
            this.ch[1].ChartAreas[0].AxisY.Maximum = ax2;
            this.ch[1].ChartAreas[0].AxisY.Minimum = 0;

            // Uses the same one-decimal rule as ch[0]. For example, a peak torque of 3.7 gives
            // ceil(37.37) / 10 = 3.8.
            this.ch[2].ChartAreas[0].AxisY.Maximum = Math.Ceiling(ax3 * 10.1) / 10;
            this.ch[2].ChartAreas[0].AxisY.Minimum = (int)(ix3 * 9.9) / 10d;

            // For each chart, the X view spans all records (index == count) with ten ticks, so 50
            // records give a tick every 5. The Y view spans exactly Minimum to Maximum with five
            // ticks and starts at Minimum.
            for (int i = 0; i < 3; i++)
            {
                this.ch[i].Series[0].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
                // 表示する幅を設定します。
                this.ch[i].ChartAreas[0].AxisX.ScaleView.Size = index;
                // 目盛り間隔を指定します。
                this.ch[i].ChartAreas[0].AxisX.Interval = this.ch[i].ChartAreas[0].AxisX.ScaleView.Size / 10;

                // 幅を設定します。
                this.ch[i].ChartAreas[0].AxisY.ScaleView.Size = Math.Abs(this.ch[i].ChartAreas[0].AxisY.Maximum - this.ch[i].ChartAreas[0].AxisY.Minimum);
                // 目盛り間隔を指定します。
                this.ch[i].ChartAreas[0].AxisY.Interval = this.ch[i].ChartAreas[0].AxisY.ScaleView.Size / 5;
                // 領域の下端からの位置を指定します。
                this.ch[i].ChartAreas[0].AxisY.ScaleView.Position = this.ch[i].ChartAreas[0].AxisY.Minimum;
            }

            // Series[1] is ser4, which the loop above did not cover.
            this.ch[2].Series[1].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;

            //LimitLine
            if (this.ch[0].ChartAreas[0].AxisY.Maximum < move)
            {
                ser5.Points.AddXY(0, this.ch[0].ChartAreas[0].AxisY.Maximum);
                ser5.Points.AddXY(count, this.ch[0].ChartAreas[0].AxisY.Maximum);
                ser5.BorderWidth = 3;
            }
            else if (this.ch[0].ChartAreas[0].AxisY.Minimum > move)
            {
                ser5.Points.AddXY(0, this.ch[0].ChartAreas[0].AxisY.Minimum);
                ser5.Points.AddXY(count, this.ch[0].ChartAreas[0].AxisY.Minimum);
                ser5.BorderWidth = 3;
            }
            else
            {
                // Inside the limits, the line sits at the reference value with the default width.
                ser5.Points.AddXY(0, data.movetimeTextBox);
                ser5.Points.AddXY(count, data.movetimeTextBox);
            }

            ser5.Color = System.Drawing.Color.Red;
            ser5.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
            // Added after the axis loop, so ser5 is Series[1] of ch[0] and keeps its own red
            // colour and type.
            this.ch[0].Series.Add(ser5);
        }


        /// <summary>ファイルのデータでグラフを更新します</summary>
        private void drawfiledata(ObdeLorChartViewModel vm)
        {
            // Follows UpdateChartData but reads vm.PosDataList, fills all six charts and draws no
            // reference line. Time, Chat, Ptrq and Ntrq are parsed from text, while Atlv, Sint and
            // Pgin are used directly as numbers.
            if (vm == null)
            {
                return;
            }

            var count = vm.PosDataList.Count;
            if (count == 0)
            {
                return;
            }

            this.ch[0].Series.Clear();
            this.ch[1].Series.Clear();
            this.ch[2].Series.Clear();
            this.ch[3].Series.Clear();
            this.ch[4].Series.Clear();
            // Removes the placeholder series that iniChart and iniChart2 put on all six charts.
            this.ch[5].Series.Clear();

            //Seriesを作成
            var ser1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            var ser2 = new System.Windows.Forms.DataVisualization.Charting.Series();
            var ser3 = new System.Windows.Forms.DataVisualization.Charting.Series();
            var ser4 = new System.Windows.Forms.DataVisualization.Charting.Series();
            var ser5 = new System.Windows.Forms.DataVisualization.Charting.Series();
            var ser6 = new System.Windows.Forms.DataVisualization.Charting.Series();
            // ser1 Atlv goes to ch[3], ser2 Time to ch[0], ser3 Chat to ch[1], ser4 and ser5
            // torque to ch[2], ser6 Sint to ch[4], and ser7 Pgin to ch[5].
            var ser7 = new System.Windows.Forms.DataVisualization.Charting.Series();

            // voltax and voltin track the Atlv range, which sets the ch[3] Y limits.
            int voltax = int.MinValue, voltin = int.MaxValue;
            double ax1 = double.MinValue, ix1 = double.MaxValue;
            int ax2 = int.MinValue;
            double ax3 = double.MinValue, ix3 = double.MaxValue;
            double ax4 = double.MinValue, ix4 = double.MaxValue;
            double ax5 = double.MinValue, ix5 = double.MaxValue;

            int index = 0;
            // Applies the same rule as in UpdateChartData: with four or more records, the first
            // three are plotted but left out of every range.
            if (count < 4)
            {
                for (; index < count; index++)
                {
                    int ival = vm.PosDataList[index].Atlv;
                    ser1.Points.AddXY(index, ival);
                    if (voltax < ival)
                    {
                        voltax = ival;
                    }

                    if (voltin > ival)
                    {
                        voltin = ival;
                    }

                    double val = double.Parse(vm.PosDataList[index].Time);
                    ser2.Points.AddXY(index, val);
                    if (ax1 < val)
                    {
                        ax1 = val;
                    }

                    if (ix1 > val)
                    {
                        ix1 = val;
                    }

                    ival = int.Parse(vm.PosDataList[index].Chat);
                    ser3.Points.AddXY(index, ival);
                    if (ax2 < ival)
                    {
                        ax2 = ival;
                    }

                    val = Math.Abs(double.Parse(vm.PosDataList[index].Ptrq));
                    ser4.Points.AddXY(index, val);
                    if (ax3 < val)
                    {
                        ax3 = val;
                    }
                    if (ix3 > val)
                    {
                        ix3 = val;
                    }
                    val = Math.Abs(double.Parse(vm.PosDataList[index].Ntrq));
                    ser5.Points.AddXY(index, val);
                    if (ax3 < val)
                    {
                        ax3 = val;
                    }

                    if (ix3 > val)
                    {
                        ix3 = val;
                    }
                    // Sint and Pgin are plotted as magnitudes, like the torques.
                    val = Math.Abs(vm.PosDataList[index].Sint);
                    ser6.Points.AddXY(index, val);
                    if (ax4 < val)
                    {
                        ax4 = val;
                    }

                    if (ix4 > val)
                    {
                        ix4 = val;
                    }

                    val = Math.Abs(vm.PosDataList[index].Pgin);
                    ser7.Points.AddXY(index, val);
                    if (ax5 < val)
                    {
                        ax5 = val;
                    }

                    if (ix5 > val)
                    {
                        ix5 = val;
                    }
                }
            }
            else
            {
                // 先頭3件は軸範囲の計算に含めません
                for (; index < 3; index++)
                {
                    int ival = vm.PosDataList[index].Atlv;
                    ser1.Points.AddXY(index, ival);
                    double val = double.Parse(vm.PosDataList[index].Time);
                    ser2.Points.AddXY(index, val);
                    ival = int.Parse(vm.PosDataList[index].Chat);
                    ser3.Points.AddXY(index, ival);
                    val = Math.Abs(double.Parse(vm.PosDataList[index].Ptrq));
                    ser4.Points.AddXY(index, val);
                    val = Math.Abs(double.Parse(vm.PosDataList[index].Ntrq));
                    ser5.Points.AddXY(index, val);
                    val = Math.Abs(vm.PosDataList[index].Sint);
                    ser6.Points.AddXY(index, val);
                    val = Math.Abs(vm.PosDataList[index].Pgin);
                    ser7.Points.AddXY(index, val);
                }

                for (; index < count; index++)
                {
                    int ival = vm.PosDataList[index].Atlv;
                    ser1.Points.AddXY(index, ival);
                    if (voltax < ival)
                    {
                        voltax = ival;
                    }

                    if (voltin > ival)
                    {
                        voltin = ival;
                    }

                    double val = double.Parse(vm.PosDataList[index].Time);
                    ser2.Points.AddXY(index, val);
                    if (ax1 < val)
                    {
                        ax1 = val;
                    }

                    if (ix1 > val)
                    {
                        ix1 = val;
                    }

                    ival = int.Parse(vm.PosDataList[index].Chat);
                    ser3.Points.AddXY(index, ival);
                    if (ax2 < ival)
                    {
                        ax2 = ival;
                    }

                    val = Math.Abs(double.Parse(vm.PosDataList[index].Ptrq));
                    ser4.Points.AddXY(index, val);
                    if (ax3 < val)
                    {
                        ax3 = val;
                    }
                    if (ix3 > val)
                    {
                        ix3 = val;
                    }
                    val = Math.Abs(double.Parse(vm.PosDataList[index].Ntrq));
                    ser5.Points.AddXY(index, val);
                    if (ax3 < val)
                    {
                        ax3 = val;
                    }

                    if (ix3 > val)
                    {
                        ix3 = val;
                    }
                    val = Math.Abs(vm.PosDataList[index].Sint);
                    ser6.Points.AddXY(index, val);
                    if (ax4 < val)
                    {
                        ax4 = val;
                    }

                    if (ix4 > val)
                    {
                        ix4 = val;
                    }

                    val = Math.Abs(vm.PosDataList[index].Pgin);
                    ser7.Points.AddXY(index, val);
                    if (ax5 < val)
                    {
                        ax5 = val;
                    }

                    if (ix5 > val)
                    {
                        ix5 = val;
                    }
                }
            }

            //表示させる 
            this.ch[0].Series.Add(ser2);
            this.ch[1].Series.Add(ser3);
            this.ch[2].Series.Add(ser4);
            this.ch[2].Series.Add(ser5);
            this.ch[3].Series.Add(ser1);
            this.ch[4].Series.Add(ser6);
            this.ch[5].Series.Add(ser7);

            // Unlike UpdateChartData, the maximum is ax1 × 1.01 rounded to two decimals (midpoint
            // away from zero), and the minimum always uses two decimals whatever the travel time.
            // For example, ax1 = 0.523 gives Math.Round(0.52823, 2) = 0.53.
            this.ch[0].ChartAreas[0].AxisY.Maximum = Math.Round((ax1 * 1.01), 2, MidpointRounding.AwayFromZero);
            this.ch[0].ChartAreas[0].AxisY.Minimum = (int)(ix1 * 99) / 100d;

            // Uses the same 0-to-at-least-5 chattering axis as the live path.
            if (ax2 < 5)
            {
                ax2 = 5;
            }
            this.ch[1].ChartAreas[0].AxisY.Maximum = ax2;
            this.ch[1].ChartAreas[0].AxisY.Minimum = 0;

            this.ch[2].ChartAreas[0].AxisY.Maximum = Math.Ceiling(ax3 * 10.1) / 10;
            this.ch[2].ChartAreas[0].AxisY.Minimum = (int)(ix3 * 9.9) / 10d;

            // Atlv is an integer, so its axis is padded by one unit on each side. Values 3 to 7
            // give 2 to 8.
            this.ch[3].ChartAreas[0].AxisY.Maximum = voltax + 1;
            this.ch[3].ChartAreas[0].AxisY.Minimum = voltin - 1;

            // Raising ix4 to 1 keeps the Minimum (ix4 - 1) at 0 or above. For example, Sint values
            // 0.4 to 12 give an axis from 0 to 13.
            if (ix4 < 1)
            {
                ix4 = 1;
            }
            this.ch[4].ChartAreas[0].AxisY.Maximum = ax4 + 1;
            this.ch[4].ChartAreas[0].AxisY.Minimum = ix4 - 1;

            // Applies the same floor to Pgin, so ch[5] never starts below 0.
            if (ix5 < 1)
            {
                ix5 = 1;
            }
            this.ch[5].ChartAreas[0].AxisY.Maximum = ax5 + 1;
            this.ch[5].ChartAreas[0].AxisY.Minimum = ix5 - 1;

            // Applies the same X and Y view, interval and position rules as UpdateChartData, now
            // to all six charts.
            for (int i = 0; i < 6; i++)
            {
                this.ch[i].Series[0].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
                // 表示する幅を設定します。
                this.ch[i].ChartAreas[0].AxisX.ScaleView.Size = index;
                // 目盛り間隔を指定します。
                this.ch[i].ChartAreas[0].AxisX.Interval = this.ch[i].ChartAreas[0].AxisX.ScaleView.Size / 10;

                // 幅を設定します。
                this.ch[i].ChartAreas[0].AxisY.ScaleView.Size = Math.Abs(this.ch[i].ChartAreas[0].AxisY.Maximum - this.ch[i].ChartAreas[0].AxisY.Minimum);
                // 目盛り間隔を指定します。
                this.ch[i].ChartAreas[0].AxisY.Interval = this.ch[i].ChartAreas[0].AxisY.ScaleView.Size / 5;
                // 領域の下端からの位置を指定します。
                this.ch[i].ChartAreas[0].AxisY.ScaleView.Position = this.ch[i].ChartAreas[0].AxisY.Minimum;
            }

            // Series[1] of ch[2] is ser5, the second torque series.
            this.ch[2].Series[1].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;

        }

        #endregion
    }
}
