/*
 * Checks entities against the repository before they are read, added, updated or deleted, and
 * returns an EntityValidationResult for each entity or id. A Critical result carries a reason key
 * and is paired with a log event. Each public Validate method first runs its own fixed checks:
 * null entity, forbidden characters in the Id, whether the Id exists in the repository, and
 * duplicate Ids within a batch. It then calls protected virtual hooks that derived classes
 * override, and by default every hook returns Ok. Single-entity methods stop at the first critical
 * result, and they call the add-or-update hook before the operation-specific hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Domain.Services.Validation
{
    /// <summary>
    /// Batch methods return a dictionary keyed by entity instance, so two distinct instances with
    /// the same Id get separate entries.
    /// </summary>
    public abstract class EntityValidationService<T> : EntityValidationServiceBase, IEntityValidationService<T>, IManyEntitiesValidationService<T>
        where T : class, IIdentifyableType
    {
        /// <summary>
        /// Queried only for existence checks; the methods here never modify it.
        /// </summary>
        protected readonly IRepository<T> Repository;
        /// <summary>
        /// Receives one event for each critical result raised by the fixed checks in this class.
        /// </summary>
        protected readonly IEventSource Log;

        protected EntityValidationService(IRepository<T> repository, IEventSource log)
        {
            this.Repository = repository;
            this.Log = log;
        }

        protected virtual EntityValidationResult OnValidateBeforeGet(string id)
        {
            return Ok();
        }

        protected virtual EntityValidationResult OnValidateBeforeAdd(T entity)
        {
            return Ok();
        }

        /// <summary>
        /// The batch hooks must return an entry per entity; the defaults map every entity to Ok.
        /// </summary>
        protected virtual IDictionary<T, EntityValidationResult> OnValidateBeforeAddMany(IReadOnlyCollection<T> entities)
        {
            return entities.ToDictionary(x => x, x => Ok());
        }

        protected virtual EntityValidationResult OnValidateBeforeUpdate(string id, T entity)
        {
            return Ok();
        }

        protected virtual IDictionary<T, EntityValidationResult> OnValidateBeforeUpdateMany(IReadOnlyCollection<T> entities)
        {
            return entities.ToDictionary(x => x, x => Ok());
        }

        protected virtual EntityValidationResult OnValidateBeforeDelete(string id)
        {
            return Ok();
        }

        protected virtual IDictionary<T, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<T> entities)
        {
            return entities.ToDictionary(x => x, x => Ok());
        }

        /// <summary>
        /// Shared hook for rules common to add and update; it runs before OnValidateBeforeAdd or
        /// OnValidateBeforeUpdate.
        /// </summary>
        protected virtual EntityValidationResult OnValidateBeforeAddOrUpdate(T entity, Operation operation)
        {
            return Ok();
        }

        protected virtual IDictionary<T, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<T> entities, Operation operation)
        {
            return entities.ToDictionary(x => x, x => Ok());
        }

        public EntityValidationResult ValidateBeforeGet(string id)
        {
            return OnValidateBeforeGet(id);
        }

        public IDictionary<T, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<T> entities)
        {
            // Collects the batch's Ids so the repository is asked only about those Ids, not about
            // every stored entity.
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // Entities with a null or empty Id are left out, so they never count as duplicates of
            // each other.
            var idsLookup = entities.Where(x => !string.IsNullOrEmpty(x.Id)).ToLookup(x => x.Id, x => x.Id);

            // Holds the Ids from the batch that the repository already contains.
            var existingIds = new HashSet<string>(Repository.Get().Filter(ids, x => ids.Contains(x.Id), x => x.Id, ids.Contains));

            return entities
                .ToDictionary(x => x, entity => {
                    if (entity == null)
                    {
                        Log.CannotProcessNullEntity(Operation.Add);
                        return Critical("NullEntity");
                    }

                    // An Id containing '?' or a backslash is rejected before the uniqueness check.
                    if (entity.Id?.Contains("?") == true || entity.Id?.Contains("\\") == true)
                    {
                        Log.InvalidEntityId(entity);
                        return Critical("InvalidId");
                    }

                    // Example: for two distinct entities with Id "a" and one with Id "b", where
                    // "b" is already stored, all three fail with HasNonUniqueId. The two "a"
                    // entities fail because the lookup counts two of them, and "b" fails because
                    // it already exists.
                    if (existingIds.Contains(entity.Id) || idsLookup[entity.Id]?.Count() > 1)
                    {
                        Log.CannotAddEntityWithNonUniqueId(entity);
                        return Critical("HasNonUniqueId");
                    }

                    return Ok();
                })
                .AggregateCritical(x => OnValidateBeforeAddOrUpdateMany(x, Operation.Add))
                .AggregateCritical(OnValidateBeforeAddMany);
        }

        public EntityValidationResult ValidateBeforeAdd(T entity)
        {
            if (entity == null)
            {
                Log.CannotProcessNullEntity(Operation.Add);
                return Critical("NullEntity");
            }

            if (entity.Id?.Contains("?") == true || entity.Id?.Contains("\\") == true)
            {
                Log.InvalidEntityId(entity);
                return Critical("InvalidId");
            }

            var query = Repository.Get();
            // Unlike the batch path, this queries the repository directly for a matching Id.
            if (query.Any(e => e.Id == entity.Id))
            {
                Log.CannotAddEntityWithNonUniqueId(entity);
                return Critical("HasNonUniqueId");
            }

            // A critical result from the shared hook is returned as is, so OnValidateBeforeAdd is
            // skipped.
            var operationEntityValidationResult = OnValidateBeforeAddOrUpdate(entity, Operation.Add);
            if (operationEntityValidationResult.IsCritical)
            {
                return operationEntityValidationResult;
            }

            return OnValidateBeforeAdd(entity);
        }

        public IDictionary<T, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<T> entities)
        {
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // Unlike ValidateBeforeAddMany, null or empty Ids are counted here too.
            var idsLookup = entities.ToLookup(x => x.Id, x => x.Id);

            var existingIds = new HashSet<string>(Repository.Get().Filter(ids, x => ids.Contains(x.Id), x => x.Id, ids.Contains));

            return entities
                .ToDictionary(x => x, entity =>
                {
                    // Existence is checked first, so an entity whose Id is missing from the
                    // repository gets NotFound even if its Id also repeats in the batch.
                    if (!existingIds.Contains(entity.Id))
                    {
                        Log.CannotModifyNonExistentEntity(entity, Operation.Delete);
                        return Critical("NotFound");
                    }

                    // Duplicate Ids in a delete batch are logged as an invalid Id but reported as
                    // HasNonUniqueId.
                    if (idsLookup[entity.Id]?.Count() > 1)
                    {
                        Log.InvalidEntityId(entity);
                        return Critical("HasNonUniqueId");
                    }

                    return Ok();
                })
                .AggregateCritical(OnValidateBeforeDeleteMany);
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            // Loads the whole entity only to test for existence; a null result means nothing is
            // stored under this id.
            var entity = Repository.Get(id);
            if (entity == null)
            {
                Log.CannotModifyNonExistentEntity(id, Operation.Delete);
                return Critical("NotFound");
            }

            return OnValidateBeforeDelete(id);
        }

        public IDictionary<T, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<T> entities)
        {
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            var idsLookup = entities.ToLookup(x => x.Id, x => x.Id);

            var existingIds = new HashSet<string>(Repository.Get().Filter(ids, x => ids.Contains(x.Id), x => x.Id, ids.Contains));

            // Uses the same existence and duplicate checks as the delete batch, but then applies
            // both the shared and the update-specific hooks.
            return entities
                .ToDictionary(x => x, entity => {
                    if (!existingIds.Contains(entity.Id))
                    {
                        Log.CannotModifyNonExistentEntity(entity, Operation.Update);
                        return Critical("NotFound");
                    }

                    if (idsLookup[entity.Id]?.Count() > 1)
                    {
                        Log.InvalidEntityId(entity);
                        return Critical("HasNonUniqueId");
                    }

                    return Ok();
                })
                .AggregateCritical(x => OnValidateBeforeAddOrUpdateMany(x, Operation.Update))
                .AggregateCritical(OnValidateBeforeUpdateMany);
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, T entity)
        {
            // The route id must equal the entity's Id. This check runs before any repository
            // query, so a mismatch is reported even when neither id exists.
            if (id != entity.Id)
            {
                Log.CannotModifyEntityIdDuringUpdate(entity);
                return Critical("IdCannotBeModifiedDuringUpdate");
            }

            var query = Repository.Get();
            // Only existence is tested here; the stored entity is not loaded or compared with the
            // new one.
            if (!query.Where(x => x.Id == id).Any())
            {
                Log.CannotModifyNonExistentEntity(entity, Operation.Update);
                return Critical("NotFound");
            }

            var operationEntityValidationResult = this.OnValidateBeforeAddOrUpdate(entity, Operation.Update);
            if (operationEntityValidationResult.IsCritical)
            {
                return operationEntityValidationResult;
            }

            // entity.Id is passed, which at this point equals id.
            return OnValidateBeforeUpdate(entity.Id, entity);
        }
    }
}
