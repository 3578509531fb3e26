/*
 * Validates cost allocation level types before they are added, updated or deleted, running its own
 * rules before the base validation. For add and update, it reads the id, name and IsFixed flag of
 * every stored type once. It then rejects a name used by another stored type or repeated within
 * the batch, and on update it rejects a change to IsFixed or a rename of a fixed type. For delete,
 * it rejects fixed types and types still referenced by a level, which it reads through a second
 * repository. Single-entity paths wrap the entity in a one-item array to reuse the batch rules,
 * then call the base check only when the result is not critical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class CostAllocationLevelTypeValidationService
        : StockEntityValidationService<CostAllocationLevelType>, ICostAllocationLevelTypeValidationService
    {
        /// <summary>
        /// Used only by the delete checks, to find levels that still reference a level type.
        /// </summary>
        private readonly ICostAllocationLevelRepository _levelRepository;

        public CostAllocationLevelTypeValidationService(
            ICostAllocationLevelTypeRepository repository,
            ICostAllocationLevelRepository levelRepository,
            StockEventSource log)
            : base(repository, log)
        {
            _levelRepository = levelRepository;
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(
            CostAllocationLevelType entity,
            Operation operation)
        {
            // The dictionary from ValidateMany is keyed by the input entities, so a one-element
            // array yields exactly one entry and Single succeeds.
            var result = ValidateMany(new[] {entity}, operation).Single().Value;
            return result.IsCritical ? result : base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<CostAllocationLevelType, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(
            IReadOnlyCollection<CostAllocationLevelType> entities,
            Operation operation)
        {
            // The batch results and a callback that runs the base batch validation with the same
            // operation are both handed to AggregateCritical.
            return ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<CostAllocationLevelType, EntityValidationResult> ValidateMany(
            IReadOnlyCollection<CostAllocationLevelType> entities,
            Operation operation)
        {
            // A null or empty batch returns an empty dictionary before any repository read.
            if (entities?.Any() != true)
            {
                return new Dictionary<CostAllocationLevelType, EntityValidationResult>();
            }

            // Loads the stored types once per call into a cache keyed by id, so the per-entity
            // checks below do not query the repository again.
            var levelTypesCache = Repository
                .Get()
                .Select(x => new { x.Id, x.Name, x.IsFixed })
                .ToDictionary(x => x.Id);

            // Groups the incoming batch by name so that duplicates inside one request are caught
            // even when no stored type has that name yet.
            var entitiesGroup = entities.GroupBy(x => x.Name);
            return entities.ToDictionary(
                x => x,
                entity =>
                {
                    // Excluding the entity's own id lets an unchanged name pass on update: stored
                    // {Id "1", Name "A"} with incoming {Id "1", Name "A"} passes, but incoming {Id
                    // "2", Name "A"} is critical.
                    var alreadyExistsLevelType = levelTypesCache
                        .Values
                        .FirstOrDefault(x => x.Name == entity.Name && x.Id != entity.Id);
                    if (alreadyExistsLevelType != null)
                    {
                        StockLog.NonUniqueNamesAreDisallowed(
                            operation.ToString(),
                            $"CAStepType(Id={alreadyExistsLevelType.Id},Name={alreadyExistsLevelType.Name})",
                            $"CAStepType(Name={entity.Name})");
                        return Critical("HasNonUniqueName");
                    }

                    // The entity's own name is always one of the group keys, so First finds a
                    // group; two incoming entities both named "B" each get a critical result.
                    if (entitiesGroup.First(x => x.Key == entity.Name).Count() > 1)
                    {
                        StockLog.NonUniqueNamesAreDisallowed(
                            operation.ToString(),
                            $"CAStepType(Name={entity.Name})",
                            $"CAStepType(Name={entity.Name})");
                        return Critical("HasNonUniqueName");
                    }

                    // On add there is no stored counterpart to compare against, so these rules
                    // apply only to updates.
                    if (operation == Operation.Update)
                    {
                        // An update whose id is empty or not found in the cache skips both rules
                        // below and passes.
                        if (!string.IsNullOrEmpty(entity?.Id)
                            && levelTypesCache.TryGetValue(entity.Id, out var existingLevelType))
                        {
                            // IsFixed cannot be switched in either direction by an update.
                            if (existingLevelType.IsFixed != entity.IsFixed)
                            {
                                StockLog.CostAllocationLevelTypeIsFixedChanged(
                                    Thread.CurrentPrincipal.GetCustomerId(),
                                    operation.ToString(),
                                    $"CAStepType(Id={existingLevelType.Id},Name={existingLevelType.Name})");
                                return Critical("CostAllocationLevelTypeIsFixedChanged");
                            }

                            // Both sides now share the same IsFixed value, so this applies only to
                            // fixed types; non-fixed types may still be renamed within the
                            // uniqueness rules above.
                            if (existingLevelType.IsFixed && existingLevelType.Name != entity.Name)
                            {
                                StockLog.FixedCostAllocationLevelTypeCannotBeChanged(
                                    entity.Id,
                                    entity.Name);
                                return Critical("FixedCostAllocationLevelTypeCannotBeChanged");
                            }
                        }
                    }

                    return Ok();
                });
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            // Validates the stored entity rather than caller-supplied data, so the fixed check
            // uses the persisted IsFixed value.
            var existingEntity = Repository.Get(id);
            var result = ValidateManyBeforeDelete(new[] { existingEntity }).Single().Value;
            return result.IsCritical ? result : base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<CostAllocationLevelType, EntityValidationResult> OnValidateBeforeDeleteMany(
            IReadOnlyCollection<CostAllocationLevelType> entities)
        {
            return ValidateManyBeforeDelete(entities).AggregateCritical(base.OnValidateBeforeDeleteMany);
        }

        private IDictionary<CostAllocationLevelType, EntityValidationResult> ValidateManyBeforeDelete(
            IReadOnlyCollection<CostAllocationLevelType> entities)
        {
            if (entities?.Any() != true)
            {
                return new Dictionary<CostAllocationLevelType, EntityValidationResult>();
            }

            // The ids of the types being deleted serve both to restrict the level query and as
            // lookup keys.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            // Builds a lookup from level type id to the levels (id and type id only) that
            // reference one of the types being deleted.
            var levelsCache = _levelRepository.Get()
                .Filter(ids, x => ids.Contains(x.LevelTypeId), x => new {x.Id, x.LevelTypeId}, x => ids.Contains(x.LevelTypeId))
                .ToLookup(x => x.LevelTypeId);

            return entities.ToDictionary(
                x => x,
                entity =>
                {
                    // This check comes first, so a fixed type reports this reason even if levels
                    // also reference it.
                    if (entity?.IsFixed == true)
                    {
                        StockLog.StepTypeCannotBeRemovedWhenFixed(entity);
                        return Critical("FixedCostAllocationStepTypeCannotBeRemoved");
                    }

                    // A lookup returns an empty sequence for an id with no levels, so unreferenced
                    // types get null here and pass.
                    var notEmptyLevel = levelsCache[entity?.Id].FirstOrDefault();
                    if (notEmptyLevel != null)
                    {
                        StockLog.StepTypeCannotBeRemovedWhenAssignedToStep(entity.ToString(), notEmptyLevel.Id);
                        return Critical("StepTypeCannotBeRemovedWhenAssignedToStep");
                    }

                    return Ok();
                });
        }

        #region Implementations of IManyEntitiesValidationService<CostAllocationLevelType>
        /// <summary>
        /// These explicit interface members forward to the base class's batch methods.
        /// </summary>
        IDictionary<CostAllocationLevelType, EntityValidationResult> IManyEntitiesValidationService<CostAllocationLevelType>.
            ValidateBeforeAddMany(IReadOnlyCollection<CostAllocationLevelType> entities)
            => base.ValidateBeforeAddMany(entities);

        IDictionary<CostAllocationLevelType, EntityValidationResult> IManyEntitiesValidationService<CostAllocationLevelType>.
            ValidateBeforeUpdateMany(IReadOnlyCollection<CostAllocationLevelType> entities)
            => base.ValidateBeforeUpdateMany(entities);

        IDictionary<CostAllocationLevelType, EntityValidationResult> IManyEntitiesValidationService<CostAllocationLevelType>.
            ValidateBeforeDeleteMany(IReadOnlyCollection<CostAllocationLevelType> entities)
            => base.ValidateBeforeDeleteMany(entities);
        #endregion
    }
}
