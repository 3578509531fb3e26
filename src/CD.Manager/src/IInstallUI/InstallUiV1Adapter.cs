/*
 * Adapts a version 1 install UI to ILatestInstallUi. Most calls pass straight through. The
 * installation action is mapped onto separate SetTo methods, validation runs synchronously and is
 * turned into a ValidationResult, and setting sequences are materialized as lists before being
 * handed over.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Localization;
using System.Windows;
using System.Threading.Tasks;

namespace Eldatix.CD.Manager.IInstallUI
{
    internal class InstallUiV1Adapter : ILatestInstallUi
    {
        private readonly global::Eldatix.CD.Deployment.Contract.IInstallUi _installUi;

        public InstallUiV1Adapter(global::Eldatix.CD.Deployment.Contract.IInstallUi installUi)
        {
            // A null contract object is rejected here rather than on first use.
            if (installUi == null) { throw new ArgumentNullException(nameof(installUi));}
            _installUi = installUi;
        }

        public FrameworkElement GetUi(UserInterfaceType userInterfaceType)
        {
            return _installUi.GetUi(userInterfaceType);
        }

        /// <summary>
        /// Each of the five known actions maps to its own version 1 method; any other value throws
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
        /// Runs Validate and then IsValid synchronously and returns an already completed task; the
        /// cancellation token is not observed. Only a yes/no answer is read, so an invalid state
        /// becomes a single generic localized message, and a valid one becomes an empty list.
        /// </summary>
        public Task<ValidationResult> ValidateAsync(CancellationToken cancellationToken)
        {
            _installUi.Validate();

            if (_installUi.IsValid())
            {
                return Task.FromResult(new ValidationResult(new List<string>()));
            }

            return Task.FromResult(new ValidationResult(new List<string>
            {
                LocalizedStrings.InvalidApplicationConfiguration,
            }));
        }

        public void SetCulture(CultureInfo culture)
        {
            _installUi.UpdateCulture(culture);
        }

        public void SetApplicationConfiguration(IEnumerable<Setting> configurations)
        {
            // Reuses the argument when it already is a list, with no copy; otherwise it enumerates
            // the sequence once into a new list. A null sequence throws from ToList.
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
