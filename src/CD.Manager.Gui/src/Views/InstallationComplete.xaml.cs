using System.ComponentModel.Composition;
using System.Windows.Controls;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.ViewModels;

namespace Eldatix.CD.Manager.Gui.Views
{
	[Export]
	public partial class InstallationComplete : UserControl, INavigatableView
	{
		[ImportingConstructor]
		internal InstallationComplete(InstallationCompleteViewModel viewModel)
		{
			InitializeComponent();
			DataContext = viewModel;
		}

		public NavigatableViewModel ViewModel
		{
			get { return DataContext as NavigatableViewModel; }
		}
	}
}
