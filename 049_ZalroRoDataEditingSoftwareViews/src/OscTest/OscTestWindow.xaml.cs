using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Threading;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ScaleItem = ZalroRo.DataEditingSoftware.Views.Oscilloscope.ScaleItem;
using ScaleSelector = ZalroRo.DataEditingSoftware.Views.Oscilloscope.ScaleSelector;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.Views.ValueConverters;
using Converters = ZalroRo.DataEditingSoftware.Views.ValueConverters;
using MeasurementTypes = ZalroRo.DataEditingSoftware.ViewModels.OscTest.MeasurementTypes;
using ZalroRo.Application.Data;
using ZalroRo.Service.Status;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Windows.View;
using ZalroRo.Application.Controls.ViewModel;
using System.Linq;
using Xml = ZalroRo.Application.Xml;
using System.Text;




namespace ZalroRo.DataEditingSoftware.Views.OscTest
{
    /// <summary>
    /// OscTestWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OscTestWindow : WindowBase, IOscTestWindow, IFileViewableWindow
    {
        /// <summary>スケール名称</summary>
        private List<ScaleItem> chScaleItems_ = new List<ScaleItem>();

        /// <summary>スケール名称</summary>
        private List<ScaleItem> chIOScaleItems_ = new List<ScaleItem>();

        /// <summary>不正な測定値を示す文字列</summary>
        private const string INVALID_DATA = "-";
        /// <summary>負荷率の値の書式</summary>
        private const string LOAD_FACTOR_VALUE_FORMAT = "0.0";
        /// <summary>デバイスステータスの形式</summary>
        private const string DEVICE_STATUS_FORMAT = "{0}:";
        /// <summary>イベント番号</summary>
        private const int LOG_EVENT_ID = 101020206;

        /// <summary>
        /// Starts at 5 and is overwritten near the end of Window_Loaded with GetOsctimernum from
        /// the view model's OscData condition, so anything reading it before the window has loaded
        /// sees the default.
        /// </summary>
        public int GetOsctimernum = 5;

        /// <summary>
        /// Allowed swing width for the resonance checks: a computed oscillation limit below it
        /// means no oscillation. Window_Loaded replaces the default with half of the parsed
        /// AllowWidthTextBlock text, so the text "20" gives 10, the same as this default.
        /// </summary>
        public double AllowWidth = 10;
        public double MaxTorque = 0;

        /// <summary>時間の軸部品</summary>

        private ScaleItem timeScaleItem_;

        /// <summary>ルーラ設定</summary>
        private Scale yRuleScale_ = new Scale();

        /// <summary>
        /// Rule scale for the IO panel. InitializeIOYRuleScale sets it to start at -15 with a span
        /// of 17, and InitializeGraphIOPanel then hands it to graphIOPanel.Initialize.
        /// </summary>
        private Scale IOyRuleScale_ = new Scale();
        /// <summary>スケール変更フラグ</summary>
        private bool canScroll_ = true;
        /// <summary>グラフ描画フラグ</summary>
        private bool canDraw_ = true;
        /// <summary>過剰スクロール連続操作フラグ</summary>
        private bool isOverScrolling_ = false;
        /// <summary>スクロールバー操作開始位置</summary>
        private double scrollStartPos_ = 0;

        /// <summary>凡例の辞書</summary>
        private Dictionary<int, GraphLegendViewModel> legendDic_ = new Dictionary<int, GraphLegendViewModel>();

        /// <summary>チャタ判定無効時間の計算用変数</summary>
        private int ignoreCount_ = 15;
        /// <summary>ビジー解除判定に使用するデータ数(データ間隔はデータ取得間隔を変更すれば倍数単位で調整可能)</summary>
        private int CompleteCheckTime_ = 10;
        /// <summary>自動調整のタイムアウト</summary>
        private int TimeOut_ = 5000;
        /// <summary>自動調整の完了を確認する最低チェック数</summary>
        private int CompleteCount_ = 5;

        /// <summary>負荷率計算用ダイアログのタイトル</summary>
        private static readonly string LOAD_FACTOR_DIALOGTITLE = Xml.LanguageXmlSettings.getValue("oscCalcLoadFactorTitle");


        /// <summary>注釈の凡例に表示する情報のリスト</summary>
        private List<BarLabelViewModel> barLabelVMs_;

        /// <summary>デバイスステータスの情報取得用</summary>
        private DeviceStatus deviceStatus_;
        /// <summary>デバイスステータスの更新タイマー</summary>
        private DispatcherTimer deviceStatusTimer_;

        /// <summary>
        /// USB open state seen on the previous DeviceStatusTimer_Tick. A stored false while the
        /// device is now open marks a closed-to-open change, which triggers a fresh read of setting
        /// units and operation parameters.
        /// </summary>
        private bool isPrevUsbOpen_ = false;

        /// <summary>
        /// Last time-scale start written by UpdateTimeScaleStart.
        /// ChangeTimeScaleForContinuousTrigger falls back to it when the old scroll range was zero,
        /// so the view resumes near where it was instead of jumping to the new range minimum.
        /// </summary>
        private double prevTimeScaleStart_ = 0;

        /// <summary>
        /// One MultiDeltaData per channel, all on a common X axis, so an index found on entry 0 is
        /// reused for every channel. It stays null until InitializeGraphArea runs inside
        /// Window_Loaded; ExistsMeasuringData and TimeScaleChanged test for that case.
        /// </summary>
        private MultiDeltaDataList measuringDataList_ = null;
        /// <summary>
        /// Eight MultiIOData entries, one per IO trace, built by CreateIOScrollGroupList. The
        /// resonance and frequency checks read entry torquech and skip any sample whose value there
        /// equals 1.
        /// </summary>
        private MultiIODataList measuringIODataList_ = null;
        /// <summary>
        /// Per-channel store of samples. Whenever its first entry holds points, Redraw rebuilds
        /// measuringDataList_ from it before drawing. The resonance checks append the current data
        /// to it just before they stop the test.
        /// </summary>
        private MultiDeltaDataList measuringDataListbackup_ = null;

        /// <summary>
        /// Channel index treated as torque by the load, resonance and power-line checks, and by the
        /// torque fields of each record that OscPosUpdateCursor appends.
        /// </summary>
        private const int torquech = 1;
        /// <summary>
        /// Retry counter for CheckfinishResonance. It is reset to 0 there whenever the view model's
        /// endfrequency is 0, and it rises once per repeated detection until it reaches 6.
        /// </summary>
        private int resonancestep = 0;

        /// <summary>
        /// Main waveform panel. InitializeGraphArea adds scroll groups so that panel index 0 holds
        /// ch2, 1 holds ch1, 2 holds ch3 and 3 holds ch4. It adds cursors so that 0 and 1 are
        /// cursors A and B, and 2 to 5 are the trigger threshold lines of channels 1 to 4.
        /// </summary>
        private GraphPanel graphPanel = new GraphPanel();

        /// <summary>波形のグラフ（設定変更後の再描画で使う）</summary>
        public GraphPanel GraphPanel
        {
            get { return this.graphPanel; }
        }
        /// <summary>
        /// Second panel for the eight IO traces. It is initialized with the same time Scale object
        /// as graphPanel, so both panels follow one horizontal range.
        /// </summary>
        private GraphPanel graphIOPanel = new GraphPanel();

        /// <summary>
        /// False until the first OscPosUpdateCursor call, which runs vm.SetAccDec once and then
        /// sets this flag. After that, CheckPowerLine still fills its min and max but returns true
        /// without comparing them against the motor current.
        /// </summary>
        private bool checkPowerLineEndflag = false;

        /// <summary>
        /// The channel scroll bars are created in code rather than XAML. PlaceGraphControls hooks
        /// their handlers and puts them into their host elements, and Window_Loaded pairs each one
        /// with a Scale in chScaleItems_.
        /// </summary>
        private ScrollBar ch1ScrollBar = new ScrollBar();
        private ScrollBar ch2ScrollBar = new ScrollBar();
        private ScrollBar ch3ScrollBar = new ScrollBar();
        private ScrollBar ch4ScrollBar = new ScrollBar();

        /// <summary>
        /// Horizontal bar whose value is the start of the visible time range. InitializeTimeScale
        /// pairs it with the time Scale.
        /// </summary>
        private ScrollBar timeScrollBar = new ScrollBar();


        /// <summary>
        /// Null until OnInitialized runs InitializeGraphPanel, which creates the time ScaleItem
        /// through InitializeTimeScale.
        /// </summary>
        public ScaleItem TimeScale
        {
            get
            {
                return this.timeScaleItem_;
            }
        }

        /// <summary>
        /// While this is false, both scroll-bar ValueChanged handlers return at once. UpdateScale,
        /// ChangeTimeScale and ChangeTimeScaleForContinuousTrigger clear it while they rewrite bar
        /// ranges, so their own Value changes are not taken as user scrolling.
        /// </summary>
        public bool CanScroll
        {
            get
            {
                return this.canScroll_;
            }
            set
            {
                this.canScroll_ = value;
            }
        }

        public Dictionary<int, GraphLegendViewModel> LegendDic
        {
            get
            {
                return this.legendDic_;
            }
        }

        public MultiDeltaDataList MeasuringDataList
        {
            get
            {
                return this.measuringDataList_;
            }
        }

        public MultiIODataList MeasuringIODataList
        {
            get
            {
                return this.measuringIODataList_;
            }
        }

        /// <summary>
        /// Redraw and the resonance stop paths read the backup through this property.
        /// </summary>
        public MultiDeltaDataList MeasuringDataListbackup
        {
            get
            {
                return this.measuringDataListbackup_;
            }
        }




        /// <summary>
        /// チャタ判定無効時間の計算用変数 取得用
        /// </summary>
        public int ignoreCount
        {
            get
            {
                return ignoreCount_;
            }
            set
            {
                ignoreCount_ = value;
            }
        }

        /// <summary>
        /// ビジー解除判定に使用するデータ数 取得用
        /// </summary>
        public int CompleteCheckTime
        {
            get
            {
                return CompleteCheckTime_;
            }
            set
            {
                CompleteCheckTime_ = value;
            }
        }
        /// <summary>
        /// 自動調整のタイムアウト 取得用
        /// </summary>
        public int TimeOut
        {
            get
            {
                return TimeOut_;
            }
            set
            {
                TimeOut_ = value;
            }
        }
        /// <summary>
        /// 自動調整の完了を確認する最低チェック数 取得用
        /// </summary>
        public int CompleteCount
        {
            get
            {
                return CompleteCount_;
            }
            set
            {
                CompleteCount_ = value;
            }
        }
        public OscTestWindow()
        {
            cm_.SetFunction(ResourceUtility.Function.AutoFunction);
            cm_.SetFileTypeGUI(ResourceUtility.FileType.GUI_OscPosTest);
            cm_.SetFileTypeVIS(ResourceUtility.FileType.VIS_OscPosTest);
            this.InitializeComponent();
            // Tuning values come from the ObdeLorData singleton. When Instance is null the window
            // keeps the field defaults for the check time, timeout and completion count.
            ObdeLorData obdeLorData = ObdeLorData.Instance;

            if (obdeLorData != null)
            {
                // A HideAndClose value above 3 starts the window minimized and hidden.
                // Window_Loaded repeats the same check, and OscWindow_Activated brings the window
                // back to Normal state once it is activated.
                if (obdeLorData.HideAndClose > 3)
                {
                    this.WindowState = System.Windows.WindowState.Minimized;
                    this.Hide();
                }

                // int.Parse throws on text that is not an integer, and nothing here catches it, so
                // all three strings must hold whole numbers. They replace the field defaults of
                // 10, 5000 and 5. Window_Loaded later divides CompleteCheckTime by the data
                // resolution.
                this.CompleteCheckTime = int.Parse(obdeLorData.CompleteCheckTimeText);
                this.TimeOut = int.Parse(obdeLorData.TimeOutText);
                this.CompleteCount = int.Parse(obdeLorData.CompleteCountText);
            }
        }


        /// <summary>
        /// True only when DataContext is an OscTestViewModel whose IsFileOpen is set; a null
        /// DataContext or one of another type gives false.
        /// </summary>
        public Boolean IsFileViewer
        {
            get
            {
                OscTestViewModel vm = this.DataContext as OscTestViewModel;
                return (vm != null && vm.IsFileOpen);
            }
        }

        /// <summary>
        /// 初期化処理(ロード前に実行される処理を定義)
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            // InitializeGraphPanel must run before InitializeGraphIOPanel, because it creates
            // timeScaleItem_, and the IO panel is initialized with that item's Scale.
            base.OnInitialized(e);

            this.PlaceGraphControls();
            this.InitializeGraphPanel();
            this.InitializeGraphIOPanel();
        }

