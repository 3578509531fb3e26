/*
 * Application API additions for the daily-use side: listing devices, checking one device's
 * synchronization status, and finding which external accessory sign-in methods a customer has.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    internal interface IDailyUseApplicationApiService : IApplicationApiService
    {
        /// <summary>
        /// Uses the numeric customer id and device id instead of a customer object. The tuple is
        /// nullable, so a missing status must be handled.
        /// </summary>
        Task<(bool isSynchronizationInProgress, string lastSynchronizedMessage)?> GetDeviceSynchronizationStatusAsync(int customerId, string deviceId, CancellationToken cancellationToken);
        Task<IReadOnlyCollection<IIdentityDeviceProfile>> GetDevicesAsync(IIdentityCustomer customer, CancellationToken cancellationToken);
        Task<IExternalAccessoryAuthenticationMethods?> GetAvailableExternalAccessoryAuthenticationMethodsAsync(IIdentityCustomer customer, CancellationToken cancellationToken);
    }
}
