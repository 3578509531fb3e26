/*
 * Presents stock-item location assignments for non-serialized items as flat import/export rows,
 * and writes imported quantities back with stock events. Reading goes through MapQuantityEntity,
 * which turns an assignment's item and location IDs into an external item ID and location names.
 * Importing is done in two steps. SetupManyInstances merges each imported row onto the stored row
 * with the same Id, then resolves the names back to IDs and checks the rule text. UpdateMany finds
 * the matching assignment, saves the new quantity and lot number, and then sends withdraw and
 * placement events for the difference. Deleting is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Services.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportItemLocationQuantityService : 
        IDataTransferStorage<ImportExportItemLocationQuantity>, IImportExportItemLocationQuantityService
    {
        private readonly IEventSendingService _eventSendingService;
        private readonly IAdministrationItemLocationAssignmentService _service;
        /// <summary>
        /// Shared copier used only when mapping entities to rows; merging during import creates its
        /// own copiers instead.
        /// </summary>
        private readonly ObjectCopier _objectCopier;
        private readonly IItemIdStore _itemIdStore;
        private readonly IStockLocationIdStore _stockLocationIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        public ImportExportItemLocationQuantityService(
            IEventSendingService eventSendingService,
            IAdministrationItemLocationAssignmentService service,
            IItemIdStore itemIdStore,
            IStockLocationIdStore stockLocationIdStore,
            IUnitOfWorkConfigurator unitOfWorkConfigurator,
            ObjectCopier objectCopier)
        {
            _eventSendingService = eventSendingService;
            _service = service;
            _objectCopier = objectCopier;
            _itemIdStore = itemIdStore;
            _stockLocationIdStore = stockLocationIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IReadOnlyCollection<ImportExportItemLocationQuantity> GetMany()
        {
            return Get().ToArray();
        }

        /// <summary>
        /// Loads the filtered assignments into memory before mapping, because the mapping calls the
        /// ID stores for each row. Count and GetMany therefore map every row as well.
        /// </summary>
        public IQueryable<ImportExportItemLocationQuantity> Get()
        {
            return _service.Get()
                .Where(x => !x.Item.IsSerialized)
                .AsEnumerable()
                .Select(MapQuantityEntity)
                .AsQueryable();
        }

        public int Count()
        {
            return Get().Count();
        }

        public string[] GetIds()
        {
            // We don't need quantities data here because all quantity objects contain ID of related location assignment
            return _service.Get()
                .Select(x => x.Id)
                .Distinct()
                .ToArray();
        }

        public ImportExportItemLocationQuantity SetupInstance(IImportedInstance importedInstance)
        {
            // Single takes the only entry of the one-element dictionary.
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportItemLocationQuantity> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            if (instances == null || !instances.Any())
                return new Dictionary<IImportedInstance, ImportExportItemLocationQuantity>();

            // The imported column set is read from the first instance only, so every instance in a
            // batch is treated as having the same columns.
            var importedProperties = EntityConfigurationHelper.GetImportedProperties(instances.First());
            var ids = new HashSet<string>(instances.Select(x => ((ImportExportItemLocationQuantity)x.Instance).Id).Where(x => x != null));
            // Loads the stored rows for the incoming Ids and keys them by Id; ToDictionary throws
            // if two stored rows share an Id.
            var existingQuantitiesCache = _service.Get().Filter(ids, x => ids.Contains(x.Id), x => x,
                    x => x.Item.IsSerialized == false)
                .AsEnumerable()
                .Select(MapQuantityEntity)
                .ToDictionary(x => x.Id);

            // Rows with no Id, or whose Id is not stored, come back as the same object. For a
            // known Id, the stored row is copied first and then only the imported properties are
            // laid over it, so columns missing from the file keep their stored values.
            ImportExportItemLocationQuantity MergeWithExisting(ImportExportItemLocationQuantity instance)
            {
                if (string.IsNullOrEmpty(instance?.Id) || !existingQuantitiesCache.TryGetValue(instance.Id, out var originalInstance))
                {
                    return instance;
                }

                var cloned = new ImportExportItemLocationQuantity();
                new ObjectCopier(true).CopyProperties(originalInstance, cloned);
                new ObjectCopier(true).CopyProperties(instance, cloned, importedProperties);
                // The merged row is always treated as live, whatever IsDeleted the stored or
                // imported data carried.
                cloned.IsDeleted = false;
                return cloned;
            }

            return instances.ToDictionary(x => x, importedInstance =>
            {
                var instance = MergeWithExisting((ImportExportItemLocationQuantity)importedInstance.Instance);
                if (!string.IsNullOrEmpty(instance.ItemExternalId))
                {
                    instance.ItemId = _itemIdStore.GetItemId(instance.ItemExternalId);
                }
                // The full path of device, storage device, module and location resolves a location
                // with a module. Without a module name, the lookup passes null for the module. If
                // neither set of names is complete, LocationId keeps its merged value.
                if (!string.IsNullOrEmpty(instance.DeviceName)
                    && !string.IsNullOrEmpty(instance.StorageDeviceName)
                    && !string.IsNullOrEmpty(instance.StorageModuleName)
                    && !string.IsNullOrEmpty(instance.StockLocationName))
                {
                    instance.LocationId = _stockLocationIdStore.GetStockLocationId(instance.StockLocationName, instance.StorageDeviceName, instance.DeviceName, instance.StorageModuleName);
                }
                else if (!string.IsNullOrEmpty(instance.DeviceName)
                         && !string.IsNullOrEmpty(instance.StorageDeviceName)
                         && !string.IsNullOrEmpty(instance.StockLocationName))
                {
                    instance.LocationId = _stockLocationIdStore.GetStockLocationId(instance.StockLocationName, instance.StorageDeviceName, instance.DeviceName, null);
                }

                // The rule text is only validated here. A parse error is written to the
                // "AssignmentRule" column's metadata, and the row is still returned.
                if (!string.IsNullOrWhiteSpace(instance.AssignmentRule))
                {
                    AssignmentRuleConverter.TextToRule(instance.AssignmentRule, out var error);
                    if (error != null)
                    {
                        importedInstance.Metadata["AssignmentRule"].Error = error;
                    }
                }

                return instance;
            });
        }

        /// <summary>
        /// Add and AddMany go through the same path as Update, so they can only change assignments
        /// that already exist.
        /// </summary>
        public void Add(ImportExportItemLocationQuantity instance)
        {
            UpdateMany(new[] {instance});
        }

        public void AddMany(IReadOnlyCollection<ImportExportItemLocationQuantity> entities)
        {
            UpdateMany(entities);
        }

        /// <summary>
        /// The hash argument is not used, and the method always reports success.
        /// </summary>
        public bool Update(ImportExportItemLocationQuantity instance, string hash)
        {
            UpdateMany(new[] {instance});
            return true;
        }

        /// <summary>
        /// Assignments are matched by item, location and parsed rule. Single throws if no
        /// assignment matches, or if more than one does, so each row must point to exactly one
        /// existing non-serialized assignment.
        /// </summary>
        public void UpdateMany(IReadOnlyCollection<ImportExportItemLocationQuantity> entities)
        {
            var itemIds = new HashSet<string>(entities.Select(x => x.ItemId));
            var assignmentsCache = _service.Get().Filter(itemIds, x => itemIds.Contains(x.ItemId), x => x, x => x.Item.IsSerialized == false)
                .ToLookup(x => x.ItemId);
            var assignmentsToUpdate = new List<ItemLocationAssignment>();
            // The tuple fields are assignment, quantity moved, quantity before the move, external
            // reference and lot number. The external reference is always null here.
            var withdrawEvents = new List<(ItemLocationAssignment assignment, int quantity, int currentQty, string externalReference, string lotNumber)>();
            var placementEvents = new List<(ItemLocationAssignment assignment, int quantity, int currentQty, string externalReference, string lotNumber)>();
            foreach (var instance in entities)
            {
                var rule = AssignmentRuleConverter.TextToRule(instance.AssignmentRule);
                var assignment = assignmentsCache[instance.ItemId].Single(x => x.LocationId == instance.LocationId
                                                                                && x.Rule == rule);
                var originalQty = assignment.Quantity;
                // A tracked lot change counts only when the new quantity is positive. With a
                // quantity of 0, the row is handled as a plain withdrawal of the whole stock under
                // the old lot.
                var onLotChange = _itemIdStore.HasLotTracking(instance.ItemId)
                                  && assignment.LotNumber != instance.LotNumber
                                  && instance.PhysicalQuantity > 0;
                var originalLotNumber = assignment.LotNumber;
                var delta = instance.PhysicalQuantity - originalQty;
                // The cached assignment is changed in place. It is only saved if it is added to
                // assignmentsToUpdate below.
                assignment.Quantity = instance.PhysicalQuantity;
                assignment.LotNumber = instance.LotNumber;
                // Only rows whose quantity changed, or that had a tracked lot change, are saved.
                if (delta != 0 || onLotChange)
                {
                    assignmentsToUpdate.Add(assignment);
                }
                // Example of a lot change: stock of 5 in lot A replaced by 7 in lot B. This
                // withdraws 5 with a current quantity of 5 from lot A, then places 7 with a
                // current quantity of 0 into lot B.
                if (onLotChange)
                {
                    withdrawEvents.Add((assignment, originalQty, originalQty, null, originalLotNumber));
                    placementEvents.Add((assignment, instance.PhysicalQuantity, 0, null, instance.LotNumber));
                }
                else if (delta < 0)
                {
                    // Example: 5 on hand and 3 imported gives a delta of -2. That becomes a
                    // withdrawal of 2 with a current quantity of 5, recorded under the old lot.
                    withdrawEvents.Add((assignment, Math.Abs(delta), originalQty, null, originalLotNumber));
                }
                else if (delta > 0)
                {
                    // Example: 5 on hand and 8 imported becomes a placement of 3 with a current
                    // quantity of 5.
                    placementEvents.Add((assignment, delta, originalQty, null, instance.LotNumber));
                }
            }

            // All changed assignments are written in one batch inside a named unit of work. The
            // events are sent after that block has ended.
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportItemLocationQuantity.UpdateMany"))
            {
                _service.UpdateMany(assignmentsToUpdate);
            }

            if (withdrawEvents.Any())
            {
                // Withdrawals are sent before placements, so in a lot change the old lot is
                // emptied before the new lot is filled.
                _eventSendingService.SendMany<WithdrawEvent>(withdrawEvents);
            }

            if (placementEvents.Any())
            {
                _eventSendingService.SendMany<PlacementEvent>(placementEvents);
            }
        }

        /// <summary>
        /// Copies the entity's matching properties, then replaces the IDs with readable values. If
        /// the location store returns nothing for the LocationId, all four location names stay
        /// null.
        /// </summary>
        private ImportExportItemLocationQuantity MapQuantityEntity(ItemLocationAssignment entity)
        {
            var instance = new ImportExportItemLocationQuantity();
            _objectCopier.CopyProperties(entity, instance);
            instance.PhysicalQuantity = entity.Quantity;
            instance.ItemExternalId = _itemIdStore.GetItemExternalId(entity.ItemId);
            var locationData = _stockLocationIdStore.GetStockLocationNames(entity.LocationId);
            instance.DeviceName = locationData?.deviceName;
            instance.StorageDeviceName = locationData?.storageDeviceName;
            instance.StorageModuleName = locationData?.storageModuleName;
            instance.StockLocationName = locationData?.name;
            // The rule is turned into text, and SetupManyInstances and UpdateMany parse that text
            // back during import.
            instance.AssignmentRule = AssignmentRuleConverter.RuleToText(entity.Rule);
            instance.LotNumber = entity.LotNumber;
            return instance;
        }

        public bool Delete(string id)
        {
            // Rows map one-to-one onto assignments, so none of the delete methods remove anything;
            // each one throws.
            throw new NotSupportedException("Delete for ImportExportItemLocationQuantity is not supported.");
        }

        public bool Delete(ImportExportItemLocationQuantity instance)
        {
            throw new NotSupportedException("Delete for ImportExportItemLocationQuantity is not supported.");
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportItemLocationQuantity> entities)
        {
            throw new NotSupportedException("DeleteMany for ImportExportItemLocationQuantity is not supported.");
        }
    }
}
