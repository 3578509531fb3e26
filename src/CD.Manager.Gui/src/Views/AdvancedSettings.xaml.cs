/*
 * Exported view for advanced settings; MEF builds it through the private importing constructor,
 * which sets the injected view model as DataContext, and ViewModel returns it to navigation.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Eldatix.CD.Manager.Gui.Navigation;
using Eldatix.CD.Manager.Gui.ViewModels;

namespace Eldatix.CD.Manager.Gui.Views
{
	/// <summary>
	/// Interaction logic for AdvancedSettings.xaml
	/// </summary>
	[Export]
	public partial class AdvancedSettings : UserControl, INavigatableView
	{
		[ImportingConstructor]
		private AdvancedSettings(AdvancedSettingsViewModel viewModel)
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
