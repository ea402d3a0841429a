/*
 * Plots up to four analog channels on one graph panel and eight IO signal traces on a second
 * panel, with both panels scrolled by one shared time scale. OnInitialized builds the two panels
 * and the time scale. Window_Loaded, which needs an OscilloscopeViewModel as DataContext, then
 * creates the per-channel scales, data lists, cursors and trigger threshold markers, and draws
 * whatever the view model has queued. Samples flow from the view model's GraphDataQueue and
 * GraphIODataQueue through DrawGraph into measuringDataList_ and measuringIODataList_, which the
 * panels render, and cursors A and B read their values back from those same lists. Drawing is
 * gated by canDraw_ and, while measuring, by Redraw; the scroll handlers are muted through
 * canScroll_ whenever code moves a scroll bar itself. When no file is open, a 500 ms
 * DispatcherTimer polls the USB device and updates the status bars.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Controls.View;
using ZalroRo.Application.Controls.ViewModel;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Windows.View;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.Views.ValueConverters;
using ZalroRo.Service;
using ZalroRo.SystemCommon;

namespace ZalroRo.DataEditingSoftware.Views.Oscilloscope
{
    /// <summary>
    /// OscilloscopeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OscilloscopeWindow : WindowBase, IOscilloscopeWindow, IFileViewableWindow
    {
        /// <summary>
        /// Localized title shared by every load-factor message box, read once when the type is
        /// first used.
        /// </summary>
        private static readonly string LOAD_FACTOR_DIALOGTITLE = LanguageXmlSettings.getValue("oscCalcLoadFactorTitle");
        /// <summary>
        /// Placeholder written into the print data set's load-factor value and unit when no load
        /// factor can be calculated.
        /// </summary>
        private const string INVALID_DATA = "-";
        /// <summary>
        /// Format for the shown and printed load factor, with one decimal place, so 12.34 appears
        /// as 12.3.
        /// </summary>
        private const string LOAD_FACTOR_VALUE_FORMAT = "0.0";
        /// <summary>
        /// Status caption format: a caption such as Speed becomes "Speed:" in the text block beside
        /// its bar.
        /// </summary>
        private const string DEVICE_STATUS_FORMAT = "{0}:";
        /// <summary>
        /// Event id passed to Logger when drawing the initial waveform runs out of memory.
        /// </summary>
        private const int LOG_EVENT_ID = 101020206;
        /// <summary>
        /// Time axis scale paired with timeScrollBar. The same Scale object is given to both
        /// panels, so moving it scrolls the analog and IO graphs together.
        /// </summary>
        private ScaleItem timeScaleItem_;
        /// <summary>
        /// Set while a channel thumb drag is held at the bar's centre;
        /// ChannelScrollBar_ValueChanged ignores changes until the drag ends or moves back to its
        /// starting side.
        /// </summary>
        private bool isOverScrolling_;
        /// <summary>
        /// Value of the channel scroll bar when the current thumb drag began;
        /// ChannelScrollBar_Scroll uses it to detect a crossing of the centre.
        /// </summary>
        private double scrollStartPos_;
        /// <summary>
        /// One entry per analog channel in channel order, so index 0 is ch1ScrollBar. Window_Loaded
        /// fills it before the graph area is built.
        /// </summary>
        private List<ScaleItem> chScaleItems_ = new List<ScaleItem>();
        /// <summary>
        /// IO channel scale items. InitializeGraphIOArea adds eight scroll groups built from this
        /// list, so it must hold at least eight entries.
        /// </summary>
        private List<ScaleItem> chIOScaleItems_ = new List<ScaleItem>();
        /// <summary>
        /// Y rule scale of the analog panel, fixed to the range -1 to 1.
        /// </summary>
        private Scale yRuleScale_ = new Scale();
        /// <summary>
        /// Y rule scale of the IO panel, fixed to the range -15 to 2.
        /// </summary>
        private Scale IOyRuleScale_ = new Scale();
        /// <summary>
        /// While false, the scroll bar ValueChanged handlers return at once. Code that sets scroll
        /// bars itself clears it, so the change does not feed back into the scales or trigger a
        /// redraw.
        /// </summary>
        private bool canScroll_ = true;
        /// <summary>
        /// False during the Window_Loaded setup, so the colour handlers and Draw do nothing until
        /// the graph is fully built.
        /// </summary>
        private bool canDraw_ = true;
        /// <summary>
        /// Bar label view models in the same order as the device status item list;
        /// UpdateDeviceStatus indexes both with the same i.
        /// </summary>
        private List<BarLabelViewModel> barLabelVMs_;
        private ZalroRo.Application.Windows.Device.DeviceStatus deviceStatus_;
        /// <summary>
        /// Polls device status every 500 ms. It is created only when no file is open, so OnClosed
        /// checks it for null.
        /// </summary>
        private DispatcherTimer deviceStatusTimer_;
        private Dictionary<int, GraphLegendViewModel> legendDic_ = new Dictionary<int, GraphLegendViewModel>();
        /// <summary>
        /// USB open state seen on the previous tick, so the close message appears once, on the
        /// change from open to closed.
        /// </summary>
        private bool isPrevUsbOpen_;
        /// <summary>
        /// Last time scale start set from the time scroll bar. It is restored as the start when the
        /// continuous-trigger scroll range grows from zero.
        /// </summary>
        private double prevTimeScaleStart_;

        // ==============================================================================
        // フィールド/プロパティ
        // ==============================================================================
        /// <summary>
        /// TimeScale
        /// </summary>
        /// <value>time scale</value>
        public ScaleItem TimeScale { get { return this.timeScaleItem_; } }

        /// <summary>
        /// CanScroll
        /// </summary>
        /// <value>can_scroll_</value>
        public bool CanScroll
        {
            get { return this.canScroll_; }
            // Public so callers outside the window can suspend the ValueChanged scroll handlers,
            // the same way the window does around its own scroll bar updates.
            set { this.canScroll_ = value; }
        }

        /// <summary>
        /// LegendDic
        /// </summary>
        /// <value>Legendのディクショナリ</value>
        public Dictionary<int, GraphLegendViewModel> LegendDic
        {
            // Returns the window's own dictionary instance, so callers share it and any changes
            // they make.
            get { return this.legendDic_; }
        }

        /// <summary>
        /// Analog sample lists, one MultiDeltaData per channel. InitializeGraphArea creates it, and
        /// it is null before Window_Loaded, which ExistsMeasuringData checks.
        /// </summary>
        private MultiDeltaDataList measuringDataList_;
        /// <summary>
        /// IO sample lists, one MultiIOData per IO scroll group. InitializeGraphIOArea replaces the
        /// instance that InitializeGraphArea creates.
        /// </summary>
        private MultiIODataList measuringIODataList_;

        /// <summary>
        /// MeasuringDataList
        /// </summary>
        /// <value>計測データ(複数Ch)</value>
        public MultiDeltaDataList MeasuringDataList { get { return this.measuringDataList_; } }

        /// <summary>
        /// MeasuringIODataList
        /// </summary>
        /// <value>計測データ(複数IOCh)</value>
        public MultiIODataList MeasuringIODataList { get { return this.measuringIODataList_; } }

        // ==============================================================================
        // コンストラクタ/デストラクタ
        // ==============================================================================
        public OscilloscopeWindow()
        {
            // 処理名、ファイルタイプGIU、ファイルタイプVIS初期化
            this.cm_.SetFunction(ZalroRo.Application.Windows.ResourceUtility.Function.AutoFunction);
            this.cm_.SetFileTypeGUI(ZalroRo.Application.Windows.ResourceUtility.FileType.GUI_Oscilloscope);
            this.cm_.SetFileTypeVIS(ZalroRo.Application.Windows.ResourceUtility.FileType.VIS_Oscilloscope);
            InitializeComponent();
        }

        // ==============================================================================
        // パブリックメソッド
        // ==============================================================================
        /// <summary>
        /// IsFileViewer
        /// </summary>
        /// <value>IsFileOpen or  false</value>
        public bool IsFileViewer
        {
            get
            {
                // Any DataContext other than an OscilloscopeViewModel counts as not being a file
                // viewer.
                OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
                return vm != null && vm.IsFileOpen;
            }
        }

        #region "WARNING_CS1591은 ここから (警告で指定したクラス/メソッドには、説明文を付けて下さい。)"
        #pragma warning disable 1591

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The panels are built here, before the DataContext-dependent setup in Window_Loaded.
            // InitializeGraphPanel must run first because it creates the time scale that
            // InitializeGraphIOPanel reuses.
            this.InitializeGraphPanel();
            this.InitializeGraphIOPanel();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            // When DataContext is not an OscilloscopeViewModel, only
            // OscilloscopeViewModel.DestroyInstance runs, and the unsubscribe, timer and unload
            // steps below are skipped.
            if (vm == null)
            {
                OscilloscopeViewModel.DestroyInstance();
                return;
            }

            // Unsubscribes the same handlers that AddEventGraphSetting attached in Window_Loaded,
            // so setting changes after closing no longer reach this window.
            this.RemoveEventGraphSetting(vm.GraphSetting);
            // The timer exists only for the live view, not for a file view.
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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Drawing stays off while the scales, lists and cursors below are built, so
            // property-change handlers fired during setup do not render a half-built graph. It is
            // switched back on just before the final Redraw.
            this.canDraw_ = false;

            // Assumes DataContext is an OscilloscopeViewModel; vm is used without a null check.
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            GraphViewModel graphVm = vm.GraphVM;
            GraphSettingViewModel gsvm = graphVm.SettingVM;
            CursorViewModel cursorVm = vm.CursorVM;

            // グラフ設定変更時のイベント追加
            this.AddEventGraphSetting(gsvm);

            // チャンネルスケール初期化
            this.chScaleItems_.Add(new ScaleItem(this.ch1ScrollBar, new Scale()));
            // Order matters: the list index is the channel index used by UpdateScale, UpdateOffset
            // and ChannelScrollBar_ValueChanged, so ch1 to ch4 must stay in positions 0 to 3.
            this.chScaleItems_.Add(new ScaleItem(this.ch2ScrollBar, new Scale()));
            this.chScaleItems_.Add(new ScaleItem(this.ch3ScrollBar, new Scale()));
            this.chScaleItems_.Add(new ScaleItem(this.ch4ScrollBar, new Scale()));

            // The IO items use the ch5 to ch8 bars. Eight entries are added, matching the eight
            // scroll groups InitializeGraphIOArea adds and the entries UpdateIOOffset walks.
            this.chIOScaleItems_.Add(new ScaleItem(this.ch5ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch6ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch7ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch8ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch5ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch6ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch7ScrollBar, new Scale()));
            this.chIOScaleItems_.Add(new ScaleItem(this.ch8ScrollBar, new Scale()));

            // グラフ領域初期化
            this.InitializeGraphArea();
            // InitializeGraphArea must run first: it creates both data lists and cursors 0 and 1
            // on both panels, and the IO area then replaces the IO list with its own.
            this.InitializeGraphIOArea();

            // スケール設定を計測対象に合わせて更新
            this.MatchChannnelScaleToMeasuringTarget();

            // トリガーしきい値の表示更新
            this.UpdateTriggerThresholdLine();

            // 初期波形を描画
            try
            {
                // Fills the data lists from whatever the view model has queued, and returns
                // without touching them if the queue is empty.
                this.DrawInitGraph();
            }
            catch (OutOfMemoryException exception)
            {
                // On OutOfMemoryException the error is logged, a localized message box is shown
                // and the window is closed.
                Logger.ErrorException(LOG_EVENT_ID, exception);
                string title = LanguageXmlSettings.getValue("commonDialogTitle");
                System.Windows.MessageBox.Show(
                    LanguageXmlSettings.getValue("commonOutOfMemoryExceptionMessage"),
                    title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                this.Close();
            }

            // 波形の描画順を反映
            this.UpdateDrawOrder(gsvm.DrawingOrderList);

            // 時間スケール反映
            this.ChangeTimeScale(graphVm.TimeScale.Value);

            // カーソル名を保存
            graphVm.Cursor.CursorList[0].Caption = this.cursorAButton.Content.ToString();
            // Captions are copied from the A and B buttons so the cursor view model uses the
            // labels the user sees. Index 0 is A and index 1 is B throughout this file.
            graphVm.Cursor.CursorList[1].Caption = this.cursorBButton.Content.ToString();

            // A live view sets up the status labels and polling. A file view instead restores the
            // cursor selection and the scroll positions stored with the data.
            if (!vm.IsFileOpen)
            {
                // ラベルを動的生成
                this.InitializeDeviceStatusLabel();

                // デバイスステータスをタイマーで定期更新する
                this.InitializeDeviceStatusTimer();
            }
            else
            {
                this.UpdateCursorInit(cursorVm);
                // Scroll values are restored after the scale and time-range setup has fixed each
                // bar's range, because SetScrollBarValue drops values outside the current range.
                this.UpdateScrollInit(graphVm);
            }

            // スケール範囲を反映
            this.UpdateIOOffset();

            // Redraw is used rather than Draw, so nothing is drawn while measuring without
            // continuous trigger.
            this.canDraw_ = true;

            this.Redraw();
        }

        private void OscWindow_Activated(object sender, EventArgs e)
        {
            // Activating the window while it is minimized restores it to normal size.
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        #endregion "WARNING_CS1591,CS1573,CS1572ここまで (警告で指定したクラス/メソッドには、説明文を付けて下さい。)"
        #pragma warning restore 1591

        // ==============================================================================
        // イベントハンドラ メソッド
        // ==============================================================================
        private void ChannelScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignores changes while code is moving bars (canScroll_ false), before the panel
            // exists, or while a drag is held at the centre.
            if (!this.canScroll_ ||
                this.graphPanel == null ||
                this.isOverScrolling_)
            {
                return;
            }

            ScrollBar scrollBar = (ScrollBar)sender;
            // Only the four analog bars are looked up; any other bar gets null and is ignored.
            ScaleItem scaleItem = this.chScaleItems_.Find(c => c.ScrollBar == scrollBar);
            if (scaleItem == null)
            {
                return;
            }
            scaleItem.Scale.ScrollBySmallChange(scrollBar);
            this.Redraw();
        }

        private void ChannelScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Only live thumb drags are checked; clicks on the track or arrows go straight through
            // to ValueChanged.
            if (e.ScrollEventType != ScrollEventType.ThumbTrack)
            {
                return;
            }

            ScrollBar scrollBar = (ScrollBar)sender;
            double value = e.NewValue;
            // Example: Minimum -9 and Maximum 10 give a centre of 0.5. A drag that starts at 3 and
            // reaches -2 crosses it, so the thumb is held at 0.5 and isOverScrolling_ suppresses
            // the redraw for that move.
            double center = (scrollBar.Maximum + scrollBar.Minimum) / 2;
            /*スクロールバーの目盛りがマイナス↔プラス間をまたぐ時だけ中央位置に補正　*/
            if ((value < center && center < this.scrollStartPos_) ||
                    (this.scrollStartPos_ < center && center < value))
            {
                scrollBar.Value = center;
                this.isOverScrolling_ = true;   // 前後に出っ張った
            }
            else
            {
                // Any move that does not cross the centre clears the flag, so normal scrolling
                // resumes.
                this.isOverScrolling_ = false;
            }
        }

        private void ChannelScrollBar_DragStarted(object sender, DragStartedEventArgs e)
        {
            ScrollBar scrollbar = sender as ScrollBar;
            // Remembers where the drag began; ChannelScrollBar_Scroll compares every ThumbTrack
            // value with it.
            this.scrollStartPos_ = scrollbar.Value;
        }

        private void ChannelScrollBar_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The end of a drag always re-enables ValueChanged handling.
            this.isOverScrolling_ = false;
        }

        private void TimeScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.canScroll_)
            {
                return;
            }

            ScrollBar scrollBar = (ScrollBar)sender;
            if (this.graphPanel != null)
            {
                // Also stores the start in prevTimeScaleStart_, which
                // ChangeTimeScaleForContinuousTrigger can restore.
                this.UpdateTimeScaleStart(scrollBar.Value);
                this.Redraw();
            }
        }

        private void ChannelScaleChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selection events that arrive before the channel scales exist, and changes that
            // only remove a selection.
            if (this.chScaleItems_.Count <= 0 || e.AddedItems.Count <= 0)
            {
                return;
            }

            ScaleSelector combobox = (ScaleSelector)sender;
            ChannelSettingViewModel channel = combobox.DataContext as ChannelSettingViewModel;
            // Scale combos only matter for channels that use a scale; channels positioned by
            // offset are handled in ChannelOffsetChanged.
            if (!channel.UsesScale)
            {
                return;
            }

            // Passing -1 makes UpdateScale fall back to half the scale's MaxSpan as the display
            // maximum, so a MaxSpan of 2000 gives a range of -1000 to 1000.
            this.UpdateScale(channel.Id, -1);
            this.Redraw();
        }

        private void ChannelOffsetChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.chScaleItems_.Count <= 0 || e.AddedItems.Count <= 0)
            {
                return;
            }

            ScaleSelector combobox = (ScaleSelector)sender;
            ChannelSettingViewModel channel = combobox.DataContext as ChannelSettingViewModel;
            // Offset combos act only on channels without a scale, the mirror of
            // ChannelScaleChanged.
            if (channel.UsesScale)
            {
                return;
            }

            this.UpdateOffset(channel.Id);
            this.Redraw();
        }

        private void TimeScaleChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            ScaleViewItem timeSpanItem = combobox.SelectedItem as ScaleViewItem;
            // Before InitializeGraphArea has created the data list, or when no item is selected,
            // there is nothing to rescale.
            if (this.measuringDataList_ == null || timeSpanItem == null)
            {
                return;
            }

            double timeSpan = timeSpanItem.Value;
            // During continuous trigger the scroll range comes from the trigger delay plus the
            // measurement time, not from the end of the recorded data.
            if (this.IsDuringContinuousTrigger())
            {
                this.ChangeTimeScaleForContinuousTrigger(timeSpan);
            }
            else
            {
                this.ChangeTimeScale(timeSpan);
            }

            this.Redraw();
        }

        private void Graph_MouseLeftButtonDown(object sender, GraphEventArgs e)
        {
            // Placing a cursor by clicking is disabled while measuring and when channel 1 holds no
            // samples.
            if (this.IsMeasureing())
            {
                return;
            }

            if (!this.ExistsMeasuringData())
            {
                return;
            }

            CursorViewModel cursorVm = (this.DataContext as OscilloscopeViewModel).CursorVM;
            List<CursorViewItemList> cursorList = cursorVm.CursorList;
            int cursorIndex = cursorVm.SelectedCursorIndex;
            // A negative index means no cursor is selected.
            if (cursorIndex < 0)
            {
                return;
            }

            // The click's device location is converted to graph coordinates through the selected
            // cursor, then mapped to a sample index on channel 1. Channel 1 is the time reference
            // for every cursor.
            Point devicePoint = this.graphPanel.GetCursor(cursorIndex).GraphPoint(e.DeviceLocation);
            MultiDeltaData refDataList = this.measuringDataList_[0];
            int newPosIndex = refDataList.GetIndexFromX(devicePoint.X);
            // An independent cursor takes that sample's time. Synchronized cursors move as a pair
            // and keep their sample gap.
            if(!cursorVm.IsSynchronized)
            {
                cursorList[cursorIndex].Time.Value = refDataList[newPosIndex].X;
            }
            else
            {
                bool isCursorA = cursorIndex == 0;
                this.SyncMoveCursor(isCursorA, newPosIndex);
            }
            // UpdateCursor recomputes the indices, values, differences and min/max from the new
            // times, then draws.
            this.UpdateCursor();
        }

        private void ChannelLineColorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GraphSettingChannelViewItem colorItem = sender as GraphSettingChannelViewItem;
            // Ignored during the Window_Loaded setup (canDraw_ false) and before the panel exists.
            if (colorItem == null || !this.canDraw_ || this.graphPanel == null)
            {
                return;
            }

            if (e.PropertyName == ViewModel.GetName(() => colorItem.LineColor))
            {
                OscilloscopeViewModel vm = (this.DataContext as OscilloscopeViewModel);
                // The colour item's position in LineColorChannelList is the channel index. It is
                // then mapped with ConvertToGraphIndex because analog graph groups 0 and 1 are
                // stored swapped.
                int chIndex = vm.GraphSetting.LineColorChannelList.FindIndex(i => i == colorItem);
                vm.ChannelList[chIndex].LineColor = colorItem.LineColor.Color;
                int graphIndex = ConvertToGraphIndex(chIndex);
                Color color = ConvertToColor(colorItem.LineColor.Color);
                // The analog line, the IO line at the same graph index and the channel scale's
                // text all take the new colour.
                this.graphPanel[graphIndex][0].Attribute.Color = color;
                this.graphIOPanel[graphIndex][0].Attribute.Color = color;
                this.chScaleItems_[chIndex].Scale.StringColor = color;
                this.Redraw();
            }
        }

        private void CursorLineColorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GraphSettingCursorViewItem colorItem = sender as GraphSettingCursorViewItem;
            if (colorItem == null || !this.canDraw_ || this.graphPanel == null)
            {
                return;
            }

            if (e.PropertyName != ViewModel.GetName(() => colorItem.LineColor))
            {
                return;
            }

            OscilloscopeViewModel vm = (this.DataContext as OscilloscopeViewModel);
            // The cursor colour item's index equals the cursor index on both panels: 0 for A and 1
            // for B, as InitializeCursor adds them.
            int csrIndex = vm.GraphSetting.LineColorCursorList.FindIndex(i => i == colorItem);
            GraphCursor cursor = this.graphPanel.GetCursor(csrIndex);
            Color itemColor = ConvertToColor(colorItem.LineColor.Color);
            cursor.Symbol.Attribute.Color = itemColor;
            this.graphIOPanel.GetCursor(csrIndex).Symbol.Attribute.Color = itemColor;
            this.Redraw();
        }

        private void GraphSettingPropertyChanged(object sender, PropertyChangedEventArgs e) {
            GraphSettingViewModel vm = sender as GraphSettingViewModel;
            if (vm == null || this.graphPanel == null)
            {
                return;
            }

            string propertyName = e.PropertyName;
            // Only the drawing order and the trigger threshold colour are handled; other setting
            // changes are ignored here.
            if (propertyName == ViewModel.GetName(() => vm.DrawingOrderList))
            {
                this.UpdateDrawOrder(vm.DrawingOrderList);
            }
            else if (propertyName == ViewModel.GetName(() => vm.TriggerThresholdColor))
            {
                this.UpdateTriggerThresholdColor(vm.TriggerThresholdColor);
            }
            
        }

        private void CursorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CursorViewItemList cursor = sender as CursorViewItemList;
            // Only a change of the IsSelected property refreshes the cursor display.
            if(e.PropertyName == ViewModel.GetName(() => cursor.IsSelected))
            {
                this.UpdateCursor();
            }
        }

        private void CursorLeftMoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ExistsMeasuringData())
            {
                return;
            }

            // Moves one sample toward earlier time. MoveCursor clamps the result so the cursor
            // stays on existing samples.
            this.MoveCursor(-1);
            this.UpdateCursor();
        }

        private void CursorRightMoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ExistsMeasuringData())
            {
                return;
            }

            // Moves one sample toward later time, clamped in the same way.
            this.MoveCursor(1);
            this.UpdateCursor();
        }

        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            // The hard copy is taken from the analog panel only.
            this.graphPanel.HardCopy();
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            // The data set is built before the rendering switch, so it captures the current cursor
            // values, scales and load factor.
            OscilloscopeDataSet oscDataSet = this.MakeOscilloDataSet();
            // For printing, OpenGL rendering is turned off and IsPointInfancide is set on every
            // analog channel. ExecutePrint restores both after printing.
            this.graphPanel.IsOpenGL = false;
            for (int i = 0; i < this.measuringDataList_.Count; ++i)
            {
                this.measuringDataList_[i].IsPointInfancide = true;
            }

            this.Draw();
            this.ExecutePrint(oscDataSet);
        }

        private void LoadFactorButton_Click(object sender, RoutedEventArgs e)
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            // The load factor uses the first valid channel whose measuring target supports it.
            int chIndex = vm.ChannelList.FindIndex(c => c.IsValid && c.ActualMeasuringTarget.CanCalculateLoadFactor);
            // Needs samples on channel 1 and such a channel; otherwise an error box is shown and
            // nothing is calculated.
            if (this.measuringDataList_[0].Count <= 0 || chIndex < 0)
            {
                System.Windows.MessageBox.Show(LanguageXmlSettings.getValue("oscTorqueNotFoundError"),
                    (LOAD_FACTOR_DIALOGTITLE), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            int cursorAIndex = -1;
            int cursorBIndex = -1;
            // Both cursors must be valid. GetCursorPositions leaves -1 for an invalid cursor and
            // converts the times to indices on the chosen channel's data.
            this.GetCursorPositions(chIndex, out cursorAIndex, out cursorBIndex);
            if (cursorAIndex < 0 || cursorBIndex < 0)
            {
                MessageBox.Show(LanguageXmlSettings.getValue("oscCursorError"),
                (LOAD_FACTOR_DIALOGTITLE), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            double dataResolveInMilliSec = vm.Measurement.DataResolution.Value;
            // The result is shown with LOAD_FACTOR_VALUE_FORMAT, so 12.34 appears as 12.3.
            double loadFactor = vm.CalculateLoadFactor(chIndex, dataResolveInMilliSec, cursorAIndex, cursorBIndex);
            System.Windows.MessageBox.Show(
                string.Format(
                LanguageXmlSettings.getValue("oscLoadFactorCalculationResult"),
                loadFactor.ToString(OscilloscopeWindow.LOAD_FACTOR_VALUE_FORMAT)),
                OscilloscopeWindow.LOAD_FACTOR_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        // ==============================================================================
        // プライベートメソッド
        // ==============================================================================

        #region オシロスコープウィンドウのグラフ処理

        /// <summary>
        /// 描画
        /// </summary>
        public void Draw()
        {
            // Unlike Redraw, Draw does not check the measuring state, so UpdateCursor and printing
            // draw even while measuring.
            if (!this.canDraw_ || this.graphPanel == null)
            {
                return;
            }

            this.graphPanel.Draw();
            // Once past the guard, the analog and IO panels are drawn together.
            this.graphIOPanel.Draw();
        }

        /// <summary>
        /// ch番目の要素のグラフ番号を変換を取得
        /// </summary>
        /// <param name="chIndex">ch番目の要素</param>
        /// <returns>グラフ番号</returns>
        public static int ConvertToGraphExplanationIndex(int chIndex)
        {
            // Swaps channel indices 1 and 2 for the legend list. Index 0, index 3 and any other
            // value pass through unchanged, so channel index 1 uses legend 2.
            switch (chIndex)
            {
                case 1:
                    {
                        return 2;
                    }
                case 2:
                    {
                        return 1;
                    }
                default:
                    {
                        return chIndex;
                    }
            }
        }

        /// <summary>
        /// ch番目の要素のインデクスを変換を取得
        /// </summary>
        /// <param name="chIndex">ch番目の要素</param>
        /// <returns>グラフ番号</returns>
        public static int ConvertToGraphIndex(int chIndex)
        {
            // Swaps indices 0 and 1 because InitializeGraphArea adds scroll group 1 before group
            // 0, so channel index 0 lives at graphPanel[1]. Index 2 and up are unchanged.
            switch (chIndex)
            {
                case 0:
                    {
                        return 1;
                    }
                case 1:
                    {
                        return 0;
                    }
                default:
                    {
                        return chIndex;
                    }
            }
        }

        /// <summary>
        /// ch番目の要素からトリガレベル用カーソルのインデクスを変換を取得
        /// </summary>
        /// <param name="chIndex">ch番目の要素</param>
        /// <returns>トリガレベル用カーソルのインデクス</returns>
        public static int ConvertToTriggerThresholdLineIndex(int chIndex)
        {
            // Cursors 0 and 1 are A and B, so the threshold marker for channel index ch is cursor
            // ch + 2; channel 0 uses cursor 2.
            return (chIndex + 2);
        }

        /// <summary>
        /// スケールの名称を更新
        /// </summary>
        /// <param name="chIndex">チャンネルインデクス</param>
        public void UpdateScaleName(int chIndex)
        {
            // Rebuilds the label from the channel's current number and unit.
            this.chScaleItems_[chIndex].Scale.Label = this.CreateChannelScaleName(chIndex);
        }

        /// <summary>
        /// グラフ説明表示文字列を更新
        /// </summary>
        /// <param name="chIndex">チャンネルインデクス</param>
        public void UpdateGraphExplanation(int chIndex)
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            List<GraphLegendViewModel> legends = vm.Legends;
            ChannelSettingViewModel channel = vm.ChannelList[chIndex];

            // Legends are ordered differently from channels, so the channel index goes through
            // ConvertToGraphExplanationIndex first.
            int graphIndex = ConvertToGraphExplanationIndex(chIndex);
            GraphLegendViewModel legend = legends[graphIndex];
            UpdateGraphExplanation(legend, channel);
        }

        /// <summary>
        /// グラフ説明表示文字列を更新
        /// </summary>
        /// <param name="legend">凡例</param>
        /// <param name="channel">チャンネル</param>
        public static void UpdateGraphExplanation(GraphLegendViewModel legend, ChannelSettingViewModel channel)
        {
            MeasuringTargetViewItem target = channel.ActualMeasuringTarget;
            // Name holds the channel number with the target or device; Supplement holds the device
            // address text, which is empty when no device type is selectable.
            legend.Name = ConvertToGraphExplanation(channel);
            legend.Supplement = ConvertToGraphExplanationSupplement(target);
        }

        /// <summary>
        /// Io用のラベル名表示文字列を更新
        /// </summary>
        /// <param name="chIndex">t番チャンネルインデクス</param>
        public void UpdateIOLabelName(int chIndex)
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            ChannelSettingViewModel channel = vm.ChannelList[chIndex];
            // Forwards the channel's settings object to the view model.
            vm.UpdateIOLabelName(channel);
        }

        /// <summary>
        /// 計測開始時の初期波形の描画
        /// </summary>
        public void DrawInitGraph()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            GraphDataQueue graphDataQueue = vm.GraphDataQueue;
            GraphIODataQueue graphIODataQueue = vm.GraphIODataQueue;

            // With nothing queued, the existing lists and time scale are left as they are.
            if (graphDataQueue == null || graphDataQueue.DataCount == 0)
            {
                return;
            }

            GraphViewModel graphVm = vm.GraphVM;

            // スケールとグラフのリセット
            this.timeScaleItem_.Scale.Start = -graphVm.TimeScale.Value;
            // The time window starts at minus the span, so it ends at zero, with the thumb at the
            // right end. For example, a span of 2 shows -2 to 0.
            this.timeScaleItem_.ScrollBar.Value = this.timeScaleItem_.ScrollBar.Maximum;

            this.measuringDataList_.Clean();
            // DeltaX is the sample spacing on the time axis. A resolution value of 2 gives 0.002,
            // the same default that InitializeGraphArea sets.
            this.measuringDataList_.DeltaX = vm.Measurement.DataResolution.Value / 1000;
            this.measuringDataList_.LastXisZero = false;
            this.measuringDataList_.OffsetX = graphVm.StartTime;

            this.measuringIODataList_.Clean();
            // Both lists get identical spacing, flags and start offset, so analog and IO samples
            // line up in time.
            this.measuringIODataList_.DeltaX = vm.Measurement.DataResolution.Value / 1000;
            this.measuringIODataList_.LastXisZero = false;
            this.measuringIODataList_.OffsetX = graphVm.StartTime;


            // DrawGraph empties both lists and refills them from the two queues.
            this.DrawGraph(graphDataQueue, graphIODataQueue);
        }

        /// <summary>
        /// グラフ更新
        /// </summary>
        /// <param name="graphDataQueue">波形データのキュー</param>
        public void UpdateGraph(GraphDataQueue graphDataQueue)
        {
            if (graphDataQueue == null || graphDataQueue.DataCount == 0)
            {
                return;
            }

            // Only the analog lists are refilled; the IO lists keep their contents.
            this.DrawGraph(graphDataQueue);
        }

        public void UpdateGraph(GraphDataQueue graphDataQueue, GraphIODataQueue graphIODataQueue)
        {
            if (graphDataQueue == null || graphDataQueue.DataCount == 0)
            {
                return;
            }

            this.DrawGraph(graphDataQueue, graphIODataQueue);
        }

        /// <summary>
        /// カーソル表示を更新
        /// </summary>
        public void UpdateCursor()
        {
            // Needs cursor 0 on the panel and at least one sample on channel 1.
            if (this.graphPanel.GetCursor(0) == null || !this.ExistsMeasuringData())
            {
                return;
            }

            CursorViewModel cursorVm = (this.DataContext as OscilloscopeViewModel).CursorVM;
            List<CursorViewItemList> cursorList = cursorVm.CursorList;
            CursorViewItemList cursorA = cursorList[0];
            CursorViewItemList cursorB = cursorList[1];

            // Aカーソルの位置更新
            double positionX = cursorA.Time.Value;
            // The cursor's time becomes a sample index on channel 1, and that index is stored back
            // in the cursor item before its values are read.
            int cursorAIndex = this.measuringDataList_[0].GetIndexFromX(positionX);
            cursorA.Index = cursorAIndex;
            this.UpdateCursor(cursorA, cursorAIndex);

            // Bカーソルの位置更新
            positionX = cursorB.Time.Value;
            int cursorBIndex = this.measuringDataList_[0].GetIndexFromX(positionX);
            cursorB.Index = cursorBIndex;
            this.UpdateCursor(cursorB, cursorBIndex);

            // Bカーソル差分計算
            this.UpdateCursorDiff(cursorB, cursorA);

            // 計測データ内のカーソル幅の最大・最小を計算
            this.UpdateCursorMinMax(cursorAIndex, cursorBIndex);

            // カーソル以外にも影響を受ける箇所があるので、Drawもしておく
            this.Draw();
        }

        public void UpdateTimeScaleStart(double start)
        {
            this.timeScaleItem_.Scale.Start = start;
            // Remembered for the continuous-trigger range change, which restores it when the old
            // range was zero.
            this.prevTimeScaleStart_ = start;
        }

        public void ClearCursor()
        {
            List<CursorViewItemList> cursorList = (this.DataContext as OscilloscopeViewModel).CursorVM.CursorList;
            // Both cursors return to the origin on both panels, and each one's visibility follows
            // its cursor item's IsValid.
            this.graphPanel.GetCursor(0).Location = new Point(0, 0);
            this.graphPanel.GetCursor(1).Location = new Point(0, 0);
            this.graphPanel.GetCursor(0).Visible = cursorList[0].IsValid;
            this.graphPanel.GetCursor(1).Visible = cursorList[1].IsValid;
            this.graphIOPanel.GetCursor(0).Location = new Point(0, 0);
            this.graphIOPanel.GetCursor(1).Location = new Point(0, 0);
            this.graphIOPanel.GetCursor(0).Visible = cursorList[0].IsValid;
            this.graphIOPanel.GetCursor(1).Visible = cursorList[1].IsValid;
        }

        /// <summary>
        /// グラフの原点を現在の時刻に移動す
        /// </summary>
        public void UpdateGraphOrigin()
        {
            this.measuringDataList_.LastXisZero = false;
            // The current sample count of the first list in each group is passed as the new origin
            // position.
            this.measuringDataList_.SetOriginX(this.measuringDataList_[0].Count);
            this.measuringIODataList_.LastXisZero = false;
            this.measuringIODataList_.SetOriginX(this.measuringIODataList_[0].Count);
        }
        public void UpdateTimeRangeForTriggerOn()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            double timeSpan = vm.GraphVM.TimeScale.Value;
            // The upper bound is the trigger delay plus the measurement time minus the visible
            // span, so 0.5 + 2 - 1 gives 1.5. The lower bound comes from CalcTimeMin.
            double timeMax = vm.Trigger.DelayTimeValue + vm.Measurement.MeasurementTime.Value - timeSpan;
            double timeMin = this.CalcTimeMin(timeMax);
            this.timeScrollBar.Minimum = timeMin;
            this.timeScrollBar.Maximum = timeMax;
            this.UpdateTimeScrollBarChange(timeSpan);
        }

        /// <summary>
        /// 描画中のデータをクリア
        /// </summary>
        public void ClearGraph()
        {
            // DeltaX is saved and restored around Clean, and the IO list takes the analog spacing.
            // Both keep the sample rate while their offsets and start positions go to zero.
            double dataResolution = this.measuringDataList_.DeltaX;
            this.measuringDataList_.Clean();
            this.measuringDataList_.DeltaX = dataResolution;
            this.measuringDataList_.OffsetX = 0;
            for (int i = 0; i < this.measuringDataList_.Count; i++)
            {
                this.measuringDataList_[i].StartX = 0;
            }
            this.measuringIODataList_.Clean();
            this.measuringIODataList_.DeltaX = dataResolution;
            this.measuringIODataList_.OffsetX = 0;
            for (int i = 0; i < this.measuringIODataList_.Count; i++)
            {
                this.measuringIODataList_[i].StartX = 0;
            }
        }

        /// <summary>
        /// トリガに合わせた遅延時間を設定します
        /// </summary>
        public void OffsetGrapghToTriggerDelayTime()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            // The IO lists share the analog offset so both panels stay aligned in time.
            this.measuringDataList_.OffsetX = vm.CalculateStartTimeForTrigger();
            this.measuringIODataList_.OffsetX = this.measuringDataList_.OffsetX;
        }

        /// <summary>
        /// 計測終了時に時間幅を再設定
        /// </summary>
        public void FinishDraw()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            GraphViewModel graphVm = vm.GraphVM;

            double timeScale = graphVm.TimeScale.Value;
            // Places the window so it ends at the last sample: with EndX 5 and a span of 2, the
            // start is 3. ChangeTimeScale then recomputes the scroll range around it.
            this.timeScaleItem_.Scale.Start = this.measuringDataList_[0].EndX - timeScale;
            this.ChangeTimeScale(timeScale);
            for (int i = 0; i < this.measuringDataList_.Count; ++i)
            {
                // MeasureCompletion(0) is applied only to the analog lists.
                this.measuringDataList_[i].MeasureCompletion(0);
            }
        }

        /// <summary>
        /// 計測実行時にトリガスレッショナルホールドを表示します。
        /// </summary>
        public void UpdateTriggerThresholdLine()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            List<ChannelSettingViewModel> chList = vm.ChannelList;
            // トリガレベル用カーソルを非表示にする
            for(int i = 0; i < chList.Count; i++)
            {
                // All threshold markers are hidden first, so at most one is shown afterwards.
                int csrIndex = ConvertToTriggerThresholdLineIndex(i);
                this.graphPanel.GetCursor(csrIndex).Visible = false;
            }

            TriggerSettingViewItem trigSetting = vm.Trigger;

            // With no valid trigger, every marker stays hidden.
            if (!trigSetting.IsValid)
            {
                return;
            }

            ChannelSettingViewModel chTrigger = trigSetting.Target;
            //カーソルの場所を計算
            MeasuringTargetViewItem actualMeasuringItem = chTrigger.ActualMeasuringTarget;
            int csrIndex1 = ConvertToTriggerThresholdLineIndex(chTrigger.Id);
            GraphCursor cursor = this.graphPanel.GetCursor(csrIndex1);
            // The marker height defaults to 0.5 and uses the target's threshold value only when
            // its display value can change.
            double locationDeviceY = 0.5d;
            if (actualMeasuringItem.CanChangeDisplayVaue)
            {
                locationDeviceY = actualMeasuringItem.TriggerThresoldValue;
            }
            cursor.Location = new Point(0.0, locationDeviceY);
            // The marker is shown only if the trigger channel itself is valid.
            cursor.Visible = chTrigger.IsValid;
        }

        #region "グラフ描画系"

        private void InitializeGraphPanel()
        {
            // Clicks on either panel go to the same handler, which converts the position with the
            // analog panel's cursor.
            this.graphPanel.GraphMouseLeftDown += this.Graph_MouseLeftButtonDown;
            this.graphIOPanel.GraphMouseLeftDown += this.Graph_MouseLeftButtonDown;
            this.InitializeTimeScale();
            this.InitializeYRuleScale();
            // The time scale must exist before either panel is initialized, and both panels are
            // given the same time Scale.
            this.graphPanel.Initialize(this.timeScaleItem_.Scale, this.yRuleScale_);
        }
        private void InitializeGraphIOPanel()
        {
            this.InitializeIOYRuleScale();
            this.graphIOPanel.Initialize(this.timeScaleItem_.Scale, this.IOyRuleScale_);
        }

        private void InitializeGraphArea()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;

            // フレーム表示,非表示
            graphPanel.FrameLineType = GraphFrame.LineTypes.Segment;
            // フレームの線の色変更
            graphPanel.FrameColor = ConvertToColor(vm.GraphVM.GraphBorderColor);

            // Replaces both data lists with empty ones; InitializeGraphIOArea replaces the IO list
            // again.
            this.measuringDataList_ = new MultiDeltaDataList();
            this.measuringIODataList_ = new MultiIODataList();
            // 量子化幅の設定
            this.measuringDataList_.DeltaX = 0.002;

            // Builds one scroll group and one data list per channel item, so chScaleItems_ must
            // already hold the four items.
            List<ScrollGroup> scrollGroupList = this.CreateScrollGroupList(this.timeScaleItem_.Scale);
            
            // 軸順入れ替え
            this.graphPanel.Add(scrollGroupList[1]);
            // Group 1 is added before group 0, which is why ConvertToGraphIndex swaps 0 and 1.
            this.graphPanel.Add(scrollGroupList[0]);
            this.graphPanel.Add(scrollGroupList[2]);
            this.graphPanel.Add(scrollGroupList[3]);
            

            // スクロールグループのスケールを設定.
            Scale chScale = this.chScaleItems_[0].Scale;
            // Channel indices 0 and 1 put their labels on the left, and indices 2 and 3 on the
            // right. Only indices 0 and 2 get the -1000 to 1000 range here.
            chScale.DirectionType = Scale.DirectionTypes.DirectionLEFT;
            this.InitializeChannelScaleRange(chScale);

            this.chScaleItems_[1].Scale.DirectionType = Scale.DirectionTypes.DirectionLEFT;

            Scale chScale3 = this.chScaleItems_[2].Scale;
            chScale3.DirectionType = Scale.DirectionTypes.DirectionRIGHT;
            this.InitializeChannelScaleRange(chScale3);

            this.chScaleItems_[3].Scale.DirectionType = Scale.DirectionTypes.DirectionRIGHT;

            // The scale layout is computed only after all directions are set.
            this.graphPanel.LayoutScale();
            // カーソルを追加.
            // ScrollGroupを指定する
            this.InitializeCursor(this.graphPanel, this.graphIOPanel);

            // スレッショルドカーソルのマークを作成
            Symbol markCircle = this.CreateTriggerThresholdCursorMark();

            // スクロールグループの座標と同じ位置にカーソルを追加

            List<ChannelSettingViewModel> chList = vm.ChannelList;
            // Runs after InitializeCursor has added cursors 0 and 1, so the threshold marker added
            // for channel i lands at cursor index i + 2, as ConvertToTriggerThresholdLineIndex
            // expects.
            for (int i = 0; i < this.chScaleItems_.Count; i++)
            {
                int legendIndex = ConvertToGraphExplanationIndex(i);
                int graphIndex = ConvertToGraphIndex(i);
                ScrollGroup scrollGroup = this.graphPanel[graphIndex];
                GraphAttribute attribute = scrollGroup[0].Attribute;
                ChannelSettingViewModel channel = chList[i];
                bool isValid = channel.IsValid;
                // An invalid channel hides both its Y scale and its line.
                scrollGroup.YScale.Visible = isValid;
                attribute.Visible = isValid;
                GraphLegendViewModel legend = vm.Legends[legendIndex];
                UpdateGraphExplanation(legend, channel);
                // The legend receives the channel's draw attribute so it can show the line's
                // appearance.
                legend.DrawAttribute = attribute;

                // トリガスレッショナルホールド.
                GraphCursor cursor = new GraphCursor(markCircle, scrollGroup);
                this.graphPanel.AddCursor(cursor);
            }
        }
        private void InitializeGraphIOArea()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;

            // フレーム表示,非表示
            graphIOPanel.FrameLineType = GraphFrame.LineTypes.Segment;
            // フレームの線の色変更
            graphIOPanel.FrameColor = ConvertToColor(vm.GraphVM.GraphBorderColor);

            // The new IO list replaces the one InitializeGraphArea created. Its spacing is set to
            // the 0.002 default here until DrawInitGraph or ClearGraph changes it.
            this.measuringIODataList_ = new MultiIODataList();
            // 量子化幅の設定
            this.measuringIODataList_.DeltaX = 0.002;

            List<ScrollGroup> scrollGroupList = this.CreateIOScrollGroupList(this.timeScaleItem_.Scale);
            // IO groups are added in list order, with no swap. Eight groups are added, so the list
            // must contain at least eight items.
            this.graphIOPanel.Add(scrollGroupList[0]);
            this.graphIOPanel.Add(scrollGroupList[1]);
            this.graphIOPanel.Add(scrollGroupList[2]);
            this.graphIOPanel.Add(scrollGroupList[3]);
            this.graphIOPanel.Add(scrollGroupList[4]);
            this.graphIOPanel.Add(scrollGroupList[5]);
            this.graphIOPanel.Add(scrollGroupList[6]);
            this.graphIOPanel.Add(scrollGroupList[7]);
        }

        private void InitializeTimeScale()
        {
            // The initial window is -2 to 0 (Start -2, Span 2), split into 20 divisions.
            Scale timeScale = new Scale();
            timeScale.Div = 20;
            timeScale.MaxScaleDiv = 10;
            timeScale.MinScaleSpan = 45;
            timeScale.ScaleTextWidth = 28;
            timeScale.Label = "Time(sec)";
            timeScale.Start = -2.0;
            timeScale.Span = 2;
            timeScale.TickStringNum = 4;

            // Pairs the scale with timeScrollBar; every time-range method reaches that bar through
            // this item.
            this.timeScaleItem_ = new ScaleItem(this.timeScrollBar, timeScale);
        }

        private void InitializeYRuleScale()
        {
            this.yRuleScale_.Div = 20;
            this.yRuleScale_.MaxScaleDiv = 4;
            this.yRuleScale_.MinScaleSpan = 0;
            this.yRuleScale_.ScaleTextWidth = 28;
            this.yRuleScale_.Label = null;
            // A fixed rule from -1 to 1, drawn on the left.
            this.yRuleScale_.Start = -1.0;
            this.yRuleScale_.Span = 2.0;
            this.yRuleScale_.DirectionType = Scale.DirectionTypes.DirectionLEFT;
            this.yRuleScale_.Visible = true;
        }
        private void InitializeIOYRuleScale()
        {
            this.IOyRuleScale_.Div = 20;
            this.IOyRuleScale_.MaxScaleDiv = 4;
            this.IOyRuleScale_.MinScaleSpan = 0;
            this.IOyRuleScale_.ScaleTextWidth = 28;
            this.IOyRuleScale_.Label = null;
            // The IO rule covers -15 to 2 (Start -15, Span 17).
            this.IOyRuleScale_.Start = -15.0;
            this.IOyRuleScale_.Span = 17;
            this.IOyRuleScale_.DirectionType = Scale.DirectionTypes.DirectionLEFT;
            this.IOyRuleScale_.Visible = true;
        }

        private void InitializeChannelScale(int index)
        {
            Scale scale = this.chScaleItems_[index].Scale;
            scale.Div = 20;
            scale.MaxScaleDiv = 4;
            scale.MinScaleSpan = 0;
            scale.ScaleTextWidth = 28;
            // The label is built from the channel number and unit, and the text colour from the
            // channel's line colour. The -1 to 1 range set here is replaced when the channel
            // scales are matched to the measuring targets.
            scale.Label = this.CreateChannelScaleName(index);
            scale.Start = -1.0;
            scale.Span = 2.0;
            scale.Visible = true;
            scale.DoCalTick = false;
            scale.TickStringType = Scale.TickStringTypes.Float;
            scale.StringColor = this.GetChannelLineColor(index);
        }

        private void InitializeIOChannelScale(int index)
        {
            Scale scale = this.chIOScaleItems_[index].Scale;
            scale.Div = 20;
            scale.MaxScaleDiv = 4;
            scale.MinScaleSpan = 0;
            scale.ScaleTextWidth = 28;
            scale.Start = -1.0;
            scale.Span = 2.0;
            scale.Visible = true;
            scale.DoCalTick = false;
            scale.TickStringType = Scale.TickStringTypes.Float;
            scale.StringColor = this.GetChannelLineColor(index);
        }

        private List<ScrollGroup> CreateScrollGroupList(Scale timeScale)
        {
            List<ScrollGroup> scrollGroupList = new List<ScrollGroup>();
            for (int i = 0; i < this.chScaleItems_.Count; i++)
            {
                // Each channel gets its own MultiDeltaData at index i, so the data list index
                // matches the channel index.
                this.measuringDataList_.Add(new MultiDeltaData());
                this.measuringDataList_[i].LastXisZero = true;
                InitializeChannelScale(i);
                Scale scale = this.chScaleItems_[i].Scale;

                // 共有するタイムスケールと, チャンネルスケールでオブジェクトを作成.
                ScrollGroup scrollGroup = new ScrollGroup(timeScale, scale);

                // The graph draws from the list held in measuringDataList_, so refilling that list
                // changes what appears on screen.
                DataGraph dataGraph = new DataGraph(this.measuringDataList_[i]);
                dataGraph.Attribute.Color = this.GetChannelLineColor(i);
                dataGraph.Attribute.Thickness = 2;

                // 表示するデータを質量化データに.
                scrollGroup.Add(dataGraph);
                scrollGroupList.Add(scrollGroup);
            }
            return scrollGroupList;
        }
        private List<ScrollGroup> CreateIOScrollGroupList(Scale timeScale)
        {
            List<ScrollGroup> scrollGroupList = new List<ScrollGroup>();
            for (int i = 0; i < this.chIOScaleItems_.Count; i++)
            {
                // Same pattern for the IO traces, but their scales are used as they are, without
                // InitializeChannelScale.
                this.measuringIODataList_.Add(new MultiIOData());
                this.measuringIODataList_[i].LastXisZero = true;
                Scale scale = this.chIOScaleItems_[i].Scale;

                // 共有するタイムスケールと, チャンネルスケールでオブジェクトを作成.
                ScrollGroup scrollGroup = new ScrollGroup(timeScale, scale);

                DataGraph dataGraph = new DataGraph(this.measuringIODataList_[i]);
                // GetChannelLineColor wraps indices above 3, so IO trace 4 shares the colour of
                // channel index 0.
                dataGraph.Attribute.Color = GetChannelLineColor(i);
                dataGraph.Attribute.Thickness = 2;

                // 表示するデータを質量化データに.
                scrollGroup.Add(dataGraph);
                scrollGroupList.Add(scrollGroup);
            }
            return scrollGroupList;
        }

        private void InitializeChannelScaleRange(Scale scale)
        {
            // Range -1000 to 1000, with MinStart and MaxSpan keeping scrolling and zooming inside
            // it.
            scale.MaxSpan = 2000;
            scale.Span = 2000;
            scale.MinStart = -1000;
            scale.Start = -1000;
        }

        private void InitializeCursor(GraphPanel graphPanel)
        {
            List<GraphSettingCursorViewItem> cursorList = (this.DataContext as OscilloscopeViewModel).GraphSetting.LineColorCursorList;
            GraphCursor cursorA = new GraphCursor(
                new Symbol(Symbol.SymbolTypes.BarX)
                {
                    Attribute = { Color = OscilloscopeWindow.ConvertToColor(cursorList[0].LineColor.Color) } }
                , graphPanel[0]);
            graphPanel.AddCursor(cursorA);

            GraphCursor cursorB = new GraphCursor(
                new Symbol(Symbol.SymbolTypes.BarX)
                { Attribute = { Color = OscilloscopeWindow.ConvertToColor(cursorList[1].LineColor.Color) } }
                , graphPanel[0]);
            graphPanel.AddCursor(cursorB);
        }
        private void InitializeCursor(GraphPanel graphPanel, GraphPanel graphIOPanel)
        {
            List<GraphSettingCursorViewItem> cursorList = (this.DataContext as OscilloscopeViewModel).GraphSetting.LineColorCursorList;
            // Adds A before B on each panel, giving index 0 for A and 1 for B;
            // CursorLineColorPropertyChanged and UpdateCursor rely on this. Analog cursors use
            // BarX symbols, while the IO cursors use BarY.
            GraphCursor cursorA = new GraphCursor(
                new Symbol(Symbol.SymbolTypes.BarX)
                { Attribute = { Color = OscilloscopeWindow.ConvertToColor(cursorList[0].LineColor.Color) } }
                , graphPanel[0]);
            graphPanel.AddCursor(cursorA);

            GraphCursor cursorB = new GraphCursor(
                new Symbol(Symbol.SymbolTypes.BarY)
                { Attribute = { Color = OscilloscopeWindow.ConvertToColor(cursorList[0].LineColor.Color) } }
                , graphPanel[0]);
            graphIOPanel.AddCursor(cursorB);

            GraphCursor cursorA1 = new GraphCursor(
                new Symbol(Symbol.SymbolTypes.BarX)
                { Attribute = { Color = OscilloscopeWindow.ConvertToColor(cursorList[1].LineColor.Color) } }
                , graphPanel[0]);
            graphPanel.AddCursor(cursorA1);

            GraphCursor cursorB1 = new GraphCursor(
                new Symbol(Symbol.SymbolTypes.BarY)
                { Attribute = { Color = OscilloscopeWindow.ConvertToColor(cursorList[1].LineColor.Color) } }
                , graphPanel[0]);
            graphIOPanel.AddCursor(cursorB1);
        }

        private Symbol CreateTriggerThresholdCursorMark()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            // InitializeGraphArea passes this single symbol to every channel's threshold cursor.
            Symbol markCircle = new Symbol(Symbol.SymbolTypes.Circle);
            GraphAttribute attribute = markCircle.Attribute;
            ViewItemColor color = vm.GraphSetting.TriggerThresholdColor.Color;
            attribute.Color = OscilloscopeWindow.ConvertToColor(color);
            attribute.Thickness = vm.GraphVM.TriggerThresholdThickness;
            return markCircle;
        }

        /// <summary>
        /// 設定情報変更時のイベントを追加
        /// </summary>
        /// <param name="graphSettingVm">GraphSettingViewModel</param>
        private void AddEventGraphSetting(GraphSettingViewModel graphSettingVm)
        {
            graphSettingVm.PropertyChanged += this.GraphSettingPropertyChanged;
            // Subscribes to the items present at this moment; RemoveEventGraphSetting walks the
            // same lists to undo it.
            foreach (GraphSettingChannelViewItem legend in graphSettingVm.LineColorChannelList)
            {
                legend.PropertyChanged += this.ChannelLineColorPropertyChanged;
            }
            foreach (GraphSettingCursorViewItem cursor in graphSettingVm.LineColorCursorList)
            {
                cursor.PropertyChanged += this.CursorLineColorPropertyChanged;
            }
        }

        /// <summary>
        /// 設定情報変更時のイベントを削除
        /// </summary>
        /// <param name="graphSettingVm">GraphSettingViewModel</param>
        private void RemoveEventGraphSetting(GraphSettingViewModel graphSettingVm)
        {
            // Must mirror AddEventGraphSetting exactly, so no handler stays attached after the
            // window closes.
            graphSettingVm.PropertyChanged -= this.GraphSettingPropertyChanged;
            foreach (GraphSettingChannelViewItem legend in graphSettingVm.LineColorChannelList)
            {
                legend.PropertyChanged -= this.ChannelLineColorPropertyChanged;
            }
            foreach (GraphSettingCursorViewItem cursor in graphSettingVm.LineColorCursorList)
            {
                cursor.PropertyChanged -= this.CursorLineColorPropertyChanged;
            }
        }

        private string CreateChannelScaleName(int chIndex)
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            return CreateChannelScaleName(vm.ChannelList[chIndex]);
        }

      
        private string CreateChannelScaleName(ChannelSettingViewModel channel)
        {
            string chScaleName = string.Empty;
            string chString = channel.ChannelNo;
            // The unit caption decides the label: CH2 with unit % gives "CH2 (%)", and an empty
            // unit gives just "CH2".
            string unitstring = channel.ActualMeasuringTarget.Unit.Caption;

            if (String.IsNullOrEmpty(unitstring))
            {
                chScaleName = chString;
            }
            else
            {
                chScaleName = String.Format("{0} ({1})", chString, unitstring);
            }


            return chScaleName;
        }

        private static string ConvertToGraphExplanation(ChannelSettingViewModel channel)
        {
            MeasuringTargetViewItem target = channel.ActualMeasuringTarget;
            string explanationStr = target.Caption;
            // The device name replaces the target caption when a device type is selectable and a
            // name is set.
            if (target.CanSelectDeviceType && !String.IsNullOrEmpty(target.DeviceName))
            {
                explanationStr = target.DeviceName;
            }
            // For CH4 with IO expansion, the caption comes from the selected IO target. Selections
            // 0 to 3 read the first target list and higher ones the second, with selectedIndexCh
            // giving the item inside that list.
            if (channel.ChannelNo == "CH4" && channel.IsIOExpansion)
            {
                if (channel.selectedIndex < 4)
                {
                    explanationStr = channel.MeasuringTargetList[0].TargetList[channel.selectedIndexCh[channel.selectedIndex]].Caption;
                }
                else
                {
                    explanationStr = channel.MeasuringTargetList[1].TargetList[channel.selectedIndexCh[channel.selectedIndex]].Caption;
                }
            }
            // Example: CH1 with caption Torque gives "CH1:Torque".
            return String.Format("{0}:{1}", channel.ChannelNo, explanationStr);
        }

        private static string ConvertToGraphExplanationSupplement(MeasuringTargetViewItem item)
        {
            // No selectable device type means no supplement text.
            if (!item.CanSelectDeviceType)
            {
                return String.Empty;
            }

            string format = String.Empty;
            // The format is chosen by whether a device name exists and by word or long access,
            // then filled with the device type caption and the device number.
            if (string.IsNullOrEmpty(item.DeviceName))
            {
                format = LanguageXmlSettings.getValue("oscGraphDeviceAddressFormatNone");
            }
            else if(item.IsWordAccess)
            {
                format = LanguageXmlSettings.getValue("oscGraphDeviceAddressFormatWord");
            }
            else
            {
                format = LanguageXmlSettings.getValue("oscGraphDeviceAddressFormatLong");
            }

            return String.Format(format, item.DeviceType.Caption, item.DeviceNoValue);
        }

        private Color GetChannelLineColor(int index)
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            // IO traces 4 to 7 reuse the colours of channels 0 to 3; for example, index 6 reads
            // entry 2.
            if (index > 3)
            {
                index -= 4;
            }
            return ConvertToColor(vm.GraphSetting.LineColorChannelList[index].LineColor.Color);
        }

        private static Color ConvertToColor(ViewItemColor itemColor)
        {
            // A new converter is created for each call, with the parameter, target type and
            // culture passed as null.
            ViewItemColorToColorConverter converter = new ViewItemColorToColorConverter();
            return (Color)converter.Convert(itemColor, null, null, null);
        }

        /// <summary>
        /// グラフのスケールの表示範囲を更新する
        /// </summary>
        /// <param name="chIndex">対象のチャンネル</param>
        /// <param name="displayMaxValue">最大値</param>
        public void UpdateGraphScale(int chIndex, double displayMaxValue)
        {
            int graphIndex = ConvertToGraphIndex(chIndex);
            Scale scale = this.graphPanel[graphIndex].YScale;
            // Builds a range that is symmetric around zero: 500 gives Start -500 and Span 1000,
            // while MinStart and MaxSpan keep scrolling and zooming inside it.
            scale.Start = -displayMaxValue;
            scale.MinStart = -displayMaxValue;
            double span = Math.Abs(displayMaxValue) * 2.0;
            scale.MaxSpan = span;
            scale.Span = span;
        }

        /// <summary>
        /// 設定情報のスケールを計測情報に合わせて更新
        /// </summary>
        public void MatchChannnelScaleToMeasuringTarget()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            for (int ch = 0; ch < vm.ChannelList.Count; ++ch)
            {
                ChannelSettingViewModel channel = vm.ChannelList[ch];
                MeasuringTargetViewItem target = channel.ActualMeasuringTarget;
                MeasurementTypes measurementType = target.MeasurementType;
                // Scaled channels get a range from the target's display maximum, signal channels
                // switch to an on/off scale with a fixed offset, and other types keep their
                // current scale.
                if (channel.UsesScale)
                {
                    this.UpdateScale(ch, target.DisplayMaxValue);
                }
                else if (measurementType == MeasurementTypes.Signal)
                {
                    this.ChangeScaleOnOff(ch);
                    this.UpdateOffset(ch);
                }
            }
        }

        /// <summary>
        /// 指定したチャンネルのスケールをオン・オフに変更
        /// </summary>
        /// <param name="index">対象のチャンネル</param>
        private void ChangeScaleOnOff(int index)
        {
            // スケールの変更.
            ScaleItem item = this.chScaleItems_[index];
            Scale scale = item.Scale;
            // If the scale is already on/off it is not reset, so repeated calls keep the current
            // position.
            if(scale.TickStringType == Scale.TickStringTypes.OnOff)
            {
                return;
            }

            ScrollBar scrollBar = item.ScrollBar;
            scale.TickStringType = Scale.TickStringTypes.OnOff;

            double minStart = -9d;
            double maxStart = 10d;
            double span = 0.5263157894736842d;
            // Fixed range -9 to 10. Each channel starts 1.5 lower than the one before: index 0 at
            // 4.5 and index 3 at 0, so the traces are offset from one another.
            scale.SetScaleAndScroll(minStart, maxStart, span, scrollBar);
            scale.Start = 1.5d * (3 - index);
            // The thumb is placed the same distance from the bar's minimum as the scale start.
            scrollBar.Value = scrollBar.Minimum + scale.Start;
        }

        /// <summary>
        /// 指定したチャンネルのオフセットを更新
        /// </summary>
        /// <param name="index">対象のチャンネル</param>
        private void UpdateOffset(int index)
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            ChannelSettingViewModel channel = vm.ChannelList[index];
            ChannelScaleViewItem offset = channel.Offset;
            int offsetValue = (int)offset.Scale.Value;
            ScaleItem item = this.chScaleItems_[index];
            Scale scale = item.Scale;
            ScrollBar scrollBar = item.ScrollBar;
            // Integer division: an offset of 50 gives -50 / 20 = -2, so the start is -7; an offset
            // of 30 gives -1, so the start is -6.
            double start = -offsetValue / 20 - 5;
            scale.SetScaleAndScroll(-9, 10, 0, scrollBar);
            // Setting Maximum equal to Minimum leaves the bar with no travel, so the position
            // comes only from the offset setting.
            scrollBar.Maximum = scrollBar.Minimum;
            scale.Start = start;
            // This channel's threshold marker (cursor index + 2) is reset to height 0.5.
            this.graphPanel.GetCursor(index + 2).Location = new Point(0.0, 0.5);
        }

        /// <summary>
        /// IO信号スケール更新
        /// </summary>
        private void UpdateIOOffset()
        {
            for (int i = 0; i < this.chIOScaleItems_.Count; ++i)
            {
                ScaleItem item = this.chIOScaleItems_[i];
                Scale scale = item.Scale;
                ScrollBar scrollBar = item.ScrollBar;
                // Each IO bar is pinned the same way as an offset channel: a fixed range and no
                // travel.
                scale.SetScaleAndScroll(-9, 10, 0, scrollBar);
                scrollBar.Maximum = scrollBar.Minimum;
            }
        }

        /// <summary>
        /// 指定したチャンネルのスケールを更新
        /// </summary>
        /// <param name="index">対象のチャンネル</param>
        /// <param name="displayMaxValue">最大値 </param>
        private void UpdateScale(int index, double displayMaxValue)
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            ScaleItem item = this.chScaleItems_[index];
            Scale scale = item.Scale;
            ScrollBar scrollBar = item.ScrollBar;

            double displayRate = vm.ChannelList[index].Scale.Scale.Value;

            // 1ディビジョンの間隔
            double hUnitSpan = 0.01 * displayRate;
            // displayMaxValue < 0 というありえない場合に補正
            if (displayMaxValue < 0)
            {
                // Used when ChannelScaleChanged passes -1: a MaxSpan of 2000 gives a display
                // maximum of 1000.
                displayMaxValue = scale.MaxSpan / 2;
            }

            // ディビジョン幅の計算
            double hSpan = displayMaxValue * 0.5 * hUnitSpan;
            // The tick text type depends on the digits before the decimal point of half the range
            // times one division. A rate of 100 gives 1 per division; a display maximum of 3 then
            // gives hSpan 1.5, with the point at position 1, so Integer1 is used, while 300 gives
            // 150, with no point, so Float is used. hSpan.ToString() follows the current culture's
            // decimal separator.
            int pointIndex = hSpan.ToString().IndexOf('.');
            if (1 < pointIndex)
            {
                scale.TickStringType = Scale.TickStringTypes.Float;
            }
            else if (pointIndex == 1)
            {
                scale.TickStringType = Scale.TickStringTypes.Integer1;
            }
            else
            {
                scale.TickStringType = Scale.TickStringTypes.Float;
            }

            // The scroll handlers are muted while SetScaleAndScroll moves the bar, so the bar
            // change neither scrolls the scale again nor redraws.
            this.canScroll_ = false;
            scale.SetScaleAndScroll(-displayMaxValue, displayMaxValue, hUnitSpan, scrollBar);
            this.canScroll_ = true;
        }

        /// <summary>
        /// 時間スケールを変更。
        /// </summary>
        /// <param name="timeSpan">変更先のスケールの時間幅</param>
        private void ChangeTimeScale(double timeSpan)
        {
            this.canScroll_ = false;
            Scale scale = this.timeScaleItem_.Scale;
            scale.Span = timeSpan;
            ScrollBar scrollBar = this.timeScaleItem_.ScrollBar;
            // The old viewport size is the previous span, which is needed below to keep the right
            // edge of the window fixed.
            double oldtimeSpan = scrollBar.ViewportSize;
            scrollBar.ViewportSize = timeSpan;
            // The scroll range ends where the window's right edge reaches channel 1's last sample.
            double max = this.measuringDataList_[0].EndX - timeSpan;
            double min = this.CalcTimeMin(max);
            this.UpdateTimeScrollBarChange(timeSpan);
            scrollBar.Minimum = min;
            scrollBar.Maximum = max;
            // Keeps the window's end where it was; see CalcTimeScrollBarValue for a worked
            // example.
            double value = this.CalcTimeScrollBarValue(scrollBar.Value, oldtimeSpan, timeSpan, min, max);
            scrollBar.Value = value;
            scale.Start = value;
            this.canScroll_ = true;
        }

        private void ChangeTimeScaleForContinuousTrigger(double timeSpan)
        {
            this.canScroll_ = false;
            Scale scale = this.timeScaleItem_.Scale;
            scale.Span = timeSpan;
            ScrollBar scrollBar = this.timeScaleItem_.ScrollBar;
            scrollBar.ViewportSize = timeSpan;
            // The maximum comes from the delay plus the measurement time, because data is still
            // arriving.
            double max = this.CalcTimeMaxForContinuousTrigger(timeSpan);
            double min = this.CalcTimeMin(max);
            double oldRange = this.timeScrollBar.Maximum - this.timeScrollBar.Minimum;
            this.timeScrollBar.Minimum = min;
            this.timeScrollBar.Maximum = max;
            this.UpdateTimeScrollBarChange(timeSpan);

            double range = max - min;
            // Example: an old range of 10 with value 5 and a new range of 4 gives 2, keeping the
            // relative position. A zero new range puts the start at max, and growing from zero
            // restores the last start set by the time bar, but no lower than min.
            if (oldRange != 0 && range != 0)
            {
                scrollBar.Value = scrollBar.Value * range / oldRange;
            }
            else if (range == 0)
            {
                scale.Start = max;
            }
            else if (oldRange == 0)
            {
                scale.Start = Math.Max(this.prevTimeScaleStart_, min);
            }
            this.canScroll_ = true;
        }

        /// <summary>
        /// 時間スケールの長さを変更時、スクロールバーの値を再計算.
        /// </summary>
        /// <param name="oldValue">スクロールバーの値</param>
        /// <param name="oldtimeSpan">以前の時間幅</param>
        /// <param name="newTimeSpan">新しく設定した時間幅</param>
        /// <param name="min">新しく計算したスクロールバーの小さい方の値</param>
        /// <param name="max">新しく設定した大きい方の値</param>
        /// <returns>時間スケールの再計算した値</returns>
        private double CalcTimeScrollBarValue(double oldValue, double oldtimeSpan, double newTimeSpan, double min, double max)
        {
            // Keeps start plus span constant: value 3, old span 2 and new span 1 give 4, so the
            // window still ends at 5. The result is then clamped to min and max.
            double value = oldValue - newTimeSpan + oldtimeSpan;
            if (value < min)
            {
                value = min;
            }
            if (max < value)
            {
                value = max;
            }
            return value;
        }

        /// <summary>
        /// 連続トリガー計測時の時間スケールの高い方の値を返します。
        /// </summary>
        /// <param name="timeScale">スケール</param>
        /// <returns>連続トリガー計測時の時間スケールの高い方の値</returns>
        private double CalcTimeMaxForContinuousTrigger(double timeScale)
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            // Same formula as UpdateTimeRangeForTriggerOn.
            return vm.Trigger.DelayTimeValue + vm.Measurement.MeasurementTime.Value - timeScale;
        }

        /// <summary>
        /// 時間スケールの低い方の値を返します。
        /// </summary>
        /// <param name="max">高い方の値</param>
        /// <returns>時間スケールの低い方の値</returns>
        private double CalcTimeMin(double max)
        {
            // Example: channel 1 starting at 0, with max 0.001 and DeltaX 0.002, gives a min equal
            // to max, which leaves a zero range.
            double value = Math.Min(this.measuringDataList_[0].StartX, max);
            if (max - value <= this.measuringDataList_.DeltaX)
            {
                value = max;    // 1ステップ差分なかったら、最大値がスクロールバーのMaxに来たことにする
            }
            return value;
        }
        /// <summary>
        /// タイムスクロールバーの変化量を更新します。
        /// </summary>
        /// <param name="timeScale">スケール</param>
        private void UpdateTimeScrollBarChange(double timeScale)
        {
            ScrollBar scrollBar = this.timeScaleItem_.ScrollBar;
            // A span of 2 gives a page step of 1 and an arrow step of 0.1.
            scrollBar.LargeChange = timeScale / 2;
            scrollBar.SmallChange = timeScale / 20;
        }

        private void UpdateTriggerThresholdColor(LineColorViewItem triggerThresholdColor)
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            int chCount = vm.ChannelList.Count;
            for (int ch = 0; ch < chCount; ++ch)
            {
                // Colours each channel's threshold marker, found at index ch + 2.
                int cursorIndex = ConvertToTriggerThresholdLineIndex(ch);
                Symbol symbol = this.graphPanel.GetCursor(cursorIndex).Symbol;
                symbol.Attribute.Color = ConvertToColor(triggerThresholdColor.Color);
            }
            Redraw();
        }

        private void UpdateDrawOrder(ObservableCollection<OrderViewItem> drawOrderList)
        {
            int[] orders = new int[drawOrderList.Count];
            for (int i = 0; i < orders.Length; i++)
            {
                // Each ChNo goes through the 0/1 swap to reach its graph group index.
                orders[i] = ConvertToGraphIndex(drawOrderList[i].ChNo);
            }
            this.graphPanel.SetDisplayOrder(orders, true);
            this.Redraw();
        }

        private void DrawGraph(GraphDataQueue graphDataQueue)
        {
            // 前回描いた分、クリアしている
            for (int ch = 0; ch < this.measuringDataList_.Count; ++ch)
            {
                // OffsetX is saved and restored around Clean, so only the samples are dropped.
                MultiDeltaData data = this.measuringDataList_[ch];
                double offsetX = data.OffsetX;
                data.Clean();
                data.OffsetX = offsetX;
            }

            // グラフに描画する
            int queueCount = graphDataQueue.DataCount;
            // Exactly the count read beforehand is dequeued, so items added during the loop stay
            // for the next update. Value j of each sample goes to channel j.
            for (int i = 0; i < queueCount; ++i)
            {
                GraphData graphData = graphDataQueue.Dequeue();
                double[] arrayData = graphData.ChannelDataList;
                for (int j = 0; j < arrayData.Length; ++j)
                {
                    this.measuringDataList_[j].Add(arrayData[j]);
                }
            }
        }

        private void DrawGraph(GraphDataQueue graphDataQueue, GraphIODataQueue graphioDataQueue)
        {
            // 前回描いた分、クリアしている
            for (int ch = 0; ch < this.measuringDataList_.Count; ++ch)
            {
                MultiDeltaData iodata = this.measuringDataList_[ch];
                double offsetX = iodata.OffsetX;
                iodata.Clean();
                iodata.OffsetX = offsetX;
            }

            // グラフに描画する
            int queueCount = graphDataQueue.DataCount;
            for (int i = 0; i < queueCount; ++i)
            {
                GraphData graphData = graphDataQueue.Dequeue();
                double[] arrayData = graphData.ChannelDataList;
                for (int j = 0; j < arrayData.Length; ++j)
                {
                    this.measuringDataList_[j].Add(arrayData[j]);
                }
            }

            // 前回描いた分、クリアしている
            for (int ch = 0; ch < this.measuringIODataList_.Count; ++ch)
            {
                // The IO lists are cleared and refilled from their own queue in the same way.
                MultiIOData data = this.measuringIODataList_[ch];
                double offsetX = data.OffsetX;
                data.Clean();
                data.OffsetX = offsetX;
            }

            queueCount = graphioDataQueue.DataCount;
            for (int i = 0; i < queueCount; ++i)
            {
                GraphIOData graphData = graphioDataQueue.Dequeue();
                double[] arrayData = graphData.ChannelDataList;
                for (int j = 0; j < arrayData.Length; ++j)
                {
                    this.measuringIODataList_[j].Add(arrayData[j]);
                }
            }
        }

        private void Redraw()
        {
            // Drawing is skipped while measuring, except during continuous trigger.
            if (this.IsMeasureing() && !this.IsDuringContinuousTrigger())
            {
                return;
            }

            Draw();
        }

        /// <summary>
        /// 現状が 計測中か？
        /// </summary>
        /// <returns>計測中 or NOT</returns>
        private bool IsMeasureing()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            return vm.IsMeasuring;
        }

        /// <summary>
        /// 現状が連続トリガーで計測中か？
        /// </summary>
        /// <returns>連続トリガで計測中かNOT</returns>
        private bool IsDuringContinuousTrigger()
        {
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            TriggerSettingViewItem trigger = vm.Trigger;
            // Continuous trigger counts only while measuring, so Redraw skips exactly when
            // measuring without continuous trigger.
            return this.IsMeasureing() && trigger.IsValidContinuous;
        }

        /// <summary>
        /// 計測データが存在するか調べる
        /// </summary>
        /// <returns>計測データが存在するか</returns>
        private bool ExistsMeasuringData()
        {
            // False until InitializeGraphArea has built the lists and channel 1 holds at least one
            // sample.
            return this.measuringDataList_ != null && 0 < this.measuringDataList_.Count &&
                this.measuringDataList_[0] != null && 0 < this.measuringDataList_[0].Count;
        }
        #endregion

        #endregion

        #region カーソル機能処理
        /// <summary>
        /// カーソル表示を初期化
        /// </summary>
        /// <param name="cursorVm">カーソルViewModel</param>
        private void UpdateCursorInit(CursorViewModel cursorVm)
        {
            // Applies only when the loaded data specifies cursor attributes; each cursor with a
            // valid time is then selected through the view model.
            if (cursorVm.cursorAttributeSpecified)
            {
                // フォルダビューの場合、選択指定の属性が存在した場合は選択されたものを表示中にする
                for(int i=0; i<cursorVm.CursorList.Count; i++)
                {   //選択されていたらオン
                    if(cursorVm.CursorList[i].Time.IsValid)
                    {
                        cursorVm.UpdateCursorSelect(cursorVm.CursorList[i].Id);
                    }
                }
            }
        }

        private void UpdateScrollInit(GraphViewModel graphVm)
        {
            // Expected order is four channel values followed by the time value at index 4. Index 3
            // also sets every IO bar.
            List<double?> scrollValue = graphVm.GetScrollValue();
            if (scrollValue[0].HasValue)
            {
                SetScrollBarValue(this.ch1ScrollBar, (double)scrollValue[0]);
            }
            if (scrollValue[1].HasValue)
            {
                SetScrollBarValue(this.ch2ScrollBar, (double)scrollValue[1]);
            }
            if (scrollValue[2].HasValue)
            {
                SetScrollBarValue(this.ch3ScrollBar, (double)scrollValue[2]);
            }
            if (scrollValue[3].HasValue)
            {
                SetScrollBarValue(this.ch4ScrollBar, (double)scrollValue[3]);
                SetScrollBarValue(this.ch5ScrollBar, (double)scrollValue[3]);
                SetScrollBarValue(this.ch6ScrollBar, (double)scrollValue[3]);
                SetScrollBarValue(this.ch7ScrollBar, (double)scrollValue[3]);
                SetScrollBarValue(this.ch8ScrollBar, (double)scrollValue[3]);
            }
            if (scrollValue[4].HasValue)
            {
                SetScrollBarValue(this.timeScrollBar, (double)scrollValue[4]);
            }
        }

        private void SetScrollBarValue(ScrollBar scrollBar, double initVal)
        {
            // Values outside the bar's current range are ignored rather than clamped.
            if (scrollBar.Minimum <= initVal && initVal <= scrollBar.Maximum)
            {
                scrollBar.Value = initVal;
            }
        }

        /// <summary>
        /// カーソルが指定された方向へ移動。
        /// </summary>
        /// <param name="isCursorA">カーソルAならtrue</param>
        /// <param name="positionIndex">移動位置のデータのインデックス</param>
        private void SyncMoveCursor(bool isCursorA, int positionIndex)
        {
            // The gap from A to B in samples: B at 0.010 and A at 0.004 with DeltaX 0.002 give 3,
            // so a click that moves A to index 10 puts B at 13.
            int cursorDiffIndex = (int)Math.Round((this.graphPanel.GetCursor(1).Location.X - this.graphPanel.GetCursor(0).Location.X) / this.measuringDataList_.DeltaX);
            int cursorAIndex = 0;
            int cursorBIndex = 0;
            if (isCursorA)
            {
                cursorAIndex = positionIndex;
                cursorBIndex = positionIndex + cursorDiffIndex;
            }
            else
            {
                cursorAIndex = positionIndex - cursorDiffIndex;
                cursorBIndex = positionIndex;
            }
            // SyncUpdateCursorTime shifts the pair back inside the data when either end falls
            // outside.
            this.SyncUpdateCursorTime(cursorAIndex, cursorBIndex);
        }

        /// <summary>
        /// 指定したカーソルの時間を更新
        /// </summary>
        /// <param name="cursor">カーソル</param>
        /// <param name="cursorIndex">カーソルのインデクス</param>
        private void UpdateCursor(CursorViewItemList cursor, int cursorIndex)
        {
            // The time is read from channel 1's sample and mapped back to an index, which is then
            // used for every channel.
            Point cursorPos = this.measuringDataList_[0][cursorIndex];
            double timeDegit = cursorPos.X;
            cursor.Time.Value = timeDegit;
            int valueIndex = this.measuringDataList_[0].GetIndexFromX(timeDegit);
            List<CursorViewItem> chlist = cursor.ChannelValueList;

            // Entry i of the value list reads sample valueIndex from analog list i; the IO values
            // read the same index from the IO lists.
            for (int i = 0; i < chlist.Count; i++)
            {
                Point valuePos = this.measuringDataList_[i][valueIndex];
                chlist[i].Value = valuePos.Y;
            }

            // IOチェンネル対応
            List<CursorViewItem> chIOlist = cursor.ioChannelValueList;

            for (int i = 0; i < chIOlist.Count; i++)
            {
                Point valuePos = this.measuringIODataList_[i][valueIndex];
                chIOlist[i].Value = valuePos.Y;
            }
            int cursorID = cursor.Id;
            GraphCursor targetLineCursor = this.graphPanel.GetCursor(cursorID);
            GraphCursor targetIOCursor = this.graphIOPanel.GetCursor(cursorID);

            // The cursors on both panels share the item's validity.
            targetLineCursor.Visible = cursor.IsValid;
            targetIOCursor.Visible = targetLineCursor.Visible;
            int index = (this.DataContext as OscilloscopeViewModel).CursorVM.SelectedChIndex;
            // When a channel is selected, the analog cursor moves onto that channel's scroll
            // group, so its marker sits on that trace.
            if (0 <= index)
            {
                int graphIndex = ConvertToGraphIndex(index);
                targetLineCursor.ScrollGroup = this.graphPanel[graphIndex];
            }

            // With no channel selected, GetNearDataPoint places the marker below channel 1's
            // range.
            Point pos = this.GetNearDataPoint(timeDegit, index);
            targetLineCursor.Location = pos;
            targetIOCursor.Location = pos;
        }

        /// <summary>
        /// カーソル差分表示を更新
        /// Bカーソルの方を引く値にしている
        /// </summary>
        /// <param name="cursorB">カーソルB</param>
        /// <param name="cursorA">カーソルA</param>
        private void UpdateCursorDiff(CursorViewItemList cursorB, CursorViewItemList cursorA)
        {
            CursorViewItemList diff =
                (this.DataContext as OscilloscopeViewModel).CursorVM.CursorDiff;

            // 時間の差分
            diff.Time.Value = cursorB.Time.ToDifference(cursorA.Time);

            List<CursorViewItem> valueListB = cursorB.ChannelValueList;
            List<CursorViewItem> valueListA = cursorA.ChannelValueList;
            // Every channel difference is B minus A, in the same way as the time difference.
            for (int i = 0; i < valueListB.Count; i++)
            {
                diff.ChannelValueList[i].Value = valueListB[i].ToDifference(valueListA[i]);
            }
        }

        /// <summary>
        /// カーソル内にある値の最大と最小を計算
        /// </summary>
        /// <param name="cursorAIndex">カーソルA</param>
        /// <param name="cursorBIndex">カーソルB</param>
        private void UpdateCursorMinMax(int cursorAIndex, int cursorBIndex)
        {
            CursorViewModel cursorVm = (this.DataContext as OscilloscopeViewModel).CursorVM;
            for (int i = 0; i < this.measuringDataList_.Count; i++)
            {
                double max = 0;
                double min = 0;
                // Min and max between the two cursor indices are computed per channel, analog
                // first and then IO.
                this.measuringDataList_[i].GetMinMaxValue(cursorAIndex, cursorBIndex, out min, out max);
                cursorVm.CursorMin.ChannelValueList[i].Value = min;
                cursorVm.CursorMax.ChannelValueList[i].Value = max;
            }
            // IOチェンネル対応
            for (int i = 0; i < this.measuringIODataList_.Count; i++)
            {
                double max = 0;
                double min = 0;
                this.measuringIODataList_[i].GetMinMaxValue(cursorAIndex, cursorBIndex, out min, out max);
                cursorVm.CursorMin.ioChannelValueList[i].Value = min;
                cursorVm.CursorMax.ioChannelValueList[i].Value = max;
            }
        }

        /// <summary>
        /// 時間計測地点を計算し、カーソルの場所を計算し点を描く
        /// </summary>
        /// <param name="posX">カーソルの時間位置</param>
        /// <param name="chIndex">チャンネルインデクス</param>
        /// <returns>時間計測地点</returns>
        private Point GetNearDataPoint(double posX, int chIndex)
        {
            int valueIndex = 0;
            if (chIndex < 0)
            {
                // Example: a MinStart of -1000 gives Y = -2000, outside the visible range.
                MultiDeltaData refData = this.measuringDataList_[0];
                valueIndex = refData.GetIndexFromX(posX);
                // 非選択時はCh1の一番下に配置する(スケールを見る)
                return new Point(refData[valueIndex].X, this.chScaleItems_[0].Scale.MinStart - 1000);
            }
            else
            {
                MultiDeltaData chData = this.measuringDataList_[chIndex];
                valueIndex = chData.GetIndexFromX(posX);
                // With a channel selected, the marker is that channel's own sample point.
                return chData[valueIndex];
            }
        }

        /// <summary>
        /// カーソルAかカーソルBを移動します.
        /// 操作は、選択されたカーソルによります.
        /// </summary>
        /// <param name="moveIndex">移動する量(データのインデクス)</param>
        private void MoveCursor(int moveIndex)
        {
            List<CursorViewItemList> csrList = (this.DataContext as OscilloscopeViewModel).CursorVM.CursorList;
            CursorViewItemList cursorA = csrList[0];
            CursorViewItemList cursorB = csrList[1];
            // When synchronized, both cursors shift by the same number of samples and are clamped
            // as a pair. Otherwise only the selected cursor moves, and nothing moves if neither is
            // selected.
            if ((this.DataContext as OscilloscopeViewModel).CursorVM.IsSynchronized)
            {
                int indexA = this.CalcCursorTimeIndex(cursorA.Time.Value, moveIndex);
                int indexB = this.CalcCursorTimeIndex(cursorB.Time.Value, moveIndex);
                this.SyncUpdateCursorTime(indexA, indexB);
                return;
            }

            // それぞれのカーソルを操作する場合
            if (cursorA.IsSelected)
            {
                this.UpdateCursorTime(cursorA.Time, moveIndex);
            }
            else if (cursorB.IsSelected)
            {
                this.UpdateCursorTime(cursorB.Time, moveIndex);
            }
        }

        /// <summary>
        /// 計測データの正規化：カーソルのもつ位置を安全な値に(データ配列の要素を超えないように)調整します.
        /// </summary>
        /// <param name="cursorTime">カーソルの持つ時間</param>
        /// <param name="moveIndex">移動する量(指定したデータのインデクスだけ移動)</param>
        private void UpdateCursorTime(CursorViewItem cursorTime, int moveIndex)
        {
            int newIndex = this.CalcCursorTimeIndex(cursorTime.Value, moveIndex);
            // newIndex is clamped here so that it stays within the first and last sample.
            newIndex = Math.Max(0, Math.Min(newIndex, this.measuringDataList_[0].Count - 1));
            // Example: with 100 samples, a request for index 100 gives index 99, and the cursor
            // takes that sample's time.
            cursorTime.Value = this.measuringDataList_[0][newIndex].X;
        }

        private int CalcCursorTimeIndex(double time)
        {
            // Channel 1 is the time reference for all cursor indices.
            return this.measuringDataList_[0].GetIndexFromX(time);
        }

        private int CalcCursorTimeIndex(double time, int moveIndex)
        {
            return this.CalcCursorTimeIndex(time) + moveIndex;
        }

        /// <summary>
        /// AB時間カーソルを同時に操作.
        /// Aカーソルから見て、Bカーソルがどのくらい離れているかを記録し、Aが前後移動(キー操作)した時にも同じ距離を保ちます.
        /// </summary>
        /// <param name="cursorAIndex">カーソルA</param>
        /// <param name="cursorBIndex">カーソルB</param>
        private void SyncUpdateCursorTime(int cursorAIndex, int cursorBIndex)
        {
            // Shifts both up if either is negative, so -2 and 1 become 0 and 3.
            int minIndex = Math.Min(cursorAIndex, cursorBIndex);
            if (minIndex < 0)
            {
                cursorAIndex -= minIndex;
                cursorBIndex -= minIndex;
            }

            // データ配列の要素を超えないように
            int maxIndex = Math.Max(cursorAIndex, cursorBIndex);
            MultiDeltaData refData = this.measuringDataList_[0];
            int maxDataCount = refData.Count;
            // Shifts both down if either passes the end: with 100 samples, 98 and 101 become 96
            // and 99.
            if (maxDataCount <= maxIndex)
            {
                cursorAIndex += (maxDataCount - 1 - maxIndex);
                cursorBIndex += (maxDataCount - 1 - maxIndex);
            }

            List<CursorViewItemList> csrList = (this.DataContext as OscilloscopeViewModel).CursorVM.CursorList;
            csrList[0].Time.Value = refData[cursorAIndex].X;
            csrList[1].Time.Value = refData[cursorBIndex].X;
        }

        private void GetCursorPositions(int chIndex, out int cursorAIndex, out int cursorBIndex)
        {
            // -1 marks an invalid cursor; valid cursors get indices computed on the given
            // channel's data.
            cursorAIndex = -1;
            cursorBIndex = -1;
            List<CursorViewItemList> csrList = (this.DataContext as OscilloscopeViewModel).CursorVM.CursorList;
            CursorViewItemList cursorA = csrList[0];
            CursorViewItemList cursorB = csrList[1];
            MultiDeltaData dataList = this.measuringDataList_[chIndex];
            if (cursorA.IsValid)
            {
                double time = cursorA.Time.Value;
                cursorAIndex = dataList.GetIndexFromX(time);
            }
            if (cursorB.IsValid)
            {
                double time = cursorB.Time.Value;
                cursorBIndex = dataList.GetIndexFromX(time);
            }
        }
        #endregion

        #region 波形保存.印刷系
        private void CalculateLoadFactor(OscilloscopeDataSet oscDataSet)
        {
            // These defaults stay when there are no samples, no channel that can calculate a load
            // factor, or an invalid cursor.
            oscDataSet.LoadFactorValue = INVALID_DATA;
            oscDataSet.LoadFactorUnit = INVALID_DATA;
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            List<ChannelSettingViewModel> chList = vm.ChannelList;
            int chIndex = chList.FindIndex(c => c.ActualMeasuringTarget.CanCalculateLoadFactor);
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
            double dataResolveInMilliSec = vm.Measurement.DataResolution.Value;
            double loadFactor = vm.CalculateLoadFactor(chIndex, dataResolveInMilliSec, cursorAIndex, cursorBIndex);
            oscDataSet.LoadFactorValue = loadFactor.ToString(OscilloscopeWindow.LOAD_FACTOR_VALUE_FORMAT);
            // The unit comes from the same channel that was used for the calculation.
            oscDataSet.LoadFactorUnit = chList[chIndex].ActualMeasuringTarget.Unit.Caption;
        }
        /// <summary>
        /// 印刷
        /// </summary>
        /// <param name="oscDataSet">データセット</param>
        private void ExecutePrint(OscilloscopeDataSet oscDataSet)
        {
            // A copy of the panel, with a white background, is what gets printed.
            GraphPanel graphPanelCopy = this.graphPanel.CopyForPrint();
            graphPanelCopy.GraphBackground = System.Windows.Media.Colors.White;
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            string filePath = string.Empty;
            // Uses the saved path first, then the opened file path; a live, unsaved view prints
            // with an empty name and time.
            if (vm.IsSaved && !string.IsNullOrEmpty(vm.SavedFilePath))
            {
                filePath = vm.SavedFilePath;
            }
            else if (vm.IsFileOpen)
            {
                filePath = vm.OpenedFilePath;
            }
            string fileName = string.Empty;
            string writeTime = string.Empty;
            if (!string.IsNullOrEmpty(filePath))
            {
                fileName = Path.GetFileName(filePath);
                // The write time is the file system's last write time for that path.
                writeTime = System.IO.File.GetLastWriteTime(filePath).ToString();
            }

            ZalroRo.Application.Windows.Printer printer = new ZalroRo.Application.Windows.Printer(oscDataSet, graphPanelCopy, fileName, writeTime);
            printer.PrintOut();

            // Restores the settings that PrintButton_Click changed, then draws again.
            this.graphPanel.IsOpenGL = true;
            for (int i = 0; i < this.measuringDataList_.Count; ++i)
            {
                this.measuringDataList_[i].IsPointInfancide = false;
            }
            this.Draw();
        }
        

        private OscilloscopeDataSet MakeOscilloDataSet()
        {
            OscilloscopeDataSet oscDataSet = new OscilloscopeDataSet();
            OscilloscopeViewModel vm = this.DataContext as OscilloscopeViewModel;
            List<ChannelSettingViewModel> chList = vm.ChannelList;
            CursorViewModel cursorVm = vm.CursorVM;
            List<CursorViewItemList> cursorList = vm.CursorVM.CursorList;
            CursorViewItemList cursorA = cursorList[0];
            CursorViewItemList cursorB = cursorList[1];

            // 規定のch分を初期化
            int chMax = chList.Count;
            // All item lists are sized to the channel count.
            oscDataSet.InitLineColorCh_ItemList(chMax);
            oscDataSet.InitMaxDeviceNoItemList(chMax);
            oscDataSet.InitOffsetCh_ItemList(chMax);
            oscDataSet.InitScaleCh_ItemList(chMax);
            oscDataSet.InitStandardItemList(chMax);

            // カーソルデータを初期化
            oscDataSet.CursorData.CursorInitialize(chMax + 1);
            oscDataSet.CursorAtoBMaxArray = new string[chMax];
            oscDataSet.CursorAtoBMinArray = new string[chMax];
            oscDataSet.CursorData.CursorValidA = cursorA.IsValid;
            oscDataSet.CursorData.CursorValidB = cursorB.IsValid;

            // カーソルA,Bの時間をセット
            double[,] cursorTimeAandB = new double[(chMax + 1), 2];
            // Row 0 holds the cursor times and rows 1 to chMax the channel values, so four
            // channels give a 5 by 2 array, with column 0 for A and column 1 for B.
            cursorTimeAandB[0, 0] = cursorA.Time.Value;
            cursorTimeAandB[0, 1] = cursorB.Time.Value;

            for (int i = 0; i < chMax; ++i)
            {
                ChannelSettingViewModel channel = chList[i];
                LineColorViewItem lineColor = vm.GraphSetting.LineColorChannelList[i].LineColor;
                OscilloscopeDataSet.ChSetting chSetting = oscDataSet.ChSettingList[i];

                // プロパティをセット
                chSetting.IsValid = channel.IsValid;
                ViewItemColorToColorConverter converter = new ViewItemColorToColorConverter();
                Color color = (Color)converter.Convert(lineColor.Color, null, null, null);
                chSetting.LineColor = new SolidColorBrush(color);
                chSetting.UnitString = channel.ActualMeasuringTarget.Unit.Caption;
                MeasuringTargetViewItem target = channel.ActualMeasuringTarget;
                OscilloscopeDataSet.StandardItem standardItem = new OscilloscopeDataSet.StandardItem();
                standardItem.Caption = ConvertToGraphExplanation(channel);
                standardItem.Device = ConvertToGraphExplanationSupplement(target);
                standardItem.Data_Type = (int)target.MeasurementType;
                chSetting.DevSelect = standardItem;

                // Cursor min and max are copied as the display strings produced from
                // UpdateCursorMinMax's values.
                oscDataSet.CursorAtoBMaxArray[i] = cursorVm.CursorMax.ChannelValueList[i].DisplayValue;
                oscDataSet.CursorAtoBMinArray[i] = cursorVm.CursorMin.ChannelValueList[i].DisplayValue;

                chSetting.Scale = new DoubleComboItem();
                chSetting.Scale.Caption = channel.Scale.Scale.Caption;
                chSetting.Offset = new DoubleComboItem();
                chSetting.Offset.Caption = channel.Offset.Scale.Caption;
                chSetting.ChMaxValue = target.DisplayMaxValueText;

                // カーソルの値をセット
                for (int j = 0; j < cursorList.Count; ++j)
                {
                    cursorTimeAandB[(i + 1), j] = cursorList[j].ChannelValueList[i].Value;
                }

                // カーソルのフォーマットを保存
                oscDataSet.CursorData.CursorFormats[i + 1] = ViewModels.DeviceValue.ToFormat(target.Unit.Precision);
            }

            // カーソルの値を保存
            oscDataSet.CursorData.CursorSetAllValues(cursorTimeAandB);

            // 計測条件
            MeasurementSettingViewItem measurement = vm.Measurement;
            oscDataSet.MeasuredDataResolve = measurement.DataResolution.Caption;
            oscDataSet.MeasuredTimeMeasurement = measurement.MeasurementTime.Caption;
            oscDataSet.TimeSpan = vm.GraphVM.TimeScale.Value;

            // 負荷率
            this.CalculateLoadFactor(oscDataSet);

            return oscDataSet;
        }
        #endregion

        #region デバイスステータス

        /// <summary>
        /// デバイスステータス初期化
        /// </summary>
        private void InitializeDeviceStatusLabel()
        {
            ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.DeviceStatus settingDeviceStatus = (this.DataContext as OscilloscopeViewModel).OscData.DeviceStatus;

            // Three text blocks and three bars; item i of the status setting uses slot i.
            TextBlock[] txtBlocks = new TextBlock[] { this.textBlockStatus1, this.textBlockStatus2, this.textBlockStatus3 };
            BarLabel[] barLabels = new BarLabel[] { this.barLabel1, this.barLabel2, this.barLabel3 };

            this.barLabelVMs_ = new List<BarLabelViewModel>();
            // The status source is built from the current USB object and the global settings.
            this.deviceStatus_ = new ZalroRo.Application.Windows.Device.DeviceStatus(Usb.GetUsbObjet(), GlobalVariableSet.Instance);

            for (int i = 0; i < settingDeviceStatus.ItemList.Count; i++)
            {
                ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.Item item = settingDeviceStatus.ItemList[i];
                ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.StatusColors statusColors = item.StatusColorList;
                string caption = item.Caption;

                // txtBlockに表示
                txtBlocks[i].Text = String.Format(DEVICE_STATUS_FORMAT, caption);

                // BarLabelにColorMap設定
                List<Color> colorList = new List<Color>();
                List<double> spanList = new List<double>();
                foreach (WindowSettings.Oscilloscope.StatusColor statusColor in statusColors.ValueList)
                {
                    // Each status colour adds a colour and its threshold to the bar's colour map,
                    // in list order.
                    Color c = Color.FromRgb(statusColor.ColorR, statusColor.ColorG, statusColor.ColorB);
                    colorList.Add(c);
                    spanList.Add(statusColor.Threshold);
                }

                BarLabelViewModel vm = new BarLabelViewModel(statusColors.MinValue, statusColors.MaxValue, spanList, colorList);

                // ステータス項目
                WindowSettings.StatusDisplay.Item operationItem = this.deviceStatus_.GetOperationStatusItem(caption);

                // キャプション
                if (operationItem != null)
                {
                    // When the status item is known, its caption and unit are replaced with
                    // translated text; otherwise the bar keeps its defaults.
                    vm.Caption = LanguageXmlSettings.getTranslatedValue(operationItem.Caption);

                    // 単位
                    WindowSettings.StatusDisplay.Unit unit = operationItem.Unit;
                    if (unit != null)
                    {
                        vm.Unit = LanguageXmlSettings.getTranslatedValue(unit.Caption);
                    }
                }

                // 登録
                barLabels[i].DataContext = vm;

                // 更新用のリストに追加.
                this.barLabelVMs_.Add(vm);
            }
        }

        /// <summary>
        /// デバイスステータスを取得する処理を更新タイマーに登録
        /// </summary>
        private void InitializeDeviceStatusTimer()
        {
            // デバイスステータス取得用タイマーを生成
            this.deviceStatusTimer_ = new DispatcherTimer();

            // イベントハンドラを追加
            this.deviceStatusTimer_.Tick += this.DeviceStatusTimer_Tick;

            // タイマー間隔を設定
            this.deviceStatusTimer_.Interval = new TimeSpan(0, 0, 0, 0, 500);

            // タイマーを開始
            this.deviceStatusTimer_.Start();
        }

        /// <summary>
        /// デバイスステータス取得用タイマーのTickイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void DeviceStatusTimer_Tick(object sender, EventArgs e)
        {
            // When open, the bars are refreshed. When the device has closed since the last tick
            // and the window is active, the reason is shown once: the states open, open, closed
            // give one message on the third tick, and further closed ticks show nothing.
            Usb usb = Usb.GetUsbObjet();
            if (usb.IsOpen)
            {
                this.UpdateDeviceStatus(usb);
            }
            else if (this.isPrevUsbOpen_ && this.IsActive)
            {
                this.ShowUsbCloseReasonMessage(usb.IsOpenReason);
            }
            this.isPrevUsbOpen_ = usb.IsOpen;
        }

        /// <summary>
        ///  デバイスからステータスを取得し、デバイスステータスを更新
        /// </summary>
        private void UpdateDeviceStatus(Usb usb)
        {
            ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.DeviceStatus settingDeviceStatus = (this.DataContext as OscilloscopeViewModel).OscData.DeviceStatus;
            try
            {
                // USBオープンしている場合、ステータスを取得して表示更新
                for (int i = 0; i < settingDeviceStatus.ItemList.Count; i++)
                {
                    double statusVal = 0;
                    int dispDigit = 0;
                    string operateItemName = string.Empty;
                    string dataName = string.Empty;
                    string value = string.Empty;

                    // The value arrives as text. The bar updates only when it parses as a double,
                    // and its unit is then replaced by the returned item name.
                    this.deviceStatus_.GetDeviceOperationStatus(settingDeviceStatus.ItemList[i].Caption, out dataName, out dispDigit, out value, out operateItemName);
                    if (double.TryParse(value, out statusVal))
                    {
                        // データ型へ変換できた場合、BarLabel表示更新
                        BarLabelViewModel vm = this.barLabelVMs_[i];
                        vm.Value = statusVal;
                        vm.Digit = dispDigit;
                        vm.Unit = operateItemName;
                    }
                }
            }
            catch (UsbException)
            {
                // USB通信中にUSBが切断された場合
                if (this.IsActive && !usb.IsOpen)
                {
                    // A USB exception is reported only if the window is active and the device is
                    // now closed; otherwise it is dropped, and the next tick tries again.
                    this.ShowUsbAccessErrorMessage();
                }
            }
        }
        #endregion
        
    }
}
