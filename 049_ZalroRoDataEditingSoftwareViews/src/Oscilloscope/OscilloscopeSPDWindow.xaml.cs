/*
 * Builds and shows a chart of the samples lying between the two cursors of the owning oscilloscope
 * view model. MakeDataSpd runs from OnSourceInitialized: it copies and scales those samples into
 * data1, draws the first view with makeNewChart and then fills the two combo boxes. Each later
 * combo change calls makeNewChart again, which averages the samples in power-of-two blocks and
 * plots them either as percent deviation from their mean or as absolute values, filling the
 * average, max, min and half-range boxes. If building the data throws, the window hides and a
 * timer closes it with an out-of-memory message; OnClosing tears down the chart, its host and the
 * SPD view model.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Threading;
using ZalroRo.Application.Xml;
using System.ComponentModel;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Drawing;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;

namespace ZalroRo.DataEditingSoftware.Views.Oscilloscope
{
    /// <summary>
    /// OscilloscopeSPDWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OscilloscopeSPDWindow : WindowBase
    {
        int start, end;
        /// <summary>
        /// Number of samples copied into data1, that is end cursor index minus start cursor index;
        /// makeNewChart reads only this many.
        /// </summary>
        int datalength;
        /// <summary>
        /// Time step per sample used for the X axis, DataResolution divided by 1000; block starts
        /// are plotted at block index times res times block size.
        /// </summary>
        double res;
        /// <summary>
        /// Prefix put in front of the half-range value in Chart1var.
        /// </summary>
        static readonly string OSC_SPD_PM = LanguageXmlSettings.getValue("oscSPDpm");
        Chart ch = new Chart();  


        private OscilloscopeSPDViewModel vmspd;
        private DispatcherTimer Timer_;

        /// <summary>
        /// Scaled samples between the cursors, filled once by MakeDataSpd and re-averaged by every
        /// makeNewChart call.
        /// </summary>
        double[] data1;
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            try
            {
                // Any exception here, such as a failing allocation of data1, is caught below
                // instead of showing a half-built window.
                MakeDataSpd();
            }
            catch (Exception )
            {
                // The window is hidden rather than closed at once; closing is left to Timer_Tick.
                this.Visibility = System.Windows.Visibility.Hidden;

                // Ticks every 200 ms and keeps ticking until Timer_Tick finds SPDOpened true, so
                // the close may come several ticks later.
                Timer_ = new DispatcherTimer();
                Timer_.Interval = new TimeSpan(0, 0, 0, 0, 200);
                Timer_.Tick += new EventHandler(Timer_Tick);
                Timer_.Start();
            }
        }

        /// <summary>
        /// Waits 100 ms inside each tick before checking; while SPDOpened is false it returns
        /// without stopping the timer, so the check repeats on the next tick.
        /// </summary>
        private async void Timer_Tick(object sender, EventArgs e)
        {
            await Task.Delay(100);
            OscilloscopeViewModel vm = DataContext as OscilloscopeViewModel;
            if (vm.SPDOpened == false)
            {
                return;
            }
            else
            {
                // If the SPD view model was built before the failure it is destroyed and cleared,
                // which makes OnClosing skip its own Destroy call; otherwise the flag is reset
                // here directly.
                if (vmspd != null)
                {
                    vmspd.Destroy();
                    vmspd = null;
                }
                else
                {
                    vm.SPDOpened = false;
                }
                Timer_.Stop();
                MessageBox.Show(
                    LanguageXmlSettings.getValue("commonOutOfMemoryExceptionMessage"),
                    LanguageXmlSettings.getValue("softwareNameInfomation"),
                    MessageBoxButton.OK, 
                    MessageBoxImage.Hand);
                // Close runs OnClosing, which disposes the chart and its host.
                this.Close();
            }
        }

        public OscilloscopeSPDWindow()
        {
            InitializeComponent();
            iniChart();
        }
        /// <summary>
        /// Handlers are detached before the chart is disposed and set to null, since makeNewChart
        /// would otherwise touch a chart that no longer exists.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (vmspd != null)
            {
                vmspd.Destroy();
            }
            Chart1Combo.SelectionChanged -= new SelectionChangedEventHandler(Chart1Combo_SelectionChanged);
            Chart1sampCombo.SelectionChanged -= new SelectionChangedEventHandler(Chart1Combo_SelectionChanged);

            ch.Series.Clear();
            ch.Dispose();
            ch = null;

            // Reads the non-public HostContainerInternal property of the WindowsFormsHost by
            // reflection and disposes it when it implements IDisposable.
            var c = typeof(WindowsFormsHost).GetProperty(
                "HostContainerInternal", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty).
                GetValue(HostChart1, null);
            if (c is IDisposable) ((IDisposable)c).Dispose();

            // Clearing DataContext drops the window's reference to the oscilloscope view model
            // before the forced collection.
            this.DataContext = null;
            GC.Collect();
        }
        /// <summary>
        /// Takes the Chart hosted in the first child of grid1 and replaces the field with it, then
        /// sets up one chart area, one FastLine series and both axes.
        /// </summary>
        private void iniChart()
        {
            var chartHost = (WindowsFormsHost)grid1.Children[0];
            ch = (Chart)chartHost.Child;

            ch.ChartAreas.Add("ChartArea");
            ch.BackColor = System.Drawing.Color.WhiteSmoke;
            Axis ax = ch.ChartAreas[0].AxisX;
            Axis ay = ch.ChartAreas[0].AxisY;

            ch.Series.Clear();
            ch.Series.Add("Series");

            //StripLineのクリア
            ch.ChartAreas[0].AxisX.StripLines.Clear();
            ch.ChartAreas[0].AxisY.StripLines.Clear();

            ch.ChartAreas[0].CursorX.LineColor = System.Drawing.Color.Blue;
            ch.ChartAreas[0].CursorY.LineColor = System.Drawing.Color.Blue;
            ch.ChartAreas[0].InnerPlotPosition.Auto = true;
            ch.ChartAreas[0].InnerPlotPosition.Width = (float)100;	// PlotAreaからグラフが遠い場合の対策
            ch.ChartAreas[0].InnerPlotPosition.Height = (float)85;
            ch.ChartAreas[0].InnerPlotPosition.X = (float)11;       //非表示の間隔をあける
            ch.ChartAreas[0].InnerPlotPosition.Y = (float)0;


            ch.Series[0].ChartType = SeriesChartType.FastLine;

            //X軸の目盛の設定
            ax.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            // Ten X units visible with ten ticks and three decimals; makeNewChart later resizes
            // this to the full data span.
            ax.ScaleView.Size = 10;                     //表示画面サイズの設定
            ax.IsMarginVisible = false;		    // グラフ領域の表示調整
            ax.ScaleView.Zoomable = true;
            ax.Interval = ax.ScaleView.Size / 10;           //表示画面の目盛間隔のサイズ
            ax.ScaleView.Position = 0;                    //表示画面位置の設定
            ax.LabelStyle.Format = "f3";
            ax.Title = "sec";

            //Y軸の目盛間隔の設定
            ay.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            ay.ScaleView.Size = 2;                      //表示画面サイズ
            ay.IsMarginVisible = false;		        // グラフ領域の表示調整
            ay.Interval = ay.ScaleView.Size / 5;      //目盛り間隔の初期値
            ay.ScaleView.Position = 0;                //グラフ表示エリア下限
            ch.ChartAreas[0].AxisY.LabelStyle.Format = "f4";

        }
        /// <summary>
        /// Fills the mode combo with the two parts of the oscSPDSwitch text and the block combo
        /// with samp, samp/2, samp/4 and so on.
        /// </summary>
        private void iniCombobox(int samp)
        {
            string[] ss = LanguageXmlSettings.getValue("oscSPDSwitch").Split('|');
            Chart1Combo.Items.Add(ss[0]);
            Chart1Combo.Items.Add(ss[1]);
            // SelectedIndex is set before the handler is attached so filling the combo does not
            // redraw the chart that MakeDataSpd already drew.
            Chart1Combo.SelectedIndex = 0;
            Chart1Combo.SelectionChanged += new SelectionChangedEventHandler(Chart1Combo_SelectionChanged);
            // Integer division, so the test keeps values of 8 or more; for samp 1000 the list is
            // 1000, 500, 250, 125, 62, 31, 15 and 1000/128 = 7 ends it.
            int c = 1;
            while (true)
            {
                if (samp / c > 7.9)
                {
                    // Item at position i shows samp divided by 2^i, and makeNewChart uses 2^i as
                    // the block size for that position.
                    Chart1sampCombo.Items.Add(samp / c);
                    c *= 2;
                }
                else
                {
                    break;
                }
            }
            Chart1sampCombo.SelectedIndex = 0;
            Chart1sampCombo.SelectionChanged += new SelectionChangedEventHandler(Chart1Combo_SelectionChanged);


        }

        /// <summary>
        /// Both combos share this handler, which redraws from the current selection of both.
        /// </summary>
        void Chart1Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            makeNewChart(Chart1Combo.SelectedIndex, Chart1sampCombo.SelectedIndex);
        }
        /// <summary>
        /// index 0 draws percent deviation from the mean of the block averages, any other index the
        /// absolute block averages; samp is the block combo position.
        /// </summary>
        private void makeNewChart(int index, int samp)
        {
            Series ss = new Series();
            ss.ChartType = SeriesChartType.FastLine;
            ss.Color = System.Drawing.Color.Black;
            double d;
            double sum = 0;
            double max = double.MinValue, min = double.MaxValue;
            double ave= 0;
            // Block size is 2^samp samples, for example position 3 averages every 8 samples into
            // one point.
            int c = (int)Math.Pow(2, samp);
            int j=0;
            int k = 0;
            List<double> averages = new List<double>();
            // Trailing samples that do not fill a whole block are dropped. If datalength is
            // smaller than c, k stays 0 and nothing is drawn.
            for (int i = 0; i < datalength; i++)
            {
                sum += data1[i];
                j += 1;
                if (j == c)
                {
                    d = sum / c;
                    j = 0;
                    sum = 0;
                    if (d > max)
                    {
                        max = d;
                    }
                    if (d < min)
                    {
                        min = d;
                    }
                    ave += d;
                    averages.Add(d);
                    k += 1;
                }
            }
            // When k is 0 this divides 0 by 0 and gives NaN, but the check below returns before
            // the value is used.
            ave /= k;
            // With no whole block, or a zero average in percent mode, there is nothing to scale,
            // so the chart and the figures are cleared instead of drawn.
            if (k == 0 || (index == 0 && ave == 0))
            {
                ch.Series.Clear();
                Chart1ave.Text = Chart1max.Text = Chart1min.Text = Chart1var.Text = string.Empty;
                return;
            }
            if (index == 0)
            {

                int plusminus = 100;
                // Percent deviation from the average, for example ave 1000, max 1010, min 985
                // gives max 1.0 and min -1.5. A zero average never reaches this point.
                max = (max - ave) / ave * 100;
                min = (min - ave) / ave * 100;
                // With a negative average the percent values come out with flipped sign, so they
                // are flipped back and plusminus makes the plotted points match; for ave -1000,
                // max -990, min -1010 this gives max 1 and min -1.
                if (max < 0)
                {
                    max *= -1;
                    min *= -1;
                    plusminus *= -1;
                }
                // Half of the max-to-min span, shown after the prefix as the plus-minus figure.
                d = (max - min) / 2;
                Chart1ave.Text = (0).ToString("f4");
                Chart1max.Text = max.ToString("f4");
                Chart1min.Text = min.ToString("f4");
                Chart1var.Text = OSC_SPD_PM + d.ToString("f4");
                for (int l = 0; l < k; l++)
                {
                    // Each point sits at the start time of its block.
                    d = l * res * c;
                    ss.Points.AddXY(d, (averages[l] - ave) / ave * plusminus);
                }

            }
            else
            {
                Chart1ave.Text = ave.ToString("f4");
                Chart1max.Text = max.ToString("f4");
                Chart1min.Text = min.ToString("f4");
                d = (max - min) / 2;
                Chart1var.Text = OSC_SPD_PM + d.ToString("f4");
                for (int l = 0; l < k; l++)
                {
                    d = l * res * c;
                    ss.Points.AddXY(d, averages[l]);
                }

            }


            ch.Series.Clear();
            ch.Series.Add(ss);

            // Shows the whole data span at once with ten ticks across it.
            ch.ChartAreas[0].AxisX.ScaleView.Size = k * res * c;
            ch.ChartAreas[0].AxisX.Interval = ch.ChartAreas[0].AxisX.ScaleView.Size / 10;                 //表示画面の目盛間隔のサイズ
            ch.ChartAreas[0].AxisX.ScaleView.Position = ch.ChartAreas[0].AxisX.Minimum;                   //表示画面位置の設定
            ch.ChartAreas[0].AxisX.IsLogarithmic = false;


            // Pads the Y range by a tenth of the span on each side, or by 0.01 when all averages
            // are equal.
            d = Math.Abs(max - min);

            d /= 10;
            if (d == 0)
            {
                d = 0.01;
            }
            max += d;
            min -= d;
            if (index == 0)
            {
                ave = 0;
            }
            // Widens the smaller side so the range is symmetric around the average, which is 0 in
            // percent mode; for max 1.0 and min -1.5 the padding gives 1.25 and -1.75, then max
            // becomes 1.75.
            d = max - ave;
            if (d < ave - min)
            {
                max = ave + ave - min;
            }
            else
            {
                min = ave - d;
            }
            ch.ChartAreas[0].AxisY.Maximum = max;
            ch.ChartAreas[0].AxisY.Minimum = min;
            ch.ChartAreas[0].AxisY.ScaleView.Size = ch.ChartAreas[0].AxisY.Maximum - ch.ChartAreas[0].AxisY.Minimum;
            // About six ticks across the range, cut to seven decimals; the 3.5 span from the
            // example gives 0.5833333, and a result of 0 falls back to 1 below.
            ch.ChartAreas[0].AxisY.Interval = Math.Floor(ch.ChartAreas[0].AxisY.ScaleView.Size / 6 * 10000000) / 10000000;
            ch.ChartAreas[0].AxisY.TitleAlignment = System.Drawing.StringAlignment.Center;
            ch.ChartAreas[0].AxisY.TextOrientation = TextOrientation.Horizontal;
            if (ch.ChartAreas[0].AxisY.Interval == 0)
            {
                ch.ChartAreas[0].AxisY.Interval = 1;
            }
            ch.ChartAreas[0].AxisY.ScaleView.Position = ch.ChartAreas[0].AxisY.Minimum;

            //CursorY.Positionの書き換え
            ch.ChartAreas[0].CursorY.Position = ave;

            //y目盛りの小数点以下桁数の調整
            d = ch.ChartAreas[0].AxisY.ScaleView.Size;
            // Picks the first step 1 to 5 at which the span, multiplied by 10 after each failing
            // step, exceeds 1; a span of 3.5 gives f1, 0.05 gives f3, and spans that never exceed
            // 1 keep six decimals.
            int digit = 6;
            for (int l = 1; l < 6; l++)
            {
                if (d > 1)
                {
                    digit = l;
                    break;
                }
                else
                {
                    d *= 10;
                }
            }
            ch.ChartAreas[0].AxisY.LabelStyle.Format = "f" + digit.ToString();
        }

        private void MakeDataSpd()
        {

            OscilloscopeViewModel vm = DataContext as OscilloscopeViewModel;
            vmspd = new OscilloscopeSPDViewModel(vm);
            int starttmp, endtmp;
            // The cursors may be in either order, so the smaller index becomes the start; the end
            // index itself is excluded.
            if (vm.CursorVM.CursorList[0].Index < vm.CursorVM.CursorList[1].Index)
            {
                starttmp = vm.CursorVM.CursorList[0].Index;
                endtmp = vm.CursorVM.CursorList[1].Index;
            }
            else
            {
                endtmp = vm.CursorVM.CursorList[0].Index;
                starttmp = vm.CursorVM.CursorList[1].Index;
            }
            datalength = endtmp - starttmp;
            res = vm.Measurement.DataResolution.Value / 1000;

            // Factor applied to every sample, MaxSpeedRPM divided by MaxSpeed.
            double magni = vm.conditionPublic_.MaxSpeedRPM / vm.conditionPublic_.MaxSpeed;
            int ch_tmp = 0;
            // Uses the first of channels 0 to 2 that is valid and whose target address equals the
            // first entry of its target list, falling back to channel 0.
            for (int i = 0; i < 3; i++)
            {
                if (vm.ChannelList[i].IsValid == true
                    && vm.ChannelList[i].MeasuringTarget.DeviceAddress
                    == vm.ChannelList[i].MeasuringTargetList[0].DeviceAddress)
                {
                    ch_tmp = i;
                    break;

                }
            }
            int j = 0;
            data1 = new double[datalength];
            if (vm.ChannelList[ch_tmp].ActualMeasuringTarget.ChannelVM.IsLongDataSelect)
            {
                for (int i = starttmp; i < endtmp; i++)
                {
                    // Joins two raw words: the value from channel ch_tmp padded to four hex digits
                    // as the low part and the value from channel ch_tmp + 2 as the high part; low
                    // 0x1A and high 0x2 give 0x2001A, which is 131098.
                    string str = System.Convert.ToString(vmspd.datas(i, ch_tmp), 16);
                    while (str.Length != 4)
                    {
                        str = "0" + str;
                    }
                    str = System.Convert.ToString(vmspd.datas(i, ch_tmp + 2), 16) + str;
                    data1[j] = int.Parse(str, NumberStyles.HexNumber) * magni;
                    j += 1;
                }

            }
            else
            {
                // In the other mode each raw sample is multiplied by this single factor.
                double realBaseU = vm.ChannelList[ch_tmp].ActualMeasuringTarget.DeviceValue / 32767 * magni;
                for (int i = starttmp; i < endtmp; i++)
                {
                    data1[j] = vmspd.datas(i, ch_tmp) * realBaseU;
                    j += 1;
                }


            }
            double dataresolution = vm.conditionPublic_.Measurement.DataResolution.Value;

            // Value from which the block combo list starts, 1000 divided by the resolution of the
            // measurement condition.
            int samp = (int)(1000 / dataresolution);


            // First view is percent mode with a block size of 1, drawn before the combos exist and
            // have handlers.
            makeNewChart(0, 0);
            iniCombobox(samp);


        }
    }
}
