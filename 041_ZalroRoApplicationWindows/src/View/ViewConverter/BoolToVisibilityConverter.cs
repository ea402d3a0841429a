/*
 * Value converter that maps a boolean to Visibility and back. Two dependency properties choose
 * which boolean means visible and which non-visible state to use otherwise. Both conversions read
 * these properties while holding a lock on the instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZalroRo.Application.Windows.View.ViewConverter
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : DependencyBase, IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            lock (this)
            {
                // The value must be a boxed bool, or the cast throws. With MapToVisible true, true
                // gives Visible and false gives Invisible (Collapsed unless set to Hidden). With
                // MapToVisible false the mapping flips, so false gives Visible.
                return ((bool)value == MapToVisible) ? Visibility.Visible : Invisible;
            }
        }
        /// <summary>
        /// Convert Back
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            lock (this)
            {
                // Only Visible maps back to MapToVisible; Hidden and Collapsed both give its
                // opposite, whichever one Invisible is set to.
                return ((Visibility)value == Visibility.Visible) ? MapToVisible : !MapToVisible;
            }
        }
        /// <summary>
        /// 表示状態を判断する真偽値を取得・設定します。
        /// </summary>
        public bool MapToVisible
        {
            get { return (bool)GetValue(MapToVisibleProperty); }
            set { SetValue(MapToVisibleProperty, value); }
        }
        /// <summary>
        /// 非表示時の表示状態を取得・設定します。
        /// </summary>
        public Visibility Invisible
        {
            get { return (Visibility)GetValue(InvisibleProperty); }
            set { SetValue(InvisibleProperty, value); }
        }
        /// <summary>
        /// MapToVisibilityプロパティ
        /// </summary>
        private static readonly DependencyProperty MapToVisibleProperty =
            DependencyProperty.Register("MapToVisible", typeof(bool), typeof(BoolToVisibilityConverter), new PropertyMetadata(true));
        /// <summary>
        /// Invisibilityプロパティ
        /// </summary>
        private static readonly DependencyProperty InvisibleProperty =
            DependencyProperty.Register("Invisible", typeof(Visibility), typeof(BoolToVisibilityConverter), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public BoolToVisibilityConverter()
            : base()
        {
            // Assigns the same values the registrations use as defaults: true means visible, and
            // Collapsed is used otherwise.
            this.MapToVisible = true;
            this.Invisible = Visibility.Collapsed;
        }
    }
}
