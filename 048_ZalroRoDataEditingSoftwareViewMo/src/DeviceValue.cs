/*
 * Holds an integer device value together with a resolution (precision) and an integer range, and
 * converts between that raw integer and the decimal number shown on screen. The raw value times
 * the precision gives the display number, rounded and formatted to as many decimals as the
 * precision implies. Parsing goes the other way: Update turns typed text into a raw integer and
 * stores it only if it falls inside the range. A maximum of 0 switches the upper bound check off
 * in both the MaxValue setter and Update. The static helpers hold the conversion rules so callers
 * can use them without an instance.
 */
using System;

namespace ZalroRo.DataEditingSoftware.ViewModels
{
    /// <summary>
    /// 機器入力値.
    /// </summary>
    public class DeviceValue
    {
        /// <summary>
        /// Step size of one raw unit in display units, for example 0.01 means raw 1234 is shown as
        /// 12.34.
        /// </summary>
        protected double precision_;

        /// <summary>
        /// 機器入力値.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// 表示値.
        /// </summary>
        public string DisplayText
        {
            // Example: Value 1234 with precision 0.01 gives 12.34, which is formatted to two
            // decimals as "12.34".
            get { return ToDisplayText(Value, precision_); }
        }

        /// <summary>
        /// 表示値（数値）.
        /// </summary>
        public double DisplayValue
        {
            get { return ToDisplayValue(Value, precision_); }
        }

        /// <summary>
        /// 最小入力値.
        /// </summary>
        public int MinValue
        {
            get
            {
                return minValue_;
            }
            set
            {
                minValue_ = value;
                // Raising the minimum pulls the current value up to it, so Value never sits below
                // a newly set minimum.
                if (Value < minValue_)
                {
                    Value = minValue_;
                }
            }
        }
        protected int minValue_;

        /// <summary>
        /// 最小値（表示値）.
        /// </summary>
        public string DisplayMinValue
        {
            get { return ToDisplayText(minValue_, precision_); }
        }

        /// <summary>
        /// 最大入力値.
        /// </summary>
        public int MaxValue
        {
            get
            {
                return maxValue_;
            }
            set
            {
                maxValue_ = value;
                // A maximum of 0 means no upper limit, so the value is not clamped down to 0.
                if (maxValue_ < Value && maxValue_ != 0)
                {
                    Value = maxValue_;
                }
            }
        }
        protected int maxValue_ = int.MaxValue;

        /// <summary>
        /// 最大値（表示値）.
        /// </summary>
        public string DisplayMaxValue
        {
            get { return ToDisplayText(maxValue_, precision_); }
        }

        /// <summary>
        /// Fields are assigned directly, so a value outside minValue..maxValue passed here is kept
        /// as is and is not clamped.
        /// </summary>
        public DeviceValue(int value, double precision, int minValue, int maxValue)
        {
            Value = value;
            precision_ = precision;
            minValue_ = minValue;
            maxValue_ = maxValue;
        }

