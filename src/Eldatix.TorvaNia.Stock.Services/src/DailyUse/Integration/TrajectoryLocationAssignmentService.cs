/*
 * Keeps "MegaStore" item location assignments in line with the device's live positions, which are
 * read through the lazily created devices API client. When the translated position status or the
 * quantity differs from the stored assignment, it sends a TrajectoryQuantityChangedNotification,
 * the type that TrajectoryConsumptionService.ConsumeQuantityChangedNotification takes, through the
 * daily-use integration client. A caller may pass a position it already holds. Otherwise the
 * service fetches every position of the device and picks the one that matches the assignment's Z
 * value, module and enclosure.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Integration;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.Integration;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using Eldatix.TorvaNia.Stock.Services.Integration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Integration
{
    public sealed class TrajectoryLocationAssignmentService : ITrajectoryLocationAssignmentService
    {
        /// <summary>
        /// The devices client is created on the first access to DevicesClient, not in the
        /// constructor.
        /// </summary>
        private readonly Lazy<IDevicesApiClient> _devicesClientLazy;
        private readonly IStockDailyUseIntegrationClient _dailyUseIntegrationClient;

        private IDevicesApiClient DevicesClient => _devicesClientLazy.Value;

        public TrajectoryLocationAssignmentService(
            IApexApiClientFactory apexApiClientFactory,
            IStockDailyUseClientFactory stockDailyUseClientFactory)
        {
            _devicesClientLazy = new Lazy<IDevicesApiClient>(apexApiClientFactory.CreateDevicesClient);
            _dailyUseIntegrationClient = stockDailyUseClientFactory.CreateIntegrationClient();
        }

        public async Task SynchronizeItemLocationAssignmentAsync(StorageDevice storageDevice, ItemLocationAssignmentView assignment, PositionInfo position)
        {
            var customerId = Thread.CurrentPrincipal.GetCustomerId();

            // Devices from any other manufacturer return before any API call or lookup.
            if (!storageDevice.IsManufacturer("MegaStore")) return;

            try
            {
                // A position passed by the caller is trusted as-is and is not re-fetched.
                position = position ?? await GetAssignmentPositionInfoAsync(storageDevice, assignment).ConfigureAwait(false);

                if (position == null)
                {
                    StockEventSource.DailyUseInstanceLog.UnableToFindPositionInfoForStockLocationAssignment(customerId, assignment);
                    return;
                }

                // Status goes through TranslateToStatus before the comparison. A difference in
                // status alone is enough to send a notification, even when the quantities match.
                if (position.Status.TranslateToStatus() != assignment.Location.Status || position.Quantity != assignment.Quantity)
                {
                    // Set the inventory adjusted quantity 
                    var productId = TrajectoryHelpers.GetProductId(storageDevice, assignment.Location);
                    // InvAdjustedQty is device quantity minus stored quantity. For example, device
                    // 7 and stored 10 give -3, with CurrentQty 7.
                    await _dailyUseIntegrationClient.ConsumeTrajectoryQuantityChangedAsync(new TrajectoryQuantityChangedNotification
                    {
                        CustomerId = customerId,
                        ProductSku = productId,
                        StorageDeviceId = storageDevice.Id,
                        LocationStatus = position.Status,
                        InvAdjustedQty = position.Quantity - assignment.Quantity,
                        CurrentQty = position.Quantity,
                        ActionDTM = DateTime.UtcNow,
                        CreateDTM = DateTime.UtcNow
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                // Any failure in the lookup or the send is logged and swallowed, so callers never
                // see an exception from this method.
                StockEventSource.DailyUseInstanceLog.UpdateOfStockLocationFromTrajectoryFailed(customerId, assignment.Location, assignment, exception);
            }
        }

        public Task<IReadOnlyCollection<PositionInfo>> GetPositionsAsync(StorageDevice storageDevice)
        {
            // This call has no try block, so client exceptions reach the caller.
            return DevicesClient.GetPositionsAsync(storageDevice.SerialNumber);
        }

        private async Task<PositionInfo> GetAssignmentPositionInfoAsync(StorageDevice storageDevice, ItemLocationAssignmentView assignment)
        {
            // The module address is split at '@' into module id and enclosure id. An address
            // without '@' makes parts[1] throw, and in the synchronize path that exception is
            // logged by its catch.
            var parts = assignment.Location.StorageModule.Address.Split('@');
            var position = assignment.Location.Z.Value;

            var availablePositions = await GetPositionsAsync(storageDevice).ConfigureAwait(false);
            // A position with a null Module never matches. If more than one position matches,
            // SingleOrDefault throws.
            return availablePositions.SingleOrDefault(x => x.Position == position && x.Module?.Id == parts[0] && x.Module?.EnclosureId == parts[1]);
        }
    }
}
