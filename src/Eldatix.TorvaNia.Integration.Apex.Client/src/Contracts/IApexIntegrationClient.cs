using System;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    /// <summary>
    /// Calls the program's own Integration/Apex/TrajectoryWatcher endpoints.
    /// </summary>
    public interface IApexIntegrationClient
    {
        Task RegisterDeviceAsync(string storageDeviceId, string serialNumber);
        Task UnregisterDeviceAsync(string storageDeviceId);
        Task PromoteDeviceAsync(string storageDeviceId, TimeSpan timeout);
        Task DemoteDeviceAsync(string storageDeviceId);
    }
}
