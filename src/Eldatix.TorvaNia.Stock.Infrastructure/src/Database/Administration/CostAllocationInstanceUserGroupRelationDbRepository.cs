/*
 * Entity Framework repository for relations between cost allocation instances and user groups,
 * filling in the instance's internal id from its external id before saving.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.Administration
{
    public class CostAllocationInstanceUserGroupRelationDbRepository
        : EntityDbRepository<CostAllocationInstanceUserGroupRelation>
            , ICostAllocationDefinitionUserGroupRelationRepository
    {
        private readonly ICostAllocationInstanceRepository _costAllocationInstanceRepository;
        public CostAllocationInstanceUserGroupRelationDbRepository(DbContext dbContext, ICostAllocationInstanceRepository costAllocationInstanceRepository) : base(dbContext)
        {
            _costAllocationInstanceRepository = costAllocationInstanceRepository;
        }

        protected override void UpdateInternalIds(CostAllocationInstanceUserGroupRelation item)
        {
            // An internal id of zero or less is looked up through the instance repository by
            // CostAllocationInstanceId; no match gives the default value, and more than one makes
            // SingleOrDefault throw. This runs before the base call, so the base works with the
            // resolved id.
            item.CostAllocationInstanceInternalId = item.CostAllocationInstanceInternalId <= 0
                    ? this._costAllocationInstanceRepository.Get().Where(x => x.Id == item.CostAllocationInstanceId).Select(x => x.InternalId).SingleOrDefault()
                    : item.CostAllocationInstanceInternalId;

            base.UpdateInternalIds(item);
        }
    }
}
