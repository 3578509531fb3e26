/*
 * Code-behind for a settings control that, on a button click, stores a located license file path
 * in its view model.
 */
using System.Windows;
using System.Windows.Controls;
using TorvaNia.Installer.Common;

namespace TorvaNia.Installer
{
    public partial class MainSettingsView : UserControl
    {
        public MainSettingsView()
        {
            InitializeComponent();
        }

        private void buttonLoadLicenseFile_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as MainSettingsViewModel;
            // The current path, or null when the data context is not this view model, seeds the
            // search; a blank result leaves the stored path unchanged.
            var path = CommonHelper.SearchLicenseFile(viewModel?.LicenseFilePath);
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            if (viewModel == null)
            {
                TempLogger.Instance.Write("MainSettingsViewModel does not exist");
                return;
            }

            viewModel.LicenseFilePath = path;
        }
    }
}
