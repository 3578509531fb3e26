/*
 * Adapts item location assignments for import and export by translating between stored
 * ItemLocationAssignment entities and flat ImportExportItemLocationAssignment rows that carry
 * readable names and external ids. On import, SetupManyInstances turns those names and external
 * ids into ids through the two id stores and parses the rule text, writing any parse error to the
 * imported instance's metadata. The single-row Add, Update, Delete and SetupInstance overrides
 * pass their one row to the batch methods. Each batch write runs inside a unit of work from the
 * configurator, and MapEntity does the reverse translation on export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportItemLocationAssignmentService
        : DataTransferStorageServiceWrapper<ItemLocationAssignment, ImportExportItemLocationAssignment>
            , IImportExportItemLocationAssignmentService
    {
        private readonly IItemIdStore _itemIdStore;
        private readonly IStockLocationIdStore _stockLocationIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <summary>
        /// Explicit cast of the base Service, so it throws InvalidCastException if the injected
        /// service does not also implement the administration interface.
        /// </summary>
        private IAdministrationItemLocationAssignmentService ItemLocationAssignmentService
        {
            get { return (IAdministrationItemLocationAssignmentService)Service; }
        }

        public ImportExportItemLocationAssignmentService(IItemLocationAssignmentService service, IItemIdStore itemIdStore, IStockLocationIdStore stockLocationIdStore, ObjectCopier objectCopier, IUnitOfWorkConfigurator unitOfWorkConfigurator)
            : base(service, objectCopier)
        {
            _itemIdStore = itemIdStore;
            _stockLocationIdStore = stockLocationIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IReadOnlyCollection<ImportExportItemLocationAssignment> GetMany()
        {
            return Get().ToArray();
        }

        public IDictionary<IImportedInstance, ImportExportItemLocationAssignment> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            // The imported property list comes from the first instance only, so every row is
            // treated as having the same columns; an empty collection makes First throw.
            var props = EntityConfigurationHelper.GetImportedProperties(instances.First());

            // Keys the rows by their instance object so SetupMany's results can be matched back to
            // the imported instance; two rows with equal instances make ToDictionary throw.
            var instancesCache = instances.ToDictionary(x => (ImportExportItemLocationAssignment)x.Instance, x => x);

            // The result is keyed by the imported instance, not by the instance object that
            // SetupMany returns.
            return SetupMany(instancesCache.Keys, props, null, null).ToDictionary(x => instancesCache[x.Key], x =>
            {
                var result = x.Value;

                var importedInstance = instancesCache[x.Key];

                // With a module name the four-part lookup is used; without one, the three-part
                // lookup passes null for the module. If device, storage device or location name is
                // empty, LocationId and LocationInternalId keep whatever SetupMany gave them.
                if (!string.IsNullOrEmpty(result.DeviceName)
                    && !string.IsNullOrEmpty(result.StorageDeviceName)
                    && !string.IsNullOrEmpty(result.StorageModuleName)
                    && !string.IsNullOrEmpty(result.StockLocationName))
                {
                    result.LocationId = _stockLocationIdStore.GetStockLocationId(result.StockLocationName, result.StorageDeviceName, result.DeviceName, result.StorageModuleName);
                    result.LocationInternalId = _stockLocationIdStore.GetStockLocationInternalId(result.StockLocationName, result.StorageDeviceName, result.DeviceName, result.StorageModuleName);
                }
                else if (!string.IsNullOrEmpty(result.DeviceName)
                    && !string.IsNullOrEmpty(result.StorageDeviceName)
                    && !string.IsNullOrEmpty(result.StockLocationName))
                {
                    result.LocationId = _stockLocationIdStore.GetStockLocationId(result.StockLocationName, result.StorageDeviceName, result.DeviceName, null);
                    result.LocationInternalId = _stockLocationIdStore.GetStockLocationInternalId(result.StockLocationName, result.StorageDeviceName, result.DeviceName, null);
                }

                // Resolves both the item id and the internal id from the same external id.
                if (!string.IsNullOrEmpty(result.ItemExternalId))
                {
                    result.ItemId = _itemIdStore.GetItemId(result.ItemExternalId);
                    result.ItemInternalId = _itemIdStore.GetItemInternalIdByExternalId(result.ItemExternalId);
                }

                // Blank or whitespace-only rule text is skipped. On a parse error the message goes
                // onto the "AssignmentRule" column metadata, Rule is left unchanged, and the row
                // is still returned.
                if (!String.IsNullOrWhiteSpace(result.AssignmentRule))
                {
                    string error;
                    var rule = Helpers.AssignmentRuleConverter.TextToRule(result.AssignmentRule, out error);

                    if (error != null)
                        importedInstance.Metadata["AssignmentRule"].Error = error;
                    else
                        result.Rule = rule;
                }

                return result;
            });
        }

        public override ImportExportItemLocationAssignment SetupInstance(IImportedInstance importedInstance)
        {
            // Wraps the one instance in an array so it goes through the same batch path as a full
            // import.
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        public override void Add(ImportExportItemLocationAssignment instance)
        {
            AddMany(new[] { instance });
        }

        public override bool Update(ImportExportItemLocationAssignment instance, string id)
        {
            // Always reports success once the batch update returns.
            UpdateMany(new[] { instance });

            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportItemLocationAssignment> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportItemLocationAssignmentService.AddMany"))
            {
                // Rows are mapped back to stored entities inside the unit of work, so the internal
                // ids and parsed rule set during setup are carried into the add.
                ItemLocationAssignmentService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportItemLocationAssignment> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportItemLocationAssignmentService.UpdateMany"))
            {
                ItemLocationAssignmentService.UpdateMany(entities);
            }
        }

        public override bool Delete(string id)
        {
            // Finds the row among the exported rows by Id; Single throws if no row or more than
            // one row matches.
            DeleteMany(new[] {Get().Single(x => x.Id == id)});

            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportItemLocationAssignment> entities)
        {
            // A set removes duplicate ids, so one row listed twice is deleted once.
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // Selects the stored entities whose Id is in the set; ToArray runs the query before
            // the unit of work opens.
            var result = Service
                .Get()
                .Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id))
                .ToArray();

            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportItemLocationAssignmentService.DeleteMany"))
            {
                ItemLocationAssignmentService.DeleteMany(result);
            }
        }

        protected override ImportExportItemLocationAssignment MapEntity(ItemLocationAssignment entity)
        {
            var result = base.MapEntity(entity);

            result.ItemExternalId = _itemIdStore.GetItemExternalId(entity.ItemId);

            // If no names are found for the location, all four name fields become null.
            var stockLocationNames = _stockLocationIdStore.GetStockLocationNames(entity.LocationId);
            result.DeviceName = stockLocationNames?.deviceName;
            result.StorageDeviceName = stockLocationNames?.storageDeviceName;
            result.StorageModuleName = stockLocationNames?.storageModuleName;
            result.StockLocationName = stockLocationNames?.name;
            // The rule is written as text, the same form that TextToRule reads back on import.
            result.AssignmentRule = Helpers.AssignmentRuleConverter.RuleToText(entity.Rule);

            return result;
        }

        protected override ItemLocationAssignment MapWrappedEntity(ImportExportItemLocationAssignment importExportEntity)
        {
            var result = base.MapWrappedEntity(importExportEntity);

            // Internal ids resolved during setup are copied over explicitly on top of the base
            // mapping.
            result.LocationInternalId = importExportEntity.LocationInternalId;
            result.ItemInternalId = importExportEntity.ItemInternalId;

            // The rule text is parsed again here without an error output; blank text leaves Rule
            // as the base mapping set it.
            if (!String.IsNullOrWhiteSpace(importExportEntity.AssignmentRule))
            {
                result.Rule = Helpers.AssignmentRuleConverter.TextToRule(importExportEntity.AssignmentRule);
            }

            return result;
        }
    }
}
