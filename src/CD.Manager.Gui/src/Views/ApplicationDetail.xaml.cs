/*
 * View built through its importing constructor, which sets the injected ApplicationDetailViewModel
 * as DataContext; ViewModel casts it to the navigatable base type, giving null if DataContext is
 * replaced.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.ViewModels;

namespace Eldatix.CD.Manager.Gui.Views
{
	/// <summary>
	/// Interaction logic for ApplicationDetail.xaml
	/// </summary>
	internal partial class ApplicationDetail : UserControl, INavigatableView
	{
		[ImportingConstructor]
		public ApplicationDetail(ApplicationDetailViewModel vm)
		{
			InitializeComponent();
			DataContext = vm;
		}

		public NavigatableViewModel ViewModel
		{
			get { return DataContext as NavigatableViewModel; }
		}
	}
}
