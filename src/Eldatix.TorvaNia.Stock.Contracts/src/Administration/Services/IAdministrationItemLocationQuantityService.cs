/*
 * Adds quantity handling to undelete support for ItemLocationAssignment, where HandleQuantity
 * takes an ItemLocationQuantity and reports a boolean.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationItemLocationQuantityService : IUndeleteEntitySupportService<ItemLocationAssignment>
    {
        bool HandleQuantity(ItemLocationQuantity quantity);
    }
}
