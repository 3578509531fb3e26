/*
 * Binds enum values to check boxes or radio buttons. Convert tests whether the value contains the
 * flag given as parameter, and ConvertBack returns that parameter only when checked.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Eldatix.CD.Admin.Client.Converters
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return false;

            var val = (Enum)value;
            // HasFlag throws when the parameter is null or of another enum type; a zero-valued
            // parameter always tests true.
            return val.HasFlag((Enum) parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking yields DoNothing, so the source keeps its current value.
            if (!value.Equals(true))
                return Binding.DoNothing;

            return parameter;
        }
    }
}
