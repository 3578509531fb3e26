/*
 * Themed window for the simple auto-update mode: MEF creates it with an AutoUpdateViewModel, which
 * the ViewModel setter also makes the DataContext, and the brand icon is applied. App shows it and
 * then awaits RunAutoUpdate, which forwards the call to the view model.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using Eldatix.AP.Presentation.Skins;
using WELTEDEX.Presentation.UI.Utility;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.ViewModels;

namespace Eldatix.CD.Manager.Gui.Views
{
	/// <summary>
	/// Interaction logic for AutoUpdateWindow.xaml
	/// </summary>
	[Export]
	public partial class AutoUpdateWindow : ThemedWindow
	{
		AutoUpdateViewModel _viewModel;
		AutoUpdateViewModel ViewModel
		{
			get { return _viewModel; }
			set
			{
				_viewModel = value;
				DataContext = _viewModel;
			}
		}
		[ImportingConstructor]
		private AutoUpdateWindow(AutoUpdateViewModel viewModel)
		{
			InitializeComponent();
			ViewModel = viewModel;
			this.SetIcon(GlobalConfiguration.Brand.Icon);
		}

		public async Task RunAutoUpdate()
		{
			await ViewModel.RunAutoUpdate();
		}
	}
}
