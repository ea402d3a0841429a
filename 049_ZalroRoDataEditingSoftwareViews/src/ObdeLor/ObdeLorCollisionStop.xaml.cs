/*
 * Hosts two WinForms charts inside this WPF window and drives them from a polling loop: an upper
 * chart (osc) with up to three torque curves and a lower chart (sub) with two margin curves. Once
 * the source is initialized, the view model is read from DataContext and DeviceStatusasync starts
 * looping: it waits, calls vm.VMTimerEvent, then runs UpdateOscData on a worker task, which asks
 * the view model to build the series and queues the chart changes back on the Dispatcher. Dragging
 * and wheeling either chart changes the shared X position and the time-scale index, and both
 * charts are kept in step. Closing sets vm.endWindow and waits for the loop to clear it before the
 * charts and their hosts are disposed.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using ZalroRo.Application.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.ViewModels.ObdeLor;
using ZalroRo.Service.Status;

namespace ZalroRo.DataEditingSoftware.Views.ObdeLor
{
    /// <summary>
    /// NiEAT衝突停止
    /// </summary>
    public partial class ObdeLorCollisionStop : WindowBase
    {
        #region Member
        //画面名称
        private static readonly string THEORETICAL = LanguageXmlSettings.getValue("WizardCollisionTheoretical");
        private static readonly string OVERTORQUE = LanguageXmlSettings.getValue("WizardCollisionOverTorque");
        private static readonly string UNDERTORQUE = LanguageXmlSettings.getValue("WizardCollisionUnderTorque");
        private static readonly string DETERMINATION = LanguageXmlSettings.getValue("WizardCollisionDetermination");
        private static readonly string OVERDETERMINATIONMARGIN = LanguageXmlSettings.getValue("WizardCollisionOverDeterminationMargin");
        private static readonly string UNDERDETERMINATIONMARGIN = LanguageXmlSettings.getValue("WizardCollisionUnderDeterminationMargin");
        /// <summary>
        /// Set in OnSourceInitialized and null before then; the mouse handlers and the polling loop
        /// read it without a null check.
        /// </summary>
        ObdeLorCollisionStopViewModel vm;

        /// <summary>
        /// These instances are replaced in IniChart by the charts already hosted in the XAML.
        /// </summary>
        System.Windows.Forms.DataVisualization.Charting.Chart osc = new System.Windows.Forms.DataVisualization.Charting.Chart();
        System.Windows.Forms.DataVisualization.Charting.Chart sub = new System.Windows.Forms.DataVisualization.Charting.Chart();
        //グラフのマウスダウンフラグ
        bool IsMouseDown;

        //マウスの前回位置
        System.Drawing.Point startX;

        /// <summary>
        /// X view minimum captured at left mouse down; DrawMoveChart adds the whole drag offset to
        /// it, so the drag is measured from where it started rather than step by step.
        /// </summary>
        double initialMin;
        #endregion
        #region　Constractor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ObdeLorCollisionStop()
        {
            // IniChart must run after InitializeComponent because it reads the children of
            // oscchart and subchart.
            InitializeComponent();
            IniChart();
        }
        #endregion
        #region Method
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            vm = DataContext as ObdeLorCollisionStopViewModel;
            // The loop starts only after vm is read, because it dereferences vm on its first
            // iteration.
            DeviceStatusasync();
        }

        protected override void OnClosed(EventArgs e)
        {
            // EndWindow is async void, so base.OnClosed runs as soon as EndWindow reaches its
            // first await and disposal finishes later.
            EndWindow();
            base.OnClosed(e);
        }

        /// <summary>
        /// グラフ初期化
        /// </summary>
        private void IniChart()
        {
            // The chart is the Child of the WindowsFormsHost that is the first child of oscchart;
            // the cast throws if that layout changes.
            osc = (System.Windows.Forms.DataVisualization.Charting.Chart)((WindowsFormsHost)oscchart.Children[0]).Child;

            osc.MouseDown += Osc_MouseDown;
            osc.MouseMove += Osc_MouseMove;
            osc.MouseUp += Osc_MouseUp;
            osc.MouseWheel += Osc_MouseWheel;

            SetChart(osc);
            // With the default size 10 and interval count 8, X gridlines fall every 1.25; on Y,
            // size 2 gives 0.25 here and 0.4 for sub with 5 divisions.
            SetAxisX(osc.ChartAreas[0].AxisX, 8, "f3");
            SetAxisY(osc.ChartAreas[0].AxisY, 8);
            osc.ChartAreas[0].AxisY.LabelStyle.Format = "f1";

            sub = (System.Windows.Forms.DataVisualization.Charting.Chart)((WindowsFormsHost)subchart.Children[0]).Child;

            // The same handlers serve sub; they always act on osc's axis and copy its position to
            // sub, so dragging either chart moves both.
            sub.MouseDown += Osc_MouseDown;
            sub.MouseMove += Osc_MouseMove;
            sub.MouseUp += Osc_MouseUp;
            sub.MouseWheel += Osc_MouseWheel;

            SetChart(sub);
            SetAxisX(sub.ChartAreas[0].AxisX, 8, "f3");
            SetAxisY(sub.ChartAreas[0].AxisY, 5);
            sub.ChartAreas[0].AxisY.LabelStyle.Format = "f1";
        }

        /// <summary>
        /// ウィンドウを終了するときの処理
        /// </summary>
        private async void EndWindow()
        {
            // Without a view model there is no polling loop to stop, so only the static
            // DestroyInstance is called.
            if (vm == null)
            {
                ObdeLorCollisionStopViewModel.DestroyInstance();
            }
            else
            {
                // Handshake with DeviceStatusasync: that loop sees true at its top, resets it to
                // false and exits. This side polls every 10 ms until then, so the charts are not
                // disposed while the loop is still running.
                vm.endWindow = true;

                while (vm.endWindow)
                {
                    await Task.Delay(10);
                }
            }

            try
            {
                osc.MouseDown -= Osc_MouseDown;
                osc.MouseMove -= Osc_MouseMove;
                osc.MouseUp -= Osc_MouseUp;
                osc.MouseWheel -= Osc_MouseWheel;
                osc.Dispose();
                osc = null;

                sub.MouseDown -= Osc_MouseDown;
                sub.MouseMove -= Osc_MouseMove;
                sub.MouseUp -= Osc_MouseUp;
                sub.MouseWheel -= Osc_MouseWheel;
                sub.Dispose();
                sub = null;

                // Reflection reads the non-public HostContainerInternal of HostChart1 and
                // HostChart2 and disposes it; any exception in this block, including a missing
                // property, is swallowed.
                var host = typeof(WindowsFormsHost).GetProperty("HostContainerInternal",
                 System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty)
                 .GetValue(HostChart1, null) as IDisposable;
                host?.Dispose();

                var host2 = typeof(WindowsFormsHost).GetProperty("HostContainerInternal",
                 System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty)
                 .GetValue(HostChart2, null) as IDisposable;
                host2?.Dispose();
            }
            catch { }
        }


        /// <summary>
        /// チャートを設定
        /// </summary>
        /// <param name="chart"></param>
        private void SetChart(System.Windows.Forms.DataVisualization.Charting.Chart chart)
        {
            chart.Series.Clear();
            chart.Series.Add("Series");
            chart.Series[0].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
            // The single (0,0) point marks a chart with no real data; Osc_MouseDown checks for
            // Points.Count == 1 to refuse dragging before data arrives.
            chart.Series[0].Points.AddXY(0, 0);

            // Chart areas are recreated here, so SetAxisX and SetAxisY must run after SetChart.
            chart.ChartAreas.Clear();
            chart.ChartAreas.Add("ChartArea");

            chart.Legends.Clear();
            chart.Legends.Add("Legends");
            chart.Legends[0].Alignment = System.Drawing.StringAlignment.Center;
            chart.Legends[0].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Top;
        }

        /// <summary>
        /// X軸を設定
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="interval"></param>
        /// <param name="format"></param>
        /// <param name="size"></param>
        /// <param name="position"></param>
        private void SetAxisX(System.Windows.Forms.DataVisualization.Charting.Axis axis, int interval, String format, int size = 10, int position = 0)
        {
            axis.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
            axis.ScaleView.Size = size;
            axis.IsMarginVisible = false;
            axis.ScaleView.Zoomable = true;
            // Interval is the visible span divided by the requested number of divisions.
            axis.Interval = axis.ScaleView.Size / (double)interval;
            axis.ScaleView.Position = position;
            axis.LabelStyle.Format = format;
            axis.ScrollBar.Enabled = false;
        }

        /// <summary>
        /// Y軸を設定
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="interval"></param>
        private void SetAxisY(System.Windows.Forms.DataVisualization.Charting.Axis axis, int interval)
        {
            axis.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
            // A span of 2 starting at 0 only holds until SetOscAxisY replaces it with the range of
            // the data.
            axis.ScaleView.Size = 2;
            axis.Interval = axis.ScaleView.Size / (double)interval;
            axis.ScaleView.Position = 0;
            axis.ScrollBar.Enabled = false;
        }

        /// <summary>
        /// MouseWheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Osc_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The wheel is ignored during a drag, and while the position from a previous wheel
            // step (newPosition not NaN) has not yet been consumed by UpdateOscData.
            if (IsMouseDown)
            {
                return;
            }
            if (double.IsNaN(vm.newPosition) == false)
            {
                return;
            }

            int oldTimeIndex = vm.TimeIndex;

            // positionCalcStop is raised around the index change and lowered right after it.
            vm.positionCalcStop = true;

            // Negative Delta steps toward index 0 and positive Delta steps toward
            // Timeswitch.Length - 1; both ends are clamped.
            if (e.Delta < 0)
            {
                if (vm.TimeIndex > 0)
                {
                    vm.TimeIndex--;
                }
            }
            else
            {
                if (vm.Timeswitch.Length - 1 > vm.TimeIndex)
                {
                    vm.TimeIndex++;
                }
            }

            vm.positionCalcStop = false;

            // While measuring, only the index changes; the view is not repositioned.
            if (vm.IsMeasuring)
            {
                return;
            }
            int newTimeIndex = vm.TimeIndex;

            var oscChartAxisX = osc.ChartAreas[0].AxisX;
            try
            {

                double mouseScalePos = oscChartAxisX.PixelPositionToValue(e.Location.X);

                if (double.IsNaN(vm.newPosition))
                {
                    // Keeps the value under the mouse at the same screen fraction: new = m - (m -
                    // p) * newSpan / oldSpan. Example: p = 0, m = 4, spans 10 then 5 gives 4 - 4 *
                    // 0.5 = 2, and 4 sits at 0.4 of both 0..10 and 2..7. A parse failure is
                    // swallowed by the catch.
                    vm.newPosition = vm.PositionLimit(mouseScalePos - (mouseScalePos - oscChartAxisX.ScaleView.Position) * double.Parse(vm.Timeswitch[newTimeIndex]) / double.Parse(vm.Timeswitch[oldTimeIndex]));
                }

                // Forces the next UpdateOscData to rebuild the series instead of only scrolling.
                vm.OscPosDrawRequest = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Osc_MouseDown(object sender, MouseEventArgs e)
        {
            // Dragging is disabled while measuring or while osc holds only the placeholder point
            // from SetChart.
            if (vm.IsMeasuring)
            {
                return;
            }
            else
            {
                if (osc.Series[0].Points.Count == 1)
                {
                    return;
                }
            }

            if (e.Button == MouseButtons.Left)
            {
                IsMouseDown = true;
                // Screen cursor coordinates are used instead of e.Location, so DrawMoveChart can
                // compare positions the same way on both charts.
                startX = System.Windows.Forms.Cursor.Position;
                initialMin = osc.ChartAreas[0].AxisX.ScaleView.ViewMinimum;
            }
        }

        /// <summary>
        /// MouseMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Osc_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (IsMouseDown == false)
                {
                    return;
                }

                DrawMoveChart();
            }
        }

        /// <summary>
        /// MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Osc_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (IsMouseDown == false)
                {
                    return;
                }

                // Mouse up applies the final position once more before ending the drag.
                DrawMoveChart();
                IsMouseDown = false;
            }
        }


        /// <summary>
        /// 移動後の背景グラフを書き直します
        /// </summary>
        private void DrawMoveChart()
        {
            System.Drawing.Point currentX = System.Windows.Forms.Cursor.Position;

            // Any horizontal movement of at least one pixel triggers a redraw.
            if (Math.Abs(currentX.X - startX.X) >= 1)
            {
                System.Windows.Forms.DataVisualization.Charting.Axis axis = osc.ChartAreas[0].AxisX;

                var density = vm.CalcRate(axis);

                // Dragging right moves the view toward smaller X. Example: density 0.01, a
                // 50-pixel move and initialMin 3 give 3 - 0.5 = 2.5; the result is rounded to 3
                // decimals to match the "f3" labels.
                var newPosition = -density * (currentX.X - startX.X);
                newPosition += initialMin;

                newPosition = Math.Round(newPosition, 3, MidpointRounding.AwayFromZero);

                axis.ScaleView.Position = vm.PositionLimit(newPosition);
                sub.ChartAreas[0].AxisX.ScaleView.Position = axis.ScaleView.Position;
                vm.OscPosDrawRequest = true;
            }
        }

        /// <summary>
        /// デバイス状態取得
        /// </summary>
        private async void DeviceStatusasync()
        {
            //開始時間を記録しておく
            DateTime StartTime = DateTime.Now;

            // The loop runs on the UI thread, except for UpdateOscData, which is pushed to a
            // worker task; it ends only through the endWindow handshake.
            while (true)
            {
                if (vm.endWindow)
                {
                    vm.endWindow = false;
                    break;
                }

                //前回の呼び出し時間を基に待機する間隔を計算する
                var dt = (int)(DateTime.Now - StartTime).TotalMilliseconds;
                if (dt < 50)
                {
                    dt = 50;
                }
                //スタートタイムを更新する
                StartTime = DateTime.Now;

                await Task.Delay(dt/2);
                vm.VMTimerEvent();

               
                try
                {
                    // Exceptions from the worker are swallowed. The chart changes are queued with
                    // BeginInvoke, so this await does not wait for them to be drawn.
                    await Task.Run(() =>
                    {
                        UpdateOscData();
                    });
                }
                catch
                {
                }
                
            }
        }

        /// <summary>
        /// グラフを更新する
        /// </summary>
        private void UpdateOscData()
        {
            // The entry of Timeswitch at TimeIndex is the X span to show, compared with and
            // assigned to ScaleView.Size below.
            double time = double.Parse(vm.Timeswitch[vm.TimeIndex]);
            double oscpos = osc.ChartAreas[0].AxisX.ScaleView.Position;
            // A pending wheel position is applied only when TheoryList exists, but it is reset to
            // NaN in every case so the next wheel step is accepted.
            if (double.IsNaN(vm.newPosition) == false)
            {
                if (vm.TheoryList != null)
                {
                    oscpos = vm.newPosition;
                }
                vm.newPosition = double.NaN;
            }

            // 最新のサンプリングから現在の画面に更新する
            if (vm.OscPosDrawRequest == false &&
                vm.oscclear == false &&
                osc.ChartAreas[0].AxisX.ScaleView.Size == time &&
                vm.IsMeasuring == false)
            {
                // Fast path: with no redraw request, no clear, an unchanged span and no
                // measurement, the charts are only scrolled and the series are not rebuilt.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {

                    try
                    {
                        osc.ChartAreas[0].AxisX.ScaleView.Position = vm.PositionLimit(oscpos);
                        sub.ChartAreas[0].AxisX.ScaleView.Position = osc.ChartAreas[0].AxisX.ScaleView.Position;
                    }
                    catch
                    {
                    }
                }));

                return;
            }

            System.Windows.Forms.DataVisualization.Charting.Series[] series = new System.Windows.Forms.DataVisualization.Charting.Series[3];
            System.Windows.Forms.DataVisualization.Charting.Series[] subseries = new System.Windows.Forms.DataVisualization.Charting.Series[2];
            double[] result;

            try
            {
                // The view model fills three main and two sub series and returns the X position in
                // [0], the osc Y maximum in [1] and the sub Y maximum in [2]; on failure the
                // charts stay as they are.
                result = vm.UpdateOscData(series, subseries, oscpos);
            }
            catch
            {
                return;
            }

            //グラフ移動
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    // All series are replaced at once on the UI thread with the newly built ones.
                    osc.Series.Clear();
                    sub.Series.Clear();

                    osc.ChartAreas[0].AxisX.ScaleView.Size = time;
                    sub.ChartAreas[0].AxisX.ScaleView.Size = time;
                    SetAxisXInterval();

                    osc.ChartAreas[0].AxisX.ScaleView.Position = result[0];
                    sub.ChartAreas[0].AxisX.ScaleView.Position = result[0];
                    SetOscAxisY(osc.ChartAreas[0].AxisY, result[1],true);
                    SetOscAxisY(sub.ChartAreas[0].AxisY, result[2],false);
                    // The request flag is cleared only after a rebuild has been applied.
                    vm.OscPosDrawRequest = false;

                    //Add Series
                    if (series[2].Points.Count > 10)
                    {
                        // More than 10 points in the third series selects three-curve mode with
                        // the over- and under-torque labels; otherwise only the first two series
                        // are shown, with the theoretical label, and the third is dropped.
                        for (var i = 0; i < series.Length; i++)
                        {
                            osc.Series.Add(series[i]);
                        }
                        osc.Series[0].LegendText = OVERTORQUE;
                        osc.Series[1].LegendText = DETERMINATION;
                        osc.Series[2].LegendText = UNDERTORQUE;
                    }
                    else
                    {
                        for (var i = 0; i < 2; i++)
                        {
                            osc.Series.Add(series[i]);
                        }
                        osc.Series[0].LegendText = THEORETICAL;
                        osc.Series[1].LegendText = DETERMINATION;
                    }

                    // Both margin series are always added to sub.
                    for (var i = 0; i < 2; i++)
                    {
                        sub.Series.Add(subseries[i]);
                    }
                    sub.Series[0].LegendText = OVERDETERMINATIONMARGIN;
                    sub.Series[1].LegendText = UNDERDETERMINATIONMARGIN;
                }
                catch
                {
                }
            }));
        }

        /// <summary>
        /// X軸の目盛間隔を設定
        /// </summary>
        private void SetAxisXInterval()
        {
            // The divisor is slightly above 8 and grows as the span shrinks; a span of 2 gives an
            // interval of about 0.24999997.
            if (osc.ChartAreas[0].AxisX.ScaleView.Size >= 1)
                osc.ChartAreas[0].AxisX.Interval = osc.ChartAreas[0].AxisX.ScaleView.Size / 8.000001;
            else if(osc.ChartAreas[0].AxisX.ScaleView.Size >= 0.1)
                osc.ChartAreas[0].AxisX.Interval = osc.ChartAreas[0].AxisX.ScaleView.Size / 8.001;
            else
                osc.ChartAreas[0].AxisX.Interval = osc.ChartAreas[0].AxisX.ScaleView.Size / 8.002;

            // sub copies osc's interval so both charts show the same gridlines.
            sub.ChartAreas[0].AxisX.Interval = osc.ChartAreas[0].AxisX.Interval;
        }

        /// <summary>
        /// With same true the axis runs from -max to max in 8 divisions; otherwise it runs from
        /// -max/4 to max in 5. Example: max 4 gives -4..4 with interval 1, or -1..4 with interval
        /// 1.
        /// </summary>
        private void SetOscAxisY(System.Windows.Forms.DataVisualization.Charting.Axis axis, double max, bool same = true)
        {
            axis.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
            axis.Maximum = max;
            if (same)
            {
                axis.Minimum = -axis.Maximum;
            }
            else
            {
                axis.Minimum = -axis.Maximum / 4;
            }
            axis.ScaleView.Size = Math.Abs(axis.Maximum - axis.Minimum);
            axis.ScaleView.Position = axis.Minimum;
            if (same)
            {
                axis.Interval = axis.ScaleView.Size / 8;
            }
            else
            {
                axis.Interval = axis.ScaleView.Size / 5;
            }
        }
        #endregion
    }
}
