/*
 * Converters that compare an enum value with the enum member named in ConverterParameter.
 * EnumToBooleanConverter yields a bool, which can be inverted, and turns a checked state back into
 * the named member. EnumToVisibilityConverter reuses that Convert and maps its result to Visible
 * or Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZalroRo.Application.Windows.View.ViewConverter
{
    /// <summary>
    /// 指定したEnum値とConverterParameterと一致するかどうかをValueConverterとして提供するクラス。
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumToBooleanConverter : DependencyBase, IValueConverter
    {
        /// <summary>
        /// Inverseを取得・設定します。
        /// </summary>
        public bool Inverse
        {
            get { return (bool)GetValue(InverseProperty); }
            set { SetValue(InverseProperty, value); }
        }
        /// <summary>
        /// Inverseプロパティ
        /// </summary>
        private static readonly DependencyProperty InverseProperty =
            DependencyProperty.Register("Inverse", typeof(bool), typeof(EnumToBooleanConverter), new PropertyMetadata(false));
        /// <summary>
        /// 変換処理を実行します。
        /// </summary>
        /// <returns>Value内のEnum値とConverterParameterのEnumが同じならTrue</returns>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
            {
                // With no string parameter there is nothing to compare, so UnsetValue is returned
                // and the binding uses its fallback or default value.
                return DependencyProperty.UnsetValue;
            }
            // A value that is not a declared member of its enum, such as an undeclared number or
            // flag combination, also gives UnsetValue.
            if (!Enum.IsDefined(value.GetType(), value)) return DependencyProperty.UnsetValue;

            // The parameter is parsed into the value's own enum type. Value Red with parameter
            // "Red" gives true and with "Blue" gives false; Inverse then flips the result.
            Boolean result = Enum.Parse(value.GetType(), parameterString).Equals(value);

            if (Inverse)
            {
                result = !result;
            }
            return result;
        }
        /// <summary>
        /// 逆変換処理を実行します。
        /// </summary>
        /// <param name="value">RadioButtonの値</param>
        /// <param name="targetType">バインド対象のEnum型</param>
        /// <param name="parameter">バインド対象Enumの値</param>
        /// <param name="culture">カルチャ</param>
        /// <returns>Valueがfalseならば、未設定。trueの場合、バインド対象の値を返す</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;
            // Only a true input produces a value. A radio button being cleared returns UnsetValue,
            // so no member is written for it. A checked one returns the member named by the
            // parameter, parsed into the target enum type.
            if (parameterString == null || value.Equals(false))
            {
                return DependencyProperty.UnsetValue;
            }
            return Enum.Parse(targetType, parameterString);
        }
    }
    /// <summary>
    /// 指定したEnum値とConverterParameterと一致するかどうかによって、コントロールのVisibilityを切り替えるValueConverterクラス
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(Visibility))]
    public class EnumToVisibilityConverter : EnumToBooleanConverter
    {
        /// <summary>
        /// 変換処理を実行します。
        /// </summary>
        /// <returns>Value内のEnum値とConverterParameterのEnumが同じならVisibilty.Visible。違えばVisibility.Collapsed</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The base result is compared with boxed true, so both false and UnsetValue collapse
            // the control. Inverse has already been applied inside the base call.
            if (true.Equals(base.Convert(value, typeof(bool), parameter, culture)))
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
    }
}
