/*
 * Validates import/export rows that set the physical quantity on an existing item-location
 * assignment. Every add and update path goes through ValidateMany. It loads the referenced items
 * and assignments once for the whole batch and matches each row to an assignment. When the
 * quantity or a tracked lot number changes, it checks the lock state of the device and storage
 * device. It then validates a modified copy of each matched assignment in one batched call to the
 * assignment validation service and renames some message keys. Delete requests are rejected for
 * every row.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Application.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Stock.Services.Validation.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    /// <summary>
    /// Import rows only adjust quantities on assignments that already exist, so add and update
    /// share the same checks, and the Operation value only affects logging and the lock check.
    /// </summary>
    public sealed class ImportExportItemLocationQuantityValidationService
        : EntityValidationServiceBase, IImportExportItemLocationQuantityValidationService
    {
        private readonly IItemLocationAssignmentRepository _repository;
        private readonly IItemRepository _itemRepository;
        /// <summary>
        /// Used for the single-id get check and for the batched update validation of the rebuilt
        /// assignments.
        /// </summary>
        private readonly IItemLocationAssignmentValidationService _itemLocationAssignmentValidationService;
        private readonly StockEventSource _log;

        public ImportExportItemLocationQuantityValidationService(
            IItemLocationAssignmentValidationService itemLocationAssignmentValidationService,
            IItemLocationAssignmentRepository repository,
            IItemRepository itemRepository,
            StockEventSource log)
        {
            _repository = repository;
            _itemRepository = itemRepository;
            _itemLocationAssignmentValidationService = itemLocationAssignmentValidationService;
            _log = log;
        }

        public EntityValidationResult ValidateBeforeGet(string id)
        {
            EntityValidationResult validationResult = _itemLocationAssignmentValidationService.ValidateBeforeGet(id);
            // Only a critical result from the assignment check is passed on; any non-critical
            // result is replaced by Ok.
            return validationResult.IsCritical ? validationResult : Ok();
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportItemLocationQuantity entity)
        {
            // Single() holds because ValidateMany returns exactly one entry per distinct input row
            // when the input is not empty.
            return ValidateMany(new[] {entity}, Operation.Add).Single().Value;
        }

        public IDictionary<ImportExportItemLocationQuantity, EntityValidationResult> ValidateBeforeAddMany(
            IReadOnlyCollection<ImportExportItemLocationQuantity> entities)
        {
            return ValidateMany(entities, Operation.Add);
        }

        public IDictionary<ImportExportItemLocationQuantity, EntityValidationResult> ValidateBeforeUpdateMany(
            IReadOnlyCollection<ImportExportItemLocationQuantity> entities)
        {
            return ValidateMany(entities, Operation.Update);
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportItemLocationQuantity entity)
        {
            return ValidateMany(new[] {entity}, Operation.Update).Single().Value;
        }

        private IDictionary<ImportExportItemLocationQuantity, EntityValidationResult> ValidateMany(
            IReadOnlyCollection<ImportExportItemLocationQuantity> entities,
            Operation operation)
        {
            // A null or empty batch returns an empty dictionary without querying either
            // repository.
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ImportExportItemLocationQuantity, EntityValidationResult>();
            }

            var itemIds = new HashSet<string>(entities.Select(x => x.ItemId).Distinct());

            // Only the item id and its lot-tracking flag are fetched for the referenced items,
            // keyed by id for the per-row lot check.
            var itemsCache = _itemRepository.Get().Filter(itemIds, x => itemIds.Contains(x.Id),
                    x => new {x.Id, x.HasLotNumbersTracking},
                    x => itemIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // Device and storage-device id and status are projected next to each assignment so the
            // lock check needs no further loading; ToLookup gives an empty sequence for an item
            // with no assignments, so the match below yields null instead of throwing.
            var assignmentsCache = _repository.Get().Filter(itemIds, x => itemIds.Contains(x.ItemId),
                    x => new
                    {
                        Entity = x,
                        Device = new {x.Location.StorageDevice.Device.Id, x.Location.StorageDevice.Device.DeviceInformation.Status},
                        StorageDevice = new {x.Location.StorageDevice.Id, x.Location.StorageDevice.Status}
                    },
                    x => itemIds.Contains(x.Entity.ItemId))
                .ToLookup(x => x.Entity.ItemId);

            // Filled only for rows that pass every per-row check; the final mapping reads the
            // batch result back through it.
            var quantityToAssignmentCache = new Dictionary<ImportExportItemLocationQuantity, ItemLocationAssignment>();

            // ToDictionary throws on duplicate rows, so each row in a batch must be distinct under
            // its equality.
            var entityValidations = entities
                .ToDictionary(x => x, entity =>
                {
                    // The out value is discarded, and whatever rule TextToRule returns is used for
                    // matching.
                    LocationAssignmentRule rule = AssignmentRuleConverter.TextToRule(entity.AssignmentRule, out _);
                    // A row matches an assignment only when both location and rule agree, and the
                    // first such assignment is taken.
                    var assignment = assignmentsCache[entity.ItemId]
                        .FirstOrDefault(x => x.Entity.LocationId == entity.LocationId && x.Entity.Rule == rule);

                    if (assignment == null)
                    {
                        _log.ItemLocationAssignmentDoesNotExist(operation.ToString(), entity?.ToString());
                        return Critical("ItemLocationAssignmentDoesNotExist");
                    }

                    // The lock check runs only for a real change. A row with 7 against a stored 5
                    // is checked, while 5 against 5 skips it.
                    if (entity.PhysicalQuantity != assignment.Entity.Quantity)
                    {
                        EntityValidationResult lockedValidationResult =
                            LockedValidationServiceHelper.ValidationForAddDeleteEntityOnUnlockedDevice(
                                operation,
                                (assignment.Device.Id, assignment.Device.Status),
                                (assignment.StorageDevice.Id, assignment.StorageDevice.Status),
                                assignment.Entity.Id,
                                nameof(ItemLocationAssignment), _log);

                        if (lockedValidationResult.IsCritical)
                        {
                            return lockedValidationResult;
                        }
                    }

                    // Items missing from the cache count as not lot-tracked. The row's lot number
                    // is only compared here and is never written to the copy below.
                    if (itemsCache.ContainsKey(entity.ItemId) && itemsCache[entity.ItemId].HasLotNumbersTracking &&
                        entity.LotNumber != assignment.Entity.LotNumber)
                    {
                        EntityValidationResult lockedValidationResult =
                            LockedValidationServiceHelper.ValidationForAddDeleteEntityOnUnlockedDevice(
                                operation,
                                (assignment.Device.Id, assignment.Device.Status),
                                (assignment.StorageDevice.Id, assignment.StorageDevice.Status),
                                assignment.Entity.Id,
                                nameof(ItemLocationAssignment), _log);

                        if (lockedValidationResult.IsCritical)
                        {
                            return lockedValidationResult;
                        }
                    }

                    // The copy is a separate instance, so setting Quantity below leaves the loaded
                    // assignment object as it was.
                    var newAssignmentEntity = new ItemLocationAssignment();
                    var copier = new ObjectCopier(true);

                    copier.CopyProperties(assignment.Entity, newAssignmentEntity);

                    newAssignmentEntity.Quantity = entity.PhysicalQuantity;
                    quantityToAssignmentCache.Add(entity, newAssignmentEntity);

                    return Ok();
                });

            // Running the copies through the full update rules applies assignment-level checks,
            // such as the serialized-item quantity rule, to the new quantities.
            IDictionary<ItemLocationAssignment, EntityValidationResult> locationAssignmentValidations =
                _itemLocationAssignmentValidationService.ValidateBeforeUpdateMany(quantityToAssignmentCache.Values);

            // The lambda gets each row's batch result through its copy, which exists only for rows
            // that passed the per-row checks, and remaps its message keys.
            return entityValidations.AggregateCritical(x => x.ToDictionary(y => y,
                y => RemapValidationMessages(locationAssignmentValidations[quantityToAssignmentCache[y]])));
        }

        /// <summary>
        /// Renames assignment-level message keys to keys that refer to the physical quantity being
        /// imported.
        /// </summary>
        private static readonly Dictionary<string, string> _MessageKeyMap = new Dictionary<string, string>
        {
            { "CannotHaveQuantityForSerializedItems", "CannotChangePhysicalQuantityForSerializedItems" }
        };

        /// <summary>
        /// Messages are changed in place, so the result object from the assignment service is
        /// altered and then returned.
        /// </summary>
        private static EntityValidationResult RemapValidationMessages(EntityValidationResult validationResult)
        {
            foreach (EntityValidationMessage message in validationResult.Messages)
            {
                if (_MessageKeyMap.ContainsKey(message.MessageKey))
                {
                    message.MessageKey = _MessageKeyMap[message.MessageKey];
                }
            }

            return validationResult;
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            // Deleting through import is never allowed, whatever the id.
            return Critical("ItemLocationAssignmentCannotBeDeleted");
        }

        public IDictionary<ImportExportItemLocationQuantity, EntityValidationResult> ValidateBeforeDeleteMany(
            IReadOnlyCollection<ImportExportItemLocationQuantity> entities)
        {
            // Like ValidateMany, a null or empty batch gives an empty dictionary, and any other
            // batch gives a critical result for each row.
            return entities == null || !entities.Any()
                ? new Dictionary<ImportExportItemLocationQuantity, EntityValidationResult>()
                : entities.ToDictionary(x => x, x => Critical("ItemLocationAssignmentCannotBeDeleted"));
        }
    }
}
