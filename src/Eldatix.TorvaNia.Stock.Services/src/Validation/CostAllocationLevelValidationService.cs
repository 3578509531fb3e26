/*
 * Validates cost allocation levels before they are added, updated, deleted, reordered or marked as
 * physical, and reports each failure as a critical result keyed by a message name, often logging
 * it to the stock event source first. The batch helpers load the data they need from the
 * repositories in a few queries up front: the affected sets, level types, stored levels and
 * definitions. They then check each entity in turn against those caches. Add/update also checks
 * each entity against the entities already accepted earlier in the same batch. The single-entity
 * overrides wrap one entity in an array, run it through the batch helper, and only defer to the
 * base validation when that result is not critical.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    using Domain.Model;
    using Domain.Model.EventSource;
    using Domain.Model.Validation;
    using Domain.Services.Extensions;
    using Domain.Services.Validation;
    using Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Contracts.Validation;
    using Eldatix.TorvaNia.Stock.Crosscutting;
    using Eldatix.TorvaNia.Stock.Lookups;
    using Security;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;


    /// <summary>
    /// Adds level-specific rules on top of the generic stock entity validation, using extra
    /// repositories for level types, sets and definitions.
    /// </summary>
    public class CostAllocationLevelValidationService : StockEntityValidationService<CostAllocationLevel>, ICostAllocationLevelValidationService
    {
        private readonly ICostAllocationLevelTypeRepository _costAllocationLevelTypeRepository;
        private readonly ICostAllocationDefinitionRepository _costAllocationDefinitionRepository;

        /// <summary>
        /// Used only to confirm that the sets referenced by incoming levels exist.
        /// </summary>
        protected readonly ICostAllocationSetRepository _caSetRepository;

        public CostAllocationLevelValidationService(
            ICostAllocationLevelRepository repository,
            ICostAllocationLevelTypeRepository costAllocationLevelTypeRepository,
            ICostAllocationSetRepository costAllocationSetRepository,
            ICostAllocationDefinitionRepository costAllocationDefinitionRepository,
            StockEventSource log)
            : base(repository, log)
        {
            _costAllocationLevelTypeRepository = costAllocationLevelTypeRepository;
            _caSetRepository = costAllocationSetRepository;
            _costAllocationDefinitionRepository = costAllocationDefinitionRepository;
        }

        /// <summary>
        /// Both levels must exist, and neither may have definitions with units. A level whose
        /// Definitions is null counts as having no units because of the "?? false" fallback. The
        /// checks stop at the first failure, so only one problem is reported.
        /// </summary>
        public EntityValidationResult ValidateBeforeOrderSwitch(string firstLevelId, string secondLevelId)
        {
            var firstLevel = Repository.Get(firstLevelId);
            if (firstLevel == null)
            {
                this.StockLog.NonExistentCostAllocationLevel(firstLevelId);
                return EntityValidationServiceBase.Critical("NonExistentCostAllocationLevel");
            }

            var secondLevel = Repository.Get(secondLevelId);
            if (secondLevel == null)
            {
                this.StockLog.NonExistentCostAllocationLevel(secondLevelId);
                return EntityValidationServiceBase.Critical("NonExistentCostAllocationLevel");
            }

            if (firstLevel.Definitions?.SelectMany(definition => definition.Units)?.Any() ?? false)
            {
                this.StockLog.CannotChangeStepOrderWithDefinedInstances(firstLevel);
                return EntityValidationServiceBase.Critical("CannotChangeStepOrderWithDefinedInstances");
            }

            if (secondLevel.Definitions?.SelectMany(definition => definition.Units)?.Any() ?? false)
            {
                this.StockLog.CannotChangeStepOrderWithDefinedInstances(secondLevel);
                return EntityValidationServiceBase.Critical("CannotChangeStepOrderWithDefinedInstances");
            }

            return EntityValidationServiceBase.Ok();
        }

        /// <summary>
        /// Only checks that the level exists; no other physical-level rule is applied here.
        /// </summary>
        public EntityValidationResult ValidateBeforeSetLevelAsPhysical(string levelId)
        {
            var level = Repository.Get(levelId);
            if (level == null)
            {
                this.StockLog.NonExistentCostAllocationLevel(levelId);
                return EntityValidationServiceBase.Critical("NonExistentCostAllocationLevel");
            }

            return EntityValidationServiceBase.Ok();
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(CostAllocationLevel entity, Operation operation)
        {
            // A one-element array always yields exactly one dictionary entry, which is why
            // Single() is used to unwrap it.
            var result = this.ValidateMany(new CostAllocationLevel[] { entity }, operation).Single().Value;
            if (result.IsCritical)
            {
                return result;
            }
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<CostAllocationLevel, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<CostAllocationLevel> entities, Operation operation)
        {
            // The level-specific results are combined through AggregateCritical with the base
            // batch validation, which runs on the entities passed to it by that extension.
            return ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<CostAllocationLevel, EntityValidationResult> ValidateMany(IReadOnlyCollection<CostAllocationLevel> entities, Operation operation)
        {
            // A null or empty batch yields an empty dictionary, so no repository queries are made.
            if (entities == null || !entities.Any())
            {
                return new Dictionary<CostAllocationLevel, EntityValidationResult>();
            }

            // New entities may carry no id yet; such values simply end up in the set alongside the
            // real ids.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            var setIds = new HashSet<string>(entities.Select(x => x.SetId).Distinct());
            var leveTypeIds = new HashSet<string>(entities.Select(x => x.LevelTypeId));

            // Each stored set is projected to its Id and kept as a dictionary only for the
            // ContainsKey lookup below.
            var setsCache = this._caSetRepository.Get().Filter(setIds, x => setIds.Contains(x.Id), x => x.Id, setIds.Contains).ToDictionary(x => x);

            var levelTypesCache = this._costAllocationLevelTypeRepository.Get().Filter(leveTypeIds, x => leveTypeIds.Contains(x.Id), x => x.Id, leveTypeIds.Contains).ToDictionary(x => x);

            // Lightweight projections of every stored level in the affected sets, grouped by set.
            // Indexing a lookup with a set that has no stored levels gives an empty sequence, so
            // the count and uniqueness checks work for empty sets.
            var levelsCache = this.Repository.Get()
                .Filter(
                setIds,
                x => setIds.Contains(x.SetId),
                x => new
                {
                    x.Id,
                    x.SetId,
                    x.LevelTypeId,
                    x.Order,
                    x.IsPhysical
                },
                x => setIds.Contains(x.SetId))
                .ToLookup(x => x.SetId);

            // The stored SetId and Type for each incoming id, used on update to reject moving a
            // level to another set and changing its type.
            var idsToSetCache = this.Repository
                .Get()
                .Filter(
                ids,
                x => ids.Contains(x.Id),
                x => new
                {
                    x.Id,
                    x.SetId,
                    x.Type
                },
                x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // The entities of this batch that have already passed, per set. ToDictionary runs the
            // lambda in collection order, so each entity is checked against the ones before it.
            var newSetToLevelEntities = new Dictionary<string, List<CostAllocationLevel>>();
            return entities.ToDictionary(
                x => x,
                    entity =>
                    {
                        if (string.IsNullOrEmpty(entity.SetId))
                        {
                            return EntityValidationServiceBase.Critical("CostAllocationLevelSetMustBeDefined");
                        }

                        // Creates the per-set list up front so that the indexed reads further down
                        // never miss the key.
                        if (!newSetToLevelEntities.ContainsKey(entity.SetId))
                        {
                            newSetToLevelEntities[entity.SetId] = new List<CostAllocationLevel>();
                        }

                        if (!setsCache.ContainsKey(entity.SetId))
                        {
                            this.StockLog.CASetNotExist(operation.ToString(), entity.SetId);
                            return EntityValidationServiceBase.Critical("CASetNotExist");
                        }

                        if (string.IsNullOrEmpty(entity.LevelTypeId))
                        {
                            return EntityValidationServiceBase.Critical("CostAllocationLevelTypeMustBeDefined");
                        }

                        if (!levelTypesCache.ContainsKey(entity.LevelTypeId))
                        {
                            this.StockLog.NonExistentLevelType(operation, entity);
                            return EntityValidationServiceBase.Critical("NonExistentCostAllocationStepType");
                        }

                        // A level type may appear once per set. The check covers stored levels
                        // other than this one and earlier batch entries with a blank or different
                        // id. Example: two new levels without ids share LevelTypeId "T" in one
                        // batch; the first passes and is recorded, and the second is rejected.
                        if (levelsCache[entity.SetId].Any(x => x.Id != entity.Id && x.LevelTypeId == entity.LevelTypeId) ||
                            newSetToLevelEntities[entity.SetId].Any(x => (string.IsNullOrWhiteSpace(x.Id) || x.Id != entity.Id) && x.LevelTypeId == entity.LevelTypeId))
                        {
                            return EntityValidationServiceBase.Critical("CostAllocationLevelTypeIsAlreadyAssigned");
                        }

                        // Minimum and maximum lengths are not allowed on List or EquipmentOrModel
                        // levels; both fields must be null for those types.
                        if (((entity.MinLength != null) || (entity.MaxLength != null)) && (entity.Type == CostAllocationValueType.List || entity.Type == CostAllocationValueType.EquipmentOrModel))
                        {
                            return EntityValidationServiceBase.Critical("CostAllocationLevelHierarchyListMinMaxLengthHasValue");
                        }

                        #region operation specific

                        if (operation == Operation.Add)
                        {
                            // A set holds at most eight levels, counting stored ones plus those
                            // accepted earlier in this batch. Example: 6 stored and 2 accepted
                            // give 8, so the next addition is rejected. This limit is only checked
                            // on Add.
                            if (levelsCache[entity.SetId].Count() + newSetToLevelEntities[entity.SetId].Count() >= 8)
                            {
                                this.StockLog.MaximumEightLevelsAllowed();
                                return EntityValidationServiceBase.Critical("MaximumEightLevelsAllowed");
                            }

                            // Order uniqueness applies only when an order is given. Levels with a
                            // null order are never compared with each other.
                            if (entity.Order != null)
                            {
                                // Stored levels are not filtered by id here, since a level being
                                // added has no stored row of its own.
                                var conflictingOrder = levelsCache[entity.SetId].FirstOrDefault(x => x.Order == entity.Order);
                                if (conflictingOrder != null)
                                {
                                    this.StockLog.OrderStepMustBeUniqueWhenSpecified(entity, conflictingOrder.Id, conflictingOrder.Order);
                                    return EntityValidationServiceBase.Critical("WhenSpecifiedTheOrderOfTheStepMustBeUnique");
                                }

                                var conflictingOrderInNew = newSetToLevelEntities[entity.SetId].FirstOrDefault(x => x.Order == entity.Order);
                                if (conflictingOrderInNew != null)
                                {
                                    this.StockLog.OrderStepMustBeUniqueWhenSpecified(entity, conflictingOrderInNew.Id, conflictingOrderInNew.Order);
                                    return EntityValidationServiceBase.Critical("WhenSpecifiedTheOrderOfTheStepMustBeUnique");
                                }
                            }
                        }

                        else if (operation == Operation.Update)
                        {
                            // On update, List levels must stay required, and List or
                            // EquipmentOrModel levels must stay validated.
                            if (!entity.IsRequired && entity.Type == CostAllocationValueType.List)
                            {
                                return EntityValidationServiceBase.Critical("CostAllocationLevelHierarchyIsRequiredFalse");
                            }

                            if (!entity.IsValidated)
                            {
                                if (entity.Type == CostAllocationValueType.List || entity.Type == CostAllocationValueType.EquipmentOrModel)
                                {
                                    return EntityValidationServiceBase.Critical("CostAllocationLevelHierarchyListIsValidatedFalse");
                                }
                            }

                            // Only one level per set may be physical. This compares against stored
                            // levels other than this one, not against other entities in the batch.
                            if (entity.IsPhysical)
                            {
                                var conflictingLevel = levelsCache[entity.SetId].FirstOrDefault(x => x.Id != entity.Id && x.IsPhysical);
                                if (conflictingLevel != null)
                                {
                                    this.StockLog.OnlyOnePhysicalCostAllocationLevelIsAllowed(conflictingLevel.Id, entity, operation);
                                    return EntityValidationServiceBase.Critical("OnlyOnePhysicalCostAllocationLevelAllowed");
                                }
                            }

                            // The stored set of this id must match the incoming SetId; a level
                            // cannot be moved to a different set.
                            if (idsToSetCache[entity.Id].SetId != entity.SetId)
                            {
                                this.StockLog.CannotMoveEntityToEntity(Thread.CurrentPrincipal.GetCustomerId(), "CostAllocationLevel",
                                    "CostAllocationSet", idsToSetCache[entity.Id].SetId, entity.SetId);
                                return EntityValidationServiceBase.Critical("MovingCAStepToDifferentSetIsNotAllowed");
                            }

                            // First() finds the stored row because the check above proved it
                            // belongs to entity.SetId, which is among the sets loaded into
                            // levelsCache.
                            var storedLevel = levelsCache[entity.SetId].First(x => x.Id == entity.Id);

                            // The order cannot change through a plain update;
                            // ValidateBeforeOrderSwitch covers the swap checks instead.
                            if (storedLevel.Order != entity.Order)
                            {
                                return EntityValidationServiceBase.Critical("CannotChangeOrderDuringUpdate");
                            }

                            // The value type is fixed once stored; the comparison uses the stored
                            // Type from idsToSetCache.
                            if (idsToSetCache[entity.Id].Type != entity.Type)
                            {
                                this.StockLog.CannotChangeCAStepType(operation.ToString(), storedLevel.ToString());
                                return EntityValidationServiceBase.Critical("CannotChangeStepTypeForCALevel");
                            }
                        }

                        #endregion

                        // Only entities that passed every check are recorded, so a rejected entity
                        // never blocks later ones through the duplicate, count or order checks.
                        newSetToLevelEntities[entity.SetId].Add(entity);

                        return EntityValidationServiceBase.Ok();
                    });
        }

        /// <summary>
        /// The stored entity is loaded so that the delete rules see its persisted SetId and
        /// IsPhysical flag.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var entity = this.Repository.Get(id);

            var result = ValidateManyBeforeDelete(new CostAllocationLevel[] { entity })
                .Single()
                .Value;
            if (result.IsCritical)
            {
                return result;
            }
            return base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<CostAllocationLevel, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<CostAllocationLevel> entities)
        {
            // The delete results are combined through AggregateCritical, with the base batch
            // delete validation passed as a method group.
            return ValidateManyBeforeDelete(entities)
                .AggregateCritical(base.OnValidateBeforeDeleteMany);
        }

        private IDictionary<CostAllocationLevel, EntityValidationResult> ValidateManyBeforeDelete(IReadOnlyCollection<CostAllocationLevel> entities)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<CostAllocationLevel, EntityValidationResult>();
            }

            var ids = new HashSet<string>(entities.Select(x => x.Id));
            var setIds = new HashSet<string>(entities.Select(x => x.SetId).Distinct());

            // Id, SetId and IsPhysical of every stored level in the sets touched by the deletion,
            // grouped by set.
            var levelsCache = this.Repository
                .Get()
                .Filter(
                setIds,
                x => setIds.Contains(x.SetId),
                x => new
                {
                    x.Id,
                    x.SetId,
                    x.IsPhysical
                },
                x => setIds.Contains(x.SetId))
                .ToLookup(x => x.SetId);

            // For each level being deleted, one entry per definition recording whether it has any
            // units, grouped by level id.
            var definitionsCache = this._costAllocationDefinitionRepository
                .Get()
                .Filter(
                ids,
                x => ids.Contains(x.LevelId),
                x => new
                {
                    x.LevelId,
                    HasUnits = x.Units.Any()
                },
                x => ids.Contains(x.LevelId))
                .ToLookup(x => x.LevelId);

            // The levels that would survive the deletion: all stored levels in the affected sets
            // minus every id in this batch. Removing all levels of a set in one batch therefore
            // leaves that set empty.
            var remainingLevelsChache = levelsCache
                .SelectMany(x => x.Select(e => e))
                .Where(x => !ids.Contains(x.Id))
                .ToLookup(x => x.SetId);

            return entities.ToDictionary(
                x => x,
                entity =>
                {
                    // A level cannot be deleted while any of its definitions still has units.
                    if (definitionsCache[entity.Id].Any(x => x.HasUnits))
                    {
                        this.StockLog.CannotRemoveCostAllocationStepWithExistingInstances(entity);
                        return EntityValidationServiceBase.Critical("CannotRemoveStepWithInstances");
                    }

                    // A set must keep at least one level. Example: a set has levels A and B.
                    // Deleting only A leaves B, so it is allowed; deleting A and B together leaves
                    // nothing, so both are rejected.
                    if (!remainingLevelsChache[entity.SetId].Any(x => x.Id != entity.Id))
                    {
                        return EntityValidationServiceBase.Critical("CannotRemoveLastCAStep");
                    }

                    // The physical level must be unmarked before it can be deleted; this uses the
                    // flag on the entity passed in.
                    if (entity.IsPhysical)
                    {
                        return EntityValidationServiceBase.Critical("CannotRemoveStepWhichIsMarkedAsPhysical");
                    }

                    return EntityValidationServiceBase.Ok();
                });
        }
    }
}
