/*
 * Maps a bound value to a brush for contrast display. Only a boxed true gives the first color;
 * false, null and any non-bool value give the second. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace WELTEDEX.Presentation.UI.Utility.Converters
{
	public class BoolToContrastColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is bool && (bool)value)
			{
				// A new brush is parsed on every call.
				return (SolidColorBrush)new BrushConverter().ConvertFrom("#575757");
			}

			return (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFFFF00");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
