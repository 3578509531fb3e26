/*
 * Logo control for one brand. It scales the _brameNiaLogo element to its rendered size.
 */
using System.Windows;
using System.Windows.Media;

namespace WELTEDEX.Presentation.UI.Utility.Logos
{
	public partial class BrameNia : LogoUserControl
	{
		private const double ImageWidth = 232;
		private const double ImageHeight = 55;

		public BrameNia()
		{
			InitializeComponent();
			this.DataContext = this;
			// On each resize the scale is the actual size over 232 × 55. For example, at 464 × 55
			// the logo scales 2 horizontally and 1 vertically.
			this.SizeChanged += new SizeChangedEventHandler(Logo_SizeChanged);
		}

		private void Logo_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			var scaleX = _brameNiaLogo.ActualWidth / ImageWidth;
			var scaleY = _brameNiaLogo.ActualHeight / ImageHeight;
			var scale = new ScaleTransform(scaleX, scaleY);

			_brameNiaLogo.LayoutTransform = scale;
			_brameNiaLogo.UpdateLayout();
		}
	}
}
