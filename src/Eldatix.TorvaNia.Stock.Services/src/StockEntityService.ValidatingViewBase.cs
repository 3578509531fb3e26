/*
 * Base write service for audited stock entities. Each add and update first runs
 * EntityValidatorService with EntityValidatorOptions.Context and only then calls the repository,
 * so a failed validation stops the write. Removal is keyed by id: the entity is loaded, passed to
 * OnDeleting, then removed.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using System.Linq.Expressions;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public abstract class StockEntityService<T, TView> :
        StockReadOnlyService<T, TView>, IEntityService<T> where T : EntityWithAudit
    {
        protected StockEntityService(IRepository<T> repository, ObjectCopier copier, SerialNumberCache serialNumberCache = null) 
            : base(repository, copier, serialNumberCache) 
        {
        }

        public virtual void Add(T entity)
        {
            EntityValidatorService.Validate(entity, EntityValidatorOptions.Context);
            repository.Add(entity);
        }

        public void AddOrUpdate(T entity)
        {
            EntityValidatorService.Validate(entity, EntityValidatorOptions.Context);
            repository.AddOrUpdate(entity, entity.Id);
        }

        /// <summary>
        /// The whole collection is validated before the repository call, and the comparer decides
        /// which items match existing ones.
        /// </summary>
        public void AddOrUpdate(IEnumerable<T> collection, IEqualityComparer<T> comparer)
        {
            EntityValidatorService.Validate(collection, EntityValidatorOptions.Context);
            repository.AddOrUpdate(collection, comparer);
        }

        public virtual void Update(T entity)
        {
            EntityValidatorService.Validate(entity, EntityValidatorOptions.Context);
            repository.Update(entity, entity.Id);
        }

        /// <summary>
        /// A null id throws ArgumentNullException. OnDeleting sees the loaded entity before the
        /// repository removes it.
        /// </summary>
        public virtual void Remove(string id)
        {
            if (id == null) throw new ArgumentNullException("id");
            var entity = repository.Single(id);
            OnDeleting(entity);

            repository.Remove(entity);
        }

        /// <summary>
        /// Removes by the entity's Id, so the stored entity is reloaded rather than the given
        /// instance being removed.
        /// </summary>
        public void Remove(T entity)
        {
            Remove(entity.Id);
        }
    }
}
