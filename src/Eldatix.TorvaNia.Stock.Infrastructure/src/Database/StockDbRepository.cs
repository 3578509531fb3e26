/*
 * Repository for stocks whose internal-id step derives the central stock link and the cost
 * allocation set link from their public ids before the base step runs.
 */
using System;
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class StockDbRepository : ChangeTrackingEntityDbRepository<Stock>, IStockRepository
    {
        private readonly ICostAllocationSetRepository _costAllocationSetRepository;

        public StockDbRepository(DbContext context, ICostAllocationSetRepository costAllocationSetRepository)
            : base(context)
        {
            _costAllocationSetRepository = costAllocationSetRepository;
        }

        protected override void UpdateInternalIds(Stock item)
        {
            // Central stocks carry no CentralStockInternalId. Any other type takes it from its
            // CentralId, so a stock without one, or one changed to central, drops a stale link.
            if (item.Type != StockType.Central)
            {
                // Looked up in this same repository; the null-conditional leaves null when Get
                // returns null.
                item.CentralStockInternalId = Get(item.CentralId)?.InternalId;
            }
            else
            {
                item.CentralStockInternalId = null;
            }

            // A null or empty CostAllocationSetId clears the link; any other value is recomputed
            // on every call, even if already set.
            if (!string.IsNullOrEmpty(item.CostAllocationSetId))
            {
                item.CostAllocationSetInternalId = _costAllocationSetRepository.Get(item.CostAllocationSetId).InternalId;
            }
            else
            {
                item.CostAllocationSetInternalId = null;
            }

            base.UpdateInternalIds(item);
        }
    }
}
