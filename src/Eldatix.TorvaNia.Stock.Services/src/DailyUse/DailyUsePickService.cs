/*
 * Books stock withdrawals ("picks") on a device and reports each one as a pick event. The public
 * Add overloads all reach one core Add, which loads the item, device, settings, vendors and
 * optional pick list. It then splits the request into records, lowers stock at the location or
 * updates the serialized instance, and stores each record with its cost allocations. Finally it
 * adds the quantity to the pick list relation and inserts a pick event, plus a linked usage cost
 * event when one is created. AddForAssembly runs the same loop for assembly picks, with no
 * location assignment, so no location quantity changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Lookups;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUsePickService: StockEntityService<Pick>, IPickService
    {
        private const int NumberOfPicksForConsumableItems = 7;
        private readonly IPickCostAllocationRepository _pickCostAllocationRepository;
        private readonly IPickEventService _eventService;
        private readonly IPickListService _pickListService;
        private readonly IPickListItemRelationService _pickListItemRelationService;
        private readonly IUsageCostEventService _usageCostEventService;
        private readonly IDailyUseItemLocationQuantityService _quantityService;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
        private readonly ICostAllocationLevelRepository _costAllocationLevelRepository;
        private readonly ICostAllocationDefinitionRepository _costAllocationDefinitionRepository;
        private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;
        private readonly IDeviceViewService _deviceViewService;
        private readonly IItemRepository _itemRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IReturnedQuantityRepository _returnedRepository;
        private readonly ISettingsViewRepository _settings;
        private readonly IVendorSettingsRepository _vendorSettings;
        private readonly IAccessControlProvider _accessControlProvider;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
        private readonly IItemCustomFieldValueRepository _itemCustomFieldValueRepository;

        /// <summary>
        /// Only stores the dependencies; the copier goes to the base class, and this class uses it
        /// as Copier to clone a pick per serial number.
        /// </summary>
        public DailyUsePickService(IPickRepository repository,
            IReturnedQuantityRepository returnedRepository,
            IPickCostAllocationRepository pickCostAllocationRepository,
            IPickEventService eventService,
            IPickListService pickListService,
            IPickListItemRelationService pickListItemRelationService, 
            IUsageCostEventService usageCostEventService,
            IDailyUseItemLocationQuantityService quantityService,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService,
            IDailyUseItemDeviceAssignmentService deviceAssignmentService,
            IDeviceViewService deviceViewService,
            IItemRepository itemRepository,
            IItemTranslationRepository itemTranslationRepository,
            IDeviceRepository deviceRepository, 
            ICostAllocationLevelRepository costAllocationLevelRepository,
            ICostAllocationDefinitionRepository costAllocationDefinitionRepository,
            ISettingsViewRepository settings,
            IVendorSettingsRepository vendorSettings,
            IAccessControlProvider accessControlProvider,
            IDailyUseCodeEntityRepository dailyUseCodeEntityRepository,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            IItemCustomFieldValueRepository itemCustomFieldValueRepository,
            ObjectCopier copier)
        : base(repository, copier)
        {
            _returnedRepository = returnedRepository;
            _pickCostAllocationRepository = pickCostAllocationRepository;
            _eventService = eventService;
            _pickListService = pickListService;
            _pickListItemRelationService = pickListItemRelationService;
            _usageCostEventService = usageCostEventService;
            _quantityService = quantityService;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            _deviceAssignmentService = deviceAssignmentService;
            _deviceViewService = deviceViewService;
            _costAllocationLevelRepository = costAllocationLevelRepository;
            _costAllocationDefinitionRepository = costAllocationDefinitionRepository;
            _itemRepository = itemRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _deviceRepository = deviceRepository;
            _accessControlProvider = accessControlProvider;
            _settings = settings;
            _vendorSettings = vendorSettings;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _itemCustomFieldValueRepository = itemCustomFieldValueRepository;
        }

        /// <summary>
        /// Stores one pick and then its cost allocations, each written through its own repository
        /// and linked by PickId. The caller must already have set pick.Id, because the allocations
        /// copy it.
        /// </summary>
        private void Add(Pick pick,ICollection<PickCostAllocation> pickCostAllocations)
        {
            // The collection is detached before the base Add so the pick is stored without it; the
            // allocations are saved separately below.
            pick.CostAllocations = null;
            pick.CreatedIn = ApplicationConfiguration.GetNumericApplicationVersion();
            base.Add(pick);
            // A null collection means the pick has no allocations, and the loop is skipped.
            if (pickCostAllocations != null)
            {
                foreach (var pickCostAllocation in pickCostAllocations)
                {
                    pickCostAllocation.PickId = pick.Id;
                    this._pickCostAllocationRepository.Add(pickCostAllocation);
                }
            }
            // The collection is put back so later steps, such as FillCostAllocations on the pick
            // event, can read it from the pick.
            pick.CostAllocations = pickCostAllocations;
        }

        /// <summary>
        /// Runs the full booking flow using the device already on the entity, with no transaction;
        /// the created records are discarded.
        /// </summary>
        public override void Add(Pick entity)
        {
            Add(entity, entity.DeviceId, null);
        }

        public IEnumerable<Pick> Add(Pick entity, string deviceId)
        {
            return Add(entity, deviceId, null);
        }

        public IEnumerable<Pick> Add(Pick entity, string deviceId, string transactionId)
        {
            return Add(entity, deviceId, transactionId, null, null, default(OperationFlowType));
        }

        /// <summary>
        /// Each shorter overload fills the missing arguments with null or the default flow type and
        /// forwards to the six-argument Add below.
        /// </summary>
        public IEnumerable<Pick> Add(Pick entity, string deviceId, string transactionId, int? quantityBeforeTransaction, OperationFlowType flowType)
        {
            return Add(entity, deviceId, transactionId, null, quantityBeforeTransaction, flowType);
        }

        public IEnumerable<Pick> Add(Pick entity, string deviceId, string transactionId, string pickListId)
        {
            return Add(entity, deviceId, transactionId, pickListId, null, default(OperationFlowType));
        }

        /// <summary>
        /// Records a pick: one record per serial number, or one for the whole quantity. Serialized
        /// pieces leave their location through their instance; other picks lower the location
        /// quantity. Each record gets its cost allocations, counts towards the pick list and is
        /// reported by a pick event (and a usage cost event when the item has a usage cost).
        /// </summary>
        public IEnumerable<Pick> Add(Pick entity, string deviceId, string transactionId, string pickListId, int? quantityBeforeTransaction, OperationFlowType flowType)
        {
            var item = _itemRepository.Get(entity.ItemId);
            var device = _deviceRepository.Get(deviceId);
            // Single requires exactly one settings row and throws on none or several.
            var settings = _settings.Get().Single();
            // An empty id gives no pick list. An id that matches nothing also gives null, so
            // pick-list counting is skipped without an error.
            var pickList = string.IsNullOrEmpty(pickListId) ? null : _pickListService.Get().SingleOrDefault(x => x.Id == pickListId);

            // A service-calibration pick is not taken from a location, so no location quantity
            // changes.
            var locationAssignment = flowType == OperationFlowType.ServiceCalibration ? null : GetLocationAssignment(deviceId, entity);

            // A user name or group already on the entity is kept; only missing ones come from the
            // current principal.
            entity.UserName = entity.UserName ?? Thread.CurrentPrincipal.GetUserName();
            entity.UserGroupName = entity.UserGroupName ?? Thread.CurrentPrincipal.GetRole();
            entity.DeviceId = deviceId;

            var vendor = !string.IsNullOrEmpty(item.VendorItem?.VendorId)
                ? _vendorSettings.Get(item.VendorItem.VendorId)
                : null;
            // The service vendor reuses the item vendor when both ids match, saving a second
            // lookup; otherwise it is fetched by its own id.
            var vendorSse = string.IsNullOrEmpty(item.ServiceCalibration?.ServiceVendorId)
                ? null
                : vendor?.Id == item.ServiceCalibration.ServiceVendorId ? vendor : _vendorSettings.Get(item.ServiceCalibration.ServiceVendorId);
            // Custom-field data is read once, before the loop, and shared by every record's
            // events.
            var legacyCustomFieldKeys = _itemCustomFieldValueService.GetLegacyCustomFields();
            var requiredItemCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFieldKeys);
            var sfiItemCustomFieldValueViews = item.GetSFIItemCustomFieldValues(legacyCustomFieldKeys);

            var picks = new List<Pick>();
            // Instances are loaded only when the request carries a serial number. They cover every
            // location of the item on the device, which is why the count below filters by
            // StockLocationId.
            var instances = string.IsNullOrEmpty(entity.SerialNumber)
                ? new SerializedItemInstanceView[0]
                : _dailyUseSerializedItemInstanceService.GetEntitiesViews(deviceId, new[] { entity.ItemId }).ToArray();
            // The stock before each record: the caller's value when given, else the location
            // quantity (for serialized items the instances at the location), which drops with
            // every record already booked.
            var quantityBefore = quantityBeforeTransaction ?? (instances.Length > 0
                ? instances.Count(x => x.StockLocationId == entity.StockLocationId)
                : locationAssignment?.Quantity);

            // Each record in this loop gets a new Id, a zero ReturnedQuantity and the caller's
            // transaction and pick list ids.
            foreach (Pick pick in entity.SplitAndCloneBySerialNumbersIfAny(Copier))
            {
                pick.Id = Guid.NewGuid().ToString();
                pick.ReturnedQuantity = 0;
                // With a location assignment its rule wins; for service calibration there is none,
                // so the rule from the pick is kept.
                pick.ItemState = locationAssignment?.Rule ?? pick.LocationRule;
                pick.TransactionId = transactionId;
                pick.PickListId = pickListId;
                SerializedItemInstanceView serializedItemInstance = null;

                if (!string.IsNullOrEmpty(pick.SerialNumber))
                {
                    var now = DateTimeOffset.UtcNow;
                    // A serial number with no stored instance gets a new one.
                    serializedItemInstance = instances.SingleOrDefault(x => x.SerialNumber == pick.SerialNumber)
                        ?? new SerializedItemInstanceView { SerialNumber = pick.SerialNumber, ItemId = pick.ItemId, LotNumber = pick.LotNumber };
                    // Clearing the location takes the serialized piece out of stock at its
                    // location.
                    serializedItemInstance.StockLocationId = null;
                    // The due date is the loan time's maximum period counted from now; the
                    // auto-scrap date is then counted from that due date, not from now.
                    serializedItemInstance.DueDate = CalculateFromTimePeriod(item.LoanTime.MaxAllowedPeriod(item.HasLoanTime), now);
                    serializedItemInstance.AutoScrapDate = CalculateFromTimePeriod(item.LoanTime.AutoScrapPeriod(item.HasLoanTime), serializedItemInstance.DueDate);
                    serializedItemInstance.LastPick = now;
                    // A piece that was used before keeps its first-use time; only a first use
                    // records now.
                    serializedItemInstance.TimeFirstUse = serializedItemInstance.TimeFirstUse ?? now;
                    // The piece is reserved when ShouldLockSerializedItemInstanceForPick says so
                    // for this item; otherwise it stays available.
                    serializedItemInstance.InstanceStatus = serializedItemInstance.ShouldLockSerializedItemInstanceForPick(item)
                        ? SerializedInstanceStatus.Reserved
                        : SerializedInstanceStatus.Available;
                    pick.DueDate = serializedItemInstance.DueDate;
                    _dailyUseSerializedItemInstanceService.AddOrUpdate(serializedItemInstance);
                }
                else if (locationAssignment != null)
                {
                    // Example: a location holding 10 with a pick of 3 is set to 7, recorded as an
                    // item withdrawal for the pick's lot number.
                    var quantity = locationAssignment.Quantity - pick.Quantity;
                    _quantityService.UpdateQuantity(locationAssignment, quantity, ChangeReason.ItemWithdrawn, pick.LotNumber);
                    // The in-memory assignment keeps the new value, so the event built below and
                    // any later record start from it.
                    locationAssignment.Quantity = quantity;
                }

                // Cost allocations are worked out per record from the pick and the device before
                // it is stored.
                Add(pick, GetCostAllocations(pick, deviceId));
                // The request's item id is used, which every record split from it shares.
                UpdatePickListQuantity(pickList, entity.ItemId, pick.Quantity);

                var pickEvent = new PickEvent().FillEvent<PickEvent, Pick>(pick, EventType.Pick,
                    device, item, requiredItemCustomFields, sfiItemCustomFieldValueViews, locationAssignment, vendor, null, settings);
                pickEvent.TransactionId = transactionId;
                // The event reports the stock before this record. If that value was null from the
                // start, it stays null for every record.
                pickEvent.QuantityBeforeTransaction = quantityBefore;
                pickEvent.StockLocationRule = pick.ItemState.GetName();
                pickEvent.LotNumber = pick.LotNumber;
                pickEvent.PickListId = pickList?.Id;
                pickEvent.PickListName = pickList?.Name;
                pickEvent.PickListExternalId = pickList?.ExternalId;

                // The usage cost event may be null; the pick event's total price then stays null,
                // but currency and its position are still set.
                var usageCostEvent = pick.CreateUsageCostEvent(device, item, locationAssignment, serializedItemInstance, settings, vendor, vendorSse, requiredItemCustomFields, sfiItemCustomFieldValueViews);
                pickEvent.TotalPrice = usageCostEvent?.UsageCost;
                pickEvent.Currency = settings.Currency;
                pickEvent.CurrencyPosition = settings.CurrencyPosition;

                // Lets ServiceVendorHelper fill service-vendor fields from the item and the
                // service vendor, which may be null.
                ServiceVendorHelper.Update(pickEvent, item, vendorSse);

                // The event carries the cost allocations restored onto the pick by the private
                // Add.
                _eventService.Insert(pickEvent.FillCostAllocations(pick.CostAllocations));

                // The usage cost event is inserted after the pick event and carries that event's
                // Id in LinkedEventId.
                if (usageCostEvent != null)
                {
                    usageCostEvent.LinkedEventId = pickEvent.Id;
                    _usageCostEventService.Insert(usageCostEvent);
                }

                // Example: with 5 in stock and two records of 1, the events report 5 and then 4.
                quantityBefore -= pick.Quantity;
                picks.Add(pick);
            }

            return picks;
        }

        /// <summary>
        /// Finds the item's assignment at the requested location. A single match is used whatever
        /// its rule; with several, the first whose rule equals the pick's location rule is taken.
        /// </summary>
        ItemLocationAssignmentView GetLocationAssignment(string deviceId, Pick entity)
        {
            // The three true flags are passed as they stand; the location filter is applied here,
            // after the service returns.
            var locationAssignments = _dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId, new[] { entity.ItemId }, true, true, true).Where(view => view.LocationId == entity.StockLocationId).ToArray();
            var locationAssignment = locationAssignments.Length== 1
                ? locationAssignments[0]
                : locationAssignments.FirstOrDefault(x => x.Rule == entity.LocationRule);
            // No match throws before anything is written for this request, naming the item,
            // location and rule.
            if (locationAssignment == null)
            {
                throw new Exception(string.Format("ItemLocationAssignment not found for itemId:'{0}'/locationId:'{1}' (rule:'{2}')", entity.ItemId, entity.StockLocationId, entity.LocationRule));
            }
            return locationAssignment;
        }

        /// <summary>
        /// Books picks for an assembly through the pick list object given by the caller. The steps
        /// mirror Add, but there is no location assignment, so only serialized instances and
        /// records change.
        /// </summary>
        public IEnumerable<Pick> AddForAssembly(Pick entity, string deviceId, string transactionId, PickList pickList)
        {
            var item = _itemRepository.Get(entity.ItemId);
            var device = _deviceRepository.Get(deviceId);
            var settings = _settings.Get().Single();

            // Unlike Add, the user name and group are always overwritten from the current
            // principal.
            entity.UserName = Thread.CurrentPrincipal.GetUserName();
            entity.UserGroupName = Thread.CurrentPrincipal.GetRole();
            entity.DeviceId = deviceId;

            var picks = new List<Pick>();

            foreach (Pick pick in entity.SplitAndCloneBySerialNumbersIfAny(Copier))
            {
                pick.Id = Guid.NewGuid().ToString();
                pick.ReturnedQuantity = 0;
                // Every assembly record gets the Assemblies rule and is marked as not a single
                // pick.
                pick.ItemState = LocationAssignmentRule.Assemblies;
                pick.TransactionId = transactionId;
                pick.AsSinglePick = false;
                SerializedItemInstanceView serializedItemInstance = null;

                if (!string.IsNullOrEmpty(pick.SerialNumber))
                {
                    var now = DateTimeOffset.UtcNow;
                    // A new instance is built for each serial number without looking up a stored
                    // one, so its first use is always now and it starts with no location.
                    serializedItemInstance = new SerializedItemInstanceView
                    {
                        SerialNumber = pick.SerialNumber,
                        ItemId = entity.ItemId,
                        StockLocationId = null,
                        DueDate = CalculateFromTimePeriod(item.LoanTime.MaxAllowedPeriod(item.HasLoanTime), now),
                        LastPick = now,
                        TimeFirstUse = now,
                        InstanceStatus = SerializedInstanceStatus.Available,
                        LotNumber = pick.LotNumber
                    };
                    serializedItemInstance.AutoScrapDate = CalculateFromTimePeriod(item.LoanTime.AutoScrapPeriod(item.HasLoanTime), serializedItemInstance.DueDate);
                    // Starts as available and is changed to reserved only when the lock check asks
                    // for it.
                    if (serializedItemInstance.ShouldLockSerializedItemInstanceForPick(item))
                    {
                        serializedItemInstance.InstanceStatus = SerializedInstanceStatus.Reserved;
                    }
                    pick.DueDate = serializedItemInstance.DueDate;
                    _dailyUseSerializedItemInstanceService.AddOrUpdate(serializedItemInstance);
                }

                //DFAT_2109 - Insert Cost Allocations for Pick
                Add(pick, GetCostAllocations(pick, deviceId));

                UpdatePickListQuantity(pickList, entity.ItemId, pick.Quantity);

                #region Event

                // Vendor and custom-field data are read again on every pass of this loop.
                var vendor = !string.IsNullOrEmpty(item.VendorItem?.VendorId)
                    ? _vendorSettings.Get(item.VendorItem.VendorId)
                    : null;

                var legacyCustomFieldKeys = _itemCustomFieldValueService.GetLegacyCustomFields();

                var requiredItemCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFieldKeys);

                var sfiItemCustomFieldValueViews = item.GetSFIItemCustomFieldValues(legacyCustomFieldKeys);

                var pickEvent = new PickEvent().FillEvent<PickEvent, Pick>(pick, EventType.Pick,
                    device, item, requiredItemCustomFields, sfiItemCustomFieldValueViews, null, vendor, null, settings);
                pickEvent.TransactionId = transactionId;
                pickEvent.StockLocationRule = pick.ItemState.GetName();
                pickEvent.LotNumber = pick.LotNumber;
                pickEvent.PickListId = pickList?.Id;
                pickEvent.PickListName = pickList?.Name;
                pickEvent.PickListExternalId = pickList?.ExternalId;

                //DFAT_2121 - Create Usage Cost Event
                var vendorSse = string.IsNullOrEmpty(item.ServiceCalibration?.ServiceVendorId)
                    ? null
                    : vendor?.Id == item.ServiceCalibration.ServiceVendorId ? vendor : _vendorSettings.Get(item.ServiceCalibration.ServiceVendorId);

                // The location assignment is passed as null, since assembly picks are not taken
                // from a location.
                var usageCostEvent = pick.CreateUsageCostEvent(device, item, null, serializedItemInstance, settings, vendor, vendorSse, requiredItemCustomFields, sfiItemCustomFieldValueViews);

                //Added Usage Cost, Currency and Currency Position for SSE
                pickEvent.TotalPrice = usageCostEvent?.UsageCost;
                pickEvent.Currency = settings.Currency;
                pickEvent.CurrencyPosition = settings.CurrencyPosition;

                ServiceVendorHelper.Update(pickEvent, item, vendorSse);

                // No QuantityBeforeTransaction is set on assembly events.
                _eventService.Insert(pickEvent.FillCostAllocations(pick.CostAllocations));

                if (usageCostEvent != null)
                {
                    usageCostEvent.LinkedEventId = pickEvent.Id;
                    _usageCostEventService.Insert(usageCostEvent);
                }

                #endregion

                picks.Add(pick);
            }

            return picks;
        }

        /// <summary>
        /// Adds a picked quantity to the pick list's line for the item, then asks the pick list
        /// service to close the list if it is complete.
        /// </summary>
        private void UpdatePickListQuantity(PickList pickList, string itemId, int quantity)
        {
            // Lists with fixed quantities are not counted, and neither are picks without a list.
            if (pickList == null || pickList.FixedQuantities)
            {
                return;
            }

            // SingleOrDefault throws if the list holds the same item twice; a missing line means
            // nothing is counted.
            var relation = _pickListItemRelationService.Get()
                .SingleOrDefault(x => x.PickListId == pickList.Id && x.ItemId == itemId);

            if (relation == null)
            {
                return;
            }

            // A null picked quantity counts as 0. Example: null plus 2 gives 2, and a second pick
            // of 3 makes it 5.
            relation.PickedQuantity = (relation.PickedQuantity ?? 0) + quantity;
            _pickListItemRelationService.Update(relation, relation.Id);
            // Called after every counted pick, so a list can close partway through a multi-record
            // request.
            _pickListService.CloseIfCompleted(pickList.Id);
        }
    }
}
