/*
 * Generic relation service whose AddOrIgnore takes one instance id and many entity ids and returns
 * a query.
 */
using Eldatix.TorvaNia.Domain.Services;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    public interface ICostAllocationInstanceRelationService<T>
        : IEntityService<T>
        where T : CostAllocationInstanceRelation
    {
        IQueryable<T> AddOrIgnore(string instanceId, string[] entityIds);
    }
}
