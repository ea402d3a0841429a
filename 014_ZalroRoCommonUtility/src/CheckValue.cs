namespace ZalroRo.Common.Utility
{
    /// <summary>
    /// 設定ファイルなどから読んだ値の範囲チェック
    /// </summary>
    public static class CheckValue
    {
        /// <summary>範囲外の値は範囲内に丸めて返す。範囲内ならtrue</summary>
        public static bool CheckMinMaxValue(int value, int minValue, int maxValue, out int result)
        {
            // Clamps to the bounds: with 1..10, 15 gives 10 and false, 0 gives 1 and false, 5
            // gives 5 and true.
            result = value < minValue ? minValue : (value > maxValue ? maxValue : value);
            return result == value;
        }

        /// <summary>範囲外の値は既定値にして返す。範囲内ならtrue</summary>
        public static bool CheckMinMaxValue(int value, int minValue, int maxValue, int defaultValue, out int result)
        {
            // Both bounds are inclusive; if minValue exceeds maxValue nothing is in range.
            bool inRange = minValue <= value && value <= maxValue;
            result = inRange ? value : defaultValue;
            return inRange;
        }

        /// <summary>範囲外の値は既定値にして返す。範囲内ならtrue</summary>
        public static bool CheckMinMaxDoubleValue(double value, double minValue, double maxValue, double defaultValue, out double result)
        {
            // A NaN value fails both comparisons and so takes the default.
            bool inRange = minValue <= value && value <= maxValue;
            result = inRange ? value : defaultValue;
            return inRange;
        }
    }
}
