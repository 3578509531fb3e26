using System.Linq;
using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface ICostAllocationInstanceUserGroupRelationService : IEntityService<CostAllocationInstanceUserGroupRelation>
    {
        /// <summary>
        /// Adds a relation of the instance to each entity id that has none yet.
        /// </summary>
        IQueryable<CostAllocationInstanceUserGroupRelation> AddOrIgnore(string instanceId, string[] entityIds);
    }
}
