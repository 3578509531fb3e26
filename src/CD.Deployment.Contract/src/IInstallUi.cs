/*
 * Defines the contracts an installer UI library implements: it supplies a WPF element, is told
 * which installation action applies, validates user input, and exchanges application
 * configuration, discovery registrations and selected scopes as Setting collections. The first two
 * versions are obsolete; the third does not extend them, replacing the per-action SetTo methods
 * with one action value and making validation asynchronous.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Eldatix.CD.Deployment.Contract
{
    [Obsolete("Use IInstallUiv3 interface}")]
    public interface IInstallUi
    {
        FrameworkElement GetUi(UserInterfaceType userInterfaceType);

        void SetToInstall();

        void SetToUninstall();

        void SetToUpgrade();

        void SetToModify();

        void SetToUnmodified();

        void Validate();

        bool IsValid();
        event EventHandler ValidationChanged;
        void UpdateCulture(CultureInfo culture);
        void SetApplicationConfiguration(IList<Setting> configurations);
        IList<Setting> GetApplicationConfiguration();
        void SetDiscoveryRegistrations(IList<Setting> configurations);
        IList<Setting> GetDiscoveryRegistrations();
        List<string> GetScopeNamesToInstall();
    }

    [Obsolete("Use IInstallUiv3 interface}")]
    public interface IInstallUiv2 : IInstallUi
    {
        /// <summary>
        /// Same parameters as the base void Validate but a different return type, so it hides that
        /// member and an implementer must provide both.
        /// </summary>
        ValidationResult Validate();
    }

    public interface IInstallUiv3
    {
        FrameworkElement GetUi(UserInterfaceType userInterfaceType);

        void SetInstallationAction(InstallationAction action);

        Task<ValidationResult> ValidateAsync(CancellationToken cancellationToken);
        void SetCulture(CultureInfo culture);
        void SetApplicationConfiguration(IEnumerable<Setting> configurations);
        IEnumerable<Setting> GetApplicationConfiguration();
        void SetDiscoveryRegistrations(IEnumerable<Setting> configurations);
        IEnumerable<Setting> GetDiscoveryRegistrations();
        IEnumerable<string> GetSelectedScopes();
    }

    public enum UserInterfaceType
    {
        Basic, Server
    }

    public enum InstallationAction
    {
        /// <summary>
        /// Zero value, so it is the default when no action has been set.
        /// </summary>
        None, 
        Install,
        Uninstall,
        Upgrade,
        Modify
    }
}
