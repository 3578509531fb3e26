/*
 * Records the return of daily-use items that were earlier picked to a device. The main Add
 * overload loads the referenced picks, then handles each pick as its own Return copy. For each
 * pick it writes a ReturnedQuantity row, adjusts the location quantity or the serialized instance,
 * and updates the pick. It then inserts a return event, inserts a linked usage cost event when one
 * is created, and can queue the item on the device's service list. The ServiceCalibration flow
 * skips the location assignment entirely and works only from the device assignment.
 */
using System.Collections.Generic;
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.DailyUse.Lookups;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Events.Contracts;
using System;
using System.Linq;
using System.Security.Principal;
using Eldatix.TorvaNia.Security;
using System.Threading;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ReturnService : StockEntityService<Eldatix.TorvaNia.Stock.DailyUse.ReturnedQuantity>, IReturnService
    {
        private readonly IPickRepository _pickRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IReturnEventService _eventService;
        private readonly IUsageCostEventService _usageCostEventService;
        private readonly IDailyUseItemLocationQuantityService _quantityService;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly IItemActionListService _itemActionListService;
        private readonly IItemActionService _itemActionService;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
        private readonly ISettingsViewRepository _settings;

        public ReturnService(IReturnedQuantityRepository repository,
            IPickRepository pickRepository,
            IDeviceRepository deviceRepository,
            IItemRepository itemRepository,
            IVendorSettingsRepository vendorSettingsRepository,
            IReturnEventService eventService,
            IUsageCostEventService usageCostEventService,
            IDailyUseItemLocationQuantityService quantityService,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IDailyUseItemDeviceAssignmentService dailyUseItemDeviceAssignmentService,
            IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService,
            IItemActionListService itemActionListService,
            IItemActionService itemActionService,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            ISettingsViewRepository settings,
            ObjectCopier copier)
            : base(repository, copier)
        {
            _pickRepository = pickRepository;
            _deviceRepository = deviceRepository;
            _itemRepository = itemRepository;
            _eventService = eventService;
            _usageCostEventService = usageCostEventService;
            _quantityService = quantityService;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _deviceAssignmentService = dailyUseItemDeviceAssignmentService;
            _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            _vendorSettingsRepository = vendorSettingsRepository;
            _itemActionListService = itemActionListService;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _itemActionService = itemActionService;
            _settings = settings;
        }

        /// <summary>
        /// Shortcut with no serialized instances, no transaction id and the default flow type. It
        /// uses the entity's own DeviceId, and the returned list is discarded.
        /// </summary>
        public void Add(Return entity)
        {
            Add(entity,
                null,
                entity.DeviceId,
                null,
                default(OperationFlowType)).ToArray();
        }

        public IEnumerable<Return> Add(Return entity, SerializedItemInstanceView[] serializedItemInstances, string deviceId, string transactionId = null)
        {
            return Add(entity, serializedItemInstances, deviceId, transactionId, default(OperationFlowType));
        }

        /// <summary>
        /// Produces one Return per entry in entity.Source.Picks, in that order. All the picks must
        /// belong to a single item.
        /// </summary>
        public IEnumerable<Return> Add(Return entity, SerializedItemInstanceView[] serializedItemInstances, string deviceId, string transactionId, OperationFlowType flowType)
        {
            // Picks are loaded with their CostAllocations because the cost allocation path and the
            // usage cost calculation below both read them.
            var pickIds = entity.Source.Picks.Select(x => x.PickId).ToArray();
            var picks = _pickRepository.Get()
                .Where(p => pickIds.Contains(p.Id))
                .Include(x => x.CostAllocations)
                .ToDictionary(x => x.Id);

            // Single throws when Source.Picks is empty or when the picks span more than one item,
            // so a return never mixes items.
            entity.ItemId = picks
                .Select(x => x.Value.ItemId)
                .Distinct()
                .Single();

            // In the ServiceCalibration flow there is no location assignment, so every later use
            // of itemLocationAssignment must handle null.
            var itemLocationAssignment = flowType != OperationFlowType.ServiceCalibration ? GetItemLocationAssignment(deviceId, entity) : null;

            // In the calibration flow a missing device assignment is replaced by a view built from
            // the device and item. Every other flow requires exactly one assignment for the item
            // and throws otherwise.
            var deviceAssignmentView = flowType == OperationFlowType.ServiceCalibration ? _deviceAssignmentService.GetEntitiesIncludedViews(deviceId).SingleOrDefault(v => v.ItemId == entity.ItemId) ??
                                        CustomFieldsHelper.CreateDeviceAssignmentView(entity.ItemId, deviceId, _deviceRepository, _itemRepository) :
                                        _deviceAssignmentService.GetEntitiesIncludedViews(deviceId).Single(v => v.ItemId == entity.ItemId);

            // The settings repository must hold exactly one row, or Single throws.
            var settings = _settings.Get().Single();

            var results = new List<Return>();
            var serialIndex = 0;

            // Each pick gets its own copy of the entity and carries its own used quantity.
            // Indexing picks[x.PickId] throws KeyNotFoundException for a pick id that was not
            // loaded.
            var tuples = entity.Source.Picks
                .Select(x => (@return: Copy(entity), pick: picks[x.PickId], usedQuantity: x.Quantity))
                .ToArray();

            for (int i = 0; i < tuples.Length; i++)
            {
                var (@return, pick, usedQuantity) = tuples[i];

                // Outside calibration, a serialized item needs a supplied instance whose serial
                // number matches each pick. A null array or any unmatched pick aborts the whole
                // call.
                if (deviceAssignmentView.Item.IsSerialized && flowType != OperationFlowType.ServiceCalibration)
                {
                    if (serializedItemInstances == null || !serializedItemInstances.Any(x => x.ItemId == deviceAssignmentView.ItemId && x.SerialNumber == pick.SerialNumber))
                    {
                        throw new Exception($"Missing serialize item instance for item '{deviceAssignmentView.ItemId}'");
                    }
                }

                @return.Id = Guid.NewGuid().ToString();

                @return.UserName = global::System.Threading.Thread.CurrentPrincipal.GetUserName();
                @return.UserGroupName = global::System.Threading.Thread.CurrentPrincipal.GetRole();
                // The caller's CreatedOn is kept when set, otherwise the current UTC time is used.
                // This value also drives the PickedSeconds calculation.
                @return.CreatedOn = entity.CreatedOn != null ? entity.CreatedOn.Value : DateTimeOffset.UtcNow;
                @return.DeviceId = deviceId;
                // The path is built from a group containing only this pick, so it reflects just
                // this pick's cost allocations.
                @return.CostAllocationPath = pick.CostAllocations != null
                    ? new[] { pick }.GroupBy(x => x.CostAllocations.GetKey()).CreateCostAllocationsPaths()?.FirstOrDefault()
                    : null;
                @return.SerialNumber = pick.SerialNumber;
                @return.LotNumber = pick.LotNumber;
                @return.Quantity = usedQuantity;
                @return.UpdateCostAllocations();

                // The flag starts from an explicit "ForService" return and may be raised later by
                // the serialized-instance update.
                var typIsServiceCalibration = @return.TypeOfReturn == "ForService";

                // Stores a ReturnedQuantity that ties the returned amount to the pick and device.
                Add(new Eldatix.TorvaNia.Stock.DailyUse.ReturnedQuantity()
                {
                    DeviceId = deviceId,
                    Quantity = @return.Quantity,
                    PickId = pick.Id
                });

                var itemLocationQuantity = itemLocationAssignment?.Quantity;
                // This gives the quantity before this pick's return. For serialized items,
                // serialIndex adds one per earlier pick, so a location holding 5 reports 5, 6 and
                // 7 for three picks. The result is null in the calibration flow.
                int? quantityBeforeTransaction = itemLocationQuantity + (deviceAssignmentView.Item.IsSerialized ? serialIndex++ : 0);

                // Only non-serialized returns with a positive quantity change the location
                // quantity. Serialized items are tracked through their instance instead.
                if (flowType != OperationFlowType.ServiceCalibration && @return.Quantity > 0 && string.IsNullOrEmpty(@return.SerialNumber))
                {
                    // The new total is the current in-memory quantity plus this return. For
                    // example, 5 + 2 gives 7, booked against the pick's lot.
                    int quantity = itemLocationAssignment.Quantity + @return.Quantity;
                    _quantityService.UpdateQuantity(itemLocationAssignment, quantity, ChangeReason.Return,
                        pick.LotNumber);
                }

                // SingleOrDefault throws if two supplied instances share this item and serial
                // number.
                var serializedItemInstance = serializedItemInstances?.SingleOrDefault(instance =>
                    instance != null
                    && instance.ItemId == @return.ItemId
                    && instance.SerialNumber == @return.SerialNumber);

                // A supplied instance takes precedence and contributes its ToolLifeConsumed.
                // Otherwise a serial number alone triggers loading the stored instance. Either
                // path can flag the item for service.
                if (serializedItemInstance != null)
                {
                    typIsServiceCalibration |= UpdateSerializedInstance(@return, serializedItemInstance, pick, deviceAssignmentView, flowType);
                }
                else
                {
                    if (!string.IsNullOrEmpty(@return.SerialNumber))
                        typIsServiceCalibration |= UpdateSerializedInstance(@return, pick, deviceAssignmentView, flowType);
                }

                // A vendor is looked up only when the item's vendor item has a VendorId.
                var vendor = deviceAssignmentView.Item.VendorItem?.VendorId != null
                    ? _vendorSettingsRepository.Get(deviceAssignmentView.Item.VendorItem.VendorId)
                    : null;

                var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
                var sfiItemCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFields);
                var sfiItemCustomFieldValues = deviceAssignmentView.Item.GetSFIItemCustomFieldValues(legacyCustomFields);

                // Builds the return event as a Consumption event from the return, both
                // assignments, vendor, settings and SFI custom fields, then fills it with the
                // return's cost allocations.
                var ev = DailyUseOperationExtensions.FillCostAllocations(
                    DailyUseOperationExtensions.FillEvent(new ReturnEvent(),
                    @return,
                    EventType.Consumption,
                    deviceAssignmentView,
                    itemLocationAssignment,
                    null,
                    vendor,
                    settings,
                    sfiItemCustomFields,
                    sfiItemCustomFieldValues),
                    @return.CostAllocations);

                ev.LotNumber = @return.LotNumber;
                ev.TypeOfReturn = @return.TypeOfReturn;
                ev.QuantityBeforeTransaction = quantityBeforeTransaction;
                // AssignmentRule stays null when there is no location assignment, as in the
                // calibration flow.
                ev.AssignmentRule = itemLocationAssignment == null ? null : itemLocationAssignment.Rule.ToString();
                ev.TransactionId = transactionId;

                // A service vendor is resolved only for items with service calibration. It gates
                // the service-list step below.
                var serviceVendor = deviceAssignmentView.Item.HasServiceCalibration
                    ? _vendorSettingsRepository.Get(deviceAssignmentView.Item.ServiceCalibration?.ServiceVendorId)
                    : null;

                // This call may change the pick and may return a usage cost event. The pick is
                // therefore saved right afterwards.
                var usageCostEvent = @return.UpdatePickAndCreateUsageCostEventIfRequired(
                    pick, 
                    itemLocationAssignment, 
                    deviceAssignmentView, 
                    serializedItemInstance, 
                    settings, 
                    serviceVendor, 
                    serviceVendor, 
                    sfiItemCustomFields, 
                    legacyCustomFields,
                    false);

                _pickRepository.Update(pick, pick.Id);

                // The event's total price is 0 when no usage cost event was produced.
                ev.TotalPrice = usageCostEvent?.UsageCost ?? 0;
                ev.Currency = settings.Currency;
                ev.CurrencyPosition = settings.CurrencyPosition;

                ServiceVendorHelper.Update(ev, deviceAssignmentView.Item, serviceVendor);

                _eventService.Insert(ev);

                // The usage cost event is stored only when one exists, and it points back to the
                // return event through LinkedEventId.
                if (usageCostEvent != null)
                {
                    usageCostEvent.LinkedEventId = ev.Id;
                    _usageCostEventService.Insert(usageCostEvent);
                }

                // Queuing for service needs all three conditions: the flag, service calibration on
                // the item, and an internal service vendor.
                if (typIsServiceCalibration
                    && deviceAssignmentView.Item.HasServiceCalibration
                    && serviceVendor?.IsInternal == true)
                {
                    AddToServiceList(@return, deviceAssignmentView);
                }

                results.Add(@return);

                // This mirrors the persisted quantity update in the local view. Without it, a
                // later pick in the same call would compute its total from the stale quantity. For
                // example, two picks of 2 on a location of 5 end at 9, not 7.
                if (flowType != OperationFlowType.ServiceCalibration && @return.Quantity > 0 && string.IsNullOrEmpty(@return.SerialNumber))
                {
                    itemLocationAssignment.Quantity += @return.Quantity;
                }
            }

            return results;
        }

        /// <summary>
        /// Picks the location assignment for the return's item and stock location. A single match
        /// is used as is. Several matches are narrowed by LocationRule, taking the first with that
        /// rule. No match, or several with no rule, throws.
        /// </summary>
        private ItemLocationAssignmentView GetItemLocationAssignment(string deviceId, Return @return)
        {
            var assignments = _dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId, null, true, true, true)
                .Where(view => view.LocationId == @return.StockLocationId && view.ItemId == @return.ItemId)
                .ToArray();

            var assignment = assignments.Length == 1 ? assignments[0]
                           : @return.LocationRule.HasValue ? assignments.FirstOrDefault(x => x.Rule == @return.LocationRule)
                           : null;

            if (assignment == null)
            {
                throw new Exception(
                    $"ItemLocationAssignment not found for item:'{@return.ItemId}'/location:'{@return.StockLocationId}' (rule '{@return.LocationRule}')");
            }

            return assignment;
        }

        /// <summary>
        /// Copies the entity's properties into a fresh Return with the inherited Copier, so each
        /// pick's return can be changed separately.
        /// </summary>
        private Return Copy(Return @return)
        {
            var copy = new Return();
            Copier.CopyProperties(@return, copy);
            return copy;
        }

        /// <summary>
        /// Gets or creates the device's service list and the action item for this serial number. It
        /// then raises TotalQuantity by the returned quantity, or by 1 for a serialized return.
        /// </summary>
        private void AddToServiceList(Return @return, ItemDeviceAssignmentView deviceAssignment)
        {
            var list = _itemActionListService.GetOrAddServiceList(deviceAssignment.DeviceId, deviceAssignment.Item);
            var item = _itemActionService.GetOrAddActionListItem(list, deviceAssignment.Item, @return.SerialNumber);

            item.TotalQuantity += string.IsNullOrEmpty(@return.SerialNumber) ? @return.Quantity : 1;

            _itemActionService.UpdateQuantities(item);
        }

        /// <summary>
        /// Used when the caller supplied an instance: the stored instance is updated, but its
        /// ToolLifeConsumed comes from the caller's view.
        /// </summary>
        private bool UpdateSerializedInstance(Return @return,
                                              SerializedItemInstanceView instance,
                                              Pick pick,
                                              ItemDeviceAssignmentView deviceAssignment,
                                              OperationFlowType flowType)
        {
            // Single throws unless exactly one stored instance on the device has this serial
            // number.
            var instanceFromDb = _dailyUseSerializedItemInstanceService
                .GetEntitiesViews(deviceAssignment.DeviceId, new[] { instance.ItemId }, new string[] { null })
                .Single(x => x.SerialNumber == instance.SerialNumber);

            return UpdateSerializedInstance(@return, instanceFromDb, instance.ToolLifeConsumed, pick, deviceAssignment, flowType);
        }

        /// <summary>
        /// For a serialized return with no supplied instance: the stored instance is loaded by the
        /// return's serial number and keeps its own ToolLifeConsumed.
        /// </summary>
        private bool UpdateSerializedInstance(Return @return,
                                              Pick pick,
                                              ItemDeviceAssignmentView deviceAssignment,
                                              OperationFlowType flowType)
        {
            // Single throws unless exactly one stored instance on the device matches the return's
            // serial number.
            var instanceFromDb = _dailyUseSerializedItemInstanceService
                .GetEntitiesViews(deviceAssignment.DeviceId, new[] { @return.ItemId }, new string[] { null })
                .Single(x => x.SerialNumber == @return.SerialNumber);

            return UpdateSerializedInstance(@return, instanceFromDb, instanceFromDb.ToolLifeConsumed, pick, deviceAssignment, flowType);
        }

        /// <summary>
        /// Applies a return to a serialized instance and saves it. It returns true only outside
        /// calibration when the instance ends up on the service list.
        /// </summary>
        private bool UpdateSerializedInstance(Return @return,
                                              SerializedItemInstanceView instance,
                                              int? toolLifeConsumed,
                                              Pick pick,
                                              ItemDeviceAssignmentView deviceAssignment,
                                              OperationFlowType flowType)
        {
            // In calibration the instance goes back on shelf and keeps its stock location.
            // Otherwise it moves to the return's location and takes a status from TypeOfReturn.
            if (flowType == OperationFlowType.ServiceCalibration)
            {
                instance.InstanceStatus = SerializedInstanceStatus.OnShelf;
            }
            else
            {
                instance.StockLocationId = @return.StockLocationId;
                instance.InstanceStatus = GetSerializedInstanceStatus(@return, instance);
            }

            instance.DueDate = instance.AutoScrapDate = null;

            // A null use count becomes 1. Otherwise the count is incremented by one.
            instance.NumberOfTimesUsed = instance.NumberOfTimesUsed.HasValue ? instance.NumberOfTimesUsed += 1 : 1;

            // Both CreatedOn values are nullable, so the difference is null when either is
            // missing. In that case 0 seconds are added.
            var toolUsedTime = @return.CreatedOn - pick.CreatedOn;

            // Accumulates the time the tool was out. For example, a pick at 10:00 returned at
            // 10:30 adds 1800 seconds.
            instance.PickedSeconds =
                instance.PickedSeconds.GetValueOrDefault() + (long)(toolUsedTime?.TotalSeconds ?? 0);

            instance.ToolLifeConsumed = toolLifeConsumed;

            // The instance is forced onto the service list when the item's lock rule says so or
            // when its status is already ServiceList.
            bool isPaused = instance.ShouldLockSerializedItemInstanceForReturn(deviceAssignment.Item)
                            || instance.InstanceStatus == SerializedInstanceStatus.ServiceList;

            instance.InstanceStatus = isPaused ? SerializedInstanceStatus.ServiceList : instance.InstanceStatus;

            _dailyUseSerializedItemInstanceService.AddOrUpdate(instance);

            return flowType != OperationFlowType.ServiceCalibration && instance.InstanceStatus == SerializedInstanceStatus.ServiceList;
        }

        /// <summary>
        /// Maps TypeOfReturn to an instance status. "NotUsed" keeps the current status, falling
        /// back to the enum default when none is set. Unrecognised values mean OnShelf.
        /// </summary>
        private SerializedInstanceStatus GetSerializedInstanceStatus(Return @return, SerializedItemInstanceView instance)
        {
            switch (@return.TypeOfReturn)
            {
                case "NotUsed": return instance.InstanceStatus.GetValueOrDefault();
                case "ForService": return SerializedInstanceStatus.ServiceList;
                case "Used": return SerializedInstanceStatus.OnShelf;
                case "Scrap": return SerializedInstanceStatus.Destroyed;
                case "Recycle": return SerializedInstanceStatus.Recycled;
                default: return SerializedInstanceStatus.OnShelf;
            }
        }
    }
}
