/*
 * Computes and shows frequency spectra for up to three oscilloscope channels over the span between
 * the first two oscilloscope cursors, using three WinForms charts hosted in a WPF window. The
 * constructor prepares the charts. OnSourceInitialized then runs MakeDataFreqFFT, which reads
 * samples from the OscilloscopeViewModel in DataContext, scales them and passes them to
 * Hanning-window spectrum converters that fill LinearData and LogData. It plots the linear spectra
 * and only then attaches the combo box and chart click handlers, which redraw in linear or log
 * form (makeNewChart) or move the cursor to a local peak (CursorSet, areaDraw). If conversion
 * throws, the window is hidden and a timer tick closes it with an error message; OnClosing
 * detaches handlers and disposes the charts and their hosts.
 */
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.Integration;
using System.Windows.Threading;

namespace ZalroRo.DataEditingSoftware.Views.Oscilloscope {
    /// <summary>
    /// OscilloscopeFFTWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OscilloscopeFFTWindow : WindowBase
    {
        #region メンバ変数定義
        /// <summary>
        /// Counts doublings during the power-of-two search in MakeDataFreqFFT, then is reset to
        /// samplingCount / 2, the number of plotted spectrum points that makeNewChart loops over.
        /// </summary>
        private int size;
        /// <summary>
        /// X spacing between neighbouring spectrum points: point i sits at i * FrequencyRes, and
        /// CursorSet divides by it to turn an X value back into a point index.
        /// </summary>
        private double FrequencyRes;

        /// <summary>
        /// Charts for CH1..CH3 at indexes 0..2, taken from the XAML hosts by iniChart and disposed
        /// and set to null in OnClosing.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Chart[] ch = new System.Windows.Forms.DataVisualization.Charting.Chart[3];

        /// <summary>
        /// Per-channel XAML elements gathered by iniChart so code can index by channel; a row
        /// height of zero hides that channel's chart.
        /// </summary>
        private System.Windows.Controls.Grid[] grid = new System.Windows.Controls.Grid[3];
        private System.Windows.Controls.RowDefinition[] row = new System.Windows.Controls.RowDefinition[3];
        private System.Windows.Controls.TextBlock[] tb = new System.Windows.Controls.TextBlock[3];

        /// <summary>
        /// Index of the spectrum point under each chart's cursor, kept so makeNewChart can re-read
        /// the cursor's Y value after switching between linear and log data.
        /// </summary>
        private int[] Cursorpointnum = new int[3];

        /// <summary>
        /// Spectrum-point bounds of the band searched on the last click; both stay 0 until the
        /// first click, so areaDraw draws nothing before then.
        /// </summary>
        private int[] start = new int[3];
        private int[] end = new int[3];

        /// <summary>
        /// Unit text per [channel, mode], where mode 0 is linear and 1 is log, matching the combo
        /// box index passed to SetText.
        /// </summary>
        private string[,] DataUnit=new string[3,2];

        /// <summary>
        /// Filled through ref by the spectrum converters in MakeDataFreqFFT; the first size
        /// elements are read when plotting.
        /// </summary>
        private double[][] LinearData = new double[3][];
        private double[][] LogData = new double[3][];

        /// <summary>
        /// Created in MakeDataFreqFFT to supply samples through datas; destroyed in Timer_Tick or
        /// OnClosing.
        /// </summary>
        private OscilloscopeFFTViewModel vmfft;

        /// <summary>
        /// These fields are only non-null inside MakeDataFreqFFT, which disposes each converter and
        /// clears the field right after filling the data arrays.
        /// </summary>
        private GraphDataConverter.FrequencySpectrum.FrequencySpectrumDataConverter graphDataConverterCH1_ = null;
        private GraphDataConverter.FrequencySpectrum.FrequencySpectrumDataConverter graphDataConverterCH2_ = null;
        private GraphDataConverter.FrequencySpectrum.FrequencySpectrumDataConverter graphDataConverterCH3_ = null;

        /// <summary>
        /// Created only when MakeDataFreqFFT throws, to close the window from a later tick.
        /// </summary>
        private DispatcherTimer Timer_;
        #endregion
        #region 関数
        /// <summary>
        /// コンストラクタ
        /// OscilloscopeFFTWindow の新しいインスタンスを初期化します。
        /// </summary>
        public OscilloscopeFFTWindow()
        {
            InitializeComponent();
            // iniChart reads elements created by InitializeComponent, so it must run after it.
            iniChart();
        }
        #endregion

        /// <summary>
        /// Window 閉じる初期化
        /// </summary>
       protected override void OnClosing(CancelEventArgs e) {
            // Null-conditional because Timer_Tick may already have destroyed and cleared vmfft, or
            // conversion may have failed before it was set.
            vmfft?.Destroy();
            // Removing a handler that was never added, as happens when conversion failed before
            // the handlers were attached, has no effect on a C# event.
            ch[0].Click -= Chart1_Click;
            ch[1].Click -= Chart2_Click;
            ch[2].Click -= Chart3_Click;
            Chart1Combo.SelectionChanged -= Chart1Combo_SelectionChanged;
            Chart2Combo.SelectionChanged -= Chart2Combo_SelectionChanged;
            Chart3Combo.SelectionChanged -= Chart3Combo_SelectionChanged;
            // Each chart is cleared, disposed and nulled, so nothing may use ch after the window
            // starts closing.
            for (int i = 0; i < ch.Length; i++) {
                ch[i].Series.Clear();
                ch[i].Dispose();
                ch[i] = null;
            }
            object o;
            // Reads the non-public HostContainerInternal property of each WindowsFormsHost through
            // reflection and disposes the value when it implements IDisposable; this depends on
            // that internal property name existing on WindowsFormsHost.
            o = typeof(WindowsFormsHost).GetProperty("HostContainerInternal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty).GetValue(HostChart1, null);
            if (o is IDisposable)
                ((IDisposable)o).Dispose();
            o = typeof(WindowsFormsHost).GetProperty("HostContainerInternal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty).GetValue(HostChart2, null);
            if (o is IDisposable)
                ((IDisposable)o).Dispose();
            o = typeof(WindowsFormsHost).GetProperty("HostContainerInternal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty).GetValue(HostChart3, null);
            if (o is IDisposable)
                ((IDisposable)o).Dispose();
            // Drops the reference to the oscilloscope view model before the forced collection.
            DataContext = null;
            GC.Collect();
        }

        /// <summary>
        /// 信号変換、メモリーオーバー時はタイマーで閉じる
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            // DataContext must already hold an OscilloscopeViewModel here, because MakeDataFreqFFT
            // reads it directly.
            try {
                this.MakeDataFreqFFT();
            }
            catch (Exception) {
                // Any exception hides the window and starts a 200 ms timer; the actual close
                // happens in Timer_Tick after this method has returned.
                Visibility = Visibility.Hidden;
                Timer_ = new DispatcherTimer {
                    Interval = new TimeSpan(0, 0, 0, 0, 200)
                };
                Timer_.Tick += Timer_Tick;
                Timer_.Start();
            }
        }

        /// <summary>
        /// Timer_Tick
        /// メモリーオーバーを触発
        /// </summary>
        private async void Timer_Tick(object sender, EventArgs e) {
            // If FFTOpened is false the method returns without stopping the timer, so the same
            // check repeats on the next tick.
            await System.Threading.Tasks.Task.Delay(100);
            if (!(DataContext as OscilloscopeViewModel).FFTOpened) {
                return;
            }
            // When a view model exists it is destroyed and cleared; otherwise the FFTOpened flag
            // is cleared here directly.
            if (vmfft != null) {
                vmfft.Destroy();
                vmfft = null;
            }
            else {
                (DataContext as OscilloscopeViewModel).FFTOpened = false;
            }
            Timer_.Stop();
            System.Windows.MessageBox.Show(LanguageXmlSettings.getValue("commonOutOfMemoryExceptionMessage"), LanguageXmlSettings.getValue("softwareNameInfomation"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            // Close runs OnClosing, where vmfft?.Destroy is skipped because vmfft was set to null
            // above.
            Close();
        }

        /// <summary>
        /// iniChart
        /// fft Chartの初期化
        /// </summary>
        private void iniChart() {
            grid[0] = grid1;
            grid[1] = grid2;
            grid[2] = grid3;
            row[0] = RowDefinition1;
            row[1] = RowDefinition2;
            row[2] = RowDefinition3;
            tb[0] = Chart1Title;
            tb[1] = Chart2Title;
            tb[2] = Chart3Title;
            WindowsFormsHost cf;
            for (int i = 0; i < ch.Length; i++) {
                // Each grid's first child must be a WindowsFormsHost whose Child is a Chart, or
                // these casts throw.
                cf = (WindowsFormsHost)grid[i].Children[0];
                ch[i] = (Chart)cf.Child;
                // Adds one area and one placeholder series; MakeDataFreqFFT later replaces the
                // series and overwrites the axis view sizes, intervals and positions set below.
                ch[i].ChartAreas.Add("ChartArea");
                ch[i].BackColor = Color.WhiteSmoke;
                Axis AxisX = ch[i].ChartAreas[0].AxisX;
                Axis AxisY = ch[i].ChartAreas[0].AxisY;
                ch[i].Series.Clear();
                ch[i].Series.Add("Series");
                ch[i].ChartAreas[0].AxisX.StripLines.Clear();
                ch[i].ChartAreas[0].AxisY.StripLines.Clear();
                ch[i].ChartAreas[0].CursorX.LineColor = Color.Blue;
                ch[i].ChartAreas[0].CursorY.LineColor = Color.Blue;
                ch[i].ChartAreas[0].InnerPlotPosition.Auto = true;
                ch[i].ChartAreas[0].InnerPlotPosition.Width = 100;
                ch[i].ChartAreas[0].InnerPlotPosition.Height = 75;
                ch[i].ChartAreas[0].InnerPlotPosition.X = 10;
                ch[i].ChartAreas[0].InnerPlotPosition.Y = 0;
                ch[i].Series[0].ChartType = SeriesChartType.FastLine;
                AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                // With the interval at a tenth of the view size, the X axis starts with a 10-wide
                // view and a gridline every 1.
                AxisX.ScaleView.Size = 10d;
                AxisX.IsMarginVisible = false;
                AxisX.ScaleView.Zoomable = true;
                AxisX.Interval = AxisX.ScaleView.Size / 10d;
                AxisX.ScaleView.Position = 0;
                AxisX.LabelStyle.Format = "f0";
                AxisX.ScrollBar.Enabled = true;
                AxisX.ScrollBar.IsPositionedInside = false;
                AxisX.ScrollBar.ButtonStyle = ScrollBarButtonStyles.SmallScroll;
                AxisX.ScaleView.SmallScrollSize = double.NaN;
                AxisX.ScaleView.SmallScrollMinSize = 1d;
                AxisX.Title = "Hz";
                AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                // The Y axis starts with a 2-wide view and an interval of 2 / 5 = 0.4.
                AxisY.ScaleView.Size = 2d;
                AxisY.Interval = AxisY.ScaleView.Size / 5d;
                AxisY.ScaleView.Position = 0;
                AxisY.ScrollBar.Enabled = true;
                AxisY.ScrollBar.IsPositionedInside = false;
                AxisY.ScrollBar.ButtonStyle = ScrollBarButtonStyles.SmallScroll;
                AxisY.ScaleView.SmallScrollSize = double.NaN;
                AxisY.ScaleView.SmallScrollMinSize = 0.1d;
                ch[i].ChartAreas[0].AxisY.LabelStyle.Format = "f2";
                ch[i].Height = 180;
            }
        }

        /// <summary>
        /// iniCombobox
        /// fft ComboBoxの初期化
        /// </summary>
        private void iniCombobox() {
            // The language value is split on '|', and its first two parts become the items; item 0
            // selects linear data and item 1 log data in makeNewChart.
            var item = LanguageXmlSettings.getValue("frequencySpectrumScreenSwitch").Split('|');
            Chart1Combo.Items.Add(item[0]);
            Chart2Combo.Items.Add(item[0]);
            Chart3Combo.Items.Add(item[0]);
            Chart1Combo.Items.Add(item[1]);
            Chart2Combo.Items.Add(item[1]);
            Chart3Combo.Items.Add(item[1]);
            // The selection is set before the handlers are attached, so it does not call
            // makeNewChart; the charts already show linear data from MakeDataFreqFFT.
            Chart1Combo.SelectedIndex = 0;
            Chart2Combo.SelectedIndex = 0;
            Chart3Combo.SelectedIndex = 0;
            Chart1Combo.SelectionChanged += Chart1Combo_SelectionChanged;
            Chart2Combo.SelectionChanged += Chart2Combo_SelectionChanged;
            Chart3Combo.SelectionChanged += Chart3Combo_SelectionChanged;
        }

        /// <summary>
        /// ここから
        /// 触発事件
        /// </summary>
        private void Chart1_Click(object sender, EventArgs e) {
            // Casts the event args to WinForms MouseEventArgs to get the click position; the cast
            // throws for any other args type.
            this.CursorSet(0, (System.Windows.Forms.MouseEventArgs)e);
        }

        private void Chart2_Click(object sender, EventArgs e) {
            this.CursorSet(1, (System.Windows.Forms.MouseEventArgs)e);
        }

        private void Chart3_Click(object sender, EventArgs e) {
            this.CursorSet(2, (System.Windows.Forms.MouseEventArgs)e);
        }

        private void Chart1Combo_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectedIndex 0 redraws channel 0 with linear data and 1 with log data.
            this.makeNewChart(0, ((ComboBox)sender).SelectedIndex);
        }

        private void Chart2Combo_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            this.makeNewChart(1, ((ComboBox)sender).SelectedIndex);
        }

        private void Chart3Combo_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            this.makeNewChart(2, ((ComboBox)sender).SelectedIndex);
        }
        /// <summary>
        /// ここから
        /// Cursorの更新
        /// </summary>
        private void CursorSet(int num, System.Windows.Forms.MouseEventArgs e) {
            // Moves the cursor to the highest point within a band around the clicked frequency and
            // marks the band edges.
            Chart chart = ch[num];
            Series show = chart.Series[0];
            ChartArea area = chart.ChartAreas[0];
            int End = show.Points.Count - 1;
            double value;
            try {
                // If the pixel-to-value conversion throws, the click is ignored.
                value = area.AxisX.PixelPositionToValue(e.X);
            }
            catch {
                return;
            }
            // Clicks left of 0 or right of the last point's X value are ignored.
            if (value < 0 || show.Points[End].XValue < value) {
                return;
            }

            //表示の初期化
            while (chart.Series.Count != 1) {
                chart.Series.RemoveAt(1);
            }

            // Half-width of the band in X units: 1% of the full span FrequencyRes × point count,
            // truncated to int. Example: FrequencyRes 1.953 and 512 points give 10.
            int ransitionx = (int)(FrequencyRes * show.Points.Count / 100.0);            //置いたとこの百分位数
            // Band bounds as point indexes, clamped to [0, End]. Example: a click at 100 with
            // half-width 10 and FrequencyRes 1.953 gives start 90 / 1.953 = 46 and end 110 / 1.953
            // = 56.
            start[num] = (int)((value - ransitionx) / FrequencyRes);
            if (start[num] < 0) {
                start[num] = 0;
            }
            end[num] = (int)((value + ransitionx) / FrequencyRes);
            if (end[num] > End) {
                end[num] = End;
            }
            // The scan excludes end[num] and replaces value with the X of the highest point. If
            // the band is empty, for instance when a span under 100 gives a half-width of 0, value
            // stays at the raw click position.
            double maxdata = double.MinValue;
            for (int i = start[num]; i < end[num]; i++) {
                if (maxdata < show.Points[i].YValues[0]) {
                    value = show.Points[i].XValue;
                    maxdata = show.Points[i].YValues[0];
                }
            }
            area.CursorX.Position = value;
            // Divides the X value back to a point index, since point i has X equal to i *
            // FrequencyRes.
            Cursorpointnum[num] = (int)(value / FrequencyRes);
            area.CursorY.Position = show.Points[Cursorpointnum[num]].YValues[0];
            // No index is passed, so the unit labels stay as they are.
            this.SetText(num, area.CursorX.Position.ToString("f3"), area.CursorY.Position.ToString("f3"));
            this.areaDraw(num);
        }

        /// <summary>
        /// 覆われの範囲
        /// </summary>
        private void areaDraw(int num) {
            // Equal bounds, including the initial 0 and 0 before any click, draw nothing.
            if (start[num] == end[num]) {
                return;
            }
            Chart chart = ch[num];
            ChartArea area = chart.ChartAreas[0];
            Series fromdata = chart.Series[0];
            Series pre = new Series();
            Series after = new Series();
            pre.ChartType = SeriesChartType.FastLine;
            after.ChartType = SeriesChartType.FastLine;
            pre.Color = Color.Orange;
            after.Color = Color.Orange;
            // Draws two vertical orange lines at the band's start and end X, reaching one unit
            // past the Y maximum and minimum so they cross the whole plot; CursorSet and
            // makeNewChart remove them again.
            pre.Points.AddXY(fromdata.Points[start[num]].XValue, area.AxisY.Maximum + 1);
            pre.Points.AddXY(fromdata.Points[start[num]].XValue, area.AxisY.Minimum - 1);
            after.Points.AddXY(fromdata.Points[end[num]].XValue, area.AxisY.Maximum + 1);
            after.Points.AddXY(fromdata.Points[end[num]].XValue, area.AxisY.Minimum - 1);
            chart.Series.Add(pre);
            chart.Series.Add(after);
        }

        /// <summary>
        /// データ表示の更新
        /// </summary>
        private void SetText(int num,string x,string y,int index=-1) {
            // num 0 updates CH1, 1 updates CH2, and any other value updates CH3; y goes to the
            // data text and x to the Hz text.
            if (num == 0) {
                Chart1Data.Text = y;
                Chart1Hz.Text = x;
                // An index of -1 keeps the unit labels; otherwise DataUnit[num, index] goes to
                // both the unit text and the Y axis text.
                if (index != -1) {
                    Chart1DataUnit.Text = DataUnit[num, index];
                    Chart1YTextBlock.Text = DataUnit[num, index];
                }
            }
            else if (num == 1) {
                Chart2Data.Text = y;
                Chart2Hz.Text = x;
                if (index != -1) {
                    Chart2DataUnit.Text = DataUnit[num, index];
                    Chart2YTextBlock.Text = DataUnit[num, index];
                }
            }
            else {
                Chart3Data.Text = y;
                Chart3Hz.Text = x;
                if (index != -1) {
                    Chart3DataUnit.Text = DataUnit[num, index];
                    Chart3YTextBlock.Text = DataUnit[num, index];
                }
            }
        }

        /// <summary>
        /// Chartの作成
        /// </summary>
        private void makeNewChart(int n, int index) {
            // Rebuilds channel n's series from the stored linear (index 0) or log data, using the
            // same colour per channel as MakeDataFreqFFT.
            Series toChart = new Series();
            toChart.ChartType = SeriesChartType.FastLine;
            if (n == 0) {
                toChart.Color = Color.Black;
            }
            else if (n == 1) {
                toChart.Color = Color.Red;
            }
            else {
                toChart.Color = Color.Green;
            }
            Axis area = ch[n].ChartAreas[0].AxisY;
            double max, min, def;
            if (index == 0) {
                // The linear minimum is fixed at 0, so only the maximum is scanned.
                max = LinearData[n][0];
                min = 0;
                for (int i = 0; i < size; i++) {
                    def = i * FrequencyRes;
                    toChart.Points.AddXY(def, LinearData[n][i]);
                    if (LinearData[n][i] > max) {
                        max = LinearData[n][i];
                    }
                }
            }
            else {
                // The first log value seeds both bounds, so a single else-if per point is enough.
                min = max = LogData[n][0];
                for (int i = 0; i < size; i++) {
                    def = i * FrequencyRes;
                    toChart.Points.AddXY(def, LogData[n][i]);
                    if (LogData[n][i] > max) {
                        max = LogData[n][i];
                    }
                    else if (LogData[n][i] < min) {
                        min = LogData[n][i];
                    }
                }
            }
            // Clearing also removes the band lines; areaDraw redraws them at the end.
            ch[n].Series.Clear();
            ch[n].Series.Add(toChart);
            // Widens each bound by 10% of its magnitude. Example: log data from -80 to -20 gives
            // max -18 and min -88.
            max += Math.Abs(max * 0.1);
            min -= Math.Abs(min * 0.1);
            if (max < min && max < 0) {
                max = 0.005;
            }
            area.Maximum = max;
            area.Minimum = min;
            area.ScaleView.Size = Math.Abs(area.Maximum - area.Minimum);
            // The interval is a fifth of the range floored to four decimals, or 1 if that rounds
            // to 0. Example: a range of 0.0004 gives 0.00008, which floors to 0, so the interval
            // becomes 1.
            area.Interval = Math.Floor(area.ScaleView.Size / 5 * 10000) / 10000;
            if (area.Interval == 0) {
                area.Interval = 1;
            }
            area.ScaleView.Position = area.Minimum;
            // X positions are the same in both modes, so CursorX is kept and only Y is re-read at
            // the stored index; SetText then switches the unit labels.
            ch[n].ChartAreas[0].CursorY.Position = ch[n].Series[0].Points[Cursorpointnum[n]].YValues[0];
            this.SetText(n, ch[n].ChartAreas[0].CursorX.Position.ToString("f3"), ch[n].ChartAreas[0].CursorY.Position.ToString("f3"), index);
            this.areaDraw(n);
        }
        /// <summary>
        /// データを周波数データに転換
        /// </summary>
        private void MakeDataFreqFFT() {
            // The colours match those used for each channel in makeNewChart.
            Series toChart = new Series();
            Series toChart2 = new Series();
            Series toChart3 = new Series();
            toChart.ChartType = SeriesChartType.FastLine;
            toChart2.ChartType = SeriesChartType.FastLine;
            toChart3.ChartType = SeriesChartType.FastLine;
            toChart.Color = Color.Black;
            toChart2.Color = Color.Red;
            toChart3.Color = Color.Green;
            var vm = DataContext as OscilloscopeViewModel;
            vmfft = new OscilloscopeFFTViewModel(vm);
            //サンプリングの数測定
            int start, end;
            // The local start and end hide the fields of the same name; here they are sample
            // indexes between the first two oscilloscope cursors, ordered so start is the smaller
            // one.
            if (vm.CursorVM.CursorList[0].Index < vm.CursorVM.CursorList[1].Index) {
                start = vm.CursorVM.CursorList[0].Index;
                end = vm.CursorVM.CursorList[1].Index;
            }
            else {
                end = vm.CursorVM.CursorList[0].Index;
                start = vm.CursorVM.CursorList[1].Index;
            }
            // samplingCount becomes the smallest power of two at or above n, and size counts the
            // doublings. Example: n = 1000 gives 1024 and size 10; n of 1 or less gives 1.
            int n = end - start;
            int samplingCount = 1;
            while (true) {
                if (n <= samplingCount) {
                    break;
                }
                samplingCount *= 2;
                size++;
            }

            double egear = vm.conditionPublic_.egear;
            double maxSpeed = vm.conditionPublic_.MaxSpeed;
            // Works out to 1000 / (samplingCount × DataResolution). Example: 1024 samples with a
            // resolution of 0.5 give about 1.953 per point.
            FrequencyRes = 1d / (double)samplingCount / vm.Measurement.DataResolution.Value * 1000;
            // For each channel, column 0 multiplies the raw samples before the int cast and column
            // 1 is passed to the converter; the case is chosen by which MeasuringTargetList entry
            // (0; 1 or 3; 2) matches the target's device address.
            double[,] ratioCH = new double[3, 2];
            for(int i = 0; i<3;i++) {
                if (vm.ChannelList[i].IsValid && vm.ChannelList[i].MeasuringTarget.DeviceAddress == vm.ChannelList[i].MeasuringTargetList[0].DeviceAddress) {
                    //パネルのスピードリファレンス/ゲインに表示される値と同じにする
                    ratioCH[i, 0] = 0.5722220526749473 * vm.ChannelList[i].MeasuringTarget.DeviceValue / egear / maxSpeed;
                    //正規化
                    ratioCH[i, 1] = 18750.0 / Math.Sqrt(2);
                    this.DataUnit[i,0] = "%";
                    this.DataUnit[i, 1] = "dB";
                }
                else if (vm.ChannelList[i].IsValid && (vm.ChannelList[i].MeasuringTarget.DeviceAddress == vm.ChannelList[i].MeasuringTargetList[1].DeviceAddress|| vm.ChannelList[i].MeasuringTarget.DeviceAddress == vm.ChannelList[i].MeasuringTargetList[3].DeviceAddress)) {
                    //電流の大きさを%表示と同じにする
                    ratioCH[i, 0] = 0.1250038148136845 * vm.ChannelList[i].MeasuringTarget.DeviceValue / 1000;
                    //正規化
                    ratioCH[i, 1] = 4096.0 / Math.Sqrt(2);
                    this.DataUnit[i, 0] = "%";
                    this.DataUnit[i, 1] = "dB";
                }
                else if (vm.ChannelList[i].IsValid && vm.ChannelList[i].MeasuringTarget.DeviceAddress == vm.ChannelList[i].MeasuringTargetList[2].DeviceAddress) {
                    //signeddataなので、32767にして転換
                    ratioCH[i, 0] = vm.ChannelList[i].MeasuringTarget.DeviceValue / 32767.0;
                    ratioCH[i, 1] = 100.0;
                    // In this case both unit texts are empty.
                    this.DataUnit[i, 0] = "";
                    this.DataUnit[i, 1] = "";
                }
                else {
                    // Invalid or unmatched channels get -1 in both columns and their row is
                    // hidden; their DataUnit entries stay unset and their conversion still runs.
                    ratioCH[i, 0] = -1;
                    ratioCH[i, 1] = -1;
                    row[i].Height = new GridLength(0);
                }
            }
            //fft信号変換
            int j = 0;
            // The arrays are samplingCount long but only the first n entries are filled, so the
            // rest stay zero.
            int[] dataCH1 = new int[samplingCount];
            int[] dataCH2 = new int[samplingCount];
            int[] dataCH3 = new int[samplingCount];
            // The scaled values are truncated toward zero by the int cast.
            for (int i = start; i < end; i++) {
                //変換した値を入れる
                dataCH1[j] = (int)(vmfft.datas(i, 0) * ratioCH[0, 0]);
                dataCH2[j] = (int)(vmfft.datas(i, 1) * ratioCH[1, 0]);
                dataCH3[j] = (int)(vmfft.datas(i, 2) * ratioCH[2, 0]);
                j++;
            }
            
            {
                // Each converter is created with a Hanning window, half of samplingCount and the
                // channel's column 1 ratio, fills both LinearData and LogData, and is then
                // disposed.
                graphDataConverterCH1_ = GraphDataConverter.FrequencySpectrum.FrequencySpectrumDataConverter.CreateInstance(GraphDataConverter.FftWindowTypes.FftWindowHanning, samplingCount / 2, ratioCH[0, 1]);
                graphDataConverterCH2_ = GraphDataConverter.FrequencySpectrum.FrequencySpectrumDataConverter.CreateInstance(GraphDataConverter.FftWindowTypes.FftWindowHanning, samplingCount / 2, ratioCH[1, 1]);
                graphDataConverterCH3_ = GraphDataConverter.FrequencySpectrum.FrequencySpectrumDataConverter.CreateInstance(GraphDataConverter.FftWindowTypes.FftWindowHanning, samplingCount / 2, ratioCH[2, 1]);
                graphDataConverterCH1_.ToLinearGraphData(dataCH1, ref LinearData[0]);
                graphDataConverterCH2_.ToLinearGraphData(dataCH2, ref LinearData[1]);
                graphDataConverterCH3_.ToLinearGraphData(dataCH3, ref LinearData[2]);
                graphDataConverterCH1_.ToLogGraphData(dataCH1, ref LogData[0]);
                graphDataConverterCH2_.ToLogGraphData(dataCH2, ref LogData[1]);
                graphDataConverterCH3_.ToLogGraphData(dataCH3, ref LogData[2]);
                graphDataConverterCH1_.Dispose();
                graphDataConverterCH1_ = null;
                graphDataConverterCH2_.Dispose();
                graphDataConverterCH2_ = null;
                graphDataConverterCH3_.Dispose();
                graphDataConverterCH3_ = null;
            }
            // size now holds the number of plotted points, samplingCount / 2, replacing the
            // doubling count.
            size = samplingCount / 2;
            double defx;
            // Tracks each channel's peak value and its index while the series are built.
            double[] maxdata = { double.MinValue, double.MinValue, double.MinValue };
            int[] maxPoints = new int[3];
            for (int i = 0; i < size; i++) {
                defx = i * FrequencyRes;
                toChart.Points.AddXY(defx, LinearData[0][i]);
                toChart2.Points.AddXY(defx, LinearData[1][i]);
                toChart3.Points.AddXY(defx, LinearData[2][i]);
                if (LinearData[0][i] > maxdata[0]) {
                    maxdata[0] = LinearData[0][i];
                    maxPoints[0] = i;
                }
                if (LinearData[1][i] > maxdata[1]) {
                    maxdata[1] = LinearData[1][i];
                    maxPoints[1] = i;
                }
                if (LinearData[2][i] > maxdata[2]) {
                    maxdata[2] = LinearData[2][i];
                    maxPoints[2] = i;
                }
            }
            ch[0].Series.Clear();
            ch[1].Series.Clear();
            ch[2].Series.Clear();
            ch[0].Series.Add(toChart);
            ch[1].Series.Add(toChart2);
            ch[2].Series.Add(toChart3);
            for (int i = 0; i < ch.Length; i++) {
                // The X view spans the whole spectrum, with a gridline every tenth of it.
                ch[i].ChartAreas[0].AxisX.ScaleView.Size = size * FrequencyRes;
                ch[i].ChartAreas[0].AxisX.Interval = ch[i].ChartAreas[0].AxisX.ScaleView.Size / 10;
                ch[i].ChartAreas[0].AxisX.ScaleView.Position = ch[i].ChartAreas[0].AxisX.Minimum;
                ch[i].ChartAreas[0].AxisX.IsLogarithmic = false;//対数グラフの設定はとりあえず、なしで固定。
                //GridLines,Maximumの微調整
                maxdata[i] += Math.Abs(maxdata[i] * 0.1);
                // Example: a peak of 2.0 gives a maximum of 2.2; a negative result is replaced by
                // 0.005, and the minimum is fixed at 0.
                if (maxdata[i] < 0) {
                    maxdata[i] = 0.005;
                }
                ch[i].ChartAreas[0].AxisY.Maximum = maxdata[i];
                ch[i].ChartAreas[0].AxisY.Minimum = 0;
                ch[i].ChartAreas[0].AxisY.ScaleView.Size = Math.Abs(ch[i].ChartAreas[0].AxisY.Maximum - ch[i].ChartAreas[0].AxisY.Minimum);
                // Same interval rule as makeNewChart: a fifth of the range floored to four
                // decimals, or 1 if that is 0.
                ch[i].ChartAreas[0].AxisY.Interval = Math.Floor(ch[i].ChartAreas[0].AxisY.ScaleView.Size / 5 * 10000) / 10000;
                ch[i].ChartAreas[0].AxisY.TitleAlignment = StringAlignment.Center;
                ch[i].ChartAreas[0].AxisY.TextOrientation = TextOrientation.Horizontal;
                if (ch[i].ChartAreas[0].AxisY.Interval == 0) {
                    ch[i].ChartAreas[0].AxisY.Interval = 1;
                }
                ch[i].ChartAreas[0].AxisY.ScaleView.Position = ch[i].ChartAreas[0].AxisY.Minimum;
                // Titles read "CH" plus the channel number, a colon and the target caption.
                tb[i].Text = "CH" + (i + 1) + ":" + vm.ChannelList[i].MeasuringTarget.Caption;
                Cursorpointnum[i] = maxPoints[i];
                //一番大きい値からスタート
                ch[i].ChartAreas[0].CursorX.Position = ch[i].Series[0].Points[Cursorpointnum[i]].XValue;
                ch[i].ChartAreas[0].CursorY.Position = ch[i].Series[0].Points[Cursorpointnum[i]].YValues[0];
                // Index 0 shows the linear units, matching the combo boxes' initial selection.
                this.SetText(i, ch[i].ChartAreas[0].CursorX.Position.ToString("f3"), ch[i].ChartAreas[0].CursorY.Position.ToString("f3"), 0);
            }
            // Combo boxes and click handlers are attached only here, after LinearData, LogData,
            // size and FrequencyRes are set; if conversion threw earlier, none of them are
            // attached.
            this.iniCombobox();
            ch[0].Click += Chart1_Click;
            ch[1].Click += Chart2_Click;
            ch[2].Click += Chart3_Click;
        }
    }
}
