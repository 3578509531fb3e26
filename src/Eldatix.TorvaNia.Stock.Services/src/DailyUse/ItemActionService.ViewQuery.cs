/*
 * Builds the item action views for a stock item action list. It reads regular item actions and
 * daily-use item actions, filters each by id, list or item, and merges the two by Id so that each
 * action yields one current record. It then joins the merged actions with item details, translated
 * descriptions, category names, service codes, bar codes and stored quantities. The result is
 * computed in memory and handed back as a queryable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionService : IItemActionService
    {
        /// <summary>
        /// Every filter argument is optional. An empty or null ids array, or a null list or item
        /// id, leaves that filter off, so a call with no arguments covers all actions.
        /// </summary>
        private IQueryable<ItemActionView> Query(string[] ids = null, string itemActionListId = null, string itemId = null)
        {
            // Ids of all Purchase lists, loaded into a set before the merge; the view's
            // overstocking check uses it.
            var purchaseOrdersIds = new HashSet<string>(_itemActionListRepository.Get()
                .Where(x => x.Type == ItemActionType.Purchase).Select(x => x.Id));

            // Regular actions are tagged Type 0, and their own Version serves as OrderVersion.
            // Both projections have the same member names and types, so the two sequences can be
            // concatenated as one anonymous type.
            var itemActions = _itemActionRepository.Get().Select(itemAction => new
            {
                itemAction.Id,
                itemAction.ItemActionListId,
                itemAction.ItemId,
                itemAction.SerialNumber,
                itemAction.TotalQuantity,
                itemAction.AvailableQuantity,
                itemAction.ReceivedQuantity,
                itemAction.NotReceivedQuantity,
                itemAction.RestockedQuantity,
                itemAction.TotalPrice,
                itemAction.PurchaseTotalPrice,
                itemAction.PurchaseTotalGrossPrice,
                itemAction.DeviceId,
                itemAction.Units,
                itemAction.Rule,
                itemAction.LineReference,
                itemAction.LineNumber,
                itemAction.RequestedDeliveryDate,
                itemAction.Version,
                itemAction.IsDeleted,
                Type = 0,
                OrderVersion = itemAction.Version
            });

            // The filters are added to the repository query before ToArray, so only matching rows
            // are loaded.
            if (ids != null && ids.Any())
                itemActions = itemActions.Where(x => ids.Contains(x.Id));
            if (itemActionListId != null)
                itemActions = itemActions.Where(x => x.ItemActionListId == itemActionListId);
            if (itemId != null) itemActions = itemActions.Where(x => x.ItemId == itemId);

            // Daily-use actions are tagged Type 1 and ordered by LinkedEntityVersion instead of
            // their own Version. They have no line reference (an empty string) and no requested
            // delivery date.
            var dailyUseItemActions = _dailyUseItemActionRepository.Get().Select(itemAction => new
            {
                itemAction.Id,
                itemAction.ItemActionListId,
                itemAction.ItemId,
                itemAction.SerialNumber,
                itemAction.TotalQuantity,
                itemAction.AvailableQuantity,
                itemAction.ReceivedQuantity,
                itemAction.NotReceivedQuantity,
                itemAction.RestockedQuantity,
                itemAction.TotalPrice,
                itemAction.PurchaseTotalPrice,
                itemAction.PurchaseTotalGrossPrice,
                itemAction.DeviceId,
                itemAction.Units,
                itemAction.Rule,
                LineReference = string.Empty,
                itemAction.LineNumber,
                RequestedDeliveryDate = (DateTimeOffset?)null,
                itemAction.Version,
                itemAction.IsDeleted,
                Type = 1,
                OrderVersion = itemAction.LinkedEntityVersion,
            });

            // Same filters as on the regular actions, so both sides cover the same ids.
            if (ids != null && ids.Any())
                dailyUseItemActions = dailyUseItemActions.Where(x => ids.Contains(x.Id));
            if (itemActionListId != null)
                dailyUseItemActions = dailyUseItemActions.Where(x => x.ItemActionListId == itemActionListId);
            if (itemId != null) dailyUseItemActions = dailyUseItemActions.Where(x => x.ItemId == itemId);

            // The whole quantities table is loaded, with no filter by action, and later matched to
            // actions by ItemActionId.
            var quantities = _quantitiesRepository.Get().Select(x => new
            {
                x.ItemActionId,
                x.LinkedEntityVersion,
                x.AvailableQuantity,
                x.RestockedQuantity,
                x.ReceivedQuantity,
                x.NotReceivedQuantity,
                x.TotalQuantity,
                x.TotalPrice,
                x.PurchaseTotalPrice,
                x.PurchaseTotalGrossPrice,
                x.PendingSynchronization
            }).ToArray();

            // Records sharing an Id are merged. Current is the record with the highest
            // OrderVersion, and a tie goes to the daily-use record. Version comes from the
            // daily-use record when there is one. LineReference comes only from the regular
            // record, so it is null when only a daily-use record exists. Example: regular Version
            // 5 and daily-use LinkedEntityVersion 5 with Version 9 tie at 5, so Current is
            // daily-use and Version is 9. With LinkedEntityVersion 4 the regular record is
            // Current, but Version is still 9. Groups whose Current record is deleted are dropped.
            var actions = dailyUseItemActions
                .ToArray()
                .Concat(itemActions.ToArray())
                .GroupBy(itemAction => itemAction.Id)
                .Select(group => new
                {
                    Current = group.OrderByDescending(itemAction => itemAction.OrderVersion)
                        .ThenByDescending(itemAction => itemAction.Type)
                        .FirstOrDefault(),
                    Version = (group.FirstOrDefault(itemAction => itemAction.Type == 1) ??
                               group.FirstOrDefault()).Version,
                    LineReference = @group.FirstOrDefault(itemAction => itemAction.Type == 0)?.LineReference
                })
                .Where(itemAction => !itemAction.Current.IsDeleted)
                .ToArray();

            // Only items referenced by the surviving actions are fetched below.
            var itemIds = new HashSet<string>(actions.Select(x => x.Current.ItemId));

            // Descriptions are taken in this culture first, with "Default" as the fallback.
            var locale = Thread.CurrentPrincipal.GetLocale();

            // Translations are keyed by an anonymous (ItemId, CultureCode) pair. Anonymous types
            // compare by value, so the new key objects built in the view find these entries.
            var translations = _itemTranslationRepository.Get()
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Filter(itemIds, x => itemIds.Contains(x.ItemId), x => new
                {
                    x.ItemId,
                    x.TranslationEntry.CultureCode,
                    x.TranslationEntry.Translation
                }, x => itemIds.Contains(x.ItemId))
                .ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);

            // Items are projected to the fields the view needs, including vendor and manufacturer
            // data from related entities.
            var items = _itemsRepository.Get()
                .Filter(itemIds, x => itemIds.Contains(x.Id), x => new
                {
                    x.Id,
                    x.Name,
                    x.ExternalId,
                    x.Type,
                    x.PackageQuantity,
                    x.CustomFieldValues,
                    x.CustomField1,
                    x.CustomField2,
                    x.CustomField3,
                    x.IsSerialized,
                    x.IsAssembly,
                    x.IsQuoted,
                    x.CategoryId,
                    x.HasServiceCalibration,
                    x.HasLotNumbersTracking,
                    x.VendorItem.VendorId,
                    x.VendorItem.VendorName,
                    x.VendorItem.OrderCode,
                    x.VendorItem.BarCode,
                    x.ManufacturerItem.ManufacturerName
                }, x => itemIds.Contains(x.Id)).ToArray();

            // Service codes are looked up only for items that have service calibration.
            var itemIdsWithServiceCalibration =
                new HashSet<string>(items.Where(x => x.HasServiceCalibration).Select(x => x.Id));

            // This stays null when no item has service calibration. That saves a query, and the
            // view reads it through a null-conditional.
            ILookup<string, string> serviceCodes = null;
            if (itemIdsWithServiceCalibration.Any())
                serviceCodes = _serviceCalibrationRepository.Get()
                    .Where(x => itemIdsWithServiceCalibration.Contains(x.Item.Id)).Select(x => new
                    {
                        x.Item.Id,
                        x.Code
                    }).ToLookup(x => x.Id, x => x.Code);

            // All categories are loaded, and the view uses the first name found for the item's
            // CategoryId.
            var categories = _itemCategoryRepository.Get().Select(x => new { x.Id, x.Name })
                .ToLookup(x => x.Id, x => x.Name);

            // Daily-use barcodes registered for entity type "Item". The view uses them only when
            // the vendor item has no barcode.
            var itemBarCodes = _dailyUseCodeEntityRepository
                .Get().Where(x => x.CodeType == CodeType.Barcode && x.EntityType == "Item")
                .Select(x => new { x.EntityId, x.Code })
                .ToLookup(x => x.EntityId, x => x.Code);

            // These are vendor setting Ids, matched against each item's VendorId. Overstocking is
            // allowed only on purchase lists, for quoted items or items of these vendors.
            var vendorsWithAllowOverstockOfNonQuotedItems = new HashSet<string>(_vendorSettingsRepository.Get()
                .Where(x => x.AllowOverstockOfNonQuotedItems).Select(x => x.Id));


            // Passed to ToSFIViews together with the item's three single custom fields to build
            // CustomFieldValues.
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            // The join with items is an inner join, so an action whose item was not loaded gets no
            // view. Quantities are a left join: without a matching row, quantity is null and the
            // action's own values are used. Each matching quantity row produces its own view.
            return (from pair in actions
                    join item in items on pair.Current.ItemId equals item.Id
                    join itemQuantity in quantities on pair.Current.Id equals itemQuantity.ItemActionId into actionQuantities
                    from quantity in actionQuantities.Where(x => x.ItemActionId == pair.Current.Id).DefaultIfEmpty()
                    select new ItemActionView
                    {
                        // Stored quantities take precedence over the action's values. Available,
                        // restocked, received and not-received counts fall back to 0 when neither
                        // has a value; total quantity and prices have no such default. A missing
                        // ILookup key yields an empty sequence, so FirstOrDefault returns null and
                        // the Default-culture description or the daily-use barcode is used
                        // instead. Overstocking is allowed only when the action's list is in the
                        // Purchase set.
                        Id = pair.Current.Id,
                        ItemId = item.Id,
                        ItemName = item.Name,
                        ItemExternalId = item.ExternalId,
                        ItemType = item.Type,
                        PackageQuantity = item.PackageQuantity ?? 1,
                        OwnCategory = categories[item.CategoryId]?.FirstOrDefault(),
                        CustomFieldValues = item.CustomFieldValues.ToSFIViews(legacyCustomFields,
                            item.CustomField1,
                            item.CustomField2,
                            item.CustomField3),
                        Manufacturer = item.ManufacturerName,
                        Vendor = item.VendorName,
                        Description = translations[new { ItemId = item.Id, CultureCode = locale }]?.FirstOrDefault() ??
                                      translations[new { ItemId = item.Id, CultureCode = "Default" }]?.FirstOrDefault(),
                        OrderCode = item.OrderCode,
                        ServiceCode = serviceCodes?[item.Id]?.FirstOrDefault(),
                        BarCode = item.BarCode ??
                                  itemBarCodes[item.Id].FirstOrDefault(),
                        SerialNumber = pair.Current.SerialNumber,
                        IsSerialized = item.IsSerialized,
                        IsAssembly = item.IsAssembly,
                        IsOverstockingAllowed = purchaseOrdersIds.Contains(pair.Current.ItemActionListId) &&
                                                (item.IsQuoted || vendorsWithAllowOverstockOfNonQuotedItems.Contains(item.VendorId)),
                        ItemActionListId = pair.Current.ItemActionListId,
                        DeviceId = pair.Current.DeviceId,
                        AvailableQuantity = quantity?.AvailableQuantity ?? pair.Current.AvailableQuantity ?? 0,
                        RestockedQuantity = quantity?.RestockedQuantity ?? pair.Current.RestockedQuantity ?? 0,
                        ReceivedQuantity = quantity?.ReceivedQuantity ?? pair.Current.ReceivedQuantity ?? 0,
                        NotReceivedQuantity = quantity?.NotReceivedQuantity ?? pair.Current.NotReceivedQuantity ?? 0,
                        TotalQuantity = quantity?.TotalQuantity ?? pair.Current.TotalQuantity,
                        Units = pair.Current.Units,
                        Version = pair.Current.Version,
                        TotalPrice = quantity?.TotalPrice ?? pair.Current.TotalPrice,
                        PurchaseTotalPrice = quantity?.PurchaseTotalPrice ?? pair.Current.PurchaseTotalPrice,
                        PurchaseTotalGrossPrice = quantity?.PurchaseTotalGrossPrice ?? pair.Current.PurchaseTotalGrossPrice,
                        Rule = pair.Current.Rule,
                        LineReference = pair.LineReference,
                        LineNumber = pair.Current.LineNumber,
                        HasLotNumbersTracking = item.HasLotNumbersTracking,
                        RequestedDeliveryDate = pair.Current.RequestedDeliveryDate
                    }).AsQueryable();
        }
    }
}
