/*
 * Builds location assignment views for one device by merging two assignment sources: records from
 * this service's own repository and records from a separate local assignment repository. Both
 * sources are filtered the same way by item, location and rule. The combined records are reduced
 * to a single winner per Id and then joined in memory with items, the device's locations and
 * serialized instance counts. The result is an in-memory sequence wrapped as IQueryable, so
 * further query operators run as LINQ to Objects rather than against a store.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using Infrastructure;
    using System;
    using System.Linq;
    using System.Security.Principal;
    using System.Threading;
    using Domain.Model;
    using Domain.Services;
    using Contracts.DailyUse.Services;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Contracts.DailyUse.Views;
    using Lookups;
    using Crosscutting;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Extensions;
    using Eldatix.TorvaNia.Stock.Extensions;
    using Security;

    public partial class DailyUseItemLocationAssignmentService : StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
    {
        /// <summary>
        /// A null itemId, locationId or rule means no filter on that field. The deviceId is always
        /// applied, through the location lookup and the StorageDevice.DeviceId check in the final
        /// join.
        /// </summary>
        public IQueryable<LocationAssignmentView> GetItemAssignmentViews(string deviceId, string itemId, string locationId, LocationAssignmentRule? rule)
        {
            // The locale comes from the current thread principal and is used only to pick the
            // localized item description.
            var locale = Thread.CurrentPrincipal.GetLocale();
            var locations = _dailyUseStockLocationService.GetEntitiesIncludedViews(deviceId, locationId).AsEnumerable();

            // All location quantity rows are loaded unfiltered into memory, because the join below
            // runs on the client.
            var itemLocationQuantities = _locationQuantityRepository.Get().ToArray();

            IQueryable<DailyUseItemLocationAssignment> assignmentsQuery = Repository.Get();
            if (itemId != null)
            {
                assignmentsQuery = assignmentsQuery.Where(a => a.ItemId == itemId);
            }

            if (locationId != null)
            {
                assignmentsQuery = assignmentsQuery.Where(a => a.LocationId == locationId);
            }

            if (rule != null)
            {
                assignmentsQuery = assignmentsQuery.Where(a => a.Rule == rule.Value);
            }

            // Repository records are tagged Type 1 and take OrderVersion from LinkedEntityVersion.
            // Both values are used as tie-breakers when duplicates are merged.
            var remoteAssignments = assignmentsQuery.ToArray().Select(assignment => new
            {
                assignment.Id,
                assignment.Quantity,
                assignment.MaxQuantity,
                assignment.Rule,
                assignment.LotNumber,
                assignment.LocationId,
                assignment.ItemId,
                assignment.IsDeleted,
                assignment.PendingSynchronization,
                OrderVersion = assignment.LinkedEntityVersion,
                Type = 1
            }).ToArray();
            var localAssignmentsQuery = _itemLocationAssignmentRepository.Get();
            if (itemId != null)
            {
                localAssignmentsQuery = localAssignmentsQuery.Where(a => a.ItemId == itemId);
            }

            if (locationId != null)
            {
                localAssignmentsQuery = localAssignmentsQuery.Where(a => a.LocationId == locationId);
            }

            if (rule != null)
            {
                localAssignmentsQuery = localAssignmentsQuery.Where(a => a.Rule == rule.Value);
            }

            // GroupJoin followed by SelectMany with DefaultIfEmpty is a left join on Id and
            // Version. The matched quantity is never projected, so an assignment yields one row
            // per matching quantity row, or one row if none match. These duplicate rows collapse
            // in the grouping below. Local rows are never pending, have no version and are tagged
            // Type 0.
            var localAssignments = localAssignmentsQuery.ToArray()
                .GroupJoin(
                    itemLocationQuantities,
                    assignment => new { assignment.Id, assignment.Version },
                    quantity => new { Id = quantity.ItemLocationAssignmentId, Version = quantity.LinkedEntityVersion },
                    (assignment, quantities) => new { assignment, quantities })
                .SelectMany(
                    a => a.quantities.DefaultIfEmpty(),
                    (a, quantity) => new
                    {
                        a.assignment.Id,
                        a.assignment.Quantity,
                        a.assignment.MaxQuantity,
                        a.assignment.Rule,
                        a.assignment.LotNumber,
                        a.assignment.LocationId,
                        a.assignment.ItemId,
                        a.assignment.IsDeleted,
                        PendingSynchronization = false,
                        OrderVersion = (int?)null,
                        Type = 0
                    })
                .ToArray();

            // For each Id, a pending record wins first, then the higher OrderVersion, then Type.
            // Null versions sort lowest, so a remote record with version 3 beats a local one with
            // null. On a full tie, remote (1) beats local (0). Deletion is checked only after the
            // winner is chosen, so a deleted winner hides every other record with that Id. This
            // sequence is deferred until the result is enumerated.
            var allAssignments =
            remoteAssignments
                .Concat(
                    localAssignments)
                .GroupBy(item => item.Id)
                .Select(group => group.OrderByDescending(item => item.PendingSynchronization)
                                      .ThenByDescending(item => item.OrderVersion)
                                      .ThenByDescending(item => item.Type)
                                      .FirstOrDefault()).Where(instance => !instance.IsDeleted);

            // The item ids are taken from both sources before deduplication and deletion
            // filtering. They can therefore include items whose only assignment ends up dropped.
            var itemIds = localAssignments.Select(x => x.ItemId).Concat(remoteAssignments.Select(x => x.ItemId)).Distinct().ToArray();
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var serializedItemCounts = _serializedItemInstanceService.GetSerializedInstancesCounts(deviceId, itemIds).ToArray();

            // Joining into a group and then reading it without DefaultIfEmpty acts as an inner
            // join. An assignment whose item or location is missing, or whose location belongs to
            // another device, is dropped. Serialized counts use a left join, so when no count row
            // exists the quantity stays at assignment.Quantity. For example, a quantity of 5 with
            // a count of 2 gives 7.
            var assignmentViewsQuery =
                from assignment in allAssignments
                join item in _itemRepository.Get().AsEnumerable() on assignment.ItemId equals item.Id into items
                from item in items
                join location in locations on assignment.LocationId equals location.Id into matchingLocations
                from location in matchingLocations
                where location.StorageDevice.DeviceId == deviceId
                join instance in serializedItemCounts
                    on new { assignment.ItemId, assignment.LocationId } equals new { instance.ItemId, instance.LocationId } into instances
                from instance in instances.DefaultIfEmpty()
                let quantity = assignment.Quantity + (instance?.Count ?? 0)
                select new LocationAssignmentView
                {
                    // The description falls back from the locale translation to the "Default"
                    // culture entry. Coil devices count as open storage as well as coil.
                    // ServiceCode is null unless the item has service calibration.
                    Id = assignment.Id,
                    PhysicalQuantity = quantity,
                    PhysicalMaxQuantity = assignment.MaxQuantity,
                    UnitOfMeasure = item.Units.DispenseUnit,
                    StorageModuleId = location.StorageModule?.Id,
                    StorageModuleName = location.StorageModule?.Name,
                    StockLocationId = location.Id,
                    StockLocationName = location.DisplayName,
                    StockLocationRule = assignment.Rule,
                    StorageDeviceId = location.StorageDevice.Id,
                    StorageDevice = location.StorageDevice.Name,
                    LocationDimension = location.Dimension,
                    LocationPosition = new Dimension
                    {
                        X = location.X,
                        Y = location.Y,
                        Z = location.Z
                    },
                    LotNumber = assignment.LotNumber,
                    HasLotNumbersTracking = item.HasLotNumbersTracking,
                    IsOpenStorageDevice = location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice || location.StorageDevice.DeviceType == DeviceType.Coil,
                    IsCoilStorageDevice = location.StorageDevice.DeviceType == DeviceType.Coil,
                    Capabilities = (long)location.StorageDevice.Capabilities,
                    Status = location.Status,
                    ItemId = item.Id,
                    ItemExternalId = item.ExternalId,
                    ItemName = item.Name,
                    ItemType = item.Type,
                    Description = item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)?.TranslationEntry.Translation
                                  ?? item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")?.TranslationEntry.Translation,
                    Manufacturer = item.ManufacturerItem?.ManufacturerName,
                    Vendor = item.VendorItem?.VendorName,
                    OwnCategory = item.Category?.Name,
                    OrderCode = item.VendorItem?.OrderCode,
                    BarCode = item.VendorItem?.BarCode,
                    PackageQuantity = item.PackageQuantity,
                    ServiceCode = item.HasServiceCalibration ? item.ServiceCalibration.Code : null,
                    CustomFieldValues = item.CustomFieldValues.ToSFIViews(legacyCustomFields, item.CustomField1, item.CustomField2, item.CustomField3)
                };

            // The queryable only wraps the in-memory pipeline. Every enumeration re-runs the
            // deferred steps, such as the merge and the location sequence, but not the arrays
            // already materialized.
            return assignmentViewsQuery.AsQueryable();
        }
    }
}
