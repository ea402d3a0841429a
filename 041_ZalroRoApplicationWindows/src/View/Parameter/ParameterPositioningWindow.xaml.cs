/*
 * Dialog for editing parameter position settings: after the native window is created it strips the
 * minimize and maximize buttons, and it builds its title from language-file format strings.
 * Preview key handlers on the dock panel make Enter move focus like Tab, sharing the tabmoved flag
 * between key-down and key-up. Closing unhooks those handlers and releases the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalroRo.Application.Windows.ViewModel.Parameter;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace ZalroRo.Application.Windows.View.Parameter
{
    /// <summary>
    /// ParameterPositioningWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParameterPositioningWindow : ZalroRo.Common.Mvvm.View.WindowBase
    {
        /// <summary>
        /// Win32 style index for Get/SetWindowLong; 0x30000 combines WS_MINIMIZEBOX (0x20000) and
        /// WS_MAXIMIZEBOX (0x10000).
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAX_MINBOX = 0x30000;
        /// <summary>
        /// Set on the first Tab key-down and cleared on Tab or Return key-up; while set, Return is
        /// not turned into Tab.
        /// </summary>
        private bool tabmoved = false;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex,
                        int dwNewLong);
        /// <summary>
        /// Raises the SourceInitialized event.
        /// </summary>
        /// <seealso cref="E:System.Windows.Window.SourceInitialized" />
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The native handle only exists from SourceInitialized on, so the style change cannot
            // happen in the constructor.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            int style = GetWindowLong(hwnd, GWL_STYLE);
            // Clears just the two box bits and keeps every other style bit as it was.
            style &= ~WS_MAX_MINBOX;
            SetWindowLong(hwnd, GWL_STYLE, style);

        }

        /// <summary>
        /// Initializes a new instance of the ParameterPositioningWindow class.
        /// </summary>
        public ParameterPositioningWindow(ParameterPositioningViewModel ppw, string name)
        {
            InitializeComponent();
            this.DataContext = ppw;
            // Title initial setting
            this.Title = string.Format(
                Application.Xml.LanguageXmlSettings.getValue("commonTitleFormat"),
                string.Format(
                    Application.Xml.LanguageXmlSettings.getValue("ParameterPosSettingName"),
                    name));

            this.ParaPosDockPanel.PreviewKeyDown += ParaPosSettingDockPanel_PreviewKeyDown;
            this.ParaPosDockPanel.PreviewKeyUp += ParaPosSettingDockPanel_PreviewKeyUp;
        }

        /// <summary>
        /// Updates the title.
        /// </summary>
        /// <param name="name">The name.</param>
        public void UpDateTitle(string name)
        {
            // Same nested format as the constructor: the name fills ParameterPosSettingName, and
            // that result fills commonTitleFormat.
            this.Title = string.Format(
                Application.Xml.LanguageXmlSettings.getValue("commonTitleFormat"),
                string.Format(
                    Application.Xml.LanguageXmlSettings.getValue("ParameterPosSettingName"),
                    name));
        }

        protected override void OnClosed(EventArgs e)
        {
            this.ParaPosDockPanel.PreviewKeyDown -= ParaPosSettingDockPanel_PreviewKeyDown;
            this.ParaPosDockPanel.PreviewKeyUp -= ParaPosSettingDockPanel_PreviewKeyUp;
            // Dropping the DataContext detaches bindings from the view model passed in at
            // construction.
            DataContext = null;
            base.OnClosed(e);
            GC.Collect();
        }

        private void ParaPosSettingDockPanel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Change Tab action , Enter --> Tab

            // press Tab & keep Tab
            //  tab ->tab->tab
            if (e.Key == Key.Tab && e.IsRepeat)
            {
                // Auto-repeat Tab events are swallowed, so holding Tab moves focus once per press.
                e.Handled = true;
            }
            else if (e.Key == Key.Tab && !tabmoved)
            {
                tabmoved = true;

            }
            else if (e.Key == Key.Return && !tabmoved)
            {
                // A Tab key-down is fed through InputManager so focus advances as if Tab were
                // pressed; the Return event itself is not marked handled.
                KeyEventArgs eArgs = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Tab);
                eArgs.RoutedEvent = Keyboard.PreviewKeyDownEvent;
                InputManager.Current.ProcessInput(eArgs);
            }
            //Else release Tab do nomal action
        }
        private void ParaPosSettingDockPanel_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Releasing either key re-arms the handler for the next press.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                tabmoved = false;
            }
        }

    }
}
