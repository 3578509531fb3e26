/*
 * Adapts a version 3 install UI, whose members match ILatestInstallUi one to one, so every call is
 * forwarded unchanged.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Threading;
using Eldatix.CD.Deployment.Contract;
using System.Threading.Tasks;

namespace Eldatix.CD.Manager.IInstallUI
{
    internal class InstallUiV3Adapter : ILatestInstallUi
    {
        private readonly IInstallUiv3 _installUi;

        public InstallUiV3Adapter(IInstallUiv3 installUi)
        {
            _installUi = installUi;
        }

        public FrameworkElement GetUi(UserInterfaceType userInterfaceType)
        {
            return _installUi.GetUi(userInterfaceType);
        }

        public void SetInstallationAction(InstallationAction action)
        {
            // The action is passed through unchecked, so any value outside the known ones is left
            // to the implementation.
            _installUi.SetInstallationAction(action);
        }

        public Task<ValidationResult> ValidateAsync(CancellationToken cancellationToken)
        {
            // Returns the implementation's own task, so its asynchrony and cancellation handling
            // are the implementation's.
            return _installUi.ValidateAsync(cancellationToken);
        }

        public void SetCulture(CultureInfo culture)
        {
            _installUi.SetCulture(culture);
        }

        public void SetApplicationConfiguration(IEnumerable<Setting> configurations)
        {
            // The sequence is passed without being copied into a list, so a lazy sequence is
            // enumerated by the implementation, possibly more than once.
            _installUi.SetApplicationConfiguration(configurations);
        }

        public IEnumerable<Setting> GetApplicationConfiguration()
        {
            return _installUi.GetApplicationConfiguration();
        }

        public void SetDiscoveryRegistrations(IEnumerable<Setting> configurations)
        {
            _installUi.SetDiscoveryRegistrations(configurations);
        }

        public IEnumerable<Setting> GetDiscoveryRegistrations()
        {
            return _installUi.GetDiscoveryRegistrations();
        }

        public IEnumerable<string> GetSelectedScopes()
        {
            return _installUi.GetSelectedScopes();
        }
    }
}
