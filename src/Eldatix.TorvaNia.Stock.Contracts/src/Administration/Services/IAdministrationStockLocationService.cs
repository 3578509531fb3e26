/*
 * Extends the stock location contract with daily-use handling, many-entity and undelete support,
 * enabling or disabling one location by id, and removing or adding item location assignments.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationStockLocationService : IStockLocationService,
        IDailyUseEntityHandlingService<DailyUseStockLocation>,
        IManyEntitiesService<StockLocation>,
        IUndeleteEntitySupportService<StockLocation>
    {
        StockLocation EnableLocation(string locationId);
        StockLocation DisableLocation(string locationId);

        /// <summary>
        /// Removal comes in a single-location form and a batch form taking a read-only collection.
        /// </summary>
        void RemoveItemLocationAssignments(StockLocation stockLocation);
        void RemoveManyItemLocationAssignments(IReadOnlyCollection<StockLocation> stockLocations);
        /// <summary>
        /// Demo assignments are added as an array for one storage device id.
        /// </summary>
        void AddDemoItemLocationAssignments(ItemLocationAssignment[] assignments, string storageDeviceId);
    }
}
