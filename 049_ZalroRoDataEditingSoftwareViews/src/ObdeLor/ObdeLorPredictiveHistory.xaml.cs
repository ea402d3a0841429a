/*
 * Displays predicted history values as point plots in a WinForms Chart hosted inside this WPF
 * window. A 50 ms DispatcherTimer polls the bound view model's buttonselect. The values 0 to 3
 * each pick a fixed group of entries from predictiveHistoryList and Names, which Draw plots;
 * buttonselect is then reset to -1, so each selection is drawn only once. Selection 3 plots two
 * series against separate primary and secondary Y axes, while the other selections share the
 * primary axis, and SetAxisY fits each axis to the plotted values. Closing stops the timer and
 * disposes the chart and the form host's container.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using ZalroRo.DataEditingSoftware.ViewModels.ObdeLor;
#endregion
namespace ZalroRo.DataEditingSoftware.Views.ObdeLor
{
    /// <summary>
    ///  予測波形
    /// </summary>
    public partial class ObdeLorPredictiveHistory : WindowBase
    {
        #region Filed
        private Chart chart = new Chart();
        private Axis axisX;
        private Axis axisY;
        /// <summary>
        /// Series take their color from their position in the plotted list; selection 2, the
        /// largest group, uses all four colors.
        /// </summary>
        private Color[] color = { Color.Black, Color.Red, Color.Green, Color.Blue };
        private System.Windows.Threading.DispatcherTimer Timer_;
        /// <summary>
        /// Stays true until the first timer tick has positioned the window, so the timer positions
        /// it only once.
        /// </summary>
        private bool SetWindowPosition = true;
        #endregion
        #region Constant
        #endregion
        #region Property
        #endregion
        #region Method
        /// <summary>
        /// Constructor
        /// </summary>
        public ObdeLorPredictiveHistory()
        {
            InitializeComponent();
            // Repoints the chart field at the Chart inside the WindowsFormsHost that is the first
            // child of predictivechart, so all later drawing goes to the visible control.
            chart = (Chart)(((System.Windows.Forms.Integration.WindowsFormsHost)(predictivechart.Children[0])).Child);
            SetChart();
            Timer_ = new System.Windows.Threading.DispatcherTimer();
            Timer_.Tick += new EventHandler(Timer__Tick);
            // Polls every 50 milliseconds. While buttonselect is outside 0 to 3, a tick does
            // nothing beyond the one-time positioning.
            Timer_.Interval = new TimeSpan(0, 0, 0, 0, 50);
            Timer_.Start();
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The window position is applied on Loaded and again on the first timer tick.
            this.Loaded += Window_Loaded;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this.Loaded -= Window_Loaded;
            // The timer is stopped before the chart is disposed, so no later tick draws into a
            // disposed chart.
            Timer_.Stop();
            Timer_ = null;
            chart.Dispose();
            chart = null;

            // バインディング情報破棄
            DataContext = null;

            // WindowsFormHost ホストコンテナ破棄
            object container = typeof(System.Windows.Forms.Integration.WindowsFormsHost)
                .GetProperty("HostContainerInternal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty)
                .GetValue(HostChart, null);
            // The container is read through the non-public HostContainerInternal property of
            // HostChart by reflection, and it is disposed only if it implements IDisposable.
            if (container is System.IDisposable)
            {
                ((IDisposable)container).Dispose();
            }
            GC.Collect();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ZalroRo.Common.Utility.WindowUtility.WindowPosition(this);
        }
        private void SetChart()
        {
            // Builds one chart area and one placeholder point series. Draw later replaces the
            // series but keeps this area and the cached axisX and axisY.
            chart.ChartAreas.Add("ChartArea");
            axisX = chart.ChartAreas[0].AxisX;
            axisY = chart.ChartAreas[0].AxisY;
            chart.Series.Clear();
            chart.Series.Add("Series");
            chart.ChartAreas[0].AxisX.StripLines.Clear();
            chart.ChartAreas[0].AxisY.StripLines.Clear();
            chart.Series[0].ChartType = SeriesChartType.Point;
            axisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            // The X view shows 19 units starting at 1, with a label at every integer, to match the
            // 1-based X values that the draw methods assign.
            axisX.ScaleView.Size = 19;
            axisX.IsMarginVisible = false;
            axisX.ScaleView.Zoomable = true;
            axisX.Interval = 1;
            axisX.ScaleView.Position = 1;
            axisX.LabelStyle.Format = "f0";
            axisX.ScrollBar.Enabled = false;
            axisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            axisY.ScaleView.Size = 150;
            // The initial Y view spans 0 to 150 with a grid line every 15; SetAxisY overwrites
            // these on every draw.
            axisY.Interval = axisY.ScaleView.Size / 10;
            axisY.ScaleView.Position = 0;
            axisY.LabelStyle.Format = "f0";
            axisY.ScrollBar.Enabled = false;
        }
        private void Timer__Tick(object sender, EventArgs e)
        {
            if (SetWindowPosition)
            {
                SetWindowPosition = false;
                ZalroRo.Common.Utility.WindowUtility.WindowPosition(this);
            }

            // The view model is read fresh from DataContext on every tick, so a replaced
            // DataContext is picked up on the next tick.
            ObdeLorPredictiveHistoryViewModel viewModel = this.DataContext as ObdeLorPredictiveHistoryViewModel;
            try
            {
                List<string[]> list = new List<string[]>();
                List<string> legend = new List<string>();

                // Each selection uses the same indices in predictiveHistoryList and Names, so each
                // legend entry names the list plotted beside it.
                switch (viewModel.buttonselect)
                {
                    case 0:
                        list.Add(viewModel.predictiveHistoryList[2].values);
                        list.Add(viewModel.predictiveHistoryList[3].values);
                        legend.Add(viewModel.Names[2]);
                        legend.Add(viewModel.Names[3]);
                        break;
                    case 1:
                        list.Add(viewModel.predictiveHistoryList[4].values);
                        list.Add(viewModel.predictiveHistoryList[5].values);
                        legend.Add(viewModel.Names[4]);
                        legend.Add(viewModel.Names[5]);
                        break;
                    case 2:
                        list.Add(viewModel.predictiveHistoryList[6].values);
                        list.Add(viewModel.predictiveHistoryList[7].values);
                        list.Add(viewModel.predictiveHistoryList[8].values);
                        list.Add(viewModel.predictiveHistoryList[9].values);
                        legend.Add(viewModel.Names[6]);
                        legend.Add(viewModel.Names[7]);
                        legend.Add(viewModel.Names[8]);
                        legend.Add(viewModel.Names[9]);
                        break;
                    case 3:
                        list.Add(viewModel.predictiveHistoryList[15].values);
                        list.Add(viewModel.predictiveHistoryList[17].values);
                        legend.Add(viewModel.Names[15]);
                        legend.Add(viewModel.Names[17]);
                        break;
                    default:
                        // Any other value, including the reset value -1, leaves both the chart and
                        // buttonselect unchanged.
                        return;
                }

                Draw(list, legend, viewModel.buttonselect);
                // Resetting to -1 sends the following ticks into the default case, so the chart is
                // redrawn only when the view model sets a new selection.
                viewModel.buttonselect = -1;
            }
            catch
            {
                // On any failure, such as an index outside the lists, the selection is still
                // cleared, so the same failing draw is not retried every 50 ms.
                viewModel.buttonselect = -1;
            }
        }
        private void Draw(List<string[]> list, List<string> legend, int select)
        {
            // Returning before anything is cleared means an empty list keeps the previous plot.
            if (list.Count == 0)
                return;

            chart.Series.Clear();
            chart.Legends.Clear();
            // A single unnamed legend, docked at the top and aligned left, replaces any earlier
            // legend.
            chart.Legends.Add("");
            chart.Legends[0].Docking = Docking.Top;
            chart.Legends[0].Alignment = System.Drawing.StringAlignment.Near;
            // Selection 3 needs two Y axes, so it goes to DrawPositioningList; every other
            // selection shares the primary axis.
            if (select != 3)
            {
                DrawOtherList(list, legend);
            }
            else
            {
                DrawPositioningList(list, legend);
            }
        }
        private void DrawOtherList(List<string[]> list, List<string> legend)
        {
            // Plots each list as its own series on the primary Y axis and fits that axis to the
            // combined minimum and maximum of all series.
            Series[] series = new Series[list.Count];

            double maxvalue = double.MinValue;
            double minvalue = double.MaxValue;

            for (int j = 0; j < list.Count; j++)
            {
                series[j] = new Series();
                series[j].ChartType = SeriesChartType.FastPoint;
                series[j].Color = color[j];

                for (int i = 0; i < list[j].Length; i++)
                {
                    // Null entries are skipped but still advance i, so later values keep their
                    // positions; entry i is plotted at X = i + 1.
                    if (list[j][i] != null)
                    {
                        series[j].Points.AddXY(i + 1, list[j][i]);
                    }
                }

                if (series[j].Points.Count == 0)
                {
                    // A placeholder point at (-1, -1) keeps an empty series on the chart. If no
                    // series has points, the range is then forced to -1..1, which SetAxisY
                    // raises to start at 0.
                    series[j].Points.AddXY(-1, -1);
                }
                else
                {
                    // Only series that have real points feed the range; the placeholder point is
                    // left out.
                    if (maxvalue < series[j].Points.FindMaxByValue().YValues[0])
                    {
                        maxvalue = series[j].Points.FindMaxByValue().YValues[0];
                    }
                    if (minvalue > series[j].Points.FindMinByValue().YValues[0])
                    {
                        minvalue = series[j].Points.FindMinByValue().YValues[0];
                    }
                }

                series[j].LegendText = legend[j];
                chart.Series.Add(series[j]);
            }
            if (maxvalue == double.MinValue)
            {
                maxvalue = 1;
                minvalue = -1;
            }
            // The range is widened by 10 percent at the top and by 0.9 at the bottom. Values from
            // 10 to 50 pass 55 and 9.1. Values from 0.5 to 50 give a bottom of -0.4, which
            // SetAxisY raises to 0.
            SetAxisY(axisY, maxvalue * 1.1, minvalue - 0.9);

        }
        private void DrawPositioningList(List<string[]> list, List<string> legend)
        {
            // Uses the first two lists: the first is plotted against the primary Y axis and the
            // second against the secondary axis. Any further lists get series but no axis fitting.
            Series[] series = new Series[list.Count];

            double maxvalue = double.MinValue;
            double minvalue = double.MaxValue;

            for (int j = 0; j < list.Count; j++)
            {
                series[j] = new Series();
                series[j].ChartType = SeriesChartType.FastPoint;
                series[j].Color = color[j];

                for (int i = 0; i < list[j].Length; i++)
                {
                    if (list[j][i] != null)
                    {
                        series[j].Points.AddXY(i + 1, list[j][i]);
                    }
                }

                series[j].LegendText = legend[j];
                chart.Series.Add(series[j]);
            }

            //1st
            if (series[0].Points.Count == 0)
            {
                // An empty first series gets the placeholder point and the range -1 to 1, which
                // SetAxisY turns into 0 to 1.1.
                series[0].Points.AddXY(-1, -1);
                maxvalue = 1;
                minvalue = -1;
            }
            else
            {
                if (maxvalue < series[0].Points.FindMaxByValue().YValues[0])
                {
                    maxvalue = series[0].Points.FindMaxByValue().YValues[0];
                }
                if (minvalue > series[0].Points.FindMinByValue().YValues[0])
                {
                    minvalue = series[0].Points.FindMinByValue().YValues[0];
                }
            }
            SetAxisY(axisY, maxvalue * 1.1, minvalue - 0.9);

            //2nd
            series[1].YAxisType = AxisType.Secondary;
            // The second series is drawn against AxisY2, and the code below fits that axis's range
            // separately.
            Axis axisY2 = chart.ChartAreas[0].AxisY2;
            if (series[1].Points.Count == 0)
            {
                series[1].Points.AddXY(-1, -1);
                maxvalue = 1;
                minvalue = -1;
            }
            else
            {
                if (maxvalue < series[1].Points.FindMaxByValue().YValues[0])
                {
                    maxvalue = series[1].Points.FindMaxByValue().YValues[0];
                }
                if (minvalue > series[1].Points.FindMinByValue().YValues[0])
                {
                    minvalue = series[1].Points.FindMinByValue().YValues[0];
                }

                // The secondary range is padded by 1 on each side, kept at 0 or above, given a
                // span of at least 9, then raised by 10 minus the span mod 10. Values 3 to 7
                // become 2 to 8, then 2 to 11, then 2 to 12. A span that is already a multiple of
                // 10 still gains 10.
                maxvalue += 1;
                minvalue -= 1;
                if (minvalue < 0)
                {
                    minvalue = 0;
                }

                if (maxvalue - minvalue < 9)
                {
                    maxvalue = minvalue + 9;
                }

                maxvalue += (10 - (maxvalue - minvalue) % 10);

            }

            // For the range 2 to 12, this passes 13.2 and 1.1.
            SetAxisY(axisY2, maxvalue * 1.1, minvalue - 0.9);

        }
        /// <summary>
        /// Applies the range to the given axis and scrolls its view to the minimum. It also sets
        /// the interval to a tenth of the span and chooses the label decimals by magnitude.
        /// </summary>
        private void SetAxisY(Axis axis, double max, double min)
        {
            // A negative minimum is raised to 0; the axis collapses to 0..1 only when the
            // maximum is not above 0.
            if (min < 0)
            {
                min = 0;
                if (max <= min)
                {
                    max = 1;
                }
            }

            axis.Maximum = max;
            axis.Minimum = min;
            axis.ScaleView.Size = axis.Maximum - axis.Minimum;

            // The cast truncates toward zero. A span of 5 gives log10 0.70, so log is 0 and the
            // format is f2. A span of 0.05 gives -1.30, so log is -1 and the format is f3. A span
            // of 55 gives log 1 and the format f0.
            int log = (int)Math.Log10(axis.ScaleView.Size);
            // A zero span would make the tenth-of-span interval zero, so a fixed 0.1 is used
            // instead.
            if (axis.ScaleView.Size == 0.0)
            {
                axis.Interval = 0.1;
            }
            else
            {
                if (log < 1)
                {
                    axis.Interval = axis.ScaleView.Size / 10;
                    axis.LabelStyle.Format = "f" + (Math.Abs(log) + 2);
                }
                else
                {
                    axis.Interval = axis.ScaleView.Size / 10;
                    axis.LabelStyle.Format = "f0";
                }
            }

            // The view is scrolled so that its lower edge sits at the axis minimum.
            axis.ScaleView.Position = axis.Minimum;
        }
        #endregion
    }
}
