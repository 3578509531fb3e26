/*
 * Validates import/export items before they are added, updated or deleted, adding import-specific
 * checks on top of the base administration item validation. Add and update checks first run
 * ValidateMany, which checks vendor, manufacturer and service vendor ids against the master-data
 * id store, limits the description length and resolves the category path. In the single-item path
 * a critical result skips the base validation. Before a batch add, alternative-item references
 * given only by external id are resolved, which can give new ids to other items in the same batch.
 * The typed many-entity methods cast to Item, delegate to the base and cast the keys back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.Notifications.Client;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Administration.Validation;

namespace Eldatix.TorvaNia.Stock.Services.Validation.ImportExport
{
    public class ImportExportItemValidationService : AdministrationItemValidationServiceBase, IManyEntitiesValidationService<ImportExportItem>
    {
        private readonly IMasterDataIdsStore _masterDataIdsStore;
        private readonly IItemCategoryRepository _itemCategoryRepository;
        private readonly ICustomFieldRepository _customFieldRepository;

        public ImportExportItemValidationService(
            IItemRepository repository,
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            IAssemblyItemRelationRepository assemblyItemRelationRepository,
            ITransferListItemRepository transferListItemRepository,
            IServiceListItemRepository serviceListItemRepository,
            ISettingValueService settings,
            IPurchaseClientFactory purchaseClientFactory,
            IMasterDataClientFactory masterDataClientFactory,
            IMasterDataIdsStore masterDataIdsStore,
            IItemNotificationValidationService notificationValidation,
            IGeneralSettingsService generalSettingsService,
            IItemDeviceAssignmentValidationService itemDeviceAssignmentValidationService,
            IItemCategoryRepository itemCategoryRepository,
            ICustomFieldRepository customFieldRepository,
            ICustomFieldListItemRepository customFieldListItemRepository,
            StockEventSource log)
            : base(repository,
                   itemDeviceAssignmentRepository,
                   itemLocationAssignmentRepository,
                   assemblyItemRelationRepository,
                   transferListItemRepository,
                   serviceListItemRepository,
                   customFieldRepository,
                   customFieldListItemRepository,
                   itemDeviceAssignmentValidationService,
                   generalSettingsService,
                   settings,
                   purchaseClientFactory,
                   masterDataClientFactory,
                   notificationValidation,
                   log)
        {
            _masterDataIdsStore = masterDataIdsStore;
            // Runs at construction, so every later IsVendorIdValid or IsManufacturerIdValid call
            // in ValidateMany comes after it.
            _masterDataIdsStore.FillIfRequired();
            _itemCategoryRepository = itemCategoryRepository;
            _customFieldRepository = customFieldRepository;
        }

        /// <summary>
        /// Wraps the entity in a one-element batch, so Single() finds exactly one entry in
        /// ValidateMany's dictionary; a critical import result is returned without running the base
        /// checks.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(Item entity, Operation operation)
        {
            var result = ValidateMany(new[] { entity }, operation).Single().Value;
            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<Item, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<Item> entities, Operation operation)
        {
            // The import results and a delegate running the base batch validation are handed to
            // AggregateCritical, which combines the two.
            return ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<Item, EntityValidationResult> ValidateMany(IReadOnlyCollection<Item> entities, Operation operation)
        {
            // A null or empty batch gives an empty dictionary and makes no repository call.
            if (entities?.Any() != true)
            {
                return new Dictionary<Item, EntityValidationResult>();
            }

            // All categories are read once per batch; AsEnumerable moves the lookup building into
            // memory, and the lookup keeps every id when several categories share the same (Name,
            // ParentId) pair.
            var categoriesCache = _itemCategoryRepository
                                  .Get()
                                  .Select(x => new
                                               {
                                                   x.Id,
                                                   x.ParentId,
                                                   x.Name
                                               })
                                  .AsEnumerable()
                                  .ToLookup(x => (x.Name, x.ParentId),
                                            x => x.Id);

            // The entity itself is the dictionary key, so the same instance twice in a batch makes
            // ToDictionary throw; for each item the checks run in order and the first failure
            // returns its critical code.
            return entities.ToDictionary(
                x => x,
                entity =>
                {
                    // Assemblies skip the vendor and manufacturer checks, but the service-vendor,
                    // description and category checks still apply.
                    if (!entity.IsAssembly)
                    {
                        // The vendor check is skipped only for a discontinued item without a
                        // vendor id; any other item reaches IsVendorIdValid even when its vendor
                        // id is null, so the store decides that case.
                        if (entity.Status != ItemStatus.Discontinued || entity.VendorItem?.VendorId != null)
                        {
                            if (!_masterDataIdsStore.IsVendorIdValid(entity.VendorItem?.VendorId))
                            {
                                StockLog.CannotProcessItemWithNonExistentVendor(entity, operation);
                                return Critical("NonExistentVendor");
                            }
                        }

                        // The manufacturer is optional and is checked only when an id is set.
                        if (entity.ManufacturerItem?.ManufacturerId != null
                            && !_masterDataIdsStore.IsManufacturerIdValid(entity.ManufacturerItem.ManufacturerId))
                        {
                            StockLog.CannotProcessItemWithNonExistentManufacturer(entity, operation);
                            return Critical("NonExistentManufacturer");
                        }
                    }

                    if (entity.HasServiceCalibration)
                    {
                        // Checked only for items with service calibration that name a service
                        // vendor id.
                        if (entity.ServiceCalibration?.ServiceVendorId != null
                            && !_masterDataIdsStore.IsVendorIdValid(entity.ServiceCalibration.ServiceVendorId))
                        {
                            StockLog.CannotProcessItemWithNonExistentServiceVendor(entity, operation);
                            return Critical("NonExistentServiceVendor");
                        }
                    }

                    var importExportItem = entity as ImportExportItem;
                    // Applies only to ImportExportItem entities; a description of exactly 400
                    // characters passes and 401 fails.
                    if (importExportItem != null && !string.IsNullOrEmpty(importExportItem.Description) && importExportItem.Description.Length > 400)
                    {
                        return Critical("ItemDescriptionTooLong");
                    }

                    // Plain Item entities reach this as null through the as-cast and come back Ok.
                    return ValidateOwnCategory(entity as ImportExportItem, categoriesCache);
                });
        }

        /// <summary>
        /// Walks the category path from the root down, using each level's resolved id as the parent
        /// key for the next level.
        /// </summary>
        private static EntityValidationResult ValidateOwnCategory(ImportExportItem item, ILookup<(string Name, string ParentId), string> categoriesCache)
        {
            if (item == null)
            {
                return Ok();
            }

            // Level one is the root, and the path can have at most twenty levels.
            var treeItems = new List<string>
            {
                item.CategoryTreeItem,
                item.CategoryTreeItem2,
                item.CategoryTreeItem3,
                item.CategoryTreeItem4,
                item.CategoryTreeItem5,
                item.CategoryTreeItem6,
                item.CategoryTreeItem7,
                item.CategoryTreeItem8,
                item.CategoryTreeItem9,
                item.CategoryTreeItem10,
                item.CategoryTreeItem11,
                item.CategoryTreeItem12,
                item.CategoryTreeItem13,
                item.CategoryTreeItem14,
                item.CategoryTreeItem15,
                item.CategoryTreeItem16,
                item.CategoryTreeItem17,
                item.CategoryTreeItem18,
                item.CategoryTreeItem19,
                item.CategoryTreeItem20
            };

            // remove all trailing empty cells
            while (treeItems.Count > 0 && string.IsNullOrWhiteSpace(treeItems.Last()))
            {
                // Only trailing blanks are removed; a blank between filled cells is still looked
                // up as a category name, and a path that is blank throughout is left empty and
                // returns Ok.
                treeItems.RemoveAt(treeItems.Count - 1);
            }

            // Starts with a null parent so the first cell matches a root category. For example,
            // ["Tools", "Drills"] looks up ("Tools", null) and gets t1, then ("Drills", t1) and
            // gets d1, so the result is Ok.
            string parentId = null;
            foreach (var treeItem in treeItems)
            {
                // A lookup indexer gives an empty sequence for an unknown key, so FirstOrDefault
                // yields null and the check fails; when names are duplicated, the first id is
                // taken.
                parentId = categoriesCache[(treeItem, parentId)]?.FirstOrDefault();
                if (parentId == null)
                {
                    return Critical("CategoryNotFound");
                }
            }

            return Ok();
        }

        /// <summary>
        /// Resolves alternative-item references before the base add validation runs, so the base
        /// sees AlternativeItemId already set.
        /// </summary>
        public IDictionary<ImportExportItem, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportItem> entities)
        {
            // Only items that have an external reference but no internal id need resolving.
            var itemsWithAlternativeItemExternalId = entities?.Where(x => x.AlternativeItemInternalId == null && x.AlternativeItemExternalId != null).ToArray();
            if (itemsWithAlternativeItemExternalId?.Length > 0)
            {
                // Indexes the whole batch by ExternalId; a duplicate or null external id makes
                // ToDictionary throw.
                var byExternalId = entities.ToDictionary(x => x.ExternalId);
                // Asks for one fresh id per unresolved item, because each loop pass dequeues at
                // most once.
                var ids = new Queue<string>(((IItemRepository)Repository).GetIds(itemsWithAlternativeItemExternalId.Length));

                foreach (var item in itemsWithAlternativeItemExternalId)
                {
                    // If the referenced item is in this batch and has no id yet, it gets a fresh
                    // id now. A second item referring to the same batch item sees that id already
                    // set and drops to the else branch.
                    if (byExternalId.TryGetValue(item.AlternativeItemExternalId, out var alternateItem) && string.IsNullOrEmpty(alternateItem.Id))
                    {
                        alternateItem.Id = ids.Dequeue();
                        item.AlternativeItemId = alternateItem.Id;
                    }
                    else
                    {
                        // Otherwise the external id is stored as the alternative item id as it
                        // stands.
                        item.AlternativeItemId = item.AlternativeItemExternalId;
                    }
                }
            }

            // Keys come back as the same instances, so the cast to ImportExportItem recovers the
            // caller's objects.
            return base.ValidateBeforeAddMany(entities.Cast<Item>().ToArray()).ToDictionary(x => (ImportExportItem)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportItem, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportItem> entities)
        {
            // Update and delete do no reference resolution and only retype the base results.
            return base.ValidateBeforeUpdateMany(entities.Cast<Item>().ToArray()).ToDictionary(x => (ImportExportItem)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportItem, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportItem> entities)
        {
            return base.ValidateBeforeDeleteMany(entities.Cast<Item>().ToArray()).ToDictionary(x => (ImportExportItem)x.Key, x => x.Value);
        }
    }
}
