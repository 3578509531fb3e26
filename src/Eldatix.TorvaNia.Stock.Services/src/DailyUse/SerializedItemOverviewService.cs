/*
 * Builds an overview of a serialized item, either for one instance picked from the instance views
 * returned for a device or for an item on its own with no instance. Get finds the instance,
 * answers HTTP 404 when it is absent, then loads its item; GetByItemId loads only the item. Both
 * paths end in GetItemOverview, which copies the instance fields, gathers custom field values,
 * then fills service figures and the loan end time on the same overview object.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class SerializedItemOverviewService : ISerializedItemOverviewService
    {
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
        private readonly IItemRepository _itemRepository;
        private readonly ISerializedItemInstanceCustomFieldValueRepository _instanceCustomFieldValueRepository;

        public SerializedItemOverviewService(IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService,
                IItemRepository itemRepository,
                ISerializedItemInstanceCustomFieldValueRepository instanceCustomFieldValueRepository)
        {
            _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            _itemRepository = itemRepository;
            _instanceCustomFieldValueRepository = instanceCustomFieldValueRepository;
        }

        public SerializedItemInstanceOverview Get(string deviceId, string serializedItemInstanceId)
        {
            // GetEntitiesViews gets the device id and two null arguments, and the instance is then
            // chosen by Id; FirstOrDefault yields null when no view for this device has that id.
            var instance = _dailyUseSerializedItemInstanceService
                .GetEntitiesViews(deviceId, null, null)
                .FirstOrDefault(x => x.Id == serializedItemInstanceId);
            if (instance == null)
            {
                // Throwing HttpResponseException makes Web API answer with status 404 and the body
                // text "NotFound" rather than returning a null overview.
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("NotFound") });
            }
            var item = _itemRepository.Get(instance.ItemId);
            return GetItemOverview(instance, item);
        }

        public SerializedItemInstanceOverview GetByItemId(string itemId)
        {
            var item = _itemRepository.Get(itemId);
            // With no instance, the instance-specific fields stay null and the custom fields come
            // from every instance of the item.
            return GetItemOverview(null, item);
        }

        private SerializedItemInstanceOverview GetItemOverview(SerializedItemInstanceView instance, Item item)
        {
            // The null-conditional reads turn each instance field into null when instance is null,
            // while item is read directly, so item must not be null here.
            var serializedItemOview = new SerializedItemInstanceOverview
            {
                Id = instance?.Id,
                ItemId = item.Id,
                SerialNumber = instance?.SerialNumber,
                LastService = instance?.LastService,
                InstanceStatus = instance?.InstanceStatus,
                TargetServiceDate = instance?.TargetServiceDate,
                IsAssembly = item.IsAssembly,
                CustomFields = GetCustomFieldValues(instance?.Id, item.Id)
            };
  
            // Both fill steps write into the object built above.
            FillServiceInformation(serializedItemOview, item, instance);
            FillAvailabilityState(serializedItemOview, instance);
            return serializedItemOview;
        }

        private CustomFieldValueView[] GetCustomFieldValues(string instanceId, string itemId)
        {
            var customFieldValues = _instanceCustomFieldValueRepository.Get();
            // A null, empty or whitespace instance id selects values by the item id through each
            // value's SerializedItemInstance; otherwise only rows of that one instance are kept.
            // Example: instanceId null, itemId "A" gives values of all instances of "A".
            if (String.IsNullOrWhiteSpace(instanceId))
            {
                customFieldValues = customFieldValues.Where(x => x.SerializedItemInstance.ItemId == itemId);
            }
            else
            {
                customFieldValues = customFieldValues.Where(x => x.SerializedItemInstanceId == instanceId);
            }

            // Only the field id and value are projected, and rows sharing a CustomFieldId are not
            // merged.
            return customFieldValues.Select(x => new CustomFieldValueView
            {
                CustomFieldId = x.CustomFieldId,
                Value = x.Value
            }).ToArray();
        }

        private void FillAvailabilityState(SerializedItemInstanceOverview serializedItemOview, SerializedItemInstanceView itemInstance)
        {
            // LoanTimeEnds is set only for an existing instance whose StockLocationId is null or
            // empty; otherwise it keeps its default.
            if (itemInstance != null && string.IsNullOrEmpty(itemInstance.StockLocationId))
            {
                serializedItemOview.LoanTimeEnds = itemInstance.DueDate;
            }
        }

        private void FillServiceInformation(SerializedItemInstanceOverview serializedItemOview, Item item, SerializedItemInstanceView itemInstance)
        {
            // HasService is set before the status check, so it is filled even for instances that
            // return early below.
            serializedItemOview.HasService = item.HasServiceCalibration;
            // Disposed, Lost or Gone instances leave the pick, time, service date and tool life
            // fields unset; with no instance, every comparison is false and the helpers get null
            // instance values.
            if (itemInstance?.InstanceStatus == Lookups.SerializedInstanceStatus.Disposed
            || itemInstance?.InstanceStatus == Lookups.SerializedInstanceStatus.Lost
            || itemInstance?.InstanceStatus == Lookups.SerializedInstanceStatus.Gone)
                return;

            serializedItemOview.NumOfPicksRemaining = ItemInstanceHelper.CalculateNumOfPicksRemaining(item, itemInstance?.InstanceStatus, itemInstance?.NumberOfTimesUsed);
            serializedItemOview.PickedRemaining = ItemInstanceHelper.CalculatePickedTimeRemaining(item, itemInstance?.InstanceStatus, itemInstance?.PickedSeconds);
            serializedItemOview.ServiceTriggerDate = ItemInstanceHelper.CalculateClosestServiceTriggerTime(item, itemInstance?.InstanceStatus, itemInstance?.TargetServiceDate, itemInstance?.TimeFirstUse, itemInstance?.LastService, itemInstance?.CreatedOn);
            serializedItemOview.ServiceIntervalEnds = ItemInstanceHelper.CalculateServiceIntervalEnds(item, itemInstance?.InstanceStatus,  itemInstance?.TargetServiceDate, itemInstance?.TimeFirstUse ,itemInstance?.LastService, itemInstance?.CreatedOn);
            serializedItemOview.ToolLife = item.ServiceCalibration?.ToolLife;
            // ToolLifeConsumed is null when the item has no tool life; otherwise it is the
            // instance's value, or 0 when the instance or its value is null. Example: ToolLife 500
            // and no instance gives 0.
            serializedItemOview.ToolLifeConsumed = serializedItemOview.ToolLife == null ? (int?)null : itemInstance?.ToolLifeConsumed ?? 0;
        }
    }
}
