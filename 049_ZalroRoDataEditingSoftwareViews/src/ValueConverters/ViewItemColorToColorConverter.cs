/*
 * Converts between the view model's ViewItemColor and the WPF Color used by brushes and colour
 * pickers, keeping only red, green and blue.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ZalroRo.DataEditingSoftware.ViewModels;

namespace ZalroRo.DataEditingSoftware.Views.ValueConverters
{
    /// <summary>
    /// ViewItemColorをColorに変換する
    /// </summary>
    public class ViewItemColorToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ViewItemColor color = value as ViewItemColor;
            // A null or non-ViewItemColor value shows as transparent. Otherwise FromRgb sets alpha
            // to 255, so the colour is always opaque.
            return color == null ? Colors.Transparent : Color.FromRgb(color.R, color.G, color.B);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast expects the target to send back a Color, and the alpha channel is not
            // carried into ViewItemColor.
            Color color = (Color)value;
            return new ViewItemColor(color.R, color.G, color.B);
        }
    }
}
