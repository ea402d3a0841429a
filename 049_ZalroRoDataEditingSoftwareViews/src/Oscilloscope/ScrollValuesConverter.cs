/*
 * Multi-binding converter that packs the bound scroll positions into a double array for the save
 * command; it converts in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZalroRo.DataEditingSoftware.Views.Oscilloscope
{
    /// <summary>
    /// スクロールバーの位置（CH1～CH4、時間軸の順）を保存コマンドに渡す配列にする
    /// </summary>
    public class ScrollValuesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a boxed double, null included, becomes 0.0, so the array keeps
            // one entry per binding in binding order.
            return Array.ConvertAll(values, v => v is double ? (double)v : 0.0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
