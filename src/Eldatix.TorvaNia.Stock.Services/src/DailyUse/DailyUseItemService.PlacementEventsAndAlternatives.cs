/*
 * Builds the daily-use placement records and the alternative-item chains that the rest of
 * DailyUseItemService relies on. AddPlacementEvent turns one location assignment on a device into
 * a PlacementEvent and hands it to the placement event service. GetItemAlternatives walks each
 * item's chain of alternatives in a preloaded cache and reports how much of each alternative may
 * be offered, with access checks from IsQuantityAllowed and IsItemAuthenticated.
 * GetRestockSortType reads the restock sort setting of one device.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Application.Security.Contracts;
    using Contracts.DailyUse.Services;
    using Contracts.DailyUse.Views;
    using Contracts.Model;
    using Crosscutting;
    using Domain.Model;
    using Domain.Services;
    using Events.Contracts;
    using Events.Contracts.DailyUse;
    using Events.Contracts.Services;
    using Helpers;
    using Infrastructure;
    using Infrastructure.Contracts.Repositories;
    using Infrastructure.Contracts.Repositories.DailyUse;
    using Synchronization;
    using Extensions;
    using Eldatix.TorvaNia.Stock.Extensions;
    using Lookups;

    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        private void AddPlacementEvent(ItemLocationAssignmentView locationAssignment, ItemDeviceAssignmentView deviceAssignment, int quantityBeforeTransaction, string serialNumber, string lotNumber, IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyCustomFields)
        {
            // A zero quantity produces no event at all, so callers may pass empty assignments
            // without filtering them first.
            if (locationAssignment.Quantity == 0)
            {
                return;
            }

            // A serial number identifies a single unit, so the quantity is forced to 1 whenever
            // one is given; otherwise the whole assignment quantity is used.
            var operation = new Eldatix.TorvaNia.Stock.DailyUse.Placement()
            {
                Id = Guid.NewGuid().ToString(),
                DeviceId = deviceAssignment.DeviceId,
                ItemId = locationAssignment.ItemId,
                StockLocationId = locationAssignment.LocationId,
                Quantity = string.IsNullOrWhiteSpace(serialNumber) ? locationAssignment.Quantity : 1,
                SerialNumber = serialNumber
            };

            var legacyCustomFieldValues = deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyCustomFields);

            // Vendor settings are only looked up when the item has a vendor id; otherwise null
            // goes on to FillEvent and ServiceVendorHelper.Update.
            var vendorSettings = deviceAssignment.Item.VendorItem?.VendorId != null ? _vendorSettings.Get(deviceAssignment.Item.VendorItem?.VendorId) : null;

            // Single() on the global settings throws unless exactly one settings record exists.
            var @event = new PlacementEvent()
                .FillEvent(operation, EventType.CreatePlacement, deviceAssignment, locationAssignment, vendorSettings, vendorSettings, _settings.Get().Single(), customFields, legacyCustomFieldValues);

            @event.QuantityBeforeTransaction = quantityBeforeTransaction;
            // An explicitly passed lot number wins; a blank or whitespace one falls back to the
            // lot number stored on the location assignment.
            @event.LotNumber = !string.IsNullOrWhiteSpace(lotNumber) ? lotNumber : locationAssignment.LotNumber;

            ServiceVendorHelper.Update(@event, deviceAssignment.Item, vendorSettings, _vendorSettings);

            _placementEventService.Insert(@event);
        }

        /// <summary>
        /// Each result key is an item that has an alternative, and its list holds every link of
        /// that item's chain as (item, its alternative, offered quantity). For A→B→C with
        /// quantities A=5, B=0, C=3 and full access, A gets (A,B,0) and (B,C,3). First throws if a
        /// quantity refers to an item missing from the cache.
        /// </summary>
        private Dictionary<string, List<(string initialItemId, string itemId, int? quantity)>> GetItemAlternatives(List<AlternativeItemPair> itemCache, List<AlternativeQuantity> itemQuantities, AuthenticationInfo authentication)
        {
            var alternatives = new Dictionary<string, List<(string currentItem, string alternativeItem, int? quantity)>>();

            foreach (var quantity in itemQuantities)
            {
                var item = itemCache.First(x => x.ItemId == quantity.ItemId);

                if (!string.IsNullOrEmpty(item.AlternativeItemId))
                {
                    if (!alternatives.ContainsKey(quantity.ItemId))
                    {
                        alternatives.Add(quantity.ItemId, new List<(string, string, int?)>());
                    }

                    var alternativeItem = itemCache.FirstOrDefault(x => x.ItemId == item.AlternativeItemId);
                    var alternativeFor = quantity.ItemId;
                    // Seeds the quantity of the item being replaced, which decides whether a
                    // phase-in alternative may be offered.
                    var previousQuantity = quantity.Quantity ?? 0;

                    while (alternativeItem != null)
                    {
                        var alternativeItemQuantities = itemQuantities.Where(x => x.ItemId == alternativeItem.ItemId)
                                                                      .ToArray();

                        // Skips a pair already recorded, as happens when itemQuantities holds the
                        // same item more than once.
                        if (!alternatives[quantity.ItemId].Any(x => x.Item1 == alternativeFor && x.Item2 == alternativeItem.ItemId))
                        {
                            alternatives[quantity.ItemId].Add((alternativeFor, alternativeItem.ItemId,
                                                               IsQuantityAllowed(previousQuantity, alternativeItem, authentication)
                                                                   ? alternativeItemQuantities.Sum(x => x.Quantity)
                                                                   : 0));
                        }

                        alternativeFor = alternativeItem.ItemId;
                        // An item the user cannot access counts as having no stock, so its
                        // phase-in successor becomes offerable.
                        previousQuantity = IsItemAuthenticated(alternativeItem.ItemId, authentication)
                                               ? alternativeItemQuantities.Sum(x => x.Quantity) ?? 0
                                               : 0;

                        alternativeItem = itemCache.FirstOrDefault(x => x.ItemId == alternativeItem.AlternativeItemId);

                        if (alternativeItem != null)
                        {
                            // Stops when the next alternative has already been a source in this
                            // chain, which ends cyclic chains such as A→B→A.
                            if (alternatives[quantity.ItemId].Any(x => x.Item1 == alternativeItem.ItemId))
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return alternatives;
        }

        private bool IsQuantityAllowed(int previousQuantity, AlternativeItemPair alternativeItem, AuthenticationInfo authentication)
        {
            // A phase-in alternative is blocked only while the previous item still has stock and
            // the user lacks the pick-phase-in privilege; every other case falls through to the
            // access check.
            if (previousQuantity == 0 || alternativeItem.Status != ItemStatus.PhaseIn || _shopFloorPrivilegesRepository.HasPrivilege(x => x.CanPickPhaseInItems))
            {
                return IsItemAuthenticated(alternativeItem.ItemId, authentication);
            }

            return false;
        }

        private bool IsItemAuthenticated(string itemId, AuthenticationInfo authentication)
        {
            // With no authentication, every item counts as accessible.
            return authentication == null || _accessControlProvider.CheckAccess(authentication.Principal, "Item", "GetShopFloorInterface", itemId);
        }

        private Eldatix.TorvaNia.Stock.Lookups.ManipulationSortType GetRestockSortType(string deviceId)
        {
            // Returns the enum's default value when no device has this id.
            return _deviceRepository.Get()
                                                                           .Where(x => x.Id == deviceId)
                                                                           .Select(x => x.DeviceSettings.RestockSortType)
                                                                           .SingleOrDefault();
        }
    }
}
