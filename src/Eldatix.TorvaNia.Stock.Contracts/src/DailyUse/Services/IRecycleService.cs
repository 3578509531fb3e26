/*
 * Contract for recycling, extending the entity service for Recycle. It builds return locations for
 * a recycle list from returned quantities, and adds a Return under a transaction.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IRecycleService: IEntityService<Recycle>
    {
        IQueryable<ItemLocationForReturnView> GetLocationForRecycleCreateList(string deviceId, IReadOnlyCollection<PickForReturnView> returnedQuantities);
        IEnumerable<Return> Add(Return entity, string deviceId, string transactionId);
    }
}
