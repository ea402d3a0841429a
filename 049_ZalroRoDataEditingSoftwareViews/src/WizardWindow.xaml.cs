/*
 * Polls a USB-connected drive from a wizard window, reads its parameters into a file, and charts
 * positioning results. A 500 ms device timer finds USB connect and disconnect edges, starts
 * parameter reads through parameterDataReceive, and opens a modal dialog when ObdeLorData reaches
 * RESON_RECEIVED. An 800 ms chart timer redraws three monitor charts during a run, or blinks
 * view-model colour flags when idle. The read task's events fill recievedDataList and a hidden
 * ParameterSettingWindow's data set, and ParaReadTaskStopped writes the file. Separately, a speed
 * waveform is calculated and smoothed off the UI thread, then plotted in exch.
 */
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Bulk;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Windows.FileControl;
using ZalroRo.Application.Windows.View;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.ViewModels.ObdeLor;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service.Status;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Drawing;						//add for WinForm Char
using System.Windows.Forms.DataVisualization.Charting;//add for WinForm Char
using System.Windows.Forms.Integration;  // add for WPF     

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// WizardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class WizardWindow : WindowBase, IWizardWindow
    {
        #region Constructors

        /// <summary>
        /// Event id passed to Logger.ErrorException when writing the parameter file fails in
        /// ParaReadTaskStopped.
        /// </summary>
        private const int LOG_EVENT_ID = 101020206;
        /// <summary>
        /// Appended to a candidate caption when the received value is at or above the item's
        /// SignalLogicBoundary and is shown inverted.
        /// </summary>
        private const string SUFFIX_NEGATIVE = "*";

        /// <summary>
        /// Win32 index of the window style word; OnSourceInitialized reads and writes it to clear
        /// WS_SYSMENU.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Built by BulkDataFileControl on the first parameter read and reused by every later read
        /// task; OnClosed drops it.
        /// </summary>
        private BulkData bulkData;
        /// <summary>
        /// Makes the suspend and resume step in ParaLongStatusRecieved run once per read. It is
        /// cleared when the read stops or fails.
        /// </summary>
        private bool OutRangeRead;
        /// <summary>
        /// When true at TaskStopped, ParaReadTaskStopped writes no file and sets FILE_OUTPUT_ERROR.
        /// parameterDataReceive resets it to false at the start of each read.
        /// </summary>
        private bool Interruption;
        /// <summary>
        /// A new task is made for each read. Its four handlers are attached in parameterDataReceive
        /// and detached in ParaReadTaskStopped or ParaReadTaskError.
        /// </summary>
        protected IReadParameterTask readParaDataTask_;
        /// <summary>
        /// Two hidden windows used only for their data sets. romflag true sends a read's values to
        /// paramsWin and the start-adjust data set; false sends them to paramsWinEnd and the
        /// end-adjust data set.
        /// </summary>
        private ParameterSettingWindow paramsWin;
        private ParameterSettingWindow paramsWinEnd;
        private ObdeLorDeadMans deadman;
        private ObdeLorDeadMansOne deadmanone;
        private DispatcherTimer deviceStatusTimer_;
        /// <summary>
        /// USB open state seen on the previous device tick; comparing it with the current state
        /// gives the connect and disconnect edges. It starts false, so a device that is already
        /// open at the first tick is handled as a new connection.
        /// </summary>
        private bool isPrevUsbOpen_;
        private DispatcherTimer ChartDrawTimer_;
        /// <summary>
        /// Smoothing length in samples. calcWaveform writes it as tsmooth × resolution / 2 and
        /// calcSWaveform reads it, so the two must run in that order for the same calculation.
        /// </summary>
        private int bufcount;
        private int parameterNum_;
        private double commandUnit;

        /// <summary>
        /// Every value received in the current read, keyed by device mark plus a four-digit
        /// address. Dictionary.Add throws if the same address arrives twice in one read. It is
        /// cleared when a read starts and when it ends.
        /// </summary>
        private Dictionary<string, int> recievedDataList = new Dictionary<string, int>();
        /// <summary>
        /// Items whose received value failed the candidate lookup or the validity check, stored
        /// with the raw value as text. It is replaced at the start of each read.
        /// </summary>
        private Dictionary<ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem, string> errorItemDic = new Dictionary<ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem, string>();
        /// <summary>
        /// exch shows the calculated waveform, and ch[0..2] show positioning time, chattering and
        /// torque. iniChart replaces these initial instances with the charts hosted in the XAML.
        /// </summary>
        private Chart exch = new Chart();
        private Chart[] ch = new Chart[3];
        private GlobalVariableSet Global = GlobalVariableSet.Instance;

        private readonly string DIALOG_RECEIVE_DATA_OUT_OF_RANGE = LanguageXmlSettings.getValue("commonReceiveDataOutofRange");
        private readonly string DIALOG_INIT_VAL_SET_SETTING_VAL = LanguageXmlSettings.getValue("commonInitValSetSettingVal");
        private readonly string TARGET_TIME = LanguageXmlSettings.getValue("ObdeLorPositioningTargetTime");
        private readonly string POSITIONING_OPERATION = LanguageXmlSettings.getValue("ObdeLorPositioningOperation");
        private readonly string SETTLING_TIME = LanguageXmlSettings.getValue("ObdeLorPositioningSettlingTime");
        private readonly string USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        /// <summary>
        /// Chosen by the save dialog in parameterDataReceive and used for output in
        /// ParaReadTaskStopped, so it must not change while a read is running.
        /// </summary>
        private string filePath = "";
        /// <summary>
        /// Copied from vm.startAdjustflag when a read starts, so every handler in that read uses
        /// the same target window and the same address offset (0 or 5000).
        /// </summary>
        private bool romflag = true;

        /// <summary>
        /// Resource settings go to cm_ before InitializeComponent. iniChart must come after
        /// InitializeComponent because it takes the hosted charts from explainchart and gridchart.
        /// Both timers start here, and their ticks return early until DataContext holds a
        /// WizardViewModel.
        /// </summary>
        public WizardWindow()
        {
            cm_.SetFunction(ZalroRo.Application.Windows.ResourceUtility.Function.AutoFunction);
            cm_.SetFileTypeGUI(ZalroRo.Application.Windows.ResourceUtility.FileType.GUI_ObdeLorTop);
            cm_.SetFileTypeVIS(ZalroRo.Application.Windows.ResourceUtility.FileType.VIS_ObdeLorTop);
            InitializeComponent();
            InitializeDeviceStatusTimer();
            iniChart();
            InitializeChartTimer();
        }

        #endregion Constructors

        #region ---Public Event Method---

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Created before Loaded fires, so WizardWindow_Loaded and the timer ticks can read
            // ObdeLorData.Instance.
            ObdeLorData.CreateInstance();
            Loaded += WizardWindow_Loaded;
        }

        private void WizardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ObdeLorData nd = ObdeLorData.Instance;
            // DataContext must already be a WizardViewModel here; any other type leaves vm null
            // and the next line throws. The OS information and the executable version are then
            // written to NiEATlog in turn.
            WizardViewModel vm = this.DataContext as WizardViewModel;
            vm.NiEATlog = nd.GetOsInfo; 
            vm.NiEATlog = nd.GetExeVersion;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Stops both timers and unhooks their Tick handlers so no tick reaches the charts
            // after disposal, then closes the two hidden parameter windows and disposes the
            // charts. Everything is in one try, so the first exception silently skips the rest of
            // this cleanup.
            try
            {
                if (deviceStatusTimer_ != null)
                {
                    deviceStatusTimer_.Stop();
                    deviceStatusTimer_.Tick -= DeviceStatusTimer_Tick;
                    deviceStatusTimer_ = null;
                }
                readParaDataTask_ = null;
                bulkData = null;
                if (paramsWin != null)
                {
                    this.paramsWin.Close();
                    this.paramsWin = null;
                }
                if (paramsWinEnd != null)
                {
                    this.paramsWinEnd.Close();
                    this.paramsWinEnd = null;
                }

                exch.Dispose();
                exch = null;
                ch[0].Dispose();
                ch[1].Dispose();
                ch[2].Dispose();
                ch[0] = null;
                ch[1] = null;
                ch[2] = null;

                if (ChartDrawTimer_ != null)
                {
                    ChartDrawTimer_.Stop();
                    ChartDrawTimer_.Tick -= ChartDrawTimer_Tick;
                    ChartDrawTimer_ = null;
                }

                Global = null;
            }
            catch
            {
                // nop
            }
            // Without a WizardViewModel the singleton is destroyed; with one, only
            // SelfDiagnosisCountDown is called.
            WizardViewModel vm = this.DataContext as WizardViewModel;
            if (vm == null)
            {
                WizardViewModel.DestroyInstance();
                return;
            }
            vm.SelfDiagnosisCountDown();
        }

        private void WizardbaseWindow_Activated(object sender, EventArgs e)
        {
            // ウィンドウの状態が最小化の場合は元のサイズにする（タスクバーからアクセスした時の挙動の設定）
            if (this.WindowState == WindowState.Minimized) this.WindowState = WindowState.Normal;
        }

        #endregion Public Method

        #region ---Private Event Method---

        #region 15.11.19  USB切断対応
        private void InitializeDeviceStatusTimer()
        {
            // A DispatcherTimer ticks on the UI thread, so DeviceStatusTimer_Tick can use the
            // window, its dialogs and the view model directly.
            deviceStatusTimer_ = new DispatcherTimer();
            deviceStatusTimer_.Tick += new EventHandler(this.DeviceStatusTimer_Tick);
            deviceStatusTimer_.Interval = new TimeSpan(0, 0, 0,0,500);
            deviceStatusTimer_.Start();
        }

        private void DeviceStatusTimer_Tick(object sender, EventArgs e)
        {
            // Each tick handles three USB cases: open and already open before (steady), open and
            // closed before (connect edge), and closed but open before (disconnect edge). A closed
            // port that was already closed does nothing apart from updating isPrevUsbOpen_.
            Usb cyUsbObject = Usb.GetUsbObjet();
            ObdeLorData nd = ObdeLorData.Instance;

            WizardViewModel wizardvm = this.DataContext as WizardViewModel;
            if (wizardvm == null)
            {
                return;
            }

            // In the Networkchange tab only the maintenance sequence runs. The return skips the
            // isPrevUsbOpen_ update at the end, so a USB change in this mode counts as an edge on
            // the first tick after the tab changes.
            if (wizardvm.WizardTabIndex == (int)WizardViewModel.tabselect.Networkchange)//maintenance mode
            {
                wizardvm.MaintenanceChangeSeq();
                return;
            }

            if (cyUsbObject.IsOpen)
            {
                if (isPrevUsbOpen_)
                {
                    if (nd != null)
                    {
                        if (!nd.ParaStatusMatch())
                        {
                            wizardvm.NiEATlog = string.Format("Parameter status:{0}",nd.ParaStatus.ToString());
                        }

                        // Starts a read only when ParaStatus is START and returns at once
                        // otherwise, so calling it on every tick starts at most one read per
                        // START.
                        parameterDataReceive();

                        if (nd.NiEATstep == ObdeLorData.step.RESON_RECEIVED)
                        {
                            // Stopped because ShowDialog runs a nested message loop that would
                            // keep firing ticks, and those ticks would run this handler again
                            // while the dialog is open. The timer restarts after the dialog
                            // closes.
                            deviceStatusTimer_.Stop();

                            // A DirectionIndex of 0 opens ObdeLorDeadMans; any other value opens
                            // ObdeLorDeadMansOne. Both are started, shown modally and disposed the
                            // same way.
                            if (nd.DirectionIndex == 0)
                            {
                                deadman = new ObdeLorDeadMans();
                                deadman.Owner = System.Windows.Window.GetWindow(this);
                                deadman.timerStart();
                                deadman.ShowDialog();
                                deadman.Dispose();
                            }
                            else
                            {
                                deadmanone = new ObdeLorDeadMansOne();
                                deadmanone.Owner = System.Windows.Window.GetWindow(this);
                                deadmanone.timerStart();
                                deadmanone.ShowDialog();
                                deadmanone.Dispose();
                            }
                            
                            deviceStatusTimer_.Start();
                            // The USB may close while the dialog is open, so its state is checked
                            // again. Unless the step is NONE, it becomes USB_DISCONNECTED with
                            // usbError set, and the view model goes back to ParaReceiveWait.
                            if (!cyUsbObject.IsOpen)
                            {
                                if (!nd.NiEATstepMatch())
                                {
                                    wizardvm.NiEATlog = string.Format("ObdeLor step:{0}",nd.NiEATstep.ToString());
                                }

                                if (nd.NiEATstep != ObdeLorData.step.NONE)
                                {
                                    nd.NiEATstep = ObdeLorData.step.USB_DISCONNECTED;
                                    nd.usbError = true;
                                    wizardvm.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus14");
                                    wizardvm.NiEATlog = wizardvm.StatusTextBlock;
                                    wizardvm.NiEATlog = string.Format("ObdeLor step:{0}",nd.NiEATstep.ToString());
                                    wizardvm.ParaReceiveWait();
                                }
                            }
                            // checkcontinue is cleared before StartStep2OscTest so the request is
                            // used once. Without it, the step becomes USB_DISCONNECTED and the
                            // WizardStatus20 text is copied to both the view model and
                            // ObdeLorData.
                            if (nd.checkcontinue)
                            {
                                nd.checkcontinue = false;
                                wizardvm.ExplainPanelEnable = false;
                                wizardvm.StartStep2OscTest();
                            }
                            else
                            {
                                nd.NiEATstep = ObdeLorData.step.USB_DISCONNECTED;
                                wizardvm.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus20");
                                nd.StatusTextBlock = wizardvm.StatusTextBlock;
                            }
                        }
                    }
                    if (nd != null && !nd.NiEATstepMatch())
                    {
                        wizardvm.NiEATlog = string.Format("ObdeLor step:{0}", nd.NiEATstep.ToString());

                        // After a step change, the steps USB_DISCONNECTED, NONE,
                        // PARAMETER_RECEIVED and SAVE_PARAMETER put the view model back in
                        // ParaReceiveWait. The Networkchange tab is left out.
                        if ((nd.NiEATstep == ObdeLorData.step.USB_DISCONNECTED ||
                                nd.NiEATstep == ObdeLorData.step.NONE ||//start
                                nd.NiEATstep == ObdeLorData.step.PARAMETER_RECEIVED ||
                                nd.NiEATstep == ObdeLorData.step.SAVE_PARAMETER) &&
                                    wizardvm.WizardTabIndex != (int)WizardViewModel.tabselect.Networkchange)
                        {
                            wizardvm.ParaReceiveWait();
                        }
                    }
                }
                else
                {
                    
                    // Connect edge. The command unit and the operation parameters are read once
                    // per connection. If either call throws, USBConnectGetUnitFalse is logged and
                    // the tick goes on to the status refresh below.
                    wizardvm.NiEATlog = "USBConnectGetUnit";
                    try
                    {
                        wizardvm.ReceiveDeviceCommandSettingUnit();
                        wizardvm.ReceiveOperationParameters();
                    }
                    catch
                    {
                        wizardvm.NiEATlog = "USBConnectGetUnitFalse";
                    }

                }

                // Runs on every tick while the USB is open, on the connect edge and on the steady
                // path alike.
                wizardvm.UpdateStatus_Datas(0);
                wizardvm.UpdateListViewDatas();
            }
            else if (isPrevUsbOpen_)
            {
                // Disconnect edge, handled once per disconnect. Unless the step is NONE, it
                // becomes USB_DISCONNECTED, usbError is set and the Start button is disabled.
                if (nd != null)
                {
                    if (!nd.NiEATstepMatch())
                    {
                        wizardvm.NiEATlog = string.Format("ObdeLor step:{0}", nd.NiEATstep.ToString());
                    }

                    if (nd.NiEATstep != ObdeLorData.step.NONE)
                    {
                        nd.NiEATstep = ObdeLorData.step.USB_DISCONNECTED;
                        nd.usbError = true;
                        wizardvm.StartbuttonEnable = false;
                        wizardvm.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus14");
                        wizardvm.NiEATlog = wizardvm.StatusTextBlock;
                        wizardvm.NiEATlog = string.Format("ObdeLor step:{0}", nd.NiEATstep.ToString());
                        wizardvm.ParaReceiveWait();
                    }
                }
                // The reason message is shown only if this window is active and no run is in
                // progress. Because this edge fires once, a disconnect that happens while these
                // conditions fail shows no message later.
                if (IsActive)
                {
                    if (!wizardvm.IsRunning)
                    {
                        wizardvm.NiEATlog = "UsbDisconnectShowErrorMessage";
                        ShowUsbCloseReasonMessage(cyUsbObject.IsOpenReason);
                    }
                }
            }
            // Stored last so the next tick compares against this tick's state.
            isPrevUsbOpen_ = cyUsbObject.IsOpen;
        }

        public void logWrite(string str)
        {
            var vm = this.DataContext as WizardViewModel;
            // Prefixes the local date and time and a tab to the text. DataContext must be a
            // WizardViewModel, or this line throws.
            vm.NiEATlog = DateTime.Now.ToString() + '\t' + str;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The native handle exists only from OnSourceInitialized onward, so the style change
            // cannot happen earlier.
            base.OnSourceInitialized(e);

            IntPtr windowHandle = new WindowInteropHelper(this).Handle;

            int windowStyle = GetWindowLong(windowHandle, GWL_STYLE);

            // コントロールメニューを非表示
            windowStyle &= ~WS_SYSMENU;

            // Without WS_SYSMENU, Windows also hides the title bar's close, minimise and maximise
            // buttons.
            SetWindowLong(windowHandle, GWL_STYLE, windowStyle);
        }
        #endregion 15.11.19  USB切断対応

        #region 15.12.11 常時グラフ監視追加
        private void iniChart()
        {
            // The XAML must place a WindowsFormsHost holding a Chart as explainchart's first child
            // and as gridchart's first three children. The titles below are assigned by index, so
            // the order of those children decides which chart is which.
            WindowsFormsHost windowsFormsHost = (WindowsFormsHost)explainchart.Children[0];
            exch = (Chart)windowsFormsHost.Child;
            exch.ChartAreas.Add("ChartArea");
            Axis axisX = exch.ChartAreas[0].AxisX;
            Axis axisY = exch.ChartAreas[0].AxisY;
            exch.Series.Clear();
            exch.Series.Add("Series");
            exch.ChartAreas[0].AxisX.StripLines.Clear();
            exch.ChartAreas[0].AxisY.StripLines.Clear();
            exch.Series[0].ChartType = SeriesChartType.FastLine;
            axisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            axisX.ScaleView.Size = 10;
            axisX.IsMarginVisible = false;
            axisX.ScaleView.Zoomable = true;
            // A view size of 10 divided by 10 gives an interval of 1, which draws ten grid steps
            // across the initial view.
            axisX.Interval = axisX.ScaleView.Size / 10;
            axisX.ScaleView.Position = 0;
            axisX.LabelStyle.Format = "f3";
            axisX.ScrollBar.Enabled = false;
            axisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            axisY.ScaleView.Size = 2;
            axisY.Interval = axisY.ScaleView.Size / 10;
            axisY.ScaleView.Position = 0;
            axisY.LabelStyle.Format = "f1";
            axisY.ScrollBar.Enabled = false;

            for (int i = 0; i < 3; i++)
            {
                windowsFormsHost = (WindowsFormsHost)gridchart.Children[i];
                ch[i] = (Chart)windowsFormsHost.Child;
                ch[i].ChartAreas.Add("ChartArea");
                Axis axisX2 = ch[i].ChartAreas[0].AxisX;
                axisY = ch[i].ChartAreas[0].AxisY;
                ch[i].Series.Clear();
                ch[i].Series.Add("Series");
                ch[i].ChartAreas[0].AxisX.StripLines.Clear();
                ch[i].ChartAreas[0].AxisY.StripLines.Clear();
                ch[i].Series[0].ChartType = SeriesChartType.FastLine;
                axisX2.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                axisX2.ScaleView.Size = 10;
                axisX2.IsMarginVisible = false;
                axisX2.ScaleView.Zoomable = true;
                axisX2.Interval = axisX2.ScaleView.Size / 10;
                axisX2.ScaleView.Position = 0;
                axisX2.LabelStyle.Format = "f0";
                axisX2.ScrollBar.Enabled = false;
                axisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                axisY.ScaleView.Size = 2;
                axisY.Interval = axisY.ScaleView.Size / 5;
                axisY.ScaleView.Position = 0;
                axisY.ScrollBar.Enabled= false;
                // One point at (0,0) lets each monitor chart draw its axes before any data
                // arrives.
                ch[i].Series[0].Points.AddXY(0, 0);
            }
            ch[0].ChartAreas[0].AxisY.LabelStyle.Format = "f2";
            ch[1].ChartAreas[0].AxisY.LabelStyle.Format = "f0";
            ch[2].ChartAreas[0].AxisY.LabelStyle.Format = "f1";
            ch[0].Titles.Add("Positioning Time");
            ch[1].Titles.Add("Chattering");
            ch[2].Titles.Add("Absolute Value of Torque");
            ch[0].Titles[0].Alignment = System.Drawing.ContentAlignment.TopCenter;
            ch[1].Titles[0].Alignment = System.Drawing.ContentAlignment.TopCenter;
            ch[2].Titles[0].Alignment = System.Drawing.ContentAlignment.TopCenter;
            
        }

        private void InitializeChartTimer()
        {
            // An 800 ms DispatcherTimer on the UI thread. Each enabled blink flag below therefore
            // changes its colour every 800 ms.
            ChartDrawTimer_ = new DispatcherTimer();
            ChartDrawTimer_.Tick += new EventHandler(this.ChartDrawTimer_Tick);
            ChartDrawTimer_.Interval = new TimeSpan(0, 0, 0, 0, 800);
            ChartDrawTimer_.Start();
        }

        private void ChartDrawTimer_Tick(object sender, EventArgs e)
        {
            WizardViewModel wizardvm = this.DataContext as WizardViewModel;
            if (wizardvm != null)
            {
                // During a run, only the monitor charts and the running display are refreshed; the
                // blink and calculated-chart logic below is skipped.
                if (wizardvm.IsRunning)
                {
                    UpdateChartData();
                    wizardvm.UpDateRunningdisplay(true);
                    return;
                }
                else
                {
                    Usb cyUsbObject = Usb.GetUsbObjet();
                    if (cyUsbObject.IsOpen)
                    {
                        // Each set flag flips its colour boolean once per tick. With the USB
                        // closed, all five are forced to false so none stays lit; GraphUpdateColor
                        // blinks whatever the USB state is.
                        if (wizardvm.startupdateflag)
                        {
                            wizardvm.StartUpdateColor = wizardvm.StartUpdateColor == true ? false : true;
                        }
                        if (wizardvm.ParameterWriteflag)
                        {
                            wizardvm.ParameterWriteColor = wizardvm.ParameterWriteColor == true ? false : true;
                        }
                        if (wizardvm.WriteGainEnable)
                        {
                            wizardvm.WriteGainCommandColor = wizardvm.WriteGainCommandColor == true ? false : true;
                        }
                        if (wizardvm.WriteSELEnable)
                        {
                            wizardvm.WriteSELCommandColor = wizardvm.WriteSELCommandColor == true ? false : true;
                        }
                        if (wizardvm.WritePLSNETEnable)
                        {
                            wizardvm.WritePLSNETCommandColor = wizardvm.WritePLSNETCommandColor == true ? false : true;
                        }
                    }
                    else
                    {
                        wizardvm.StartUpdateColor = false;
                        wizardvm.ParameterWriteColor = false;
                        wizardvm.WriteGainCommandColor = false;
                        wizardvm.WriteSELCommandColor = false;
                        wizardvm.WritePLSNETCommandColor = false;
                    }
                    if (wizardvm.graphupdateflag)
                    {
                        wizardvm.GraphUpdateColor = wizardvm.GraphUpdateColor == true ? false : true;
                    }
                    // While idle, the monitor charts are emptied on every tick; UpdateChartData
                    // rebuilds them only during a run.
                    ch[0].Series.Clear();
                    ch[1].Series.Clear();
                    ch[2].Series.Clear();
                    if (wizardvm.PositioningGraphRedraw == true)
                    {
                        // The flag is cleared before the async drawcalcchart starts, so a tick
                        // during the calculation cannot start a second one.
                        wizardvm.PositioningGraphRedraw = false;
                        drawcalcchart();
                    }
                    wizardvm.UpDateRunningdisplay(false);
                }
            }
        }

        /// <summary>
        /// Redraws the three monitor charts from ObdeLorData.PosDataList while a run is active. X is
        /// the move index. Y is positioning time, chattering count, and absolute positive and
        /// negative torque.
        /// </summary>
        private void UpdateChartData()
        {
            ObdeLorData nd = ObdeLorData.Instance;
            if (nd == null)
            {
                return;
            }

            // Each PosDataList entry is a set of strings. double.Parse or int.Parse throws on text
            // that does not parse, and any such exception propagates out of the tick.
            int count = nd.PosDataList.Count;
            if (count != 0)
            {
                ch[0].Series.Clear();
                ch[1].Series.Clear();
                ch[2].Series.Clear();
                Series targetseries = new Series();
                Series timeseries = new Series();
                Series chatseries = new Series();
                Series ntrqseries = new Series();
                Series ptrqseries = new Series();
                int i;
                int chat;
                double x, y;
                double maxtime = double.MinValue;
                double mintime = double.MaxValue;
                int maxchat = int.MinValue;
                double maxptrq = double.MinValue;
                double minptrq = double.MaxValue;
                i = 0;
                // With fewer than four entries, every point counts toward the axis minimum and
                // maximum.
                if (count < 4)
                {
                    for (; i < count; i++)
                    {
                        x = double.Parse(nd.PosDataList[i].time);
                        timeseries.Points.AddXY(i, x);
                        if (maxtime < x)
                        {
                            maxtime = x;
                        }
                        if (mintime > x)
                        {
                            mintime = x;
                        }
                        chat = int.Parse(nd.PosDataList[i].chat);
                        chatseries.Points.AddXY(i, chat);
                        if (maxchat < chat)
                        {
                            maxchat = chat;
                        }
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ptrq));
                        ptrqseries.Points.AddXY(i, x);
                        if (maxptrq < x)
                        {
                            maxptrq = x;
                        }
                        if (minptrq > x)
                        {
                            minptrq = x;
                        }
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ntrq));
                        ntrqseries.Points.AddXY(i, x);
                        if (maxptrq < x)
                        {
                            maxptrq = x;
                        }
                        if (minptrq > x)
                        {
                            minptrq = x;
                        }

                    }
                }
                else if (count < 11)
                {
                    // With four to ten entries, the first three are plotted but left out of the
                    // axis ranges, so the first moves do not stretch the scale.
                    for (; i < 3; i++)
                    {
                        x = double.Parse(nd.PosDataList[i].time);
                        timeseries.Points.AddXY(i, x);
                        chat = int.Parse(nd.PosDataList[i].chat);
                        chatseries.Points.AddXY(i, chat);
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ptrq));
                        ptrqseries.Points.AddXY(i, x);
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ntrq));
                        ntrqseries.Points.AddXY(i, x);
                    }
                    for (; i < count; i++)
                    {
                        x = double.Parse(nd.PosDataList[i].time);
                        timeseries.Points.AddXY(i, x);
                        if (maxtime < x)
                        {
                            maxtime = x;
                        }
                        if (mintime > x)
                        {
                            mintime = x;
                        }
                        chat = int.Parse(nd.PosDataList[i].chat);
                        chatseries.Points.AddXY(i, chat);
                        if (maxchat < chat)
                        {
                            maxchat = chat;
                        }
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ptrq));
                        ptrqseries.Points.AddXY(i, x);
                        if (maxptrq < x)
                        {
                            maxptrq = x;
                        }
                        if (minptrq > x)
                        {
                            minptrq = x;
                        }
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ntrq));
                        ntrqseries.Points.AddXY(i, x);
                        if (maxptrq < x)
                        {
                            maxptrq = x;
                        }
                        if (minptrq > x)
                        {
                            minptrq = x;
                        }
                    }
                }
                else
                {
                    // With eleven or more entries, only the last eleven are plotted, at X = count
                    // − 11 to count − 1. The first loop adds entries with index below 3 without
                    // updating the ranges, so it runs only when count is 11 to 13; for example,
                    // count 12 gives indexes 1 and 2.
                    i = count - 11;
                    int j = 0;
                    for (; i < 3;)
                    {
                        x = double.Parse(nd.PosDataList[i].time);
                        timeseries.Points.AddXY(count - 11 + j, x);
                        chat = int.Parse(nd.PosDataList[i].chat);
                        chatseries.Points.AddXY(count - 11 + j, chat);
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ptrq));
                        ptrqseries.Points.AddXY(count - 11 + j, x);
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ntrq));
                        ntrqseries.Points.AddXY(count - 11 + j, x);
                        i++;
                        j++;
                    }
                    for (; i < count;)
                    {
                        x = double.Parse(nd.PosDataList[i].time);
                        timeseries.Points.AddXY(count - 11 + j, x);
                        if (maxtime < x)
                        {
                            maxtime = x;
                        }
                        if (mintime > x)
                        {
                            mintime = x;
                        }
                        chat = int.Parse(nd.PosDataList[i].chat);
                        chatseries.Points.AddXY(count - 11 + j, chat);
                        if (maxchat < chat)
                        {
                            maxchat = chat;
                        }
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ptrq));
                        ptrqseries.Points.AddXY(count - 11 + j, x);
                        if (maxptrq < x)
                        {
                            maxptrq = x;
                        }
                        if (minptrq > x)
                        {
                            minptrq = x;
                        }
                        x = Math.Abs(double.Parse(nd.PosDataList[i].ntrq));
                        ntrqseries.Points.AddXY(count - 11 + j, x);
                        if (maxptrq < x)
                        {
                            maxptrq = x;
                        }
                        if (minptrq > x)
                        {
                            minptrq = x;
                        }
                        i++;
                        j++;
                    }
                }
                // The newest chattering point is removed, so ch[1] always shows one point fewer
                // than the other charts.
                if (chatseries.Points.Count() != 0)
                {
                    chatseries.Points.RemoveAt(chatseries.Points.Count() - 1);
                }
                ch[0].Series.Add(timeseries);
                ch[1].Series.Add(chatseries);
                ch[2].Series.Add(ptrqseries);
                ch[2].Series.Add(ntrqseries);
                // The target time from movetimeTextBox sets the rounding of the time axis: tenths
                // for targets of 0.1 or more, hundredths for smaller ones. Example: maxtime 0.523
                // gives ceil(5.2823)/10 = 0.6, and mintime 0.48 gives (int)4.752/10 = 0.4.
                double seiteiii = Double.Parse(nd.movetimeTextBox);
                if (seiteiii >= 0.1)
                {
                    ch[0].ChartAreas[0].AxisY.Maximum = (Math.Ceiling(maxtime * 10.1) / 10);
                    ch[0].ChartAreas[0].AxisY.Minimum = ((int)(mintime * 9.9) / 10.0);
                }
                else
                {
                    ch[0].ChartAreas[0].AxisY.Maximum = (Math.Ceiling(maxtime * 101) / 100);
                    ch[0].ChartAreas[0].AxisY.Minimum = ((int)(mintime * 99) / 100.0);
                }
                // The chattering axis always spans at least 0 to 5, so small counts do not fill
                // the whole height.
                if (maxchat < 5)
                {
                    maxchat = 5;
                }
                ch[1].ChartAreas[0].AxisY.Maximum = maxchat;
                ch[1].ChartAreas[0].AxisY.Minimum = 0;
                // Both absolute torque series share one range, with about 1% margin rounded to
                // tenths. Example: a maximum of 12.34 gives ceil(124.634)/10 = 12.5.
                ch[2].ChartAreas[0].AxisY.Maximum = (Math.Ceiling(maxptrq * 10.1) / 10);
                ch[2].ChartAreas[0].AxisY.Minimum = ((int)(minptrq * 9.9) / 10.0);
                int k = 3;
                int l;
                for (l = 0; l < k; l++)
                {
                    ch[l].Series[0].ChartType = SeriesChartType.FastLine;
                    ch[l].ChartAreas[0].AxisX.ScaleView.Size = 10;
                    // The X view is ten units wide. After ten entries it scrolls to start at count
                    // − 11; for example, count 25 shows 14 to 24.
                    if (count > 10)
                    {
                        ch[l].ChartAreas[0].AxisX.ScaleView.Position = count - 11;
                    }
                    else
                    {
                        ch[l].ChartAreas[0].AxisX.ScaleView.Position = 0;
                    }
                    ch[l].ChartAreas[0].AxisX.Interval = ch[l].ChartAreas[0].AxisX.ScaleView.Size / 10;
                    // The Y view covers exactly the axis minimum to maximum and is split into five
                    // intervals.
                    ch[l].ChartAreas[0].AxisY.ScaleView.Size = Math.Abs(ch[l].ChartAreas[0].AxisY.Maximum - ch[l].ChartAreas[0].AxisY.Minimum);
                    ch[l].ChartAreas[0].AxisY.Interval = ch[l].ChartAreas[0].AxisY.ScaleView.Size / 5;
                    ch[l].ChartAreas[0].AxisY.ScaleView.Position = ch[l].ChartAreas[0].AxisY.Minimum;
                }

                ch[2].Series[1].ChartType= SeriesChartType.FastLine;
                // A target outside the time axis range is drawn on the nearer edge with width 3 so
                // it can still be seen; otherwise it is drawn at its value. The line runs from X 0
                // to count + 10, across the whole visible view.
                if (ch[0].ChartAreas[0].AxisY.Maximum < seiteiii)
                {
                    targetseries.Points.AddXY(0, ch[0].ChartAreas[0].AxisY.Maximum);
                    targetseries.Points.AddXY(count + 10, ch[0].ChartAreas[0].AxisY.Maximum);
                    targetseries.BorderWidth = 3;

                }
                else if (ch[0].ChartAreas[0].AxisY.Minimum > seiteiii)
                {
                    targetseries.Points.AddXY(0, ch[0].ChartAreas[0].AxisY.Minimum);
                    targetseries.Points.AddXY(count + 10, ch[0].ChartAreas[0].AxisY.Minimum);
                    targetseries.BorderWidth = 3;
                }
                else
                {
                    targetseries.Points.AddXY(0, nd.movetimeTextBox);
                    targetseries.Points.AddXY(count + 10, nd.movetimeTextBox);                        
                }
                targetseries.Color = System.Drawing.Color.Red;
                targetseries.ChartType = SeriesChartType.FastLine;
                ch[0].Series.Add(targetseries);
            }
        }

        private async void drawcalcchart()
        {
            // async void runs on the UI thread. Calc runs on a thread-pool thread, and the code
            // after await continues on the UI thread. Any exception ends the draw without a
            // message. The graph view and update controls are enabled again whether Calc succeeds
            // or not.
            try
            {
                exch.Series.Clear();
                int i = 0;
                double SamplingTime = 0;
                Series seriesA = new Series();
                Series seriesB = new Series();
                Series seriesC = new Series();
                List<double> data = new List<double>();
                WizardViewModel vm = this.DataContext as WizardViewModel;

                exch.ChartAreas[0].AxisX.Title = "Time(sec)";
                exch.ChartAreas[0].AxisY.Title = vm.speedUnitTextBlock;

                // Calc writes bufcount and reads the view-model text fields from the worker
                // thread, and its out values are passed back through the lambda.
                bool result = await Task.Run(() =>
                {
                    return Calc(vm, out i, out data, out seriesA, out seriesB, out seriesC, out SamplingTime);

                });
                if (!result)
                {
                    vm.PositioningGraphView = true;
                    vm.GraphUpdateEnable = true;
                    return;
                }
                seriesA.ChartType = SeriesChartType.FastLine;
                seriesA.Color = System.Drawing.Color.Gray;
                seriesA.BorderWidth = 2;
                seriesA.IsVisibleInLegend = false;
                seriesB.ChartType = SeriesChartType.FastLine;
                seriesB.Color = System.Drawing.Color.Red;
                seriesB.BorderWidth = 2;
                seriesC.ChartType = SeriesChartType.FastLine;
                seriesC.Color = System.Drawing.Color.Green;
                seriesC.BorderWidth = 2;
                exch.Series.Add(seriesA);
                exch.Series.Add(seriesB);
                exch.Series.Add(seriesC);
                exch.Legends.Clear();
                exch.Legends.Add("");
                exch.Legends[0].Docking = Docking.Top;
                exch.Legends[0].Alignment = StringAlignment.Center;
                seriesB.LegendText = POSITIONING_OPERATION;
                seriesC.LegendText = SETTLING_TIME;
                // The settling sample count and pre-roll length are the same values Calc computed
                // from the same inputs. Example: 8000 samples, a period of 0.0001 and settling 0.2
                // give count 2000 and svCount 1000. The X axis then starts at −0.1 with view width
                // (10000 + 1000) × 0.0001 = 1.1 and interval 0.1.
                int count = (int)(Double.Parse(vm.settlingtimeTextBox) / SamplingTime);
                int svCount = (data.Count() + 1 + count) / 10;
                exch.ChartAreas[0].AxisX.Minimum =( -svCount)* SamplingTime;
                exch.ChartAreas[0].AxisX.ScaleView.Position = exch.ChartAreas[0].AxisX.Minimum;
                exch.ChartAreas[0].AxisX.ScaleView.Size = (i + svCount)* SamplingTime;
                exch.ChartAreas[0].AxisX.Interval = exch.ChartAreas[0].AxisX.ScaleView.Size / 11;
                // sabayomi rounds the peak up with margin, and the minimum is −max/2.5. For
                // example, max 5 gives min −2, a view of 7 and an interval of 1.
                exch.ChartAreas[0].AxisY.Maximum = sabayomi(data.Max());
                exch.ChartAreas[0].AxisY.Minimum = -exch.ChartAreas[0].AxisY.Maximum/ 2.5;
                exch.ChartAreas[0].AxisY.ScaleView.Size = Math.Abs(exch.ChartAreas[0].AxisY.Maximum - exch.ChartAreas[0].AxisY.Minimum);
                exch.ChartAreas[0].AxisY.Interval = exch.ChartAreas[0].AxisY.ScaleView.Size / 7;
                exch.ChartAreas[0].AxisY.ScaleView.Position = exch.ChartAreas[0].AxisY.Minimum;
                exch.ChartAreas[0].AxisX.CustomLabels.Clear();
                // The TARGET_TIME label spans X 0 to the last settling point, in label row 2. Calc
                // always gives seriesC at least one point, so the index is valid.
                exch.ChartAreas[0].AxisX.CustomLabels.Add(0, seriesC.Points[seriesC.Points.Count - 1].XValue, TARGET_TIME, 2, LabelMarkStyle.LineSideMark);
                exch.Series[1].IsVisibleInLegend = true;
                exch.Series[2].IsVisibleInLegend = true;
                vm.PositioningGraphView = true;
                vm.GraphUpdateEnable = true;
            }
            catch
            {
                // nop
            }
        }

        private bool Calc(WizardViewModel vm, out int i, out List<double> data, out Series seriesA, out Series seriesB, out Series seriesC, out double SamplingTime)
        {
            // Builds three series: A holds zeros before time 0 (the pre-roll), B holds the
            // smoothed waveform from 0, and C holds zeros through the settling time. i returns the
            // index after the last settling sample, which drawcalcchart uses for the view width.
            // The result is false if either waveform step returns null or an empty list.
            i = 1;
            int c;
            SamplingTime = 0;
            seriesA = new Series();
            seriesB = new Series();
            seriesC = new Series();
            data = calcWaveform(vm, out SamplingTime);
            if (data == null || data.Count() == 0)
            {
                return false;
            }
            int count = (int)(Double.Parse(vm.settlingtimeTextBox) / SamplingTime);

            // Integer division gives a pre-roll of one tenth of all samples plus one settling
            // sample count. Example: (8000 + 1 + 2000) / 10 = 1000.
            int svCount = (data.Count() + 1 + count) / 10;
            data = calcSWaveform(vm, data);
            if (data == null || data.Count() == 0)
            {
                return false;
            }
            c = svCount;
            for (; c > 0; c--)
            {
                seriesA.Points.AddXY(-c * SamplingTime, 0);
                i++;
            }
            seriesB.Points.AddXY(0, 0);
            // i is reset here, so B starts at sample 1 after its leading (0,0), and afterwards i
            // counts on into the settling samples.
            i = 1;
            for (; i < data.Count(); i++)
            {
                seriesB.Points.AddXY(i * SamplingTime, data[i]);
            }
            // The closing (last X, 0) point drops B's line to zero at the X of its last sample.
            seriesB.Points.AddXY((i - 1)* SamplingTime, 0);
            c = 0;
            for (; c < count; c++)
            {
                seriesC.Points.AddXY(i * SamplingTime, 0);
                i++;
            }
            // With a settling time below one sample period, count is 0, so one point is added to
            // keep seriesC non-empty.
            if (count == 0)
            {
                seriesC.Points.AddXY(i * SamplingTime, 0);
            }
            return true;
        }

        private List<double> calcWaveform(WizardViewModel vm, out double resolutionInv)
        {
            // Returns speed samples and passes the sample period out as resolutionInv. Any parse
            // error or exception returns null. The inputs are the view-model texts: speed, rated
            // speed, distance, S-shape percent, and command time minus settling time.
            int i = 0;
            resolutionInv = 0;
            List<double> indata = new List<double>();
            try
            {
                double speed = double.Parse(vm.speedTextBox);
                double ratedSpeed = double.Parse(vm.RatedspeedTextBox);
                double rotationlength = double.Parse(vm.distanceTextBox);
                double SshapeLevel = Double.Parse(vm.SshapeLevelTextBlock)/100;
                double movecommand = double.Parse(vm.movetimeTextBox) - Double.Parse(vm.settlingtimeTextBox);

                // aLimit is speed as a fraction of rated speed. teZi is the command time left
                // after covering the distance at full speed; a negative value means the distance
                // cannot be covered in time, and the method returns null.
                double aLimit = speed / ratedSpeed;
                double halfl = rotationlength / 2;
                double teZi = movecommand - rotationlength / speed;
                if(teZi < 0)
                {
                    return null;
                }
                double DeltaV, tcc, resolution, t3, t1;
                double teInv, Vs, T, M, tsmooth, tflat;
                // With no S-shaping, DeltaV > 0 gives a trapezoid. Example: speed 100, rated 200,
                // distance 50, command 0.8 gives t3 = 0.5, ramp tcc = 0.3, teInv = 0.6 and Vs =
                // 0.8.
                if(SshapeLevel == 0)
                {
                    tsmooth = 0;
                    tcc = movecommand / 2;

                    DeltaV = rotationlength - tcc * speed;
                    if (DeltaV > 0)
                    {
                        t3 = rotationlength / speed; // T3 linear time                        
                        tcc = movecommand - t3;         // Trapezoidal time
                        teInv = tcc / aLimit;       // T1 + T2 + T5
                        t1 = movecommand - tcc * 2; // T4
                        Vs = tcc * 2 + t1;          // time of calculation start
                    }
                    else
                    {
                        // Triangle case. Example: distance 50, speed 100, rated 200, command 1.2
                        // gives peak 83.33, acceleration 83.33/0.6 = 138.9 per second, teInv =
                        // 200/138.9 = 1.44, tcc = 0.6 and Vs = 1.2.
                        T = rotationlength * 2 / movecommand;  //t1 T2 T5 calc            
                        tcc = T / tcc;           // T1 T2 T5 calc over
                        teInv = ratedSpeed / tcc;   //1/period
                        tcc = movecommand / 2;
                        Vs = tcc * 2;
                    }
                }
                else
                {
                    // With S-shaping, the ramp time tcc is split with the smoothing time. tsmooth
                    // is capped at 2 and teInv at 99.9999, and both are truncated to four decimals
                    // before DeltaV is checked.
                    tcc = (movecommand - rotationlength / speed) / (1 + SshapeLevel / aLimit);
                    teInv = tcc / aLimit;
                    tsmooth = teInv * SshapeLevel;
                    T = speed;
                    if (tsmooth > 2)
                    {
                        tsmooth = 2;
                        tcc = movecommand - tsmooth - rotationlength / speed;
                        teInv = tcc / aLimit;
                    }
                    if(teInv > 99.9999)
                    {
                        teInv = 99.9999;
                        tcc = teInv * aLimit;
                        DeltaV = (rotationlength - (tcc + tsmooth) * speed);
                        t3 = DeltaV / speed;
                        Vs = tcc * 2 + t3 + tsmooth * 2;
                        if(movecommand> Vs)
                        {
                            tsmooth += (movecommand - Vs);
                        }
                        if(tsmooth > 2)
                        {
                            tsmooth = 2;
                        }
                    }
                    teInv = Math.Truncate(teInv * 10000) / 10000;
                    tsmooth = Math.Truncate(tsmooth * 10000) / 10000;
                    DeltaV = (rotationlength - (tcc + tsmooth) * speed);
                    if (DeltaV > 0)    //move distance / rated speed(100%) > pernano
                    {
                        t3 = DeltaV / speed;
                        Vs = tcc * 2 + t3 + tsmooth * 2;// time of Wave-form calculation start
                    }
                    else
                    {
                        // When no constant-speed section fits, tcc is solved from a quadratic with
                        // M = distance / rated / S. The same caps and truncation apply. If the
                        // resulting peak M exceeds speed, tcc is recomputed from teZi.
                        M = rotationlength / ratedSpeed / SshapeLevel;
                        tcc = Math.Sqrt(movecommand * M + Math.Pow(M, 2)) - M;
                        tsmooth = movecommand - tcc * 2;
                        teInv = tsmooth / SshapeLevel;
                        if(tsmooth > 2)
                        {
                            tsmooth = 2;
                            tcc = (movecommand - tsmooth) / 2;
                            teInv = tcc * tcc * ratedSpeed / rotationlength;
                        }
                        if (teInv > 99.9999)
                        {
                            teInv = 99.9999;
                            tcc = Math.Sqrt(teInv * rotationlength / ratedSpeed);
                            tsmooth = movecommand - tcc * 2;
                            if(tsmooth> 2)
                            {
                                tsmooth = 2;
                            }
                        }
                        teInv = Math.Truncate(teInv * 10000) / 10000;
                        tsmooth = Math.Truncate(tsmooth * 10000) / 10000;
                        Vs = tcc * 2 + tsmooth;
                        M = ratedSpeed / teInv * tcc;//calc Vl
                        if(M > speed)
                        {
                            tcc = teZi / (1 + SshapeLevel / aLimit);
                            teInv = tcc / aLimit;
                            tsmooth = teInv * SshapeLevel;
                            if (tsmooth > 2)
                            {
                                tsmooth = 2;
                                tcc = teZi - tsmooth;
                                teInv = tcc / aLimit;
                            }
                            if (teInv > 99.9999)
                            {
                                teInv = 99.9999;
                                tcc = teInv * aLimit;
                                tsmooth = teZi - tcc;
                                if(tsmooth > 2)
                                {
                                    tsmooth = 2;
                                }
                            }
                            teInv = Math.Truncate(teInv * 10000) / 10000;
                            tsmooth = Math.Truncate(tsmooth * 10000) / 10000;
                            Vs = tcc + tsmooth + rotationlength / speed;
                        }
                        tflat = tcc - tsmooth / 4;//calc TEMP1
                        tflat *= ratedSpeed / teInv;
                        T = ratedSpeed / teInv * tcc;//calc Vl
                        T = (T + tflat)/2;//calc Vl
                        T = (T + tflat)/2;//calc Vl
                    }             
                }
                // M = ratedSpeed / teInv is the speed gained per second of ramp. The peak T equals
                // speed when a flat section exists; otherwise it is tcc × M, limited to speed.
                M = ratedSpeed / teInv;// calc Ratio of reference speed to maximum waveform
                T = 0;
                if (DeltaV > 0)
                {
                    T = speed;
                }
                else
                {
                    //calc Start speed
                    T = (tcc * M);    //Ratio of reference speed to maximum waveform
                    if (T > speed)
                        T = speed;
                }
                resolution = 10000;
                // The sample rate is chosen from the total time Vs. Each band's upper edge gives
                // 10000 samples (1 × 10000 up to 500 × 20), so the count stays at about 10000 or
                // fewer while Vs is below 500. Example: Vs 3 gives 2000 per second, a 0.0005
                // period and 6000 samples.
                if (Vs < 1)
                {
                    resolution = 10000;
                }
                else if (Vs < 5)
                {
                    resolution = 2000;
                }
                else if (Vs < 10)
                {
                    resolution = 1000;
                }
                else if (Vs < 50)
                {
                    resolution = 200;
                }
                else if (Vs < 100)
                {
                    resolution = 100;
                }
                else if (Vs < 500)
                {
                    resolution = 20;
                }
                else
                {
                    resolution = 10;
                }
                resolutionInv = 1 / resolution;
                // svCount covers Vs minus tsmooth, level is the number of ramp samples, and
                // bufcount is half the smoothing span. Example (trapezoid above): svCount 8000,
                // level 3000, bufcount 0, and M = 200 / 0.6 / 10000 ≈ 0.0333 per sample.
                int svCount = (int)Math.Ceiling((Vs-tsmooth) * resolution);
                int level = (int)Math.Ceiling(tcc * resolution);
                bufcount = (int)(tsmooth * resolution / 2);
                M = ratedSpeed / teInv / resolution;
                // Trapezoid: a ramp up for level samples, a flat section at T, then a ramp down of
                // the same length. Example: rising to about 99.97 over 3000 samples, 100 for 2000
                // samples, then 100 − M·n for n = 1 to 3000.
                if (T == speed)
                {
                    for (; i < level; i++)
                    {
                        indata.Add(M * i);
                    }
                    for (; i < svCount - level; i++)
                    {
                        indata.Add(T);
                    }
                    int n = 1;
                    for (; i < svCount; i++)
                    {
                        indata.Add(T - M * n);
                        n++;
                    }
                    // Rounding can leave the last down-ramp sample slightly below zero, so it is
                    // set to 0.
                    if (indata[indata.Count() - 1] < 0)
                    {
                        indata[indata.Count() - 1] = 0;
                    }
                }
                else
                {
                    // Triangle: up for level samples, then down from T. Example: with M =
                    // 138.9/2000, 1200 samples rise to about 83.26, and 1200 fall to 83.33 − 83.33
                    // = 0.
                    for (; i < level; i++)
                    {
                        indata.Add(M * i);
                    }
                    int n = 1;
                    for (; i < svCount; i++)
                    {
                        indata.Add(T - M * n);
                        n++;
                    }
                    if (indata[indata.Count() - 1] < 0)
                    {
                        indata[indata.Count() - 1] = 0;
                    }
                }
                i = 0;
                // 2 × bufcount zeros are added so the two moving averages in calcSWaveform have
                // room to return to zero.
                for (; i < bufcount *2; i++)
                {
                    indata.Add(0);
                }
                return indata;
            }
            catch
            {
                // nop
                return null;
            }
        }

        private List<double> calcSWaveform(WizardViewModel vm, List<double> basedata)
        {
            int j = 0;
            List<double> indata = new List<double>();
            try
            {
                // Applies two moving averages of bufcount samples each in a row: buf holds the
                // last raw samples, bufH holds the last averages, and each output is the mean of
                // bufH. Both buffers start at zero, so the output rises gradually, and the output
                // has the same length as the input. Example (bufcount 2): 0,4,4,4 becomes 0,1,3,4.
                if(bufcount == 0)
                {
                    // A length of 0 becomes 1, which passes the data through unchanged; the field
                    // keeps the value 1 afterwards.
                    bufcount++;
                }
                double[] buf = new double[bufcount];
                double[] bufH = new double[bufcount];
                int leng = basedata.Count();
                for (int i = 0; i < leng ;i++)
                {
                    buf[j] = basedata[i];
                    bufH[j] = buf.Average();
                    indata.Add(bufH.Average());
                    j++;
                    if (j == bufcount)
                    {
                        j = 0;
                    }
                }
                return indata;
            }
            catch
            {
                // nop
                return null;
            }
        }

        private double sabayomi(double value)
        {
            int dp = 0;
            // Adds 10% and then rounds up to one significant digit for an axis maximum. The value
            // is scaled into 1 to 10, cut to an integer, increased by 1 and scaled back. Examples:
            // 4.2 → 4.62 → 5; 0.37 → 4.07 × 10⁻¹ → 0.5; 230 → 2.53 × 10² → 300; 0 → 1.
            value *= 1.1;
            // A peak of zero or below skips this scaling loop.
            while (value > 0 && value < 1)
            {
                if (value < 1)
                {
                    value *= 10;
                    dp--;
                }
            }
            while (value > 10)
            {
                if (value > 10)
                {
                    value /= 10;
                    dp++;
                }
            }
            value = (int)value + 1;
            value *= Math.Pow(10, dp);
            return value;
        }
        #endregion 15.12.11 常時グラフ監視追加

        /// <summary>
        /// Starts a read of all drive parameters when ObdeLorData is at START. It moves the status to
        /// PARAMETER_RECEIVING so a second tick does not start another read. If the user cancels
        /// the file choice, it returns with the status left as it is.
        /// </summary>
        public void parameterDataReceive()
        {
            ObdeLorData nd = ObdeLorData.Instance;
            if (nd == null)
            {
                return;
            }
            if (nd.ParaStatus != ObdeLorData.pStatus.START)
            {
                return;
            }
            nd.ParaStatus = ObdeLorData.pStatus.PARAMETER_RECEIVING;
            // データをクリアする
            errorItemDic = new Dictionary<ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem, string>();
            recievedDataList.Clear();
            this.OutRangeRead = false;
            this.Interruption = false;
            // DataContext must be a WizardViewModel here.
            WizardViewModel vm = this.DataContext as WizardViewModel;
            // ファイル設定
            if (vm.GetSaveFilePath(out filePath))
            {
                // The safety status is off and the window disabled while reading. The BulkData
                // failure path and the stop and error handlers turn both back on.
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ServoMonitor, false);
                IsEnabled = false;
            }
            else
            {
                // This return leaves ParaStatus at PARAMETER_RECEIVING. Later ticks do not start
                // another read until something sets it back to START.
                return;
            }
            // BulkDataの作成
            if (this.bulkData == null && !new BulkDataFileControl().InitializeBulkData(vm.Connection, out this.bulkData))
            {
                // Reached only when no bulkData exists yet and InitializeBulkData fails; an
                // existing bulkData skips the initialisation. ParaStatus stays at
                // PARAMETER_RECEIVING here too.
                vm.NiEATlog = "READ_XML_ERROR_MESSAGE";
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ServoMonitor, true);
                IsEnabled = true;
                return;
            }
            
            // パラメータの受信タスク作成
            CreateReadParameterDataTask taskMaker = new CreateReadParameterDataTask();
            // A new task is built for each read on the shared bulkData. vm.startAdjustflag is
            // passed in, and parameterNum_ receives the value the task maker reports.
            this.readParaDataTask_ = taskMaker.CreateTask(vm.Connection, bulkData, vm.startAdjustflag, out this.parameterNum_);

            // Captured now so the handlers use one target for the whole read, even if
            // startAdjustflag changes during it.
            this.romflag = vm.startAdjustflag;

            #region add 15.09.11
            // Each window is created once and reused by every read; OnClosed closes both.
            if (this.paramsWin == null)
            {
                this.paramsWin = new ParameterSettingWindow(vm.Connection, false, false, false, false, false);
            }
            if (this.paramsWinEnd == null)
            {
                this.paramsWinEnd = new ParameterSettingWindow(vm.Connection, false, false, false, false, false);
            }
            #endregion

            // イベント登録
            this.readParaDataTask_.LongStatusRecieved += ParaLongStatusRecieved;
            // All four handlers are attached before Start, so events raised once the task runs
            // have a receiver.
            this.readParaDataTask_.WordStatusRecieved += WordStatusRecieved;
            this.readParaDataTask_.TaskStopped += ParaReadTaskStopped;
            this.readParaDataTask_.ConnectionError += ParaReadTaskError;
            // タスク開始
            this.readParaDataTask_.Start();
        }

        /// <summary>
        /// パラメータ受信
        /// </summary>
        private void ParaLongStatusRecieved(object sender, StatusRecievedEventArgs<int> args)
        {
            // Normalises each received address, records the values, and writes each value into the
            // first grid item whose number matches. When the read has an error recorded, it runs
            // the out-of-range step, which happens once per read.
            Dictionary<string, int> recvDic = new Dictionary<string, int>();
            ZalroRo.Application.Data.ParameterSettingDataSet paramDs;
            if (romflag)
            {
                paramDs = paramsWin.GetDataSet() as ZalroRo.Application.Data.ParameterSettingDataSet;
            }
            else
            {
                paramDs = paramsWinEnd.GetDataSet() as ZalroRo.Application.Data.ParameterSettingDataSet;
            }

            // データ受信
            for (int I = 0; I < args.statusList.Count; I++)
            {
                string key1 = args.addressList[I].Address;
                Usb.DeviceTypes type;
                int address;
                Usb.SplitDeviceCode(key1, out type, out address);
                // The key is the device mark plus a four-digit address; for example, address 75
                // becomes "0075" after the mark.
                key1 = Usb.DeviceMark(type) + address.ToString("D4");
                int value = args.statusList[I];

                // recievedDataList keeps the whole read for ParaReadTaskStopped, while recvDic
                // holds only this batch for the grid update.
                recievedDataList.Add(key1, value);
                recvDic.Add(key1, value);
            }

            int recvListCount = recievedDataList.Count;

            // When romflag is false, received addresses are 5000 above the grid's numbers; for
            // example, 5120 matches item 120. When romflag is true they match directly.
            int I2 = 5000;
            if (romflag)
            {
                I2 = 0;
            }
            // 受信データを元に再描画
            foreach (KeyValuePair<string, int> kvp in recvDic)
            {
                // 受信アドレスの取得
                int.TryParse(kvp.Key.Substring(1), out int address);

                for (int i = 0; i < paramDs.DataGridItemList.Count; i++)
                {
                    // The number is the DeviceNo text after its first character. A DeviceNo that
                    // does not parse gives 0.
                    int.TryParse(paramDs.DataGridItemList[i].DeviceNo.Substring(1), out int itemAddress);

                    // 一致しない場合は無視
                    if (itemAddress != address - I2)
                    {
                        continue;
                    }

                    // Only the first matching item is converted. A group of items sharing that
                    // DeviceNo is filled inside ConvertDeviceDataToGridData.
                    ConvertDeviceDataToGridData(paramDs.DataGridItemList, kvp.Value, i, errorItemDic);

                    // errorItemDic collects errors over the whole read. Once it has any entry,
                    // every later match goes on to the out-of-range step. While it is empty, the
                    // loop stops here and IsDirty is left unchanged.
                    if (errorItemDic.Count <= 0)
                    {
                        break;
                    }

                    #region 受信データ範囲外確認

                    if (!this.OutRangeRead)
                    {
                        // 仕掛かり作業の範囲外確認も行うため、１回目の範囲外表示のみを行う
                        this.OutRangeRead = true;
                        // ReadはGlobalStepを起動しないので、Suspend/Startしなくても良いとの事だが、念のため、処置を取る
                        this.readParaDataTask_.Suspend();
                        // Start is posted at Background priority, so the task resumes from the UI
                        // thread after the dispatcher's pending higher-priority work.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            string dialogmessage = "commonReceiveDataOutofRangeContinueQuestion";
                            WizardViewModel vm = this.DataContext as WizardViewModel;
                            vm.NiEATlog = dialogmessage;
                            //************resume task
                            this.readParaDataTask_.Start();

                        }), DispatcherPriority.Background);
                    }
                    #endregion 受信データ範囲外確認

                    // 設定ダイアログが開いていたら保存メッセージを表示しないようにする
                    paramDs.IsDirty = false;
                    break;
                }
            }
        }

        private void WordStatusRecieved(object sender, StatusRecievedEventArgs<short> args)
        {
            // Word values are widened to int and stored only in the whole-read list, with the same
            // key form, so ParaReadTaskStopped can look them up; the grid is not updated.
            for (int I = 0; I < args.statusList.Count; I++)
            {
                // 返信アドレス
                string key1 = args.addressList[I].Address;
                Usb.DeviceTypes type;
                int address;
                Usb.SplitDeviceCode(key1, out type, out address);
                key1 = Usb.DeviceMark(type) + address.ToString("D4");
                int value = args.statusList[I];
                recievedDataList.Add(key1, value);
            }
            int recvListCount = recievedDataList.Count;
        }

        private static void GetPositionUnit(ZalroRo.Application.Data.ParameterSettingDataSet paramDs, out string settingUnit, out string commandUnit)
        {
            // Both units come from item P161 with different position arguments. The defaults "mm"
            // and "1.0" stay unless both items are found.
            settingUnit = "mm";
            commandUnit = "1.0";
            const string ITEM_POSITION_SETTING_UNIT = "P161";
            const string ITEM_POSITION_COMMAND_UNIT = "P161";
            ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem settingUnitItem = paramDs.GetDataGridItem(ITEM_POSITION_SETTING_UNIT, 2, 2);
            ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem commandUnitItem = paramDs.GetDataGridItem(ITEM_POSITION_COMMAND_UNIT, 3, 3);
            if (settingUnitItem != null && commandUnitItem != null)
            {
                settingUnit = settingUnitItem.Value;
                commandUnit = commandUnitItem.Value;
            }
        }

        /// <summary>
        /// パラメータ受信タスク終了
        /// </summary>
        private void ParaReadTaskStopped(object sender, TaskStoppedEventArgs e)
        {
            ObdeLorData nd = ObdeLorData.Instance;
            // Cleared at once on the raising thread; everything else is posted to the dispatcher
            // because it touches the window and the view model.
            OutRangeRead = false;
            if (!this.Interruption)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (nd != null)
                    {
                        nd.ParaStatus = ObdeLorData.pStatus.PARAMETER_RECEIVED;
                    }
                    #region add 15.09.11

                    ZalroRo.Application.Data.ParameterSettingDataSet paramDs;
                    WizardViewModel vm = this.DataContext as WizardViewModel;
                    // romflag chooses which hidden window's data set is used and which view-model
                    // property (start or end adjust) receives it.
                    if (romflag)
                    {
                        paramDs = paramsWin.GetDataSet() as ZalroRo.Application.Data.ParameterSettingDataSet;
                        vm.StartAdjustdataSet = paramDs;
                    }
                    else
                    {
                        paramDs = paramsWinEnd.GetDataSet() as ZalroRo.Application.Data.ParameterSettingDataSet;
                        vm.EndAdjustdataSet = paramDs;
                    }
                    #endregion


                    paramDs.IsDirty = false;

                    // パラメータ名取得
                    string dispID = DeviceControlBase.Instance.LoadParameterName();

                    //  パラメータデータを取得出来た場合
                    BulkParameter motorConnectInfo = new BulkParameter(paramDs, dispID);
                    // 位置決めの単位を取得する
                    string settingUnit = "mm";
                    string commandUnit = "1.0";
                    GetPositionUnit(paramDs, out settingUnit, out commandUnit);
                    // If commandUnit does not parse, TryParse leaves the field at 0.
                    double.TryParse(commandUnit, out this.commandUnit);
                    //変数取得
                    string GetLALm = Usb.DeviceMark(Usb.DeviceTypes.DeviceR) + 7518.ToString();
                    int iGetLALm = recievedDataList[GetLALm];

                    BulkData brkData = new BulkData(motorConnectInfo, iGetLALm);
                    // ファイル出力
                    try
                    {
                        ParameterFileControl fc = new ParameterFileControl();

                        // UTF-8 without a byte-order mark. The false argument to StreamWriter
                        // overwrites an existing file. A missing folder is created first.
                        Encoding encode = new UTF8Encoding(false);

                        // 出力先フォルダの確認
                        string dir = Path.GetDirectoryName(this.filePath);
                        if (Directory.Exists(dir) == false)
                        {
                            Directory.CreateDirectory(dir);
                        }

                        using (StreamWriter writer = new StreamWriter(this.filePath, false, encode))
                        {
                            fc.WriteFile(writer, Global, brkData, GetMotorSettingInfo());
                        }

                    }
                    catch (Exception ex)
                    {
                        if (nd != null)
                        {
                            nd.ParaStatus = ObdeLorData.pStatus.FILE_OUTPUT_ERROR;
                        }

                        Logger.ErrorException(LOG_EVENT_ID, ex);

                        string dialogmessage = LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");
                        vm.NiEATlog = dialogmessage;
                    }
                    finally
                    {
                        
                        // PARAMETER_OK is set only if no write error was recorded. Whatever the
                        // write result, the list is cleared, the task handlers are detached, and
                        // the safety status and window are enabled again.
                        if (nd != null && nd.ParaStatus != ObdeLorData.pStatus.FILE_OUTPUT_ERROR)
                        {
                            nd.ParaStatus = ObdeLorData.pStatus.PARAMETER_OK;
                        }
                        recievedDataList.Clear();
                        readParaDataTask_.LongStatusRecieved -= this.ParaLongStatusRecieved;
                        readParaDataTask_.WordStatusRecieved -= this.WordStatusRecieved;
                        readParaDataTask_.TaskStopped -= this.ParaReadTaskStopped;
                        readParaDataTask_.ConnectionError -= this.ParaReadTaskError;

                        GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ServoMonitor, true);
                        IsEnabled = true;
                    }
                }));
            }
            else
            {
                // For an interrupted read, the error status is set at once, no file is written,
                // and only the cleanup is posted to the dispatcher.
                if (nd != null)
                {
                    nd.ParaStatus = ObdeLorData.pStatus.FILE_OUTPUT_ERROR;
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // イベントが重ならないように、イベントを消して登録する。
                    this.readParaDataTask_.LongStatusRecieved -= this.ParaLongStatusRecieved;
                    this.readParaDataTask_.WordStatusRecieved -= this.WordStatusRecieved;
                    this.readParaDataTask_.TaskStopped -= this.ParaReadTaskStopped;
                    this.readParaDataTask_.ConnectionError -= this.ParaReadTaskError;

                    recievedDataList.Clear();
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ServoMonitor, true);
                    IsEnabled = true;
                    return;
                }));

            }
        }

        public void ParaReadTaskError(object sender, ConnectionErrorEventArgs args)
        {
            ObdeLorData nd = ObdeLorData.Instance;
            if (nd != null)
            {
                // Sets the task's Stop flag and detaches every handler on the raising thread,
                // including TaskStopped, so a stop raised after this does not reach
                // ParaReadTaskStopped and write a file. Only the UI work is posted.
                nd.ParaStatus = ObdeLorData.pStatus.FILE_OUTPUT_ERROR;
            }
            // タスクを終了する
            args.Stop = true;
            // 念のため、イベントを消しておく。
            this.readParaDataTask_.LongStatusRecieved -= this.ParaLongStatusRecieved;
            this.readParaDataTask_.WordStatusRecieved -= this.WordStatusRecieved;
            this.readParaDataTask_.TaskStopped -= this.ParaReadTaskStopped;
            this.readParaDataTask_.ConnectionError -= this.ParaReadTaskError;
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ServoMonitor, true);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                WizardViewModel vm = this.DataContext as WizardViewModel;
                string dialogmessage = this.USB_ACCESS_ERROR;
                vm.NiEATlog = dialogmessage;
                IsEnabled = true;
                this.recievedDataList.Clear();
                // 作業範囲外データ受信時のフラグを下す
                this.OutRangeRead = false;
            }));
        }

        private void ConvertDeviceDataToGridData(List<ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem> ParameterItemList, int pair, int firstIndex, Dictionary<ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            double value = 0;
            ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem nextItem;
            string caption;

            // Writes a received value into the grid item at firstIndex. Nonzero StartPos and
            // EndPos make it a field: then it and every following item with the same DeviceNo get
            // their own slice of pair, from StringManipulations.ResolutValue with their StartPos
            // and EndPos. Otherwise the whole value goes to the one item.
            ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem item = ParameterItemList[firstIndex];

            caption = "";

            int startPos = item.StartPos;
            int endPos = item.EndPos;

            if (startPos != 0 && endPos != 0)
            {
                int itemCnt = 0;
                string currentDeviceNo = item.DeviceNo;
                string nextDeviceNo = item.DeviceNo;
                do
                {
                    nextItem = ParameterItemList[firstIndex + itemCnt];

                    int tmpPair = StringManipulations.ResolutValue(pair.ToString(), nextItem.StartPos, nextItem.EndPos);

                    if (!string.IsNullOrEmpty(nextItem.Candidate)) //候補がある場合
                    {
                        if (nextItem.SignalLogicBoundary != 0)
                        {
                            nextItem.SetSignalLogic(tmpPair);
                        }
                        // A slice at or above a nonzero boundary is shown inverted. For example,
                        // boundary 16 and slice 18 show the caption for 2 with "*" added.
                        if (tmpPair >= nextItem.SignalLogicBoundary
                            && nextItem.SignalLogicBoundary != 0)
                        {
                            // 反転表示を判定
                            nextItem.Value = this.GetCoiceItem(nextItem, tmpPair - nextItem.SignalLogicBoundary, errorItemDic) + SUFFIX_NEGATIVE;
                        }
                        else
                        {
                            caption = this.GetCoiceItem(nextItem, tmpPair, errorItemDic);
                            if (!caption.Equals(""))
                            {
                                nextItem.Value = caption;
                            }
                        }
                    }
                    else // 演算する場合
                    {
                        // 乗数を求める
                        if (!string.IsNullOrEmpty(nextItem.Precision))
                        {
                            double precision = 0.0;
                            if (!double.TryParse(nextItem.Precision, out precision))
                            {
                                // Precision that does not parse ends the whole method, so the
                                // remaining items of the same DeviceNo stay unchanged.
                                return;
                            }
                            value = tmpPair * precision;
                        }
                        else
                        {
                            value = tmpPair;
                        }
                        // 現在値を求めて、変更する
                        SetDeviceValueToItem(nextItem, value.ToString(), tmpPair, errorItemDic);
                    }
                    // The loop ends at the list end (null) or at the first item with a different
                    // DeviceNo. Items sharing a DeviceNo must therefore be next to each other in
                    // the list.
                    nextDeviceNo = (firstIndex + itemCnt + 1 < ParameterItemList.Count)
                        ? ParameterItemList[firstIndex + itemCnt + 1].DeviceNo : null;
                    itemCnt++;
                } while (currentDeviceNo == nextDeviceNo);
            }
            else
            {
                if (!string.IsNullOrEmpty(item.Precision))
                {
                    double precision = 0.0;
                    if (!double.TryParse(item.Precision, out precision))
                    {
                        return;
                    }
                    // Scaled by Precision. For example, pair 1234 with precision 0.1 gives
                    // "123.4"; if that value is not valid, the raw "1234" is recorded as the
                    // error.
                    value = pair * precision;
                    SetDeviceValueToItem(item, value.ToString(), pair, errorItemDic);
                    return;
                }
                if (item.ValueType == "hex")
                {
                    // Uppercase hex, for example 255 → "FF", set only when it changes. Hex items
                    // with candidates still go through the candidate step below.
                    string tmpValue = pair.ToString("X");
                    if (item.Value != tmpValue)
                    {
                        item.Value = tmpValue;
                        SetDeviceValueToItem(item, tmpValue, pair, errorItemDic);
                    }
                }
                else if (item.CandidatePairDic.Count == 0)
                {
                    SetDeviceValueToItem(item, pair.ToString(), pair, errorItemDic);
                }
                if (item.CandidatePairDic.Count != 0)
                {
                    if (item.SignalLogicBoundary != 0)
                    {
                        item.SetSignalLogic(pair);
                    }
                    // The same boundary rule as for fields, applied to the whole value.
                    if (pair >= item.SignalLogicBoundary
                        && item.SignalLogicBoundary != 0)
                    {
                        // 反転表示を判定
                        item.Value = this.GetCoiceItem(item, pair - item.SignalLogicBoundary, errorItemDic) + SUFFIX_NEGATIVE;
                    }
                    else
                    {
                        caption = this.GetCoiceItem(item, pair, errorItemDic);
                        if (!caption.Equals(""))
                        {
                            item.Value = caption;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// データグリッドの表示情報を取得
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        private string GetCoiceItem(ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem item, int value, Dictionary<ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            string result = "";
            string caption = string.Empty;
            // キーが見つからない場合は、エラーを表示する。
            if (item.GetCandidateCaption(value, out caption, null, -1) == StringManipulations.CandidateResults.Success)
            {
                result = caption;
            }
            else
            {
                errorItemDic.Add(item, value.ToString());
            }

            return result;
        }

        /// <summary>
        /// Deviceで受け取った値をセットする
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <param name="deviceValue"></param>
        private static void SetDeviceValueToItem(ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem item, string value, int deviceValue, Dictionary<ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            // When the value is not valid, Value is left as it was and the raw device value (not
            // the scaled one) is recorded.
            if (item.GetValueStatus(value) == ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem.ValueStatuses.Valid)
            {
                item.Value = value;
            }
            else
            {
                errorItemDic.Add(item, deviceValue.ToString());
            }
        }

        /// <summary>
        /// 受信時に作業範囲外の時にエラーのメッセージ出力する
        /// </summary>
        /// <param name="errorItemList"></param>
        private void InputInvalidDataMessage(Dictionary<ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            // Joins each error item's property name with "/" after the out-of-range header, lays
            // them out with GetErrorDetailMessage, and adds the closing text before logging. An
            // empty dictionary logs nothing.
            if (errorItemDic.Count <= 0)
            {
                return;
            }
            string message = DIALOG_RECEIVE_DATA_OUT_OF_RANGE;
            foreach (KeyValuePair<ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem, string> kvp in errorItemDic)
            {
                message += kvp.Key.GetErrorPropertyName(kvp.Value) + "/";
            }

            message = GetErrorDetailMessage(message);
            message += DIALOG_INIT_VAL_SET_SETTING_VAL;
            WizardViewModel vm = this.DataContext as WizardViewModel;
            vm.NiEATlog = message;
        }

        private string GetErrorDetailMessage(string message)
        {
            // Every tenth "/" becomes a line break and a trailing "/" is removed. Example:
            // "a/b/c/" gives "a/b/c"; with twelve names, the tenth separator becomes CRLF and the
            // twelfth, trailing one is dropped.
            string displayMessage = message;
            int cnt = 0;
            for (int I1 = 0; ;)
            {
                I1 = displayMessage.IndexOf("/", I1);
                if (I1 == -1)
                {
                    break;
                }
                cnt++;
                int I2 = cnt % 10;
                if (I2 == 0)
                {
                    if (I1 == displayMessage.Length - 1)
                    {
                        displayMessage = displayMessage.Remove(I1, 1);
                        break;
                    }
                    displayMessage = displayMessage.Remove(I1, 1);
                    displayMessage = displayMessage.Insert(I1, "\r\n");
                }
                else if (I1 == displayMessage.Length - 1)
                {
                    displayMessage = displayMessage.Remove(I1, 1);
                    break;
                }
                // After an insert, I1 points at the inserted "\r", so this step moves it past the
                // position just handled before the next search.
                I1++;
            }
            return displayMessage;
        }
        #endregion
    }
}
