/*
 * Provides label-based lamps whose background shows an ON or OFF color, each given as an R, G, B
 * integer array. Changing the state or either color calls UpdateColor, which rebuilds the brush
 * from whichever array matches the current state. The constructor does this once, so a new lamp
 * starts in the OFF color. IOStatusViewLabelCommon adds an ID and exposes Caption as Signal.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 出力モニタ用ランプ(ON/OFFを色で表示する)
    /// </summary>
    public class SwitchBoxLabel : Label
    {
        private bool isLabelChecked_;
        /// <summary>
        /// Defaults are pure green (0,255,0) for ON and white (255,255,255) for OFF.
        /// </summary>
        private int[] on_color_ = { 0, 255, 0 };
        private int[] off_color_ = { 255, 255, 255 };

        public SwitchBoxLabel()
        {
            UpdateColor();
        }

        /// <summary>
        /// 表示文字列
        /// </summary>
        public string Caption
        {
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
        /// 出力デバイス(Y)のアドレス
        /// </summary>
        public int Device_x_address { get; set; }

        /// <summary>
        /// ON時の色(R,G,B)
        /// </summary>
        public int[] On_color
        {
            get { return on_color_; }
            // The array is kept by reference, so editing its elements later has no visible effect
            // until a setter runs UpdateColor again.
            set { on_color_ = value; UpdateColor(); }
        }

        /// <summary>
        /// OFF時の色(R,G,B)
        /// </summary>
        public int[] Off_color
        {
            get { return off_color_; }
            set { off_color_ = value; UpdateColor(); }
        }

        /// <summary>
        /// ON状態
        /// </summary>
        public bool IsLabelChecked
        {
            get { return isLabelChecked_; }
            set { isLabelChecked_ = value; UpdateColor(); }
        }

        private void UpdateColor()
        {
            int[] rgb = isLabelChecked_ ? on_color_ : off_color_;
            // Each element is cast to byte without a range check, so values wrap in the default
            // unchecked context (256 becomes 0). An array shorter than three elements throws
            // IndexOutOfRangeException.
            Background = new SolidColorBrush(Color.FromRgb((byte)rgb[0], (byte)rgb[1], (byte)rgb[2]));
        }
    }

    /// <summary>
    /// 入出力状態表示用ランプ
    /// </summary>
    public class IOStatusViewLabelCommon : SwitchBoxLabel
    {
        /// <summary>
        /// 設定ファイルのコントロールID
        /// </summary>
        public int No { get; set; }

        /// <summary>
        /// 信号名
        /// </summary>
        public string Signal
        {
            get { return Caption; }
            set { Caption = value; }
        }
    }

    /// <summary>
    /// VPH用入出力状態表示ランプ
    /// </summary>
    public class IOStatusViewLabelVPH : IOStatusViewLabelCommon
    {
    }
}
