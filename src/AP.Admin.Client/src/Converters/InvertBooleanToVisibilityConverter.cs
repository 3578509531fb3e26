/*
 * Maps false to Visible and true to Collapsed, the reverse of the usual boolean-to-visibility
 * conversion; the back conversion returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Eldatix.CD.Admin.Client.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InvertBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if value is null or not a bool.
            return !(bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
