using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Eldatix.CD.Deployment.Contract;

namespace Eldatix.CD.Manager.IInstallUI
{
    /// <summary>
    /// The newest installer UI contract (IInstallUiv3); the adapters bring every older version to it.
    /// </summary>
    public interface ILatestInstallUi
    {
        FrameworkElement GetUi(UserInterfaceType userInterfaceType);

        void SetInstallationAction(InstallationAction action);

        Task<ValidationResult> ValidateAsync(CancellationToken cancellationToken = default(CancellationToken));
        void SetCulture(CultureInfo culture);
        void SetApplicationConfiguration(IEnumerable<Setting> configurations);
        IEnumerable<Setting> GetApplicationConfiguration();
        void SetDiscoveryRegistrations(IEnumerable<Setting> configurations);
        IEnumerable<Setting> GetDiscoveryRegistrations();
        IEnumerable<string> GetSelectedScopes();
    }
}
