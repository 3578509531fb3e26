/*
 * Updates an item location assignment's quantity with a change reason, where lot number, maximum
 * quantity and last inventory default to null, and exposes the stored quantities as a query.
 */
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System;
using System.Linq;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseItemLocationQuantityService
    {
        void UpdateQuantity(ItemLocationAssignmentView itemLocationAssignment, int quantity, ChangeReason reason, string lotNumber = null, int? maxQuantity = null, DateTimeOffset? lastInventory = null);
        IQueryable<ItemLocationQuantity> Get();
    }
}
