/*
 * Implements the deployment contract's install UI by pairing one MainSettingsView with a
 * MainSettingsViewModel that holds all settings and state. The installer drives it through the
 * SetTo* mode calls, reads and writes configuration as Setting lists, and asks the view model to
 * validate. Each mode call first clears all four mode flags, so at most one is set afterwards.
 */
using Eldatix.CD.Deployment.Contract;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace TorvaNia.Installer
{
    public class TorvaNiaInstallUI : IInstallUi
    {
        private readonly MainSettingsView _view;
        private readonly MainSettingsViewModel _viewModel;
        public event EventHandler ValidationChanged;
        /// <summary>
        /// Internal, so other installer classes can tell the host that validation state changed; it
        /// does nothing when no handler is attached.
        /// </summary>
        internal void RaiseValidationChanged()
        {
            if (ValidationChanged != null)
                ValidationChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The view gets the view model as its DataContext, so bindings in the view read and write
        /// the same object these methods use.
        /// </summary>
        public TorvaNiaInstallUI()
        {
            _viewModel = new MainSettingsViewModel();

            _view = new MainSettingsView
            {
                DataContext = _viewModel
            };
        } 

        public IList<Setting> GetApplicationConfiguration()
        {
            return _viewModel.GetApplicationConfiguration();
        }
        public void SetApplicationConfiguration(IList<Setting> configurations)
        {
            // A null list becomes an empty array, so the view model always receives a collection.
            _viewModel.UpdateApplicationConfiguration(configurations ?? new Setting[0]);
        } 
        public List<string> GetScopeNamesToInstall()
        {
            // Always exactly one scope, whatever ScopeName currently holds.
            return new List<string> { _viewModel.ScopeName };
        }
        /// <summary>
        /// The same view instance is returned for every interface type.
        /// </summary>
        public FrameworkElement GetUi(UserInterfaceType userInterfaceType)
        {
            return _view;
        } 
        /// <summary>
        /// Discovery registrations are always empty on read, and writes to them are ignored.
        /// </summary>
        public IList<Setting> GetDiscoveryRegistrations()
        {
            return new List<Setting>();
        }
        public void SetDiscoveryRegistrations(IList<Setting> configurations)
        {
        } 
        public void SetToInstall()
        {
            ClearFlags();
            _viewModel.ToInstall = true;
            // A fresh install always hides the proxy fields; the other modes decide through
            // UpdateVisibility.
            _viewModel.ProxyVisibility = Visibility.Collapsed;
        } 
        public void SetToModify()
        {
            ClearFlags();
            _viewModel.ToModify = true;
            UpdateVisibility();

        }
        public void SetToUninstall()
        {
            ClearFlags();
            _viewModel.ToUninstall = true;
            UpdateVisibility();
        }
        /// <summary>
        /// Unmodified leaves all four mode flags false.
        /// </summary>
        public void SetToUnmodified()
        {
            ClearFlags();
        }
        public void SetToUpgrade()
        {
            ClearFlags();
            _viewModel.ToUpgrade = true;
            UpdateVisibility();
        }
        public void Validate()
        {
            _viewModel.Validate();
        }
        public bool IsValid()
        {
            return _viewModel.IsValid;
        }
        /// <summary>
        /// The culture argument is not read; the view model refreshes its own text.
        /// </summary>
        public void UpdateCulture(CultureInfo culture)
        {
            _viewModel.RefreshUi();
        }

        private void ClearFlags()
        {
            _viewModel.ToInstall = false;
            _viewModel.ToModify = false;
            _viewModel.ToUninstall = false;
            _viewModel.ToUpgrade = false;
        }

        private void UpdateVisibility()
        {
            // Proxy fields are shown only when a proxy host is already set, e.g. an empty or null
            // ProxyHost gives Collapsed.
            _viewModel.ProxyVisibility = (String.IsNullOrEmpty(_viewModel.ProxyHost)) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
