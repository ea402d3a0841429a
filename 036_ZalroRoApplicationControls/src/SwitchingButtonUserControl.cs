/*
 * Wraps a single button that switches between start and stop. IsRunning stores the state and sets
 * the button text to the localized stop label while running, and to the start label otherwise.
 * Only a click raises IsRunningPropertyChangedEventHandler, so setting IsRunning or calling
 * InitDispaly from code changes the display silently.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 測定の開始/停止を切り替えるボタン
    /// </summary>
    public class SwitchingButtonUserControl : UserControl
    {
        private readonly Button button_ = new Button();
        private bool isRunning_;

        /// <summary>
        /// ボタン押下で実行状態が切り替わった時に呼び出される
        /// </summary>
        public event EventHandler IsRunningPropertyChangedEventHandler;

        public SwitchingButtonUserControl()
        {
            Content = button_;
            button_.Click += Button_Click;
            // Sets the initial start caption, so the language lookup already runs during
            // construction.
            InitDispaly();
        }

        /// <summary>
        /// 実行中ならtrue(ボタンは停止を表示する)
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning_; }
            set
            {
                isRunning_ = value;
                button_.Content = LanguageXmlSettings.getValue(value ? "commonStop" : "commonStart");
            }
        }

        /// <summary>
        /// 停止中の表示に戻す
        /// </summary>
        public void InitDispaly()
        {
            IsRunning = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The new state is stored before the event fires, so handlers read the state the user
            // just chose.
            IsRunning = !IsRunning;
            if (IsRunningPropertyChangedEventHandler != null)
            {
                IsRunningPropertyChangedEventHandler(this, EventArgs.Empty);
            }
        }
    }
}
