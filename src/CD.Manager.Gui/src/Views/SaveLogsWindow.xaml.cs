using System.ComponentModel.Composition;
using System.Windows.Controls;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.ViewModels;

namespace Eldatix.CD.Manager.Gui.Views
{
	[Export]
	public partial class SaveLogsWindow : UserControl, INavigatableView
	{
		[ImportingConstructor]
		internal SaveLogsWindow(SaveLogsViewModel viewModel)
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
