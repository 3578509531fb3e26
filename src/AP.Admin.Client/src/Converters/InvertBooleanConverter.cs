/*
 * Negates a bool in both directions, so the same converter serves two-way bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Eldatix.CD.Admin.Client.Converters
{
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool input yields UnsetValue, which makes the binding use its fallback
            // value instead of producing a wrong boolean.
            bool? castedValue = value as bool?;

            return castedValue.HasValue ? !castedValue.Value : (object)DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? castedValue = value as bool?;

            return castedValue.HasValue ? !castedValue.Value : (object)DependencyProperty.UnsetValue;
        }
    }
}
