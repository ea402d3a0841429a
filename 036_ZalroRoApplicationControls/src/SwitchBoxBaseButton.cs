/*
 * Defines a button that toggles an ON/OFF state on every click, shows ON as an orange background
 * and OFF as light gray, and raises CheckChanged after each toggle. It also carries a display
 * caption, a tooltip, an italic flag and an input device address for switch-box screens. The VPH
 * and VPS subclasses add nothing to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// スイッチボックス用ボタン(押下でON/OFFが切り替わる)
    /// </summary>
    public class SwitchBoxBaseButton : Button
    {
        private bool isChecked_;

        /// <summary>
        /// ON/OFFが切り替わった時に呼び出される
        /// </summary>
        public event EventHandler CheckChanged;

        /// <summary>
        /// 表示文字列
        /// </summary>
        public string Caption
        {
            // Returns null when Content is not a string.
            get { return Content as string; }
            set { Content = value; }
        }

        /// <summary>
        /// ツールチップ
        /// </summary>
        public string Tooltip
        {
            get { return ToolTip as string; }
            set { ToolTip = value; }
        }

        /// <summary>
        /// 入力デバイス(X)のアドレス
        /// </summary>
        public int Device_x_address { get; set; }

        /// <summary>
        /// 表示文字列を斜体にする
        /// </summary>
        public bool Is_Italic
        {
            get { return FontStyle == FontStyles.Italic; }
            set { FontStyle = value ? FontStyles.Italic : FontStyles.Normal; }
        }

        /// <summary>
        /// ON状態
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked_; }
            set
            {
                isChecked_ = value;
                // Setting the property only repaints the background; it does not raise
                // CheckChanged, so programmatic changes stay silent.
                Background = value ? Brushes.Orange : Brushes.LightGray;
            }
        }

        /// <summary>
        /// 押下でON/OFFを切り替えて通知する
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            // The state is flipped after base.OnClick, so Click handlers still see the old
            // IsChecked while CheckChanged handlers see the new one.
            IsChecked = !IsChecked;
            if (CheckChanged != null)
            {
                CheckChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// VPH用スイッチボックスボタン
    /// </summary>
    public class SwitchBoxVPHButton : SwitchBoxBaseButton
    {
    }

    /// <summary>
    /// VPS用スイッチボックスボタン
    /// </summary>
    public class SwitchBoxVPSButton : SwitchBoxBaseButton
    {
    }
}
