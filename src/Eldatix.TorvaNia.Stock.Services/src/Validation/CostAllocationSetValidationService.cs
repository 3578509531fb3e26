/*
 * Validates cost allocation sets before they are added, updated or deleted, one at a time or in
 * batches. Add and update require a name and an external id. The external id must match a
 * restricted character pattern, and neither value may clash with another stored set. Delete
 * requires that some other set would remain and that no device or stock still refers to the set.
 * Each single-entity path runs the batch routine on a one-item array and reaches the base check
 * only when that result is not critical. The batch paths pass their results, with the base batch
 * check, to AggregateCritical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure;
using Eldatix.TorvaNia.Domain.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class CostAllocationSetValidationService
        : StockEntityValidationService<CostAllocationSet>
        , ICostAllocationSetValidationService
    {
        /// <summary>
        /// The device and stock repositories are read only by the delete checks, to find children
        /// that still reference a set being removed.
        /// </summary>
        private readonly IDeviceRepository _deviceRepository;
        private readonly IStockRepository _stockRepository;

        public CostAllocationSetValidationService(
            ICostAllocationSetRepository repository,
            IDeviceRepository deviceRepository,
            IStockRepository stockRepository,
            StockEventSource log)
            : base(repository, log)
        {
            _deviceRepository = deviceRepository;
            _stockRepository = stockRepository;
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(CostAllocationSet entity, Operation operation)
        {
            // A non-empty one-item array always yields exactly one dictionary entry, so Single
            // cannot fail here. A critical result returns early and skips the base checks.
            var validationResult = ValidateMany(new[] { entity }, operation).Single().Value;
            if (validationResult.IsCritical)
            {
                return validationResult;
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<CostAllocationSet, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(
            IReadOnlyCollection<CostAllocationSet> entities,
            Operation operation)
        {
            // The per-entity results from this class are combined through AggregateCritical with
            // the base class batch validation for the same operation.
            return ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<CostAllocationSet, EntityValidationResult> ValidateMany(
            IReadOnlyCollection<CostAllocationSet> entities,
            Operation operation)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<CostAllocationSet, EntityValidationResult>();
            }

            // Id, Name and ExternalId of every stored set are loaded once per batch, so each
            // uniqueness test below runs in memory instead of querying per entity.
            var caSetsCache = Repository.Get()
                    .Select(x => new { x.Id, x.Name, x.ExternalId })
                    .ToArray();

            // Results are keyed by entity, so entities that compare equal may not appear twice in
            // one batch, as ToDictionary would throw. Checks run in order, and the first failure
            // is the entity's result.
            return entities.ToDictionary(x => x, entity =>
            {
                if (String.IsNullOrEmpty(entity.Name))
                {
                    StockLog.NameNotDefinedForEntity(entity, operation);
                    return Critical("NameMustBeDefined");
                }

                if (String.IsNullOrEmpty(entity.ExternalId))
                {
                    StockLog.ExternalIdNotDefinedForEntity(entity, operation);
                    return Critical("ExternalIdMustBeDefined");
                }

                // The external id needs at least one character, and every character must be a
                // letter, digit, underscore, dot or hyphen. For example, "cc-01.a" passes, while
                // "cc 01" fails on the space.
                var validforIdCharacters = new Regex(@"^[a-zA-Z0-9_.-]+$");
                if (!validforIdCharacters.IsMatch(entity.ExternalId))
                {
                    StockLog.CASetInvalidExternalId(operation.ToString(), entity.Id, entity.ExternalId);
                    return Critical("CASetInvalidExternalId");
                }

                // A stored set with the entity's own Id is skipped, so an update may keep its
                // current name. If set "1" is named "North", updating "1" as "North" passes, but
                // adding "2" as "North" fails. The == comparison is case-sensitive, so "north"
                // would not clash.
                if (caSetsCache.Any(x => x.Name == entity.Name && x.Id != entity.Id))
                {
                    StockLog.CASetPropertyNotUnique(operation.ToString(), entity.Id, "Name");
                    return Critical("CASetNameNotUnique");
                }

                if (caSetsCache.Any(x => x.ExternalId == entity.ExternalId && x.Id != entity.Id))
                {
                    StockLog.CASetPropertyNotUnique(operation.ToString(), entity.Id, "ExternalID");
                    return Critical("CASetIDNotUnique");
                }

                return Ok();
            });
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var entity = Repository.Get(id);
            // Only the id is given, so the stored entity is loaded first and then checked through
            // the same batch routine as deletes of many sets.
            var validationResult = ValidateManyBeforeDelete(new[] { entity }).Single().Value;
            if (validationResult.IsCritical)
            {
                return validationResult;
            }

            return base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<CostAllocationSet, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            return ValidateManyBeforeDelete(entities).AggregateCritical(base.OnValidateBeforeDeleteMany);
        }

        private IDictionary<CostAllocationSet, EntityValidationResult> ValidateManyBeforeDelete(IReadOnlyCollection<CostAllocationSet> entities)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<CostAllocationSet, EntityValidationResult>();
            }

            // The ids of the whole batch matter because the last-set rule and the child lookups
            // consider every set being deleted together.
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            var caSetsCache = Repository.Get().Select(x => x.Id).ToDictionary(x => x, x => x);
            // Only devices whose CostAllocationSetId is in the batch are kept, grouped by that id.
            // An ILookup returns an empty sequence for a missing key, so a set with no devices
            // passes the check below.
            var devicesCache = _deviceRepository.Get().Filter(ids, x => ids.Contains(x.CostAllocationSetId), x => new { x.Id, x.CostAllocationSetId }, x => ids.Contains(x.CostAllocationSetId))
                    .ToLookup(x => x.CostAllocationSetId);
            var stocksCache = _stockRepository.Get().Filter(ids, x => ids.Contains(x.CostAllocationSetId), x => new { x.Id, x.CostAllocationSetId }, x => ids.Contains(x.CostAllocationSetId))
                    .ToLookup(x => x.CostAllocationSetId);

            return entities.ToDictionary(x => x, entity =>
            {
                // Each entity is checked against the stored sets. It passes if any stored set
                // outside the deleted batch exists, so with sets A and B stored, deleting A passes.
                if (!caSetsCache.Keys.Any(x => !ids.Contains(x)))
                {
                    // This test does not depend on the entity, so the whole batch fails or passes
                    // together. With stored sets A and B, deleting both marks each one
                    // CASetOneMustExist.
                    StockLog.CASetOneMustExist(Operation.Delete.ToString(), entity.Id);
                    return Critical("CASetOneMustExist");
                }

                if (devicesCache[entity.Id].Any())
                {
                    // Devices are checked before stocks. Both cases return the same code, and the
                    // log lists the ids of the blocking children.
                    StockLog.CannotDeleteEntityWithAssignedChildren(entity, devicesCache[entity.Id].Select(x => x.Id).ToArray());
                    return Critical("HasAssignedStockOrDevice");
                }

                if (stocksCache[entity.Id].Any())
                {
                    StockLog.CannotDeleteEntityWithAssignedChildren(entity, stocksCache[entity.Id].Select(x => x.Id).ToArray());
                    return Critical("HasAssignedStockOrDevice");
                }

                return Ok();
            });
        }

        /// <summary>
        /// These explicit interface members send interface callers to the base class methods of the
        /// same name.
        /// </summary>
        IDictionary<CostAllocationSet, EntityValidationResult> IManyEntitiesValidationService<CostAllocationSet>.ValidateBeforeAddMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            return base.ValidateBeforeAddMany(entities);
        }

        IDictionary<CostAllocationSet, EntityValidationResult> IManyEntitiesValidationService<CostAllocationSet>.ValidateBeforeUpdateMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            return base.ValidateBeforeUpdateMany(entities);
        }

        IDictionary<CostAllocationSet, EntityValidationResult> IManyEntitiesValidationService<CostAllocationSet>.ValidateBeforeDeleteMany(IReadOnlyCollection<CostAllocationSet> entities)
        {
            return base.ValidateBeforeDeleteMany(entities);
        }
    }
}
