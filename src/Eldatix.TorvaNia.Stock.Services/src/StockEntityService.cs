/*
 * Base class for stock services. It keeps the object copier available to subclasses and provides a
 * helper that deletes related entities one at a time through their own service.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;

namespace Eldatix.TorvaNia.Stock.Services
{
    public abstract class StockEntityService<TEntity> : EntityService<TEntity> where TEntity : class, IEntity, new()
    {
        protected ObjectCopier Copier;

        protected StockEntityService(IEntityRepository<TEntity> repository, ObjectCopier copier, IMaterializeCostAllocationsHandler materializeCostAllocationsHandler = null) 
            : base(repository, copier, materializeCostAllocationsHandler)
        {
            Copier = copier;
        }

        protected static bool DeleteRelatedEntities<T>(IEnumerable<T> entities, IEntityService<T> service)
            where T : IEntity
        {
            // A null collection counts as success, and an empty one returns true. All stops at the
            // first Delete that returns false, so the entities after it are not deleted.
            return entities == null || entities.All(service.Delete);
        }
    }
}
