/*
 * Multi-value converter that returns, as an int, the length of the longest string form among the
 * bound values. Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZalroRo.Application.Windows.View.ViewConverter
{
    /// <summary>
    /// クラス内の値を利用して、String値には何文字存在するのかを取得する
    /// </summary>
    public class RangeToMaxLengthConverter : DependencyBase, IMultiValueConverter
    {
        /// <summary>
        /// クラス内の値セットからString値の最大文字数を取得する。
        /// </summary>
        /// <param name="values">クラス内のString型の値</param>
        /// <param name="targetType">xamlで記述している値のタイプ(TextBoxからの呼び出しのため無関係)</param>
        /// <param name="parameter">使用しない</param>
        /// <param name="culture">カルチャ(使用しない)</param>
        /// <returns>コントロールの最大文字数</returns>
        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starts at 0, so an empty array or one holding only nulls yields 0. Nulls are skipped
            // and other values are measured through ToString, so 12345 counts as 5 and ["ab",
            // 12345, null] gives 5.
            Int32 param = 0;
            foreach (var value in values)
            {
                if (null != value)
                {
                    param = Math.Max(param, value.ToString().Length);
                }
            }

            return param; //何文字だよという値を返す。
        }

        /// <summary>
        /// 逆変換はサポートしない。
        /// </summary>
        /// <param name="value">xamlで記述している値</param>
        /// <param name="targetTypes">xamlで記述している値の型</param>
        /// <param name="parameter">使用しない</param>
        /// <param name="culture">カルチャ(使用しない)</param>
        /// <returns>コントロールに格納した値(使用しない)</returns>
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always throws, so bindings that use this converter must not write back to their
            // sources.
            throw new NotSupportedException();
        }
    }
}
