/*
 * Synchronizes the stock location assignments of one storage device with positions reported by the
 * trajectory service. Only devices that pass the manufacturer check are handled. Their positions
 * are indexed by position, module id and enclosure id, and each assignment in the device is
 * matched by parsing its module address. A match is synchronized and a miss is logged. An
 * exception on one assignment is logged, and the loop goes on with the next assignment.
 */
using Eldatix.TorvaNia.Integration.Apex.Client.Models;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Integration;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Integration
{
    public sealed class TrajectoryLocationAssignmentSynchronizationService : ITrajectoryLocationAssignmentSynchronizationService
    {
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;
        private readonly ITrajectoryLocationAssignmentService _trajectoryItemLocationAssignmentService;

        public TrajectoryLocationAssignmentSynchronizationService(
            IStorageDeviceRepository storageDeviceRepository,
            IDailyUseItemLocationAssignmentService itemLocationAssignmentService,
            ITrajectoryLocationAssignmentService trajectoryLocationAssignmentService)
        {
            _storageDeviceRepository = storageDeviceRepository;
            _itemLocationAssignmentService = itemLocationAssignmentService;
            _trajectoryItemLocationAssignmentService = trajectoryLocationAssignmentService;
        }

        public async System.Threading.Tasks.Task SynchronizeStorageDeviceAssignmentsAsync(string storageDeviceId)
        {
            var storageDevice = _storageDeviceRepository.Get(storageDeviceId);

            if (!storageDevice.IsManufacturer("MegaStore"))
            {
                return;
            }

            var positions = await _trajectoryItemLocationAssignmentService.GetPositionsAsync(storageDevice).ConfigureAwait(false);

            // Each position is cast to Locker to read its Position, and a position of another type
            // throws here, outside the per-assignment try. The anonymous key must have the same
            // member names, types and order as the key built in the loop for the lookup to match.
            var positionsLookup = positions.ToLookup(x => new { ((Locker)x).Position, ModuleId = x.Module?.Id, EnclosureId = x.Module?.EnclosureId });

            // Only assignments whose location lies in this storage device are kept.
            var locationAssignmentsToSync = _itemLocationAssignmentService.GetEntitiesIncludedViews(storageDevice.DeviceId)
                .Where(x => x.Location.StorageDeviceId == storageDeviceId)
                .ToArray();

            var customerId = Thread.CurrentPrincipal.GetCustomerId();

            foreach (var assignment in locationAssignmentsToSync)
            {
                try
                {
                    // The address is read as module id and enclosure id joined by "@", so "M1@E1"
                    // gives ModuleId "M1" and EnclosureId "E1". An address without "@", or a null
                    // Z, throws and is logged by the catch below.
                    var locationData = assignment.Location.StorageModule.Address.Split('@');

                    var key = new { Position = assignment.Location.Z.Value, ModuleId = locationData[0], EnclosureId = locationData[1] };

                    // SingleOrDefault gives null when no position matches, and it throws when two
                    // positions share a key, which is then logged as a failure.
                    var position = positionsLookup[key].SingleOrDefault();

                    if (position != null)
                    {
                        await _trajectoryItemLocationAssignmentService.SynchronizeItemLocationAssignmentAsync(storageDevice, assignment, position).ConfigureAwait(false);

                        continue;
                    }

                    // Reached only when no position matches the assignment's key.
                    StockEventSource.DailyUseInstanceLog.UnableToFindPositionInfoForStockLocationAssignment(customerId, assignment);
                }
                catch (Exception ex)
                {
                    StockEventSource.DailyUseInstanceLog.UpdateOfStockLocationFromTrajectoryFailed(customerId, assignment.Location, assignment, ex);
                }
            }
        }
    }
}