        public override bool Equals(object obj)
        {
            DeviceValue data = obj as DeviceValue;
            if (data == null)
            {
                return false;
            }
            return data.Value == Value;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public DeviceValue Copy()
        {
            return new DeviceValue(Value, precision_, minValue_, maxValue_);
        }

        /// <summary>
        /// src must not be null. Copies the fields without going through the MinValue and MaxValue
        /// setters, so no clamping happens.
        /// </summary>
        public void CopyFrom(DeviceValue src)
        {
            this.Value = src.Value;
            this.precision_ = src.precision_;
            this.minValue_ = src.minValue_;
            this.maxValue_ = src.maxValue_;
        }

        /// <summary>
        /// 値を更新する.
        /// </summary>
        /// <param name="text">数値（文字列）</param>
        /// <returns>結果</returns>
        public InputValueResults Update(string text)
        {
            double input;
            // Parses with the current culture's number format. On failure Value is left unchanged.
            if (!double.TryParse(text, out input))
            {
                return InputValueResults.NotNumber;
            }

            int newValue = ConvertToDeviceValue(input);

            // Both bounds are checked on the raw integer after conversion, and Value is assigned
            // only when both pass.
            if (newValue < minValue_)
            {
                return InputValueResults.MinOver;
            }
            if(maxValue_ < newValue && maxValue_ != 0)
            {
                return InputValueResults.MaxOver;
            }

            Value = newValue;

            return InputValueResults.Success;
        }


        /// <summary>
        /// 表示値が等しいか.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="trg"></param>
        /// <returns></returns>
        public int CompareDisplayValue(double src, double trg)
        {
            return CompareDisplayValue(src, trg, precision_);
        }


        /// <summary>
        /// 表示値が等しいか.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="trg"></param>
        /// <returns></returns>
        public static int CompareDisplayValue(double src, double trg, double precision)
        {
            // Values closer than one precision step count as equal. Example: 1.004 and 1.0 with
            // precision 0.01 differ by 0.004, so the result is 0.
            var abs = Math.Abs(src - trg);
            if (abs < precision)
            {
                return 0;
            }

            if (src < trg)
            {
                return -1;
            }
            return 1;
        }


        /// <summary>
        /// 数値を表示用の文字列に変換する.
        /// </summary>
        /// <param name="value">数値</param>
        /// <param name="precision">分解能</param>
        /// <returns>表示用の文字列</returns>
        public static string DisplayValueToText(double value, double precision)
        {
            int digit = CalcDigit(precision);
            // Rounds before formatting, and the fixed-point format keeps trailing zeros. Example:
            // 2.5 with precision 0.01 gives "2.50".
            double roundValue = Math.Round(value, digit);

            return roundValue.ToString(string.Format("F{0}", digit));
        }

        public static string ToFormat(double precision)
        {
            int digit = CalcDigit(precision);
            return string.Format("F{0}", digit);
        }

        /// <summary>
        /// 数値を機器入力値に変換する
        /// </summary>
        /// <param name="value">数値</param>
        /// <param name="precision">分解能</param>
        /// <returns>機器入力値</returns>
        public static int ConvertToDeviceValue(double value, double precision)
        {
            int digit = CalcDigit(precision);
            double scale = Math.Pow(10, digit);
            value = precision > 0 ? value * scale / (precision * scale) : value * scale;
            // Halves round away from zero. Example: 1.5 with precision 1 becomes 2, and -1.5
            // becomes -2.
            var deviceValue = (int)Math.Round(value, MidpointRounding.AwayFromZero);

            // Divides by precision (scaled so a power of ten divides by exactly 1), so resolutions
            // that are not a power of ten keep their step size: precision 0.5 and input 3.5 give 7.
            return deviceValue;
        }
        protected int ConvertToDeviceValue(double value)
        {
            return ConvertToDeviceValue(value, precision_);
        }

        //---------------------------------------------------------
        // 内部関数
        //---------------------------------------------------------

        // Valueを表示用の文字列に変換する.
        protected static string ToDisplayText(int value, double precision)
        {
            return DisplayValueToText(ToDisplayValue(value, precision), precision);
        }

        // Valueを表示用の数値に変換する.
        protected static double ToDisplayValue(int value, double precision)
        {
            // The product is rounded to the precision's digit count to drop floating-point noise
            // from the multiplication.
            return ToRoundValue(value * precision, precision);
        }

        // 数値を表示用に丸める.
        protected static double ToRoundValue(double value, double precision)
        {
            int digit = CalcDigit(precision);
            return Math.Round(value, digit);
        }

        // 精度→小数点以下の桁数変換.
        protected static int CalcDigit(double precision)
        {
            // A precision of zero or less is treated as an integer display with no decimals.
            if (precision <= 0) { return 0; }

            // 0.01なら-log10で2になる.
            return (int)Math.Round(-Math.Log10(precision));
        }
    }
}
