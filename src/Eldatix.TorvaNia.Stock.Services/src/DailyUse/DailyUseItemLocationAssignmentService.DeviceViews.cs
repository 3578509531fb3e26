/*
 * Builds the item-location assignment views for one device by merging two sources into one
 * anonymous shape: daily-use assignments from this service's repository (tagged Type 1), and
 * item-location assignments left-joined to their recorded quantities (tagged Type 0). Rows are
 * grouped by Id so a single current record wins per assignment, and deleted winners are dropped.
 * The rest are joined with serialized instance counts and location views, and their quantities are
 * summed. Every source is materialized into an array first, so all joining, grouping and ordering
 * runs in memory.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
    using System.Data.Entity;
    using System.Linq;
    using Eldatix.TorvaNia.Domain.Services;

    public partial class DailyUseItemLocationAssignmentService : StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
    {
        public IQueryable<ItemLocationAssignmentView> GetEntitiesViews(string deviceId)
        {
            // All location quantities are loaded without a filter and are matched to assignments
            // later by Id and version.
            var locationQuantities = _locationQuantityRepository.Get().AsNoTracking().ToArray();
            var locationViews = _dailyUseStockLocationService.GetEntitiesIncludedViews(deviceId).ToArray();

            // Holds the Ids of the device's locations so only daily-use assignments stored at
            // those locations are kept; the HashSet keeps each Contains check constant time.
            var deviceLocations = new System.Collections.Generic.HashSet<string>(_dailyUseStockLocationService.GetEntitiesViews(deviceId).Select(x => x.Id));

            // Type = 1 marks these rows so the grouping below can prefer them on ties and read
            // their Version as the edit version.
            var assignmentViews = Repository.Get().AsNoTracking()
                .ToArray()                      // Hack for .AsNoTracking() limitation with just-materialized list
                .Select(assignment =>
                    new
                    {
                        assignment.Id,
                        assignment.Version,
                        assignment.Quantity,
                        assignment.MaxQuantity,
                        assignment.Rule,
                        assignment.ItemId,
                        assignment.LocationId,
                        assignment.LastInventory,
                        assignment.LastRestock,
                        assignment.ChangeReason,
                        assignment.IsDeleted,
                        assignment.LotNumber,
                        assignment.PendingSynchronization,
                        OrderVersion = assignment.LinkedEntityVersion,
                        Type = 1
                    }).AsEnumerable().Where(a => deviceLocations.Contains(a.LocationId)).ToArray();

            var itemLocationAssignmentsQuery = _itemLocationAssignmentRepository.Get().AsNoTracking();
            // With a null deviceId no device filter is applied, so assignments from every device
            // are loaded.
            if (deviceId != null)
            {
                itemLocationAssignmentsQuery = itemLocationAssignmentsQuery.Where(x => x.Location.StorageDevice.DeviceId == deviceId);
            }

            // This is a left join on both Id and version: an assignment with no matching quantity
            // row still appears, with Quantity 0 and null inventory, restock, reason and
            // OrderVersion. An assignment matched by several quantity rows appears once per row.
            var itemLocationAssignments =
                (from assignment in itemLocationAssignmentsQuery.ToArray()
                join quantity in locationQuantities
                    on new { assignment.Id, assignment.Version } equals new { Id = quantity.ItemLocationAssignmentId, Version = quantity.LinkedEntityVersion }
                    into quantities
                from quantity in quantities.DefaultIfEmpty()
                select new
                {
                    assignment.Id,
                    assignment.Version,
                    Quantity = quantity?.Quantity ?? 0,
                    assignment.MaxQuantity,
                    assignment.Rule,
                    assignment.ItemId,
                    assignment.LocationId,
                    LastInventory = quantity?.LastInventory,
                    LastRestock = quantity?.LastRestock,
                    ChangeReason = quantity?.ChangeReason,
                    assignment.IsDeleted,
                    LotNumber = (string)null,
                    PendingSynchronization = false,
                    OrderVersion = quantity?.LinkedEntityVersion,
                    Type = 0,
                }).ToArray();

            // Serialized instance counts are keyed by item and location and are added to the
            // stored quantity further down.
            var serializedItemCounts = _serializedItemInstanceService.GetSerializedInstancesCounts(deviceId).ToArray();

            var assignmentsViewsWithSerialsQuantity =
                from assignment in assignmentViews.Concat(itemLocationAssignments)
                group assignment by assignment.Id
                into assignmentGroup
                select new
                {
                    // The winner is a pending daily-use row first, then the row with the highest
                    // OrderVersion, then Type 1 over Type 0; for example, a Type 0 row with
                    // OrderVersion 5 beats a non-pending Type 1 row with version 4, and a null
                    // OrderVersion sorts last. EditVersion comes from a Type 1 row when one
                    // exists, otherwise from the group's first row.
                    Current = assignmentGroup.OrderByDescending(item => item.PendingSynchronization)
                        .ThenByDescending(item => item.OrderVersion)
                        .ThenByDescending(item => item.Type)
                        .FirstOrDefault(),
                    EditVersion = (assignmentGroup.FirstOrDefault(item => item.Type == 1) ?? assignmentGroup.First()).Version
                }
                into current
                where !current.Current.IsDeleted
                join instance in serializedItemCounts
                    on new {current.Current.ItemId, current.Current.LocationId} equals
                    new {instance.ItemId, instance.LocationId} into instances
                join location in locationViews on current.Current.LocationId equals location.Id into locations
                select new { assignment = current, instances, locations };

            // The first SelectMany drops any assignment whose location is missing from
            // locationViews. DefaultIfEmpty keeps one row with a null instance when there is no
            // serialized count. For example, a stored quantity of 3 with 2 serialized instances
            // gives 5.
            return assignmentsViewsWithSerialsQuantity
                .SelectMany(a => a.locations, (a, location) => new { a, location })
                .SelectMany(a => a.a.instances.DefaultIfEmpty(), (a, instance) => new { a, instance })
                .Select(a => new
                {
                    assignment = a.a.a.assignment,
                    instance = a.instance,
                    location = a.a.location,
                    quantity = a.a.a.assignment.Current.Quantity + (a.instance?.Count ?? 0)
                })
                .Select(a => new ItemLocationAssignmentView
                {
                    Id = a.assignment.Current.Id,
                    Version = a.assignment.EditVersion,
                    SerialNumbers = a.instance?.SerialNumbers,
                    Quantity = a.quantity,
                    MaxQuantity = a.assignment.Current.MaxQuantity,
                    Rule = a.assignment.Current.Rule,
                    ItemId = a.assignment.Current.ItemId,
                    LocationId = a.assignment.Current.LocationId,
                    LastInventory = a.assignment.Current.LastInventory,
                    LastRestock = a.assignment.Current.LastRestock,
                    ChangeReason = a.assignment.Current.ChangeReason,
                    Location = a.location,
                    LotNumber = a.assignment.Current.LotNumber
                }).OrderForQuantities().AsQueryable();
        }
    }
}
