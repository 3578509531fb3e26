/*
 * Contract that returns a quantity limit for each item, keyed by item id, for a given name, role
 * and device.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseQuantityRestrictionService
    {
        IDictionary<string, int> GetItemsQuantityLimit(string[] itemIds, string name, string role, string deviceId);
    }
}
