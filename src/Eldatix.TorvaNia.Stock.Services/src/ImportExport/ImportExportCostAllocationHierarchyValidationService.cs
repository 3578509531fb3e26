/*
 * Validates cost allocation hierarchy import rows before they are read, added, updated or deleted.
 * Add and update go through ValidateMany. It loads the matching set ids and the hierarchy-level
 * definitions once, then checks each row in turn. A row must name an existing set, its up to eight
 * hierarchy values must form a gap-free run starting at the first, and each value must match a
 * definition at the level in the same position. Delete checks that each entity still exists in the
 * hierarchy store and then passes the results to AggregateCritical with ValidateManyHierarchies.
 * The single-entity methods wrap the entity in a one-element array and unwrap its only result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    /// <summary>
    /// Defines the validation services for <see cref="ImportExportCostAllocationHierarchy"/>.
    /// </summary>
    public class ImportExportCostAllocationHierarchyValidationService : ImportExportCostAllocationValidationServiceBase, IImportExportCostAllocationHierarchyValidationService
    {
        #region - Fields -
        /// <summary>
        /// Source of the Hierarchy-type definitions that ValidateMany matches row values against.
        /// </summary>
        private readonly ICostAllocationDefinitionRepository _costAllocationDefinitionRepository;
        /// <summary>
        /// Used only by the delete paths, to check that an entity is still stored.
        /// </summary>
        private readonly ICostAllocationHierarchyStore _costAllocationHierarchyStore;
        #endregion

        #region - Constructors -
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportExportCostAllocationHierarchyValidationService"/> class.
        /// </summary>
        /// <param name="costAllocationDefinitionRepository">The <see cref="ICostAllocationDefinitionRepository"/>.</param>
        /// <param name="costAllocationSetRepository">The <see cref="ICostAllocationSetRepository"/>.</param>
        /// <param name="costAllocationInstanceRepository">The <see cref="ICostAllocationInstanceRepository"/>.</param>
        /// <param name="costAllocationHierarchyStore">The <see cref="ICostAllocationHierarchyStore"/>.</param>
        /// <param name="log">The <see cref="StockEventSource"/>.</param>
        public ImportExportCostAllocationHierarchyValidationService(
            ICostAllocationDefinitionRepository costAllocationDefinitionRepository,
            ICostAllocationSetRepository costAllocationSetRepository,
            ICostAllocationInstanceRepository costAllocationInstanceRepository,
            ICostAllocationHierarchyStore costAllocationHierarchyStore,
            StockEventSource log)
            :base(costAllocationSetRepository, costAllocationInstanceRepository, log)
        {
            this._costAllocationDefinitionRepository = costAllocationDefinitionRepository;
            _costAllocationHierarchyStore = costAllocationHierarchyStore;
        }
        #endregion

        #region - IImportExportCostAllocationHierarchyValidationService implementation -
        /// <inheritdoc />
        public EntityValidationResult ValidateBeforeGet(string id)
        {
            // Reads are never rejected, whatever the id.
            return EntityValidationServiceBase.Ok();
        }

        /// <inheritdoc />
        public EntityValidationResult ValidateBeforeAdd(ImportExportCostAllocationHierarchy entity)
        {
            // The array holds exactly one entity, so the dictionary returned has exactly one entry
            // and Single cannot throw.
            return ValidateBeforeAddMany(new[] { entity }).Single().Value;
        }

        /// <inheritdoc />
        public IDictionary<ImportExportCostAllocationHierarchy, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportCostAllocationHierarchy> entities)
        {
            return ValidateMany(entities, Operation.Add);
        }

        /// <inheritdoc />
        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportCostAllocationHierarchy entity)
        {
            return ValidateBeforeUpdateMany(new[] { entity }).Single().Value;
        }

        /// <inheritdoc />
        public IDictionary<ImportExportCostAllocationHierarchy, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportCostAllocationHierarchy> entities)
        {
            return ValidateMany(entities, Operation.Update);
        }

        /// <inheritdoc />
        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            // The `as` cast means a stored object of another type is treated the same as a missing
            // one.
            var entity = _costAllocationHierarchyStore.GetById(id) as ImportExportCostAllocationHierarchy;
            if (entity == null)
            {
                return EntityValidationServiceBase.Critical("NotFound");
            }

            // The delete-many path looks the entity up again by its Id, so this method costs two
            // store lookups.
            return ValidateBeforeDeleteMany(new[] { entity }).Single().Value;
        }

        public IDictionary<ImportExportCostAllocationHierarchy, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportCostAllocationHierarchy> entities)
        {
            // Null or empty input gives an empty dictionary rather than an exception.
            if (entities == null || entities.Any() == false)
            {
                return new Dictionary<ImportExportCostAllocationHierarchy, EntityValidationResult>();
            }

            // The entities become dictionary keys, so passing the same object twice makes
            // ToDictionary throw. A missing entity is logged and marked critical, and every result
            // then goes through AggregateCritical for the delete operation.
            return entities.ToDictionary(x => x, entity =>
                {
                    if (_costAllocationHierarchyStore.GetById(entity.Id) as ImportExportCostAllocationHierarchy == null)
                    {
                        StockEventSource.AdministrationLog.CannotModifyNonExistentEntity(entity, Operation.Delete);
                        return EntityValidationServiceBase.Critical("NotFound");
                    }

                    return EntityValidationServiceBase.Ok();
                })
                .AggregateCritical(x => ValidateManyHierarchies(x, Operation.Delete));
        }

        private IDictionary<ImportExportCostAllocationHierarchy, EntityValidationResult> ValidateMany(IReadOnlyCollection<ImportExportCostAllocationHierarchy> entities, Operation operation)
        {
            if (entities == null || entities.Any() == false)
            {
                return new Dictionary<ImportExportCostAllocationHierarchy, EntityValidationResult>();
            }

            // Each distinct set id is queried only once, no matter how many rows share it.
            var setIds = new HashSet<string>(entities.Select(x => x.SetExternalId));

            // Holds the ExternalId values that the set repository returns for the requested ids. A
            // row whose set id is absent here fails at the first check below.
            var setCache =
                new HashSet<string>(
                    this._setRepository.Get()
                        .Filter(setIds, x => setIds.Contains(x.ExternalId), x => x.ExternalId, s => setIds.Contains(s)));

            // Only hierarchy levels take part. All definitions for the requested sets are loaded
            // in one query and grouped by set external id, so the loop below does no database
            // calls.
            var definitionCache =
                this._costAllocationDefinitionRepository.Get()
                    .Where(x => x.Level.Type == Lookups.CostAllocationValueType.Hierarchy)
                    .Filter(setIds, x => setIds.Contains(x.Level.Set.ExternalId), x => new { SetExternalId = x.Level.Set.ExternalId, x.Level.Order, x.Value }, x => setIds.Contains(x.SetExternalId))
                    .ToLookup(x => x.SetExternalId);

            return entities.ToDictionary(x => x, entity =>
            {
                // The set check comes first. A row with an unknown set never reaches the value
                // checks.
                if (!setCache.Contains(entity.SetExternalId))
                {
                    StockEventSource.AdministrationLog.CASetNotExist(operation.ToString(), entity.SetExternalId);
                    return EntityValidationServiceBase.Critical("CASetMissingInDefinition");
                }

                // The eight hierarchy columns are compared by position. Index i stands for the
                // (i+1)-th hierarchy level.
                var values = new List<string>(8) { entity.CAHierarchy, entity.CAHierarchy2, entity.CAHierarchy3, entity.CAHierarchy4, entity.CAHierarchy5, entity.CAHierarchy6, entity.CAHierarchy7, entity.CAHierarchy8 };

                // Has whitespace before at least one valid value
                var lastValidIndex = values
                    .FindLastIndex(x => string.IsNullOrWhiteSpace(x) == false);
                // Rejects a blank first value, or a blank value that comes before a filled one.
                // For ["A", "", "C", blanks…], lastValidIndex is 2 and firstWhiteSpaceIndex is 1,
                // so 1 < 2 and the row fails. For ["A", "B", blanks…], 2 is not less than 1, so
                // the row passes. With all eight filled, firstWhiteSpaceIndex is -1 and the row
                // passes.
                var firstWhiteSpaceIndex = values
                    .FindIndex(string.IsNullOrWhiteSpace);
                if (string.IsNullOrWhiteSpace(entity.CAHierarchy) ||
                    firstWhiteSpaceIndex > -1 && firstWhiteSpaceIndex < lastValidIndex)
                {
                    StockEventSource.AdministrationLog.CAHierarchyIsNotCompleted(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString());
                    return EntityValidationServiceBase.Critical("IncompleteCAHierarchyList");
                }

                // A lookup returns an empty sequence for a missing key. A set with no hierarchy
                // definitions therefore yields no levels and always fails with CAValuesMissing,
                // because the first value is required.
                var definitions = definitionCache[entity.SetExternalId];
                // Distinct keeps the ascending order, so levels[i] is the i-th smallest level
                // Order, not Order i. With orders 2, 5 and 7, the value at index 1 must match a
                // definition whose Order is 5.
                var levels = definitions.OrderBy(x => x.Order).Select(x => x.Order).Distinct().ToArray();
                for (var i = 0; i < values.Count; i++)
                {
                    // After the contiguity check, blank entries can only come after the filled
                    // ones.
                    if (string.IsNullOrWhiteSpace(values[i]))
                    {
                        continue;
                    }

                    // More filled values than levels is an error. Four values against three levels
                    // fail at i = 3, and the zero-based index is logged.
                    if (levels.Count() < (i + 1))
                    {
                        StockEventSource.AdministrationLog.CAHierarchyValueNotFound(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), values[i], i);
                        return EntityValidationServiceBase.Critical("CAValuesMissing");
                    }

                    var order = levels[i].Value;

                    // The value must match a definition's Value exactly. String equality here is
                    // ordinal and case-sensitive, with no trimming.
                    if (!definitions.Any(x => x.Order == order && x.Value == values[i]))
                    {
                        StockEventSource.AdministrationLog.CAHierarchyValueNotFound(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), values[i], i);
                        return EntityValidationServiceBase.Critical("CAValuesMissing");
                    }
                }

                // Only the first failing check produces a result, so each row gets at most one
                // critical reason.
                return EntityValidationServiceBase.Ok();
            });
        }
        #endregion
    }
}
