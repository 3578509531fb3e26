/*
 * Asynchronous contract for setting up and removing a storage device's configuration; both methods
 * take a non-null StorageDevice and return a non-null Task.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Integration
{
    using JetBrains.Annotations;

    public interface ITrajectoryDeviceConfigurationService
    {
        [NotNull]
        Task SetupDeviceAsync([NotNull]Eldatix.TorvaNia.Stock.StorageDevice storageDevice);

        [NotNull]
        Task RemoveDeviceConfigurationAsync([NotNull] Eldatix.TorvaNia.Stock.StorageDevice storageDevice);
    }
}
