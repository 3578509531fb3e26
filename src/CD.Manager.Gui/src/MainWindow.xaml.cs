namespace Eldatix.CD.Manager.Gui
{
	using System.ComponentModel;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using Eldatix.AP.Presentation.Skins;
	using Eldatix.CD.Manager.Configuration;
	using Eldatix.CD.Manager.Gui.Navigation;
	using Eldatix.CD.Manager.Gui.ViewModels;
	using WELTEDEX.Presentation.UI.Utility;

	/// <summary>
	/// The standard window: hosts the navigation area in which NavigationService shows the pages.
	/// </summary>
	[Export]
	public partial class MainWindow : ThemedWindow
	{
		private readonly MainWindowViewModel _viewModel;

		[ImportingConstructor]
		internal MainWindow(MainWindowViewModel viewModel, NavigationArea navigationArea)
		{
			InitializeComponent();
			_viewModel = viewModel;
			DataContext = viewModel;
			NavigationHost.Content = navigationArea;
			this.SetIcon(GlobalConfiguration.Brand.Icon);
		}

		public Task Initialize()
		{
			return _viewModel.Initialize();
		}

		public Task ContinueAfterRestartAsync(string folderPath, bool continueAfterWindowsRestart)
		{
			return _viewModel.ContinueAfterRestartAsync(folderPath, continueAfterWindowsRestart);
		}

		/// <summary>
		/// Brings the window in front of the others once, without keeping it topmost.
		/// </summary>
		public void AssureShowsOnTop()
		{
			Activate();
			Topmost = true;
			Topmost = false;
			Focus();
		}

		private void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			_viewModel.Closing(sender, e);
		}
	}
}
