/*
 * Drives a measurement window that hosts Windows Forms charts: an oscilloscope trace, two trend
 * charts (positioning time with optional chattering, and maximum torque), and an FFT spectrum.
 * Once the window source is ready, an async polling loop calls the view model's timer event and,
 * on a rotating counter, builds chart data on the thread pool before handing the drawing to the
 * dispatcher. Mouse drag and wheel on the oscilloscope pan the view or change its time scale by
 * writing newPosition and OscPosDrawRequest on the view model, which the next oscilloscope update
 * consumes. Closing sets vm.endWindow, which the loop clears as it exits, and EndWindow waits for
 * that handshake before disposing charts and host containers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.Integration;
using System;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.Application.Data;
using ZalroRo.DataEditingSoftware.ViewModels.SMT;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Drawing;

namespace ZalroRo.DataEditingSoftware.Views.SMT
{
	/// <summary>
	/// SMTWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class SMTWindow : WindowBase, Application.Windows.View.ISMTWindow
	{
		private SMTViewModel vm;
		/// <summary>
		/// The FFT is only rebuilt once the first measuring channel holds at least this many
		/// samples, unless an FFT clear is pending.
		/// </summary>
		private readonly int fftdata = 4096;

		/// <summary>
		/// Rotates through 1, 2, 3, 0 in the polling loop to pick which charts refresh on each
		/// pass.
		/// </summary>
		private int count;

		/// <summary>
		/// Index 0 is the positioning time chart and index 1 the maximum torque chart; both are
		/// taken from gridchart in IniChart.
		/// </summary>
		private Chart[] ch = new Chart[2];
		private Chart osc = new Chart();
		private Chart fft = new Chart();
		/// <summary>
		/// Set on a left press over a chart with data; it blocks wheel zooming and gates move and
		/// up handling.
		/// </summary>
		private bool IsMouseDown = false;


		/// <summary>
		/// Screen cursor position and axis ViewMinimum captured at drag start; each drag step is
		/// computed from these, not from the previous step.
		/// </summary>
		private System.Drawing.Point startX;
		private double initialMin;

		public SMTWindow()
		{
			// IniChart reads the hosted charts from the XAML children, so it must run after
			// InitializeComponent.
			this.InitializeComponent();
			IniChart();
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// The view model comes from DataContext here rather than in the constructor; the
			// handlers and the loop dereference vm without a null check.
			this.vm = this.DataContext as SMTViewModel;

			// Started without awaiting; the loop keeps running until EndWindow signals it through
			// vm.endWindow.
			DeviceStatusasync();

			datagridhidecontent.Visibility = vm.ChatteringVisibility;
		}

		/// <summary>   
		/// ｳｨﾝﾄﾞｳが閉じられるときの動作を実装
		/// </summary>
		/// <param name="eventArgs"></param>
		protected override void OnClosed(EventArgs eventArgs)
		{
			// EndWindow is async void and returns at its first await, so base.OnClosed runs before
			// the charts are disposed.
			EndWindow();
			base.OnClosed(eventArgs);
		}


		/// <summary>
		/// chatrtの初期化
		/// </summary>
		private void IniChart()
		{
			// The hosted chart replaces the field's initial instance; the four handlers wired here
			// are removed again in EndWindow.
			osc = ((WindowsFormsHost)oscchart.Children[0]).Child as Chart;
			osc.MouseDown += Osc_MouseDown;
			osc.MouseMove += Osc_MouseMove;
			osc.MouseUp += Osc_MouseUp;
			osc.MouseWheel += Osc_MouseWheel;
			SetChart(osc);
			// Oscilloscope X view starts 10 units wide at 0, giving a grid interval of 10 / 8 =
			// 1.25.
			SetAxisX(osc.ChartAreas[0].AxisX, 8, "f3", 10, 0);
			SetAxisY(osc.ChartAreas[0].AxisY, 8);
			osc.ChartAreas[0].AxisY.LabelStyle.Format = "f0";
			osc.ChartAreas[0].AxisY2.LabelStyle.Format = "f2";



			for (int c = 0; c < ch.Length; c++)
			{
				ch[c] = ((WindowsFormsHost)gridchart.Children[c]).Child as Chart;
				SetChart(ch[c]);
				// Trend charts show a 9-unit window starting at 1 with interval 9 / 9 = 1; Y views
				// are 2 units with interval 2 / 5 = 0.4.
				SetAxisX(ch[c].ChartAreas[0].AxisX, 9, "f0", 9, 1);
				SetAxisY(ch[c].ChartAreas[0].AxisY, 5);
				ch[c].Series[0].MarkerStyle = MarkerStyle.Diamond;
			}

			ch[0].ChartAreas[0].AxisY.LabelStyle.Format = "f4";
			ch[0].ChartAreas[0].AxisY2.LabelStyle.Format = "f2";
			ch[1].ChartAreas[0].AxisY.LabelStyle.Format = "f2";

			ch[0].Titles.Add("Positioning time");
			ch[1].Titles.Add("Absolute value of maximum torque");
			ch[0].Titles[0].Alignment = System.Drawing.ContentAlignment.TopCenter;
			ch[1].Titles[0].Alignment = System.Drawing.ContentAlignment.TopCenter;

			//FFT graphの表示
			this.fft = ((WindowsFormsHost)fftchart.Children[0]).Child as Chart;
			SetChart(this.fft);
			SetAxisX(fft.ChartAreas[0].AxisX, 10, "f0", 10, 0);
			SetAxisY(fft.ChartAreas[0].AxisY, 10);
			fft.ChartAreas[0].AxisY.LabelStyle.Format = "f4";

		}

		/// <summary>
		/// chartを初期化する
		/// </summary>
		/// <param name="chart"></param>
		private void SetChart(Chart chart)
		{
			// Leaves a single placeholder point at (0,0); Osc_MouseDown treats a one-point series
			// as having no data. Recreating the chart area also returns every axis setting to
			// defaults before SetAxisX and SetAxisY apply theirs.
			chart.Series.Clear();
			chart.Series.Add("Series");
			chart.Series[0].ChartType = SeriesChartType.FastLine;
			chart.Series[0].Points.AddXY(0, 0);
			chart.ChartAreas.Clear();
			chart.ChartAreas.Add("ChartArea");
			chart.ChartAreas[0].AxisX.StripLines.Clear();
			chart.ChartAreas[0].AxisY.StripLines.Clear();
		}

		/// <summary>
		/// X軸を初期化
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="interval"></param>
		/// <param name="format"></param>
		/// <param name="size"></param>
		/// <param name="position"></param>
		private void SetAxisX(Axis axis, int interval, string format, int size = 10, int position = 0)
		{
			axis.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
			axis.ScaleView.Size = size;
			axis.IsMarginVisible = false;
			axis.ScaleView.Zoomable = true;
			// Grid interval is the visible width split into the given count, e.g. size 9 and
			// interval 9 give 1.
			axis.Interval = axis.ScaleView.Size / interval;
			axis.ScaleView.Position = position;

			axis.LabelStyle.Format = format;
			axis.ScrollBar.Enabled = false;
		}

		/// <summary>
		/// Y軸を初期化
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="interval"></param>
		private void SetAxisY(Axis axis, int interval)
		{
			axis.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
			// Every Y axis starts with a fixed 2-unit view; the caller's count only sets the grid
			// spacing.
			axis.ScaleView.Size = 2;
			axis.Interval = axis.ScaleView.Size / interval;
			axis.ScaleView.Position = 0;
			axis.ScrollBar.Enabled = false;
		}

		private async void EndWindow()
		{
			// Without a view model there is no loop to signal, so the instance is released through
			// the static DestroyInstance.
			if (vm == null)
            {
				SMTViewModel.DestroyInstance();
			}
            else
            {
				// Handshake with DeviceStatusasync: it resets endWindow to false only after
				// leaving its loop, so this polls every 10 ms until the loop has stopped before
				// anything is disposed.
				vm.endWindow = true;

				while (vm.endWindow == true)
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

				ch[0].Dispose();
				ch[1].Dispose();
				ch[0] = null;
				ch[1] = null;

				object hostContainer1, hostContainer2,hostContainerOsc;
				// Reads the non-public HostContainerInternal property of each WindowsFormsHost by
				// reflection and disposes it when it implements IDisposable; any exception here is
				// swallowed by the empty catch.
				hostContainer1 = typeof(WindowsFormsHost).GetProperty("HostContainerInternal", System.Reflection.BindingFlags.NonPublic| System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty).GetValue(HostChart1, null);
				if (hostContainer1 is IDisposable)
				{
					(hostContainer1 as IDisposable).Dispose();
				}
				hostContainer2 = typeof(WindowsFormsHost).GetProperty("HostContainerInternal", System.Reflection.BindingFlags.NonPublic| System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty).GetValue(HostChart2, null);
				if (hostContainer2 is IDisposable)
				{
					(hostContainer2 as IDisposable).Dispose();
				}
				hostContainerOsc = typeof(WindowsFormsHost).GetProperty("HostContainerInternal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty).GetValue(HostChartOsc, null);
				if (hostContainerOsc is IDisposable)
				{
					(hostContainerOsc as IDisposable).Dispose();
				}
			}
			catch { }
		}
		private void Osc_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Wheel input is ignored during a drag and while a previous wheel position is still
			// waiting to be consumed by UpdateOscData.
			if (IsMouseDown)
				return;
			//if graph is not moving
			if (!double.IsNaN(vm.newPosition))
				return;

			// Wheel down steps TimeIndex down and wheel up steps it up, clamped to the bounds of
			// Timeswitch; positionCalcStop is raised around the change.
			int before = vm.TimeIndex;
			vm.positionCalcStop = true;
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

			// During live measurement without paused data only the time scale changes; the view
			// position is not recomputed.
			if (vm.IsMeasuring && vm.MeasuringDataListPause == null)
				return;

			int index = vm.TimeIndex;
			Axis axisx = osc.ChartAreas[0].AxisX;
			try
			{
				// Keeps the point under the cursor fixed while the width changes: new start =
				// click - (click - start) * new / old. Example: start 0, click 4, widths 10 to 5
				// give 4 - 4 * 0.5 = 2, so 4 stays 40% into the view.
				double clickvalue = axisx.PixelPositionToValue(e.Location.X);
				if (double.IsNaN(vm.newPosition))
					vm.newPosition = vm.PositionLimit(clickvalue - ((clickvalue - axisx.ScaleView.Position) * double.Parse(vm.Timeswitch[index]) / double.Parse(vm.Timeswitch[before])));
				vm.OscPosDrawRequest = true;
			}
			catch { }
			
		}
		private void Osc_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Each click re-syncs the grid cover's visibility with the view model's chattering
			// setting.
			datagridhidecontent.Visibility = vm.ChatteringVisibility;

			if (vm.IsMeasuring && vm.MeasuringDataListPause == null)
				return;
			// A single point is the placeholder left by SetChart, so dragging an empty chart is
			// not started.
			if (osc.Series[0].Points.Count == 1)
				return;

			// 左ボタンの場合
			if (e.Button == MouseButtons.Left)
			{
				IsMouseDown = true;
				// Uses screen coordinates from Cursor.Position; DrawMoveChart compares against the
				// cursor in the same space.
				startX = System.Windows.Forms.Cursor.Position;
				initialMin = osc.ChartAreas[0].AxisX.ScaleView.ViewMinimum;
			}
		}

		/// <summary>
		/// chart上でマウスが移動したとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Osc_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (!IsMouseDown)
					return;
				DrawMoveChart();
			}
		}
		private void Osc_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (!IsMouseDown)
					return;

				DrawMoveChart();

				IsMouseDown = false;
			}
		}
		private void DrawMoveChart()
		{
			System.Drawing.Point mousePos = System.Windows.Forms.Cursor.Position;
			if (Math.Abs(mousePos.X - startX.X) > 0)
			{
				Axis axis = osc.ChartAreas[0].AxisX;
				// The pixel offset from the drag start is scaled by vm.CalcRate(axis), negated and
				// added to the starting minimum, then rounded to 3 decimals and clamped by
				// PositionLimit.
				var diff = (-vm.CalcRate(axis) * (mousePos.X - startX.X));

				diff = diff + initialMin;
				diff = Math.Round(diff, 3, MidpointRounding.AwayFromZero);
				axis.ScaleView.Position = vm.PositionLimit(diff);
				// Flags the oscilloscope for a full rebuild on the next loop pass.
				vm.OscPosDrawRequest = true;
			}
		}
		private async void DeviceStatusasync()
		{
			DateTime prev = DateTime.Now;
			while(true)
			{
				// Exit path of the close handshake; clearing the flag releases EndWindow's wait.
				if (vm.endWindow)
				{
					vm.endWindow = false;
					break;
				}
				// The delay is half the time since the previous pass, at least 25 ms; e.g. a pass
				// that took 120 ms is followed by a 60 ms delay.
				int wait = (int)(DateTime.Now - prev).TotalMilliseconds;
				if (wait < 50)
					wait = 50;
				prev = DateTime.Now;
				await Task.Delay(wait / 2);

				// Runs on the UI thread, since the continuation after the await resumes on the
				// window's dispatcher.
				vm.VMTimerEvent();

				//chartの更新
				if (this.vm.oscclear || this.vm.fftclear)
				{
					//クリアを押したときは、countを０にして全てのチャートを更新する
					count = 0;
					try
					{
						await Task.Run(() => { this.UpdateChartData(); });
						await Task.Run(() => { this.UpdateFFTData(); });
						await Task.Run(() => { this.UpdateOscData(); });
					}
					catch
					{

					}
					continue;
				}

				// Starting from 0 the counter runs 1, 2, 3, 0, 1..., so trend charts refresh on
				// counts 3 and 0 (two of every four passes), the FFT and torque stop check on
				// count 2, and the oscilloscope on every pass.
				count++;
				if (count > 3)
					count = 0;

				//機械特性更新
				//chartの更新
				try
				{
					if (count % 3 == 0)
					{

						// Each update builds data on a pool thread and posts only the drawing to
						// the dispatcher; exceptions are swallowed so the loop continues.
						await Task.Run(() => { this.UpdateChartData(); });
					}

					if (count % 3 == 2)
					{
						await Task.Run(() => { this.UpdateFFTData(); });
						vm.CheckTrqStop();
					}

					await Task.Run(() => { this.UpdateOscData(); });

				}
				catch
				{

				}

			}
		}
		/// <summary>
		/// positioning timeとChatteringの波形をupdate
		/// </summary>
		private void UpdateChartData()
		{
			// The request flag is cleared only inside a successful draw, so a failed or skipped
			// draw is retried on later passes.
			if (!this.vm.ChartDrawRequest)
				return;



			if (this.vm.PosDataList.Count == 0)
			{

				// With no positioning data both trend charts are reset to their initial empty
				// layout.
				this.Dispatcher.BeginInvoke((Action)(() =>
				{
					try
					{
						for (int c = 0; c < ch.Length; c++)
						{
							SetChart(ch[c]);
							SetAxisX(ch[c].ChartAreas[0].AxisX, 9, "f0", 9, 1);
							SetAxisY(ch[c].ChartAreas[0].AxisY, 5);
						}
						vm.ChartDrawRequest = false;
					}
					catch
					{ }

				}));

				return;
			}

			// While the tuning view is hidden the request stays pending and nothing is built.
			if (this.vm.TuningModeVisibility != Visibility.Visible)
				return;




			//positioning timeの波形を作成
			Series[] series = new Series[4];

			//チャートのデータを更新
			double[] graphLimit = this.vm.UpdateChartData(series);

			//positioning timeのチャートを更新
			this.Dispatcher.BeginInvoke((Action)(() =>
			{
				//描画
				try
				{



					ch[0].Series.Clear();
					ch[1].Series.Clear();
					ch[0].Series.Add(series[0]);
					ch[1].Series.Add(series[2]);
					ch[1].Series.Add(series[3]);

					// Adds about 1% headroom rounded to hundredths: max 0.123 gives ceil(12.423) /
					// 100 = 0.13, min 0.1 gives (int)9.9 / 100 = 0.09.
					ch[0].ChartAreas[0].AxisY.Maximum = Math.Ceiling(graphLimit[0] * 101) / 100;
					ch[0].ChartAreas[0].AxisY.Minimum = (int)(graphLimit[1] * 99) / 100.0;

					// A non-positive torque maximum falls back to 1.9, which becomes ceil(19.19) /
					// 10 = 2.0.
					if (graphLimit[3] <= 0)
						graphLimit[3] = 1.9;
					ch[1].ChartAreas[0].AxisY.Maximum = Math.Ceiling(graphLimit[3] * 10.1) / 10;
					ch[1].ChartAreas[0].AxisY.Minimum = (int)(graphLimit[4] * 9.9) / 10.0;

					SetDataAxisX(ch[0].ChartAreas[0].AxisX, graphLimit[5]);
					SetDataAxisX(ch[1].ChartAreas[0].AxisX, graphLimit[5]);
					SetDataAxisY(ch[0].ChartAreas[0].AxisY);
					SetDataAxisY(ch[1].ChartAreas[0].AxisY);

					if (this.vm.ChatteringVisibility == Visibility.Visible)
					{
						ch[0].Titles[0].Text = "Positioning time & Chattering";
						ch[0].Series.Add(series[1]);
						ch[0].ChartAreas[0].AxisY2.Maximum = graphLimit[2];
						ch[0].ChartAreas[0].AxisY2.Minimum = 0;
						SetDataAxisY(ch[0].ChartAreas[0].AxisY2);
					}


					this.vm.ChartDrawRequest = false;
				}
				catch
				{ }
			}));





		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="position"></param>
		private void SetDataAxisX(Axis axis, double position)
		{
			// Shows a 9-unit window from the given start, with the axis running from that start up
			// to 10000 and a grid interval of 1.
			axis.ScaleView.Size = 9;
			axis.ScaleView.Position = position;
			axis.Minimum = position;
			axis.Maximum = 10000;
			axis.Interval = axis.ScaleView.Size / 9;
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="axis"></param>
		private void SetDataAxisY(Axis axis)
		{
			// Fits the view to the full Minimum..Maximum range in five intervals, so callers must
			// set Maximum and Minimum first.
			axis.ScaleView.Size = axis.Maximum - axis.Minimum;
			axis.ScaleView.Position = axis.Minimum;
			axis.Interval = axis.ScaleView.Size / 5;
		}

		/// <summary>
		/// FFTの更新
		/// </summary>
		private void UpdateFFTData()
		{
			//計測データが無い場合は処理しない
			if ((this.vm.MeasuringDataList == null) || !(this.vm.MeasuringDataList[0].Count >= this.fftdata))
				if (!vm.fftclear)
					return;
			

			//FFT波形を作成
			Series[] series = new Series[18];
			// The previous Y maximum is handed back to the view model, or 0 when no resonance
			// entries exist.
			double graphheightold = this.fft.ChartAreas[0].AxisY.Maximum;
			if (this.vm.Resonance.Count == 0)
			{
				graphheightold = 0;
			}
			
			// Fills up to 18 series; the first null entry ends the list when drawing.
			double[] graphLimit = this.vm.UpdateFFTData(series, graphheightold);

			//FFT描画
			if (this.vm.FFTModeVisibility != Visibility.Visible && !vm.fftclear)
				return;
			if (vm.fftclear)
				vm.fftclear = false;
			this.Dispatcher.BeginInvoke((Action)(() =>
			{
				try
				{
					//描画
					this.fft.Series.Clear();
					for (int c = 0; c < series.Length; c++)
					{
						if (series[c] == null)
							break;
						this.fft.Series.Add(series[c]);
					}
					// Truncates the X width to a multiple of 10 by integer division: 1234.7 gives
					// 1230, with interval 123.
					fft.ChartAreas[0].AxisX.ScaleView.Size = (int)graphLimit[1] / 10 * 10;
					fft.ChartAreas[0].AxisX.Interval = fft.ChartAreas[0].AxisX.ScaleView.Size / 10;

					fft.ChartAreas[0].AxisX.ScaleView.Position = 0;

					fft.ChartAreas[0].AxisX.IsLogarithmic = false;
					fft.ChartAreas[0].AxisY.TitleAlignment = StringAlignment.Center;
					fft.ChartAreas[0].AxisY.TextOrientation = TextOrientation.Horizontal;

					fft.ChartAreas[0].AxisY.ScaleView.Position = fft.ChartAreas[0].AxisY.Minimum;
					fft.ChartAreas[0].AxisY.Maximum = graphLimit[0];
					fft.ChartAreas[0].AxisY.Minimum = 0;
					fft.ChartAreas[0].AxisY.ScaleView.Size = Math.Abs(fft.ChartAreas[0].AxisY.Maximum - fft.ChartAreas[0].AxisY.Minimum);
					// Y interval is a fifth of the range floored to 4 decimals; a range of 0.00004
					// floors to 0, which is replaced by 1.
					fft.ChartAreas[0].AxisY.Interval = Math.Floor((fft.ChartAreas[0].AxisY.ScaleView.Size / 5) * 10000) / 10000;
					if (fft.ChartAreas[0].AxisY.Interval == 0)
						fft.ChartAreas[0].AxisY.Interval = 1;
				}
				catch
				{ }
			}));
		}

		/// <summary>
		/// Ociloscopeの更新
		/// </summary>
		private void UpdateOscData()
		{
			// Current oscilloscope width parsed from the selected Timeswitch string on every call.
			double time = double.Parse(vm.Timeswitch[vm.TimeIndex]);


			double oscpos = osc.ChartAreas[0].AxisX.ScaleView.Position;

			// A pending wheel position is applied only when measuring data exists, but is reset to
			// NaN either way so the wheel accepts new input.
			if (!double.IsNaN(vm.newPosition))
			{
				if (vm.MeasuringDataList != null)
				{
					oscpos = vm.newPosition;
				}
				vm.newPosition = double.NaN;
			}


			//計測中以外でのOSCの条件
			if ((!vm.OscPosDrawRequest) && (!this.vm.oscclear) && ((this.osc.ChartAreas[0].AxisX.ScaleView.Size == time)))
			{

				if (vm.OscPositioningDraw)
				{
					//上で２０ms周期の余裕をもたせてawaitするので、これが起動するまでに、メインスレッドがTimerEvent
					//で上書きするので、BeginInvokeの中でpositionを更新するようにして、コミットした
					this.Dispatcher.BeginInvoke((Action)(() =>
					{
						try
						{
							if (time != -1)
							{
								this.osc.ChartAreas[0].AxisX.ScaleView.Size = time;
							}

							if (!vm.IsMeasuring)
								this.osc.ChartAreas[0].AxisX.ScaleView.Position = vm.PositionLimit(oscpos);

							SetAxisXInterval();
						}
						catch { }
					}));
					return;
				}
				else
				{
					//ずらしても移動しない
					if (!vm.IsMeasuring)
					{
						// When not measuring, a pan only re-clamps the position without rebuilding
						// the trace.
						this.Dispatcher.BeginInvoke((Action)(() =>
						{
							try
							{
								this.osc.ChartAreas[0].AxisX.ScaleView.Position = vm.PositionLimit(oscpos);
							}
							catch { }
						}));
						return;
					}
					else
					{
						// While measuring, only paused data that is not flagged for update gets a
						// reposition; every other case falls through to a full rebuild.
						if(vm.MeasuringDataListPause != null)
                        {
							if(!vm.pauseupdate)
                            {
								this.Dispatcher.BeginInvoke((Action)(() =>
								{
									try
									{
										this.osc.ChartAreas[0].AxisX.ScaleView.Position = vm.PositionLimit(oscpos);
									}
									catch { }
								}));
								return;
							}
                        }
					}
				}
			}

			//Oscの波形を作成
			Series[] series = new Series[4];
			double[] graphLimit = null;
			try
			{
				// The view model fills four series and returns [0] strip scale, [1] X position,
				// [2] speed axis scale and [3] torque axis scale; a failure drops this pass.
				graphLimit = this.vm.UpdateOscData(series, oscpos);
			}
			catch
			{
				return;
			}
			//Ociloscopeに波形描画
			this.Dispatcher.BeginInvoke((Action)(() =>
			{
				try
				{
					//描画
					this.osc.Series.Clear();
					// Width is set before the position and the interval, since SetAxisXInterval
					// reads the new width.
					this.osc.ChartAreas[0].AxisX.ScaleView.Size = time;
					SetAxisXInterval();
					this.osc.ChartAreas[0].AxisX.ScaleView.Position = graphLimit[1];

					//Y軸左は回転数
					this.SetOscAxisY(this.osc.ChartAreas[0].AxisY, vm.MaxSpeed * graphLimit[2]);

					//Y軸右はトルク
					this.SetOscAxisY(this.osc.ChartAreas[0].AxisY2, vm.ChannelList[1].ActualMeasuringTarget.DisplayMaxValue * graphLimit[3]);

					//広い幅に変更したら波が存在せず、Y2だけになる現象が出てきた。
					//OSCが存在しないほど大きな幅で表示したときに出る現象だと判明。
					//この死角を潰すことにした。
					this.osc.ChartAreas[0].AxisY2.StripLines.Clear();
					StripLine strip = new StripLine();
					strip.BackColor = System.Drawing.Color.LightCyan;
					// Width is posarea * 2 * graphLimit[0] and the offset is minus half of it;
					// e.g. posarea 5 and scale 1 give width 10 and offset -5.
					strip.StripWidth = vm.posarea * 2 * graphLimit[0];
					strip.IntervalOffset = -strip.StripWidth/2;
					this.osc.ChartAreas[0].AxisY2.StripLines.Add(strip);




					this.vm.OscPosDrawRequest = false;

					for (int c = 0; c < series.Length; c++)
					{
						this.osc.Series.Add(series[c]);
					}
					
				}
				catch { }
			}));
		}


		private void SetAxisXInterval()
		{
			// Divides the width by slightly more than 8, by a margin that depends on the width's
			// size: a width of 10 gives 1.2499998 rather than 1.25.
			if (this.osc.ChartAreas[0].AxisX.ScaleView.Size >= 1)
			{
				this.osc.ChartAreas[0].AxisX.Interval = this.osc.ChartAreas[0].AxisX.ScaleView.Size / 8.000001;
			}
			else if (this.osc.ChartAreas[0].AxisX.ScaleView.Size >= 0.1)
			{
				this.osc.ChartAreas[0].AxisX.Interval = this.osc.ChartAreas[0].AxisX.ScaleView.Size / 8.001;
			}
			else
			{
				this.osc.ChartAreas[0].AxisX.Interval = this.osc.ChartAreas[0].AxisX.ScaleView.Size / 8.002;
			}
		}

		private void SetOscAxisY(Axis axis, double max)
		{
			axis.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
			axis.Maximum = max;
			// The axis is symmetric about zero: max 3000 gives -3000..3000, a 6000-unit view and
			// an interval of 750.
			axis.Minimum = -axis.Maximum;
			axis.ScaleView.Size = Math.Abs(axis.Maximum - axis.Minimum);
			axis.ScaleView.Position = axis.Minimum;
			axis.Interval = axis.ScaleView.Size / 8;
		}
	}
}
