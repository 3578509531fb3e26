/*
 * Combines several bound booleans into one that is true only when all are true; with no values it
 * returns true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Eldatix.CD.Admin.Client.Converters
{
    public class MultiBooleanAllConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Each value is cast to bool, so an unset or non-bool source value throws.
            return values.All(x => (bool)x);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
