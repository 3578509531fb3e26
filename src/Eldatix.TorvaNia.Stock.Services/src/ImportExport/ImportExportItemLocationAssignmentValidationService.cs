/*
 * Blocks imports from changing an item location assignment's stored quantity: an assignment with
 * no stored row must arrive with quantity zero, and one that already exists must carry the
 * quantity already saved. Both the single and the batch validation hooks run ValidateMany first.
 * The single hook goes on to the base class's checks only when that rule passes. The batch hook
 * hands its results to AggregateCritical together with a callback into the base batch validation.
 * The public methods typed on ImportExportItemLocationAssignment cast to the base type, run base
 * validation and cast the result keys back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Administration.Validation;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    /// <summary>
    /// Implementation of item location assignment import/export validation service interface.
    /// </summary>
    public sealed class ImportExportItemLocationAssignmentValidationService : AdministrationItemLocationAssignmentValidationService, IImportExportItemLocationAssignmentValidationService
    {
        /// <summary>
        /// Public constructor
        /// </summary>
        public ImportExportItemLocationAssignmentValidationService(IItemLocationAssignmentRepository repository, IItemRepository itemRepository, IInventoryService inventoryService, IStockLocationRepository stockLocationRepository, ISerializedItemInstanceRepository serializedItemInstanceRepository, IItemDeviceAssignmentRepository itemDeviceAssignmentRepository, IGeneralSettingsService generalSettingsService, StockEventSource log) : base(repository, itemRepository, inventoryService, stockLocationRepository, serializedItemInstanceRepository, itemDeviceAssignmentRepository, generalSettingsService, log)
        {
        }

        /// <summary>
        /// Refers to abstract method of ValidationService and overwrites it, and it does following validation checks:
        /// 1. Quantity must not be amended manually
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(ItemLocationAssignment entity, Operation operation)
        {
            // Wrapping the entity in a one-element array lets the single and batch paths share one
            // rule, and a one-element input yields exactly one result for Single to take.
            var manyResult = ValidateMany(new[] { entity }, operation).Single();
            // A critical quantity result ends validation here so the base checks never run;
            // otherwise only the base result is returned.
            if (manyResult.Value.IsCritical) return manyResult.Value;
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        /// <summary>
        /// Refers to abstract method of ValidationService and overwrites it, and it does following validation checks:
        /// 1. Quantity must not be amended manually
        /// </summary>
        protected override IDictionary<ItemLocationAssignment, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<ItemLocationAssignment> entities, Operation operation)
        {
            // AggregateCritical receives the quantity results and a callback into the base batch
            // validation, and it decides how the two are combined.
            return ValidateMany(entities, operation).AggregateCritical(ids => base.OnValidateBeforeAddOrUpdateMany(ids, operation));
        }

        /// <summary>
        /// Validate many entities with rule 'Quantity must not be amended manually'
        /// </summary>
        /// <param name="entities">Entities to validate.</param>
        /// <param name="operation">Operation that will be performed on entities.</param>
        /// <returns>Returns key-value pair where key refers to validated entity, and item in value refers to validate result for the related key.</returns>
        private IDictionary<ItemLocationAssignment, EntityValidationResult> ValidateMany(IReadOnlyCollection<ItemLocationAssignment> entities, Operation operation)
        {
            IDictionary<ItemLocationAssignment, EntityValidationResult> results;

            // Null or empty input yields an empty dictionary instead of a query or an exception.
            if (entities != null && entities.Any())
            {
                // Only entities that already carry an Id can match a stored row, so null Ids are
                // left out; duplicate Ids collapse into one set entry.
                HashSet<string> ids = new HashSet<string>(entities.Select(x => x.Id).Where(x => x != null));

                var existingLocationAssignmentQuantityCache = new Dictionary<string, int>();
                // The repository is not queried when no entity has an Id, and the cache stays
                // empty. The Where re-checks the projected rows against the set, and ToDictionary
                // would throw if two stored rows shared an Id.
                if (ids.Any())
                    existingLocationAssignmentQuantityCache =
                        Repository.Get()
                            .Filter(ids, x => ids.Contains(x.Id), x => new { x.Id, x.Quantity }, x => ids.Contains(x.Id))
                            .Where(x => ids.Contains(x.Id))
                            .ToDictionary(x => x.Id, x => x.Quantity);

                // Results are keyed by entity instance, so passing the same instance twice makes
                // ToDictionary throw.
                results = entities.ToDictionary(x => x, entity =>
                {
                    // A null here means no stored row was found for this Id, including when the
                    // entity has no Id at all.
                    var existingQuantity = (entity.Id != null && existingLocationAssignmentQuantityCache.ContainsKey(entity.Id) ? (int?)existingLocationAssignmentQuantityCache[entity.Id] : null);
                    // A row with nothing stored must start at zero. For example, quantity 5 with
                    // no stored row is rejected, while quantity 0 passes.
                    if (existingQuantity == null && entity.Quantity != 0)
                    {
                        // Before the critical result is returned, the event is logged with the
                        // current principal's customer id, the operation, the item and the
                        // location.
                        StockLog.ItemLocationAssignmentQuantiyCannotBeChanged(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ItemId, entity.LocationId);
                        return Critical("ItemLocationQuantityCannotBeChanged");
                    }
                    // An existing row must keep its stored quantity. For example, stored 10 with
                    // incoming 12 is rejected, while incoming 10 passes.
                    if (existingQuantity != null && existingQuantity != entity.Quantity)
                    {
                        StockLog.ItemLocationAssignmentQuantiyCannotBeChanged(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ItemId, entity.LocationId);
                        return Critical("ItemLocationQuantityCannotBeChanged");
                    }
                    return Ok();
                });
            }
            else
                results = new Dictionary<ItemLocationAssignment, EntityValidationResult>();

            return results;
        }

        /// <summary>
        /// The keys returned by base validation are the same instances that were passed in, so
        /// casting them back to ImportExportItemLocationAssignment matches the input.
        /// </summary>
        public IDictionary<ImportExportItemLocationAssignment, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportItemLocationAssignment> entities)
        {
            return base.ValidateBeforeAddMany(entities.Cast<ItemLocationAssignment>().ToArray()).ToDictionary(x => (ImportExportItemLocationAssignment)x.Key, x => x.Value);
        }

        /// <summary>
        /// Uses the same cast, base call and cast-back pattern for updates, so the quantity rule is
        /// applied through the overridden batch hook.
        /// </summary>
        public IDictionary<ImportExportItemLocationAssignment, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportItemLocationAssignment> entities)
        {
            return base.ValidateBeforeUpdateMany(entities.Cast<ItemLocationAssignment>().ToArray()).ToDictionary(x => (ImportExportItemLocationAssignment)x.Key, x => x.Value);
        }

        /// <summary>
        /// Uses the same pattern for deletes, going through the base delete validation.
        /// </summary>
        public IDictionary<ImportExportItemLocationAssignment, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportItemLocationAssignment> entities)
        {
            return base.ValidateBeforeDeleteMany(entities.Cast<ItemLocationAssignment>().ToArray()).ToDictionary(x => (ImportExportItemLocationAssignment)x.Key, x => x.Value);
        }

        /// <summary>
        /// These explicit implementations serve callers that hold the service through the
        /// base-typed interface, and each one forwards directly to the base method.
        /// </summary>
        IDictionary<ItemLocationAssignment, EntityValidationResult> IManyEntitiesValidationService<ItemLocationAssignment>.ValidateBeforeAddMany(IReadOnlyCollection<ItemLocationAssignment> entities) { return base.ValidateBeforeAddMany(entities); }
        IDictionary<ItemLocationAssignment, EntityValidationResult> IManyEntitiesValidationService<ItemLocationAssignment>.ValidateBeforeUpdateMany(IReadOnlyCollection<ItemLocationAssignment> entities) { return base.ValidateBeforeUpdateMany(entities); }
        IDictionary<ItemLocationAssignment, EntityValidationResult> IManyEntitiesValidationService<ItemLocationAssignment>.ValidateBeforeDeleteMany(IReadOnlyCollection<ItemLocationAssignment> entities) { return base.ValidateBeforeDeleteMany(entities); }
    }
}
