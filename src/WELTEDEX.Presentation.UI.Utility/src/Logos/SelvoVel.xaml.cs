/*
 * Logo control for one brand. Bindings in its markup without a source resolve against the control
 * itself.
 */
using System.Windows;

namespace WELTEDEX.Presentation.UI.Utility.Logos
{
	public partial class SelvoVel : LogoUserControl
	{
		private const double ImageWidth = 256;
		private const double ImageHeight = 50;

		public SelvoVel()
		{
			InitializeComponent();
			this.DataContext = this;
		}
	}
}
