/*
 * Implements a signal button that is ON while the left mouse button is held and OFF on release,
 * while a right-button press flips the state and holds it. Every mouse action goes through
 * ChangeCheck, which updates the orange or gray background and raises CheckChanged even when the
 * state did not change. MomentaryToggleButton adds methods that apply values from a settings file
 * and subscribe a handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 入力信号ボタン(左押下中だけON、右クリックでON/OFF保持)
    /// </summary>
    public class SwitchBoxToggleButton : Button
    {
        private bool isChecked_;

        /// <summary>
        /// ON/OFFが切り替わった時に呼び出される
        /// </summary>
        public event EventHandler CheckChanged;

        /// <summary>
        /// 入力デバイス(X)のアドレス
        /// </summary>
        public int Device_x_address { get; set; }

        /// <summary>
        /// ON状態
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked_; }
            set
            {
                isChecked_ = value;
                Background = value ? Brushes.Orange : Brushes.LightGray;
            }
        }

        /// <summary>
        /// The preview override runs in the tunnelling phase, before Button's own left-button
        /// handling.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            ChangeCheck(true);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            // Release always forces OFF, so a state held ON by right-click is cleared by the next
            // left click.
            ChangeCheck(false);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            ChangeCheck(!IsChecked);
        }

        private void ChangeCheck(bool isChecked)
        {
            IsChecked = isChecked;
            // Raised on every press and release, not only on real changes, so handlers must
            // tolerate repeated ON or OFF notifications.
            if (CheckChanged != null)
            {
                CheckChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// スイッチボックス画面の入力信号ボタン
    /// </summary>
    public class MomentaryToggleButton : SwitchBoxToggleButton
    {
        /// <summary>
        /// 設定ファイルの内容を反映する
        /// </summary>
        public void SetProperties(string caption, string tooltip, int device_x_address, bool is_Italic)
        {
            Content = caption;
            ToolTip = tooltip;
            Device_x_address = device_x_address;
            FontStyle = is_Italic ? FontStyles.Italic : FontStyles.Normal;
        }

        /// <summary>
        /// ON/OFF切替時のイベントハンドラを登録する
        /// </summary>
        public void SetCheckChangedEventHandler(EventHandler handler)
        {
            // Adds the handler rather than replacing it, so calling this twice subscribes the same
            // handler twice.
            CheckChanged += handler;
        }
    }
}
