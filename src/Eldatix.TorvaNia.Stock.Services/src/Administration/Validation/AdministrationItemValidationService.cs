/*
 * Validates items in administration and builds the report that explains why items cannot be
 * deleted. Add and update check that referenced vendors, the category and the service-calibration
 * vendor exist, then hand over to the base checks. The report builder loads each item and gathers
 * its dependent records from several repositories and the purchase client. It dereferences each
 * item, so ValidateBeforeCreateReport is the check that rejects ids with no item. Batch calls made
 * through the many-entities interface go straight to the base class.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Resources;
using Eldatix.TorvaNia.Stock.Services.Administration.ErrorReporting;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Stock.Services.Validation;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Security;
using System.Collections.Generic;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationItemValidationService : AdministrationItemValidationServiceBase, IAdministrationItemValidationService
    {
        /// <summary>
        /// Used only to check that a referenced category exists.
        /// </summary>
        private readonly IItemCategoryRepository _itemCategoryRepository;
        /// <summary>
        /// Kept here for the report sections and also passed to the base class.
        /// </summary>
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
        private readonly IServiceListRepository _serviceListRepository;
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        private readonly IAssemblyItemRelationRepository _assemblyItemRelationRepository;
        private readonly ITransferListRepository _transferListRepository;

        public AdministrationItemValidationService(
            IItemRepository repository,
            ISettingValueService settings,
            IPurchaseClientFactory purchaseClientFactory,
            IItemDeviceAssignmentValidationService itemDeviceAssignmentValidationService,
            IItemCategoryRepository itemCategoryRepository,
            IMasterDataClientFactory masterDataClientFactory,
            IItemNotificationValidationService notificationValidation,
            IGeneralSettingsService generalSettingsService,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            IServiceListRepository serviceListRepository,
            IAssemblyItemRelationRepository assemblyItemRelationRepository,
            ITransferListItemRepository transferListItemRepository,
            IServiceListItemRepository serviceListItemRepository,
            ITransferListRepository transferListRepository,
            ICustomFieldRepository customFieldRepository,
            ICustomFieldListItemRepository customFieldListItemRepository,
            StockEventSource log)
            : base(
                repository,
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
            _itemCategoryRepository = itemCategoryRepository;
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _serviceListRepository = serviceListRepository;
            _assemblyItemRelationRepository = assemblyItemRelationRepository;
            _transferListRepository = transferListRepository;
        }

        public Report CreateErrorReport(string[] ids)
        {
            // Blocks on the async master-data call. Vendors are keyed by Id and passed to the
            // sections that need vendor ids. A duplicate Id would make ToDictionary throw.
            var vendors = _masterDataClient.GetVendorsAsync().Result.ToDictionary(x => x.Id, y => y.VendorId);

            // Runs before the resource-based report name below is read.
            CultureInfoHelper.SetCultureInfo();
            // A new GUID per call, so two reports never share an id. The .xlsx suffix is part of
            // the id itself.
            var reportId = $"{Guid.NewGuid()}.xlsx";
            return new Report
            {
                Id = reportId,
                Name = ErrorReportResources.UnableToDeleteItemsDetailedReport,
                Pages = ids.Select(id =>
                {
                    // Dereferenced directly for the page name, so an unknown id throws here.
                    // ValidateBeforeCreateReport is the check that catches that case first.
                    var item = Repository.Get(id);
                    return new ReportPage
                    {
                        Id = id,
                        Name = $"{item.ExternalId} ({item.Name})",
                        Sections = new[]
                        {
                            _itemLocationAssignmentRepository.Get().Where(x => x.ItemId == id).CreateReportSection(),
                            _itemDeviceAssignmentRepository.Get().AsEnumerable().Where(x => x.ItemId == id && !x.Device.IsLocked()).CreateReportSection(),
                            PurchaseClient.GetOpenedOrdersForItemAsync(id).Result.CreateReportSection(vendors),
                            _serviceListRepository.Get().Where(x => x.Items.Any(y => y.ItemId == id)).CreateReportSection(vendors),
                            _assemblyItemRelationRepository.Get().Where(x => x.AssemblyItemId == id).CreateReportSection(),
                            _transferListRepository.Get().Where(x => x.Items.Any(i => i.ItemId == id)).CreateReportSection()
                        }.ToList()
                    };
                }).ToArray()
            };
        }

        public EntityValidationResult ValidateBeforeAlternativeItemUpdate(string itemId, string alternativeItemId)
        {
            // The item itself must pass the base get check before its alternative is examined.
            var baseValidationResult = ValidateBeforeGet(itemId);
            if (baseValidationResult.IsCritical)
            {
                return baseValidationResult;
            }
            // Only Id and AlternativeItemId are set, because the check needs nothing else from the
            // item.
            var itemForAlternativeValidation = new Item
            {
                Id = itemId,
                AlternativeItemId = alternativeItemId
            };

            var alternativeValidationResult = ValidateAlternativeItem(
                itemForAlternativeValidation,
                Operation.Update,
                new HashSet<string>(Repository.Get().Where(x => x.Id == alternativeItemId).Select(x => x.Id))
            );
            if (alternativeValidationResult.IsCritical)
            {
                return alternativeValidationResult;
            }

            return Ok();
        }

        public EntityValidationResult ValidateBeforeCreateReport(string[] ids)
        {
            // Null ids give null from "?.", which fails "!= true" and is critical. An empty array
            // passes because All is true for no elements.
            if (ids?.All(id => Repository.Get(id) != null) != true)
            {
                StockLog.CannotGenerateReportForNonExistentItem();
                return Critical("CannotGenerateReportForNonExistentItem");
            }

            return Ok();
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(Item entity, Operation operation)
        {
            // Create has no stored item, so existingItem stays null and every vendor reference
            // counts as changed.
            var existingItem = operation != Operation.Create ? ItemRepository.Find(entity.Id) : null;

            // Vendor ids are loaded at most once and reused by the service-calibration check
            // below.
            IReadOnlyDictionary<string, string> vendors = null;
            if (!string.IsNullOrEmpty(entity.VendorItem?.VendorId))
            {
                // Example: an update keeping VendorId "V1" skips the lookup entirely. Changing it
                // to "V2" fetches the vendor ids and requires "V2" to be present.
                if (entity.VendorItem?.VendorId != existingItem?.VendorItem?.VendorId)
                {
                    vendors = _masterDataClient.GetVendorIds().Result;
                    if (vendors == null || !vendors.ContainsKey(entity.VendorItem.VendorId))
                    {
                        StockLog.CannotProcessItemWithNonExistentVendor(entity, operation);
                        return Critical("NonExistentVendor");
                    }
                }
            }

            // A whitespace-only CategoryId is not "IsNullOrEmpty", so it is first checked for
            // existence and normally fails here as NonExistentCategoryId.
            if (!string.IsNullOrEmpty(entity.CategoryId))
            {
                if (!_itemCategoryRepository.Get().Any(itemCategory => itemCategory.Id == entity.CategoryId))
                {
                    StockLog.CannotProcessItemWithNonExistentCategoryId(entity, operation);
                    return Critical("NonExistentCategoryId");
                }
            }

            // Only "" reaches this check after skipping the existence test. A null CategoryId
            // gives null from Trim and passes.
            if (entity.CategoryId?.Trim() == string.Empty)
            {
                StockLog.CannotProcessItemWithEmptyCategoryId(Thread.CurrentPrincipal.GetCustomerId(), operation, entity);
                return Critical("EmptyCategoryId");
            }

            if (entity.HasServiceCalibration)
            {
                // Checked when the service vendor changed or the stored item had no calibration.
                // Example: existing calibration with vendor "S1" and the same "S1" now skips the
                // check.
                if (entity.ServiceCalibration?.ServiceVendorId != existingItem?.ServiceCalibration?.ServiceVendorId || existingItem?.HasServiceCalibration != true)
                {
                    // Reuses the vendor ids fetched for the item vendor, if that lookup happened.
                    if (vendors == null)
                    {
                        vendors = _masterDataClient.GetVendorIds().Result;
                    }

                    // A failed vendor lookup is reported as NonExistentVendor, not as a
                    // service-vendor error.
                    if (vendors == null)
                    {
                        StockLog.CannotProcessItemWithNonExistentVendor(entity, operation);
                        return Critical("NonExistentVendor");
                    }
                    if (entity.ServiceCalibration?.ServiceVendorId == null || !vendors.ContainsKey(entity.ServiceCalibration.ServiceVendorId))
                    {
                        StockLog.CannotProcessItemWithNonExistentServiceVendor(entity, operation);
                        return Critical("NonExistentServiceVendor");
                    }
                }
            }

            // Reached only after all administration checks pass.
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        /// <summary>
        /// These three explicit interface members forward to the base class batch methods, so
        /// interface callers get the base behaviour for adding, updating and deleting many items.
        /// </summary>
        IDictionary<Item, EntityValidationResult> IManyEntitiesValidationService<Item>.ValidateBeforeAddMany(System.Collections.Generic.IReadOnlyCollection<Item> entities)
        {
            return base.ValidateBeforeAddMany(entities);
        }

        IDictionary<Item, EntityValidationResult> IManyEntitiesValidationService<Item>.ValidateBeforeUpdateMany(System.Collections.Generic.IReadOnlyCollection<Item> entities)
        {
            return base.ValidateBeforeUpdateMany(entities);
        }

        IDictionary<Item, EntityValidationResult> IManyEntitiesValidationService<Item>.ValidateBeforeDeleteMany(System.Collections.Generic.IReadOnlyCollection<Item> entities)
        {
            return base.ValidateBeforeDeleteMany(entities);
        }
    }
}
