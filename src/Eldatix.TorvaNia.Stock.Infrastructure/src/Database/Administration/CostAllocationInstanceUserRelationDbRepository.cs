/*
 * Entity Framework repository for relations between cost allocation instances and users, filling
 * in the instance's internal id from its external id before saving.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.Administration
{
    public class CostAllocationInstanceUserRelationDbRepository
        : EntityDbRepository<CostAllocationInstanceUserRelation>
            , ICostAllocationDefinitionUserRelationRepository
    {
        private readonly ICostAllocationInstanceRepository _costAllocationInstanceRepository;

        public CostAllocationInstanceUserRelationDbRepository(DbContext dbContext, ICostAllocationInstanceRepository costAllocationInstanceRepository) : base(dbContext)
        {
            _costAllocationInstanceRepository = costAllocationInstanceRepository;
        }

        protected override void UpdateInternalIds(CostAllocationInstanceUserRelation item)
        {
            // An internal id of zero or less is replaced by the instance's internal id found by
            // CostAllocationInstanceId; no match gives the default value and several throw. A
            // positive id is kept, and the base call then sees the resolved value.
            item.CostAllocationInstanceInternalId = item.CostAllocationInstanceInternalId <= 0 
                    ? this._costAllocationInstanceRepository.Get().Where(x => x.Id == item.CostAllocationInstanceId).Select(x => x.InternalId).SingleOrDefault()
                    : item.CostAllocationInstanceInternalId;

            base.UpdateInternalIds(item);
        }
    }
}
