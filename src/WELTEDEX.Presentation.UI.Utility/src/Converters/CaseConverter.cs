/*
 * Changes the letter case of bound text according to TextCaseType, using the binding's culture. A
 * string comes back converted. For a Panel, the Text of its first child is rewritten in place when
 * that child is a TextBlock, and the panel itself is returned. Any other value, null included,
 * passes through unchanged, and so does ConvertBack.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WELTEDEX.Presentation.UI.Utility.Converters
{
	public enum TextCaseType
	{
		None,
		Lowercase,
		Uppercase
	}

	public class CaseConverter : IValueConverter
	{
		public TextCaseType TextCaseType { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is string)
			{
				var strValue = value as string;
				return TransformTextCase(culture, strValue);
			}

			if (!(value is Panel))
			{
				return value;
			}

			// FirstOrDefault gives null for an empty panel, and the cast gives null when the first
			// child is not a TextBlock. In both cases the panel is left as it is.
			var syntaxEntryControl = (value as Panel).Children.Cast<UIElement>().FirstOrDefault() as TextBlock;

			if (syntaxEntryControl != null)
			{
				var transformedText = TransformTextCase(culture, syntaxEntryControl.Text);
				if (transformedText != null)
				{
					syntaxEntryControl.Text = transformedText.ToString();
				}
			}

			return value;
		}

		private object TransformTextCase(System.Globalization.CultureInfo culture, string text)
		{
			switch (TextCaseType)
			{
				case TextCaseType.None:
					return text;
				case TextCaseType.Lowercase:
					return text.ToLower(culture);
				case TextCaseType.Uppercase:
					return text.ToUpper(culture);
				default:
					// This case is reached only for values outside the enum. The null result makes
					// the caller keep the existing text.
					return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value;
		}
	}
}
