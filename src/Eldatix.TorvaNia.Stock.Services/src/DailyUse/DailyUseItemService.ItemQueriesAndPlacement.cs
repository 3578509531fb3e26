/*
 * Answers item queries for the daily-use stock area and records placement events. Restock
 * locations are grouped and then ordered using the device's restock sort type. Item list views are
 * projected from the database and finished in memory with localized descriptions and custom
 * fields. Category queries include every descendant category. Placement events are split into one
 * call per serial number. Where a result is built after AsEnumerable and then wrapped with
 * AsQueryable, any further query operators run in memory rather than in the database.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Data.Entity;
using System.Threading;

using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.DailyUse;

using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Infrastructure;

using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {

        public IQueryable<ItemLocationForRestockView> GroupAndOrderItemLocationsForRestock(string deviceId, IEnumerable<ItemLocationForRestockView> locations)
        {
            // Group IDs are set on the passed locations first, and the same sequence is then
            // ordered with the same sort type.
            var restockSortType = GetRestockSortType(deviceId);
            _locationIteratorService.CalculateGroupIDs(locations, restockSortType);
            return _locationIteratorService.OrderLocations(locations, restockSortType);
        }

        /// <summary>
        /// A negative quantity is subtracted from the total, and a missing total counts as
        /// int.MaxValue. On coil storage devices the result is rounded down to whole packages; for
        /// example, quantity -3 with total 20 and package 6 gives 17 / 6 * 6 = 12. A non-coil
        /// device gives 17. A non-negative quantity returns the total alone. On the coil path,
        /// packageQuantity must be nonzero or the division throws.
        /// </summary>
        private static int CalculateQuantityForRestock(int quantity, int? totalQuantity, int packageQuantity, bool isCoilStorageDevice)
        {
            if (quantity < 0)
            {
                if (isCoilStorageDevice)
                {
                    var remainingQuantity = (totalQuantity ?? int.MaxValue) + quantity;
                    return remainingQuantity / packageQuantity * packageQuantity;
                }
                else
                {
                    return (totalQuantity ?? int.MaxValue) + quantity;
                }
            }
            else
            {
                return totalQuantity ?? int.MaxValue;
            }
        }

        public IQueryable<ItemLocationAsssigmentForListView> GetItemLocationAsssigmentForListView()
        {
            var locale = Thread.CurrentPrincipal.GetLocale();
            var customFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            // Only translations in the caller's locale or "Default" are loaded, and only for items
            // in the four online statuses. They are keyed in memory by (ItemId, CultureCode). A
            // missing key yields an empty sequence, so FirstOrDefault returns null instead of
            // throwing.
            var translations = _itemTranslationRepository.Get()
                .AsNoTracking()
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                .Where(t => t.Item.Status == ItemStatus.Online || t.Item.Status == ItemStatus.KitOnline || t.Item.Status == ItemStatus.OnlineOnly || t.Item.Status == ItemStatus.KitOnlineOnly)
                .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation }).AsEnumerable()
                .ToLookup(t => (t.ItemId, t.CultureCode), t => t.Translation);

            // The anonymous projection runs in the database. The view is built after AsEnumerable
            // because the lookup and ToSFIViews are in-memory calls.
            return _repository.Get()
                .AsNoTracking()
                .Where(s => s.Status == ItemStatus.Online || s.Status == ItemStatus.KitOnline || s.Status == ItemStatus.OnlineOnly || s.Status == ItemStatus.KitOnlineOnly)
                .Select(i => new
                {
                    i.Id,
                    i.ExternalId,
                    i.Name,
                    i.Type,
                    i.VendorItem,
                    i.ManufacturerItem,
                    i.Category,
                    i.IsSerialized,
                    i.PackageQuantity,
                    i.CustomFieldValues,
                    i.CustomField1,
                    i.CustomField2,
                    i.CustomField3,
                    i.Units,

                    i.ServiceCalibration.Code,
                }).AsEnumerable().Select(item => new ItemLocationAsssigmentForListView
                {
                    Id = item.Id,
                    ExternalId = item.ExternalId,
                    Name = item.Name,
                    Description = translations[(item.Id, locale)].FirstOrDefault() ?? translations[(item.Id, "Default")].FirstOrDefault(),
                    Type = item.Type,
                    VendorItem = item.VendorItem,
                    ManufacturerItem = item.ManufacturerItem,
                    Category = item.Category,
                    IsSerialized = item.IsSerialized,
                    PackageQuantity = item.PackageQuantity ?? 1,
                    CustomFieldValues = item.CustomFieldValues.ToSFIViews(customFields, item.CustomField1, item.CustomField2, item.CustomField3),
                    Units = item.Units,

                    ServiceCalibration = new ServiceCalibration { Id = Guid.NewGuid().ToString(), Code = item.Code }
                }).AsQueryable();
        }

        public IQueryable<Item> Get()
        {
            return _repository.Get();
        }

        public IQueryable<Item> GetItemsFromCategory(string itemCategoryId)
        {
            HashSet<string> ids = null;

            // A null category returns all items. Otherwise Single throws unless exactly one
            // category has that id.
            if (itemCategoryId != null)
            {
                var category = _itemCategoryService.Get().Single(itemCategory => itemCategory.Id == itemCategoryId);
                ids = new HashSet<string>(GetCategoryIds(category));
            }

            return itemCategoryId == null ? Get() : Get().Where(item => ids.Contains(item.CategoryId));
        }

        /// <summary>
        /// Walks depth-first with each parent before its children; for example, A with children B
        /// (child D) and C yields A, B, D, C.
        /// </summary>
        private static IEnumerable<string> GetCategoryIds(ItemCategory category)
        {
            return new[] { category.Id }.Concat(category.Children.SelectMany(GetCategoryIds));
        }

        public IEnumerable<ItemLocationCountView> GetItemLocationCountViews(IReadOnlyCollection<string> itemIds, string deviceId)
        {
            // Only items with at least one assignment on the device appear. Items with none are
            // absent rather than reported with Count 0.
            return _dailyUseItemLocationAssignmentService
                .GetEntitiesViews(deviceId)
                .Where(assignment => itemIds.Contains(assignment.ItemId))
                .GroupBy(assignment => assignment.ItemId)
                .Select(group => new ItemLocationCountView { ItemId = group.Key, Count = group.Count() });
        }

        public string[] GetMatchingItemsIds(string itemId)
        {
            var catalogId = _repository.Get(itemId)?.CatalogId;

            // An unknown item or an item without a catalog id yields an empty array.
            if (string.IsNullOrEmpty(catalogId))
            {
                return new string[] { };
            }

            return _dailyUseMatchingItemsRepository.GetOrParseMachingItems(catalogId);
        }

        public void AddPlacementEvent(ItemLocationAssignmentView locationAssignment, ItemDeviceAssignmentView deviceAssignment,
            Dictionary<string, string> instanceLotNumbers)
        {
            // Custom field definitions are fetched once here and passed to every per-serial call.
            var customFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var sfiCustomItemFields = _itemCustomFieldValueService.GetSfiItemCustomFields(customFields);

            if (locationAssignment.SerialNumbers != null && locationAssignment.SerialNumbers.Count() > 0)
            {
                //add multiple events if there are more than one serial
                var index = 0;
                foreach (var serial in locationAssignment.SerialNumbers)
                {
                    // Each serial gets its own event with an index counting from 0. The serial's
                    // lot number is used when the dictionary has one. For example, serials S1, S2
                    // with lots {S2: L9} give (0, S1, null) and (1, S2, L9).
                    AddPlacementEvent(locationAssignment, deviceAssignment, index++, serial,
                        instanceLotNumbers?.ContainsKey(serial) == true ? instanceLotNumbers[serial] : null, sfiCustomItemFields, customFields);
                }
            }
            else
            {
                // With no serials, a single event is added with index 0 and no serial or lot
                // number.
                AddPlacementEvent(locationAssignment, deviceAssignment, 0, null, null, sfiCustomItemFields, customFields);
            }
        }
    }
}
