/*
 * Validates stock items before they are created, updated or deleted, and returns one validation
 * result per item, keyed by the item object. For create and update, ValidateMany loads shared data
 * once per batch: external ids, custom field definitions and their list options, vendors, and on
 * update the stored originals. It then runs a fixed sequence of checks on each item, and the first
 * critical result wins. The single-item and batch hooks both go through ValidateMany and then
 * defer to the base class. On create, a cascading pass re-checks alternative-item references
 * against items that failed. Delete checks use lazily built lookups of the records and open orders
 * that still reference an item.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Comparison;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.MasterData.Client.Proxies;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Purchase.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Settings;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    /// <summary>
    /// Add/update validation goes through ValidateMany and delete validation through
    /// ValidateManyBeforeDelete; each hook then hands over to the
    /// StockEntityValidationService&lt;Item&gt; base.
    /// </summary>
    public class ItemValidationService : StockEntityValidationService<Item>, IItemValidationService
    {
        private readonly IAssemblyItemRelationRepository _assemblyItemRelationRepository;
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
        /// <summary>
        /// Used only by the delete checks, to find transfer list items that still reference an item
        /// being deleted.
        /// </summary>
        private readonly ITransferListItemRepository _tranferListItemRepository;
        private readonly IServiceListItemRepository _serviceListItemRepository;
        private readonly ICustomFieldListItemRepository _customFieldListItemRepository;
        private readonly ICustomFieldRepository _customFieldRepository;
        /// <summary>
        /// Read once per ValidateMany call for the cost allocation setting, which decides whether
        /// per-time usage pricing is allowed.
        /// </summary>
        private readonly ISettingValueService _settings;
        /// <summary>
        /// Called once per item near the end of the add/update checks, with the item's single
        /// notification or null.
        /// </summary>
        private readonly IItemNotificationValidationService _notificationValidation;
        /// <summary>
        /// Built once in the constructor from its factory; the delete checks use it to fetch
        /// in-progress purchase order ids, blocking on the async call.
        /// </summary>
        protected readonly IPurchaseClient PurchaseClient;
        /// <summary>
        /// Built once in the constructor; ValidateMany uses it to load the vendor list and check
        /// that an assembly's service vendor is internal.
        /// </summary>
        protected readonly IMasterDataClient _masterDataClient;
        /// <summary>
        /// Defers loading the general settings until the first time GeneralSettingGroup is read;
        /// after that the same value is reused for the life of this instance.
        /// </summary>
        private readonly Lazy<GeneralSettingGroup> _generalSettingGroupLazy;
        protected GeneralSettingGroup GeneralSettingGroup => _generalSettingGroupLazy.Value;

        /// <summary>
        /// The constructor passes an IItemRepository to the base class, so this cast holds for
        /// Repository as set there.
        /// </summary>
        protected IItemRepository ItemRepository => (IItemRepository)Repository;

        /// <summary>
        /// Repositories and services are stored as given. Both clients are created right away from
        /// their factories, while the general settings are only wrapped in a Lazy and not fetched
        /// yet.
        /// </summary>
        public ItemValidationService(
            IItemRepository repository,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            IAssemblyItemRelationRepository assemblyItemRelationRepository,
            ITransferListItemRepository transferListItemRepository,
            IServiceListItemRepository serviceListItemRepository,
            ICustomFieldRepository customFieldRepository,
            ICustomFieldListItemRepository customFieldListItemRepository,
            ISettingValueService settings,
            IPurchaseClientFactory purchaseClientFactory,
            IMasterDataClientFactory masterDataClientFactory,
            IItemNotificationValidationService notificationValidation,
            IGeneralSettingsService generalSettingsService,
            StockEventSource log) : base(repository, log)
        {
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
            _assemblyItemRelationRepository = assemblyItemRelationRepository;
            _tranferListItemRepository = transferListItemRepository;
            _serviceListItemRepository = serviceListItemRepository;
            _customFieldRepository = customFieldRepository;
            _customFieldListItemRepository = customFieldListItemRepository;
            _settings = settings;
            PurchaseClient = purchaseClientFactory.Create();
            _masterDataClient = masterDataClientFactory.Create();
            _notificationValidation = notificationValidation;

            // Within this class only ValidateMany reads GeneralSettingGroup, so delete validation
            // alone never triggers this settings call.
            _generalSettingGroupLazy = new Lazy<GeneralSettingGroup>(() => generalSettingsService.GetGeneralSettingGroup());
        }

        /// <summary>
        /// Checks the item's alternative-item reference against existingItems, the set of item ids
        /// the caller treats as valid targets. It returns the first critical result found, or Ok.
        /// ValidateMany calls it once per item, and the create cascade calls it again after failed
        /// items are taken out of the set.
        /// </summary>
        protected EntityValidationResult ValidateAlternativeItem(Item entity, Domain.Model.EventSource.Operation operation, HashSet<string> existingItems)
        {
            if (!string.IsNullOrEmpty(entity.AlternativeItemId))
            {
                // The lookup is by exact item id. A non-empty value that is not in the set,
                // including a whitespace-only string, is reported as not found.
                if (!existingItems.Contains(entity.AlternativeItemId))
                {
                    StockLog.AlternativeItemNotFound(operation, entity.AlternativeItemId, entity);
                    return Critical("AlternativeItemNotFound");
                }
                // Self-reference is only rejected on Update; on other operations an item naming
                // its own id passes this check when that id is in the set.
                if (operation == Domain.Model.EventSource.Operation.Update && entity.AlternativeItemId == entity.Id)
                {
                    StockLog.AlternativeItemSelfReference(operation, entity);
                    return Critical("AlternativeItemSelfReference");
                }
            }
            else if (entity.AlternativeItemId?.Trim() == string.Empty)
            {
                StockLog.AlternativeItemCannotBeEmpty(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation, entity);
                return Critical("AlternativeItemCannotBeEmpty");
            }
            return Ok();
        }

        /// <summary>
        /// Wraps the item in a one-element batch, so the dictionary has exactly one entry and
        /// Single cannot fail on count. The base check only runs when ValidateMany found nothing
        /// critical.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(Item entity, Domain.Model.EventSource.Operation operation)
        {
            var entityValidationResult = ValidateMany(new[] { entity }, operation).Single().Value;
            if (entityValidationResult.IsCritical)
                return entityValidationResult;
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        /// <summary>
        /// Passes the batch results to AggregateCritical together with the base batch validation,
        /// so both this class's rules and the base rules apply to the same entities.
        /// </summary>
        protected override IDictionary<Item, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<Item> entities, Domain.Model.EventSource.Operation operation)
        {
            return ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        /// <summary>
        /// Builds the shared data once, then validates each entity in order, stopping at the first
        /// failing rule per entity. On Create it then runs a cascading alternative-item pass. A
        /// null or empty batch returns an empty dictionary without any repository or client calls.
        /// </summary>
        private IDictionary<Item, EntityValidationResult> ValidateMany(IReadOnlyCollection<Item> entities, Domain.Model.EventSource.Operation operation)
        {
            if (entities == null || !entities.Any())
                return new Dictionary<Item, EntityValidationResult>();

            // Groups every stored item's id by external id, ignoring case under the invariant
            // culture, so "abc" and "ABC" fall into the same group.
            var existingExternalIds = Repository.Get()
                .Select(x => new { x.ExternalId, x.Id })
                .ToLookup(x => x.ExternalId, x => x.Id, UniqueIndexStringComparer.InvariantCultureIgnoreCase);
            // Groups the incoming batch by external id with the same case-insensitive comparer, so
            // duplicates inside the batch can be detected next to the stored ones.
            var newExternalIds = entities.ToLookup(x => x.ExternalId, x => x.Id, UniqueIndexStringComparer.InvariantCultureIgnoreCase);
            // Union of stored item ids and batch item ids, without nulls. This is the set of ids
            // an alternative-item reference may point to, so a batch item may reference another
            // item in the same batch.
            var ids = new HashSet<string>(existingExternalIds.Concat(newExternalIds).SelectMany(x => x).Where(x => x != null));
            var allowAssemblies = GeneralSettingGroup.CustomerSettings.AllowAssemblies;
            var enableToolLife = GeneralSettingGroup.CustomerSettings.EnableToolLife;
            var useCostAllocation = _settings.GetUseCostAllocationSetting();
            // The configured item limit, compared against currentCount when items are created.
            var maxCount = GeneralSettingGroup.CustomerSettings.MaxItemsCount;
            // Counts distinct external-id groups in the repository rather than rows. Two stored
            // items whose external ids differ only by case count once.
            var currentCount = existingExternalIds.Count;

            // Loads only the custom field definitions that belong to items, keyed by field id,
            // with just the mandatory flag and the type.
            var existingCustomFields = _customFieldRepository.Get()
                .Where(x => x.Entity == CustomFieldEntity.Item)
                .Select(x => new { x.Id, x.IsMandatory, x.Type })
                .ToDictionary(x => x.Id);

            // Collects the ids of List-type fields, so that option rows are only queried for
            // fields that can have options.
            var customFieldIdsOfListType = existingCustomFields != null 
                ? new HashSet<string>(existingCustomFields.Values.Where(x => x.Type == CustomFieldType.List).Select(x => x.Id)).ToArray()
                : null;

            // Stays null when no List-type item field exists. The indexer use further down is
            // reached only for a List-type field, and the existence of such a field means this
            // lookup was built.
            var existingCustomFieldListItems =
                customFieldIdsOfListType != null && customFieldIdsOfListType.Any()
                ? _customFieldListItemRepository.Get()
                    .Where(x => customFieldIdsOfListType.Contains(x.CustomFieldId))
                    .ToLookup(x => x.CustomFieldId, y => new { y.Id, y.Name })
                : null;

            // Loads all vendors once per batch by blocking on the async call. ToDictionary throws
            // if two vendors share an id.
            var vendors = _masterDataClient.GetVendorsAsync().Result
                    .ToDictionary(x => x.Id);

            IReadOnlyDictionary<string, Item> existingEntities = null;
            HashSet<string> existingIds;
            // Originals are loaded only for Update, together with their ServiceCalibration,
            // because the update checks compare old and new service calibration and tool life
            // values.
            if (operation == Domain.Model.EventSource.Operation.Update)
            {
                // On update every entity must already exist. The indexer on existingEntities
                // throws KeyNotFoundException for an id that was not loaded.
                existingIds = new HashSet<string>(entities.Select(x => x.Id));
                existingEntities = ItemRepository.Get()
                    .Include(x => x.ServiceCalibration)
                    .Filter(existingIds,
                        x => existingIds.Contains(x.Id),
                        x => x,
                        x => existingIds.Contains(x.Id))
                        .ToDictionary(x => x.Id);
            }
            // The coil assignment lookup is queried only on Update and only when some item changes
            // PackageQuantity. The later coil check runs under the same condition, so it never
            // reads this value while it is null.
            ILookup<string, string> itemsWithNonZeroCoilAssignment = null;
            if (operation == Domain.Model.EventSource.Operation.Update &&
                entities.Any(x => existingEntities[x.Id].PackageQuantity != x.PackageQuantity))
            {
                // Maps each item id to the storage devices of type Coil where the item has a
                // location assignment. An item can appear with several devices.
                itemsWithNonZeroCoilAssignment = _itemLocationAssignmentRepository.Get()
                    .Where(x => x.Location.StorageDevice.DeviceType == DeviceType.Coil)
                    .Select(x => new { x.ItemId, x.Location.StorageDeviceId })
                    .ToLookup(x => x.ItemId, x => x.StorageDeviceId);
            }

            // Runs every check for one item and returns the first critical result or Ok. The order
            // matters: later checks dereference values that earlier checks have already proven
            // non-null.
            IDictionary<Item, EntityValidationResult> existing = entities.ToDictionary(x => x, entity =>
            {
                // Consumable usage cost, when set, must equal this value; see the consumable
                // usage-cost check below.
                const int packagePrecision = 100;
                if (string.IsNullOrEmpty(entity.ExternalId))
                {
                    StockLog.ExternalIdNotDefinedForItem(entity, operation);
                    return Critical("ExternalItemIdMustBeDefined");
                }

                if (string.IsNullOrEmpty(entity.Name))
                {
                    StockLog.NameNotDefinedForEntity(entity, operation);
                    return Critical("NameMustBeDefined");
                }
                    
                // Fails when the batch holds the external id more than once, or when a stored item
                // has the same id with a different item id. Example: stored "A-1" has id 7, and an
                // incoming "a-1" with id 9 (or a null id on create) compares unequal to 7 and is
                // rejected. An update of item 7 itself passes.
                if ((newExternalIds[entity.ExternalId]?.Count() > 1)
                    || existingExternalIds.Contains(entity.ExternalId) 
                    && newExternalIds.Contains(entity.ExternalId)
                    && existingExternalIds[entity.ExternalId].First() != newExternalIds[entity.ExternalId].First())
                {
                    StockLog.ExternalIdIsNotUnique(entity, operation);
                    return Critical("ExternalItemIdMustBeUnique");
                }

                // Assemblies cannot be consumables and cannot carry a vendor. These two rules
                // apply whatever the item status.
                if (entity.IsAssembly)
                {
                    if (entity.Type == ItemType.Consumable)
                    {
                        StockLog.CannotHaveConsumableAssemblyItem(operation, entity);
                        return Critical("CannotHaveConsumableAssemblyItem");
                    }
                    if (!string.IsNullOrEmpty(entity.VendorItem?.VendorId))
                    {
                        StockLog.VendorIsNotAllowedForAssembly(operation.ToString(), entity.Id);
                        return Critical("VendorIsNotAllowedForAssembly");
                    }
                }

                // GL account, vendor bar code, GTC classification, vendor and manufacturer order
                // codes and service code are each capped at 50 characters.
                if (entity.GLAccount?.Length > 50)
                {
	                StockLog.GLAccountMaximalLengthExceeded(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.ToString());
					return Critical("GLAccountLengthExceeded");
                }

                if (entity.VendorItem?.BarCode?.Length > 50)
                {
                    StockLog.PropertyMaximumLengthReached(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.ToString(), "VendorItem.BarCode");
                    return Critical("VendorItemBarCodeLengthExceeded");
                }

                if (entity.GtcClassification?.Length > 50)
                {
                    StockLog.PropertyMaximumLengthReached(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.ToString(), "GtcClassification");
                    return Critical("GtcClassificationLengthExceeded");
                }

                if (entity.VendorItem?.OrderCode?.Length > 50)
                {
                    StockLog.PropertyMaximumLengthReached(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.ToString(), "VendorItem.OrderCode");
                    return Critical("VendorItemOrderCodeLengthExceeded");
                }

                if (entity.ManufacturerItem?.OrderCode?.Length > 50)
                {
                    StockLog.PropertyMaximumLengthReached(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.ToString(), "ManufacturerItem.OrderCode");
                    return Critical("ManufacturerItemOrderCodeLengthExceeded");
                }

                if (entity.ServiceCalibration?.Code?.Length > 50)
                {
                    StockLog.PropertyMaximumLengthReached(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.ToString(), "ServiceCalibration.Code");
                    return Critical("ServiceCodeLengthExceeded");
                }
                
                // Items past the Defined status must carry complete purchasing data. Assemblies
                // need the AllowAssemblies setting and must not carry vendor or manufacturer
                // purchase fields. Other items need a vendor, a purchase package quantity, an
                // order code and a price. Defined items skip this whole block.
                if (entity.Status != ItemStatus.Defined)
                {
                    if (entity.IsAssembly)
                    {
                        // A null AllowAssemblies setting counts as false, so assemblies are
                        // refused unless the setting is explicitly true.
                        if (!allowAssemblies.GetValueOrDefault())
                        {
                            StockLog.CannotCreateAssemblies(operation.ToString());
                            return Critical("CannotCreateAssemblies");
                        }

                        if (entity.VendorItem?.PurchasePackageQuantity != null)
                        {
                            StockLog.PurchasePackageQuantityNotAllowedForAssembly(operation.ToString(), entity.Id);
                            return Critical("PurchasePackageQuantityNotAllowedForAssembly");
                        }
                        if (!string.IsNullOrEmpty(entity.VendorItem?.OrderCode))
                        {
                            StockLog.VendorOrderCodeNotAllowedForAssembly(operation.ToString(), entity.Id);
                            return Critical("VendorOrderCodeNotAllowedForAssembly");
                        }
                        // A price of zero is accepted for an assembly; only a positive price is
                        // refused.
                        if (entity.VendorItem?.PricePerPiece != null && entity.VendorItem.PricePerPiece > 0)
                        {
                            StockLog.VendorPricePerPieceNotAllowedForAssembly(operation.ToString(), entity.Id);
                            return Critical("VendorPricePerPieceNotAllowedForAssembly");
                        }
                        if (entity.VendorItem?.GrossPricePerPiece != null)
                        {
                            StockLog.VendorGrossPricePerPieceNotAllowedForAssembly(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.Id);
                            return Critical("VendorGrossPricePerPieceNotAllowedForAssembly");
                        }
                        if (entity.VendorItem?.LeadTime?.Units != null || entity.VendorItem?.LeadTime?.Value != null)
                        {
                            StockLog.VendorLeadTimeNotAllowedForAssembly(operation.ToString(), entity.Id);
                            return Critical("VendorLeadtimeNotAllowedForAssembly");
                        }
                        if (!string.IsNullOrEmpty(entity.ManufacturerItem?.ManufacturerId))
                        {
                            StockLog.ManufacturerNotAllowedForAssembly(operation.ToString(), entity.Id);
                            return Critical("ManufacturerNotAllowedForAssembly");
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(entity.VendorItem?.VendorId))
                        {
                            StockLog.VendorIsNotDefined(entity, operation);
                            return Critical("VendorIsNotDefinedForItem");
                        }
                        if (entity.VendorItem?.PurchasePackageQuantity == null)
                        {
                            StockLog.PurchasePackageQuantityIsNotDefined(entity, operation);
                            return Critical("PurchasePackageQuantityMustBeDefined");
                        }
                        if (string.IsNullOrEmpty(entity.VendorItem?.OrderCode))
                        {
                            StockLog.ItemOrderCodeIsNotDefined(entity, operation);
                            return Critical("OrderCodeMustBeDefined");
                        }
                        if (entity.VendorItem?.PricePerPiece == null)
                        {
                            StockLog.PricePerPieceMustBeDefined(operation, entity);
                            return Critical("PricePerPieceMustBeDefined");
                        }
                    }
                }

                // A null critical level passes, because a lifted comparison with null is false.
                if (entity.CriticalLevel < 0)
                {
                    StockLog.CriticalLevelCannotBeNegativeNumber(operation, entity);
                    return Critical("CriticalLevelCannotBeNegativeNumber");
                }

                if (entity.VendorItem?.PricePerPiece != null && entity.VendorItem.PricePerPiece < 0)
                {
                    StockLog.PricePerPieceCannotBeNegativeNumber(operation, entity);
                    return Critical("PricePerPieceCannotBeNegativeNumber");
                }

                if (entity.VendorItem?.GrossPricePerPiece != null && entity.VendorItem.GrossPricePerPiece < 0)
                {
                    StockLog.GrossPricePerPieceCannotBeNegativeNumber(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation, entity);
                    return Critical("GrossPricePerPieceCannotBeNegativeNumber");
                }

                // When set, the purchase package quantity must be greater than zero and at most
                // 999999, so both 0 and 1000000 are rejected.
                if (entity.VendorItem?.PurchasePackageQuantity != null)
                {
                    // do not allow to create item with purchase package quantity 0
                    if (entity.VendorItem?.PurchasePackageQuantity <= 0)
                    {
                        StockLog.PurchasePackageQuantityMustBeHigherThanZero(entity, operation);
                        return Critical("PurchasePackageQuantityMustBeGreaterThanZero");
                    }
                    if (entity.VendorItem.PurchasePackageQuantity > 999999)
                    {
                        StockLog.PackageQuantityMustBeLessOrEqualToMaxValue(operation.ToString(), entity.VendorItem.PurchasePackageQuantity.Value, 999999);
                        return Critical("QuantityMustBeLessOrEqualToMaxValue");
                    }
                }

                // The item package quantity has only the upper bound 999999 here; no lower bound
                // is checked.
                if (entity.PackageQuantity != null)
                {
                    if (entity.PackageQuantity > 999999)
                    {
                        StockLog.PackageQuantityMustBeLessOrEqualToMaxValue(operation.ToString(), entity.PackageQuantity.Value, 999999);
                        return Critical("QuantityMustBeLessOrEqualToMaxValue");
                    }
                }
                // Lead time value and units must be set together or both left null. Example: value
                // 5 with null units fails.
                if ((entity.VendorItem?.LeadTime?.Units == null && entity.VendorItem?.LeadTime?.Value != null)
                    || (entity.VendorItem?.LeadTime?.Units != null && entity.VendorItem?.LeadTime?.Value == null))
                {
                    StockLog.BothValueAndUnitMustBeSetForLeadTime(operation, entity);
                    return Critical("BothValueAndUnitOfLeadTimeMustBeSet");
                }
                // A null lead time value passes; only a negative value is rejected.
                if (entity.VendorItem?.LeadTime?.Value < 0)
                {
                    StockLog.LeadTimeCannotBeNegative(operation, entity);
                    return Critical("LeadTimeCannotBeNegative");
                }

                // Loan time rules apply only to items that both have loan time and are serialized.
                // The maximum time is required, and both periods need paired value and units with
                // non-negative values. The auto-scrap period is optional.
                if (entity.HasLoanTime && entity.IsSerialized)
                {
                    // When both parts are missing, this specific error is returned before the
                    // generic pairing check, which would not catch that case.
                    if (entity.LoanTime?.MaxAllowedTime?.Units == null && entity.LoanTime?.MaxAllowedTime?.Value == null)
                    {
                        StockLog.LoanTimeMustBeSpecified(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation, entity);
                        return Critical("LoanTimeMustBeSpecified");
                    }
                    if ((entity.LoanTime?.MaxAllowedTime?.Units == null && entity.LoanTime?.MaxAllowedTime?.Value != null)
                        || (entity.LoanTime?.MaxAllowedTime?.Units != null && entity.LoanTime?.MaxAllowedTime?.Value == null))
                    {
                        StockLog.BothValueAndUnitMustBeSetForLoanTime(operation, entity);
                        return Critical("BothValueAndUnitOfLoanTimeMustBeSet");
                    }
                    if (entity.LoanTime?.MaxAllowedTime?.Value < 0)
                    {
	                    StockLog.LoanTimeCannotBeNegative(operation, entity);
                        return Critical("LoanTimeCannotBeNegative");
                    }
                    if ((entity.LoanTime?.TimePeriodForTriggeringAutoScrap?.Units == null && entity.LoanTime?.TimePeriodForTriggeringAutoScrap?.Value != null)
                        || (entity.LoanTime?.TimePeriodForTriggeringAutoScrap?.Units != null && entity.LoanTime?.TimePeriodForTriggeringAutoScrap?.Value == null))
                    {
                        StockLog.BothValueAndUnitMustBeSetForScrapPeriod(operation, entity);
                        return Critical("BothValueAndUnitOfScrapPeriodMustBeSet");
                    }
                    if (entity.LoanTime?.TimePeriodForTriggeringAutoScrap?.Value < 0)
                    {
                        StockLog.ScrapPeriodCannotBeNegative(operation, entity);
                        return Critical("ScrapPeriodCannotBeNegative");
                    }
                }

                // Uses the shared id set. On create, the cascade after this lambda may still turn
                // a passing result here into a failure.
                var validateAlternativeItem = ValidateAlternativeItem(entity, operation, ids);
                if (validateAlternativeItem.IsCritical)
                    return validateAlternativeItem;

                // Serviceable items need a service vendor and code, and a price unless they are
                // assemblies. Assemblies also need an internal service vendor. The restock setting
                // depends on the type, and service lead time must be paired.
                if (entity.HasServiceCalibration)
                {
                    // Passing this check proves ServiceCalibration is non-null, which is why the
                    // checks after it dereference it without the null operator.
                    if (string.IsNullOrEmpty(entity.ServiceCalibration?.ServiceVendorId))
                    {
                        StockLog.ServiceVendorIsNotDefinedForServiceableItem(entity, operation);
                        return Critical("ServiceVendorMustBeDefined");
                    }
                    if (string.IsNullOrEmpty(entity.ServiceCalibration.Code))
                    {
                        StockLog.ServiceOrderCodeIsNotDefinedForServiceableItem(entity, operation);
                        return Critical("ServiceCodeMustBeDefined");
                    }
                    // A minimum quantity for service is only allowed on non-consumable,
                    // non-assembly items, and then it must be at least 1.
                    if (entity.ServiceCalibration.MinQuantityForService != null)
                    {
                        if (entity.Type == ItemType.Consumable)
                        {
                            StockLog.MinQuantityForServiceNot4Consumable(entity, operation);
                            return Critical("MinQuantityForServiceNot4Consumable");
                        }
                        if (entity.IsAssembly)
                        {
                            StockLog.MinQuantityForServiceNot4Assembly(entity, operation);
                            return Critical("MinQuantityForServiceNot4Assembly");
                        }
                        if (entity.ServiceCalibration.MinQuantityForService < 1)
                        {
                            StockLog.MinQuantityForServiceOutOfRange(entity, operation);
                            return Critical("MinQuantityForServiceOutOfRange");
                        }
                    }
                    if (entity.IsAssembly)
                    {
                        VendorProxy vendor;
                        // The vendor must appear in the list loaded from master data and be
                        // flagged internal; a missing vendor fails in the same way.
                        if (!vendors.TryGetValue(entity.ServiceCalibration.ServiceVendorId, out vendor) || !vendor.IsInternal)
                        {
                            StockLog.ServiceVendorIsNotInternal(operation, entity.ServiceCalibration.ServiceVendorId, entity);
                            return Critical("ServiceVendorIsNotInternal");
                        }
                        // Only a serialized assembly is checked. A null tool life value passes,
                        // while zero or a negative value fails.
                        if (entity.IsSerialized &&
                            entity.ServiceCalibration.ToolLife?.Value <= 0)
                        {
	                        StockLog.ToolLifeValuePositiveNumbersOnly(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation, entity.ServiceCalibration.ToolLife.Value, entity);
	                        return Critical("ToolLifeValuePositiveNumbersOnly");
                        }
                    }
                    if (!entity.IsAssembly && entity.ServiceCalibration.Price == null)
                    {
                        StockLog.ServicePriceIsNotDefinedForServiceableItem(entity, operation);
                        return Critical("ServicePriceMustBeDefined");
                    }
                    // Consumables must leave RestockFromServiceAs unset and durables must set it.
                    // The error returned depends on which of the two cases failed.
                    if ((entity.Type == ItemType.Consumable && entity.ServiceCalibration.RestockFromServiceAs != null) ||
                        (entity.Type == ItemType.Durable && entity.ServiceCalibration.RestockFromServiceAs == null))
                    {
                        StockLog.RestockFromServiceValueNotValid(
                            UserExtensions.GetCustomerId(Thread.CurrentPrincipal),
                            operation,
                            entity,
                            entity.ServiceCalibration.RestockFromServiceAs?.ToString());
                        return entity.Type != ItemType.Consumable
                            ? Critical("RestockFromServiceMustBeDefinedForDurables")
                            : Critical("RestockFromServiceCannotBeSetForConsumables");
                    }
                     
                    // The service lead time follows the same pairing and non-negative rules as the
                    // vendor lead time.
                    if ((entity.ServiceCalibration?.LeadTime?.Units == null && entity.ServiceCalibration?.LeadTime?.Value != null)
                        || (entity.ServiceCalibration?.LeadTime?.Units != null && entity.ServiceCalibration?.LeadTime?.Value == null))
                    {
                        StockLog.BothValueAndUnitMustBeSetForLeadTime(operation, entity);
                        return Critical("BothValueAndUnitOfLeadTimeMustBeSet");
                    }
                    if (entity.ServiceCalibration?.LeadTime?.Value < 0)
                    {
                        StockLog.LeadTimeCannotBeNegative(operation, entity);
                        return Critical("LeadTimeCannotBeNegative");
                    }
                }

                // Consumables may not use a time-based cost structure, and a set cost must equal
                // 100. Example: Cost 80 is rejected, while a null cost passes.
                if (entity.Type == ItemType.Consumable &&
                    (entity.UsageCost?.Structure == UsageCostStructure.ChargePerItemAndTime ||
                     entity.UsageCost?.Structure == UsageCostStructure.ChargePerTime ||
                         entity.UsageCost?.Cost != null && entity.UsageCost?.Cost != packagePrecision))
                {
                    StockLog.ConsumableUsageCostMustBeSetToHunderdPercentOfStandardPrice(entity, operation);
                    return Critical("UsageCostForConsumableItemsMustBeSetToHundredPercentOfStandardPrice");
                }
                // Durables need a usage cost structure. Passing this check also proves UsageCost
                // is non-null for durables, which the next check relies on when it reads Structure
                // directly.
                if (entity.Type == ItemType.Durable &&
                    entity.UsageCost?.Structure == null)
                {
                    StockLog.UsageCostMustBeDefinedForDurableItem(entity, operation);
                    return Critical("UsageCostStructureMustBeDefinedForDurableItem");
                }
                // Any durable structure other than None needs a cost value.
                if (entity.Type == ItemType.Durable &&
                    entity.UsageCost.Structure != UsageCostStructure.None &&
                    entity.UsageCost?.Cost == null)
                {
                    StockLog.CostMustBeDefinedForDurableItem(entity, operation);
                    return Critical("CostMustBeDefinedForDurableItem");
                }
                // Durable per-time pricing needs both the units and the value of the time period.
                if (entity.Type == ItemType.Durable && entity.UsageCost?.Structure == UsageCostStructure.ChargePerTime &&
                    (entity.UsageCost?.TimePeriod?.Units == null || 
                    entity.UsageCost?.TimePeriod?.Value == null))
                {
                    StockLog.TimeSpecificationMustBeDefinedForDurableItemAndTimePerCostAllocation(entity, operation);
                    return Critical("TimeSpecificationMustBeDefinedForPerInTimCostAllocation");
                }
                // Applies to every item type. Consumables already failed earlier for
                // ChargePerTime, so in practice this rejects durables when cost allocation is
                // switched off.
                if (!useCostAllocation && entity.UsageCost?.Structure == UsageCostStructure.ChargePerTime)
                {
                    StockLog.CannotUsePricingPerTimeInCaWhenCaAreDisabled(entity, operation);
                    return Critical("CannotUsePricingPerCaWithDisabledCa");
                }
                // Serialization is only valid for durables.
                if (entity.IsSerialized && entity.Type != ItemType.Durable)
                {
                    StockLog.CannotMakeNonDurableItemSerialized(operation, entity);
                    return Critical("SerializedItemsMustBeDurable");
                }
                // Hands the item's one notification, or null when there is none, to the
                // notification validator. SingleOrDefault throws when the item has more than one
                // notification.
                var notificationValidationResult = _notificationValidation.OnValidateBeforeSave(entity.ItemNotification?.SingleOrDefault());
                if (notificationValidationResult.IsCritical)
                    return notificationValidationResult;

                if (entity.StandardCost < 0)
                {
                    StockLog.CannotHaveItemWithNegativeStandardCosts(entity, operation);
                    return Critical("CostsCannotBeNegative");
                }
                // The HasValueAddedServices flag requires both a code and a type code.
                if (entity.HasValueAddedServices)
                {
                    if (string.IsNullOrEmpty(entity.ValueAddedServices?.Code))
                    {
                        StockLog.VASCodeIsNotDefined(entity, operation);
                        return Critical("VASCodeMustBeDefined");
                    }
                    if (string.IsNullOrEmpty(entity.ValueAddedServices?.TypeCode))
                    {
                        StockLog.VASTypeCodeIsNotDefined(entity, operation);
                        return Critical("VASTypeCodeMustBeDefined");
                    }
                }
                // The length caps (code 100, type code 3, content 60) apply whenever the
                // value-added services object is present, even if the flag is off.
                if (entity.ValueAddedServices != null)
                {
                    if (entity.ValueAddedServices.Code?.Length > 100)
                    {
                        StockLog.VASCodeLengthExceeded(entity, operation);
                        return Critical("VASCodeLengthExceeded");
                    }
                    if (entity.ValueAddedServices.TypeCode?.Length > 3)
                    {
                        StockLog.VASTypeCodeLengthExceeded(entity, operation);
                        return Critical("VASTypeCodeLengthExceeded");
                    }
                    if (entity.ValueAddedServices.Content?.Length > 60)
                    {
                        StockLog.VASContentLengthExceeded(entity, operation);
                        return Critical("VASContentLengthExceeded");
                    }
                }

                // When a ratio is set it must be positive; null ratios pass.
                if (entity.Units?.DispenseUnitRatio <= 0 || entity.Units?.PurchaseUnitRatio <= 0)
                {
                    StockLog.IncorrectUOMRatio(operation, entity);
                    return Critical("IncorrectUOMRatio");
                }

                // Non-assemblies always need a dispense unit, and also a purchase unit once they
                // leave the Defined status.
                if (!entity.IsAssembly)
                {
                    if (entity.Units?.DispenseUnit == null)
                    {
                        StockLog.MissingItemUOM(operation, entity);
                        return Critical("MissingItemUOM");
                    }
                    if (entity.Status != ItemStatus.Defined && entity.Units?.PurchaseUnit == null)
                    {
                        StockLog.MissingItemUOM(operation, entity);
                        return Critical("MissingItemUOM");
                    }
                }

                if (entity.Units?.PurchaseUnit != null)
                {
                    // When the dispense and purchase units are the same, any ratio that is set
                    // must be 1. Example: the same unit with a purchase ratio of 12 is rejected.
                    if (entity.Units.DispenseUnit == entity.Units.PurchaseUnit
                        && ((entity.Units.DispenseUnitRatio != null && entity.Units.DispenseUnitRatio != 1)
                            || (entity.Units.PurchaseUnitRatio != null && entity.Units.PurchaseUnitRatio != 1)))
                    {
                        StockLog.IncorrectUOMRatio(operation, entity);
                        return Critical("IncorrectUOMRatio");
                    }
                }

                if (entity.VendorItem?.PurchasePackageQuantity != null)
                {
                    // The purchase package quantity must be a whole multiple of the purchase unit
                    // ratio, which defaults to 1. Example: ratio 12 accepts 36 and rejects 30.
                    if ((entity.VendorItem.PurchasePackageQuantity % (entity.Units?.PurchaseUnitRatio ?? 1)) != 0)
                    {
                        StockLog.IncorrectPurchaseQuantityForRatio(operation, entity);
                        return Critical("IncorrectPurchaseQuantityForRatio");
                    }
                }

                // Create-only rules: no Outgoing status, the status must be one of the five listed
                // values, the type must be Consumable or Durable, tool life must stay unset when
                // the feature is off, and the item count limit applies.
                if (operation == Domain.Model.EventSource.Operation.Create)
                {
                    if (entity.Status == ItemStatus.Outgoing)
                    {
                        StockLog.CannotCreateOrUpdateItemWithStatusOutgoing(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), Domain.Model.EventSource.Operation.Create, entity);
                        return Critical("CannotCreateItemWithOutgoingStatus");
                    }
                    if (entity.Status != ItemStatus.Defined && entity.Status != ItemStatus.Active 
                        && entity.Status != ItemStatus.Obsolete && entity.Status != ItemStatus.Pending
                        && entity.Status != ItemStatus.Scrapped)
                    {
                        StockLog.ItemStatusNotDefined(entity, Domain.Model.EventSource.Operation.Create);
                        return Critical("ItemStatusMustBeDefined");
                    }
                    if (entity.Type != ItemType.Consumable
                        && entity.Type != ItemType.Durable)
                    {
                        StockLog.ItemTypeNotDefined(entity, Domain.Model.EventSource.Operation.Create);
                        return Critical("ItemTypeMustBeDefined");
                    }
                    if (!enableToolLife && (entity.ServiceCalibration?.ToolLife?.Value != null || entity.ServiceCalibration?.ToolLife?.Unit != null))
                    {
	                    StockLog.CannotChangeToolLifeFeatureDisabled(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), entity.ToString());
	                    return Critical("CannotChangeToolLifeFeatureDisabled");
                    }

                    // currentCount is shared across the batch and increases only for items that
                    // get this far. Example: maxCount 100 and 98 stored; the first new item makes
                    // it 99 and passes, the second makes it 100 and fails. So the total is kept
                    // below maxCount.
                    if (maxCount <= ++currentCount)
                    {
                        StockLog.MaxItemsCountReached(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), currentCount);
                        return Critical("MaxItemsCountReached");
                    }
                }

                // Update-only rules compare the item with its stored original.
                if (operation == Domain.Model.EventSource.Operation.Update)
                {
                    var original = existingEntities[entity.Id];
                    // Once the stored item has left Defined, its type and serialization are fixed.
                    if (original.Status != ItemStatus.Defined && original.Type != entity.Type)
                    {
                        StockLog.CannotUpdateItemsOfDifferentTypes(entity, original);
                        return Critical("ItemsUsedForUpdateCannotBeOfDifferntItemType");
                    }
                    if (original.Status != ItemStatus.Defined && original.IsSerialized != entity.IsSerialized)
                    {
                        StockLog.CannotUpdateItemsOfDifferentSerializability(entity, original);
                        return Critical("ItemsUsedForUpdateCannotDifferBySerialization");
                    }
                    // The status cannot be changed to Defined or to Outgoing; keeping the same
                    // status passes.
                    if (original.Status != entity.Status && entity.Status == ItemStatus.Defined)
                    {
	                    StockLog.CannotChangeItemStatusBackTo(entity, "defined");
	                    return Critical("InvalidItemStatus");
                    }
                    if (original.Status != entity.Status && entity.Status == ItemStatus.Outgoing)
                    {
                        StockLog.CannotChangeItemStatusBackTo(entity, "outgoing");
                        return Critical("InvalidItemStatus");
                    }
                    // The assembly flag may only change while the new status is Defined.
                    if (entity.Status != ItemStatus.Defined && original.IsAssembly != entity.IsAssembly)
                    {
                        StockLog.CannotUpdateIsAssemblyFlag(Domain.Model.EventSource.Operation.Update.ToString(), entity.Id);
                        return Critical("CannotUpdateIsAssemblyFlag");
                    }
                    // itemsWithNonZeroCoilAssignment is non-null here, because it was loaded
                    // whenever any updated item changed its PackageQuantity. The error lists the
                    // coil devices involved.
                    if (original.PackageQuantity != entity.PackageQuantity
                        && itemsWithNonZeroCoilAssignment.Contains(original.Id))
                    {
                        StockLog.CannotChangePackageQuantityForItemsAssignedToCoilStorageDevice(
                            original.ToString(),
                            string.Join(",", itemsWithNonZeroCoilAssignment[original.Id]));
                        return Critical("CannotChangePackageQuantityWhenItemIsInCoilStorageDevice");
                    }
                    // An incoming service calibration id, when given, must equal the stored one;
                    // an empty id passes.
                    if (!string.IsNullOrEmpty(entity.ServiceCalibration?.Id)
                        && entity.ServiceCalibration?.Id != original.ServiceCalibration?.Id)
                    {
	                    StockLog.ServiceCalibrationIdMismatch(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), entity.ToString());
                        return Critical("ServiceCalibrationIdMismatch");
                    }
                    // With tool life switched off, its value and unit must stay as stored. A null
                    // on both sides counts as unchanged.
                    if (!enableToolLife 
                        && 
                        (original.ServiceCalibration?.ToolLife?.Value != entity.ServiceCalibration?.ToolLife?.Value
                         || original.ServiceCalibration?.ToolLife?.Unit != entity.ServiceCalibration?.ToolLife?.Unit))
                    {
	                    StockLog.CannotChangeToolLifeFeatureDisabled(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), entity.ToString());
	                    return Critical("CannotChangeToolLifeFeatureDisabled");
                    }
                }

                // Each supplied value must be at most 400 characters and must refer to an existing
                // item custom field. Mandatory fields must not be blank. Boolean values must parse
                // with bool.TryParse, dates with DateTimeOffset.TryParse, and List values must
                // match an option id. Empty values skip the type checks.
                if(entity.CustomFieldValues?.Any() == true)
                {
                    foreach (var cfValue in entity.CustomFieldValues)
                    {
                        if (cfValue.Value?.Length > 400)
                        {
                            StockLog.PropertyMaximumLengthReached(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), cfValue.ToString(), "CustomFieldValue.Value");
                            return Critical("CustomFieldValueLengthExceeded");
                        }
                        //check if custom field with such id exists with passed type
                        if (!existingCustomFields.TryGetValue(cfValue.CustomFieldId, out var field))
                        {
                            StockLog.CustomFieldDoesNotExist(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), cfValue.CustomFieldId, $"ItemCustomFieldValue, itemId={entity.ExternalId}");
                            return Critical("CustomFieldNotFound");
                        }
                        if (field.IsMandatory && string.IsNullOrWhiteSpace(cfValue.Value))
                        {
                            StockLog.CustomFieldValueIsMandatory(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), cfValue.CustomFieldId, $"ItemCustomFieldValue, itemId={entity.ExternalId}");
                            return Critical("CustomFieldValueIsMandatory");
                        }
                        if (!string.IsNullOrEmpty(cfValue.Value) && 
                            field.Type == CustomFieldType.Boolean && 
                            !bool.TryParse(cfValue.Value, out var _))
                        {
                            StockLog.InvalidCustomFieldValue(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), cfValue.Value, cfValue.CustomFieldId, field.Type.ToString(), $"ItemCustomFieldValue, itemId={entity.ExternalId}");
                            return Critical("CustomFieldValueInvalidForBooleanType");
                        }
                        if (!string.IsNullOrEmpty(cfValue.Value) &&
                            field.Type == CustomFieldType.Date &&
                            !DateTimeOffset.TryParse(cfValue.Value, out var _))
                        {
                            StockLog.InvalidCustomFieldValue(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), cfValue.Value, cfValue.CustomFieldId, field.Type.ToString(), $"ItemCustomFieldValue, itemId={entity.ExternalId}");
                            return Critical("CustomFieldValueInvalidForDateType");
                        }
                        // The lookup indexer returns an empty sequence for a field with no
                        // options, so every non-empty value for such a field is rejected. The
                        // error carries the option names for the %VALID_VALUES% placeholder.
                        if (!string.IsNullOrEmpty(cfValue.Value) &&
                            field.Type == CustomFieldType.List &&
                            !existingCustomFieldListItems[field.Id].Any(x => x.Id == cfValue.Value))
                        {
                            var validValues = string.Join(", ", existingCustomFieldListItems[field.Id].Select(x => x.Name));
                            StockLog.InvalidCustomFieldValue(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), cfValue.Value, cfValue.CustomFieldId, field.Type.ToString(), $"ItemCustomFieldValue, itemId={entity.ExternalId}");
                            return Critical("CustomFieldValueInvalidForListType", 
                                new Dictionary<string, string> {
                                    { "%VALID_VALUES%", validValues }
                                });
                        }
                    }
                }

                // Catches mandatory fields that are missing entirely from the item, which the loop
                // above cannot see because it only visits values that are present.
                foreach (var mandatoryField in existingCustomFields.Where(x => x.Value.IsMandatory).Select(x => x.Value))
                {
                    if (entity.CustomFieldValues?.Any(x => x.CustomFieldId == mandatoryField.Id && !string.IsNullOrWhiteSpace(x.Value)) != true)
                    {
                        StockLog.CustomFieldValueIsMandatory(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), mandatoryField.Id, $"ItemCustomFieldValue, itemId={entity.ExternalId}");
                        return Critical("CustomFieldValueIsMandatory");
                    }
                }

                return Ok();
            });

            // On create, an item whose alternative points at a batch item that failed must fail
            // too. Failed ids are removed from the set and the alternative check is run again via
            // AggregateCritical, repeating while new failures appear.
            if (operation == Domain.Model.EventSource.Operation.Create && existing.Count(x => x.Value.IsCritical) > 0)
            {
                // Example: A fails on its name and B's alternative is A. Round one removes A, so B
                // fails and the count rises from 1 to 2. If C's alternative is B, the next round
                // fails C, and so on.
                for (int currentErrorLevel = existing.Count(x => x.Value.IsCritical); currentErrorLevel > 0;)
                {
                    foreach (var item in existing.Where(x => x.Value.IsCritical))
                    {
                        ids.Remove(item.Key.Id);
                    }
                    existing = existing.AggregateCritical(x => x.ToDictionary(item => item, item => ValidateAlternativeItem(item, operation, ids)));

                    var currentErrorCount = existing.Count(x => x.Value.IsCritical);
                    // Stops when a round adds no new failures or when every item in the batch has
                    // already failed.
                    var ignored = currentErrorCount <= currentErrorLevel || currentErrorCount >= existing.Count;

                    if (ignored)
                    {
                        break;
                    }
                    currentErrorLevel = currentErrorCount;
                }
            }

            return existing;
        }

        /// <summary>
        /// Loads the stored item by id and runs the batch delete checks on it; the base delete
        /// check runs only when no critical result was found.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            Item entity = Repository.Get(id);
            var result = ValidateManyBeforeDelete(new Item[] { entity }).Single().Value;
            if (result.IsCritical)
                return result;
            return base.OnValidateBeforeDelete(id);
        }

        /// <summary>
        /// Passes the delete results to AggregateCritical together with the base batch delete
        /// validation.
        /// </summary>
        protected override IDictionary<Item, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<Item> entities)
        {
            return ValidateManyBeforeDelete(entities).AggregateCritical(base.OnValidateBeforeDeleteMany);
        }

        /// <summary>
        /// Each reference lookup is wrapped in Lazy, so its query runs at most once per batch and
        /// only when some item reaches that check. For example, if every item fails the
        /// assembly-parent check, no other query runs.
        /// </summary>
        private IDictionary<Item, EntityValidationResult> ValidateManyBeforeDelete(IReadOnlyCollection<Item> entities)
        {
            if (entities == null || !entities.Any())
                return new Dictionary<Item, EntityValidationResult>();

            var ids = new HashSet<string>(entities.Select(x => x.Id));
            // Maps each item id in the batch to the assemblies that contain it as a component.
            var assemblyItemRelationsLazy = new Lazy<ILookup<string, string>>(() => _assemblyItemRelationRepository
                .Get()
                .Filter(
                    ids,
                    x => ids.Contains(x.AssemblyItemId),
                    x => new { x.AssemblyItemId, x.AssemblyId },
                    x => ids.Contains(x.AssemblyItemId))
                .ToLookup(x => x.AssemblyItemId, x => x.AssemblyId));
            var itemLocationAssignmentsLazy = new Lazy<ILookup<string, string>>(() => 
                _itemLocationAssignmentRepository.Get()
                .Filter(
                    ids,
                    x => ids.Contains(x.ItemId),
                    x => new { x.ItemId, x.Id },
                    x => ids.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => x.Id));
            var transferListItemsLazy = new Lazy<ILookup<string, string>>(() => _tranferListItemRepository.Get()
                .Filter(
                    ids,
                    x => ids.Contains(x.ItemId),
                    x => new { x.ItemId, x.Id },
                    x => ids.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => x.Id));
            // Blocks on the purchase client to map item ids to orders that are still in progress.
            var openedOrdersLazy = new Lazy<ILookup<string, string>>(() => PurchaseClient.GetInProgressOrderIdsForItemsAsync(ids)
                .Result
                .ToLookup(x => x.ItemId, x => x.OrderId));
            var serviceListItemsLazy = new Lazy<ILookup<string, string>>(
                () => _serviceListItemRepository.Get()
                .Filter(
                    ids,
                    x => ids.Contains(x.ItemId),
                    x => new { x.ItemId, x.Id },
                    x => ids.Contains(x.ItemId))
                .ToLookup(x => x.ItemId, x => x.Id));

            return entities.ToDictionary(x => x, entity =>
            {
                // Assemblies skip the parent check. Parents that are also being deleted in this
                // batch are ignored, so an assembly and its components can be deleted together.
                if ((entity != null) && (!entity.IsAssembly))
                {
                    var parents = assemblyItemRelationsLazy.Value[entity.Id]
                        ?.Where(x => !ids.Contains(x));
                    if (parents != null && parents.Count() > 0)
                    {
                        StockLog.CannotDeleteWhenItemIsAssemblyItem(
                            Domain.Model.EventSource.Operation.Delete, 
                            entity,
                            string.Join(", ", parents));
                        return Critical("CannotDeleteIfItemIsAssemblyItem");
                    }
                }
                // Any location assignment for the item blocks deletion; the log lists the
                // assignment ids.
                var assemblies = itemLocationAssignmentsLazy.Value[entity.Id];
                if (assemblies != null && assemblies.Any())
                {
                    StockLog.CannotOperateEntityWithAssignedChilden(Domain.Model.EventSource.Operation.Delete.ToString(), entity.ToString(), $"ItemLocationAssignment: {string.Join(", ", assemblies)}");
                    return Critical("HasAssignedEntities");
                }
                // Transfer list entries, in-progress purchase orders and service list entries each
                // block deletion in turn, in this order, with their own error key.
                var transferLists = transferListItemsLazy.Value[entity.Id];
                if (transferLists != null && transferLists.Any())
                {
                    StockLog.CannotDeleteItemAssignedIn(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), entity, "transfer list items", transferLists);
                    return Critical("CannotDeleteItemAssignedInTransferList");
                }
                var orders = openedOrdersLazy.Value[entity.Id];
                if (orders != null && orders.Any())
                {
                    StockLog.CannotDeleteItemWithOrderOpened(entity, orders);
                    return Critical("CannotDeleteItemOrderOpened");
                }
                var serviceLists = serviceListItemsLazy.Value[entity.Id];
                if (serviceLists != null && serviceLists.Any())
                {
                    StockLog.CannotDeleteItemAssignedIn(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), entity, "service list items", serviceLists);
                    return Critical("CannotDeleteItemAssignedInServiceList");
                }


                // The item has no blocking references, so it passes this class's delete checks.
                return Ok();
            });
        }
    }
}
