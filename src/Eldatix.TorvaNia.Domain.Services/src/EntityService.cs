/*
 * Adds write operations on top of ReadOnlyService by forwarding to an entity repository. When a
 * handler is given, each successful add, update or delete is reported to it. An update loads the
 * stored row with Find, copies the caller's values onto it with the shared ObjectCopier and then
 * with the CopyProperties hook, saves it, and copies the new version back onto the caller's
 * object. The Many variants loop over the single-item paths and discard their results.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    using System.Collections.Generic;
    using Domain.Model;
    using Domain.Services.Extensions;
    using System;
    using Infrastructure;
    using Infrastructure.Data;

    public abstract class EntityService<TEntity> : ReadOnlyService<TEntity>, IEntityService<TEntity> where TEntity : class, IEntity
    {
        protected readonly IEntityRepository<TEntity> Repository;
        private readonly ObjectCopier _copier;
        private readonly IEntityOperationEventsHandler _entityEventsHandler;

        protected EntityService(IEntityRepository<TEntity> repository, ObjectCopier copier, IEntityOperationEventsHandler entityEventsHandler = null) : base(repository)
        {
            Repository = repository;
            _copier = copier;
            _entityEventsHandler = entityEventsHandler;
        }

        /// <summary>
        /// Runs after the ObjectCopier step in every update, so a subclass can adjust the row
        /// before it is saved; the base does nothing.
        /// </summary>
        protected virtual void CopyProperties(TEntity source, TEntity target)
        {

        }

        private void AddEntity(TEntity item)
        {
            Repository.Add(item);
            // Add reports no success result, so the handler is told as soon as the repository call
            // returns.
            _entityEventsHandler?.OnEntityAdded(item);
        }

        public virtual void Add(TEntity item)
        {
            AddEntity(item);
        }
        
        public virtual void AddMany(IReadOnlyCollection<TEntity> entities)
        {
            foreach (var entity in entities)
            {
                AddEntity(entity);
            }
        }

        private bool UpdateEntity(TEntity item, string id, string[] properties)
        {
            TEntity updated = Find(id);// store this row in memore because it will be modified.
            _copier.CopyProperties(item, updated, properties: properties);
            CopyProperties(item, updated);
            if (Repository.Update(updated, id))
            {
                // The caller's object receives the saved row's Version, and the handler is given
                // the caller's object, not the saved row.
                item.Version = updated.Version;
                _entityEventsHandler?.OnEntityUpdated(item);
                return true;
            }

            return false;
        }

        public virtual bool Update(TEntity item, string id)
        {
            return Update(item, id, properties: null);
        }

        /// <summary>
        /// Subclasses can pass a property list to limit what the copier sets; the public Update
        /// passes null.
        /// </summary>
        protected virtual bool Update(TEntity item, string id, string[] properties)
        {
            return UpdateEntity(item, id, properties);
        }

        public virtual void UpdateMany(IReadOnlyCollection<TEntity> entities)
        {
            foreach (var entity in entities)
            {
                UpdateEntity(entity, entity.Id, null);
            }
        }

        private bool DeleteEntity(TEntity item)
        {
            if (Repository.Delete(item))
            {
                _entityEventsHandler?.OnEntityDeleted(item.Id);
                return true;
            }

            return false;
        }

        public virtual bool Delete(string id)
        {
            var result = Repository.Delete(id); 
            // The handler hears only the id, and only when the repository reports a deletion.
            if (result)
            {
                _entityEventsHandler?.OnEntityDeleted(id);
                return true;
            }

            return false;
        }

        public virtual bool Delete(TEntity item)
        {
            return DeleteEntity(item);
        }

        public virtual void DeleteMany(IReadOnlyCollection<TEntity> entities)
        {
            foreach (var entity in entities)
            {
                DeleteEntity(entity);
            }
        }
    }
}
