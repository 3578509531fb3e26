/*
 * Daily-use cost-allocation structure service that combines entity and read-only contracts with
 * device-scoped queries. It returns structures per device or per principal, definition views for
 * one level given the previous ids, and item ids for a selected structure array.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseCostAllocationStructureService : ICostAllocationStructureService, IEntityService<CostAllocationStructure>, IReadOnlyService<CostAllocationStructure>
    {
        IQueryable<CostAllocationStructure> Get(string deviceId);
        IQueryable<CostAllocationStructure> GetForPrincipal(string deviceId);
        IQueryable<CostAllocationDefinitionView> GetValuesForLevel(string userName, string role, string levelId, string[] previousIds, string itemId, string deviceId);
        IQueryable<string> GetItemIds(string deviceId, string userName, string role, string[] selectedStructure);
        /// <summary>
        /// Bulk form of GetItemIds: it takes a dictionary of structure arrays and returns a
        /// dictionary of item id arrays with string keys.
        /// </summary>
        IDictionary<string, string[]> GetManyItemIds(string deviceId, string userName, string role, IDictionary<string, string[]> caStructures);
    }
}