        /// <summary>
        /// コードで作ったグラフとスクロールバーを画面の枠に置き、スクロールバーの操作をハンドラにつなぐ
        /// </summary>
        private void PlaceGraphControls()
        {
            // Each of the four channel bars gets the over-scroll guard. Scroll watches thumb
            // tracking, and the Thumb drag events, raised by the thumb inside the bar and routed
            // up to it, mark where a drag starts and ends.
            foreach (ScrollBar scrollBar in new[] { this.ch1ScrollBar, this.ch2ScrollBar, this.ch3ScrollBar, this.ch4ScrollBar })
            {
                scrollBar.ValueChanged += this.ChannelScrollBar_ValueChanged;
                scrollBar.Scroll += this.ChannelScrollBar_Scroll;
                scrollBar.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(this.ChannelScrollBar_DragStarted));
                scrollBar.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(this.ChannelScrollBar_DragCompleted));
            }
            // The time bar gets only ValueChanged, with no over-scroll guard and no drag tracking.
            this.timeScrollBar.Orientation = Orientation.Horizontal;
            this.timeScrollBar.ValueChanged += this.TimeScrollBar_ValueChanged;

            // The host elements are declared in XAML; the controls built in code appear on screen
            // only once they are assigned as host content here.
            this.ch1ScrollBarHost.Content = this.ch1ScrollBar;
            this.ch2ScrollBarHost.Content = this.ch2ScrollBar;
            this.ch3ScrollBarHost.Content = this.ch3ScrollBar;
            this.ch4ScrollBarHost.Content = this.ch4ScrollBar;
            this.timeScrollBarHost.Content = this.timeScrollBar;
            this.graphPanelHost.Content = this.graphPanel;
            this.graphIOPanelHost.Content = this.graphIOPanel;
        }

        /// <summary>
        /// 終了処理(終了時に実行される処理を定義)
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Close前の退避用、何らかのエラーで取得できなくてもNullなので、それ以外の処理は続行する。
            OscTestViewModel dataContext = this.DataContext as OscTestViewModel;

            // Stopping the timer ends the 500 ms device-status polling, and unloading releases
            // both panels. Any exception from this block is swallowed, so the DataContext handling
            // below still runs.
            try
            {
                if (this.deviceStatusTimer_ != null)
                {
                    this.deviceStatusTimer_.Stop();
                }
                if (this.graphPanel != null)
                {
                    this.graphPanel.UnloadPanel();
                }
                if (this.graphIOPanel != null)
                {
                    this.graphIOPanel.UnloadPanel();
                }
            }
            catch
            {
            }


            // Without an OscTestViewModel in DataContext the static DestroyInstance is called.
            // Otherwise RemoveEventGraphSetting detaches the graph-setting handlers from
            // dataContext.GraphSetting.
            if (dataContext == null)
            {
                OscTestViewModel.DestroyInstance();
            }
            else
            {
                this.RemoveEventGraphSetting(dataContext.GraphSetting);
            }
        }

        /// <summary>Loadedイベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (obdeLorData != null)
            {
                if (obdeLorData.HideAndClose > 3)
                {
                    this.WindowState = System.Windows.WindowState.Minimized;
                    this.Hide();
                }

                // double.Parse throws on non-numeric text. The result is halved, so the text "20"
                // sets AllowWidth to 10.
                AllowWidth = double.Parse(obdeLorData.AllowWidthTextBlock) / 2;
            }

            this.canDraw_ = false; // スケール設定に時間がかかるため描画セッションをオフ

            // DataContextセット前にDataContextを前提とする前処理を行う
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            // From here on DataContext is assumed to be an OscTestViewModel; a null or other
            // DataContext makes vm null and this line throws.
            GraphViewModel graphVM = vm.GraphVM;
            GraphSettingViewModel gsVM = graphVM.SettingVM;
            CursorViewModel cursorVM = vm.CursorVM;
            // dataResolution is copied from the measurement settings and drives the next two
            // derived values.
            vm.dataResolution = vm.Measurement.DataResolution.Value;
            // Converts CompleteCheckTime into a sample count, truncating toward zero: 10 with a
            // resolution of 0.5 gives 20, with 2 gives 5, and with 3 gives 3.
            CompleteCheckTime = (int)(CompleteCheckTime / vm.dataResolution);
            // Frequency step per FFT bin, used by the resonance checks: a resolution of 1 gives
            // 3.90625, and 0.5 gives 7.8125.
            vm.FrequencyRes = 0.00390625 / vm.dataResolution * 1000;

            // Hooks the draw-order, trigger-color, line-color and cursor-color handlers; OnClosed
            // removes them again.
            this.AddEventGraphSetting(gsVM);

            // List position i is channel i, and each channel scroll bar gets a fresh Scale. These
            // entries must exist before InitializeGraphArea, whose loops run over
            // chScaleItems_.Count.
            this.chScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale()));
            this.chScaleItems_.Add(new ScaleItem(this.ch2ScrollBar, new Scale()));
            this.chScaleItems_.Add(new ScaleItem(this.ch3ScrollBar, new Scale()));
            this.chScaleItems_.Add(new ScaleItem(this.ch4ScrollBar, new Scale()));

            // Eight entries, and the count sets how many IO traces CreateIOScrollGroupList builds.
            // Each entry carries its own Scale, while all of them reference ch1ScrollBar.
            this.chIOScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale())); 
            this.chIOScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale()));

            // InitializeGraphArea must come first. It builds the data lists, the scroll groups and
            // the trigger threshold cursors that MatchChannnelScaleToMeasuringTarget and
            // UpdateTriggerThresholdLine reach at cursor index channel + 2.
            this.InitializeGraphArea();
            this.InitializeGraphIOArea();

            this.MatchChannnelScaleToMeasuringTarget();

            this.UpdateTriggerThresholdLine();


            // グラフ描画(初期)
            try
            {
                this.DrawInitGraph();
            }
            catch (OutOfMemoryException ex)
            {
                // An OutOfMemoryException while drawing is logged and reported through the status
                // text, with the step set to Interrupt, and then the window closes. The rest of
                // loading, including turning canDraw_ back on, is skipped.
                Logger.ErrorException(LOG_EVENT_ID, ex);

                if (obdeLorData != null)
                {
                    obdeLorData.StatusTextBlock = Xml.LanguageXmlSettings.getValue("commonOutOfMemoryExceptionMessage");
                    obdeLorData.NiEATstep = ObdeLorData.step.Interrupt;

                }
                this.Close();
                return;
            }

            // ChangeTimeScale reads measuringDataList_[0].EndX, which DrawInitGraph has just
            // filled from the queue, so this order has to stay.
            this.UpdateDrawOrder(gsVM.DrawingOrderList);
            this.ChangeTimeScale(graphVM.TimeScale.Value);

            // ファイルオープン時はカーソル、スクロールの位置を反映
            if (!vm.IsFileOpen)
            {
                // A live session builds the status bars and starts the 500 ms polling timer. An
                // opened file instead restores the saved cursor selection and scroll positions.
                this.InitializeDeviceStatusLabel();
                this.InitializeDeviceStatusTimer();

            }
            else
            {
                this.UpdateCursorInit(cursorVM);
                this.UpdateScrollInit(graphVM);
            }
            
            GetOsctimernum = vm.OscData.Condition.GetOsctimernum;
            // Drawing is turned back on only after all scale and cursor setup is done, and one
            // Redraw then shows the result.
            this.canDraw_ = true;
            this.Redraw();

            // Scroll values go to the view model in the order ch1, ch2, ch3, ch4, time. This is
            // the same order that SaveButton_Click sends and UpdateScrollInit reads back.
            double[] sdouble = new double[5] { ch1ScrollBar.Value, ch2ScrollBar.Value, ch3ScrollBar.Value, ch4ScrollBar.Value, timeScrollBar.Value };
            vm.SetScrolldata(sdouble);

            // 測定途中に画面遷移して戻ってきた場合に測定中の表示になるように
            if (obdeLorData != null && 
                obdeLorData.NiEATstep != ObdeLorData.step.Stopping)
            {
                // Any step other than Stopping is taken as a measurement still running, so the
                // view model switches to its measuring display.
                vm.SwitchMeasuringStatus();
            }
        }

        public void CurrentPulse()
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            // Passes straight through to the view model's CurrentPulse.
            vm.CurrentPulse();
        }


        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // 保存コマンドにスクロールバーの位置（CH1～CH4、時間軸の順）を渡す
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            // The null-conditional call does nothing when DataContext is not an OscTestViewModel.
            // The array order matches the one Window_Loaded gives SetScrolldata.
            vm?.SaveCommand.Execute(new[] { ch1ScrollBar.Value, ch2ScrollBar.Value, ch3ScrollBar.Value, ch4ScrollBar.Value, timeScrollBar.Value });
        }

        /// <summary>Activatedイベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void OscWindow_Activated(object sender, EventArgs e)
        {
            // Undoes the minimize applied when HideAndClose is above 3, once the window is
            // activated.
            if (this.WindowState == System.Windows.WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        /// <summary>過剰スクロール判定を行うスクロールバーのValueChangedイベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void ChannelScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Three guards: scrolling disabled during a scale rebuild, no panel, or an over-scroll
            // snap in progress during a thumb drag.
            if (!this.canScroll_) return;
            if (this.graphPanel == null) return;

            if (this.isOverScrolling_) return;

            var scrollBar = (ScrollBar)sender;
            // Finds the ScaleItem by scroll-bar reference; a bar that is not in chScaleItems_ is
            // ignored.
            var scaleItem = this.chScaleItems_.Find(c => c.ScrollBar == scrollBar);
            if (scaleItem == null) return;
            // The scale moves according to the bar, and Redraw then repaints unless a running
            // measurement blocks it.
            scaleItem.Scale.ScrollBySmallChange(scrollBar);

            // グラフ再描画
            this.Redraw();
        }

        /// <summary>ドラグによる移動時にイベントハンドラ過剰スクロールを制御するスクロールバーのScollイベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void ChannelScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Only thumb dragging is checked; arrow and track clicks go straight to ValueChanged.
            if (e.ScrollEventType != ScrollEventType.ThumbTrack) return;
            var scrollBar = (ScrollBar)sender;


            double ev_value = e.NewValue;
            // Midpoint of the bar range, which a single drag may not carry the thumb across.
            double scrollBar_value = (scrollBar.Maximum + scrollBar.Minimum) / 2;

            // If the drag crossed the midpoint in either direction since DragStarted, the bar
            // snaps to the midpoint and the flag is set. Example: with a range of 0 to 20 and a
            // drag from 14 to 8, 8 < 10 < 14, so Value becomes 10. Value is assigned before the
            // flag is raised, so the snap itself still reaches ChannelScrollBar_ValueChanged.
            // While the flag stays set, that handler ignores changes.
            if (ev_value < scrollBar_value && scrollBar_value < this.scrollStartPos_ ||
                this.scrollStartPos_ < scrollBar_value && scrollBar_value < ev_value)
            {
                scrollBar.Value = scrollBar_value;
                this.isOverScrolling_ = true;
            }
            else
            {
                // A track move that does not cross the midpoint clears the flag, so scrolling
                // resumes within the same drag.
                this.isOverScrolling_ = false;
            }
        }

        /// <summary>過剰スクロール判定用のスクロールバーのDragStartedイベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void ChannelScrollBar_DragStarted(object sender, DragStartedEventArgs e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            // Records where the drag began; ChannelScrollBar_Scroll compares each track move
            // against it.
            this.scrollStartPos_ = scrollBar.Value;
        }

        /// <summary>過剰スクロール判定用のスクロールバーのDragCompletedイベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void ChannelScrollBar_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Ends any snap so the next value change is handled normally.
            this.isOverScrolling_ = false;
        }

        /// <summary>過剰操作判定しないスクロールバーValueChangeedイベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void TimeScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // No over-scroll guard here. The bar value becomes the time scale start and is also
            // kept in prevTimeScaleStart_ by UpdateTimeScaleStart.
            if (!this.canScroll_) return;
            var scrollBar = (ScrollBar)sender;
            if (this.graphPanel != null)
            {
                this.UpdateTimeScaleStart(scrollBar.Value);
                // グラフ再描画
                this.Redraw();
            }
        }

        /// <summary>チャンネルスケールの変更イベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void ChannelScaleChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns before Window_Loaded has filled chScaleItems_, and on selection changes that
            // add no item.
            if (this.chScaleItems_.Count <= 0) return;

            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            var comboBox = (ScaleSelector)sender;
            var channel = comboBox.DataContext as ChannelSettingViewModel;
            if (!channel.UsesScale)
            {
                // スケールを使用しない測定項目の場合は、
                // 選択変更されたスケールが無視される。
                return;
            }

            // -1 tells UpdateScale to take half of the scale's MaxSpan as the display maximum
            // instead of a target value.
            this.UpdateScale(channel.Id, -1);
            // グラフ再描画
            this.Redraw();
            return;
        }

        /// <summary>チャンネルオフセットの変更イベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void ChannelOffsetChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirror of ChannelScaleChanged for channels that do not use a scale; those channels
            // are placed by UpdateOffset instead.
            if (this.chScaleItems_.Count <= 0) return;

            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            var comboBox = (ScaleSelector)sender;
            var channel = comboBox.DataContext as ChannelSettingViewModel;
            if (channel.UsesScale)
            {
                // スケールの指定ができる測定項目の場合は、
                // 選択変更されたスケールが無視される。
                return;
            }

            this.UpdateOffset(channel.Id);
            // グラフ再描画
            this.Redraw();
            return;
        }

        /// <summary>時間スケールの変更イベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void TimeScaleChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picks the time-range rule. During a continuous-trigger measurement the range comes
            // from the delay plus the measurement time; otherwise it comes from the last data
            // point.
            var comboBox = (ComboBox)sender;
            var item = comboBox.SelectedItem as ScaleViewItem;

            if (this.measuringDataList_ == null) return;     // ない時がある・・？
            if (item == null) return;   // ない時がある・・? 初期化し忘れ

            double timeScale = item.Value;
            if (this.IsDuringContinuousTrigger())
            {
                this.ChangeTimeScaleForContinuousTrigger(timeScale);
            }
            else
            {
                this.ChangeTimeScale(timeScale);
            }
            this.Redraw();
        }

        /// <summary>計測マウス左ボタンクリックイベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void Graph_MouseLeftButtonDown(object sender, GraphEventArgs e)
        {
            if (this.IsMeasureing()) return;        // 計測中にカーソルを移動しないようにするため

            if (!this.ExistsMeasuringData()) return;  // もともと計測データがない場合は、そもそもカーソルが残っていないから処理を抜けてよい

            var cursorVM = (this.DataContext as OscTestViewModel).CursorVM;
            var cursors = cursorVM.CursorList;
            var cursorIndex = cursorVM.SelectedCursorIndex;    // 移動する側が指定されていない場合は、抜ける
            if (cursorIndex < 0) return;


            // カーソルが配置されているポイントを取得する。
            var cursorPos = this.graphPanel.GetCursor(cursorIndex);

            // Converts the click's device location into graph coordinates through the cursor's
            // scroll group.
            var cursorLocation = cursorPos.GraphPoint(e.DeviceLocation);

            // クリックしたマウスの位置からもっとも近いデータの位置を割り出し
            // 選択しているカーソルの位置をそこへ移動する。
            //MultiDeltaDatasは各チャンネルのデータが共通のx軸に紐付いて持っている。どれでもIndexが一緒になるので、ここでは計算対象のchを固定
            var data = this.measuringDataList_[0];
            var index = data.GetIndexFromX(cursorLocation.X);

            // Unsynchronized, only the selected cursor jumps to the time of the nearest sample.
            // Synchronized, the selected cursor goes to that sample and the other cursor keeps its
            // sample distance from it.
            if (!cursorVM.IsSynchronized)
            {
                cursors[cursorIndex].Time.Value = data[index].X;
            }
            else
            {
                // 同期モードのときは、カーソルAとBをマウスから近い方に動かす。
                var isCursorA = (cursorIndex == 0);
                this.SyncMoveCursor(isCursorA, index);
            }
            // Recomputes cursor values, the A-B difference and the min/max between them, then
            // draws.
            this.UpdateCursor();
        }

        /// <summary>グラフの色の変更された際のイベントハンドラ</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChannelLineColorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as GraphSettingChannelViewItem;
            // Ignored while drawing is off during loading, which covers color changes pushed while
            // the window is still being set up.
            if (vm == null || !this.canDraw_ || this.graphPanel == null) return;

            if (e.PropertyName == ViewModel.GetName<LineColorViewItem>(() => vm.LineColor))
            {
                OscTestViewModel oscVM = this.DataContext as OscTestViewModel;

                GraphSettingViewModel settingVM = oscVM.GraphSetting;
                // Position in LineColorChannelList is taken as the channel index.
                int chIndex = settingVM.LineColorChannelList.FindIndex(i => i == vm);
                oscVM.ChannelList[chIndex].LineColor = vm.LineColor.Color;

                int exIndex = OscTestWindow.ConvertToGraphExplanationIndex(chIndex);
                // The graph index swaps channels 0 and 1 to match the order the scroll groups were
                // added. The new color goes to that group's first DataGraph and to the channel
                // scale's text.
                int grIndex = OscTestWindow.ConvertToGraphIndex(chIndex);

                Color gLineColor = OscTestWindow.ConvertToColor(vm.LineColor.Color);
                this.graphPanel[grIndex][0].Attribute.Color = gLineColor;
                this.chScaleItems_[chIndex].Scale.StringColor = gLineColor;
                this.Redraw();
            }
        }

        /// <summary>カーソルの色の変更された際のイベントハンドラ</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CursorLineColorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as GraphSettingCursorViewItem;
            if (vm == null || !this.canDraw_ || this.graphPanel == null) return;

            if (e.PropertyName != ViewModel.GetName<LineColorViewItem>(() => vm.LineColor))
                return;

            OscTestViewModel oscVM = this.DataContext as OscTestViewModel;
            GraphSettingViewModel settingVM = oscVM.GraphSetting;
            // Position in LineColorCursorList is used directly as the graph cursor index, which
            // matches InitializeCursor adding A first and then B.
            int index = settingVM.LineColorCursorList.FindIndex(i => i == vm);

            GraphCursor gc = this.graphPanel.GetCursor(index);
            Color gLineColor = OscTestWindow.ConvertToColor(vm.LineColor.Color);
            gc.Symbol.Attribute.Color = gLineColor;
            this.Redraw();
        }

        /// <summary>グラフの表示に影響する設定項目が変更された際のイベントハンドラ</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GraphSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as GraphSettingViewModel;
            if (vm == null || this.graphPanel == null) return;

            string pName = e.PropertyName;
            // Only the draw order and the trigger threshold color are acted on; other property
            // names are ignored.
            if (pName == ViewModel.GetName<ObservableCollection<OrderViewItem>>(() => vm.DrawingOrderList))
            {
                this.UpdateDrawOrder(vm.DrawingOrderList);
            }
            else if (pName == ViewModel.GetName<LineColorViewItem>(() => vm.TriggerThresholdColor))
            {
                this.UpdateTriggerThresholdColor(vm.TriggerThresholdColor);
            }
        }

        /// <summary>カーソルの選択状態が変更された際のイベントハンドラ</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CursorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var cursor = sender as CursorViewItemList;

            if (e.PropertyName == ViewModel.GetName<bool>(() => cursor.IsSelected))
            {
                // A change to IsSelected on any cursor reruns the full cursor update, including
                // difference and min/max.
                this.UpdateCursor();

            }
        }

        /// <summary>スクローラを左に１つ動かす</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void CursorLeftMoveButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps the cursor by one sample index; MoveCursor moves it and UpdateCursor
            // recomputes the values.
            if (!this.ExistsMeasuringData()) return;     // データがなければ処理できないので
            this.MoveCursor(-1);
            this.UpdateCursor();
        }

        /// <summary>スクローラを右に１つ動かす</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void CursorRightMoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ExistsMeasuringData()) return;     // データがなければ処理できないので
            this.MoveCursor(1);
            this.UpdateCursor();
        }

        /// <summary>ハードコピー保存ボタンクリック処理</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies the graph as currently rendered.
            this.graphPanel.HardCopy();
        }

        /// <summary>印刷ボタンクリック処理</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            // The data set is built first, from the current cursor and channel values, before the
            // panel switches rendering mode.
            var oscDataSet = this.MakeOscilloDataSet();

            // GLで描画されたグラフのままではprint出せないため、まず再描画(グラフ描画完了確認もあり)
            this.Redraw();

            // コピーをとる
            this.graphPanel.IsOpenGL = false;


            // Each channel list is flagged for printing here. ExecutePrint clears the flag and
            // turns OpenGL back on after printing, so these two methods must stay paired.
            for (int i = 0; i < measuringDataList_.Count; i++)
            {
                //プリントアウトの為に元値に戻す
                measuringDataList_[i].IsPointInfancide = true;
            }

            this.Draw();

            this.ExecutePrint(oscDataSet);

        }

        /// <summary>負荷率計算ボタンクリックイベントハンドラ</summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントクラス</param>
        private void LoadFactorButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as OscTestViewModel;
            var channel = vm.ChannelList;

            // Finds the first channel that is valid and whose target can give a load factor, or -1
            // when there is none.
            var chIndex = channel.FindIndex(c => c.IsValid && c.ActualMeasuringTarget.CanCalculateLoadFactor);     // トルク項目があるチャンネルを調べる

            // トルク以外の項目を調べる
            if (this.measuringDataList_[0].Count <= 0 || chIndex < 0)
            {
                MessageBox.Show(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscTorqueNotFoundError"), LOAD_FACTOR_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            int cursorAIndex = -1;
            int cursorBIndex = -1;
            // Both cursors must be valid; GetCursorPositions leaves -1 for an invalid one.
            this.GetCursorPositions(chIndex, out cursorAIndex, out cursorBIndex);
            if (cursorAIndex < 0 || cursorBIndex < 0)
            {
                MessageBox.Show(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscCursorError"), LOAD_FACTOR_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The view model computes the load factor from the resolution and the two cursor
            // indices. It is shown with one decimal, so 87.46 appears as 87.5.
            double dataDefI = vm.Measurement.DataResolution.Value;
            double loadFactor = vm.CalculateLoadFactor(chIndex, dataDefI, cursorAIndex, cursorBIndex);

            MessageBox.Show(
                string.Format(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscLoadFactorCalculationResult"), loadFactor.ToString(LOAD_FACTOR_VALUE_FORMAT)),
                LOAD_FACTOR_DIALOGTITLE,
                MessageBoxButton.OK,
                MessageBoxImage.Asterisk);
        }

        private void LogBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>グラフの描画</summary>
        public void Draw()
        {
            // Does nothing while canDraw_ is false, which Window_Loaded holds during setup.
            if (!this.canDraw_ || this.graphPanel == null) return;

            this.graphPanel.Draw();
        }

        /// <summary>注釈部分のインデックス番号をグラフと合わせるための関数</summary>
        /// <param name="chIndex">注釈側のチャンネルを指す番号</param>
        /// <returns>グラフ側のチャンネルを指す番号</returns>
        public static int ConvertToGraphExplanationIndex(int chIndex)
        {
            // Legend order differs from channel order in the middle: 1 gives 2 and 2 gives 1,
            // while 0, 3 and any other value pass through unchanged.
            switch (chIndex)
            {
                case 1:
                    return 2;
                case 2:
                    return 1;
                default:
                    return chIndex;
            }
        }

        /// <summary>グラフのインデックス番号を注釈部分のチャンネル番号と入れ替えるための関数</summary>
        /// <param name="chIndex">注釈側のチャンネルを指す番号</param>
        /// <returns>グラフ側のチャンネルを指す番号</returns>
        public static int ConvertToGraphIndex(int chIndex)
        {
            // Swaps 0 and 1 because InitializeGraphArea adds the ch2 group to the panel before
            // ch1; 2, 3 and any other value pass through.
            switch (chIndex)
            {
                case 0:
                    return 1;
                case 1:
                    return 0;
                default:
                    return chIndex;
            }
        }

        /// <summary>トリガしきい値線のインデックス番号をチャンネルのインデックス番号と合わせるための関数</summary>
        /// <param name="chIndex">ch番号</param>
        /// <returns>トリガしきい値線を管理するグラフのインデックス番号</returns>
        public static int ConvertToTriggerThresholdLineIndex(int chIndex)
        {
            // Cursors 0 and 1 are A and B, so channel i's threshold line is cursor i + 2: channel
            // 0 gives 2 and channel 3 gives 5.
            return chIndex + 2;
        }

        /// <summary>スケール名称を更新</summary>
        /// <param name="chIndex">スケール名称を更新するチャンネル番号</param>
        public void UpdateScaleName(int chIndex)
        {
            // The label combines channel number and unit, as built by CreateChannelScaleName.
            this.chScaleItems_[chIndex].Scale.Label = this.CreateChannelScaleName(chIndex);

        }

        /// <summary>凡例の表示内容を更新</summary>
        /// <param name="chIndex">チャンネルの番号</param>
        public void UpdateGraphExplanation(int chIndex)
        {
            OscTestViewModel oscVM = this.DataContext as OscTestViewModel;
            ChannelSettingViewModel channel = oscVM.ChannelList[chIndex];

            // Legends are indexed in the swapped legend order, not by the channel index.
            int glId = OscTestWindow.ConvertToGraphExplanationIndex(chIndex);
            GraphLegendViewModel legend = oscVM.Legends[glId];

            OscTestWindow.UpdateGraphExplanation(legend, channel);
        }

        public static void UpdateGraphExplanation(GraphLegendViewModel legend, ChannelSettingViewModel channel)
        {
            // Name and supplement are both recomputed from the channel's current measuring target.
            var mt = channel.ActualMeasuringTarget;
            legend.Name = OscTestWindow.ConvertToGraphExplanation(channel);
            legend.Supplement = OscTestWindow.ConvertToGraphExplanationSupplement(mt);
        }

        /// <summary>初期状態のグラフを描画する。</summary>
        public void DrawInitGraph()
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            GraphDataQueue dataQueue = vm.GraphDataQueue;
            // With no queue or an empty one, nothing happens and the graph keeps its initial
            // scales.
            if (dataQueue == null || dataQueue.DataCount == 0) return;

            var graphVM = vm.GraphVM;
            //表示幕の長さ設定と現在の開始時点を設定
            this.timeScaleItem_.Scale.Start = -graphVM.TimeScale.Value;
            this.timeScaleItem_.ScrollBar.Value = timeScaleItem_.ScrollBar.Maximum;

            //MultiDeltaDataListにデータを加え、x軸を時間軸としてグラフを描画する。
            this.measuringDataList_.Clean();
            // Sample spacing in seconds from a resolution in ms, so 0.5 gives 0.0005. This
            // replaces the 0.002 default set in InitializeGraphArea.
            this.measuringDataList_.DeltaX = vm.Measurement.DataResolution.Value / 1000;       // 単位を[ms]から[s]に変更しプロット間隔とする。
            // The list-level LastXisZero is turned off here, and OffsetX takes the view model's
            // start time before the queue is drained.
            this.measuringDataList_.LastXisZero = false;
            this.measuringDataList_.OffsetX = graphVM.StartTime;


            // pointは‘検出日時からの経過秒’
            this.DrawGraph(dataQueue);
        }

        /// <summary>グラフを更新する。</summary>
        /// <param name="graphDataQueue">グラフ用データ</param>
        public void UpdateGraph(GraphDataQueue graphDataQueue)
        {
            // A null or empty queue leaves the current data untouched.
            if (graphDataQueue == null || graphDataQueue.DataCount == 0) return;
            this.DrawGraph(graphDataQueue);
        }

        /// <summary>カーソルの更新処理</summary>
        public void UpdateCursor()
        {
            // Requires cursor A to exist in the panel and channel 0 to hold data.
            if (this.graphPanel.GetCursor(0) == null) return;
            if (!this.ExistsMeasuringData()) return;     // 計測データがないときはカーソルを更新しない

            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            CursorViewModel cursorVM = vm.CursorVM;
            List<CursorViewItemList> cursors = vm.CursorVM.CursorList;

            // カーソルA,Bの更新
            var curA = cursors[0];
            var curB = cursors[1];
            double crValA = curA.Time.Value;
            int indexA = this.measuringDataList_[0].GetIndexFromX(crValA);     // 選択するチャンネルには依存しない。
            curA.Index = indexA;                                                    // ちょっと強引
            // A is updated before B, and the difference only after both; the min/max scan uses the
            // same two indices.
            this.UpdateCursor(curA, indexA);
            double crValB = curB.Time.Value;
            int indexB = this.measuringDataList_[0].GetIndexFromX(crValB);     // 選択するチャンネルには依存しない。
            curB.Index = indexB;                                                    // ちょっと強引
            this.UpdateCursor(curB, indexB);

            // カーソルABの差分の更新
            this.UpdateCursorDiff(curB, curA);            // MEMO:Aが先に更新されていないと、BがAに追従してしまう。BはAを基準にするため。

            // カーソル間の最大値、最小値を計算
            this.UpdateCursorMinMax(indexA, indexB);

            this.Draw();
        }
        /// <summary>
        /// Works from sample indices supplied by the caller instead of cursor times. It also
        /// records the chattering count and appends a result row to the singleton's PosDataList.
        /// </summary>
        public void OscPosUpdateCursor(int cursorAIndex, int cursorBIndex, int chatcount, int gainlv)
        {
            if (this.graphPanel.GetCursor(0) == null) return;
            if (!this.ExistsMeasuringData()) return;     // 計測データがないときはカーソルを更新しない

            ObdeLorData obdeLorData = ObdeLorData.Instance;
            // The chattering count is written to the singleton without a null check, so Instance
            // must exist when this runs.
            obdeLorData.DeviationChatteringTextBlock = chatcount.ToString();

            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            CursorViewModel cursorVM = vm.CursorVM;

            List<CursorViewItemList> cursors = vm.CursorVM.CursorList;

            // カーソルA,Bの更新
            var curA = cursors[0];
            var curB = cursors[1];

            // Both cursors are forced valid because their positions come directly from the caller.
            curA.IsValid = true;
            curB.IsValid = true;

            // SetAccDec runs only on the first call; the same flag also makes later CheckPowerLine
            // calls skip their current check.
            if (!this.checkPowerLineEndflag)
            {
                vm.SetAccDec();
                this.checkPowerLineEndflag = true;
            }
            curA.Index = cursorAIndex;
            this.UpdateCursor(curA, cursorAIndex);

            curB.Index = cursorBIndex;
            this.UpdateCursor(curB, cursorBIndex);


            // カーソルABの差分の更新
            this.UpdateCursorDiff(curB, curA);            // MEMO:Aが先に更新されていないと、BがAに追従してしまう。BはAを基準にするため。

            // カーソル間の最大値、最小値を計算
            this.UpdateCursorMinMax(cursorAIndex, cursorBIndex);

            // The speed and gain values from the view model are divided by 10 before they go into
            // the record.
            double poscon1 = vm.GetSpeedInt()/10;
            double poscon2 = vm.GetPosGain()/10;
            // Row numbers start at 1 and follow the list count. The time difference uses four
            // decimals, so 0.25 becomes "0.2500". Torque max and min come from channel torquech
            // with one decimal, so 12.345 becomes "12.3".
            ObdeLorData.posdata posdata0 = new ObdeLorData.posdata()
            {
                No = obdeLorData.PosDataList.Count+1,
                atlv = gainlv,
                time = cursorVM.CursorDiff.Time.Value.ToString("F4"),
                chat = chatcount.ToString(),
                ptrq = cursorVM.CursorMax.ChannelValueList[torquech].Value.ToString("F1"),
                ntrq = cursorVM.CursorMin.ChannelValueList[torquech].Value.ToString("F1"),
                Sint = poscon1,
                Pgin = poscon2
            };
            obdeLorData.PosDataList.Add(posdata0);
            

            this.Draw();
        }

        /// <summary>グラフの表示スケール変更処理</summary>
        /// <param name="chIndex">変更するチャンネル番号</param>
        /// <param name="displayMaxValue">変更後の注の値</param>
        public void UpdateGraphScale(int chIndex, double displayMaxValue)
        {
            // Works on the channel's panel group through the 0/1 swap. Start and MinStart become
            // displayMaxValue, and the span is twice its magnitude, so -300 gives a range from
            // -300 to 300.
            int grIndex = OscTestWindow.ConvertToGraphIndex(chIndex);
            Scale scale = this.graphPanel[grIndex].YScale;
            scale.Start = displayMaxValue;
            scale.MinStart = displayMaxValue;
            double span = Math.Abs(displayMaxValue) * 2;
            scale.MaxSpan = span;
            scale.Span = span;
        }

        /// <summary>チャンネルのスケールを、選択されている測定項目のものに合わせる</summary>
        public void MatchChannnelScaleToMeasuringTarget()
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;

            // Channels that use a scale get UpdateScale with the target's display maximum. Signal
            // channels get the on/off scale and the offset, and other measurement types are left
            // as they are.
            for (int i = 0; i < vm.ChannelList.Count; i++)
            {
                ChannelSettingViewModel channel = vm.ChannelList[i];
                MeasuringTargetViewItem mTarget = channel.ActualMeasuringTarget;

                MeasurementTypes mType = mTarget.MeasurementType;
                if (channel.UsesScale)
                {
                    this.UpdateScale(i, mTarget.DisplayMaxValue);
                }
                else if (mType == MeasurementTypes.Signal)
                {
                    this.ChangeScaleOnOff(i);
                    this.UpdateOffset(i);
                }
            }
        }

        /// <summary>スケールでカウンタ入力の0,1を表示</summary>
        /// <param name="index"></param>
        private void ChangeScaleOnOff(int index)
        {
            ScaleItem si = this.chScaleItems_[index];

            Scale scale = si.Scale;
            // A scale that is already Simple is already set up, so a second call keeps its current
            // position.
            if (scale.TickStringType == Scale.TickStringTypes.Simple) return;

            ScrollBar scrollBar = si.ScrollBar;

            scale.TickStringType = Scale.TickStringTypes.Simple;

            // ※必ず、スケール変更 -> スクロールバー変更 の順ですること
            scale.SetScaleAndScroll(-9, 10, 0.5263157894736842, scrollBar);     // 必要な範囲のスケールを設定
            // Each channel gets its own start: index 0 gives 4.5, 1 gives 3, 2 gives 1.5 and 3
            // gives 0.
            scale.Start = 1.5 * (3 - index);                                  // 開始位置を変更
            // The bar is placed at the same offset from its minimum as the scale start.
            scrollBar.Value = scrollBar.Minimum + scale.Start;
        }

        /// <summary>カウンタ入力用のオフセットを反映</summary>
        /// <param name="index"></param>
        private void UpdateOffset(int index)
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            // The offset setting's value is truncated to an int before use.
            int value = (int)vm.ChannelList[index].Offset.Scale.Value;

            ScaleItem si = this.chScaleItems_[index];
            Scale scale = si.Scale;
            ScrollBar scrollBar = si.ScrollBar;

            // ※必ず、スケール変更 -> スクロールバー変更 の順ですること
            scale.SetScaleAndScroll(-9, 10, 0, scrollBar);      // 必要な範囲のスケールを設定
            scrollBar.Maximum = scrollBar.Minimum;              // スケール変更時にスクロールバー値が変更してしまうので。

            // This is integer division: an offset of 30 gives -30/20 = -1, so Start is -6, while
            // 10 gives 0, so Start is -5.
            scale.Start = -value / 20 - 5;
            this.graphPanel.GetCursor(index + 2).Location = new Point(0, 0.5);  // トリガしきい値線
        }

        /// <summary>スケールを更新</summary>
        /// <param name="index">ch番号</param>
        /// <param name="displayMaxValue">表示最大値</param>
        private void UpdateScale(int index, double displayMaxValue)
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            ScaleItem si = this.chScaleItems_[index];
            Scale scale = si.Scale;
            ScrollBar scrollBar = si.ScrollBar;

            // 変更先のスケール値へ換算
            double scaleValue = vm.ChannelList[index].Scale.Scale.Value;

            // 目盛りのスケール値を決める
            double deviceMaxValueRatio = 0.01 * scaleValue;     // デバイス最大値に対応する割合

            if (displayMaxValue < 0) displayMaxValue = scale.MaxSpan / 2;         // 表示最大値が設定されていないとき

            // 目盛り間隔スケール値を計算
            double tickScale = displayMaxValue * 0.5 * deviceMaxValueRatio;

            // The tick value's text picks the tick format. With a display maximum of 300, a scale
            // value of 1 gives 1.5, whose point sits at position 1, so Same is used; a scale value
            // of 100 gives 150, with no point, so Complex is used. ToString follows the current
            // culture, so a comma separator also lands in the Complex branch.
            string temp_tick_val = tickScale.ToString();
            int pn = temp_tick_val.IndexOf('.');

            //メモリの数値精度を合わせる。元の処理ではX.XXの必要なところでX.XもしくはX.XXXが出てしまう
            if (1 < pn)
            {
                scale.TickStringType = Scale.TickStringTypes.Complex;
            }
            else if (pn == 1)
            {
                scale.TickStringType = Scale.TickStringTypes.Same;
            }
            else
            {
                scale.TickStringType = Scale.TickStringTypes.Complex;
            }

            // ※必ず、スケール変更 -> スクロールバー変更 の順ですること
            this.canScroll_ = false;
            scale.SetScaleAndScroll(-displayMaxValue, displayMaxValue, deviceMaxValueRatio, scrollBar);      // 必要な範囲のスケールを設定
            this.canScroll_ = true;
        }

        /// <summary>横軸のスケールの更新</summary>
        /// <param name="timeSpan">時間の幅</param>
        private void ChangeTimeScale(double timeSpan)
        {
            // The scroll handlers stay off for the whole rebuild and come back on at the end.
            this.canScroll_ = false;

            Scale time = this.timeScaleItem_.Scale;
            time.Span = timeSpan;
            ScrollBar timeScroll = this.timeScaleItem_.ScrollBar;
            double oldViewportSize = timeScroll.ViewportSize;
            timeScroll.ViewportSize = timeSpan;

            // 新たに設定する値
            double max = this.measuringDataList_[0].EndX - timeSpan;
            double min = this.CalcTimeMin(max);

            // 新たに設定ができる設定値
            this.UpdateTimeScrollBarChange(timeSpan);
            double oldmax = timeScroll.Maximum;
            double oldmin = timeScroll.Minimum;

            // ※スケールの開始点変更前にスクロールバーを設定する必要があります。
            timeScroll.Minimum = min;
            timeScroll.Maximum = max;

            // The old viewport size stands in for the old span in CalcTimeScrollBarValue, which
            // keeps the right edge of the view where it was.
            double newValue = this.CalcTimeScrollBarValue(timeScroll.Value, oldViewportSize, timeSpan, min, max);
            timeScroll.Value = newValue;

            // The scale start is set from the bar directly, since the ValueChanged handler is
            // disabled at this point.
            time.Start = newValue;
            this.canScroll_ = true;
        }

        /// <summary>横軸のスケールを強制トリガーの設定を考慮して変更する</summary>
        /// <param name="timeSpan"></param>
        private void ChangeTimeScaleForContinuousTrigger(double timeSpan)
        {
            this.canScroll_ = false;

            Scale time = this.timeScaleItem_.Scale;
            time.Span = timeSpan;
            ScrollBar timeScroll = this.timeScaleItem_.ScrollBar;
            double oldViewportSize = timeScroll.ViewportSize;
            timeScroll.ViewportSize = timeSpan;

            // 新たに設定する値
            double max = this.CalcTimeMaxForContinuousTrigger(timeSpan);
            double min = this.CalcTimeMin(max);

            // 新たに設定ができる設定値
            double oldDis = this.timeScrollBar.Maximum - this.timeScrollBar.Minimum;

            // ※スケールの開始点変更前にスクロールバーを設定する必要があります。
            this.timeScrollBar.Minimum = min;
            this.timeScrollBar.Maximum = max;

            this.UpdateTimeScrollBarChange(timeSpan);

            // 前回(時間スケール取替前の)のスクロールバーの、最大値と最小値の間を100として、
            // 現在取得できている最大値と最小値の距離をスクロールバーの操作可能幅Disとし、
            // 元々のスクロールバー位置を、(スクロール可能幅Dis/100)のatioで設定できるように調整。

            double newDis = max - min;
            if (oldDis != 0.0 && newDis != 0.0)
            {
                // Scales the bar value by the ratio of new to old range: a value of 3 with an old
                // range of 6 becomes 6 when the new range is 12.
                timeScroll.Value = (timeScroll.Value * newDis) / oldDis;
            }
            // 連続ON化の後にトリガスタートしている計測結果ファイルを閲覧しているとき
            // oldDisが0になりif節をくぐれず、しばらくするとさっきまでのグラフが不意に消える
            // oldDisが0の時は焦点を右端に持ってきてあげることで、そこから左に1スクロール分グラフが続く
            else if (newDis == 0.0)
            {
                time.Start = max;
            }
            //連続ONの後、現在までのトリガが検出されていない状態で計測停止した際に
            //スクロールバーの操作可能幅がなくなるため全面真っ白状態となってしまう
            //負荷軽減の点からも、変更前のスクロールバーの最大値が0（現在のトリガが検出されていない）
            //oldDisが0の時には、変更前のstartをbufferで退避しておき、
            //変更前のstartの値をもとにまだあるデータから表示を行ってもらう（このままだと(,0)地点のみを表示しようと機能する）
            else if (oldDis == 0.0)
            {
                // Math.Max keeps the restored start from falling below the new minimum.
                time.Start = Math.Max(this.prevTimeScaleStart_, min);
            }

            this.canScroll_ = true;
        }

        /// <summary>横軸のスケールの変化にともないスクロールバーの最小値・最大値を変更する</summary>
        /// <param name="oldValue">変更前の位置</param>
        /// <param name="oldtimeSpan">変更前のスケールの範囲</param>
        /// <param name="newTimeSpan">変更後のスケールの範囲</param>
        /// <param name="min">スクロールバーを変更できる最小値</param>
        /// <param name="max">スクロールバーを変更さできる最大値</param>
        /// <returns>再適用する開始位置</returns>
        private double CalcTimeScrollBarValue(double oldValue, double oldtimeSpan, double newTimeSpan, double min, double max)
        {
            // Keeps the right edge of the view in place, then clamps the result into the min to
            // max range. A value of 6 with an old span of 2 and a new span of 4 gives 4, whose
            // view again ends at 8.
            double newValue = (oldValue - newTimeSpan + oldtimeSpan);
            if (newValue < min)
            {
                newValue = min;
            }
            if (max < newValue)
            {
                newValue = max;
            }
            return newValue;            
        }

        /// <summary>強制トリガを動作設定されているときの表面上の最大持ち時間を計算する</summary>
        /// <param name="timeScale">表示する時間の幅</param>
        /// <returns>表示できる最大の時間</returns>
        private double CalcTimeMaxForContinuousTrigger(double timeScale)
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            // With a delay of 1, a measurement time of 5 and a time scale of 2, the latest start
            // is 4.
            return vm.Trigger.DelayTimeValue + vm.Measurement.MeasurementTime.Value - timeScale;
        }

        /// <summary>表示できる最小の時間を計算する</summary>
        /// <param name="max">表示できる最大の時間</param>
        /// <returns>表示できる最小の時間</returns>
        private double CalcTimeMin(double max)
        {
            // The range floor is the first sample's X unless that lies past max. A range no wider
            // than one sample spacing collapses to max, so with StartX 0, DeltaX 0.002 and max
            // 0.001 both ends become 0.001.
            double min = Math.Min(this.measuringDataList_[0].StartX, max);
            if (max - min <= this.measuringDataList_.DeltaX)
            {
                // 最大値-最小値の間に、データが2点ないと、グラフ線が引けない。
                min = max;
            }
            return min;
        }

        /// <summary>時間スケールが変わったから、時間スケールバーを変更する</summary>
        private void UpdateTimeScrollBarChange(double timeScale)
        {
            ScrollBar scroll = this.timeScaleItem_.ScrollBar;
            // The large step is half the span and the small step a twentieth, so a span of 2 gives
            // 1 and 0.1.
            scroll.LargeChange = timeScale / 2;
            scroll.SmallChange = timeScale / 20;
        }

        /// <summary>トリガしきい値線の色の更新</summary>
        /// <param name="triggerThresholdColor">ViewModel側のトリガしきい値設定に使う色</param>
        private void UpdateTriggerThresholdColor(LineColorViewItem triggerThresholdColor)
        {
            var vm = this.DataContext as OscTestViewModel;
            var channelsVM = vm.ChannelList;
            // All four threshold lines get the same color, whichever channel the trigger targets.
            for (int i = 0; i < channelsVM.Count; i++)
            {
                int gcIndex = OscTestWindow.ConvertToTriggerThresholdLineIndex(i);
                this.graphPanel.GetCursor(gcIndex)
                    .Symbol.Attribute.Color = OscTestWindow.ConvertToColor(
                        triggerThresholdColor.Color);
            }
            this.Redraw();
        }

        /// <summary>注の表示順を更新(表示順としてコンボボックスで指定したChに対応する注を先頭に持ってくる)</summary>
        /// <param name="drawOrderList"></param>
        private void UpdateDrawOrder(ObservableCollection<OrderViewItem> drawOrderList)
        {
            // Each ChNo goes through the same 0/1 swap as channel indices before the panel
            // reorders and sorts its groups.
            int[] newOrder = new int[drawOrderList.Count];
            for (int i = 0; i < newOrder.Length; i ++)
            {
                newOrder[i] = OscTestWindow.ConvertToGraphIndex(drawOrderList[i].ChNo);
            }

            this.graphPanel.SetDisplayOrder(newOrder, autoSort: true);
            this.Redraw();
        }


        /// <summary>測定データリストを作成する。</summary>
        /// <param name="graphDataQueue">表示データキュー</param>
        private void DrawGraph(GraphDataQueue graphDataQueue)
        {
            // MultiDeltaDataListに流し込めるように、整形
            // MultiDeltaDataListはそれぞれのDeltaDataが対になって動いているのでその対応付けを正しく作る。
            // グラフDataをチャンネル(グラフ)ごとに分ける
            for (int i = 0; i < this.measuringDataList_.Count;i++){
                // OffsetX is read before Clean and written back afterwards, so each channel keeps
                // its X offset while its points are replaced.
                double offsetX = this.measuringDataList_[i].OffsetX;
                this.measuringDataList_[i].Clean();
                this.measuringDataList_[i].OffsetX = offsetX;
            }

            // DataCount is read once, before dequeuing starts.
            var dataQueue = graphDataQueue.DataCount;

            for (int i = 0; i < dataQueue; i++)
            {
                var data = graphDataQueue.Dequeue();
                var channelData = data.ChannelDataList;
                // Value j goes to channel j, so no entry's channel array may be longer than
                // measuringDataList_.
                for (int j = 0; j < channelData.Length; j++)
                {
                    this.measuringDataList_[j].Add(channelData[j]);
                }
            }
        }

        /// <summary>グラフを再描画する</summary>
        private void Redraw()
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            TriggerSettingViewItem trigger = vm.Trigger;

            if (this.IsMeasureing() && !this.IsDuringContinuousTrigger()) return;

            // 現在計測中の場合、画面をスクロールさせても再描画させない 連続ON設定時は例外として再描画を許容する(連続ON将来非対応の場合にはステータスをMEASURING-NOTRIGGERDATAとして切り出して処理をする手もある)

            var backup = this.MeasuringDataListbackup;
            // A non-empty backup means stored data is on show, so the displayed lists are rebuilt
            // sample by sample from it before every draw.
            if (backup[0].Count != 0)
            {
                // 過去のデータを読み込んだ時に過去に保存されているデータを再描画するための処理
                this.MeasuringDataList.Clean();

                for (int i = 0; i < backup[0].Count; i++)
                {
                    for (int j = 0; j < this.MeasuringDataList.Count; j++)
                    {
                        this.MeasuringDataList[j].Add(this.MeasuringDataListbackup[j].GetMeasureData(i));
                    }
                } 
            }

            this.Draw();

        }

        /// <summary>計測データが存在するかを判断する</summary>
        /// <returns>計測データが存在する場合true。そうでなければfalse</returns>
        private bool ExistsMeasuringData()
        {
            // Each check guards the next one: the list exists, it has entries, its first entry is
            // not null, and that first channel holds points.
            return this.measuringDataList_ != null &&
                0 < this.measuringDataList_.Count &&
                this.measuringDataList_[0] != null &&
                0 < this.measuringDataList_[0].Count;
        }

        /// <summary>計測処理の実行有無</summary>
        /// <returns></returns>
        private bool IsMeasureing()
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            return vm.IsMeasuring;
        }

        /// <summary>常時計測中であるかを判断する</summary>
        /// <returns>常時計測中の場合true。そうでなければfalse</returns>
        private bool IsDuringContinuousTrigger()
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            TriggerSettingViewItem trigger = vm.Trigger;
            // Continuous trigger counts only while a measurement is running.
            return this.IsMeasureing() && trigger.IsValidContinuous;
        }

        /// <summary>ファイルから読み込んだカーソルの選択状態を反映する</summary>
        /// <param name="cursorVm">カーソルViewModel</param>
        private void UpdateCursorInit(CursorViewModel cursorVm)
        {
            // Applied only when the file specified cursor attributes; every cursor whose time is
            // valid is then selected.
            if (cursorVm.cursorAttributeSpecified)
            {
                for (int i = 0; i < cursorVm.CursorList.Count; i++)
                {
                    if (cursorVm.CursorList[i].Time.IsValid)
                    {
                        cursorVm.UpdateCursorSelect(cursorVm.CursorList[i].Id);
                    }
                }
            }
        }

        /// <summary>ファイルから読み込んだスクロール位置を反映する</summary>
        /// <param name="graphVm">グラフViewModel</param>
        private void UpdateScrollInit(GraphViewModel graphVm)
        {
            // Expects at least five entries, in the order ch1 to ch4 and then time. Null entries
            // keep the current position.
            List<double?> scrollValues = graphVm.GetScrollValue();
            if (scrollValues[0].HasValue)
            {
                this.SetScrollBarValue(this.ch1ScrollBar, scrollValues[0].Value);
            }
            if (scrollValues[1].HasValue)
            {
                this.SetScrollBarValue(this.ch2ScrollBar, scrollValues[1].Value);
            }
            if (scrollValues[2].HasValue)
            {
                this.SetScrollBarValue(this.ch3ScrollBar, scrollValues[2].Value);
            }
            if (scrollValues[3].HasValue)
            {
                this.SetScrollBarValue(this.ch4ScrollBar, scrollValues[3].Value);
            }
            if (scrollValues[4].HasValue)
            {
                this.SetScrollBarValue(this.timeScrollBar, scrollValues[4].Value);
            }
        }

        /// <summary>範囲内の場合のみスクロールバーの値を設定する</summary>
        /// <param name="scrollBar">設定するスクロールバー</param>
        /// <param name="initVal">設定値</param>
        private void SetScrollBarValue(ScrollBar scrollBar, double initVal)
        {
            // Out-of-range values are skipped rather than clamped, so a saved position outside the
            // rebuilt range leaves the bar where it is.
            if (initVal >= scrollBar.Minimum && initVal <= scrollBar.Maximum)
            {
                scrollBar.Value = initVal;
            }
        }

        /// <summary>トリガしきい値線に使うシンボルの作成</summary>
        private Symbol CreateTriggerThresholdCursorMark()
        {
            var vm = this.DataContext as OscTestViewModel;

            // InitializeGraphArea hands this single Symbol to all four threshold cursors.
            Symbol symbol = new Symbol(Symbol.SymbolTypes.TriggerCursor);
            GraphAttribute attr = symbol.Attribute;

            ViewItemColor vic = vm.GraphSetting.TriggerThresholdColor.Color;
            attr.Color = OscTestWindow.ConvertToColor(vic);
            // The color comes from the graph setting and the thickness from the graph view model.
            attr.Thickness = vm.GraphVM.TriggerThresholdThickness;

            return symbol;
        }

        /// <summary>グラフ設定ViewModelのPropertyChangedイベントを登録する。</summary>
        /// <param name="graphSettingVm">グラフ設定ViewModel</param>
        private void AddEventGraphSetting(GraphSettingViewModel graphSettingVm)
        {
            graphSettingVm.PropertyChanged += this.GraphSettingPropertyChanged;   // 描画順番の変更検知
            foreach (var i in graphSettingVm.LineColorChannelList)
            {
                i.PropertyChanged += this.ChannelLineColorPropertyChanged;        // グラフの色を再描画するもの
            }
            foreach (var i in graphSettingVm.LineColorCursorList)
            {
                i.PropertyChanged += this.CursorLineColorPropertyChanged;         // カーソルの色を変更されるためのもの
            }
        }

        /// <summary>グラフ設定ViewModelのPropertyChangedイベントを解除する。</summary>
        /// <param name="graphSettingVm">グラフ設定ViewModel</param>
        private void RemoveEventGraphSetting(GraphSettingViewModel graphSettingVm)
        {
            // Must mirror AddEventGraphSetting, because a handler left attached keeps the view
            // model holding a reference to this window after it closes.
            graphSettingVm.PropertyChanged -= this.GraphSettingPropertyChanged;   // 描画順番の変更検知
            foreach (var i in graphSettingVm.LineColorChannelList)
            {
                i.PropertyChanged -= this.ChannelLineColorPropertyChanged;        // グラフの色を再描画するもの
            }
            foreach (var i in graphSettingVm.LineColorCursorList)
            {
                i.PropertyChanged -= this.CursorLineColorPropertyChanged;         // カーソルの色を変更されるためのもの
            }
        }

        /// <summary>チャンネルのスケール名称を生成</summary>
        /// <returns>スケール名</returns>
        private string CreateChannelScaleName(int chIndex)
        {
            string scaleName = string.Empty;

            var vm = this.DataContext as OscTestViewModel;
            ChannelSettingViewModel channel = vm.ChannelList[chIndex];

            // Delegates to the overload that takes the channel itself.
            return this.CreateChannelScaleName(vm.ChannelList[chIndex]);

        }

        /// <summary>スケール名称を生成</summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        private string CreateChannelScaleName(ChannelSettingViewModel channel)
        {
            string scaleName = string.Empty;

            string chNo = channel.ChannelNo;
            string unitString = channel.ActualMeasuringTarget.Unit.Caption;

            // Without a unit the label is just the channel number. Otherwise the unit follows in
            // parentheses, so number "CH1" and unit "%" give "CH1 (%)".
            if (string.IsNullOrEmpty(unitString))
            {
                scaleName = chNo;
            }
            else
            {
                scaleName = string.Format("{0} ({1})", chNo, unitString);
            }

            return scaleName;
        }

        /// <summary>グラフに表示する凡例の表示文字列を生成</summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        private static string ConvertToGraphExplanation(ChannelSettingViewModel channel)
        {
            string chNo = channel.ChannelNo;

            var mt = channel.ActualMeasuringTarget;
            string description = mt.Caption;
            // A device name replaces the caption only when the target allows choosing a device
            // type and the name is not empty. The result has the form number, colon, description.
            if (mt.CanSelectDeviceType && !string.IsNullOrEmpty(mt.DeviceName))
            {
                description = mt.DeviceName;
            }
            return string.Format("{0}:{1}", chNo, description);
        }

        /// <summary>グラフに表示する凡例の追加情報の文字列を生成</summary>
        /// <param name="item">測定対象</param>
        /// <returns></returns>
        private static string ConvertToGraphExplanationSupplement(MeasuringTargetViewItem item)
        {
            // Empty for targets without a selectable device type. Otherwise one of three
            // language-file formats is chosen, for no device name, word access, or the rest, and
            // filled with the device type caption and number.
            if (!item.CanSelectDeviceType) return string.Empty;

            string dataType = string.Empty;
            if (string.IsNullOrEmpty(item.DeviceName))
            {
                dataType = Xml.LanguageXmlSettings.getValue("oscGraphDeviceAddressFormatNone");
            }
            else if (item.IsWordAccess)
            {
                dataType = Xml.LanguageXmlSettings.getValue("oscGraphDeviceAddressFormatWord");
            }
            else
            {
                dataType = Xml.LanguageXmlSettings.getValue("oscGraphDeviceAddressFormatLong");
            }
            return string.Format(dataType, item.DeviceType.Caption, item.DeviceNoValue);
        }

        /// <summary>OscillicScopeDataSetに格納するためのデータを収集する</summary>
        /// <returns>OscillicScopeDataSet</returns>
        private OscilloscopeDataSet MakeOscilloDataSet()
        {
            var vm = this.DataContext as OscTestViewModel;

            OscilloscopeDataSet oscDataSet = new OscilloscopeDataSet();

            List<ChannelSettingViewModel> channels = vm.ChannelList;
            CursorViewModel cursorsVM = vm.CursorVM;
            List<CursorViewItemList> cursors = vm.CursorVM.CursorList;
            CursorViewItemList cursorA = cursors[0];
            CursorViewItemList cursorB = cursors[1];

            int chCount = channels.Count;

            ViewItemColorToColorConverter converter = new Converters.ViewItemColorToColorConverter();

            OscilloscopeDataSet.ChSetting chSetting;

            // These Init calls size the per-channel lists before the loop below indexes
            // ChSettingList.
            oscDataSet.InitLineColorCh_ItemList(chCount);
            oscDataSet.InitMaxDeviceNoItemList(chCount);
            oscDataSet.InitOffsetCh_ItemList(chCount);
            oscDataSet.InitScaleCh_ItemList(chCount);
            oscDataSet.InitStandardItemList(chCount);
            // The cursor table has one row more than there are channels: row 0 holds the A and B
            // times and row i + 1 holds channel i's values. Four channels give a 5 by 2 array.
            oscDataSet.CursorData.CursorInitialize(chCount + 1);
            oscDataSet.CursorAtoBMaxArray = new string[chCount];
            oscDataSet.CursorAtoBMinArray = new string[chCount];
            oscDataSet.CursorData.CursorValidA = cursorA.IsValid;
            oscDataSet.CursorData.CursorValidB = cursorB.IsValid;
            double[] cursorAvals = new double[chCount];
            double[] cursorBvals = new double[chCount];
            double[,] outputValues = new double[chCount + 1, 2];

            outputValues[0, 0] = cursorA.Time.Value;
            outputValues[0, 1] = cursorB.Time.Value;

            for (int i = 0; i < chCount; i++)
            {
                ChannelSettingViewModel channel = channels[i];
                GraphSettingChannelViewItem line = vm.GraphSetting.LineColorChannelList[i];
                chSetting = oscDataSet.ChSettingList[i];
                chSetting.IsValid = channel.IsValid;

                Color color = (Color)converter.Convert(line.LineColor.Color, null, null, null);
                chSetting.LineColor = new SolidColorBrush(color);
                chSetting.UnitString = channel.ActualMeasuringTarget.Unit.Caption;
                MeasuringTargetViewItem target = channel.ActualMeasuringTarget;
                OscilloscopeDataSet.StandardItem standard = new OscilloscopeDataSet.StandardItem();
                standard.Caption = ConvertToGraphExplanation(channel);
                standard.Device = ConvertToGraphExplanationSupplement(target);
                standard.Data_Type = (int)target.MeasurementType;
                chSetting.DevSelect = standard;
                oscDataSet.CursorAtoBMaxArray[i] = cursorsVM.CursorMax.ChannelValueList[i].DisplayValue;
                oscDataSet.CursorAtoBMinArray[i] = cursorsVM.CursorMin.ChannelValueList[i].DisplayValue;
                chSetting.Scale = new DoubleComboItem();
                chSetting.Scale.Caption = channel.Scale.Scale.Caption;
                chSetting.Offset = new DoubleComboItem();
                chSetting.Offset.Caption = channel.Offset.Scale.Caption;
                chSetting.ChMaxValue = target.DisplayMaxValueText;

                // Column j is cursor j, and the array has two columns, so CursorList may hold at
                // most two cursors here.
                for (int j = 0; j < cursors.Count; j++)
                {
                    outputValues[i + 1, j] = cursors[j].ChannelValueList[i].Value;     // i+1なのでA,Bの時刻が入っているところを除いた部分
                }
                // Row formats follow each target's unit precision; row 0 keeps whatever
                // CursorInitialize set.
                oscDataSet.CursorData.CursorFormats[i + 1] = ViewModels.DeviceValue.ToFormat(target.Unit.Precision);
            }
            oscDataSet.CursorData.CursorSetAllValues(outputValues);

            MeasurementSettingViewItem measurement = vm.Measurement;
            oscDataSet.MeasuredDataResolve = measurement.DataResolution.Caption;
            oscDataSet.MeasuredTimeMeasurement = measurement.MeasurementTime.Caption;

            oscDataSet.TimeSpan = vm.GraphVM.TimeScale.Value;

            // Fills the load factor fields, or leaves them at "-" when no value can be computed.
            CalculateLoadFactor(oscDataSet);

            return oscDataSet;
        }

        /// <summary>計測画面の負荷率項目の入力情報を出力用データセットに保存する。</summary>
        /// <returns></returns>
        private void CalculateLoadFactor(OscilloscopeDataSet oscDataSet)
        {
            // Value and unit both start as "-" and stay that way when there is no data, no
            // load-factor channel or an invalid cursor.
            const string DefaultLoadFactorValue = INVALID_DATA;
            const string DefaultLoadFactorUnit = INVALID_DATA;

            oscDataSet.LoadFactorValue = DefaultLoadFactorValue;
            oscDataSet.LoadFactorUnit = DefaultLoadFactorUnit;

            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            List<ChannelSettingViewModel> channel = vm.ChannelList;

            // Unlike LoadFactorButton_Click, this search does not require the channel to be valid.
            int chIndex = channel.FindIndex(c => c.ActualMeasuringTarget.CanCalculateLoadFactor);     // トルク項目があるチャンネルを調べる

            // トルク以外の項目を調べる
            if (this.measuringDataList_[0].Count <= 0 || chIndex < 0)
            {
                return;
            }

            int cursorAIndex = -1;
            int cursorBIndex = -1;
            this.GetCursorPositions(chIndex, out cursorAIndex, out cursorBIndex);
            if (cursorAIndex < 0 || cursorBIndex < 0)
            {
                return;
            }

            double dataDefI = vm.Measurement.DataResolution.Value;
            double loadFactor = vm.CalculateLoadFactor(chIndex, dataDefI, cursorAIndex, cursorBIndex);

            // Formatted with one decimal; the unit is the caption of that channel's target unit.
            oscDataSet.LoadFactorValue = loadFactor.ToString(LOAD_FACTOR_VALUE_FORMAT);
            oscDataSet.LoadFactorUnit = channel[chIndex].ActualMeasuringTarget.Unit.Caption;

        }

        /// <summary>時間の点を基準にもっとも近いデータの値を取得する。</summary>
        /// <param name="posX">時間の位置</param>
        /// <param name="chIndex">チャンネルindex</param>
        /// <returns>グラフに配置するポイント</returns>
        private Point GetNearDataPoint(double posX, int chIndex)
        {
            int index = 0;
            // A negative channel index means no channel is selected. X then comes from channel 0,
            // and Y is set 1000 below ch1's MinStart, so with MinStart -1000 the point sits at
            // -2000, under the scale's minimum.
            if (chIndex < 0)
            {
                var data = this.measuringDataList_[0];
                index = data.GetIndexFromX(posX);
                return new Point(data[index].X, this.chScaleItems_[0].Scale.MinStart - 1000);
            }
            else
            {
                var data = this.measuringDataList_[chIndex];
                index = data.GetIndexFromX(posX);
                return data[index];
            }

        }

        /// <summary>カーソルを移動する。</summary>
        /// <param name="moveIndex">移動量</param>
        private void MoveCursor(int moveIndex)
        {
            var vm = this.DataContext as OscTestViewModel;
            CursorViewModel cursorsVM = vm.CursorVM;
            var cursors = cursorsVM.CursorList;
            // 基準となるカーソルはどちらか
            var curA = cursors[0];
            var curB = cursors[1];

            // In synchronized mode both cursors shift by the same index step and are clamped
            // together. Otherwise only the selected cursor moves, and A takes precedence when both
            // are selected.
            if (cursorsVM.IsSynchronized)
            {
                double crValA = curA.Time.Value;
                int indexA = this.CalcCursorTimeIndex(crValA, moveIndex);
                double crValB = curB.Time.Value;
                int indexB = this.CalcCursorTimeIndex(crValB, moveIndex);
                this.SyncUpdateCursorTime(indexA, indexB);
            }
            else
            {
                if (curA.IsSelected)
                {
                    this.UpdateCursorTime(curA.Time, moveIndex);
                }
                else if (curB.IsSelected)
                {
                    this.UpdateCursorTime(curB.Time, moveIndex);
                }
            }
        }

        /// <summary>カーソルの時刻を移動量分だけ動かす</summary>
        /// <param name="cursorTime">カーソルの時刻</param>
        /// <param name="moveIndex">移動量</param>
        private void UpdateCursorTime(CursorViewItem cursorTime, int moveIndex)
        {
            int index = this.CalcCursorTimeIndex(cursorTime.Value, moveIndex);
            // The new time is the X of the sample at the shifted index on channel 0.
            cursorTime.Value = this.measuringDataList_[0][index].X;
        }

        /// <summary>時刻に対応するデータのindexを求める</summary>
        /// <param name="time">時刻</param>
        /// <returns>データのindex</returns>
        private int CalcCursorTimeIndex(double time)
        {
            return this.measuringDataList_[0].GetIndexFromX(time);
        }

        /// <summary>時刻に対応するデータのindexに移動量を加える</summary>
        /// <param name="time">時刻</param>
        /// <param name="moveIndex">移動量</param>
        /// <returns>移動後のindex</returns>
        private int CalcCursorTimeIndex(double time, int moveIndex)
        {
            // Adds the step to the index of the sample nearest the given time.
            return this.CalcCursorTimeIndex(time) + moveIndex;
        }

        /// <summary>同期モードでカーソルA,Bの間隔を保ったまま移動する</summary>
        /// <param name="isCursorA">基準がカーソルAの場合true</param>
        /// <param name="positionIndex">基準カーソルの移動先index</param>
        private void SyncMoveCursor(bool isCursorA, int positionIndex)
        {
            // Gap between the cursors in samples, rounded: cursor X values of 0.10 and 0.16 with
            // DeltaX 0.002 give 30.
            int distance = (int)Math.Round((this.graphPanel.GetCursor(1).Location.X - this.graphPanel.GetCursor(0).Location.X) / this.measuringDataList_.DeltaX);
            int indexA = 0;
            int indexB = 0;
            // The cursor being placed lands on positionIndex, and the other one keeps the gap on
            // its own side.
            if (isCursorA)
            {
                indexA = positionIndex;
                indexB = positionIndex + distance;
            }
            else
            {
                indexA = positionIndex - distance;
                indexB = positionIndex;
            }
            this.SyncUpdateCursorTime(indexA, indexB);
        }

        /// <summary>データ範囲に収まるように補正してカーソルA,Bの時刻を設定する</summary>
        /// <param name="cursorAIndex">カーソルAのindex</param>
        /// <param name="cursorBIndex">カーソルBのindex</param>
        private void SyncUpdateCursorTime(int cursorAIndex, int cursorBIndex)
        {
            // Shifts both indices by the same amount so the pair stays inside the data. A -5 and B
            // 25 become 0 and 30; with 100 samples, A 80 and B 110 become 69 and 99.
            int minIndex = Math.Min(cursorAIndex, cursorBIndex);
            if (minIndex < 0)
            {
                cursorAIndex -= minIndex;
                cursorBIndex -= minIndex;
            }
            int maxIndex = Math.Max(cursorAIndex, cursorBIndex);
            var data = this.measuringDataList_[0];
            int count = data.Count;
            if (count <= maxIndex)
            {
                cursorAIndex += count - 1 - maxIndex;
                cursorBIndex += count - 1 - maxIndex;
            }
            List<CursorViewItemList> cursors = (this.DataContext as OscTestViewModel).CursorVM.CursorList;
            cursors[0].Time.Value = data[cursorAIndex].X;
            cursors[1].Time.Value = data[cursorBIndex].X;
        }

        /// <summary>カーソルの値の更新</summary>
        /// <param name="cursor">更新するカーソル</param>
        /// <param name="cursorIndex">カーソルを表示するのに使うindex</param>
        private void UpdateCursor(CursorViewItemList cursor, int cursorIndex)
        {
            // カーソルの値の計算
            Point p = this.measuringDataList_[0][cursorIndex];           // 時間は全部同じ。代表して、ch1で計算
            double time = p.X;
            cursor.Time.Value = time;
            // The index is recomputed from the time that was just read.
            int timeIndex = this.measuringDataList_[0].GetIndexFromX(time);

            var cursorValue = cursor.ChannelValueList;
            // Each cursor channel value takes the Y of that sample in its own channel list.
            for (int i = 0; i < cursorValue.Count; i++)
            {
                Point point = this.measuringDataList_[i][timeIndex];
                cursorValue[i].Value = point.Y;
            }

            // カーソルの表示情報を設定 ※Xは時間選択、Yはチャンネルでわけて考える。
            int gcIndex = cursor.Id;
            // cursor.Id is used as the graph cursor index, so Id 0 has to be A and Id 1 has to be
            // B.
            GraphCursor graphCursor = this.graphPanel.GetCursor(gcIndex);
            graphCursor.Visible = cursor.IsValid;
            int selectedChIndex = (this.DataContext as OscTestViewModel).CursorVM.SelectedChIndex;
            // With a channel selected, the cursor joins that channel's scroll group through the
            // 0/1 swap, so its Y follows that channel's scale.
            if (0 <= selectedChIndex)
            {
                int index = OscTestWindow.ConvertToGraphIndex(selectedChIndex);
                graphCursor.ScrollGroup = this.graphPanel[index];
            }
            Point graphP = this.GetNearDataPoint(time, selectedChIndex);
            graphCursor.Location = graphP;
        }

        /// <summary>時刻の差分の更新処理</summary>
        /// <param name="cursorB">差分を求めるのに使うカーソルの値</param>
        /// <param name="cursorA">差分を求めるのに使うカーソルの値</param>
        private void UpdateCursorDiff(CursorViewItemList cursorB, CursorViewItemList cursorA)
        {
            var diff = (this.DataContext as OscTestViewModel).CursorVM.CursorDiff;
            // The difference is B minus A. The time difference is also written to the singleton
            // with four decimals, so 0.25 appears as "0.2500".
            diff.Time.Value = cursorB.Time.ToDifference(cursorA.Time);
            diff.IsValid = true;

            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (obdeLorData != null)
            {
                obdeLorData.PositioningTimeTextBlock = diff.Time.Value.ToString("f4");
            }

            int count = cursorB.ChannelValueList.Count;
            var cursorBValues = cursorB.ChannelValueList;
            var cursorAValues = cursorA.ChannelValueList;
            // Each channel difference is likewise B minus A.
            for (int i = 0; i < count; i++)
            {
                diff.ChannelValueList[i].Value = cursorBValues[i].ToDifference(cursorAValues[i]);
            }
        }

        /// <summary>カーソル間の最大値、最小値を更新</summary>
        /// <param name="cursorAIndex"></param>
        /// <param name="cursorBIndex"></param>
        private void UpdateCursorMinMax(int cursorAIndex, int cursorBIndex)
        {
            var cursorVM = (this.DataContext as OscTestViewModel).CursorVM;
            cursorVM.CursorMin.IsValid = true;
            cursorVM.CursorMax.IsValid = true;

            // Every channel gets its min and max between the two indices, and both result rows are
            // marked valid first.
            for (int i = 0; i < this.measuringDataList_.Count; i++)
            {
                double max = 0, min = 0;
                this.measuringDataList_[i].GetMinMaxValue(cursorAIndex, cursorBIndex, out min, out max);
                cursorVM.CursorMin.ChannelValueList[i].Value = min;
                cursorVM.CursorMax.ChannelValueList[i].Value = max;
            }
        }

        /// <summary>計測画面の負荷率を算出するのに使用するカーソルの位置を抽出する</summary>
        /// <param name="chIndex">トルク値のチャンネル番号</param>
        /// <param name="cursorAIndex">カーソルAのindex</param>
        /// <param name="cursorBIndex">カーソルBのindex</param>
        private void GetCursorPositions(int chIndex, out int cursorAIndex, out int cursorBIndex)
        {
            // -1 marks an invalid cursor; both callers treat any -1 as unusable.
            cursorAIndex = -1;
            cursorBIndex = -1;

            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            List<CursorViewItemList> cursors = vm.CursorVM.CursorList;
            var cA = cursors[0];
            var cB = cursors[1];

            var data = this.measuringDataList_[chIndex];
            if (cA.IsValid)
            {
                double cursorATime = cA.Time.Value;
                cursorAIndex = data.GetIndexFromX(cursorATime);
            }
            if (cB.IsValid)
            {
                double cursorBTime = cB.Time.Value;
                cursorBIndex = data.GetIndexFromX(cursorBTime);
            }
        }

        /// <summary>印刷メソッドを実行する。</summary>
        /// <param name="oscDataSet">出力時に使うデータセット</param>
        private void ExecutePrint(OscilloscopeDataSet oscDataSet)
        {
            // OpenGLでのレンダリングモードではPrintが正常に行うことができず、パネル表示が乱れてしまうので、
            // GraphPanel側で用意しているプリント時に変更するプロパティを変更
            GraphPanel printPnl = this.graphPanel.CopyForPrint();
            // The white background applies only to the print copy.
            printPnl.GraphBackground = Colors.White;

            OscTestViewModel oscTestVm = this.DataContext as OscTestViewModel;

            // ファイル操作を伴うオブジェクトを初期化
            string filePath = string.Empty;
            // A saved file's path comes first, then an opened file's path. With neither, the file
            // name and date stay empty.
            if (oscTestVm.IsSaved && !string.IsNullOrEmpty(oscTestVm.SavedFilePath))
            {
                filePath = oscTestVm.SavedFilePath;
            }
            else if (oscTestVm.IsFileOpen)
            {
                filePath = oscTestVm.OpenedFilePath;
            }

            string fileName = string.Empty;
            string dateString = string.Empty;
            if (!string.IsNullOrEmpty(filePath))
            {
                fileName = System.IO.Path.GetFileName(filePath);
                // The date is the file's last write time, converted with the default ToString.
                dateString = System.IO.File.GetLastWriteTime(filePath).ToString();
            }

            Printer printer = new Printer(oscDataSet, printPnl, fileName, dateString);
            printer.PrintOut();

            // OpenGL再度有効化
            this.graphPanel.IsOpenGL = true;

            // Clears the print flag that PrintButton_Click set, before the normal redraw.
            for (int i = 0; i < measuringDataList_.Count; i++)
            {
                //プリントアウトの為に元値に戻す
                measuringDataList_[i].IsPointInfancide = false;
            }

            // グラフを再描画
            this.Draw();
        }

        #region 下方グラフ部分

        /// <summary>下方グラフパネルの初期化処理</summary>
        private void InitializeGraphPanel()
        {
            // Mouse clicks on the graph move cursors. The time and rule scales are built first
            // because Initialize takes them.
            this.graphPanel.GraphMouseLeftDown += this.Graph_MouseLeftButtonDown;
            // 描画領域の作成
            this.InitializeTimeScale();
            this.InitializeYRuleScale();
            this.graphPanel.Initialize(this.timeScaleItem_.Scale, this.yRuleScale_);
        }

        /// <summary>下方グラフパネルの初期化処理</summary>
        private void InitializeGraphIOPanel()
        {
            // 描画領域の作成
            this.InitializeIOYRuleScale();
            // Uses the time Scale that InitializeGraphPanel created, so this has to run after it.
            this.graphIOPanel.Initialize(this.timeScaleItem_.Scale, this.IOyRuleScale_);
        }

        #endregion

        #region グラフ周辺用設定

        /// <summary>第1象限および第4象限のグラフ画面を初期化する。</summary>
        private void InitializeGraphArea()
        {
            /*
             * 第1象限および第4象限のグラフ関連のオブジェクトの設定を行う。
             *
             * 第3象限(下方グラフ)についてはTemplateのころで
             * ScrollGroupを１つ設定しており、
             * ScrollGroupをaddすることでScaleがすでにグラフパネルに登録されている。
             *
             */

            OscTestViewModel oscVm = this.DataContext as OscTestViewModel;

            this.graphPanel.FrameLineType = GraphFrame.LineTypes.Segment;
            this.graphPanel.FrameColor = ConvertToColor(oscVm.GraphVM.GraphBorderColor);
            // Both lists are created here, replacing any earlier ones. DeltaX 0.002 holds until
            // DrawInitGraph sets it from the resolution.
            this.measuringDataList_ = new MultiDeltaDataList();
            this.measuringIODataList_ = new MultiIODataList();

            // 波形描画のX軸の間隔
            this.measuringDataList_.DeltaX = 0.002;

            // バックアップ
            this.measuringDataListbackup_ = new MultiDeltaDataList();
            this.measuringDataListbackup_.DeltaX = 0.002;
            
            // Besides the groups, this call fills the data lists and the backup with one entry per
            // channel.
            List<ScrollGroup> scrollGroup = this.CreateScrollGroupList(this.timeScaleItem_.Scale);

            // スクロールグループを登録
            // 下方グラフ用
            this.graphPanel.Add(scrollGroup[1]);


            // 第1象限用スクロールグループを追加登録
            this.graphPanel.Add(scrollGroup[0]);                    // ch1

            // ch2                       
            this.graphPanel.Add(scrollGroup[2]);

            // 第4象限用
            this.graphPanel.Add(scrollGroup[3]);                    // ch4

            // 軸レンジ設定
            var scaleCh1 = this.chScaleItems_[0].Scale;             // ch1　　
            // ch1 and ch2 scales sit on the left and ch3 and ch4 on the right; only ch1 and ch3
            // get the -1000 to 1000 range here.
            scaleCh1.DirectionType = Scale.DirectionTypes.DirectionLEFT;
            this.InitializeChannelScaleRange(scaleCh1);

            this.chScaleItems_[1].Scale.DirectionType = Scale.DirectionTypes.DirectionLEFT;                      // ch2

            var scaleCh3 = this.chScaleItems_[2].Scale;             // ch3
            scaleCh3.DirectionType = Scale.DirectionTypes.DirectionRIGHT;
            this.InitializeChannelScaleRange(scaleCh3);

            this.chScaleItems_[3].Scale.DirectionType = Scale.DirectionTypes.DirectionRIGHT;                      // ch4

            // 表示順の設定
            this.graphPanel.LayoutScale();

            // グラフパネルにカーソルを設置
            this.InitializeCursor(this.graphPanel);

            // トリガしきい値線用シンボル作成(カーソルはグラフに乗る。)
            Symbol tcSymbol = this.CreateTriggerThresholdCursorMark();

            var channelsVM = oscVm.ChannelList;
            for (int i = 0; i < this.chScaleItems_.Count; i++)
            {
                // Legends use the legend-order swap and panel groups the graph-order swap.
                int gIndex = OscTestWindow.ConvertToGraphExplanationIndex(i);
                int giIndex = OscTestWindow.ConvertToGraphIndex(i);

                ScrollGroup sg = this.graphPanel[giIndex];
                GraphAttribute ga = sg[0].Attribute;

                var channel = channelsVM[i];
                bool isValid = channel.IsValid;
                // An invalid channel hides both its scale and its line.
                sg.YScale.Visible = isValid;
                ga.Visible = isValid;


                // 凡例の設定

                var legend = oscVm.Legends[gIndex];
                OscTestWindow.UpdateGraphExplanation(legend, channel);
                legend.DrawAttribute = ga;

                // トリガしきい値の線とカーソルをグラフに登録
                GraphCursor tcCursor = new GraphCursor(tcSymbol, sg);
                // Threshold cursors are added in channel order after A and B, so channel i's line
                // is cursor i + 2, bound to that channel's group.
                this.graphPanel.AddCursor(tcCursor);

            }
        }

        /// <summary>第2象限および第3象限のグラフ関連のオブジェクトの設定を行う。</summary>
        private void InitializeGraphIOArea()
        {
            OscTestViewModel oscVm = this.DataContext as OscTestViewModel;

            this.graphIOPanel.FrameLineType = GraphFrame.LineTypes.Segment;
            this.graphIOPanel.FrameColor = ConvertToColor(oscVm.GraphVM.GraphBorderColor);
            // Replaces the IO list with a new one, using the same 0.002 spacing as the waveform
            // list.
            this.measuringIODataList_ = new MultiIODataList();

            // 波形描画のX軸の間隔
            this.measuringIODataList_.DeltaX = 0.002;

            List<ScrollGroup> scrollGroup = this.CreateIOScrollGroupList(this.timeScaleItem_.Scale);


            // スクロールグループを登録

            // 下方グラフ用
            this.graphIOPanel.Add(scrollGroup[0]);
            // Groups are added in list order, so panel index i is IO trace i.
            this.graphIOPanel.Add(scrollGroup[1]);
            this.graphIOPanel.Add(scrollGroup[2]);
            this.graphIOPanel.Add(scrollGroup[3]);

            this.graphIOPanel.Add(scrollGroup[4]);
            this.graphIOPanel.Add(scrollGroup[5]);
            this.graphIOPanel.Add(scrollGroup[6]);
            this.graphIOPanel.Add(scrollGroup[7]);

        }
        #endregion

        #region スケール作成/設定メソッド

        /// <summary>横軸のスケール初期化</summary>
        private void InitializeTimeScale()
        {
            Scale s = new Scale();
            // The initial range runs from -2 to 0; DrawInitGraph and ChangeTimeScale replace start
            // and span once data exist.
            s.Div = 20;
            s.MaxScaleDiv = 10;
            s.MinScaleSpan = 45;
            s.ScaleTextWidth = 28;
            s.Label = "Time(sec)";
            s.Start = -2;
            s.Span = 2;
            s.TickStringNum = 4;
            this.timeScaleItem_ = new ScaleItem(this.timeScrollBar, s);
        }

        /// <summary>第4象限側の左ルールスケールの初期化</summary>
        private void InitializeYRuleScale()
        {

            this.yRuleScale_.Div = 20;
            this.yRuleScale_.MaxScaleDiv = 4;
            this.yRuleScale_.MinScaleSpan = 0;
            this.yRuleScale_.ScaleTextWidth = 28;
            this.yRuleScale_.Label = null;
            // Rule scale range from -1 to 1.
            this.yRuleScale_.Start = -1;
            this.yRuleScale_.Span = 2;
            this.yRuleScale_.DirectionType = Scale.DirectionTypes.DirectionLEFT;
            this.yRuleScale_.Visible = true;
        }

        /// <summary>第3象限側の左ルールスケールの初期化</summary>
        private void InitializeIOYRuleScale()
        {

            this.IOyRuleScale_.Div = 20;
            this.IOyRuleScale_.MaxScaleDiv = 4;
            this.IOyRuleScale_.MinScaleSpan = 0;
            this.IOyRuleScale_.ScaleTextWidth = 28;
            this.IOyRuleScale_.Label = null;
            // Range from -15 to 2.
            this.IOyRuleScale_.Start = -15;
            this.IOyRuleScale_.Span = 17;
            this.IOyRuleScale_.DirectionType = Scale.DirectionTypes.DirectionLEFT;
            this.IOyRuleScale_.Visible = true;
        }

        /// <summary>縦軸のスケール初期化</summary>
        /// <param name="index">スケール名称を更新するチャンネル番号</param>
        private void InitializeChannelScale(int index)
        {
            // Needs DataContext to be set, since the label and color come from the view model.
            Scale ch_s = this.chScaleItems_[index].Scale;

            ch_s.Div = 20;
            ch_s.MaxScaleDiv = 4;
            ch_s.MinScaleSpan = 0;
            ch_s.ScaleTextWidth = 28;
            ch_s.Label = this.CreateChannelScaleName(index);
            ch_s.Start = -1;
            ch_s.Span = 2;
            ch_s.Visible = true;
            // Tick calculation is off, and ticks use the Complex format until UpdateScale or
            // ChangeScaleOnOff change it.
            ch_s.DoCalTick = false;
            ch_s.TickStringType = Scale.TickStringTypes.Complex;
            ch_s.StringColor = GetChannelLineColor(index);
        }

        /// <summary>スクロールグループのリストを作る</summary>
        /// <param name="timeScale">時間軸のスケール</param>
        /// <returns>カーソルリスト</returns>
        private List<ScrollGroup> CreateScrollGroupList(Scale timeScale)
        {
            List<ScrollGroup> sgs = new List<ScrollGroup>();

            for (int i = 0; i < this.chScaleItems_.Count; i++)
            {
                // Each channel gets a data entry with LastXisZero set, a scale, a group pairing
                // the shared time scale with that scale, and a line of thickness 2 in the
                // channel's color.
                this.measuringDataList_.Add(new MultiDeltaData());
                this.measuringDataList_[i].LastXisZero = true;
                // スクロールグループ
                this.InitializeChannelScale(i);
                Scale chScale = this.chScaleItems_[i].Scale;    // y1軸
                ScrollGroup sg = new ScrollGroup(timeScale, chScale);     // x軸,y軸
                DataGraph dg = new DataGraph(this.measuringDataList_[i]);  // x点,y点
                dg.Attribute.Color = this.GetChannelLineColor(i);
                dg.Attribute.Thickness = 2;
                sg.Add(dg);
                sgs.Add(sg);        // 描画設定の保存配列

                // バックアップ配列の要素の初期化
                this.measuringDataListbackup_.Add(new MultiDeltaData());
                this.measuringDataListbackup_[i].LastXisZero = true;
            }
            return sgs;
        }

        /// <summary>IO系スクロールグループのリストを作る</summary>
        /// <param name="timeScale">時間軸のスケール</param>
        /// <returns>カーソルリスト</returns>
        private List<ScrollGroup> CreateIOScrollGroupList(Scale timeScale)
        {
            List<ScrollGroup> sgs = new List<ScrollGroup>();

            // One data entry and one group per IO scale item, which is eight in all from
            // Window_Loaded.
            for (int i = 0; i < this.chIOScaleItems_.Count; i++)
            {
                this.measuringIODataList_.Add(new MultiIOData());
                this.measuringIODataList_[i].LastXisZero = true;
                int j = i;
                if(j>3)
                {
                    j = j - 4;
                }
                Scale chIOScale = this.chIOScaleItems_[i].Scale;    // y1軸
                ScrollGroup sg = new ScrollGroup(timeScale, chIOScale);     // x軸,y軸
                DataGraph dg = new DataGraph(this.measuringIODataList_[i]);  // x点,y点
                // GetChannelLineColor folds indices above 3 down by 4, so trace 5 takes channel
                // 1's color and trace 4 takes channel 0's.
                dg.Attribute.Color = this.GetChannelLineColor(i);
                dg.Attribute.Thickness = 2;
                sg.Add(dg);
                sgs.Add(sg);        // 描画設定の保存配列
            }
            return sgs;
        }

        /// <summary>縦軸のスケールのスケールを設定する</summary>
        /// <param name="scale">変更するスケール</param>
        private void InitializeChannelScaleRange(Scale scale)
        {
            scale.MaxSpan = 2000;
            scale.Span = 2000;
            scale.MinStart = -1000;
            scale.Start = -1000;
        }

        /// <summary>カーソルを第1象限に配置する</summary>
        /// <param name="graphPanel">内容を反映したいGraphPanel</param>
        private void InitializeCursor(GraphPanel graphPanel)
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            List<GraphSettingCursorViewItem> lineColorCursors = vm.GraphSetting.LineColorCursorList;

            // 第一象限にカーソルを設置
            GraphCursor cursorA = new GraphCursor(
                new Symbol(Symbol.SymbolTypes.Cursor)
                {
                    Attribute =
                    {
                        Color = 
                            OscTestWindow.ConvertToColor(lineColorCursors[0].LineColor.Color)
                    }
                }, graphPanel[0]);
            // A is added first and becomes cursor 0. It starts on panel group 0, which holds ch2,
            // until UpdateCursor assigns the selected channel's group.
            graphPanel.AddCursor(cursorA);

            GraphCursor cursorB = new GraphCursor(
                new Symbol(Symbol.SymbolTypes.Cursor)
                {
                    Attribute =
                    {
                        Color =
                            OscTestWindow.ConvertToColor(
                                lineColorCursors[1].LineColor.Color)
                    }
                }, graphPanel[0]);
            // B is added second and becomes cursor 1, colored from the second cursor color item.
            graphPanel.AddCursor(cursorB);
        }        

        #endregion

        #region バインド以外で使うVM操作

        /// <summary>チャンネルに紐づく線の色を取得する。</summary>
        /// <param name="index">注(＝チャンネル)の番号</param>
        /// <returns>線の色</returns>
        private Color GetChannelLineColor(int index)
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;
            // Indices 4 to 7 map to 0 to 3, so IO traces reuse channel colors: 6 gives 2.
            if (index > 3)//第4象限だったら
                index = index - 4;
            return OscTestWindow.ConvertToColor(
                vm.GraphSetting.LineColorChannelList[index].LineColor.Color);
        }

        /// <summary>アプリ内の色をWindow用の色に変換する</summary>
        /// <param name="itemColor">アプリ内の色</param>
        /// <returns>変換後の色</returns>
        private static Color ConvertToColor(ViewItemColor itemColor)
        {
            // A new converter is made on each call, and the Convert result is unboxed to Color.
            ViewItemColorToColorConverter converter = new Converters.ViewItemColorToColorConverter();
            return (Color)converter.Convert(itemColor, null, null, null);
        }
        #endregion

        #region スクロールの操作に影響する処理

        /// <summary>時間軸スケールの開始時間設定</summary>
        /// <param name="start">開始時刻</param>
        public void UpdateTimeScaleStart(double start)
        {
            // Also remembered for the zero-range fallback in ChangeTimeScaleForContinuousTrigger.
            this.timeScaleItem_.Scale.Start = start;
            this.prevTimeScaleStart_ = start;
        }

        #endregion

        public void ClearCursor()
        {
            List<CursorViewItemList> cursors = (this.DataContext as OscTestViewModel).CursorVM.CursorList;
            // Both graph cursors return to the origin and are shown; the view-model cursor times
            // are not changed.
            this.graphPanel.GetCursor(0).Location=new Point(0,0);
            this.graphPanel.GetCursor(1).Location=new Point(0,0);
            this.graphPanel.GetCursor(0).Visible = true;
            this.graphPanel.GetCursor(1).Visible = true;
        }


        /// <summary>
        /// グラフの中心のX軸を計算タイミングの前にずらす
        /// </summary>
        public void UpdateGraphOrigin()
        {
            // SetOriginX is given the current sample count of channel 0.
            this.MeasuringDataList.LastXisZero = false; // x = 0なはずなのに、XのないYで書かれているのを解消する。
            this.MeasuringDataList.SetOriginX(this.MeasuringDataList[0].Count);
        }

        /// <summary>
        /// トリガONを待った状態で、トリガが発動されるまでの時間に間に合わせたX軸の範囲変更を行う
        /// </summary>
        public void UpdateTimeRangeForTriggerOn()
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;

            double time_span = vm.GraphVM.TimeScale.Value;

            // Same latest start as CalcTimeMaxForContinuousTrigger. Only the bar range and steps
            // change here, not the scale start.
            double maxTime = vm.Trigger.DelayTimeValue + vm.Measurement.MeasurementTime.Value - time_span;
            double minTime = this.CalcTimeMin(maxTime);
            double olfMaxTime = this.timeScrollBar.Maximum;
            double oldMinTime = this.timeScrollBar.Minimum;

            // ※スケールの開始点変更前にスクロールバーを設定する必要がある。
            this.timeScrollBar.Minimum = minTime;
            this.timeScrollBar.Maximum = maxTime;

            // 時間スケールの変更に伴い、スクロールバーの時間を変更
            this.UpdateTimeScrollBarChange(time_span);

        }

        /// <summary>
        /// グラフの再開
        /// </summary>
        public void ClearGraph()
        {
            // ゼロクリア
            double deltaX = this.MeasuringDataList.DeltaX;
            // DeltaX is kept across Clean, while the offset and each channel's StartX go back to
            // 0.
            this.MeasuringDataList.Clean();
            this.MeasuringDataList.DeltaX = deltaX;
            this.MeasuringDataList.OffsetX = 0;
            for (int i = 0; i < MeasuringDataList.Count; i++)
            {
                this.MeasuringDataList[i].StartX = 0;
            }
        }

        /// <summary>
        /// 連続ONの計測が終わったときにグラフが表示するX軸の範囲を計測終了した時点のグラフのデータの残っている範囲にする。
        /// </summary>
        public void FinishDraw()
        {
            OscTestViewModel vm = this.DataContext as OscTestViewModel;

            double time_span = vm.GraphVM.TimeScale.Value;

            // The start is first placed so the view ends at the last sample; ChangeTimeScale then
            // rebuilds the bar range and sets the start from the bar.
            this.timeScaleItem_.Scale.Start = this.measuringDataList_[0].EndX - time_span;
            this.ChangeTimeScale(time_span);

            for (int i = 0; i < this.measuringDataList_.Count; i++)
            {
                // Each channel list is told that measurement has completed.
                this.measuringDataList_[i].MeasureCompletion(0);
            }
        }

        /// <summary>トリガしきい値線の表示更新</summary>
        public void UpdateTriggerThresholdLine()
        {
            var vm = this.DataContext as OscTestViewModel;
            var channels = vm.ChannelList;

            // All four threshold lines are hidden first, so an invalid trigger leaves none shown.
            for (int i = 0; i < channels.Count; i++)
            {
                int gcIndex = OscTestWindow.ConvertToTriggerThresholdLineIndex(i);
                this.graphPanel.GetCursor(gcIndex).Visible = false;
            }

            TriggerSettingViewItem trigger = vm.Trigger;
            if (!trigger.IsValid) return;

            var ch = trigger.Target;

            var item = ch.ActualMeasuringTarget;
            // The target channel's Id picks its line, at cursor Id + 2.
            int thresIndex = OscTestWindow.ConvertToTriggerThresholdLineIndex(ch.Id);
            GraphCursor tc = this.graphPanel.GetCursor(thresIndex);

            // ビット入力の場合、トリガーしきい値は0.5で固定
            double triggerThrsholdValue = 0.5;

            // 自動的に表示範囲が切り替わるデータの場合
            if (item.CanChangeDisplayVaue)
            {
                // グラフ上で表示されている値をトリガしきい値線として表示する。
                triggerThrsholdValue = item.TriggerThresoldValue;
            }


            tc.Location = new Point(0, triggerThrsholdValue);
            // The line is shown only if the target channel is valid. Y is 0.5 unless the target's
            // display range changes automatically, in which case the target's own threshold is
            // used.
            tc.Visible = ch.IsValid;

        }

        /// <summary>チャタ判定無効時間を更新する</summary>
        public void UpdateIgnoreTime()
        {
            var vm = this.DataContext as OscTestViewModel;
            // Stores the view model's count through the ignoreCount property.
            ignoreCount = vm.IgnoreCount();
        }

        /// <summary>Level ↑</summary>
        public int AutoTunigLevelUP(int chatCount)
        {
            var vm = this.DataContext as OscTestViewModel;
            var cursorDiff = vm.CursorVM.CursorDiff;
            // The magnitude of the cursor time difference is passed, so the order of A and B does
            // not matter.
            return vm.AutoTunigLevelUP(Math.Abs(cursorDiff.Time.Value), chatCount);
        }
        /// <summary>
        /// Passes straight through to the view model.
        /// </summary>
        public bool PassCheckCount()
        {
            return ((this.DataContext as OscTestViewModel).PassCheckCount());
        }
        /// <summary>
        /// Passes the magnitude of the cursor time difference to the view model's check.
        /// </summary>
        public bool PosTimeCheckCount()
        {
            var vm = this.DataContext as OscTestViewModel;
            var cursorDiff = vm.CursorVM.CursorDiff;
            return vm.PosTimeCheckCount(Math.Abs(cursorDiff.Time.Value));
        }

        public bool CheckTorqueValue()
        {
            var vm = this.DataContext as OscTestViewModel;
            var cr = vm.CursorVM;
            double value = 0;
            double use = 0;
            int useT = 1;

            // The direction sign comes from channel 0: if the minimum's magnitude exceeds the
            // maximum's, useT becomes -1. A min of -50 and a max of 30 give -1.
            use = cr.CursorMin.ChannelValueList[0].Value;
            value = cr.CursorMax.ChannelValueList[0].Value;
            if (Math.Abs(use) > Math.Abs(value))
                useT = -1;

            // The torque min and max between the cursors then go to the view model together with
            // that sign.
            use = cr.CursorMin.ChannelValueList[torquech].Value;
            value = cr.CursorMax.ChannelValueList[torquech].Value;
            return (vm.CheckUseTorque(use, value, useT));
        }
        public bool CheckTorqueValuestep1()
        {
            var vm = this.DataContext as OscTestViewModel;
            var cr = vm.CursorVM;
            double value = 0;
            double use = 0;
            int useT = 1;

            // Same direction rule as CheckTorqueValue, but the result goes to CheckUseTorquestep1.
            use = cr.CursorMin.ChannelValueList[0].Value;
            value = cr.CursorMax.ChannelValueList[0].Value;
            if (Math.Abs(use) > Math.Abs(value))
                useT = -1;

            use = cr.CursorMin.ChannelValueList[torquech].Value;
            value = cr.CursorMax.ChannelValueList[torquech].Value;
            return (vm.CheckUseTorquestep1(use, value, useT));
        }

        /// <summary>
        /// Pass回数 確認
        /// </summary>
        /// <returns>調整が完了している場合true、未完了の場合はFalse</returns>
        public bool CheckPassCount()
        {
            // Passes straight through to the view model.
            return ((this.DataContext as OscTestViewModel).CheckPassCount());
        }

        /// <summary>
        /// Pass回数 確認
        /// </summary>
        /// <returns>調整が完了している場合true、未完了の場合はFalse</returns>
        public bool CheckPosTimePassCount()
        {
            return ((this.DataContext as OscTestViewModel).CheckPosTimePassCount());
        }

        /// <summary>
        /// フラグをオフに
        /// </summary>
        public void ATEnd()
        {
            (this.DataContext as OscTestViewModel).ATEnd();
        }

        /// <summary>
        /// Closeを呼ぶ
        /// </summary>
        public void CheckWindowEnd()
        {
            (this.DataContext as OscTestViewModel).CheckWindowEnd();
        }

        /// <summary>
        /// 「計測開始」
        /// </summary>
        public bool TestRunStart()
        {
            // Passes straight through to the view model and returns its result.
            return ((this.DataContext as OscTestViewModel).TestRunStart());
        }

        /// <summary>
        /// 「計測停止」
        /// </summary>
        public bool EndTestRunStart()
        {
            return ((this.DataContext as OscTestViewModel).EndTestRunStart());
        }

        /// <summary>
        /// RAM→バックアップ
        /// </summary>
        public void RAMtoBackup()
        {
            (this.DataContext as OscTestViewModel).RAMtoBackup();
        }

        /// <summary>
        /// RAMをバックアップから書き戻す
        /// </summary>
        public void WriteRAMfromBackupData()
        {
            (this.DataContext as OscTestViewModel).WriteRAMfromBackupData();
        }

        /// <summary>
        /// 自動調整情報取得
        /// </summary>
        public bool CheckTestRunStart()
        {
            return ((this.DataContext as OscTestViewModel).CheckTestRunStart());
        }

        /// <summary>
        /// 自動調整情報取得
        /// </summary>
        public int CheckEndflag()
        {
            // Reads the view model's ATEndstep.
            var vm = this.DataContext as OscTestViewModel;
            return (vm.ATEndstep);
        }

        /// <summary>
        /// 自動調整情報取得
        /// </summary>
        public void CheckEndflag(int i = 0)
        {
            // A call with no argument binds to the int-returning overload above, because C#
            // prefers a candidate that needs no default arguments. Only a call that passes a value
            // reaches this setter.
            var vm = this.DataContext as OscTestViewModel;
            vm.ATEndstep = i;
        }

        public bool CheckInertia()
        {
            var vm = this.DataContext as OscTestViewModel;
            var cursorDiff = vm.CursorVM.CursorDiff;    // カーソルの差分を取得
            // Uses the magnitude of the cursor time difference.
            return vm.CheckInertia(Math.Abs(cursorDiff.Time.Value));
        }

        // 異常停止検知
        public bool Abnormalystop()
        {
            return ((this.DataContext as OscTestViewModel).Abnormalystop());
        }

        // 異常停止検知
        public bool TimeOutstop()
        {
            return ((this.DataContext as OscTestViewModel).TimeOutstop());
        }

        // 動作開始
        public bool StartmoveValue()
        {
            return ((this.DataContext as OscTestViewModel).StartmoveValue());
        }

        public void ReadChatCount()
        {
            (this.DataContext as OscTestViewModel).ReadChatCount();
        }

        public void ReflectChatCount()
        {
            (this.DataContext as OscTestViewModel).ReflectChatCount();
        }

        public void ClearCount()
        {
            (this.DataContext as OscTestViewModel).ClearCount();
        }

        public bool GetDirection()
        {
            return ((this.DataContext as OscTestViewModel).GetDirection());
        }
        public double GetMaxTorque()
        {
            return((this.DataContext as OscTestViewModel).GetMaxTorque());
        }
        public double GetMinTorque()
        {
            return((this.DataContext as OscTestViewModel).GetMinTorque());
        }

        public void TorqueCheckNGForceStop()
        {
            var vm = this.DataContext as OscTestViewModel;
            // Logs the reason, force-stops and clears, sets the status text and then ends the
            // window through CheckWindowEnd.
            vm.OscTestlog = DateTime.Now.ToString() + "\tExcessive use of torque. Cannot be adjusted by automatic adjustment, stop";

            vm.ForceStopandDataclear();
            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (obdeLorData != null)
            {
                obdeLorData.StatusTextBlock = Xml.LanguageXmlSettings.getValue("WizardStatus07");
            }
            this.CheckWindowEnd();
        }

        public int CheckResonance(int currentCount, int TotalCount, bool endflag = false)
        {
            var vm = this.DataContext as OscTestViewModel;
            DateTime dt = DateTime.Now;
            // Log marker with the milliseconds padded to three digits.
            vm.OscTestlog = dt.ToString() + "." + dt.Millisecond.ToString("d3") + "\t--------------------------CheckResonance--------------------------";
            double data;
            double max;
            double min = double.MaxValue;
            double highest = double.MinValue;

            // Examines the last currentCount samples before TotalCount on channel torquech,
            // skipping any whose IO value is 1. Skipped samples leave the tail of torqueData at 0.
            int i = TotalCount - currentCount;
            double[] torqueData = new double[currentCount];
            int arraycount = 0;
            for (; i < TotalCount; i++)
            {
                if (measuringIODataList_[torquech].GetMeasureData(i) != 1)
                {
                    data = measuringDataList_[torquech].GetMeasureData(i);
                    if (data < min)
                    {
                        min = data;
                    }
                    if (data > highest)
                    {
                        highest = data;
                    }
                    torqueData[arraycount] = data;
                    arraycount++;
                }
            }

            i = TotalCount - currentCount;
            // Oscillation threshold. All-positive data uses the mean of min and max, so 10 and 30
            // give 20. All-negative data uses its negation, so -30 and -10 give 20. Mixed data
            // uses a quarter of the peak-to-peak span, so -40 and 60 give 25.
            double limit;
            if (min > 0)
            {
                limit = (min + highest) / 2;
            }
            else if (highest < 0)
            {
                limit = -(min + highest) / 2;
            }
            else
            {
                limit = (Math.Abs(min) + highest) / 4;
            }
            vm.OscTestlog = DateTime.Now.ToString() + "\ti: " + i.ToString();
            vm.OscTestlog = DateTime.Now.ToString() + "\tjudge: " + limit.ToString();
            vm.OscTestlog = DateTime.Now.ToString() + "\tAllowWidth: " + AllowWidth.ToString();
            // A threshold below AllowWidth means too little swing, so 0 is returned with nothing
            // changed.
            if (limit < AllowWidth)
            {
                return 0;
            }

            List<int> riselist = new List<int>();
            List<int> filllist = new List<int>();

            // The reference value is the first window sample. The scan starts one past it unless
            // the window starts at index 0.
            max = measuringDataList_[torquech].GetMeasureData(i);
            if (i != 0)
            {
                i++;

            }
            for (; i < TotalCount; i++)
            {
                if (measuringIODataList_[torquech].GetMeasureData(i) != 1)
                {
                    data = measuringDataList_[torquech].GetMeasureData(i);

                    // Samples outside the band from -limit to +limit are skipped, so a swing is
                    // counted where it starts inside the band.
                    if (data > limit || data < -limit)
                    {
                        continue;
                    }
                    // An in-band sample above the reference starts a rise, which is recorded and
                    // followed until it reaches +limit. One below the reference starts a fall,
                    // followed down to -limit. The sample that reaches the bound becomes the new
                    // reference, so each entry marks one swing across the band.
                    if (data != max)
                    {
                        if (max < data)
                        {
                            riselist.Add(i);
                            while (i < TotalCount)
                            {
                                if (limit <= data)
                                {
                                    break;
                                }
                                i++;
                                data = measuringDataList_[torquech].GetMeasureData(i);
                            }
                        }
                        else
                        {
                            filllist.Add(i);
                            while (i < TotalCount)
                            {
                                if (-limit >= data)
                                {
                                    break;
                                }
                                i++;
                                data = measuringDataList_[torquech].GetMeasureData(i);
                            }
                        }
                        max = data;
                    }
                }
            }
            int rlcount = riselist.Count;
            int flcount = filllist.Count;
            double resolution = vm.Measurement.DataResolution.Value;
            int iCount;
            double ave_r = 0, ave_f = 0;
            double fre_New;
            double total_fre = 0;

            // Needs more than three rises. Each interval's frequency is (1000 / resolution) /
            // samples, so a resolution of 0.5 and 20 samples give 100. Intervals are taken from
            // the one between entries 1 and 2 onward, so rlcount - 2 of them are averaged.
            if (rlcount > 3)
            {
                vm.OscTestlog = DateTime.Now.ToString() + "\tresolution: " + resolution.ToString();
                for (i = 2; i < rlcount; i++)
                {
                    iCount = riselist[i] - riselist[i - 1];
                    fre_New = (1000 / resolution) / iCount;
                    total_fre = total_fre + fre_New;
                }
                ave_r = total_fre / (rlcount - 2);
                vm.OscTestlog = DateTime.Now.ToString() + "\triseAvefrequency: " + ave_r.ToString();
            }
            // Same averaging for falls, with the running total reset first.
            if (flcount > 3)
            {
                total_fre = 0;
                for (i = 2; i < flcount; i++)
                {
                    iCount = filllist[i] - filllist[i - 1];
                    fre_New = (1000 / resolution) / iCount;
                    total_fre = total_fre + fre_New;
                }
                ave_f = total_fre / (flcount - 2);
                vm.OscTestlog = DateTime.Now.ToString() + "\tfallAvefrequency: " + ave_f.ToString();
            }
            vm.OscTestlog = DateTime.Now.ToString() + "\trisecount: " + rlcount.ToString();
            vm.OscTestlog = DateTime.Now.ToString() + "\trisefrequency: " + ave_r.ToString();
            vm.OscTestlog = DateTime.Now.ToString() + "\tfallcount: " + flcount.ToString();
            vm.OscTestlog = DateTime.Now.ToString() + "\tfallfrequency: " + ave_f.ToString();
            // Both averages nonzero means oscillation in both directions, and the dominant
            // frequency is then taken from the FFT.
            if (ave_r != 0 && ave_f != 0)
            {
                vm.OscTestlog = DateTime.Now.ToString() + "\tjudge: " + limit.ToString();
                double[] re = vm.dofft(torqueData);

                double strongfrequency = 0;
                int strongfrelength = 0;

                if (re != null)
                {
                    // Only the first half of the returned array is searched for the largest
                    // magnitude.
                    int reLength = re.Length / 2;

                    for (int j = 0; j < reLength; j++)
                    {
                        double abs = Math.Abs(re[j]);
                        if (strongfrequency < abs)
                        {
                            strongfrequency = abs;
                            strongfrelength = j;
                        }
                    }
                    // Bin index times FrequencyRes, truncated: bin 25 with 3.90625 gives 97. If
                    // dofft returns null, this stays 0.
                    strongfrequency = (int)(strongfrelength * vm.FrequencyRes);

                    vm.OscTestlog = DateTime.Now.ToString() + "\tFFTfrequency?: " + strongfrequency.ToString();
                }
                else
                {
                    vm.OscTestlog = DateTime.Now.ToString() + "\tFFTfrequency_fail";
                }

                // The wave-count average is set only for the log line; the FFT result replaces it
                // straight after.
                vm.nowfrequency = (ave_r + ave_f) / 2;

                vm.OscTestlog = DateTime.Now.ToString() + "\tWavefrequency: " + vm.nowfrequency.ToString() + "\toldfrequency: " + vm.oldfrequency.ToString();

                vm.nowfrequency = strongfrequency;

                // The same frequency as last time, within a factor of 0.5 to 1.5 (both ends
                // exclusive), counts as resonance. An old value of 100 accepts anything strictly
                // between 50 and 150, and an old value of 0 accepts nothing.
                if (vm.oldfrequency * 1.5 > vm.nowfrequency && vm.oldfrequency * 0.5 < vm.nowfrequency)
                {
                    // Unless endflag is set, a notch setting at this frequency followed by a
                    // successful restart returns 1 with oldfrequency cleared. Otherwise the code
                    // falls through to stopping.
                    if (!endflag)
                    {
                        if (vm.NotchSetting(strongfrequency))
                        {
                            vm.oldfrequency = 0;
                            if (vm.TestRunRestart())
                            {
                                return 1;
                            }
                        }
                    }

                    vm.OscTestlog = DateTime.Now.ToString() + "\tStop";
                    ObdeLorData obdeLorData = ObdeLorData.Instance;
                    if (obdeLorData != null)
                    {
                        obdeLorData.StatusTextBlock = Xml.LanguageXmlSettings.getValue("WizardStatus15"); 
                    }
                    vm.OscTestlog = DateTime.Now.ToString() + "\t共振が発生";

                    // Stops and copies the current data into the backup so Redraw keeps showing
                    // it; errors while copying are ignored. It then ends the window and returns
                    // -1.
                    vm.StopandDataclear(false, true);
                    try
                    {
                        for (int j = 0; j < this.MeasuringDataList[0].Count; j++)
                        {
                            for (int d = 0; d < this.MeasuringDataList.Count; d++)
                            {
                                this.MeasuringDataListbackup[d].Add(MeasuringDataList[d].GetMeasureData(j));
                            }

                        }
                    }
                    catch
                    {

                    }
                    vm.CheckWindowEnd();
                    return -1;
                }
                // Not repeated yet: this frequency is remembered for the next call, and this call
                // returns 0.
                vm.oldfrequency = strongfrequency;
            }
            else
            {
                vm.OscTestlog = DateTime.Now.ToString() + "\tvm.oldfrequency: " + vm.oldfrequency.ToString();
                // Without two-way oscillation the stored frequency is reset.
                vm.oldfrequency = 0;
            }
            return 0;
        }

        /// <summary>
        /// Same analysis as CheckResonance, but it acts on a single detection: an FFT frequency
        /// above 200 triggers NotchSettingStart, and a failed notch start stops the test. Returns
        /// true to continue and false after stopping.
        /// </summary>
        public bool CheckResonance_Start(int currentCount, int TotalCount)
        {
            var vm = this.DataContext as OscTestViewModel;
            double data;
            double max;
            double min = double.MaxValue;
            double highest = double.MinValue;

            int i = TotalCount - currentCount;
            double[] torqueData = new double[currentCount];
            int arraycount = 0;
            for (; i < TotalCount; i++)
            {
                if (measuringIODataList_[torquech].GetMeasureData(i) != 1)
                {
                    data = measuringDataList_[torquech].GetMeasureData(i);
                    if (data < min)
                    {
                        min = data;
                    }
                    if (data > highest)
                    {
                        highest = data;
                    }
                    torqueData[arraycount] = data;
                    arraycount++;
                }
            }

            i = TotalCount - currentCount;
          
            double limit;
            if (min > 0)
            {
                limit = (min + highest) / 2;
            }
            else if (highest < 0)
            {
                limit = -(min + highest) / 2;
            }
            else
            {
                limit = (Math.Abs(min) + highest) / 4;
            }

            // Too little swing counts as fine, so the test continues.
            if (limit < AllowWidth)
            {
                return true;
            }

            List<int> riselist = new List<int>();
            List<int> filllist = new List<int>();

            max = measuringDataList_[torquech].GetMeasureData(i);
            if (i != 0)
            {
                i++;

            }
            for (; i < TotalCount; i++)
            {
                if (measuringIODataList_[torquech].GetMeasureData(i) != 1)
                {
                    data = measuringDataList_[torquech].GetMeasureData(i);

                    if (data > limit || data < -limit)
                    {
                        continue;
                    }
                    if (data != max)
                    {
                        if (max < data)
                        {
                            riselist.Add(i);
                            while (i < TotalCount)
                            {
                                if (limit <= data)
                                {
                                    break;
                                }
                                i++;
                                data = measuringDataList_[torquech].GetMeasureData(i);
                            }
                        }
                        else
                        {
                            filllist.Add(i);
                            while (i < TotalCount)
                            {
                                if (-limit >= data)
                                {
                                    break;
                                }
                                i++;
                                data = measuringDataList_[torquech].GetMeasureData(i);
                            }
                        }
                        max = data;
                    }
                }
            }
            int rlcount = riselist.Count;
            int flcount = filllist.Count;
            double resolution = vm.Measurement.DataResolution.Value;
            int iCount;
            double ave_r = 0, ave_f = 0;
            double fre_New;
            double total_fre = 0;

            if (rlcount > 3)
            {
                vm.OscTestlog = DateTime.Now.ToString() + "\tresolution: " + resolution.ToString();
                for (i = 2; i < rlcount; i++)
                {
                    iCount = riselist[i] - riselist[i - 1];
                    fre_New = (1000 / resolution) / iCount;
                    total_fre = total_fre + fre_New;
                }
                ave_r = total_fre / (rlcount - 2);
                vm.OscTestlog = DateTime.Now.ToString() + "\triseAvefrequency: " + ave_r.ToString();
            }
            if (flcount > 3)
            {
                total_fre = 0;
                for (i = 2; i < flcount; i++)
                {
                    iCount = filllist[i] - filllist[i - 1];
                    fre_New = (1000 / resolution) / iCount;
                    total_fre = total_fre + fre_New;
                }
                ave_f = total_fre / (flcount - 2);
                vm.OscTestlog = DateTime.Now.ToString() + "\tfallAvefrequency: " + ave_f.ToString();
            }
            if (ave_r != 0 && ave_f != 0)
            {
                vm.OscTestlog = DateTime.Now.ToString() + "\tjudge: " + limit.ToString();
                double[] re = vm.dofft(torqueData);

                double strongfrequency = 0;
                int strongfrelength = 0;

                if (re != null)
                {
                    int reLength = re.Length / 2;

                    for (int j = 0; j < reLength; j++)
                    {
                        double abs = Math.Abs(re[j]);
                        if (strongfrequency < abs)
                        {
                            strongfrequency = abs;
                            strongfrelength = j;
                        }
                    }
                    strongfrequency = (int)(strongfrelength * vm.FrequencyRes);

                    vm.OscTestlog = DateTime.Now.ToString() + "\tFFTfrequency?: " + strongfrequency.ToString();
                }
                else
                {
                    vm.OscTestlog = DateTime.Now.ToString() + "\tFFTfrequency_fail";
                }

                vm.nowfrequency = (ave_r + ave_f) / 2;

                vm.OscTestlog = DateTime.Now.ToString() + "\tWavefrequency: " + vm.nowfrequency.ToString() + "\toldfrequency: " + vm.oldfrequency.ToString();

                vm.nowfrequency = strongfrequency;

                //Notch周波数が高いときのみ
                if (vm.nowfrequency > 200 || strongfrequency > 200)
                {
                    // Both conditions test the same value, since nowfrequency was just set to
                    // strongfrequency. A successful notch start clears oldfrequency and returns
                    // true.
                    if (vm.NotchSettingStart(strongfrequency))
                    {
                        vm.oldfrequency = 0;
                        return true;
                    }

                    // A failed notch start stops the test, keeps the data in the backup and ends
                    // the window.
                    vm.OscTestlog = DateTime.Now.ToString() + "\tStop";
                    ObdeLorData obdeLorData = ObdeLorData.Instance;
                    if (obdeLorData != null)
                    {
                        obdeLorData.StatusTextBlock = Xml.LanguageXmlSettings.getValue("WizardStatus15");
                    }
                    vm.OscTestlog = DateTime.Now.ToString() + "\t共振が発生";

                    vm.StopandDataclear(false, true);
                    try
                    {
                        for (int j = 0; j < this.MeasuringDataList[0].Count; j++)
                        {
                            for (int d = 0; d < this.MeasuringDataList.Count; d++)
                            {
                                this.MeasuringDataListbackup[d].Add(MeasuringDataList[d].GetMeasureData(j));
                            }

                        }
                    }
                    catch
                    {

                    }
                    vm.CheckWindowEnd();
                    return false;
                }
                // At 200 or below the frequency is only remembered, and the test continues.
                vm.oldfrequency = strongfrequency;
            }
            else
            {
                vm.oldfrequency = 0;
            }
            return true;
        }

        /// <summary>
        /// Examines the first currentCount samples from index 0 instead of a trailing window.
        /// Returns true when no oscillation is found; otherwise it records the frequency in
        /// endfrequency and returns false.
        /// </summary>
        public bool CheckNotchResonance(int currentCount)
        {
            var vm = this.DataContext as OscTestViewModel;
            double data;
            double max;
            double min = double.MaxValue;
            double highest = double.MinValue;

            int i = 0;
            double[] torqueData = new double[currentCount];
            int arraycount = 0;
            for (; i < currentCount; i++)
            {
                if (measuringIODataList_[torquech].GetMeasureData(i) != 1)
                {
                    data = measuringDataList_[torquech].GetMeasureData(i);
                    if (data < min)
                    {
                        min = data;
                    }
                    if (data > highest)
                    {
                        highest = data;
                    }
                    torqueData[arraycount] = data;
                    arraycount++;
                }
            }

            i = 0;
            double limit;
            if (min > 0)
            {
                limit = (min + highest) / 2;
            }
            else if (highest < 0)
            {
                limit = -(min + highest) / 2;
            }
            else
            {
                limit = (Math.Abs(min) + highest) / 4;
            }


            vm.OscTestlog = DateTime.Now.ToString() + "\tnotchjudge: " + limit.ToString();
            if (vm.endfrequency == 0)
            {
                if (limit < AllowWidth)
                {
                    return true;
                }
            }
            else
            {
                if (limit < AllowWidth)
                {
                    return true;
                }
            }

            List<int> riselist = new List<int>();
            List<int> filllist = new List<int>();

            // The scan starts at index 0 here, so the increment below is skipped.
            max = measuringDataList_[torquech].GetMeasureData(i);
            if (i != 0)
            {
                i++;

            }
            for (; i < currentCount; i++)
            {
                if (measuringIODataList_[torquech].GetMeasureData(i) != 1)
                {
                    data = measuringDataList_[torquech].GetMeasureData(i);

                    if (data > limit || data < -limit)
                    {
                        continue;
                    }
                    if (data != max)
                    {
                        if (max < data)
                        {
                            riselist.Add(i);
                            while (i < currentCount)
                            {
                                if (limit <= data)
                                {
                                    break;
                                }
                                i++;
                                data = measuringDataList_[torquech].GetMeasureData(i);
                            }
                        }
                        else
                        {
                            filllist.Add(i);
                            while (i < currentCount)
                            {
                                if (-limit >= data)
                                {
                                    break;
                                }
                                i++;
                                data = measuringDataList_[torquech].GetMeasureData(i);
                            }
                        }
                        max = data;
                    }
                }
            }
            int rlcount = riselist.Count;
            int flcount = filllist.Count;
            double resolution = vm.Measurement.DataResolution.Value;
            int iCount;
            double ave_r = 0, ave_f = 0;
            double fre_New;
            double total_fre = 0;

            if (rlcount > 3)
            {
                vm.OscTestlog = DateTime.Now.ToString() + "\tjudge: " + limit.ToString();
                vm.OscTestlog = DateTime.Now.ToString() + "\tresolution: " + resolution.ToString();
                for (i = 2; i < rlcount; i++)
                {
                    iCount = riselist[i] - riselist[i - 1];
                    fre_New = (1000 / resolution) / iCount;
                    total_fre = total_fre + fre_New;
                }
                ave_r = total_fre / (rlcount - 2);
                vm.OscTestlog = DateTime.Now.ToString() + "\triseAvefrequency: " + ave_r.ToString();
            }
            if (flcount > 3)
            {
                total_fre = 0;
                for (i = 2; i < flcount; i++)
                {
                    iCount = filllist[i] - filllist[i - 1];
                    fre_New = (1000 / resolution) / iCount;
                    total_fre = total_fre + fre_New;
                }
                ave_f = total_fre / (flcount - 2);
                vm.OscTestlog = DateTime.Now.ToString() + "\tfallAvefrequency: " + ave_f.ToString();
            }
            if (ave_r != 0 && ave_f != 0)
            {
                double[] re = vm.dofft(torqueData);

                double strongfrequency = 0;
                int strongfrelength = 0;

                if (re != null)
                {
                    int reLength = re.Length / 2;

                    for (int j = 0; j < reLength; j++)
                    {
                        double abs = Math.Abs(re[j]);
                        if (strongfrequency < abs)
                        {
                            strongfrequency = abs;
                            strongfrelength = j;
                        }
                    }
                    strongfrequency = (int)(strongfrelength * vm.FrequencyRes);

                    vm.OscTestlog = DateTime.Now.ToString() + "\tFFTfrequency?: " + strongfrequency.ToString();
                }
                else
                {
                    vm.OscTestlog = DateTime.Now.ToString() + "\tFFTfrequency_fail";
                }
                // The FFT result becomes endfrequency, but a value under 10 is replaced by the
                // wave-count average. This includes the 0 left when dofft returns null.
                vm.endfrequency = strongfrequency; 
                
                if (vm.endfrequency < 10)
                {
                    vm.endfrequency = (ave_r + ave_f) / 2;
                    vm.OscTestlog = DateTime.Now.ToString() + "\tEndfrequency: " + vm.endfrequency.ToString();
                }
                else
                {
                    vm.OscTestlog = DateTime.Now.ToString() + "\tFFTfrequency: " + vm.endfrequency.ToString();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// No FFT here: it checks the first currentCount samples and counts repeated detections.
        /// Returns true when no oscillation is found.
        /// </summary>
        public bool CheckfinishResonance(int currentCount)
        {
            var vm = this.DataContext as OscTestViewModel;
            double data;
            double max;
            double min = double.MaxValue;
            double highest = double.MinValue;

            int i = 0;
            for (; i < currentCount; i++)
            {
                if (measuringIODataList_[torquech].GetMeasureData(i) != 1)
                {
                    data = measuringDataList_[torquech].GetMeasureData(i);
                    if (data < min)
                    {
                        min = data;
                    }
                    if (data > highest)
                    {
                        highest = data;
                    }
                }
            }

            i = 0;
            double limit;
            if (min > 0)
            {
                limit = (min + highest) / 2;
            }
            else if (highest < 0)
            {
                limit = -(min + highest) / 2;
            }
            else
            {
                limit = (Math.Abs(min) + highest) / 4;
            }

            vm.OscTestlog = DateTime.Now.ToString() + "\tjudge:" + limit.ToString();
            // An endfrequency of 0 means no earlier detection, so the retry counter restarts.
            if (vm.endfrequency == 0)
            {
                resonancestep = 0;
                if (limit < AllowWidth)
                {
                    return true;
                }
            }
            else
            {
                if (limit < AllowWidth)
                {
                    return true;
                }
            }
            List<int> riselist = new List<int>();
            List<int> filllist = new List<int>();

            max = measuringDataList_[torquech].GetMeasureData(i);
            if (i != 0)
            {
                i++;
            }
            for (; i < currentCount; i++)
            {
                if (measuringIODataList_[torquech].GetMeasureData(i) != 1)
                {
                    data = measuringDataList_[torquech].GetMeasureData(i);

                    if (data > limit || data < -limit)
                    {
                        continue;
                    }
                    if (data != max)
                    {
                        if (max < data)
                        {
                            riselist.Add(i);
                            while (i < currentCount)
                            {
                                if (limit <= data)
                                {
                                    break;
                                }
                                i++;
                                data = measuringDataList_[torquech].GetMeasureData(i);
                            }
                        }
                        else
                        {
                            filllist.Add(i);
                            while (i < currentCount)
                            {
                                if (-limit >= data)
                                {
                                    break;
                                }
                                i++;
                                data = measuringDataList_[torquech].GetMeasureData(i);
                            }
                        }
                        max = data;
                    }
                }
            }
            int rlcount = riselist.Count;
            int flcount = filllist.Count;
            double resolution = vm.Measurement.DataResolution.Value;
            int iCount;
            double ave_r = 0, ave_f = 0;
            double fre_New;
            double total_fre = 0;

            if (rlcount > 3)
            {
                vm.OscTestlog = DateTime.Now.ToString() + "\tjudge: " + limit.ToString();
                vm.OscTestlog = DateTime.Now.ToString() + "\tresolution: " + resolution.ToString();
                for (i = 2; i < rlcount; i++)
                {
                    iCount = riselist[i] - riselist[i - 1];
                    fre_New = (1000 / resolution) / iCount;
                    total_fre = total_fre + fre_New;
                }
                ave_r = total_fre / (rlcount - 2);
                vm.OscTestlog = DateTime.Now.ToString() + "\triseAvefrequency: " + ave_r.ToString();
            }
            if (flcount > 3)
            {
                total_fre = 0;
                for (i = 2; i < flcount; i++)
                {
                    iCount = filllist[i] - filllist[i - 1];
                    fre_New = (1000 / resolution) / iCount;
                    total_fre = total_fre + fre_New;
                }
                ave_f = total_fre / (flcount - 2);
                vm.OscTestlog = DateTime.Now.ToString() + "\tfallAvefrequency: " + ave_f.ToString();
            }
            if (ave_r != 0 && ave_f != 0)
            {
                // With a frequency already recorded, six more detections only update it and raise
                // resonancestep, and the next one stops the test. The first detection records the
                // frequency without counting, so the eighth consecutive detection stops the test,
                // provided endfrequency stays nonzero between calls.
                if (vm.endfrequency != 0)
                {
                    if (resonancestep < 6)
                    {
                        vm.endfrequency = (ave_r + ave_f) / 2;
                        vm.OscTestlog = DateTime.Now.ToString() + "\tEndfrequency2: " + vm.endfrequency.ToString();
                        resonancestep++;
                        return false;
                    }
                    vm.endfrequency = (ave_r + ave_f) / 2;
                    vm.OscTestlog = DateTime.Now.ToString() + "\tEndfrequency3: " + vm.endfrequency.ToString();

                    ObdeLorData obdeLorData = ObdeLorData.Instance;
                    if (obdeLorData != null)
                    {
                        obdeLorData.StatusTextBlock = Xml.LanguageXmlSettings.getValue("WizardStatus06"); // リトライエラー
                    }

                    vm.OscTestlog = DateTime.Now.ToString() + "\t3rd time. Stop";
                    vm.OscTestlog = DateTime.Now.ToString() + "\t共振が発生";

                    // Stops and ends the window; the result returned is still false.
                    vm.StopandDataclear(false, true);
                    vm.CheckWindowEnd();

                    return false;
                }
                // First detection: the wave-count average is recorded and false is returned.
                vm.endfrequency = (ave_r + ave_f) / 2;
                vm.OscTestlog = DateTime.Now.ToString() + "\tEndfrequency1: " + vm.endfrequency.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// These wrappers pass straight through to the view model's methods of the same names.
        /// </summary>
        public bool NotchSettingStart(int i)
        {
            return (this.DataContext as OscTestViewModel).NotchSettingStart(i);
        }
        public bool NotchSetting(int i)
        {
            return (this.DataContext as OscTestViewModel).NotchSetting(i); 
        }

        public bool LowGainSetting(int i)
        {
            return (this.DataContext as OscTestViewModel).LowGainSetting(i);
        }

        public void WriteRAMfromBackup()
        {
            (this.DataContext as OscTestViewModel).WriteRAMfromBackup();
        }

        public bool ObdeLorInterrupt()
        {
            return (this.DataContext as OscTestViewModel).ObdeLorInterrupt();
        }

        public int GetGainLv()
        {
            return (this.DataContext as OscTestViewModel).GetGainLv();
        }
        public  bool CheckCycleLoad(int cursorAIndex,int cursorBIndex)
        {
            // Root-mean-square torque over the cycle including stop time. Squares are summed over
            // indices A to B inclusive, each multiplied by the resolution.
            int chIndex = torquech;   // トルクのチャンネル
            int count = cursorBIndex - cursorAIndex;
            double sum = 0;
            double load = 0;
            double data;
            OscTestViewModel details = this.DataContext as OscTestViewModel;
            ObdeLorData obdeLorData = ObdeLorData.Instance;
            double resolution = details.Measurement.DataResolution.Value;
            for(int i = cursorAIndex; i <= cursorBIndex; i++)
            {
                data = MeasuringDataList[chIndex].GetMeasureData(i);
                sum += Math.Pow(data, 2) * resolution;
            }
            
            double stoptimeD;
            if (double.TryParse(details.stoptimeTextBox, out stoptimeD))
            {
                // The stop time adds stoptimeD / resolution * 1000 samples to the B - A count, so
                // the stop period counts as zero torque. A 0, B 999, resolution 0.5 and stop time
                // "0.5" give 999 + 1000 = 1999 samples and load = sqrt(sum / (0.5 * 1999)).
                count = count + (int)(stoptimeD / resolution * 1000);
                load = Math.Sqrt(sum / (resolution * count));
                details.OscTestlog = DateTime.Now.ToString() + "\tCycleLoad" + load.ToString();
                obdeLorData.LoadTextBlock = load.ToString("f1");
                // A load below CycleLoadMax passes. An overload or an unparsable stop time sets
                // the overload status, stops and closes, and load is logged as 0 when parsing
                // failed.
                if (load < details.OscData.Condition.CycleLoadMax)
                {
                    return true;
                }
                
            }
            if (obdeLorData != null)
            {
                obdeLorData.StatusTextBlock = Xml.LanguageXmlSettings.getValue("WizardStatus16"); 
            }
            
            details.OscTestlog = DateTime.Now.ToString() + "\tCycleOverLoad:" + load.ToString();
            details.StopandDataclear(true, true);
            details.CheckWindowEnd();
            return false;
        }

        public void StopperForceStop()
        {
            var vm = this.DataContext as OscTestViewModel;
            // Logs, force-stops and clears, sets the stopper status and closes.
            vm.OscTestlog = DateTime.Now.ToString() + "\tStrikeStopper?";

            vm.ForceStopandDataclear();
            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (obdeLorData != null)
            {
                obdeLorData.StatusTextBlock = Xml.LanguageXmlSettings.getValue("WizardStatus17"); 
            }
            vm.CheckWindowEnd();
        }

        public bool CheckPowerLine(int currentCount, int TotalCount ,ref double max, ref double min)
        {
            double data;

            // min and max are reset and filled from the last currentCount samples before any
            // return, so callers get them on every path. An empty window leaves them at
            // double.MaxValue and double.MinValue.
            min = double.MaxValue;
            max = double.MinValue;

            int i = TotalCount - currentCount;
            for (; i < TotalCount; i++)
            {
                data = measuringDataList_[torquech].GetMeasureData(i);
                if (data < min)
                {
                    min = data;
                }
                if (data > max)
                {
                    max = data;
                }
            }

            // Once OscPosUpdateCursor has run, the current check is skipped.
            if (this.checkPowerLineEndflag) 
                return true; 

            var vm = this.DataContext as OscTestViewModel;

            double maxcheck = max;

            // Compares the larger magnitude with 99% of the motor maximum current. A max of 8 and
            // a min of -9.5 give 9.5, which passes against a maximum current of 10, whose limit is
            // 9.9.
            if (max < -min)
            {
                maxcheck = -min;
            }
                       

            if (maxcheck < vm.MotorMaxCurrent * 0.99) 
            {
                 return true;
            }

            // At or above that level the test is force-stopped, a fixed status text is set, the
            // window ends and false is returned.
            vm.ForceStopandDataclear();
            ObdeLorData obdeLorData = ObdeLorData.Instance;
            if (obdeLorData != null)
            {
                obdeLorData.StatusTextBlock = "UVWの誤配線判定";
            }

            vm.CheckWindowEnd();
            return false;
        }

        public double ChangeMaxTorque(double peakTorque)
        {
            return((this.DataContext as OscTestViewModel).ChangeMaxTorque(peakTorque));
        }

        public double ChangeMaxTorqueMinus(double peakTorque)
        {
            return((this.DataContext as OscTestViewModel).ChangeMaxTorqueMinus(peakTorque));
        }

        /// <summary>
        /// Writes the text to OscTestlog with the local time and a tab in front, the same format
        /// the checks above use.
        /// </summary>
        public void logwrite(string str)
        {
            (this.DataContext as OscTestViewModel).OscTestlog = DateTime.Now.ToString() + "\t" + str;
        }

        #region デバイスステータス

        /// <summary>デバイスステータスの初期化を行う。</summary>
        private void InitializeDeviceStatusLabel()
        {
            // 必要なデータを取得する。
            var ds = (this.DataContext as OscTestViewModel).OscData.DeviceStatus;
            // One bar view model per status item, in ItemList order; UpdateDeviceStatus indexes
            // the bars in that order.
            this.barLabelVMs_ = new List<BarLabelViewModel>();
            this.deviceStatus_ = new DeviceStatus(Application.Usb.Usb.GetUsbObjet(), Application.Data.GlobalVariableSet.Instance);

            for (int i = 0; i < ds.ItemList.Count; i++)
            {
                WindowSettings.OscTest.Item item = ds.ItemList[i];

                var color = item.StatusColorList;

                string caption = item.Caption;
                var ranges = new List<Color>();
                var values = new List<double>();

                foreach (var value in color.ValueList)
                {
                    // Each threshold is paired with the color built from its RGB values.
                    Color c = Color.FromRgb(value.ColorR, value.ColorG, value.ColorB);
                    ranges.Add(c);
                    values.Add(value.Threshold);
                }

                var barVM = new BarLabelViewModel(color.MinValue, color.MaxValue, values, ranges);

                // Caption and unit are translated only when the device status knows the item;
                // otherwise the bar keeps its defaults.
                var model = this.deviceStatus_.GetOperationStatusItem(caption);
                if (model != null)
                {
                    barVM.Caption = Xml.LanguageXmlSettings.getTranslatedValue(model.Caption);

                    WindowSettings.StatusDisplay.Unit unit = model.Unit;
                    if (unit != null)
                    {
                        barVM.Unit = Xml.LanguageXmlSettings.getTranslatedValue(unit.Caption);
                    }
                }

                this.barLabelVMs_.Add(barVM);
            }

        }

        /// <summary>デバイスステータス情報の更新タイマを初期化する。</summary>
        private void InitializeDeviceStatusTimer()
        {
            // Polls every 500 ms on the dispatcher thread that creates it; OnClosed stops it.
            this.deviceStatusTimer_ = new DispatcherTimer();
            this.deviceStatusTimer_.Tick += this.DeviceStatusTimer_Tick;
            this.deviceStatusTimer_.Interval = new TimeSpan(0, 0, 0, 0, 500);
            this.deviceStatusTimer_.Start();
        }

        /// <summary>デバイスステータス情報の更新タイマハンドラ</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceStatusTimer_Tick(object sender, EventArgs e)
        {
            Application.Usb.Usb device = Application.Usb.Usb.GetUsbObjet();

            // Status is refreshed only while the device is open.
            if (device.IsOpen)
            {
                this.UpdateDeviceStatus();
                if (!isPrevUsbOpen_)
                {
                    // AIMX接続から電源投入の流れはデバイス変更が通知されないので
                    OscTestViewModel vm = this.DataContext as OscTestViewModel;
                    // Errors from these requests are swallowed, and the open state is stored
                    // afterwards, so a failed read is not retried until the device closes and
                    // opens again.
                    try
                    {
                        vm.ReceiveDeviceCommandSettingUnit();
                        // 動作パラメータを取得する
                        vm.RecieveOperationParameters();
                    }
                    catch
                    {

                    }
                }

            }
            isPrevUsbOpen_ = device.IsOpen;
        }

        // デバイスステータス情報の更新処理
        private void UpdateDeviceStatus()
        {
            try
            {
                var ds = (this.DataContext as OscTestViewModel).OscData.DeviceStatus;
                for (int i = 0; i < ds.ItemList.Count; i++)
                {
                    // グラフ表示用の値取得
                    double value = 0;
                    int digit = 0;
                    string unit = string.Empty;
                    string valHex = string.Empty;

                    string valDec = string.Empty;

                    string itemCaption = ds.ItemList[i].Caption;
                    this.deviceStatus_.GetDeviceOperationStatus(itemCaption, out valHex, out digit, out valDec, out unit);

                    // Only values that parse as numbers update their bar; others keep the last
                    // value, and any exception ends the pass silently.
                    if (double.TryParse(valDec, out value))
                    {
                        // Index i must match the order in which InitializeDeviceStatusLabel built
                        // the bars.
                        BarLabelViewModel vm = this.barLabelVMs_[i];
                        vm.Value = value;
                        vm.Digit = digit;
                        vm.Unit = unit;
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
