/*
 * Main shell window. Its constructor sets the brand icon and installs a confirmation-dialog
 * callback in ShowDialogHelper. When MEF injects the view model, the window passes it a callback
 * that opens help. Help reuses one help window while that window is visible, and while the view
 * model is busy every key press except F1 is swallowed.
 */
namespace Eldatix.CD.Admin.Client
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Input;

    using Eldatix.CD.Admin.Client.ViewModels;

    using Eldatix.AP.Presentation.Help;
    using Eldatix.AP.Presentation.Skins;
    using global::WELTEDEX.Presentation.UI.Utility;

    using Eldatix.CD.Admin.Client.Helpers;

    [Export]
    public partial class MainWindow : ThemedWindow
    {
        private HelpView _helpView;

        [Import]
        public MainWindowViewModel ViewModel
        {
            get { return (MainWindowViewModel)DataContext; }
            set 
            {
                DataContext = value;
                if (value != null)
                {
                    // Handing the model a delegate lets it open help without holding a reference
                    // to the window.
                    value.OpenHelpWindow = OpenHelp;
                }
            }
        }

        [Import]
        private IHelpProvider _helpProvider;

        public MainWindow()
        {
            InitializeComponent();
            this.SetIcon(App.Brand.Icon);
            // The callback is static, so the most recently constructed MainWindow owns the
            // dialogs. It returns true only when Yes was clicked; a false or null DialogResult
            // gives false.
            ShowDialogHelper.ShowMessageConfirmationFunction = (message, caption) => 
            new ConfirmationBoxView
            {
                ConfirmationText = { Text = message },
                ButtonYes = { Content = Localization.LocalizedStrings.Button_Yes },
                ButtonNo = { Content = Localization.LocalizedStrings.Button_No },
                Title = caption,
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog() == true;
        }

        private void OpenHelp(string parameter)
        {
            // A closed or hidden help window is replaced, because a closed WPF window cannot be
            // shown again. A visible one is reused and only navigated.
            if (_helpView == null || _helpView.IsVisible == false)
            {
                _helpView = new HelpView();
            }

            var uri = _helpProvider.GetHelpFileUri();
            _helpView.Show();
            _helpView.NavigateToUri(uri);
        }

        private void MainWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F1 always passes, and every key passes when the model is not busy. Otherwise,
            // marking the preview event handled keeps the key from reaching child controls.
            if (e.Key == Key.F1 || ViewModel.IsBusy == false)
            {
                return;
            }

            // Only key binding allowed when busy is F1
            e.Handled = true;
        }
    }
}
