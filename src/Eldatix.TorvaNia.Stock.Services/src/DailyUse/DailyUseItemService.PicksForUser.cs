/*
 * Builds the list of items a user still holds on a device, derived from that user's picks. Open
 * picks are read first, with their physical cost allocation. Inventory item details, translated
 * descriptions, serial due dates and fallback bar codes are then loaded and joined to them in
 * memory. Rows for the same item external id, allocation value, due date and level are merged by
 * summing their quantities. The returned queryable wraps an in-memory sequence, so any further
 * operators a caller applies run in memory.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using DailyUseCodeEntityType = Eldatix.TorvaNia.Stock.Lookups.CodeType;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        public IQueryable<PicksForUserView> GetPicksForUser(string deviceId, string userName)
        {
            // The locale selects the description translation, and "Default" is the fallback when
            // no translation exists for it.
            var locale = Thread.CurrentPrincipal.GetLocale();

            // A pick is kept only while something is still outstanding: quantity minus
            // ReturnedQuantity (null counted as 0) minus the sum of its returned-quantity rows.
            // For example, quantity 5, ReturnedQuantity 1 and returned rows 2 and 1 leave 1, so
            // the pick stays; returns totalling 5 drop it.
            var query = (from pick in _pickRepository.Get()
                         let returnables = pick.ReturnedQuantities.Any() ? pick.ReturnedQuantities.Sum(q => q.Quantity) : 0
                         where
                             pick.DeviceId == deviceId &&
                             pick.UserName == userName &&
                             pick.Quantity - ((pick.ReturnedQuantity ?? 0) + returnables) > 0
                         select new
                         {
                             ItemId = pick.ItemId,
                             SerialNumber = pick.SerialNumber,
                             Quantity = pick.Quantity,
                             ReturnedQuantity = (pick.ReturnedQuantity ?? 0) + returnables,
                             PhysicalCa = pick.CostAllocations.Where(y => y.IsPhysical).Select(y => new
                             {
                                 y.DefinitionValue, 
                                 y.Value, 
                                 y.LevelId, 
                                 y.LevelName
                             }).FirstOrDefault()
                         }).ToArray();

            // These ids narrow the item and translation queries below.
            var itemIds = query.Select(x => x.ItemId).Distinct().ToArray();
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var items = _repository.Get().Where(x => x.Type == ItemType.Inventory);
            var itemTranslations = _itemTranslationRepository.Get()
                .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default");

            // The filter is applied only below 1000 ids; otherwise all inventory items and
            // matching translations are loaded, and the join later discards unrelated items.
            if (itemIds.Length < 1000)
            {
                items = items.Where(x => itemIds.Contains(x.Id));
                itemTranslations = itemTranslations.Where(t => itemIds.Contains(t.ItemId));
            }

            var itemsTemp = items.Select(x => new
            {
                x.Id,
                x.ExternalId,
                x.Name,
                CategoryName = x.Category.Name,
                x.Type,
                x.CustomFieldValues,
                x.CustomField1,
                x.CustomField2,
                x.CustomField3,
                x.PackageQuantity,
                VendorName = x.VendorItem.VendorName,
                ManufacturerName = x.ManufacturerItem.ManufacturerName,
                x.VendorItem.OrderCode,
                ServiceCode = x.HasServiceCalibration ? x.ServiceCalibration.Code : null,
                x.VendorItem.BarCode,
                x.IsAssembly
            }).ToArray();

            // The lookup is keyed by item and culture, and a missing key yields an empty sequence,
            // so FirstOrDefault gives null rather than throwing.
            var translations = itemTranslations
                .Select(t => new
                {
                    ItemId = t.ItemId,
                    CultureCode = t.TranslationEntry.CultureCode,
                    Translation = t.TranslationEntry.Translation
                })
                .ToLookup(t => new { t.ItemId, t.CultureCode }, t => t.Translation);

            // This stays null when no pick is serialized, and the null-conditional access below
            // then leaves DueDate null.
            ILookup<(string, string), DateTimeOffset?> serializedInstances = null;
            if (query.Any(x => x.SerialNumber != null))
            {
                serializedInstances = _serializedItemInstanceService
                    .GetEntitiesViews(deviceId, null, null)
                    .ToLookup(x => (x.ItemId, x.SerialNumber), x => x.DueDate);
            }

            // Code-entity bar codes are used only when the item's vendor item has no bar code of
            // its own.
            var itemBarCodes = _dailyUseCodeEntityRepository
                .Get().Where(x => x.CodeType == DailyUseCodeEntityType.BarCode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);

            // The inner join drops picks whose item is not of inventory type.
            var result = (from pick in query            
                join item in itemsTemp 
                on pick.ItemId equals item.Id
                select new PicksForUserView
                {
                    Id = item.Id,
                    ItemExternalId = item.ExternalId,
                    ItemName = item.Name,
                    Description = translations[new { ItemId = item.Id, CultureCode = locale }].FirstOrDefault() ??
                                  translations[new { ItemId = item.Id, CultureCode = "Default" }].FirstOrDefault(),
                    OwnCategory = item.CategoryName,
                    ItemType = item.Type,
                    CustomFieldValues = item.CustomFieldValues.ToSFIViews(legacyCustomFields, item.CustomField1, item.CustomField2, item.CustomField3),
                    PackageQuantity = item.PackageQuantity ?? 1,
                    Vendor = item.VendorName,
                    Manufacturer = item.ManufacturerName,
                    OrderCode = item.OrderCode,
                    ServiceCode = item.ServiceCode,
                    BarCode = item.BarCode ?? itemBarCodes[item.Id].FirstOrDefault(),
                    Quantity = pick.Quantity - pick.ReturnedQuantity,
                    DefinitionValue = pick.PhysicalCa?.DefinitionValue ?? pick.PhysicalCa?.Value,
                    LevelId = pick.PhysicalCa?.LevelId,
                    LevelName = pick.PhysicalCa?.LevelName,
                    DueDate = serializedInstances?[(pick.ItemId, pick.SerialNumber)].FirstOrDefault(),
                    IsAssembly = item.IsAssembly
                })
                .GroupBy(x => new
                {
                    x.ItemExternalId,
                    x.DefinitionValue,
                    x.DueDate,
                    x.LevelName
                })
                .Select(x =>
                {
                    // The first row of each group stands for the whole group, including its Id and
                    // description, and only its quantity is replaced. Two rows with outstanding 2
                    // and 3 therefore become one row with 5.
                    var pick = x.First();
                    pick.Quantity = x.Sum(y => y.Quantity);

                    return pick;
                })
                .AsQueryable();

            // The query has already run by this point, and the result holds merged rows.
            return result;
        }
    }
}
