/*
 * Builds localized item action views, either for one item action list or for an item or location
 * query. Both methods first shape a deferred query that pairs each action with its item. They then
 * run side queries over that same query and keep the results in memory lookups keyed by item id:
 * category names in the locale, legacy custom fields, translations, service codes and barcodes.
 * Each side query enumerates the deferred query again. The rows are then loaded and mapped in
 * memory to ItemActionView, with gaps filled from those lookups.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Notifications.Client;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionService : IItemActionService
    {

        /// <summary>
        /// Reads the rows of one item action list and skips any list whose status is Sent.
        /// Quantities for each row come from the list's quantity records when one matches, and from
        /// the action itself otherwise.
        /// </summary>
        public IQueryable<Contracts.Views.ItemActionView> Get(string itemActionListId, string locale, int start, int max, string filter, string sort)
        { 
            // Loaded once into memory and checked only after the main query is materialized, so
            // actions whose item is marked removed are dropped from the result.
            var itemIds = new HashSet<string>(_itemRepo.FilterQueryable(x => x.Where(i => i.IsRemoved == false).Select(y => y.Id)));
            // Items with a service calibration record; they are excluded only from CustomOutbound
            // lists and kept on every other list type.
            var itemIdsWithServiceCalibration = new HashSet<string>(_itemServiceCalibrationRepo.FilterQueryable(x => x.Select(i => i.ItemId)));
            // SyncItem gives the item rows, and DefaultIfEmpty(pair.Current.Item) falls back to
            // the action's own Item when SyncItem is empty; a null item drops the row. The
            // quantity join is a left join limited to the same list and to records whose
            // LinkedEntityVersion equals the action's Version or which are pending
            // synchronization. With no match the row is kept and quantity is null. Several
            // matching records, or several SyncItem entries, give one row each.
            var query = from pair in _itemActionRepo.FilterQueryable(x => x.Where(y => y.ItemActionListId == itemActionListId)
                            .Select(i => new { Current = i, ItemActionList = i.ItemActionList, LineReference = i.LineReference })
                            .Where(p => p.ItemActionList.Status != ItemActionListSyncStatus.Sent))
                        from item in pair.Current.SyncItem.DefaultIfEmpty(pair.Current.Item)
                        where item != null && !(itemIdsWithServiceCalibration.Contains(item.Id) && pair.ItemActionList.ListType == ItemActionListType.CustomOutbound)
                        join x in _itemActionQuantityRepo.FilterQueryable(
                            x => x.Where(q => q.ItemActionListId == itemActionListId))
                            on pair.Current.Id equals x.ItemActionId into quantities
                        from quantity in quantities.Where(x => x.LinkedEntityVersion == pair.Current.Version || x.PendingSynchronization).DefaultIfEmpty()
                        select new { pair, item, quantity };

            var ids = query.Select(x => x.pair.Current.Id).ToArray();

            // Category names in the requested locale, keyed by category id. A category with no
            // translation in that locale yields an empty sequence from the lookup, so OwnCategory
            // becomes null.
            var categories =
                      _itemRepo.IncludeExpression(query.Select(x => x.item), new[] { "Category.Translations" })
                          .Select(x => x.Category)
                          .SelectMany(x => x.Translations)
                          .Where(x => x.Locale == locale)
                          .Select(x => new { x.ParentId, x.Name })
                          .ToLookup(x => x.ParentId, x => x.Name);

            // itemIdsArray, classNames and fieldNames are built by three separate enumerations of
            // the query and passed to LegacyFields side by side. classNames holds null for an item
            // with no custom fields.
            var itemIdsArray = query.Select(x => x.item.Id).ToArray();
            var classNames = query.Select(x => x.item.CustomFields.Length == 0 ? null : "TorvaNia.Stock.Model.ItemCustomFieldValue").ToArray();
            var fieldNames = query.Select(x => x.item.CustomFields).ToArray();
            var legacyCustomFields = _itemRepo.LegacyFields(itemIdsArray, classNames, fieldNames);

            // Only translations in the requested locale or "Default" are read. The key is the item
            // id plus the locale, so Description can try the locale first and then Default. For
            // example, an item with only a Default text "Bolt" gets "Bolt".
            var translations = query.Join(_itemTranslationRepo.FilterQueryable(x => x.Where(y => y.Locale == locale
                || y.Locale == "Default")), a => a.item.Id, b => b.ParentId, (a, b) => new { a.item, b.Locale, b.Description }).ToLookup(x => new { x.item.Id, x.Locale }, x => x.Description);
            // Service codes are matched through the list's ProviderId against the code's VendorId,
            // and the view takes the first code found for the item.
            var serviceCodes = query.Join(_serviceCodeRepo.FilterQueryable(), a => a.pair.Current.ItemActionList.ProviderId, b => b.VendorId, (a, b) => new { a.item, b.Code }).ToLookup(x => x.item.Id, x => x.Code);
            // The group join with DefaultIfEmpty keeps items that have no barcode rows. This
            // lookup is read only when the item's own BarCode is null.
            var itemBarCodes = query.GroupJoin(_itemBarCodeRepo.FilterQueryable(), i => i.item.Id, bc => bc.ItemId, (a, b) => new { a.item, barCodes = b })
                .SelectMany(g => g.barCodes.DefaultIfEmpty(), (row, barCode) => new { itemId = row.item.Id, barcode = barCode.BarCode })
                .ToLookup(x => x.itemId, x => x.barcode);

            // Purchase orders with status at most 200 that either have no Apex order number and
            // were not created from daily use, or are Rejected. A row counts for overstocking only
            // when its ItemActionListId is one of these ids.
            var purchaseOrdersIds = new HashSet<string>(_purchaseOrderRepo.FilterQueryable(
                x => x.Where(p => (int)p.Status <= 200 && ((p.ApexOrderNumber == null && p.CreatedFromDailyUse == false) || p.Status == PurchaseOrderStatus.Rejected))
                .Select(o => o.Id)));
            // Used together with the purchase order set: a non-quoted item can still allow
            // overstocking when its vendor is in this set.
            var vendorsWithAllowOverstockOfNonQuotedItems = GetVendorsIdWithAllowOverstockOfNonQuotedItems();
            // ToList runs the database query. From here on, the removed-item filter and the view
            // mapping run in memory.
            var queryList = query
            .ToList()
            .Where(x => itemIds.Contains(x.item.Id))  //filter itemaction with removed Item
            .Select(
                    (a) =>
                    {
                        var quantity = a.quantity;
                        // The quantity record wins over the action's own value. The nullable
                        // counts then fall back to 0, for example no record and an
                        // AvailableQuantity of 5 gives 5, and both null gives 0. TotalQuantity and
                        // the three prices have no 0 fallback. PackageQuantity defaults to 1.
                        var view = new Contracts.Views.ItemActionView
                        {
                            Id = a.pair.Current.Id,
                            ItemId = a.item.Id,
                            ItemName = a.item.Name,
                            ItemExternalId = a.item.ExternalId,
                            ItemType = a.item.Type,
                            PackageQuantity = a.item.PackageQuantity ?? 1,
                            OwnCategory = categories[a.item.CategoryId]?.FirstOrDefault(),
                            CustomFieldValues = a.item.CustomFieldValues.ToSFIViews(legacyCustomFields, a.item.CustomField1, a.item.CustomField2, a.item.CustomField3),
                            Manufacturer = a.item.ManufacturerName,
                            Vendor = a.item.VendorName,
                            Description = translations[new { a.item.Id, Locale = locale }]?.FirstOrDefault() ?? translations[new { a.item.Id, Locale = "Default" }]?.FirstOrDefault(),
                            OrderCode = a.item.OrderCode,
                            ServiceCode = serviceCodes == null ? null : serviceCodes[a.item.Id]?.FirstOrDefault(),
                            BarCode = a.item.BarCode ?? itemBarCodes[a.item.Id].FirstOrDefault(),
                            SerialNumber = a.pair.Current.SerialNumber,
                            IsSerialized = a.item.IsSerialized,
                            IsAssembly = a.item.IsAssembly,
                            IsOverstockingAllowed = purchaseOrdersIds.Contains(a.pair.Current.ItemActionListId) && (a.item.IsQuoted || vendorsWithAllowOverstockOfNonQuotedItems.Contains(a.item.VendorId)),
                            ItemActionListId = a.pair.Current.ItemActionListId,
                            DeviceId = a.pair.Current.DeviceId,
                            AvailableQuantity = quantity?.AvailableQuantity ?? a.pair.Current.AvailableQuantity ?? 0,
                            RestockedQuantity = quantity?.RestockedQuantity ?? a.pair.Current.RestockedQuantity ?? 0,
                            ReceivedQuantity = quantity?.ReceivedQuantity ?? a.pair.Current.ReceivedQuantity ?? 0,
                            NotReceivedQuantity = quantity?.NotReceivedQuantity ?? a.pair.Current.NotReceivedQuantity ?? 0,
                            TotalQuantity = quantity?.TotalQuantity ?? a.pair.Current.TotalQuantity,
                            Units = a.pair.Current.Units,
                            Version = a.pair.Current.Version,
                            TotalPrice = quantity?.TotalPrice ?? a.pair.Current.TotalPrice,
                            PurchaseTotalPrice = quantity?.PurchaseTotalPrice ?? a.pair.Current.PurchaseTotalPrice,
                            PurchaseTotalGrossPrice = quantity?.PurchaseTotalGrossPrice ?? a.pair.Current.PurchaseTotalGrossPrice,
                            Rule = a.pair.Current.Rule,
                            LineReference = a.pair.LineReference,
                            LineNumber = a.pair.Current.LineNumber,
                            HasLotNumbersTracking = a.item.HasLotNumbersTracking,
                            RequestedDeliveryDate = a.pair.Current.RequestedDeliveryDate
                        };
                        return view;
                    }
                    );

            // The list is already in memory, so any further operators on the returned IQueryable
            // run in memory rather than in the database.
            return queryList.AsQueryable();
        }

        /// <summary>
        /// Checks access for listType and configures the query parser from filter and sort. It then
        /// reads the view query for an item or a location, applies the string filter and sort,
        /// builds the same lookups as the list overload and pages the mapped views in memory.
        /// </summary>
        public IQueryable<Contracts.Views.ItemActionView> Get(string itemId, string locationId, string listType, string locale, int start, int max, string filter, string sort)
        {

            string[] ratingTypeList = null;

            // The authorization check comes before any query is built or data is read.
            _authorizationService.AuthorizeItemQuery(listType);
            var itemIds = _collaborationService.GetItemsOfCurrentUserSearch();
            // The parser is configured from filter and sort before the rating types are read from
            // it.
            _itemActionQueryParser.SetUnitsAndCategoryValueString(filter);
            _itemActionQueryParser.SetIncludeIndicatorIfNeeded(sort);
            ((ISortable)_itemActionQueryParser).Sort(sort);
            ratingTypeList = _itemActionQueryParser.GetRatingTypeFilterResult(listType);
            var query = _itemActionViewQuery.GetByItemIdOrLocationId(itemId, locationId, locale, listType);

            // A left join that still selects only a. Every row of query is kept whether or not its
            // item is in the user's search, and an id listed twice in itemIds would repeat the
            // row.
            var big =
                from a in query
                join itemIden in itemIds.Select(x => new { Id = x })
                    on a.ItemId equals itemIden.Id
                    into subset
                from ad in subset.DefaultIfEmpty()
                select a;

            // filter is a string predicate applied to the view query, and an empty string is
            // treated the same as null.
            if (filter != null && filter != "")
            {
                big = big.Where(filter);
            }

            // A sort expression is applied to the query the same way.
            if (!string.IsNullOrEmpty(sort))
            {
                big = big.OrderBy(sort);
            }

            var ids = big.Select(x => x.Id).ToArray();

            // Same as in the list overload: category names in the locale, keyed by category id,
            // null when missing.
            var categories =
                _itemRepo.IncludeExpression(big.Select(x => x.Item), new[] { "Category.Translations" })
                    .Select(x => x.Category)
                    .SelectMany(x => x.Translations)
                    .Where(x => x.Locale == locale)
                    .Select(x => new { x.ParentId, x.Name })
                .ToLookup(x => x.ParentId, x => x.Name);

            // Three parallel arrays passed to LegacyFields side by side, one entry per row of big,
            // with classNames null for an item without custom fields.
            var itemIdsArray = big.Select(x => x.Item.Id).ToArray();
            var classNames = big.Select(x => x.Item.CustomFields.Length == 0 ? null : "TorvaNia.Stock.Model.ItemCustomFieldValue").ToArray();
            var fieldNames = big.Select(x => x.Item.CustomFields).ToArray();
            var legacyCustomFields = _itemRepo.LegacyFields(itemIdsArray, classNames, fieldNames);

            // Unlike the list overload, every locale's translations are loaded. Description still
            // tries the locale first, then "Default".
            var translations = big.Join(_itemTranslationRepo.FilterQueryable(), a => a.Item.Id, b => b.ParentId, (a, b) => new { a.Item, b.Locale, b.Description }).ToLookup(x => new { x.Item.Id, x.Locale }, x => x.Description);
            // Service codes are keyed through the list's ProviderId, matched to VendorId.
            var serviceCodes = big.Join(_serviceCodeRepo.FilterQueryable(), a => a.ItemActionList.ProviderId, b => b.VendorId, (a, b) => new { a.Item, b.Code }).ToLookup(x => x.Item.Id, x => x.Code);
            // Items without barcode rows are kept through DefaultIfEmpty. This lookup is used only
            // when Item.BarCode is null.
            var itemBarCodes = big.GroupJoin(_itemBarCodeRepo.FilterQueryable(), i => i.Item.Id, bc => bc.ItemId, (a, b) => new { a.Item, barCodes = b })
                .SelectMany(g => g.barCodes.DefaultIfEmpty(), (row, barCode) => new { itemId = row.Item.Id, barcode = barCode.BarCode })
                .ToLookup(x => x.itemId, x => x.barcode);

            // Overstocking uses the first purchase order of the entry's list. It needs no Apex
            // order number, not created from daily use, and a status of at most 200 or Rejected.
            // The item must also be quoted, or its vendor must allow overstock of non-quoted
            // items. Every matching row is loaded before paging in memory: with a sort expression
            // the rows keep the query's order (OrderBy is stable and every key is then null),
            // without one they are ordered by Id. When the list has notes, they replace the line
            // reference, joined with "; ", so "A" and "B" give "A; B".
            var result = big.Select(a => new
            {
                a.Id,
                ItemId = a.Item.Id,
                a.Item.Name,
                a.Item.ExternalId,
                a.Item.Type,
                a.Item.PackageQuantity,
                a.Item.CategoryId,
                a.Item.CustomFields,
                a.Item.CustomFieldValues,
                a.Item.CustomField1,
                a.Item.CustomField2,
                a.Item.CustomField3,
                a.Item.ManufacturerName,
                a.Item.VendorName,
                a.Item.OrderCode,
                a.Item.BarCode,
                a.Item.IsSerialized,
                a.Item.IsAssembly,
                IsOverstockingAllowed = _itemActionRepo.GetByIdQueryable(a.Id, new[] { "ItemActionList.PurchaseOrders" }).ItemActionList.PurchaseOrders.FirstOrDefault().ApexOrderNumber == null &&
                                        _itemActionRepo.GetByIdQueryable(a.Id, new[] { "ItemActionList.PurchaseOrders" }).ItemActionList.PurchaseOrders.FirstOrDefault().CreatedFromDailyUse == false &&
                                        ((int)_itemActionRepo.GetByIdQueryable(a.Id, new[] { "ItemActionList.PurchaseOrders" }).ItemActionList.PurchaseOrders.FirstOrDefault().Status <= 200 ||
                                          _itemActionRepo.GetByIdQueryable(a.Id, new[] { "ItemActionList.PurchaseOrders" }).ItemActionList.PurchaseOrders.FirstOrDefault().Status == PurchaseOrderStatus.Rejected) &&
                                         (a.Item.IsQuoted ||
                                          _vendorRepo.GetByIdQueryable(a.Item.VendorId).AllowOverstockOfNonQuotedItems),
                a.SerialNumber,
                a.Rule,
                a.LineNumber,
                a.TotalQuantity,
                a.TotalPrice,
                a.PurchaseTotalPrice,
                a.PurchaseTotalGrossPrice,
                a.AvailableQuantity,
                a.RestockedQuantity,
                a.ReceivedQuantity,
                a.NotReceivedQuantity,
                a.Units,
                a.Version,
                a.LineReference,
                a.ItemActionListId,
                a.ItemActionList.Notes,
                a.Item.HasLotNumbersTracking,
                a.RequestedDeliveryDate,
                a.DeviceId
            })
               .ToList()
               .Select(
                    (o) => new Contracts.Views.ItemActionView
                    {
                        Id = o.Id,
                        ItemId = o.ItemId,
                        ItemName = o.Name,
                        ItemExternalId = o.ExternalId,
                        ItemType = o.Type,
                        PackageQuantity = o.PackageQuantity ?? 1,
                        OwnCategory = categories[o.CategoryId]?.FirstOrDefault(),
                        CustomFieldValues = o.CustomFieldValues.ToSFIViews(legacyCustomFields, o.CustomField1, o.CustomField2, o.CustomField3),
                        Manufacturer = o.ManufacturerName,
                        Vendor = o.VendorName,
                        Description = translations[new { Id = o.ItemId, Locale = locale }]?.FirstOrDefault() ?? translations[new { Id = o.ItemId, Locale = "Default" }]?.FirstOrDefault(),
                        OrderCode = o.OrderCode,
                        ServiceCode = serviceCodes == null ? null : serviceCodes[o.ItemId]?.FirstOrDefault(),
                        BarCode = o.BarCode ?? itemBarCodes[o.ItemId].FirstOrDefault(),
                        SerialNumber = o.SerialNumber,
                        IsSerialized = o.IsSerialized,
                        IsAssembly = o.IsAssembly,
                        IsOverstockingAllowed = o.IsOverstockingAllowed,
                        ItemActionListId = o.ItemActionListId,
                        DeviceId = o.DeviceId,
                        AvailableQuantity = o.AvailableQuantity,
                        RestockedQuantity = o.RestockedQuantity,
                        ReceivedQuantity = o.ReceivedQuantity,
                        NotReceivedQuantity = o.NotReceivedQuantity,
                        TotalQuantity = o.TotalQuantity,
                        Units = o.Units,
                        Version = o.Version,
                        TotalPrice = o.TotalPrice,
                        PurchaseTotalPrice = o.PurchaseTotalPrice,
                        PurchaseTotalGrossPrice = o.PurchaseTotalGrossPrice,
                        Rule = o.Rule,
                        LineNumber = o.LineNumber,
                        LineReference = (o.Notes == null || o.Notes.Count == 0) ? o.LineReference : string.Join("; ", o.Notes.Select(x => x.Text)),
                        HasLotNumbersTracking = o.HasLotNumbersTracking,
                        RequestedDeliveryDate = o.RequestedDeliveryDate
                    }
                )
               .OrderBy(n => string.IsNullOrEmpty(sort) ? n.Id : null).Skip(start).Take(max)
               .ToList();


            // Runs only on the page already taken. LegacyFieldValues receives the paged ids and
            // Units side by side, and units[i] is read for result[i]. Units is replaced only when
            // the legacy value is one of the rating types: with ["Stars"], a legacy "Stars"
            // replaces Units and any other value leaves it as it was.
            if (ratingTypeList.Length > 0)
            {
                var unitsArray = result.Select(x => x.Units).ToArray();
                var pagedIds = result.Select(x => x.Id).ToArray();
                var units = _itemActionRepo.LegacyFieldValues(pagedIds, unitsArray, "Units");
                for (var i = 0; i < result.Count; ++i)
                {
                    if (ratingTypeList.Contains(units[i]))
                        result[i].Units = units[i];
                }
            }
            // The page is already an in-memory list, so the returned IQueryable runs any further
            // operators in memory.
            return result.AsQueryable();
        }
    }
}
