/*
 * Pushes one device's storage devices out to the trajectory-side integration clients. OnExecute
 * reads the storage device list once and keeps the entries of this device that have a serial
 * number, aren't deleted and come from one of the three listed manufacturers. For each kept entry
 * it calls the access control and stock daily use clients in a fixed order, blocking on each call.
 * A failure for one storage device is logged and the loop moves on, while cancellation stops the
 * whole command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class SynchronizeDeviceToTrajectoryCommand : RetrySuccessorHandlerCommand
    {
        private readonly int _customerId;

        private readonly string _deviceId;

        /// <summary>
        /// Called once per execution; the result is copied into an array before filtering.
        /// </summary>
        private readonly Func<ICollection<StorageDevice>> _storageDevicesProvider;

        private readonly Lazy<IAccessControlDailyUseIntegrationClient> _accessControlIntegrationClientLazy;

        private readonly Lazy<IStockDailyUseIntegrationClient> _stockDailyUseItengrationClientLazy;

        private readonly LoggingContext _logContext;

        /// <summary>
        /// Manufacturer names whose devices are synchronized; Contains uses default string
        /// equality, so case must match exactly and, for example, 'megastore' is skipped.
        /// </summary>
        private static readonly string[] ApexTrajectoryStorageDevice = new[]
                                                                       {
                                                                           "Edge", 
                                                                           "MegaStore", 
                                                                           "Solo"
                                                                       };

        private IAccessControlDailyUseIntegrationClient AccessControlIntegrationClient 
            => _accessControlIntegrationClientLazy.Value;

        private IStockDailyUseIntegrationClient StockDailyUseIntegrationClient 
            => _stockDailyUseItengrationClientLazy.Value;

        public SynchronizeDeviceToTrajectoryCommand(int customerId,
                                                    string deviceId,
                                                    Func<ICollection<StorageDevice>> storageDevicesProvider,
                                                    IAccessControlDailyUseClientFactory accessControlDailyUseClientFactory,
                                                    IStockDailyUseClientFactory stockDailyUseClientFactory,
                                                    LoggingContext logContext)
        {
            _customerId = customerId;
            _deviceId = deviceId;
            _storageDevicesProvider = storageDevicesProvider;

            // Lazy, so each integration client is only created when the first matching storage
            // device uses it; with no match the factories are never called.
            _accessControlIntegrationClientLazy =
                new Lazy<IAccessControlDailyUseIntegrationClient>(() => accessControlDailyUseClientFactory.CreateIntegrationClient());

            _stockDailyUseItengrationClientLazy =
                new Lazy<IStockDailyUseIntegrationClient>(() => stockDailyUseClientFactory.CreateIntegrationClient());

            _logContext = logContext;
        }

        protected override void OnExecute()
        {
            var storageDevices = _storageDevicesProvider().ToArray();

            // Deferred: the filter runs as the foreach enumerates it. A device with a null or
            // empty SerialNumber is excluded because the user sync call below takes the serial
            // number.
            var storageDevicesForTrajectory = storageDevices.Where(x => x.DeviceId == _deviceId
                                                                     && !string.IsNullOrEmpty(x.SerialNumber)
                                                                     && !x.IsDeleted
                                                                     && ApexTrajectoryStorageDevice.Contains(x.Manufacturer));

            foreach (var storageDevice in storageDevicesForTrajectory)
            {
                // Checked before each storage device and outside the try, so cancellation leaves
                // the loop instead of being logged as a failure.
                Token.ThrowIfCancellationRequested();
                _logContext.Log.SynchronizingStorageDeviceToTrajectory(_customerId, storageDevice.ToString());

                try
                {
                    // Wait(Token) blocks until the call completes; a failing call surfaces as an
                    // exception caught below, and the remaining calls for this storage device are
                    // skipped. Users are synced by serial number, access and assignments by the
                    // storage device Id.
                    AccessControlIntegrationClient.SynchronizeTrajectoryUsersAsync(storageDevice.SerialNumber).Wait(Token);
                    StockDailyUseIntegrationClient.SynchronizeDeviceAccessAsync(storageDevice.Id).Wait(Token);

                    // Only MegaStore devices also get their storage device assignments
                    // synchronized, after access.
                    if (storageDevice.Manufacturer == "MegaStore")
                    {
                        StockDailyUseIntegrationClient.SynchronizeStorageDeviceAssignmentsAsync(storageDevice.Id).Wait(Token);
                    }
                }
                catch (Exception exception) when (!exception.IsOperationCanceledException())
                {
                    // The filter lets cancellation exceptions propagate; any other failure is
                    // logged with the full exception text and the next storage device is tried.
                    _logContext.Log.SynchronizationToTrajectoryFailed(_customerId, storageDevice.ToString(), exception.ToString());
                }
            }
        }
    }
}
