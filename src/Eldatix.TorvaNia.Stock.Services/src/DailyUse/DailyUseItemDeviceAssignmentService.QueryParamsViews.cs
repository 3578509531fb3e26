/*
 * Builds one list of item-to-device assignment views by merging daily-use assignment records with
 * base item-device assignments. Both sources are filtered by the optional device and item ids,
 * loaded into memory, projected to the same anonymous shape tagged Type 1 (daily-use) or 0 (base),
 * and grouped by Id so each id yields one current record. That record is joined in memory with
 * items and devices and given barcodes, optional localized descriptions and the global consignment
 * setting.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.QueryParams;
using Eldatix.TorvaNia.Stock.Lookups;
using ItemDeviceAssignment = Eldatix.TorvaNia.Stock.ItemDeviceAssignment;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemDeviceAssignmentService : StockEntityService<Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemDeviceAssignment>, IDailyUseItemDeviceAssignmentService
    {
        /// <summary>
        /// The returned IQueryable wraps objects already in memory, so further operators run as
        /// LINQ to Objects, not SQL. The inner joins drop any assignment whose item or device id
        /// has no match.
        /// </summary>
        public IQueryable<ItemDeviceAssignmentView> GetEntitiesIncludedViews(ItemDeviceAssignmentQueryParams queryParams)
        {
            // The locale both limits which translations are loaded and picks the preferred
            // description, with "Default" as fallback.
            var locale = Thread.CurrentPrincipal.GetLocale();
            var dailyUseAssignments = Repository.Get().AsNoTracking();
            // A null id leaves that source unfiltered, so with neither id set every assignment row
            // is loaded.
            if (queryParams.DeviceId != null)
            {
                dailyUseAssignments = dailyUseAssignments.Where(x => x.DeviceId == queryParams.DeviceId);
            }

            if (queryParams.ItemId != null)
            {
                dailyUseAssignments = dailyUseAssignments.Where(x => x.ItemId == queryParams.ItemId);
            }
            
            // ToArray runs the query before projecting. The daily-use OrderVersion comes from
            // LinkedEntityVersion, so it can be compared with the base assignment's own Version.
            var dailyUseViews = dailyUseAssignments.ToArray().Select(assignment => new
            {
                Id = assignment.Id,
                Version = assignment.Version,
                ItemId = assignment.ItemId,
                DeviceId = assignment.DeviceId,
                MaxQuantity = assignment.MaxQuantity,
                MinQuantity = assignment.MinQuantity,
                OrderPoint = assignment.OrderPoint,
                IsConsignment = assignment.IsConsignment,
                ServiceAddonInformation = assignment.ServiceAddonInformation,
                IsDeleted = assignment.IsDeleted,
                PendingSynchronization = assignment.PendingSynchronization,
                OrderVersion = assignment.LinkedEntityVersion,
                Type = 1,
            }).ToArray();
            
            var itemDeviceAssignments = _itemDeviceAssignmentRepository.Get().AsNoTracking();
            if (queryParams.DeviceId != null)
            {
                itemDeviceAssignments = itemDeviceAssignments.Where(x => x.DeviceId == queryParams.DeviceId);
            }

            if (queryParams.ItemId != null)
            {
                itemDeviceAssignments = itemDeviceAssignments.Where(x => x.ItemId == queryParams.ItemId);
            }
            
            // Base assignments never count as pending, and their OrderVersion is their own
            // Version.
            var itemDeviceAssignmentViews = itemDeviceAssignments.ToArray().Select(assignment => new
            {
                Id = assignment.Id,
                Version = assignment.Version,
                ItemId = assignment.ItemId,
                DeviceId = assignment.DeviceId,
                MaxQuantity = assignment.MaxQuantity,
                MinQuantity = assignment.MinQuantity,
                OrderPoint = assignment.OrderPoint,
                IsConsignment = assignment.IsConsignment,
                ServiceAddonInformation = assignment.ServiceAddonInformation,
                IsDeleted = assignment.IsDeleted,
                PendingSynchronization = false,
                OrderVersion = assignment.Version,
                Type = 0,
            }).ToArray();
            
            var allViews = dailyUseViews.Concat(itemDeviceAssignmentViews);
            // A daily-use record and a base assignment with the same Id fall into one group, which
            // later yields a single view.
            var groupedAssignments = allViews.GroupBy(a => a.Id).ToArray();
            var itemIds = groupedAssignments
                .SelectMany(x => x.Select(y => y.ItemId)).Distinct().ToArray();
            
            ILookup<(string ItemId, string CultureCode), string> translations = null;
            // Without this flag translations stays null and every Description is null.
            if (queryParams.IncludeTranslations.GetValueOrDefault())
            {
                var itemTranslations = _itemTranslationRepository.Get().AsNoTracking()
                    .Where(t => t.TranslationEntry.CultureCode == locale || t.TranslationEntry.CultureCode == "Default")
                    .Where(t =>
                        t.Item.Status == ItemStatus.Approved ||
                        t.Item.Status == ItemStatus.Active ||
                        t.Item.Status == ItemStatus.Blocked||
                         t.Item.Status == ItemStatus.Stocked ||
                         t.Item.Status == ItemStatus.NotAvailable);
                // The id filter goes into SQL only under 1000 ids; with 1000 or more, translations
                // for every item with one of the listed statuses are loaded.
                if (itemIds?.Length < 1000)
                {
                    itemTranslations = itemTranslations.Where(t => itemIds.Contains(t.ItemId));
                }

                var queryResult = itemTranslations
                    .Select(t => new { t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation })
                    .AsEnumerable();
                // A lookup returns an empty sequence for a missing key, so FirstOrDefault below
                // yields null instead of throwing.
                translations = queryResult.ToLookup(t => (t.ItemId, t.CultureCode), t => t.Translation);
            }

            // ToLookup runs this query at once; these barcodes are used only when the item's
            // vendor item has none.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get()
                .Where(x => x.CodeType == CodeType.BarCode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);

            // Items and devices are read in full and joined in memory.
            var items = _itemRepository.Get()
                .AsNoTracking()
                .AsEnumerable();

            var deviceList = _deviceRepository.Get().AsNoTracking().AsEnumerable();
            // Single throws unless exactly one settings row exists; when consignments are off,
            // every view reports IsConsignment false.
            var isConsignmentAllowed = _settings.Get().Single().AreConsignmentsAllowed;
                        
            // Current is picked by pending flag, then OrderVersion, then Type. Example: daily-use
            // (pending, OrderVersion 3) against base (Version 5) picks daily-use because it is
            // pending; if neither is pending, base wins with 5 over 3; on equal versions daily-use
            // wins with Type 1. EditVersion takes the daily-use record's Version when there is
            // one. Groups whose current record is deleted are dropped.
            var result = groupedAssignments.Select(group => new
                    {
                        Current = group.OrderByDescending(item => item.PendingSynchronization)
                            .ThenByDescending(item => item.OrderVersion)
                            .ThenByDescending(item => item.Type)
                            .FirstOrDefault(),
                        EditVersion = (group.FirstOrDefault(item => item.Type == 1) ?? group.FirstOrDefault()).Version
                    })
                    .Where(instance => !instance.Current.IsDeleted)
                    .Join(
                items,
                assignment => assignment.Current.ItemId,
                item => item.Id,
                (assignment, item) => new
                {
                    assignment, 
                    item
                })
                .Join(
                    deviceList,
                    a => a.assignment.Current.DeviceId,
                    device => device.Id,
                    (a, device) => new
                    {
                        a,
                        device
                    })
                .Select(a => new ItemDeviceAssignmentView()
                {
                    Id = a.a.assignment.Current.Id,
                    Version = a.a.assignment.EditVersion,
                    MinQuantity = a.a.assignment.Current.MinQuantity,
                    MaxQuantity = a.a.assignment.Current.MaxQuantity,
                    OrderPoint = a.a.assignment.Current.OrderPoint,
                    IsConsignment = isConsignmentAllowed ? a.a.assignment.Current.IsConsignment : false,
                    ServiceAddonInformation = a.a.assignment.Current.ServiceAddonInformation,
                    ItemId = a.a.assignment.Current.ItemId,
                    ItemExternalId = a.a.item.ExternalId,
                    Item = a.a.item,
                    OrderCode = a.a.item.VendorItem?.OrderCode,
                    BarCode = a.a.item.VendorItem?.BarCode ?? itemBarCodes[a.a.item.Id].FirstOrDefault(),
                    Description = translations?[(a.a.assignment.Current.ItemId, locale)]?.FirstOrDefault() ?? translations?[(a.a.assignment.Current.ItemId, "Default")]?.FirstOrDefault(),
                    DeviceId = a.a.assignment.Current.DeviceId,
                    Device = a.device,
                    UnitOfMeasure = a.a.item.Units.DispenseUnit,
                }).AsQueryable();
            
            return result;
        }
    }
}
