/*
 * A window that reports progress: worker code sets Value and ProgressMessagge, and each write is
 * sent through the window's Dispatcher to the bar or text block. A window hook started in
 * Window_Loaded drops close, maximize and minimize system commands, so the user cannot dismiss or
 * resize the window. Closing is left to the code that opened it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace ZalroRo.Common.Windows
{
    /// <summary>
    /// ProgressReportWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressReportWindow : Window
    {
        /// <summary>
        /// Both signatures match DependencyObject.SetValue(DependencyProperty, object), so
        /// OnInitialized can bind them to the controls' SetValue.
        /// </summary>
        protected delegate void UpdateProgressBarDelegate(DependencyProperty dp, Object value);
        protected delegate void UpDateProgressMessageDelegate(DependencyProperty dp, Object value);

        private UpdateProgressBarDelegate updatePbDelegate;
        private UpDateProgressMessageDelegate updatePmDelegate;

        /// <summary>
        /// Minimum, Maximum and the Value getter read the bar directly, so they must be called on
        /// the window's own thread.
        /// </summary>
        public double Minimum { get { return this.progressBar.Minimum; } }
        public double Maximum { get { return this.progressBar.Maximum; } }
        public double Value
        {
            get { return this.progressBar.Value; }
            set
            {
                // Dispatcher.Invoke is synchronous, so a worker thread blocks here until the UI
                // thread has applied the value at Background priority.
                this.Dispatcher.Invoke(this.updatePbDelegate, System.Windows.Threading.DispatcherPriority.Background,
                    ProgressBar.ValueProperty, value);
            }
        }

        public string ProgressMessagge
        {
            set
            {
                // This property is write-only, and the text shows only if the window was built
                // with prgMsgVis set to Visible.
                this.Dispatcher.Invoke(this.updatePmDelegate, System.Windows.Threading.DispatcherPriority.Background,
                  TextBlock.TextProperty, value);
            }
        }


        /// <summary>
        /// Keeps the bar's range from XAML and starts it at 0.
        /// </summary>
        public ProgressReportWindow(Window owner, Visibility prgMsgVis = Visibility.Collapsed)
        {
            this.InitializeComponent();
            this.Owner = owner;
            this.progressBar.Value = 0;
            this.progressMessage.Visibility = prgMsgVis;
        }
        /// <summary>
        /// Busy display for work of unknown length: the bar runs without a value when isIndeterminate is true.
        /// </summary>
        public ProgressReportWindow(Window owner, Visibility prgMsgVis, bool isIndeterminate) : this(owner, prgMsgVis)
        {
            // Set after the chained constructor, so this overrides any IsIndeterminate value from
            // XAML.
            this.progressBar.IsIndeterminate = isIndeterminate;
        }
        public ProgressReportWindow(double min, double max, Window owner, Visibility prgMsgVis = Visibility.Collapsed)
        {
            this.InitializeComponent();
            this.Owner = owner;
            // For example, min 0 and max 200 make Value 100 draw the bar half full.
            this.progressBar.Minimum = min;
            this.progressBar.Maximum = max;
            this.progressBar.Value = 0;
            this.progressMessage.Visibility = prgMsgVis;
        }

        protected override void OnInitialized(EventArgs e)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // These delegates are built here, so the Value and ProgressMessagge setters only work
            // once initialization has run.
            this.updatePbDelegate = new UpdateProgressBarDelegate(this.progressBar.SetValue);
            this.updatePmDelegate = new UpDateProgressMessageDelegate(this.progressMessage.SetValue);
            base.OnInitialized(e);
        }

        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        private const int SC_MAXIMIZE = 0xF030;     // 最大化コマンド
        private const int SC_MINIMIZE = 0xF020;     // 最小化コマンド
        /// <summary>
        /// Setting handled to true stops further handling of a message. Here that swallows
        /// SC_CLOSE, SC_MAXIMIZE and SC_MINIMIZE, while all other messages pass on.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSCOMMAND && wParam.ToInt32() == SC_CLOSE)
            {  // ウィンドウが閉じられそうなとき
               // 何もせず
                handled = true;
            }

            if (msg == WM_SYSCOMMAND)
            {
                if ((wParam.ToInt32() == SC_MAXIMIZE) || (wParam.ToInt32() == SC_MINIMIZE))
                {
                    handled = true;
                }
            }

            // The return value carries no meaning here; only handled decides whether the message
            // is consumed.
            return IntPtr.Zero;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HwndSource hwndSrc = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            // The Win32 handle exists once Loaded fires, so the hook can be attached here.
            hwndSrc.AddHook(new HwndSourceHook(WndProc));
        }
    }
}
