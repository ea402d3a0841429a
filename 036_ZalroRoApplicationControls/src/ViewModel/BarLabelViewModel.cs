/*
 * Supplies a bar label's text and a horizontal bar brush for a value lying between a minimum and a
 * maximum. Setting Value, Unit or Digit raises PropertyChanged for the computed Text, and setting
 * Value also raises it for Bar, so bound views re-read them. Both properties are recomputed on
 * every get.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace ZalroRo.Application.Controls.ViewModel
{
    /// <summary>
    /// バーラベルの表示内容：値を最小～最大の長さのバーで、しきい値ごとの色で表示する
    /// </summary>
    public class BarLabelViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly double minValue_;
        private readonly double maxValue_;
        private readonly List<double> thresholds_;
        private readonly List<Color> colors_;
        private string caption_ = string.Empty;
        private string unit_ = string.Empty;
        private double value_;
        private int digit_;

        /// <param name="minValue">バーの最小値</param>
        /// <param name="maxValue">バーの最大値</param>
        /// <param name="thresholds">しきい値(colorsと同じ順)</param>
        /// <param name="colors">しきい値以上の値で使う色</param>
        public BarLabelViewModel(double minValue, double maxValue, List<double> thresholds, List<Color> colors)
        {
            this.minValue_ = minValue;
            this.maxValue_ = maxValue;
            this.thresholds_ = thresholds;
            // The lists are stored by reference, not copied, and are read again on every Bar get.
            this.colors_ = colors;
        }

        /// <summary>項目名</summary>
        public string Caption
        {
            get { return this.caption_; }
            set { this.caption_ = value; this.OnPropertyChanged("Caption"); }
        }

        /// <summary>単位</summary>
        public string Unit
        {
            get { return this.unit_; }
            // Raises Text rather than Unit, because the bound label shows the unit only through
            // Text.
            set { this.unit_ = value; this.OnPropertyChanged("Text"); }
        }

        /// <summary>値</summary>
        public double Value
        {
            get { return this.value_; }
            set { this.value_ = value; this.OnPropertyChanged("Text"); this.OnPropertyChanged("Bar"); }
        }

        /// <summary>小数点以下の桁数</summary>
        public int Digit
        {
            get { return this.digit_; }
            set { this.digit_ = value; this.OnPropertyChanged("Text"); }
        }

        /// <summary>表示文字列(値と単位)</summary>
        public string Text
        {
            // A negative Digit is treated as 0; for example, value 3.14159 with Digit 2 and unit
            // "V" gives "3.14 V".
            get { return this.value_.ToString("F" + Math.Max(this.digit_, 0)) + " " + this.unit_; }
        }

        /// <summary>値の位置まで、値が達したしきい値の色で塗るバー</summary>
        public Brush Bar
        {
            get
            {
                Color color = this.colors_.Count > 0 ? this.colors_[0] : Colors.LightGray;
                for (int i = 0; i < this.thresholds_.Count && i < this.colors_.Count; i++)
                {
                    if (this.value_ >= this.thresholds_[i])
                    {
                        // There is no break, so the last threshold the value reaches wins. With
                        // thresholds 0, 50, 80 and colors green, yellow, red, a value of 60 ends
                        // on yellow; a value below every threshold keeps the first color.
                        color = this.colors_[i];
                    }
                }
                double span = this.maxValue_ - this.minValue_;
                // Fraction of the bar to fill, clamped to 0..1: min 0, max 200 and value 60 give
                // 0.3. A span of zero or less gives 0, which shows no fill.
                double rate = span > 0 ? Math.Min(Math.Max((this.value_ - this.minValue_) / span, 0), 1) : 0;
                GradientStopCollection stops = new GradientStopCollection();
                stops.Add(new GradientStop(color, 0));
                stops.Add(new GradientStop(color, rate));
                stops.Add(new GradientStop(Colors.Transparent, rate));
                // Angle 0 runs left to right. The two stops at rate give a hard edge: solid color
                // up to rate, transparent after it.
                return new LinearGradientBrush(stops, 0);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
