/*
 * Presents an IEntityService over a stored entity type as data-transfer storage of a wrapper type
 * that derives from it and adds soft-delete state. Reads copy each stored entity into a new
 * wrapper with ObjectCopier, and Add copies the wrapper into a new stored entity. Deletes and
 * counts pass straight to the service. SetupMany merges incoming imported instances with what is
 * stored now, keeping the stored values except for the listed imported properties. The
 * three-parameter class lets a subclass build one context per Get call and pass it to every
 * mapping; the two-parameter class uses an empty context type and passes null.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Domain.Model;
    using Domain.Services.Extensions;
    using Domain.Services.Validation;
    using Infrastructure.Data;
    using Services.Contracts;

    public abstract class DataTransferStorageServiceWrapper<TEntity, TWrappedEntity> : DataTransferStorageServiceWrapper<TEntity, TWrappedEntity, DataTransferStorageServiceWrapper<TEntity, TWrappedEntity>.Context>
        where TEntity : class, IIdentifyableType, new()
        where TWrappedEntity : IIdentifyableType, TEntity, ISoftDeleteEntity, new()
    {
        protected DataTransferStorageServiceWrapper(IEntityService<TEntity> service, ObjectCopier objectCopier) : base(service, objectCopier)
        {
        }

        protected override Context CreateContext()
        {
            return null;
        }

        public class Context
        {
        }
    }

    public abstract class DataTransferStorageServiceWrapper<TEntity, TWrappedEntity, TContext> : IDataTransferStorage<TWrappedEntity>
        where TEntity : class, IIdentifyableType, new()
        where TWrappedEntity : IIdentifyableType, TEntity, ISoftDeleteEntity, new()
    {
        protected readonly IEntityService<TEntity> Service;
        protected readonly ObjectCopier ObjectCopier;

        protected abstract TContext CreateContext();

        protected DataTransferStorageServiceWrapper(IEntityService<TEntity> service,
            ObjectCopier objectCopier)
        {
            Service = service;
            ObjectCopier = objectCopier;
        }

        public virtual int Count()
        {
            return Service.Get().Count();
        }

        public virtual void Add(TWrappedEntity instance)
        {
            Service.Add(MapWrappedEntity(instance));
        }

        public virtual bool Delete(string id)
        {
            return Service.Delete(id);
        }

        public bool Delete(TWrappedEntity instance)
        {
            return Delete(instance.Id);
        }

        /// <summary>
        /// Passes the wrapper itself to the service, which works because TWrappedEntity derives
        /// from TEntity. Unlike Add, no mapping step runs here.
        /// </summary>
        public virtual bool Update(TWrappedEntity instance, string id)
        {
            return Service.Update(instance, id);
        }

        public IQueryable<TWrappedEntity> Get()
        { // Because of the generic mapping operation we cannot favour simple SELECT statement therefore we have to go for in-memory collection
            // The context is built once per call and shared by every MapEntity call in the
            // projection.
            var context = CreateContext();
            return Query(Service.Get())
                .AsEnumerable()
                .Select(x=> MapEntity(x, context))
                .AsQueryable();
        }

        public string[] GetIds()
        {
            // Queries the service directly and does no mapping, so overrides of Query do not
            // filter this list.
            return Service.Get().Select(x => x.Id).Distinct().ToArray();
        }

        protected virtual IQueryable<TEntity> Query(IQueryable<TEntity> queryable)
        {
            return queryable;
        }

        protected virtual TEntity MapWrappedEntity(TWrappedEntity importExportEntity)
        {
            var entity = new TEntity();
            ObjectCopier.CopyProperties(importExportEntity, entity);return entity;
        }

        protected virtual TWrappedEntity MapEntity(TEntity entity, TContext context)
        {
            return MapEntity(entity);
        }

        protected virtual TWrappedEntity MapEntity(TEntity entity)
        {
            var wrapper = new TWrappedEntity();
            ObjectCopier.CopyProperties(entity, wrapper);
            return wrapper;
        }

        public virtual TWrappedEntity SetupInstance(IImportedInstance importedInstance)
        {
            // A null importedInstance gives null, and an Instance of any other type throws
            // InvalidCastException.
            return (TWrappedEntity) importedInstance?.Instance;
        }

        protected TWrappedEntity Setup(TWrappedEntity instance, string[] importedProperties)
        {
            return Setup(instance, importedProperties, queryable => queryable, null);
        }

        protected TWrappedEntity Setup(TWrappedEntity instance, string[] importedProperties, Func<IQueryable<TEntity>, IQueryable<TEntity>> getQuery, Action<TWrappedEntity, TEntity> setupVisitor = null)
        {
            // Single holds because SetupMany returns exactly one entry per input instance.
            return SetupMany(new[] {instance}, importedProperties, getQuery, setupVisitor).Single().Value;
        }

        protected IDictionary<TWrappedEntity, TWrappedEntity> SetupMany(IReadOnlyCollection<TWrappedEntity> instances, string[] importedProperties, Func<IQueryable<TEntity>, IQueryable<TEntity>> getQuery = null, Action<TWrappedEntity, TEntity> setupVisitor = null)
        { // We use worker queue strategy that processes data in many different object type workers in parallel - therefor there might be changes when we import them even though we already validated it before it started its flow.
            if (getQuery == null)
            {
                getQuery = queryable => queryable;
            }
            // Only instances with a non-null Id join the lookup, and the stored matches are keyed
            // by Id for the merge below.
            var existingIds = new HashSet<string>(instances.Select(x => x.Id).Where(x => x != null));
            Dictionary<string, TEntity> existingEntities = getQuery(Service.Get())
                .Filter(existingIds, x => existingIds.Contains(x.Id), x => x, x => existingIds.Contains(x.Id))
                .ToDictionary(x => x.Id);
            // Each input instance is a key mapped to its result. Instances with no Id, or whose Id
            // has no stored match, are returned unchanged.
            return instances.ToDictionary(x => x, instance =>
            {
                if (string.IsNullOrEmpty(instance?.Id))
                {
                    return instance;
                }

#pragma warning disable 618
                if (!existingEntities.TryGetValue(instance.Id, out TEntity existing))
#pragma warning restore 618
                {
                    return instance;
                }

                // The merged copy starts from the stored entity and then takes only
                // importedProperties from the instance, so fields that were not imported keep
                // their stored values. IsDeleted always comes from the instance. The visitor runs
                // last and sees both the merged copy and the stored entity.
                var copy = new TWrappedEntity();
                new ObjectCopier(true).CopyProperties(existing, copy);
                new ObjectCopier(true, 2).CopyProperties(instance, copy, importedProperties);
                copy.IsDeleted = instance.IsDeleted;
                setupVisitor?.Invoke(copy, existing);
                return copy;
            });
        }
    }
}
