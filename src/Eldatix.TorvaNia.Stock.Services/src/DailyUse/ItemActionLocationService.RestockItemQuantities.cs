/*
 * Works out, for one restock action, which storage locations on a device can take an item and how
 * much each can hold. The method reads the action list type and the item's serial and service
 * settings. It keeps only the item's location assignments whose free space, lot number and rule
 * fit the action, then walks them in order until the requested quantity is covered. Each chosen
 * location becomes an ItemAvailableQuantity. If none qualify, one entry is built from the item
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Administration;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Class that handles localized item and location
    /// </summary>
    public partial class ItemActionLocationService : IItemActionLocationService
    {
        /// <summary>
        /// takenLocationViews is only passed on to LotNumberFilterHelper.IsLocationValid; the
        /// returned entries are in fill order.
        /// </summary>
        private IEnumerable<ItemAvailableQuantity> GetItemQuantitiesForRestock(
            string deviceId,
            string[] legacyCustomFields,
            ItemRestockQuantity itemAction,
            IEnumerable<ItemAvailableQuantity> takenLocationViews)
        {
            // The principal's locale picks the item description translation, falling back to the
            // "Default" culture entry.
            var locale = Thread.CurrentPrincipal.GetLocale();

            // Remaining quantity to place; the TakeWhile below decrements it as locations are
            // consumed.
            int quantity = itemAction.Quantity;
            // The list type decides which assignment rule a location must carry.
            var listType = _itemActionListService.GetView(itemAction.ItemActionListId).Type;

            // First throws when no item has this id.
            var itemView = (from x in _itemRepository.Get()
                            where x.Id == itemAction.ItemId
                            select
                            new
                            {
                                Id = x.Id,
                                HasSpecialHandling = x.HasSpecialHandling,
                                IsSerialized = x.IsSerialized,
                                RestockFromServiceAs = x.ServiceCalibration.RestockFromServiceAs
                            }).First();

            LocationAssignmentRule? rule = itemAction.Rule;
            // Serialized items always use serial number registration, whatever rule the action
            // carried; the two rules below get the same override.
            rule = itemView.IsSerialized ? LocationAssignmentRule.SerialNumberRegistration : rule;

            var ruleForPurchaseAction = itemView.IsSerialized ? LocationAssignmentRule.SerialNumberRegistration : LocationAssignmentRule.InboundOrder;
            // Stock and AddOn lists match the rule derived from the item's restock-from-service
            // setting; Purchase lists match the inbound order rule.
            var ruleForServiceAction = itemView.IsSerialized ? LocationAssignmentRule.SerialNumberRegistration : RuleHelper.GetRuleFromServiceRestockType(itemView.RestockFromServiceAs);

            // Materialized once because it feeds the per-location totals, the filtered views and
            // every result's AssignmentsCount.
            var locationAssignments =
                _dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId, new[] { itemAction.ItemId }, true, true, true)
                        .ToArray();

            //build dictionary to accelerate quantity check
            var locationQuantity =
                locationAssignments
                        .GroupBy(x => x.LocationId)
                        .ToDictionary(x => x.Key, x => x.Sum(a => a.Quantity));

            // Free space is measured against the total of all assignments at the location: with
            // MaxQuantity 50 and two lots holding 20 and 25, only 5 is left. List types other than
            // Stock, AddOn, SelfService and Purchase match no assignment. The null lot number
            // sorts lowest, so descending order puts assignments holding a lot first, then orders
            // by device type.
            var views =
                from assignment in locationAssignments
                where assignment.Location.StorageDevice.DeviceId == deviceId // only locations of the current device
                let storageDeviceType = assignment.Location.StorageDevice.DeviceType
                let packageQuantity = assignment.Item.PackageQuantity.GetValueOrDefault(1)
                let itemLocationQuantity = locationQuantity[assignment.LocationId]
                let assignedLotNumber = assignment.Item.HasLotNumbersTracking && assignment.Quantity > 0 ? assignment.LotNumber : null
                // Find available space
                where !assignment.MaxQuantity.HasValue || assignment.MaxQuantity > itemLocationQuantity
                // External locations restock items in packages only
                where storageDeviceType != DeviceType.ExternalStorage
                      || !assignment.MaxQuantity.HasValue
                      || assignment.MaxQuantity - itemLocationQuantity >= packageQuantity
                where assignment.ItemId == itemAction.ItemId
                // If assigment on "unknown lot number" then LN could be insert automatically 
                where LotNumberFilterHelper.IsLocationValid(itemAction.LotNumber, assignment, storageDeviceType, takenLocationViews)
                // Only locations whose rule matches the rule of the list type
                where (listType == ItemActionType.Stock || listType == ItemActionType.AddOn) && assignment.Rule == ruleForServiceAction
                      || listType == ItemActionType.SelfService && assignment.Rule == rule
                      || listType == ItemActionType.Purchase && assignment.Rule == ruleForPurchaseAction
                let translation = assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)
                                  ?? assignment.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")
                orderby assignedLotNumber descending, storageDeviceType
                select new
                {
                    // External storage space is rounded down to whole packages: MaxQuantity 25, 3
                    // stored, package 10 gives 22 / 10 * 10 = 20. Other devices without
                    // MaxQuantity get int.MaxValue minus the stored amount. External storage
                    // without MaxQuantity gives null.
                    itemAction.ItemActionListId,
                    ListType = listType,
                    assignment.ItemId,
                    assignment.Item,
                    assignment.Item.VendorItem,
                    assignment.Item.ManufacturerItem,
                    assignment.LocationId,
                    Description = translation?.TranslationEntry.Translation,
                    assignment.Rule,
                    itemAction.SerialNumbers,
                    Quantity = storageDeviceType != DeviceType.ExternalStorage
                        ? assignment.MaxQuantity.GetValueOrDefault(int.MaxValue) - itemLocationQuantity
                        : (assignment.MaxQuantity - itemLocationQuantity) / packageQuantity * packageQuantity
                };

            //build lookup for mapping between barcode to external id
            var itemBarCodes = _dailyUseCodeEntityRepository.Get()
                                    .Where(x=>x.CodeType == CodeType.BarCode && x.EntityType == "Item")
                                    .ToLookup(x => x.EntityId, x => x.Code);

            // Locations are kept in order until the requested quantity is used up, including the
            // one covering the last units: with 30 requested and locations offering 20, 15 and 10,
            // the remainder goes 30, 10, -5, so the first two are kept and the third stops the
            // walk. The lambda changes quantity as a side effect, and ToArray enumerates the
            // sequence once. Each entry carries the full requested Quantity and the location's own
            // space as AvailableQuantity. The barcode falls back to the item's first lookup
            // barcode.
            IEnumerable<ItemAvailableQuantity> result = views.AsEnumerable().TakeWhile(view=>
            {
                // A null Quantity counts as unlimited space.
                quantity = quantity - (view.Quantity ?? int.MaxValue);
                // Adding the amount back gives the remainder before this location, so the check
                // asks whether anything was still left to place.
                return quantity + (view.Quantity ?? int.MaxValue) > 0;
            })
                .Select(
                    view =>
                        new ItemAvailableQuantity
                        {
                            Id = view.ItemId,
                            ItemExternalId = view.Item.ExternalId,
                            ItemName = view.Item.Name,
                            Description = view.Description,
                            OwnCategory = view.Item.Category?.Name,
                            ItemType = view.Item.Type,
                            CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.Item.CustomField1, view.Item.CustomField2, view.Item.CustomField3),
                            PackageQuantity = view.Item.PackageQuantity ?? 1,
                            Vendor = view.VendorItem?.VendorName,
                            Manufacturer = view.ManufacturerItem?.ManufacturerName,
                            OrderCode = view.VendorItem?.OrderCode,
                            ServiceCode = view.Item.HasServiceCalibration ? view.Item.ServiceCalibration.Code : null,
                            BarCode = view.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),
                            IsSerialized = view.Item.IsSerialized,
                            IsAssembly = view.Item.IsAssembly,
                            Rule = view.Rule,
                            SerialNumbers = view.SerialNumbers,
                            Quantity = itemAction.Quantity,
                            AvailableQuantity = view.Quantity ?? 0,
                            UnitOfMeasure = view.Item.Units?.DispenseUnit,
                            LocationId = view.LocationId,
                            HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                            HasSpecialHandling = view.Item.HasSpecialHandling,
                            LotNumber = itemAction.LotNumber,
                            AssignmentsCount = locationAssignments.Length
                        })
                .Where(view => view.Quantity > 0)
                .ToArray();

            //if no suitable locations found, will be displayed message "Adding to default location from master data"
            if (!result.Any())
            {
                // Takes the item from any loaded assignment, even one filtered out above,
                // otherwise loads it; First throws if the item does not exist.
                var item = locationAssignments.FirstOrDefault()?.Item ?? _itemRepository.Get().First(x => x.Id == itemAction.ItemId);
                var availableQuantity = CreateQuantityFromItem(item, itemBarCodes, locale, legacyCustomFields);
                // No assignment rule exists here, so the action's rule (or serial registration) is
                // used.
                availableQuantity.Rule = rule;
                availableQuantity.Quantity = itemAction.Quantity;
                availableQuantity.AvailableQuantity = 0;
                availableQuantity.LotNumber = itemAction.LotNumber;
                // Counts all loaded assignments, so it is zero only when the assignment service
                // returned none for the item.
                availableQuantity.AssignmentsCount = locationAssignments.Length;
                return new[] { availableQuantity }; //empty default location
            }

            return result;
        }
    }
}
