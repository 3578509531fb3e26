/*
 * Records placement events for an item assigned to a stock location on a device. The public method
 * loads the custom field definitions once. It then creates one event per serial number, looking up
 * lot numbers from serialized instances when the item tracks lots. With no serial numbers it
 * creates a single event instead. The private helper builds a Placement operation, fills a
 * PlacementEvent from the device, location, vendor, settings and custom field data, and inserts
 * it.
 */
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Domain;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemLocationAssignmentService : StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
    {
        #region Public methods
        public void AddPlacementEvent(ItemLocationAssignmentView locationAssignment, ItemDeviceAssignmentView deviceAssignment, int quantityBeforeTransaction, IEnumerable<string> serialNumbers)
        {
            // Both custom field lists are read once here and passed to every helper call, so each
            // serial number does not query them again.
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var customFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFields);

            if (serialNumbers != null && serialNumbers.Count() > 0)
            {
                // The map is keyed by serial number. ToDictionary throws if the returned instances
                // repeat a serial number.
                var lotNumbers = deviceAssignment.Item.HasLotNumbersTracking
                    ? _serializedItemInstanceService.GetEntitiesViews(deviceAssignment.DeviceId, new[] { locationAssignment.ItemId }, new[] { locationAssignment.LocationId }).Select(x => new { x.SerialNumber, x.LotNumber }).ToDictionary(x => x.SerialNumber, y => y.LotNumber)
                    : null;

                // The quantity before each event rises by one per serial. For example, a base of 5
                // with three serials gives 5, 6 and 7.
                var i = 0;
                foreach (var serialNumber in serialNumbers)
                {
                    // A serial number with no entry in the map gets null here, and the helper then
                    // uses the assignment's own lot number.
                    var lotNumber = lotNumbers?.ContainsKey(serialNumber) == true ? lotNumbers[serialNumber] : null;
                    AddPlacementEventInternal(locationAssignment, deviceAssignment, quantityBeforeTransaction + i++, lotNumber, serialNumber, customFields, legacyCustomFields);
                }
            }
            else
            {
                AddPlacementEventInternal(locationAssignment, deviceAssignment, quantityBeforeTransaction, null, null, customFields, legacyCustomFields);
            }
        }
        #endregion

        #region Private methods
        private void AddPlacementEventInternal(ItemLocationAssignmentView locationAssignment, ItemDeviceAssignmentView deviceAssignment, int quantityBeforeTransaction, string lotNumber, string serialNumber, IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyCustomFields)
        {
            // An assignment with zero quantity produces no event, and that holds for each serial
            // number in the loop.
            if (locationAssignment.Quantity == 0)
                return;

            // A serialized event always counts 1, while an event without a serial uses the full
            // assignment quantity.
            var operation = new Placement
            {
                Id = Guid.NewGuid().ToString(),
                DeviceId = deviceAssignment.DeviceId,
                ItemId = locationAssignment.ItemId,
                StockLocationId = locationAssignment.LocationId,
                Quantity = String.IsNullOrWhiteSpace(serialNumber) ? locationAssignment.Quantity : 1,
                SerialNumber = serialNumber
            };
            var clientCustomFieldValues = deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyCustomFields);
            // Vendor settings are looked up only when the item's vendor item has a vendor id;
            // otherwise null is passed on.
            var vendorSettings = deviceAssignment.Item.VendorItem?.VendorId != null ? _vendorSettings.Get(deviceAssignment.Item.VendorItem?.VendorId) : null;
            // Single() throws unless the settings source returns exactly one entry.
            var placementEvent = new PlacementEvent().FillEvent<PlacementEvent, Placement>(operation, EventType.Placement, deviceAssignment, locationAssignment, vendorSettings, vendorSettings, _settings.Get().Single(), customFields, clientCustomFieldValues);
            placementEvent.QuantityBeforeTransaction = quantityBeforeTransaction;
            placementEvent.LotNumber = lotNumber ?? locationAssignment.LotNumber;
            // This runs on the already filled event, just before it is inserted.
            ServiceVendorHelper.Update(placementEvent, deviceAssignment.Item, vendorSettings, _vendorSettings);
            _placementEventService.Insert(placementEvent);
        }
        #endregion
    }
}
