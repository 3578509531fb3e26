/*
 * Logo control for one brand. Logo_SizeChanged scales the element named Logo by its actual size
 * over 96 × 27. At 192 × 27 that gives 2 horizontally and 1 vertically.
 */
using System.Windows;
using System.Windows.Media;

namespace WELTEDEX.Presentation.UI.Utility.Logos
{
	public partial class Wto : LogoUserControl
	{
		private const double ImageWidth = 96;
		private const double ImageHeight = 27;

		public Wto()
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
