/*
 * Base class for brand logo controls. It adds the IsContrast dependency property, which defaults
 * to false. Logo copies its own IsContrast onto it when loading, so bindings can react.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELTEDEX.Presentation.UI.Utility.Logos
{
	public class LogoUserControl : UserControl
	{
		public static readonly DependencyProperty IsContrastProperty = DependencyProperty.Register("IsContrast", typeof(bool), typeof(LogoUserControl), new PropertyMetadata(false));

		public bool IsContrast
		{
			get { return (bool)GetValue(IsContrastProperty); }
			set { SetValue(IsContrastProperty, value); }
		}
	}
}
