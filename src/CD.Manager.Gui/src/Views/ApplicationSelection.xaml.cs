/*
 * Exported view whose private importing constructor lets only MEF create it and sets the injected
 * selection view model as DataContext; ViewModel returns that for navigation, or null if replaced.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.ViewModels;

namespace Eldatix.CD.Manager.Gui.Views
{
	/// <summary>
	/// Interaction logic for ApplicationSelection.xaml
	/// </summary>
	[Export]
	public partial class ApplicationSelection : UserControl, INavigatableView
	{
		[ImportingConstructor]
		private ApplicationSelection(ApplicationSelectionViewModel viewModel)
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
