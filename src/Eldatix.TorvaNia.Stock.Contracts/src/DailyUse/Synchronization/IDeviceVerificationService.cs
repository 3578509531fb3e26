/*
 * Verifies a device asynchronously, and looks up and stores synchronization results keyed by
 * customer id and device id. Results come in two shapes: a bare result, or a result paired with a
 * timeout in minutes. Each shape has its own TryGet and AddOrUpdate, and the tuple-shaped
 * AddOrUpdate takes an add value plus a factory that receives the key and the current value.
 */
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;
using System;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization
{
    public interface IDeviceVerificationService
    {
        Task<DeviceSynchronizationResult> VerifyDeviceAsync(string deviceId);

        bool TryGetSynchronizationResult(int customerId, string deviceId, out DeviceSynchronizationResult synchronizationResult);

        /// <summary>
        /// The out value is a named tuple, so callers read SynchronizationResult and
        /// TimeoutInMinutes directly.
        /// </summary>
        bool TryGet(int customerId, string deviceId, out (DeviceSynchronizationResult SynchronizationResult, int TimeoutInMinutes) synchronizationResult);

        DeviceSynchronizationResult AddOrUpdate(int customerId, string deviceId, DeviceSynchronizationResult deviceSynchronizationResult);

        (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes) AddOrUpdate(
            int customerId,
            string deviceId,
            (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes) addValue,
            Func<(int Id, string DeviceId), (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes), (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes)> updateValueFactory);
    }
}
