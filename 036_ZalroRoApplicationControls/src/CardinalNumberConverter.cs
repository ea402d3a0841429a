/*
 * Maps a radix label string to a NumericInputUserControl.CardinalNumbers value for WPF binding;
 * only the forward direction yields a radix, while ConvertBack ignores its input.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ZalroRo.Application.Data;

using ZalroRo.Application.Usb;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// コンバートクラス(進数の文字列を進数の種類に変換する)
    /// </summary>
    [ValueConversion(typeof(string), typeof(NumericInputUserControl.CardinalNumbers))]
    class CardinalNumberConverter : IValueConverter
    {
        /// <summary>
        /// 進数のバインディングを行う
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string source = (string)value;
            // DecimalDigit is the default, so any string other than the two matched below, for
            // example "8進", also gives DecimalDigit.
            NumericInputUserControl.CardinalNumbers ret = NumericInputUserControl.CardinalNumbers.DecimalDigit;
            // string.Equals compares the whole string ordinally; "16進" becomes HexaDecimal.
            if ( source.Equals("10進") )
            {
                ret = NumericInputUserControl.CardinalNumbers.DecimalDigit;
            }
            else if (source.Equals( "16進" ))
            {
                ret = NumericInputUserControl.CardinalNumbers.HexaDecimal;
            }
            return ret;
        }

        /// <summary>
        /// 今回は使っていない
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>const true</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the boolean true for every input; no radix label is rebuilt from the enum
            // value.
            return true;
        }
    }
}
