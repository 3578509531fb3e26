using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Security;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Provides services for performing daily use withdraw operations
    /// </summary>
    public partial class WithdrawService : IWithdrawService
    {
        /// <summary>
        /// Service for daily use item location quantity operations
        /// </summary>
        private readonly IDailyUseItemLocationQuantityService _quantityService;

        /// <summary>
        /// Service for daily use item location assignment operations
        /// </summary>
        private readonly IDailyUseItemLocationAssignmentService _assignmentService;

        /// <summary>
        /// Service for daily use item device assignment operations
        /// </summary>
        private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;

        /// <summary>
        /// Service for daily use item serial number operations
        /// </summary>
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;

        /// <summary>
        /// Provides withdraw event management services.
        /// </summary>
        private readonly IWithdrawEventService _eventService;

        /// <summary>
        /// Provides pick for transfer event management services.
        /// </summary>
        private readonly IPickForTransferEventService _pickForTransferEventService;
        
        /// <summary>
        /// Provides pick for service event management services.
        /// </summary>
        private readonly IPickForServiceEventService _pickForServiceEventService;

        /// <summary>
        /// Object copy service.
        /// </summary>
        private readonly ObjectCopier _copier;

        /// <summary>
        /// Service for daily use item action list operations
        /// </summary>
        private readonly IItemActionListService _itemActionListService;

        /// <summary>
        /// Service for daily use item action operations
        /// </summary>
        private readonly IItemActionService _itemActionService;

        /// <summary>
        /// Provides item notification services for the stock system.
        /// </summary>
        private readonly IItemNotificationService _notificationService;

        /// <summary>
        /// Repository for settings operations
        /// </summary>
        private readonly ISettingsViewRepository _settings;

        /// <summary>
        /// Repository for vendor settings operations
        /// </summary>
        private readonly IVendorSettingsRepository _vendorSettingsRepository;

        /// <summary>
        /// Repository for item operations
        /// </summary>
        private readonly IItemRepository _itemRepository;

        /// <summary>
        /// Service for daily use item custom field value operations
        /// </summary>
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;

        /// <summary>
        /// Object constructor.
        /// </summary>
        /// <param name="quantityService">Daily use item location quantity service.</param>
        /// <param name="assignmentService">Daily use item location assignment service.</param>
        /// <param name="eventService">Withdraw event service</param>
        /// <param name="pickForTransferEventService">Pick for transfer event service</param>
        /// <param name="pickForServiceEventService">Pick for service event service</param>
        /// <param name="deviceAssignmentService">Daily use item device assignment service.</param>
        /// <param name="dailyUseSerializedItemInstanceService">Daily use serialized item service.</param>
        /// <param name="itemActionListService">Daily use item action list service.</param>
        /// <param name="itemActionService">Daily use item location action service.</param>
        /// <param name="itemNotificationService">Item notification service.</param>
        /// <param name="vendorSettingsRepository">Vendor settings repository.</param>
        /// <param name="itemsRepository">Item repository</param>
        /// <param name="settings">Settings repository</param>
        /// <param name="itemCustomFieldValueService">Item custom field value service.</param>
        /// <param name="copier">Object copier.</param>
        public WithdrawService(
            IDailyUseItemLocationQuantityService quantityService,
            IDailyUseItemLocationAssignmentService assignmentService,
            IWithdrawEventService eventService,
            IPickForTransferEventService pickForTransferEventService,
            IPickForServiceEventService pickForServiceEventService,
            IDailyUseItemDeviceAssignmentService deviceAssignmentService,
            IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService,
            IItemActionListService itemActionListService,
            IItemActionService itemActionService,
            IItemNotificationService itemNotificationService,
            IVendorSettingsRepository vendorSettingsRepository,
            IItemRepository itemsRepository,
            ISettingsViewRepository settings,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            ObjectCopier copier)
        {
            _quantityService = quantityService;
            _assignmentService = assignmentService;
            _deviceAssignmentService = deviceAssignmentService;
            _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            _eventService = eventService;
            _pickForTransferEventService = pickForTransferEventService;
            _pickForServiceEventService = pickForServiceEventService;
            _itemActionListService = itemActionListService;
            _itemActionService = itemActionService;
            _notificationService = itemNotificationService;
            _vendorSettingsRepository = vendorSettingsRepository;
            _itemRepository = itemsRepository;
            _settings = settings;
            _copier = copier;
            _itemCustomFieldValueService = itemCustomFieldValueService;
        }

        /// <summary>
        /// Gets withdraw location assignment for dailyUseEntity.
        /// </summary>
        /// <param name="dailyUseEntity">Daily use operation entity</param>
        private ItemLocationAssignmentView GetLocationAssignment(DailyUseOperationEntity dailyUseEntity)
        {
            // When the entity is a Pick, its own LocationRule is read first; if that is null, or
            // the entity is not a Pick, the base LocationRule is used.
            var locationRule = (dailyUseEntity as Pick)?.LocationRule ?? dailyUseEntity.LocationRule;
            var assignments = _assignmentService.GetEntitiesIncludedViews(dailyUseEntity.DeviceId)
                .Where(view => view.LocationId == dailyUseEntity.StockLocationId && view.ItemId == dailyUseEntity.ItemId)
                .ToArray();

            //Looking for assignment with specified rule or first if only one exists
            var assignment = assignments.Length == 1
                ? assignments[0]
                : locationRule.HasValue
                    ? assignments.FirstOrDefault(x => x.Rule == locationRule)
                    : null;

            // Throws when no assignment matches the item and location. It also throws when several
            // match and either no rule is given or none carries the rule. A single match is used
            // even if its rule differs.
            if (assignment == null)
            {
                throw new Exception($"ItemLocationAssignment not found for 'itemId:{dailyUseEntity.ItemId}'/locationId:'{dailyUseEntity.StockLocationId}' (rule:'{locationRule}')");
            }

            return assignment;
        }

        /// <summary>
        /// Books a withdrawal out of its location and reports it by a withdraw event.
        /// </summary>
        /// <param name="item">Withdrawal; with serial numbers, one record per serial number.</param>
        /// <param name="transactionId">Transaction the events are recorded under.</param>
        public void AddWithdraw(Withdraw item, string transactionId)
        {
            var legacyFieldCodes = _itemCustomFieldValueService.GetLegacyCustomFields();
            var legacyCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyFieldCodes);
            var settings = _settings.Get().Single();

            TakeFromLocation(item, ChangeReason.ManualWithdrawal, (operation, deviceAssignment, assignment) =>
            {
                var vendor = GetItemVendor(deviceAssignment.Item);
                var withdrawEvent = new WithdrawEvent().FillEvent(operation, EventType.Withdraw, deviceAssignment, assignment,
                    vendor, vendor, settings, legacyCustomFields, deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyFieldCodes));
                withdrawEvent.TransactionId = transactionId;
                return withdrawEvent;
            }, _eventService.Insert);
        }

        /// <summary>
        /// Books a pick for transfer out of its location and reports it by a pick for transfer event.
        /// </summary>
        private void AddPickForTransfer(PickForTransfer entity, ItemActionView view, IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyFieldCodes)
        {
            var settings = _settings.Get().Single();

            TakeFromLocation(entity, ChangeReason.ItemWithdrawn, (operation, deviceAssignment, assignment) =>
            {
                var vendor = GetItemVendor(deviceAssignment.Item);
                var transferEvent = new PickForTransferEvent().FillEventFromItemActionEntity(operation, EventType.PickForTransfer,
                    deviceAssignment, assignment, GetListVendor(operation) ?? vendor, vendor, settings, customFields,
                    deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyFieldCodes));
                // A line total is prorated by quantity: 100 over 4 units, 1 picked, gives 25.
                transferEvent.Price = view.TotalPrice / view.TotalQuantity * operation.Quantity;
                return transferEvent;
            }, _pickForTransferEventService.Insert);
        }

        /// <summary>
        /// Books a pick for service out of its location and reports it by a pick for service event.
        /// </summary>
        private void AddPickForService(PickForService entity, ItemActionView view, IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyFieldCodes)
        {
            var settings = _settings.Get().Single();

            TakeFromLocation(entity, ChangeReason.ItemService, (operation, deviceAssignment, assignment) =>
            {
                var vendor = GetItemVendor(deviceAssignment.Item);
                var serviceEvent = new PickForServiceEvent().FillEventFromItemActionEntity(operation, EventType.PickForService,
                    deviceAssignment, assignment, GetListVendor(operation) ?? vendor, vendor, settings, customFields,
                    deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyFieldCodes));
                serviceEvent.Price = view.TotalPrice / view.TotalQuantity * operation.Quantity;
                serviceEvent.LineReference = view.LineReference;
                ServiceVendorHelper.Update(serviceEvent, deviceAssignment.Item, GetListVendor(operation), _vendorSettingsRepository);
                return serviceEvent;
            }, _pickForServiceEventService.Insert);
        }

        /// <summary>
        /// Takes the entity out of its location, one record per serial number: a serialized piece
        /// leaves the location through its instance, any other record lowers the location quantity.
        /// Each record is reported by the event the factory builds, with the stock before it.
        /// </summary>
        private void TakeFromLocation<TEntity, TEvent>(TEntity entity, ChangeReason reason,
            Func<TEntity, ItemDeviceAssignmentView, ItemLocationAssignmentView, TEvent> createEvent, Action<TEvent> insert)
            where TEntity : DailyUseOperationEntity, new()
            where TEvent : DailyUseEvent
        {
            var assignment = GetLocationAssignment(entity);
            // Single throws unless the item is assigned to the device exactly once.
            var deviceAssignment = _deviceAssignmentService.GetEntitiesIncludedViews(entity.DeviceId).Single(v => v.ItemId == entity.ItemId);

            entity.UserName = entity.UserName ?? Thread.CurrentPrincipal.GetUserName();
            entity.UserGroupName = entity.UserGroupName ?? Thread.CurrentPrincipal.GetRole();

            var instances = string.IsNullOrEmpty(entity.SerialNumber)
                ? new SerializedItemInstanceView[0]
                : _dailyUseSerializedItemInstanceService.GetEntitiesViews(entity.DeviceId, new[] { entity.ItemId }, new[] { entity.StockLocationId }).ToArray();
            // Serialized pieces are counted by their instances at the location.
            var serialsAtLocation = instances.Length;

            foreach (var operation in entity.SplitAndCloneBySerialNumbersIfAny(_copier))
            {
                operation.Id = Guid.NewGuid().ToString();
                int quantityBeforeTransaction;

                if (string.IsNullOrEmpty(operation.SerialNumber))
                {
                    quantityBeforeTransaction = assignment.Quantity;
                    var quantity = assignment.Quantity - operation.Quantity;
                    _quantityService.UpdateQuantity(assignment, quantity, reason);
                    assignment.Quantity = quantity;
                }
                else
                {
                    quantityBeforeTransaction = serialsAtLocation--;
                    // Single throws when the serial number is not at this location.
                    var instance = instances.Single(x => x.SerialNumber == operation.SerialNumber);
                    instance.StockLocationId = null;
                    _dailyUseSerializedItemInstanceService.AddOrUpdate(instance);
                }

                var deviceEvent = createEvent(operation, deviceAssignment, assignment);
                deviceEvent.QuantityBeforeTransaction = quantityBeforeTransaction;
                deviceEvent.LotNumber = assignment.LotNumber;
                insert(deviceEvent);
            }
        }

        private VendorSettings GetItemVendor(Item item)
        {
            return item.VendorItem?.VendorId != null ? _vendorSettingsRepository.Get(item.VendorItem.VendorId) : null;
        }

        private VendorSettings GetListVendor(ItemActionOperation operation)
        {
            return operation.VendorId != null ? _vendorSettingsRepository.Get(operation.VendorId) : null;
        }

        /// <summary>
        /// Updates entity necessary item properties
        /// </summary>
        /// <param name="view">Item view property need to be updated from</param>
        private void UpdatePickForTransferRequestedQuantity(ItemActionView view)
        {
            if (view.IsSerialized)
            {
                return;
            }

            var views = _itemActionService.GetViews(view.ItemActionListId, view.ItemId).ToArray();

            // First throws unless the list has a line without a rule whose TotalQuantity is above
            // zero.
            var itemView = views.First(x => !x.Rule.HasValue && x.TotalQuantity > 0);

            var quantity = itemView.TotalQuantity;

            var availableQuantity = views.Sum(x => x.AvailableQuantity);

            // The requested quantity is only ever raised, never lowered. For example, with a total
            // of 5 and available quantities of 3 and 4, the line is updated to 7.
            if (quantity < availableQuantity)
            {
                _itemActionService.UpdateItem(itemView.Id, views.Sum(x => x.AvailableQuantity), itemView.AvailableQuantity,
                    itemView.NotReceivedQuantity, itemView.Rule, itemView.SerialNumber, itemView.DeviceId);
            }
        }

        /// <summary>
        /// Creates multiple pick for transfers.
        /// </summary>
        /// <param name="pairs">Action pick for transfer pairs that required to be processed.</param>
        /// <returns>Processed item action.</returns>
        public IEnumerable<ItemActionView> AddManyPickForTransfer(IEnumerable<ActionPickForTransferPair> pairs)
        {
            // Legacy custom fields are loaded once for the whole batch, not once per pick.
            var legacyFieldCodes = _itemCustomFieldValueService.GetLegacyCustomFields();
            var legacyCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyFieldCodes);

            // Grouping by item keeps all pairs of one item together, so each item's picks are
            // recorded consecutively.
            foreach (var pairsByItemId in pairs.GroupBy(x => x.ItemAction.ItemId))
            {
                foreach (var pair in pairsByItemId)
                {
                    foreach (var entity in pair.Entities)
                    {
                        AddPickForTransfer(entity, pair.ItemAction, legacyCustomFields, legacyFieldCodes);
                    }

                    // Runs once per pair, after every pick of that pair has been added.
                    UpdatePickForTransferRequestedQuantity(pair.ItemAction);
                }
            }

            // Enumerates pairs a second time, so any deferred query behind it runs again. It
            // returns the same ItemAction views that were passed in.
            return pairs.Select(x => x.ItemAction);
        }

        /// <summary>
        /// Creates multiple pick for services.
        /// </summary>
        /// <param name="pairs">Action pick for service pairs that required to be processed.</param>
        /// <param name="deviceId">DeviceId of the entity</param>
        /// <returns>Processed item action.</returns>
        public IEnumerable<ItemActionView> AddManyPickForService(IEnumerable<ActionPickForServicePair> pairs, string deviceId)
        {
            // Single throws unless exactly one settings row exists. This happens before any pick
            // is recorded.
            SettingsView settings = _settings.Get().Single();

            var legacyFieldCodes = _itemCustomFieldValueService.GetLegacyCustomFields();
            var legacyCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyFieldCodes);

            // One email is sent per item, after all of that item's pairs are recorded. It reports
            // the summed quantity of all their picks: pairs holding picks of 2 and 3 and of 1
            // report 6.
            foreach (var pairsByItemId in pairs.GroupBy(x => x.ItemAction.ItemId))
            {
                foreach (var pair in pairsByItemId)
                {
                    foreach (var entity in pair.Entities)
                    {
                        AddPickForService(entity, pair.ItemAction, legacyCustomFields, legacyFieldCodes);
                    }

                    // Quantities are updated per pair, after that pair's picks have been added.
                    _itemActionService.UpdateQuantities(pair.ItemAction);
                }

                //Email notification
                _notificationService.SendEmailItemNotification(pairsByItemId.Key, deviceId, pairsByItemId.Sum(x => x.Entities.Sum(e => e.Quantity)), null, "Pick For Service", Thread.CurrentPrincipal.GetUserName(), settings.CompanyName);
            }

            return pairs.Select(x => x.ItemAction);
        }

        /// <summary>
        /// Transforms items warehouses settings into pairs.
        /// </summary>
        /// <typeparam name="TPair">Type of output pairs</typeparam>
        /// <typeparam name="T">Type of the item action operations held by the pairs.</typeparam>
        /// <param name="views">Parameters used for the transformation of the entities.</param>
        /// <param name="deviceId">Device id of the entity.</param>
        /// <param name="pairFactory">Function which construct output pair from the withdraw item and list of affected pick views.</param>
        /// <param name="existingSerialNumber">if true the item action with the picked serial number is used,
        /// otherwise any serialized item action not yet used in the output pairs is taken.</param>
        /// <returns>Output pairs.</returns>
        public IEnumerable<TPair> Transform<TPair, T>(
            ItemLocationForItemActionView[] views,
            string deviceId,
            Func<ItemActionView, IReadOnlyCollection<T>, TPair> pairFactory,
            bool existingSerialNumber)
            where TPair : ItemActionOperationEntityPair<T>
            where T : ItemActionOperation, new()
        {
            // ItemActionListId is copied only when the list is an order. The list's other fields
            // become null when no list is found.
            Func<ItemActionListView, ItemActionView, ItemLocationForItemActionView, int, ICollection<string>, T> itemActionOperationFactory = (list, itemActionView, view, quantity, serialNumbers) =>
            {
                var entity = new T
                {
                    ItemActionListId = list?.IsOrder() == true ? list?.ItemActionListId : null,
                    Reference = list?.Reference,
                    Type = list?.GetBusinessType(),
                    ItemActionType = list?.Type,
                    OrderCode = itemActionView.OrderCode,
                    UserName = Thread.CurrentPrincipal.GetUserName(),
                    ItemId = itemActionView.ItemId,
                    DeviceId = deviceId,
                    StockLocationId = view.LocationId,
                    LocationRule = view.LocationRule,
                    Quantity = quantity,
                    SerialNumbers = serialNumbers,
                    VendorId = list?.VendorId
                };

                return entity;
            };

            var pairs = new List<TPair>();

            // Serialized and non-serialized lines of the same item on the same list fall into
            // separate groups.
            foreach (var grp in views.GroupBy(x => new { x.ItemId, x.IsSerialized, x.ItemActionListId }))
            {
                var list = _itemActionListService.GetView(grp.Key.ItemActionListId);

                if (grp.Key.IsSerialized == false)
                {
                    // Only lines not bound to a device, or bound to this device, are considered.
                    var itemActionViews = _itemActionService.GetViews(grp.Key.ItemActionListId, grp.Key.ItemId).Where(x => x.DeviceId == null || x.DeviceId == deviceId).ToArray();
                    // Single throws unless exactly one of those lines has no rule.
                    var itemActionView = itemActionViews.Single(x => !x.Rule.HasValue);

                    // The available quantity on the rule-less line is the sum over all the item's
                    // lines, with null counted as 0, plus everything picked in this group. Lines
                    // with 2, null and 3 and picks of 1 and 4 give 10. This is set on the view
                    // handed to the pair.
                    itemActionView.AvailableQuantity = itemActionViews.Select(x => x.AvailableQuantity.GetValueOrDefault()).Sum() + grp.Sum(x => x.Quantity);

                    // A non-serialized group yields exactly one pair, with one operation per
                    // location and no serial numbers.
                    pairs.Add(pairFactory(itemActionView, grp.Select(x => itemActionOperationFactory(list, itemActionView, x, x.Quantity, null)).ToArray()));
                }
                else
                {
                    foreach (var view in grp)
                    {
                        foreach (string serialNumber in view.SerialNumbers)
                        {
                            // Without existingSerialNumber, the first line is taken that has a
                            // serial number, a NotReceivedQuantity other than 1, a matching or
                            // empty device, and is not yet used by an earlier pair. This lookup
                            // can return null. With existingSerialNumber, Single requires exactly
                            // one line carrying the picked serial number and throws otherwise. In
                            // both cases the lines are fetched again for every serial number.
                            var actionItemView = !existingSerialNumber
                                ? _itemActionService.GetViews(grp.Key.ItemActionListId, grp.Key.ItemId).FirstOrDefault(x => x.NotReceivedQuantity != 1 
                                                                                    && !string.IsNullOrEmpty(x.SerialNumber) 
                                                                                    && pairs.All(pair => pair.ItemAction.Id != x.Id)
                                                                                    && (x.DeviceId == null
                                                                                    || x.DeviceId == deviceId))
                                : _itemActionService.GetViews(grp.Key.ItemActionListId, grp.Key.ItemId).Single(
                                    x => x.SerialNumber == serialNumber
                                    && (x.DeviceId == null || x.DeviceId == deviceId)
                                    );

                            // A new serialized view is created only when no line was found. This
                            // can happen only in the lookup without existingSerialNumber, since
                            // Single never returns null.
                            actionItemView = actionItemView ?? new ItemActionView
                            {
                                ItemId = grp.Key.ItemId,
                                ItemActionListId = grp.Key.ItemActionListId,
                                SerialNumber = serialNumber,
                                IsSerialized = true
                            };

                            // Each serialized pair accounts for exactly one unit.
                            actionItemView.AvailableQuantity = 1;
                            // A serial number already on the line is kept; the picked one only
                            // fills an empty line.
                            actionItemView.SerialNumber = actionItemView.SerialNumber ?? serialNumber;

                            // One pair is added per picked serial number, each with a single
                            // operation of quantity 1. Without existingSerialNumber, the operation
                            // records the picked serial even if the line holds a different one.
                            pairs.Add
                                (
                                    pairFactory
                                    (
                                        actionItemView,
                                        new[]
                                        {
                                            itemActionOperationFactory(list, actionItemView, view, 1, new [] { existingSerialNumber ? actionItemView.SerialNumber : serialNumber })
                                        }
                                    )
                                );
                        }
                    }
                }
            }

            return pairs;
        }

        /// <summary>
        /// Transforms items warehouses settings into pick for transfers.
        /// </summary>
        /// <param name="views">Parameters used for the transformation of the entities.</param>
        /// <param name="deviceId">Device id of the entity.</param>
        /// <returns>Output pairs.</returns>
        public IEnumerable<ActionPickForTransferPair> TransformPickForTransfer(ItemLocationForItemActionView[] views, string deviceId)
        {
            // Transfers pass false, so lines are chosen by availability rather than by matching
            // the picked serial number.
            return Transform<ActionPickForTransferPair, PickForTransfer>(views, deviceId, (itemActionView, entities) =>
            {
                return new ActionPickForTransferPair(itemActionView, entities);
            }, false);
        }

        /// <summary>
        /// Transforms items warehouses settings into pick for service.
        /// </summary>
        /// <param name="views">Parameters used for the transformation of the entities.</param>
        /// <param name="deviceId">Device id of the entity.</param>
        /// <returns>Output pairs.</returns>
        public IEnumerable<ActionPickForServicePair> TransformPickForService(ItemLocationForItemActionView[] views, string deviceId)
        {
            // Service picks pass true, so every picked serial number must match exactly one
            // existing line.
            return Transform<ActionPickForServicePair, PickForService>(views, deviceId, (itemActionView, entities) =>
            {
                return new ActionPickForServicePair(itemActionView, entities);
            }, true);
        }
    }
}
