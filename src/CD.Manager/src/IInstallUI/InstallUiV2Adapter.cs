/*
 * Adapts a version 2 install UI to ILatestInstallUi. It maps the installation action onto separate
 * SetTo methods and materializes setting sequences as lists, like the version 1 adapter. Its
 * Validate already returns a ValidationResult, which is passed on directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Threading;
using Eldatix.CD.Deployment.Contract;
using System.Threading.Tasks;

namespace Eldatix.CD.Manager.IInstallUI
{
    internal class InstallUiV2Adapter : ILatestInstallUi
    {
        private readonly IInstallUiv2 _installUi;

        public InstallUiV2Adapter(IInstallUiv2 installUi)
        {
            _installUi = installUi;
        }

        public FrameworkElement GetUi(UserInterfaceType userInterfaceType)
        {
            return _installUi.GetUi(userInterfaceType);
        }

        /// <summary>
        /// Each of the five known actions maps to its own method; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void SetInstallationAction(InstallationAction action)
        {
            switch (action)
            {
                case InstallationAction.None:
                    _installUi.SetToUnmodified();
                    break;
                case InstallationAction.Install:
                    _installUi.SetToInstall();
                    break;
                case InstallationAction.Uninstall:
                    _installUi.SetToUninstall();
                    break;
                case InstallationAction.Upgrade:
                    _installUi.SetToUpgrade();
                    break;
                case InstallationAction.Modify:
                    _installUi.SetToModify();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }
        }

        /// <summary>
        /// Validate runs synchronously on the caller's thread, and its result is wrapped in a
        /// completed task; the token is not observed.
        /// </summary>
        public Task<ValidationResult> ValidateAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(_installUi.Validate());
        }

        public void SetCulture(CultureInfo culture)
        {
            _installUi.UpdateCulture(culture);
        }

        public void SetApplicationConfiguration(IEnumerable<Setting> configurations)
        {
            // Passes the caller's list as is when it already is one, otherwise a list built by
            // enumerating the sequence once.
            var list = configurations as IList<Setting> ?? configurations.ToList();
            _installUi.SetApplicationConfiguration(list);
        }

        public IEnumerable<Setting> GetApplicationConfiguration()
        {
            return _installUi.GetApplicationConfiguration();
        }

        public void SetDiscoveryRegistrations(IEnumerable<Setting> configurations)
        {
            var list = configurations as IList<Setting> ?? configurations.ToList();
            _installUi.SetDiscoveryRegistrations(list);
        }

        public IEnumerable<Setting> GetDiscoveryRegistrations()
        {
            return _installUi.GetDiscoveryRegistrations();
        }

        /// <summary>
        /// The contract's scope-name method supplies the selected scopes.
        /// </summary>
        public IEnumerable<string> GetSelectedScopes()
        {
            return _installUi.GetScopeNamesToInstall();
        }
    }
}
