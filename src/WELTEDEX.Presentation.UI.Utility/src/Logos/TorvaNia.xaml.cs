/*
 * Logo control for one brand. Logo_SizeChanged scales the element named Logo by its actual size
 * over 209 × 55. At 209 × 27.5 that gives 1 horizontally and 0.5 vertically.
 */
using System.Windows;
using System.Windows.Media;

namespace WELTEDEX.Presentation.UI.Utility.Logos
{
	public partial class TorvaNia : LogoUserControl
	{
		private const double ImageWidth = 209;
		private const double ImageHeight = 55;

		public TorvaNia()
		{
			InitializeComponent();
			// Bindings without an explicit source resolve against this control.
			this.DataContext = this;
		}

		private void Logo_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			var scaleX = Logo.ActualWidth / ImageWidth;
			var scaleY = Logo.ActualHeight / ImageHeight;
			var scale = new ScaleTransform(scaleX, scaleY);

			Logo.LayoutTransform = scale;
			Logo.UpdateLayout();
		}
	}
}
