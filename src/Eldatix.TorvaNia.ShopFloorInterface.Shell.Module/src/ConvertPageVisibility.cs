/*
 * Two one-way WPF binding converters that turn a bound value into Visible or Collapsed, with
 * ConvertBack returning null. One shows an element when a bound string is non-empty; the other
 * shows it when a bound CurrentView equals the view named by the converter parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Model;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell {
    [ValueConversion(typeof (string), typeof (Visibility))]
    public class StringToVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var url = (string)value;
            // Null and empty strings both collapse; any other string, even whitespace, shows.
            return !String.IsNullOrEmpty(url) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }

    [ValueConversion(typeof(CurrentView), typeof(Visibility))]
    public class CurrentViewToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is CurrentView)
            {
                var currentview = (CurrentView)value;

                // The parameter must be the exact name of a CurrentView member: Enum.Parse throws
                // for an unknown name, and a null parameter fails on ToString before parsing.
                CurrentView page = (CurrentView)Enum.Parse(typeof(CurrentView), parameter.ToString());
                return (currentview == page)
                  ? Visibility.Visible
                  : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
