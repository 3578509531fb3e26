/*
 * Reads and updates stock data for daily-use picking, returning and restocking, mostly by
 * embedding raw SQL in LINQ queries over Query and then shaping the rows in memory. The read
 * methods project a summed assignment quantity per item and filter on serialization, assembly
 * package size or a stock option. Several of them overwrite PageSize, PageIndex or CountOnly on
 * the query object the caller passes in. GetAvailableItemsAsync(ViewModeQuery, …) chains the
 * pickable and returnable readers and intersects their results. SaveLocationQuantitiesAsync ends
 * by calling HasReturnableItemsAsync for return-module devices. _cacheInstance keeps item
 * translations and paged serialized-instance results between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Commads;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Queries;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Responses;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Caching;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Services;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services.Commands;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services.Queries;
using Eldatix.TorvaNia.Crosscutting;
using Eldatix.TorvaNia.Stock.Caching;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using UnitOfMeasure = Eldatix.TorvaNia.Domain.Model.Lookups.UnitOfMeasure;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        /// <summary>
        /// Counts open order quantity. For each active, non-deleted, non-expired item it sums the
        /// matching location-assignment quantity and collects the matching serial numbers through
        /// filterAssignments. It then groups the rows by ItemStatus and totals an orderCount for
        /// each status.
        /// </summary>
        public async Task<int> GetPendingOrdersCountAsync(ViewModeQuery query)
        {
            // Pairs each unreserved serial-number assignment with location assignments of the same
            // item. ISNULL turns a missing serial into '', so an assignment whose SerialNumber is
            // NULL matches only those rows, while non-null serials must match exactly. A serial
            // row with no matching assignment survives the LEFT JOIN with a NULL Quantity. A
            // matched row is kept only when the assignment has no DueDate or its DueDate equals
            // the serial row's DueDate.
            const string filterAssignments = @"
                SELECT
                    serialNumbers.ItemId,
                    serialNumbers.SerialNumber,
                    assignments.Quantity
                FROM (
                    SELECT DISTINCT ISA.ItemId
                        , ISA.DueDate
                        , ISNULL(ISA.SerialNumber, '') SerialNumber
                    FROM [Stock].[ItemSerialNumberAssignments] ISA
                    WHERE ISA.Reserved = 0
                ) serialNumbers
                LEFT JOIN [Stock].[ItemLocationAssignments] assignments
                ON assignments.ItemId = serialNumbers.ItemId
                AND (
                    (
                        assignments.SerialNumber IS NULL
                        AND serialNumbers.SerialNumber = ''
                    )
                    OR (
                        assignments.SerialNumber IS NOT NULL
                        AND assignments.SerialNumber = serialNumbers.SerialNumber
                    )
                )
                WHERE assignments.DueDate IS null
                OR assignments.DueDate = serialNumbers.DueDate";

            // Wraps filterAssignments in a CTE and selects the candidate items (IsDeleted 0,
            // IsActive 1, IsExpired 0). Each item comes with the number of its unreserved
            // serial-number assignments, which is 0 when it has none.
            const string filterResult = @"
                ;WITH filteredAssignments (ItemId, SerialNumber, Quantity)
                AS
                (
                    " + filterAssignments + @"
                )
                SELECT
                    I.Id ItemId
                    , (
                        SELECT ISNULL(COUNT(1), 0)
                        FROM [Stock].[ItemSerialNumberAssignments] ISA
                        WHERE ISA.ItemId = I.Id AND ISA.Reserved = 0
                    ) NumberOfSerializedItems
                FROM [Stock].[Items] I
                WHERE
                    I.IsDeleted = 0
                    AND I.IsActive = 1
                    AND I.IsExpired = 0
            ";

            // The flag is set on the caller's object before ToPageAsync receives it, and it stays
            // set after this method returns.
            query.CountOnly = true;

            // LocationAvailability is 0 for serialized items. For every other item, assembly or
            // not, it is the summed Quantity, with a missing sum read as 0. Serialized items are
            // counted by their serial numbers instead. Example: a serialized item with 3 serial
            // rows adds 3 to orderCount, a plain item summing to 7 adds 7, and a plain item with
            // no matching assignment adds 0. assignmentCount keeps only the groups whose
            // availability is below a positive RequestQuantity.
            var filteredPage = await Query
                .FromSqlRaw(filterResult)
                .Select(x => new
                {
                    x.ItemInfo,
                    Quantity = Query.FromSqlInterpolated($@"
                        {filterAssignments}
                        WHERE fa.ItemId = {x.ItemInfo.Id}")
                        .Sum(a => (int?)a.Quantity)
                })
                .Select(x => new
                {
                    x.ItemInfo,
                    SerialNumbers = Query.FromSqlInterpolated($@"
                        {filterAssignments}
                        WHERE fa.ItemId = {x.ItemInfo.Id}")
                        .Select(q => (string)q.SerialNumber),
                    x.Quantity
                })
                .Select(x => new
                {
                    x.ItemInfo,
                    LocationAvailability = x.ItemInfo.IsSerialized
                        ? 0
                        : x.ItemInfo.IsAssembly
                            ? x.Quantity.GetValueOrDefault()
                            : x.Quantity.GetValueOrDefault(),
                    SerialNumbers = x.SerialNumbers ?? new string[0]
                })
                .GroupBy(x => new {x.ItemInfo.ItemStatus})
                .Select(x => new
                {
                    x.Key.ItemStatus,
                    assignmentCount = x.GroupBy(a => new { a.ItemInfo.Id, a.LocationAvailability })
                        .Select(a => new {
                            LocationAvailability = x.Sum(k => k.ItemInfo.IsSerialized ? k.SerialNumbers.Count() : k.LocationAvailability),
                            NeededQuantity = a.Sum(k => k.ItemInfo.RequestQuantity.GetValueOrDefault())
                        })
                        .Where(a => a.LocationAvailability < a.NeededQuantity && a.NeededQuantity > 0),
                    orderCount = x.Sum(k => k.ItemInfo.IsSerialized ? k.SerialNumbers.Count() : k.LocationAvailability)
                })
                .Select(x => new
                {
                    x.ItemStatus,
                    x.assignmentCount,
                    x.orderCount,
                    Count = x.assignmentCount != null ? x.assignmentCount.Count() : 0
                })
                .OrderBy(x => x.ItemStatus)
                .ToPageAsync(query, forceToClient: true);

            // The result sums orderCount over the status groups that ToPageAsync returned; an
            // empty page yields 0.
            return filteredPage.Pages.Sum(x => x.orderCount);
        }

        /// <summary>
        /// Returns, for each active item in itemIds, how much stock can be handed out: the summed
        /// quantity in eligible locations, capped by MaxItemsForBreak. Ids that match no active
        /// item produce no tuple, so the output can be shorter than itemIds.
        /// </summary>
        public async Task<IEnumerable<(string ItemId, decimal Quantity)>> GetSatisfiedItemQuantitiesAsync(
            IEnumerable<string> itemIds)
        {
            // A location counts only when it has Status 0, its module and device have State 10,
            // and none of the three is deleted. MaxCount falls back to the available stock when
            // MaxItemsForBreak is null or 0. MaxItemsForBreak null with stock 7 gives min(7, 7) =
            // 7. MaxItemsForBreak 5 with stock 7 gives 5. MaxItemsForBreak 5 with no eligible rows
            // gives a null sum, so QuantityRequested is 0 and the result is 0. The cast to decimal
            // happens in memory after ToListAsync.
            return (await Query
                .Where(x => itemIds.Contains(x.Id) && x.IsActive)
                .Select(x => new
                {
                    ItemId = x.Id,
                    MaxStockForBreak = x.MaxItemsForBreak ?? 0,
                    AvailableStock = Query
                        .FromSqlInterpolated($@"
                            SELECT IA.Quantity 
                            FROM [Stock].[ItemLocationAssignments] IA
                                INNER JOIN [Stock].[StockLocations] STL
                                    ON (STL.Id = IA.LocationId)
                                INNER JOIN [Stock].[StorageModules] SM2
                                    ON (SM2.Id = STL.StorageModuleId)
                                INNER JOIN [Stock].[StorageDevices] SD
                                    ON (SD.Id = STL.StorageDeviceId)
                            WHERE IA.ItemId = {x.Id} 
                                AND SD.State = 10
                                AND SD.IsDeleted = 0
                                AND STL.Status = 0
                                AND STL.IsDeleted = 0
                                AND SM2.State = 10
                                AND SM2.IsDeleted = 0")
                        .Sum(a => (int?) a.Quantity)
                })
                .Select(x => new
                {
                    x.ItemId,
                    QuantityRequested = x.AvailableStock ?? 0,
                    MaxCount = x.MaxStockForBreak == 0 && x.AvailableStock > 0
                        ? x.AvailableStock.Value
                        : x.MaxStockForBreak
                })
                .Select(x => new
                {
                    x.ItemId,
                    Quantity = Math.Min(x.MaxCount, x.QuantityRequested)
                })
                .ToListAsync())
                .Select(x => (x.ItemId, (decimal)x.Quantity));
        }

        /// <summary>
        /// Returns the items that are both pickable and returnable for the same query, then pages
        /// them in memory. Both helper calls run ToPageAsync on query, so the intersection covers
        /// only the rows each helper returned for that page request.
        /// </summary>
        public async Task<PagedResult<ItemViewModel>> GetAvailableItemsAsync(
            ViewModeQuery query, IEnumerable<PickForReturnView> serializedItems, IEnumerable<string> reservedSerialNumbers)
        {
            // The pickable call runs first, and its order becomes the order of the final list.
            PagedResult<ItemViewModel> pickableItems = await GetPickableItemsAsync(query, serializedItems);
            PagedResult<ItemViewModel> returnableItems =
                await GetReturnableItemsAsync(query, serializedItems, reservedSerialNumbers);

            // Only Ids present in both results survive, and Intersect also drops duplicate Ids.
            string[] filteredItems = pickableItems.Pages.Select(x => x.Id).Intersect(returnableItems.Pages.Select(x => x.Id))
                .ToArray();
            List<ItemViewModel> pages = pickableItems.Pages.Where(x => filteredItems.Contains(x.Id)).ToList();
            int pickableItemsCount = pages.Count;

            // Skip is PageSize × PageIndex, or 0 when either is null. Take is PageSize, or the
            // whole list when PageSize is null. Example: 12 common items with PageSize 5 and
            // PageIndex 2 give skip 10 and take 5, so two items are returned with Count 12.
            return new PagedResult<ItemViewModel>
            {
                PageSize = query.PageSize,
                PageIndex = query.PageIndex,
                Count = pickableItemsCount,
                Pages = pages.Skip((query.PageSize * query.PageIndex) ?? 0).Take(query.PageSize ?? pickableItemsCount)
            };
        }

        /// <summary>
        /// Loads one page of active-status items with their summed pickable stock and keeps those
        /// that can actually be picked. Serialized items stay only when listed in serializedItems.
        /// Assemblies need at least PackageQuantity units, and all other items need a non-zero
        /// quantity.
        /// </summary>
        private async Task<PagedResult<ItemViewModel>> GetPickableItemsAsync(ViewModeQuery query,
            IEnumerable<PickForReturnView> serializedItems)
        {
            // The status filter keeps the requested statuses that include the Active flag and ORs
            // them together. DefaultIfEmpty supplies Active when none qualify, so Aggregate never
            // sees an empty sequence. When query.ItemStatus is null, the null-conditional chain
            // passes null to GetFilteredQuery. The embedded SQL sums quantities only over Status 0
            // locations whose module and device have State 10 and are not deleted.
            var filteredPage = await GetFilteredQuery(query
                .ItemStatus?.Where(x => x.HasFlag(ItemStatus.Active)).DefaultIfEmpty(ItemStatus.Active)
                .Aggregate((a, x) => a | x))
                .Select(x => new
                {
                    ItemInfo =
                        new
                        {
                            x.ItemInfo.Id, x.ItemInfo.Eid, x.ItemInfo.ItemSource,
                            x.ItemInfo.DefaultLocationId,
                            x.ItemInfo.ItemStatus, x.ItemInfo.ItemType, x.ItemInfo.DefaultBarcode, x.ItemInfo.IsSerialized, x.ItemInfo.IsAssembly,
                            x.ItemInfo.IsStored, x.ItemInfo.PackageQuantity, x.ItemInfo.CustomFieldValues, x.ItemInfo.ItemManufacturersCode,
                            x.ItemInfo.ItemSuppliersCode, x.ItemInfo.VendorName, x.ItemInfo.ManufacturerName, x.ItemInfo.TranslationKey, x.ItemInfo.Distance,
                            x.ItemInfo.Height, x.ItemInfo.Width, x.ItemInfo.Depth, x.ItemInfo.BackOrdered,
                            x.ItemInfo.UnitOfMeasure
                        },
                    Quantity = Query.FromSqlInterpolated($@"
                        SELECT ISNULL(SUM(Quantity),0) FROM [Stock].[ItemLocationAssignments] A
                        INNER JOIN [Stock].[StockLocations] STL
	                        ON STL.Id = A.LocationId
                        INNER JOIN [Stock].[StorageModules] SM2
	                        ON SM2.Id = STL.StorageModuleId
                        INNER JOIN [Stock].[StorageDevices] SD
	                        ON SD.Id = STL.StorageDeviceId
                        WHERE 
	                        A.ItemId = {x.ItemInfo.Id} 
                            AND STL.Status = 0
                            AND SD.State = 10
                            AND SD.IsDeleted = 0
                            AND STL.IsDeleted = 0
                            AND SM2.State = 10
                            AND SM2.IsDeleted = 0")
                        .Sum(a => (int?)a.Quantity)
                })
                .ToPageAsync(query);

            // A set gives fast membership tests in the loop below; duplicate ItemIds in
            // serializedItems collapse into one entry.
            var serializedItemIds = new HashSet<string>(serializedItems.Select(x => x.ItemId));
            List<ItemViewModel> pages = new List<ItemViewModel>();
            // The page rows are anonymous types, so they are read through dynamic. Member access
            // and the cast below are bound at runtime, and a renamed property in the projection
            // fails only when this loop runs.
            foreach (dynamic x in filteredPage.Pages)
            {
                if (x.ItemInfo.IsSerialized)
                {
                    if (!serializedItemIds.Contains(x.ItemInfo.Id))
                    {
                        continue;
                    }
                }
                else if (x.ItemInfo.IsAssembly)
                {
                    // Example: an assembly with PackageQuantity 4 and a summed quantity of 3 is
                    // skipped. A null quantity counts as 0.
                    if (x.Quantity.GetValueOrDefault() < x.ItemInfo.PackageQuantity)
                    {
                        continue;
                    }
                }
                else
                {
                    // Plain items need at least one unit in an eligible location.
                    if (x.Quantity.GetValueOrDefault() == 0)
                    {
                        continue;
                    }
                }
                pages.Add((ItemViewModel)x.ItemInfo);
            }

            // Count adds the number of distinct serialized ids to the number of rows fetched for
            // the page, not to the number kept in pages. Example: 3 serialized ids, 10 fetched
            // rows and 6 kept rows give Count 13 with 6 entries in Pages.
            return new PagedResult<ItemViewModel>
            {
                PageSize = filteredPage.PageSize,
                PageIndex = filteredPage.PageIndex,
                Count = serializedItemIds.Count() + filteredPage.Pages.Count,
                Pages = pages
            };
        }

        /// <summary>
        /// Loads one page of items that can be returned, reading quantity only from eligible
        /// devices and modules. Serialized items stay only when listed in serializedItems, and
        /// assemblies only with enough units. Non-serialized, non-assembly items pass without a
        /// quantity check.
        /// </summary>
        public async Task<PagedResult<ItemViewModel>> GetReturnableItemsAsync(ViewModeQuery query,
            IEnumerable<PickForReturnView> serializedItems, IEnumerable<string> reservedSerialNumbers)
        {
            // All requested statuses are ORed together, and Active | Inactive is used when
            // query.ItemStatus is null. A non-null but empty array makes Aggregate throw
            // InvalidOperationException. In the SQL, ReturnModule and Unstorable devices
            // contribute 0, and modules in ReadyForAction, ReadyForInstallation or Uninstallation
            // are excluded. The location must have Status 0 and the device State 10.
            var filteredPage = await GetFilteredQuery(query
                .ItemStatus?.Aggregate((a, x) => a | x) ?? ItemStatus.Active | ItemStatus.Inactive).Distinct()
                .Select(x => new
                {
                    ItemInfo =
                        new
                        {
                            x.ItemInfo.Id, x.ItemInfo.Eid, x.ItemInfo.ItemSource, x.ItemInfo.DefaultLocationId,
                            x.ItemInfo.ItemStatus, x.ItemInfo.ItemType, x.ItemInfo.DefaultBarcode, x.ItemInfo.IsSerialized, x.ItemInfo.IsAssembly,
                            x.ItemInfo.IsStored, x.ItemInfo.PackageQuantity, x.ItemInfo.CustomFieldValues, x.ItemInfo.ItemManufacturersCode,
                            x.ItemInfo.ItemSuppliersCode, x.ItemInfo.VendorName, x.ItemInfo.ManufacturerName, x.ItemInfo.TranslationKey, x.ItemInfo.Distance,
                            x.ItemInfo.Height, x.ItemInfo.Width, x.ItemInfo.Depth, x.ItemInfo.BackOrdered, x.ItemInfo.UnitOfMeasure
                        },
                    Quantity = Query.FromSqlInterpolated($@"
                        SELECT ISNULL(SUM((CASE WHEN SD.DeviceType = {DeviceType.ReturnModule} OR SD.DeviceType = {DeviceType.Unstorable}
                                    THEN 0 ELSE A.Quantity END)), 0) FROM [Stock].[ItemLocationAssignments] A
                        INNER JOIN [Stock].[StockLocations] S
	                        ON S.Id = A.LocationId AND S.IsDeleted = 0
                        INNER JOIN [Stock].[StorageModules] SM2
	                        ON SM2.Id = S.[StorageModuleId] AND SM2.IsDeleted = 0
                        INNER JOIN [Stock].[StorageDevices] SD
	                        ON SD.Id = S.StorageDeviceId AND SD.IsDeleted = 0
                        WHERE
	                        S.Status = 0 AND
	                        A.ItemId = {x.ItemInfo.Id} AND
	                        SD.State = 10 AND
	                        SM2.State != {StorageModuleStates.ReadyForAction} AND
	                        SM2.State != {StorageModuleStates.ReadyForInstallation} AND
                            SM2.State != {StorageModuleStates.Uninstallation} ")
                        .Sum(a => (int?)a.Quantity)
                })
                .ToPageAsync(query);

            var serializedItemIds = new HashSet<string>(serializedItems.Select(x => x.ItemId));

            List<ItemViewModel> pages = new List<ItemViewModel>();
            foreach (dynamic x in filteredPage.Pages)
            {
                if (x.ItemInfo.IsSerialized)
                {
                    if (!serializedItemIds.Contains(x.ItemInfo.Id))
                    {
                        continue;
                    }
                }
                else if (x.ItemInfo.IsAssembly)
                {
                    // An assembly is dropped when its quantity, with null read as 0, is below
                    // PackageQuantity. The second test is reached only when quantity ≥
                    // PackageQuantity, so a zero quantity gets there only if PackageQuantity is 0
                    // or less. In that case the item is kept only if the compiled predicate built
                    // from reservedSerialNumbers returns true for its Id.
                    if (x.Quantity.GetValueOrDefault() < x.ItemInfo.PackageQuantity)
                    {
                        continue;
                    }
                    else if (x.Quantity.GetValueOrDefault() == 0 && !(await SdSlotService.GetIsSerializedBySerialNumberPredicate(reservedSerialNumbers).CompileAsync()(x.ItemInfo.Id)))
                    {
                        continue;
                    }
                }

                pages.Add((ItemViewModel)x.ItemInfo);
            }
            // As in GetPickableItemsAsync, Count is the distinct serialized-id count plus the
            // number of fetched rows.
            return new PagedResult<ItemViewModel>
            {
                PageSize = filteredPage.PageSize,
                PageIndex = filteredPage.PageIndex,
                Count = serializedItemIds.Count() + filteredPage.Pages.Count(),
                Pages = pages
            };
        }

        /// <summary>
        /// Reads the minimum orderable quantity from the MinItemTypeQuantityAllowedForOrdering
        /// table-valued function and uses only the first row. isPick is passed as byte 1 or 0.
        /// FromSqlInterpolated sends the interpolated values as SQL parameters.
        /// </summary>
        public async Task<int> GetMinItemTypeQuantityAllowedForOrderingAsync(string itemId, string targetSd, bool isPick)
        {
            byte forPick =  isPick ? (byte) 1 : (byte) 0;
            return (int) await Query.FromSqlInterpolated($@"SELECT * FROM [Stock].[MinItemTypeQuantityAllowedForOrdering]
                (
                  {itemId},
                  {targetSd},
                  {forPick}
                )")
                .Select(x => x.MinItemTypeQuantityAllowedForOrdering)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Tells whether at least one active-status item has a non-null pickable quantity. PageSize
        /// is set to 1 on the caller's query before it is handed to GetFilteredQueryStatement, and
        /// the caller keeps that change. The status filter is built the same way as in
        /// GetPickableItemsAsync.
        /// </summary>
        public async Task<bool> HasPickableItemsAsync(ViewModeQuery query)
        {
            query.PageSize = 1;

            // The count runs in the database through CountAsync, and its predicate looks only at
            // Quantity. The eligibility rules match GetPickableItemsAsync: location Status 0,
            // module and device State 10, none deleted.
            int itemCount = (await Query
                .FromSqlRaw(GetFilteredQueryStatement(query
                    .ItemStatus?
                    .Where(x => x.HasFlag(ItemStatus.Active))
                    .DefaultIfEmpty(ItemStatus.Active)
                    .Aggregate((a, x) => a | x), query))
                .Select(x => new
                {
                    Quantity = Query.FromSqlInterpolated($@"
                    SELECT
                        ISNULL(SUM(Quantity),0) 
                    FROM [Stock].[ItemLocationAssignments] A
                        INNER JOIN [Stock].[StockLocations] SL
                            ON (SL.Id = A.LocationId)
                        INNER JOIN [Stock].[StorageModules] SM2
                            ON (SM2.Id = SL.[StorageModuleId])
                        INNER JOIN [Stock].[StorageDevices] SD
                            ON (SD.Id = SL.StorageDeviceId)
                    WHERE 
                        A.ItemId = {x.ItemInfo.Id} 
                        AND SL.Status = 0
                        AND SD.State = 10
                        AND SD.IsDeleted = 0
                        AND SL.IsDeleted = 0
                        AND SM2.State = 10
                        AND SM2.IsDeleted = 0")
                    .Sum(a => (int?)a.Quantity),
                    x.ItemInfo.IsSerialized, 
                    x.ItemInfo.IsAssembly,
                    x.ItemInfo.PackageQuantity
                })
                .CountAsync(x => x.Quantity != null));

            return itemCount > 0;
        }

        /// <summary>
        /// Tells whether at least one item under the requested statuses (Active | Inactive when
        /// none are given) has a non-null returnable quantity. PageSize on the caller's query is
        /// set to 1 first. Unlike GetReturnableItemsAsync, this SQL zeroes only ReturnModule
        /// devices in the sum. Unstorable locations are dropped through S.DeviceType in the WHERE
        /// clause instead.
        /// </summary>
        public async Task<bool> HasReturnableItemsAsync(ViewModeQuery query)
        {
            query.PageSize = 1;

            int serializedItemCount = (await Query.FromSqlRaw(GetFilteredQueryStatement(query
                .ItemStatus?
                .Aggregate((a, x) => a | x) ?? ItemStatus.Active | ItemStatus.Inactive, query))
                .Select(x => new
                {
                    Quantity = Query.FromSqlInterpolated($@"
                    SELECT 
                        ISNULL(SUM((CASE WHEN SD.DeviceType = {DeviceType.ReturnModule} THEN 0 ELSE A.Quantity END)),0) 
                    FROM [Stock].[ItemLocationAssignments] A
                        INNER JOIN [Stock].[StockLocations] S 
	                        ON (S.Id = A.LocationId) 
                        INNER JOIN [Stock].[StorageModules] SM2 
	                        ON SM2.Id = S.StorageModuleId AND SM2.IsDeleted = 0
                        INNER JOIN [Stock].[StorageDevices] SD 
	                        ON (SD.Id = S.StorageDeviceId)
                    WHERE 
	                    S.Status = 0 
	                    AND A.ItemId = {x.ItemInfo.Id} 
	                    AND SD.State = 10 
	                    AND SD.IsDeleted = 0 
	                    AND SM2.State != {StorageModuleStates.ReadyForAction} 
	                    AND SM2.State != {StorageModuleStates.ReadyForInstallation} 
                        AND SM2.State != {StorageModuleStates.Uninstallation}
                        AND S.DeviceType != {DeviceType.Unstorable}")
                    .Sum(a => (int?)a.Quantity),
                    x.ItemInfo.IsSerialized,
                    x.ItemInfo.IsAssembly,
                    x.ItemInfo.PackageQuantity
                })
                .CountAsync(x => x.Quantity != null));

            return serializedItemCount > 0;
        }
        /// <summary>
        /// Lists serial-number instances for the filtered items. It collects the valid serial
        /// numbers and builds result rows, with full key attributes only when ExportToExcel is set.
        /// It then adds plain rows for every available serial and sorts through
        /// ListSerializedItemInstancesSortExpression. Finally it pages through the cache and maps
        /// key attributes with the item translations.
        /// </summary>
        public async Task<PagedResult<SerializedItemInstanceView>> ListSerializedItemInstancesAsync(ViewModeQuery query,
            IEnumerable<string> reservedSerialNumbers)
        {
            // The caller's query is widened to everything. With PageIndex 0, PageSize × PageIndex
            // is 0, so the later skip is 0 and take is int.MaxValue. GetFilteredQueryStatement
            // receives these values as well.
            query.PageSize = int.MaxValue;
            query.PageIndex = 0;

            // Selects available serial numbers (State 10, not deleted, not reserved) of
            // non-deleted items. For rows with Source 0, a constant date literal replaces
            // OnboardingDate, which later becomes RestockSource.
            const string querySerialNumbers = @"SELECT
	                                                SN.SerialNumber,
	                                                SN.ItemId,
	                                                SN.RestockedSD AS StorageDeviceId,
	                                                SN.DueDate,
	                                                I.IsSerialized,
                                                    CASE WHEN SN.Source = 0 THEN '1900-01-01'
                                                         ELSE SN.OnboardingDate END AS OnboardingDate
                                                FROM [Stock].[ItemSerialNumbers] SN
                                                INNER JOIN [Stock].[Items] I ON
	                                                I.Id = SN.ItemId AND
	                                                I.IsDeleted = 0
                                                WHERE
	                                                SN.State = 10 AND
	                                                SN.IsDeleted = 0 AND
	                                                SN.IsReserved = 0";

            // Narrows querySerialNumbers to serials that have no row in ItemLocationAssignments,
            // using a LEFT JOIN with an IS NULL test.
            const string queryUnAssignedSerialNumbers = @"SELECT SN.SerialNumber, SN.ItemId, SN.StorageDeviceId, SN.DueDate, SN.IsSerialized, SN.OnboardingDate
                                                          FROM (" + querySerialNumbers + @") SN 
			                                              LEFT JOIN [Stock].[ItemLocationAssignments] A ON A.SerialNumber = SN.SerialNumber 
				                                          WHERE A.SerialNumber IS NULL";

            // Collects serial numbers of filtered items whose DueDate is null or later than the
            // current UTC time. Null serials and duplicates are removed in memory after
            // ToListAsync. The array is used only below, to decide whether results must be topped
            // up with single-serial lookups.
            string[] serialNumbers = (await Query
                .FromSqlRaw(querySerialNumbers)
                .Concat(Query.FromSqlRaw(queryUnAssignedSerialNumbers))
                    .Distinct()
                    .Join(Query.FromSqlRaw(GetFilteredQueryStatement(query.ItemStatus, query)),
                        assignment => assignment.ItemId,
                        invItem => invItem.ItemInfo.Id,
                        (assignment, invItem) => new
                        {
                            invItem.ItemInfo,
                            serializedItemInstance = new
                            {
                                assignment.ItemId,
                                assignment.SerialNumber,
                                KeyAttributes = new
                                {
                                    ItemEid = invItem.ItemInfo.Eid,
                                    ItemNumber = invItem.ItemInfo.Translations,
                                    ItemStatus = invItem.ItemInfo.ItemStatus,
                                    ItemType = invItem.ItemInfo.ItemType,
                                    DueDate = assignment.DueDate,
                                    ProductGroup = invItem.ItemInfo.CustomFieldValues,
                                    ProductCategory = invItem.ItemInfo.CustomFieldValues,
                                    ProductSubCategory = invItem.ItemInfo.CustomFieldValues,
                                    SupplierCode = invItem.ItemInfo.ItemSuppliersCode,
                                    ManufacturerCode = invItem.ItemInfo.ItemManufacturersCode,
                                    Barcode = invItem.ItemInfo.DefaultBarcode,
                                    VendorName = invItem.ItemInfo.VendorName,
                                    ManufacturerName = invItem.ItemInfo.ManufacturerName,
                                    Height = invItem.ItemInfo.Height,
                                    Width = invItem.ItemInfo.Width,
                                    Depth = invItem.ItemInfo.Depth,
                                    UnitOfMeasure = invItem.ItemInfo.UnitOfMeasure
                                },
                                RestockSource = assignment.OnboardingDate
                            }
                        })
                    .Where(x => x.serializedItemInstance.KeyAttributes.DueDate == null || x.serializedItemInstance.KeyAttributes.DueDate > DateTime.UtcNow)
                    .Select(x => x.serializedItemInstance.SerialNumber)
                    .ToListAsync())
                .Where(x => x != null)
                .Distinct()
                .ToArray();

            // The catalog languages supply the culture codes used to translate item numbers in
            // export rows and, later, by MapFields.
            var languages = await Sd.Catalog
                .Query<Eldatix.TorvaNia.Catalog.LanguageContext>(x => x.Languages).ToListAsync();

            // All item translations are cached under GetAllItemTranslations for
            // ItemsCachingTimeoutHours plus CachingConstants.Delta. The delegate supplies the
            // distinct (ItemId, CultureCode, Translation) rows to store.
            var itemsTranslations = await _cacheInstance.GetFromCacheAndExecuteQuery(
                StockCachingKeys.GetAllItemTranslations(),
                TimeSpan.FromHours(StockCachingKeys.ItemsCachingTimeoutHours) + CachingConstants.Delta,
                () => Query

                    .FromSqlInterpolated($"SELECT * FROM [Stock].[ItemTranslations]")
                    .Distinct()
                    .Select(x => new
                    {
                        ItemId = x.ItemId,
                        CultureCode = x.TranslationEntry.CultureCode,
                        Translation = x.TranslationEntry.Translation
                    })
                    .ToArrayAsync());

            // Export rows are built only when ExportToExcel is set; otherwise results starts
            // empty. Product group, category and sub-category come from the custom fields at
            // LEVEL-1, LEVEL-2 and LEVEL-3, or null when absent. Item numbers become a
            // culture-to-translation dictionary, translated for the catalog cultures, with an
            // empty dictionary when Translate returns null. ToDictionary throws if an item has two
            // translations with the same CultureCode.
            List<SerializedItemInstanceView> results = query.ExportToExcel
                ? new List<SerializedItemInstanceView>((await Query
                    .FromSqlRaw(querySerialNumbers)
                    .Join(Query.FromSqlRaw(GetFilteredQueryStatement(query.ItemStatus, query)),
                        assignment => assignment.ItemId,
                        invItem => invItem.ItemInfo.Id,
                        (assignment, invItem) => new
                        {
                            invItem.ItemInfo,
                            serializedItemInstance = new
                            {
                                assignment.ItemId,
                                assignment.SerialNumber,
                                KeyAttributes = new
                                {
                                    ItemEid = invItem.ItemInfo.Eid,
                                    ItemNumber = invItem.ItemInfo.Translations,
                                    ItemStatus = invItem.ItemInfo.ItemStatus,
                                    ItemType = invItem.ItemInfo.ItemType,
                                    DueDate = assignment.DueDate,
                                    ProductGroup = invItem.ItemInfo.CustomFieldValues,
                                    ProductCategory = invItem.ItemInfo.CustomFieldValues,
                                    ProductSubCategory = invItem.ItemInfo.CustomFieldValues,
                                    SupplierCode = invItem.ItemInfo.ItemSuppliersCode,
                                    ManufacturerCode = invItem.ItemInfo.ItemManufacturersCode,
                                    Barcode = invItem.ItemInfo.DefaultBarcode,
                                    VendorName = invItem.ItemInfo.VendorName,
                                    ManufacturerName = invItem.ItemInfo.ManufacturerName,
                                    Height = invItem.ItemInfo.Height,
                                    Width = invItem.ItemInfo.Width,
                                    Depth = invItem.ItemInfo.Depth,
                                    UnitOfMeasure = invItem.ItemInfo.UnitOfMeasure,
                                    DefaultLocation = invItem.ItemInfo.DefaultLocationAssignment,
                                    TargetStorageDevice = invItem.ItemInfo.DefaultLocationAssignment.Location.StorageDevice
                                },
                                RestockSource = assignment.OnboardingDate
                            }
                        })
                    .Where(x => x.serializedItemInstance.KeyAttributes.DueDate == null || x.serializedItemInstance.KeyAttributes.DueDate > DateTimeOffset.UtcNow)
                    .Select(x => x.serializedItemInstance)
                    .ToListAsync())
                    .Select(v => new SerializedItemInstanceView
                    {
                        ItemId = v.ItemId,
                        SerialNumber = v.SerialNumber,
                        KeyAttributes = new KeyAttributes
                        {
                            ProductGroup =
                                v.KeyAttributes.ProductGroup.FirstOrDefault(cfv => cfv.Level == "LEVEL-1")
                                    ?.DefinitionValue,
                            ProductCategory =
                                v.KeyAttributes.ProductCategory.FirstOrDefault(cfv => cfv.Level == "LEVEL-2")
                                    ?.DefinitionValue,
                            ProductSubCategory =
                                v.KeyAttributes.ProductSubCategory.FirstOrDefault(cfv => cfv.Level == "LEVEL-3")
                                    ?.DefinitionValue,
                            SupplierCode = v.KeyAttributes.SupplierCode,
                            ManufacturerCode = v.KeyAttributes.ManufacturerCode,
                            Barcode = v.KeyAttributes.Barcode,
                            UnitOfMeasure = v.KeyAttributes.UnitOfMeasure,
                            DefaultLocation = v.KeyAttributes.DefaultLocation,
                            TargetStorageDevice = v.KeyAttributes.TargetStorageDevice,
                            ItemNumber =
                                v.KeyAttributes.ItemNumber
                                    .ToDictionary(x => x.CultureCode, x => x.Translation)
                                    .Translate(languages.Select(x => x.CultureCode), true)
                                    ?? new Dictionary<string, string>()
                        },
                        DueDate = v.KeyAttributes.DueDate,
                        RestockSource = v.RestockSource
                    }))
                : new List<SerializedItemInstanceView>();

            // Plain rows without KeyAttributes are appended for every serial from
            // querySerialNumbers. This happens whatever the export flag, and without the item
            // filter or the DueDate check.
            results.AddRange(await Query.FromSqlRaw(querySerialNumbers).Select(x => new SerializedItemInstanceView
                {
                    ItemId = x.ItemId,
                    SerialNumber = x.SerialNumber,
                    DueDate = x.DueDate,
                    RestockSource = x.OnboardingDate
                }).ToListAsync());
            // The top-up runs only when fewer distinct valid serials were found than there are
            // result rows. Each serial missing from results is then looked up on its own, this
            // time without the IsReserved filter, and added when it exists. Every lookup is a
            // separate database round trip.
            if (serialNumbers.Length < results.Count)
            {
                foreach (string serialNumber in serialNumbers)
                {
                    var serializedItem = results.Where(x => x.SerialNumber == serialNumber).ToArray();
                    if (!serializedItem.Any())
                    {
                        SerializedItemInstanceView unAssignedSerialNumber = await Query
                            .FromSqlInterpolated($@"SELECT
	                                                    SN.SerialNumber,
	                                                    SN.ItemId,
	                                                    SN.RestockedSD,
	                                                    SN.DueDate,
	                                                    I.IsSerialized,
                                                        CASE WHEN SN.Source = 0 THEN '1900-01-01' 
                                                        ELSE SN.OnboardingDate END AS OnboardingDate
                                                    FROM [Stock].[ItemSerialNumbers] SN
                                                    INNER JOIN [Stock].[Items] I ON
	                                                    I.Id = SN.ItemId AND
	                                                    I.IsDeleted = 0
                                                    WHERE
	                                                    SN.State = 10 AND  
	                                                    SN.IsDeleted = 0 AND
	                                                    SN.SerialNumber = {serialNumber}")
                            .Select(x => new SerializedItemInstanceView
                            {
                                ItemId = x.ItemId,
                                SerialNumber = x.SerialNumber,
                                DueDate = x.DueDate,
                                RestockSource = x.OnboardingDate
                            }).FirstOrDefaultAsync();
                        if (unAssignedSerialNumber != null) {
                            results.Add(unAssignedSerialNumber);
                        }
                        
                    }
                }
            }

            // False means AllValues was set and DoesItemIncludeFillKpi rejected the query. The
            // caller then gets an empty page with the query's paging values and Sizes but no
            // Count.
            if (!ListSerializedItemInstancesSortExpression(query, results)) {
                return new PagedResult<SerializedItemInstanceView>
                {
                    Pages = new SerializedItemInstanceView[0],
                    PageSize = query.PageSize,
                    PageIndex = query.PageIndex,
                    Sizes = query.Sizes
                };
            }

            //Pagination
            int count;
            // With the values forced above, PageSize int.MaxValue and PageIndex 0 give skip 0 and
            // take int.MaxValue. With a null PageSize, skip would be 0 and take the remaining row
            // count.
            int skip = (query.PageSize * query.PageIndex) ?? 0;
            int take = query.PageSize ?? Math.Max(results.Count - skip, 0);

            // When skip points past the last row, paging restarts at the first page and PageIndex
            // is reset on the caller's query; with an empty results list this branch always runs.
            // The call that follows stores the total count and the requested slice under a key
            // derived from query, with a null expiry argument. The tuple it returns replaces count
            // and results.
            if (skip >= results.Count) {
                query.PageIndex = 0;
                skip = 0;
            }

            (count, results) = await _cacheInstance.GetFromCacheAndExecuteQuery(
                StockCachingKeys.GetRequestSerializedCacheKey(query),
                null,
                () => Task.FromResult((results.Count, results.Skip(skip).Take(take).ToList())));

            // The page rows are rebuilt from ItemId, SerialNumber, DueDate and KeyAttributes.
            // KeyAttributes go through MapFields together with the cached translations and the
            // catalog languages.
            PagedResult<SerializedItemInstanceView> filteredPage = new PagedResult<SerializedItemInstanceView>
            {
                PageSize = query.PageSize,
                PageIndex = query.PageIndex,
                Sizes = query.Sizes,
                Pages = results.Select(x => new SerializedItemInstanceView
                {
                    ItemId = x.ItemId,
                    SerialNumber = x.SerialNumber,
                    DueDate = x.DueDate,
                    KeyAttributes = x.KeyAttributes
                       .MapFields(itemsTranslations, languages)
                }).ToList(),
                Count = count
            };

            return filteredPage;
        }

        /// <summary>
        /// Polls until the item has stock that can be booked or the token is cancelled. It returns
        /// true in the first case and false when cancellation ended the loop first. Available means
        /// the item has an Online device and, among its assignments at Pickable locations, at least
        /// one unreserved row or a positive total quantity. An unknown itemId keeps the loop
        /// running until cancellation.
        /// </summary>
        public async Task<bool> WaitForLocationBookingAsync(string itemId, CancellationToken cancellationToken)
        {
            bool isAvailable;
            int sleepingFactor = 100;
            do
            {
                isAvailable = Query
                    .Where(x => x.Id == itemId && x.AllStorageDeviceItems.Any(y => y.State == StorageDeviceState.Online))
                    .Select(x => new
                    {
                        LocationCount = x.ItemLocationAssignments
                            .Where(y => y.Location.Status == StockLocationStatus.Pickable)
                    })
                    .Any(x => x.LocationCount.Any(y => y.Reserved == false)
                        || x.LocationCount.Sum(y => (int?)y.Quantity) > 0);

                if (!isAvailable)
                {
                    // sleepingFactor starts at 100, so 200 × 100 = 20000 already exceeds the 2000
                    // cap, and every wait lasts 2000 ms. The token is not passed to Task.Delay and
                    // is checked only after the wait completes.
                    await Task.Delay(Math.Min(200 * sleepingFactor, 2000));
                    sleepingFactor++;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
            } while (!isAvailable);

            return isAvailable;
        }


        /// <summary>
        /// Builds the currently reserved picks, one per item, custom-field value, due date and
        /// device name, optionally limited to the given item external ids. A pick needs a device
        /// that can be resolved from its LevelName. It also needs a master-data item, found first
        /// by translation key and otherwise by the fallback lookup; picks that resolve neither are
        /// dropped.
        /// </summary>
        public async Task<IEnumerable<DailyUsePick>> GetUserPicksAsync(IEnumerable<string> eid)
        {
            // The SQL counts reserved serial rows (State 10, not deleted) per item, serial, device
            // name, custom-field value and DueDate. The joins are LEFT JOINs, but the WHERE
            // conditions on CF remove rows without a matching custom field. In LIKE 'LEVEL_%', the
            // underscore is a single-character wildcard. The GROUP BY text is appended after
            // TrimInterpolationParams has processed the first part.
            PicksForUserView[] picks = (await Query
                .FromSqlInterpolated($@" SELECT
	                I.Eid AS ItemEid,
	                ISNULL(SN.SerialNumber, '') AS SerialNumber,
	                DueDate,
	                CF.DefinitionValue,
	                SD.Name AS LevelName,
	                COUNT(1) AS Quantity
                FROM [Stock].[ItemSerialNumbers] SN
                LEFT JOIN [Stock].[Items] I ON
	                I.Id = SN.ItemId AND
	                I.IsDeleted = 0
                LEFT JOIN [Stock].[ItemCustomFieldValues] CF ON
	                CF.ItemId = I.Id
                LEFT JOIN [Stock].[StockLocations] SL ON
	                SL.Id = SN.RestockedSL AND
	                SL.IsDeleted = 0
                LEFT JOIN [Stock].[StorageDevices] SD ON
	                SD.Id = SL.StorageDeviceId AND
	                SD.IsDeleted = 0
                WHERE
	                SN.IsReserved = 1
	                AND SN.State = 10
	                AND SN.IsDeleted = 0
	                AND CF.IsDeleted = 0
	                AND CF.DefinitionValue LIKE 'LEVEL_%'".TrimInterpolationParams()
                    + @" GROUP BY
	                I.Eid,
	                SN.SerialNumber,
	                SD.Name,
	                CF.DefinitionValue,
	                DueDate")
                .Select(x => new PicksForUserView
                {
                    ItemExternalId = x.ItemEid,
                    SerialNumber = x.SerialNumber,
                    DueDate = x.DueDate,
                    DefinitionValue = x.DefinitionValue,
                    LevelName = x.LevelName,
                    Quantity = (int) x.Quantity
                })
                .ToListAsync())
                .Where(x => eid.Any() == false || eid.Contains(x.ItemExternalId))
                .GroupBy(x => new
                {
                    x.ItemExternalId,
                    x.DefinitionValue,
                    x.DueDate,
                    x.LevelName
                })
                .Select(x =>
                {
                    // An empty eid list keeps all picks. Grouping by item, custom-field value, due
                    // date and device name merges serial numbers. The first row of each group is
                    // reused with Quantity set to the group total, so only its SerialNumber is
                    // kept. Example: rows with quantities 1 and 2 become one pick with quantity 3.
                    var view = x.First();
                    view.Quantity = x.Sum(y => y.Quantity);
                    return view;
                })
                .ToArray();

            // Maps item external ids to translation keys, and rows with an empty key collapse into
            // one ("", "") entry after Distinct. The WHERE condition on T.IsDeleted drops items
            // without a translation row despite the LEFT JOIN.
            var itemTranslations = (await Query
                .FromSqlInterpolated($@"SELECT
	                I.Eid AS ItemExternalId
	                , T.TranslationKey AS ItemNumberInLanguage1
	                , T.TranslationKey AS ItemNumberInLanguage2
                FROM [Stock].[Items] I
                LEFT JOIN [Stock].[ItemTranslations] T ON I.Id = T.ItemId
                WHERE I.IsDeleted = 0
                AND T.IsDeleted = 0".TrimInterpolationParams())
                .Select(x => new
                {
                    ItemExternalId = x.ItemExternalId,
                    TranslationKey = x.ItemNumberInLanguage1
                })
                .ToListAsync())
                .Select(x =>
                {
                    var eidItemNumberTranslation =
                        string.IsNullOrEmpty(x.TranslationKey) == false
                            ? (x.ItemExternalId, x.TranslationKey)
                            : ("", "");

                    return eidItemNumberTranslation;
                })
                .Distinct()
                .ToArray();
            
            // The same lookup keyed by internal item Id instead of Eid; only the fallback branch
            // below reads it.
            var idItemNumberTranslations = (await Query
                .FromSqlInterpolated($@"SELECT
	                I.Id AS ItemInternalId
	                , T.TranslationKey AS ItemNumberInLanguage1
	                , T.TranslationKey AS ItemNumberInLanguage2
                FROM [Stock].[Items] I
                LEFT JOIN [Stock].[ItemTranslations] T ON I.Id = T.ItemId
                WHERE I.IsDeleted = 0
                AND T.IsDeleted = 0".TrimInterpolationParams())
                .Select(x => new
                {
                    ItemInternalId = x.ItemInternalId,
                    TranslationKey = x.ItemNumberInLanguage1
                })
                .ToListAsync())
                .Select(x =>
                {
                    var eidItemNumberTranslation =
                        string.IsNullOrEmpty(x.TranslationKey) == false
                            ? (x.ItemInternalId, x.TranslationKey)
                            : ("", "");

                    return eidItemNumberTranslation;
                })
                .Distinct()
                .ToArray();

            // These distinct translation keys restrict the master-data query below, and a ("", "")
            // entry contributes an empty key.
            var translationKeys = itemTranslations.Select(x => x.Item2)
                .Distinct()
                .ToArray();

            // Master-data items with their translation entries, keyed by TranslationKey.
            // ToDictionary throws ArgumentException if two loaded items share a key.
            var itemWithTranslations = (await Sd.MasterData.Query<MasterDataContext>(x =>
                    x.Items.Include(item => item.Translations.Select(y => y.TranslationEntry)))
                .Where(y => translationKeys.Contains(y.TranslationKey))
                .ToListAsync())
                .ToDictionary(y => y.TranslationKey, y => y);


            // Active devices (state 10, not deleted) are filtered further by the customer clause
            // from GetActiveCustomersForGlc. They are keyed by (Eid, CustomerId), with a null
            // CustomerId stored as "". ToDictionary throws if two devices share that pair.
            var storageDevicesDictionary = (await Query
                .FromSqlRaw(@"SELECT * FROM [Stock].[StorageDevices] WHERE state = 10 AND IsDeleted = 0" + GetActiveCustomersForGlc())
                .ToListAsync()).ToDictionary(x => (x.Eid, x.CustomerId ?? ""), x => x.Id);

            var dailyUsePicks = new List<DailyUsePick>();

            foreach (var pickIteration in picks)
            {
                // The pick's LevelName is looked up as a device Eid, first paired with an empty
                // customer id and then with the pick's DefinitionValue. Picks matching neither are
                // skipped.
                bool hasPathToTheSlot = storageDevicesDictionary.TryGetValue((pickIteration.LevelName, ""), out var storageDeviceId) ||
                                        storageDevicesDictionary.TryGetValue((pickIteration.LevelName, pickIteration.DefinitionValue), out storageDeviceId);
                if (!hasPathToTheSlot)
                {
                    continue;
                }
                
                // FirstOrDefault on a tuple array yields (null, null) when no entry matches, and
                // the Item2 null check below catches that case.
                var itemTranslationKey = itemTranslations.FirstOrDefault(x =>
                    x.Item1 == pickIteration.ItemExternalId);
                
                if (itemTranslationKey.Item2 != null && itemWithTranslations.TryGetValue(itemTranslationKey.Item2, out var item))
                {
                    var dailyUseItem = new DailyUseItem
                    {
                        Id = item.Id,
                        ExternalId = item.Eid
                    }
                        .LoadTranslation(item.Translations);

                    // A pick is not added twice for the same item and serial number; the
                    // comparison uses DailyUseItem's == operator.
                    if (dailyUsePicks.Any(x => x.Item == dailyUseItem && x.SerialNumber == pickIteration.SerialNumber))
                    {
                        continue;
                    }

                    var dailyUsePick = new DailyUsePick
                    {
                        SerialNumber = pickIteration.SerialNumber,
                        DueDate = pickIteration.DueDate,
                        Quantity = pickIteration.Quantity,
                        Item = dailyUseItem
                    };

                    dailyUsePicks.Add(dailyUsePick);
                }
                else
                {
                    //Load by internal ID if there are issues loading translations by key
                    var itemTranslationKeyInternal = idItemNumberTranslations.FirstOrDefault(x =>
                    x.Item1 == pickIteration.ItemExternalId);
                    // Fallback: the pick's external id is matched against the first element of
                    // idItemNumberTranslations. Master data is then queried for a non-deleted item
                    // whose Id equals the matched tuple's second element, one query per pick. Only
                    // this path sets StorageDeviceTypeName, taken from LevelName.
                    var itemInternal = (await Sd.MasterData.Query<MasterDataContext>(x =>
                        x.Items.Include(item => item.Translations.Select(y => y.TranslationEntry)))
                    .Where(y => y.Id == itemTranslationKeyInternal.Item2 && y.IsDeleted == false)
                    .ToListAsync())
                    .FirstOrDefault();

                    if(itemInternal != null)
                    {
                        var dailyUsePick = new DailyUsePick()
                        {
                            SerialNumber = pickIteration.SerialNumber,
                            DueDate = pickIteration.DueDate,
                            Quantity = pickIteration.Quantity,
                            Item = new DailyUseItem
                            {
                                Id = itemInternal.Id,
                                ExternalId = itemInternal.Eid,
                                StorageDeviceTypeName = pickIteration.LevelName
                            }
                                .LoadTranslation(itemInternal.Translations)
                        };

                        dailyUsePicks.Add(dailyUsePick);
                    } 
                }
            }

            return dailyUsePicks;
        }

        /// <summary>
        /// Lists daily-use items for picking as one row per item and storage device, optionally
        /// narrowed by a search key and by the option "InStock" or "OutOfStock"; any other option
        /// adds no stock condition. The caller's sortPageRequest is widened to PageSize
        /// int.MaxValue and PageIndex 0. The final list is sorted with DailyUseItem's default
        /// comparer.
        /// </summary>
        public async Task<IEnumerable<DailyUseItem>> GetAvailableItemsAsync(string option, string searchKey,
            SortPageRequest sortPageRequest)
        {
            sortPageRequest.PageSize = int.MaxValue;
            sortPageRequest.PageIndex = 0;

            List<DailyUseItem> result = new List<DailyUseItem>();

            ExpressionStarter<Item> filter = PredicateBuilder.New<Item>();

            // A non-blank searchKey matches Eid, DefaultBarcode or the first translation's
            // TranslationKey through IgnoreCaseEqualsForField, and the three tests are combined
            // with Or.
            if (string.IsNullOrWhiteSpace(searchKey) == false)
            {
                filter = filter
                    .Or(PredicateBuilder.IgnoreCaseEqualsForField<Item, string>(x => x.Eid, searchKey))
                    .Or(PredicateBuilder.IgnoreCaseEqualsForField<Item, string>(x => x.DefaultBarcode, searchKey))
                    .Or(PredicateBuilder.IgnoreCaseEqualsForField<ItemTranslation, string>(x => x.TranslationKey,
                        searchKey).Invoke(x => x.Translations.FirstOrDefault()));
            }

            // InStock in SQL: some Online device holds either one unreserved, non-deleted,
            // Pickable assignment with at least RequestQuantity units, or a device total of at
            // least RequestQuantity.
            if (option == "InStock")
            {
                filter = filter.And(x =>
                    x.AllStorageDeviceItems.Any(y =>
                        y.State == StorageDeviceState.Online &&
                        (y.ItemLocationAssignments.Any(z =>
                             z.Reserved == false && z.Location.IsDeleted == false && z.Location.Status == StockLocationStatus.Pickable && z.Quantity >= x.RequestQuantity)
                        ||
                        y.ItemLocationAssignments.Sum(z => (int?) z.Quantity) >= x.RequestQuantity)));
            }
            else if (option == "OutOfStock")
            {
                // OutOfStock in SQL: some Online device meets three conditions. It has no
                // unreserved Pickable assignment reaching RequestQuantity. Its total is below
                // RequestQuantity, whatever the ItemSource. Its AvailableItemsQuantity is at most
                // RequestQuantity.
                filter = filter.And(x => x.AllStorageDeviceItems.Any(y => y.State == StorageDeviceState.Online &&
                                                                          y.ItemLocationAssignments.Any(z =>
                                                                              z.Location.Status ==
                                                                              StockLocationStatus.Pickable && z.Location.IsDeleted == false &&
                                                                              (z.Reserved == false &&
                                                                               z.Quantity >= x.RequestQuantity)) == false
                                                                          &&
                                                                          ((x.ItemSource ==
                                                                            ItemSource.Synthetic &&
                                                                            y.ItemLocationAssignments.Sum(z =>
                                                                                (int?) z.Quantity) <
                                                                            x.RequestQuantity) ||
                                                                           (x.ItemSource !=
                                                                            ItemSource.Synthetic &&
                                                                            y.ItemLocationAssignments.Sum(z =>
                                                                                (int?) z.Quantity) <
                                                                            x.RequestQuantity)) &&
                                                                          y.AvailableItemsQuantity <=
                                                                          x.RequestQuantity));
            }

            // Only Active items are read, and the widened page size puts the whole filtered set
            // into one page.
            PagedResult<Item> items = await GetFilteredQueryStatement(ItemStatus.Active, sortPageRequest)
                .Where(filter)
                .ToPageAsync(sortPageRequest);

            //Add only the available items - serial numbers checked internally in the below code not with lightspeed(no logic to check serialnumbers in the below queries).
            if (option == "InStock")
            {
                // The in-memory re-check uses item-level values. An item stays when
                // AvailableItemsQuantity, the total assignment quantity or the unreserved total
                // reaches RequestQuantity.
                items.Pages = items.Pages
                    .Where(x => x.AvailableItemsQuantity >= x.RequestQuantity
                                || x.ItemLocationAssignments.Sum(y => (int?)y.Quantity) >= x.RequestQuantity
                                || x.ItemLocationAssignments.Where(y => y.Reserved == false)
                                    .Sum(y => (int?) y.Quantity) >= x.RequestQuantity).ToList();
            }
            else if (option == "OutOfStock")
            {
                // OutOfStock keeps items whose AvailableItemsQuantity is null or below
                // RequestQuantity and whose total or unreserved total is below it. With no
                // assignments both sums are null, every lifted comparison with them is false, and
                // the item is dropped.
                items.Pages = items.Pages
                    .Where(x => (x.AvailableItemsQuantity < x.RequestQuantity
                                 || x.AvailableItemsQuantity == null)
                                && (x.ItemLocationAssignments.Sum(y => (int?) y.Quantity) < x.RequestQuantity ||
                                    x.ItemLocationAssignments.Where(y => y.Reserved == false)
                                        .Sum(y => (int?) y.Quantity) < x.RequestQuantity)).ToList();
            }

            foreach (Item item in items.Pages)
            {
                // Assignments at Pickable locations are taken largest quantity first and consumed
                // one device at a time. Example: D1 with 5, D2 with 3 and D1 with 2 sort to 5, 3,
                // 2. The first pass handles D1 with an unreserved total of 7, if both rows are
                // unreserved, and removes both D1 rows. The second pass handles D2 with 3.
                List<ItemLocationAssignment> itemLocationAssignments = item.ItemLocationAssignments
                    .Where(y => y.Location.Status == StockLocationStatus.Pickable)
                    .OrderByDescending(x => x.Quantity).ToList();


                //If Quantity exceeds when more than one location has assignments
                //Partial checkout (5x 1st Storage Device & 3x From second Storage Device)
                while (itemLocationAssignments.Any())
                {
                    // The device comes from the largest remaining assignment. isStored tells
                    // whether that device holds any unreserved units of the item.
                    StorageDevice storageDevice = itemLocationAssignments.FirstOrDefault()?.Location.StorageDevice;
                    int quan = itemLocationAssignments
                        .Where(y => y.Location.StorageDeviceId == storageDevice?.Id && y.Reserved == false)
                        .Sum(y => y.Quantity);
                    bool isStored = quan > 0;
                    
                    //Checking serial numbers - to exclude lightspeed
                    if (itemLocationAssignments.FirstOrDefault()?.ItemId != null &&
                        (item.ItemSource == ItemSource.Synthetic ||
                               itemLocationAssignments.FirstOrDefault()?.SerialNumber != null))
                    {
                        // This branch adds a row for the device when the leading assignment has an
                        // ItemId and the item is Synthetic or that assignment carries a serial
                        // number. AvailableQuantity comes from GetItemAssignments for that leading
                        // assignment.
                        result.Add(new DailyUseItem
                        {
                            Id = item.Id,
                            Sku = item.Eid,
                            LastRestockSource = itemLocationAssignments.FirstOrDefault()?.RestockSource,
                            StorageDeviceEid = storageDevice?.Eid,
                            StorageDeviceType = storageDevice?.DeviceType,
                            StorageDeviceId = storageDevice?.Id,
                            LastRestock = itemLocationAssignments.FirstOrDefault()?.LastRestock,
                            AvailableQuantity = GetItemAssignments(itemLocationAssignments, storageDevice, itemLocationLastRestockAndQuantity: itemLocationAssignments.FirstOrDefault()?.ToTuple()),
                            IsStored = isStored, //If stored in some Device
                            AvailableForSelection = storageDevice?.State != StorageDeviceState.Offline,
                            SerialNumber = itemLocationAssignments.FirstOrDefault()?.SerialNumber
                        }.LoadTranslation(item.Translations));
                    }
                    else
                    {
                        //This check is performed over Serialized item which isn't in any Location(WIP,BrokenSlot) and show on First item of itemlocationassignment
                        //even though it isn't stored into any Device
                        if (isStored == false)
                        {
                            result.Add(new DailyUseItem
                            {
                                Id = item.Id,
                                Sku = item.Eid,
                                LastRestockSource = itemLocationAssignments.FirstOrDefault()?.RestockSource,
                                StorageDeviceEid = storageDevice?.Eid,
                                StorageDeviceType = storageDevice?.DeviceType,
                                StorageDeviceId = storageDevice?.Id,
                                LastRestock = itemLocationAssignments.FirstOrDefault()?.LastRestock,
                                AvailableQuantity = GetItemAssignments(itemLocationAssignments, storageDevice,
                                    itemLocationLastRestockAndQuantity: itemLocationAssignments
                                        .FirstOrDefault()?.ToTuple()),
                                IsStored = false, //If not stored in any Device
                                AvailableForSelection = storageDevice?.State != StorageDeviceState.Offline,
                                SerialNumber = itemLocationAssignments.FirstOrDefault()?.SerialNumber
                            }.LoadTranslation(item.Translations));
                        }
                    }

                    // Removing every assignment of the handled device shrinks the list, so the
                    // while loop moves on to the next device.
                    itemLocationAssignments.RemoveAll(x => x.Location.StorageDeviceId == storageDevice?.Id);
                }
            }

            // List.Sort uses DailyUseItem's default comparer and throws InvalidOperationException
            // if the type provides none.
            result.Sort();

            return result;
        }

        /// <summary>
        ///  This Utility method gives access to find out quantity based on different conditions during restock using picking app.
        /// </summary>
        /// <param name="itemLocationAssignments">All Item Location Assignments related to current item</param>
        /// <param name="storageDevice">The slot from which the item will be picked</param>
        /// <param name="itemLocationLastRestockAndQuantity">Location Assignment related to current item</param>
        /// <returns></returns>
        private int GetItemAssignments(List<ItemLocationAssignment> itemLocationAssignments, StorageDevice storageDevice, (string ItemId, string SerialNumber, int Quantity)? itemLocationLastRestockAndQuantity)
        {
            // Returns the Quantity of the first unreserved assignment on the device whose (ItemId,
            // SerialNumber, Quantity) tuple equals the given one. When nothing matches, for
            // example because the leading assignment is reserved, FirstOrDefault yields a default
            // tuple and the result is 0. A null argument also gives 0.
            return itemLocationAssignments
                .Where(y => y.Location.StorageDeviceId == storageDevice?.Id && y.Reserved == false).Select(z => z.ToTuple())
                .FirstOrDefault(x => x.Equals(itemLocationLastRestockAndQuantity)).Quantity;
        }

        /// <summary>
        /// Lists every location assignment of the item with the given Eid, with slot, serial and
        /// device. The custom fields at LEVEL-7, LEVEL-8 and LEVEL-9 fill Responsibility, Scheduler
        /// and RestockedBy. RecurrencePattern fills both planning fields, and null planning or
        /// serial values become empty strings. Several custom-field rows at one level multiply the
        /// output rows.
        /// </summary>
        public async Task<IEnumerable<DailyUseLocationItem>> GetArrangedItemsAsync(string itemEid)
        {
            return (await Query
                    .FromSqlInterpolated($@"SELECT
						IL.Eid AS ItemEId
						, STL.Eid AS SlotNumber
						, SN.SerialNumber
						, SD.Eid AS DeviceNumber
						, CF.DefinitionValue AS Responsibility
						, CF1.DefinitionValue AS Scheduler
						, CF2.DefinitionValue AS RestockedBy
						, A.RecurrencePattern AS RestockingPlanning
						, A.RecurrencePattern AS PickingPlanning
						, A.LastPicked
						, A.PickedBy
					FROM [Stock].[ItemLocationAssignments] A
					INNER JOIN [Stock].[Items] IL ON
						IL.Id = A.ItemId AND
						IL.IsDeleted = 0
					INNER JOIN [Stock].[StockLocations] STL ON
						STL.Id = A.LocationId AND
						STL.IsDeleted = 0
					LEFT JOIN [Stock].[ItemSerialNumbers] SN ON  (SN.SerialNumber = A.SerialNumber AND SN.ItemId = A.ItemId)
					INNER JOIN [Stock].[StorageDevices] SD ON
						SD.Id = A.StorageDeviceId AND
						SD.IsDeleted = 0
					LEFT JOIN
                    [Stock].[ItemCustomFieldValues] CF ON IL.Id = CF.ItemId
                            AND CF.[Level] = 'LEVEL-7'
                            AND CF.IsDeleted = 0
                            LEFT JOIN [Stock].[ItemCustomFieldValues] CF1 ON
                            IL.Id = CF1.ItemId
                            AND CF1.[Level] = 'LEVEL-8'
                            AND CF1.IsDeleted = 0
                            LEFT JOIN [Stock].[ItemCustomFieldValues] CF2 on
                            IL.Id = CF2.ItemId
                            AND CF2.[Level] = 'LEVEL-9'
                            AND CF2.IsDeleted = 0
				WHERE
					IL.Eid = {itemEid}")
                    .Select(x => new DailyUseLocationItem
                    {
                        RestockingPlanning = x.RestockingPlanning ?? string.Empty,
                        PickingPlanning = x.PickingPlanning ?? string.Empty,
                        LastPicked = x.LastPicked,
                        PickedBy = x.PickedBy,
                        LocationId = x.SlotNumber,
                        Scheduler = x.Scheduler,
                        SerialNumber = x.SerialNumber ?? "",
                        Responsibility = x.Responsibility,
                        RestockedBy = x.RestockedBy,
                        ItemId = x.ItemEId,
                        DeviceNumber = x.DeviceNumber
                    })
                    .ToListAsync());
        }

        /// <summary>
        /// Lists the item's assignments grouped by assignment and device columns, ordered by the
        /// lowest Order among the related storage modules. The custom fields at LEVEL-7, LEVEL-8,
        /// LEVEL-9 and LEVEL-12 fill Responsibility, Scheduler, RestockedBy and PickedBy. The
        /// device Eid fills both LocationNumber and StorageDeviceEid.
        /// </summary>
        public async Task<IEnumerable<DailyUseLocationItem>> GetLocationDevicesAsync(string itemEid)
        {
            return await Query
                .FromSqlInterpolated($@"SELECT
                    A.Id AS LocationId
					, SD.Eid AS LocationNumber
					, SD.Name AS LocationName
					, A.LastItemChange
					, SD.Eid AS StorageDeviceEid
					, A.StorageDeviceId
					, CF.DefinitionValue AS Responsibility
					, CF1.DefinitionValue AS Scheduler
					, CF2.DefinitionValue AS RestockerName
					, CF3.DefinitionValue AS PickerName
					, SL.Eid AS AssignedSlotNumber
					, SL.Id AS StockLocationId
				FROM [Stock].[ItemLocationAssignments] A
				INNER JOIN [Stock].[Items] IL ON
					IL.Id = A.ItemId AND
					IL.IsDeleted = 0
				INNER JOIN [Stock].[StorageDevices] SD ON
					SD.Id = A.StorageDeviceId AND
					SD.IsDeleted = 0
				LEFT JOIN
				[Stock].[ItemCustomFieldValues] CF ON IL.Id = CF.ItemId
                        AND CF.[Level] = 'LEVEL-7'
			            AND CF.IsDeleted = 0
			            LEFT JOIN [Stock].[ItemCustomFieldValues] CF1 ON
			            IL.Id = CF1.ItemId
				        AND CF1.[Level] = 'LEVEL-8'
				        AND CF1.IsDeleted = 0
			            LEFT JOIN [Stock].[ItemCustomFieldValues] CF2 on
			            IL.Id = CF2.ItemId
				        AND CF2.[Level] = 'LEVEL-9'
				        AND CF2.IsDeleted = 0
                        LEFT JOIN [Stock].[ItemCustomFieldValues] CF3 on
			            IL.Id = CF3.ItemId
				        AND CF3.[Level] = 'LEVEL-12'
				        AND CF3.IsDeleted = 0
			            Left Join [Stock].[StockLocations] SL
				        ON SL.Id = A.LocationId 
			            And SL.IsDeleted = 0
			            LEFT JOIN [Stock].[StorageModules] SM
			            ON SL.StorageModuleId = SM.Id AND
			            SM.IsDeleted = 0
				WHERE
					IL.Eid = {itemEid}
                    GROUP BY A.Id
					, SD.Eid 
					, SD.Name 
					, A.LastItemChange
                    , A.StorageDeviceId
                    , SD.Eid
                    , CF.DefinitionValue 
                    , CF1.DefinitionValue 
                    , CF2.DefinitionValue
                    , CF3.DefinitionValue
                    , SL.Eid 
                    , SL.Id
                ORDER By MIN(SM.[Order])")
                .Select(x => new DailyUseLocationItem
                {
                    LocationId = x.LocationId,
                    AssignedSlotNumber = x.AssignedSlotNumber,
                    Scheduler = x.Scheduler,
                    Responsibility = x.Responsibility,
                    RestockedBy = x.RestockerName,
                    PickedBy = x.PickerName,
                    LastItemChange = x.LastItemChange,
                    LocationNumber = x.LocationNumber,
                    LocationName = x.LocationName,
                    StorageDeviceEid = x.StorageDeviceEid,
                    StockLocationId = x.StockLocationId,
                    StorageDeviceId = x.StorageDeviceId
                })
                .ToListAsync();
        }

        /// <summary>
        /// Applies new quantities for each location in command and writes an ItemChangeLog row when
        /// the stored quantity differs. For column devices of non-synthetic items it updates the
        /// serial assignment through a stored procedure; otherwise it updates the location quantity
        /// through another. For return modules it finally clears UpdateOrRestockAction when the
        /// item is not serialized and has nothing left to return.
        /// </summary>
        public async Task SaveLocationQuantitiesAsync(ItemLocationSetQuantityCommand command)
        {
            await command.Locations.ForEachIteration((location, index) =>
            {
                // Reads the current assignment for this location and item through dynamic, so
                // column names are bound at runtime. StorageDeviceEid is filled only when
                // command.StorageDeviceId is null. A missing row leaves itemLocationAssignment
                // null, which skips the change log.
                dynamic itemLocationAssignment = Query
                                     .FromSqlInterpolated($@"SELECT
                    IIF({command.StorageDeviceId} is null, SD.Eid, null) as StorageDeviceEid,
                    A.Quantity, L.Name as LocationName, 
                    SL.Eid as SlotEid,
                    SL.Status
                FROM [Stock].[ItemLocationAssignments] A
                LEFT JOIN [Stock].[StorageDevices] SD ON
                    SD.Id = A.StorageDeviceId AND
                    SD.IsDeleted = 0
                LEFT JOIN [Stock].[StockLocations] SL on
                    A.ItemId = {command.ItemId} AND
                    SL.Id = {location.LocationId} AND
                    SL.IsDeleted = 0
                LEFT JOIN [Stock].[StorageModules] L on
                    L.Id = SL.StorageModuleId AND
                    L.IsDeleted = 0
                WHERE
                    A.LocationId = {location.LocationId} AND
                    A.ItemId = {command.ItemId}")
                    .FirstOrDefault();

                if (itemLocationAssignment != null && itemLocationAssignment.Quantity != location.Quantity)
                {
                    // Status 0 locations are logged only when the old quantity was positive, and
                    // their slot Eid is written. Locations with any other status are always
                    // logged, with a null slot.
                    if (itemLocationAssignment.Status == 0 )
                    {
                        // The user column holds the first character of Firstname, a dot and a
                        // space, then Lastname; an empty Firstname makes the index throw.
                        if (itemLocationAssignment.Quantity > 0)
                        {
                            _ = Query.Database.ExecuteSqlInterpolated($@"INSERT INTO [Stock].[ItemChangeLog]
                                                                           VALUES(NEWID()
                                                                                , {itemLocationAssignment.StorageDeviceEid}
                                                                                , {itemLocationAssignment.SlotEid}  
                                                                                , {command.Eid}
                                                                                , {itemLocationAssignment.Quantity}
                                                                                , {location.Quantity}
                                                                                , {$@"{command.Firstname[0]}. {command.Lastname}"}
                                                                                , {command.QuantityChangeAction.ToString()}
                                                                                , NULL
                                                                                , 1
                                                                                , {"Sending Updated Quantities Request to AdminPortal"}
                                                                                , {itemLocationAssignment.LocationName}
                                                                                , NEWID()
                                                                                , SYSDATETIMEOFFSET()
                                                                                , NULL
                                                                                , 0
                                                                                , NULL)".TrimInterpolationParams());
                        }
                    }
                    else
                    {
                        // For AutomatedColumn and HanddrawnColumn devices, the old-quantity column
                        // is NULL when the quantity does not grow and holds the old value
                        // otherwise. Other device types always log the old value. Example: a
                        // column going from 5 to 3 logs NULL, and one going from 2 to 6 logs 2.
                        _ = Query.Database.ExecuteSqlInterpolated($@"INSERT INTO [Stock].[ItemChangeLog]
                                                                        VALUES(NEWID()
                                                                             , {itemLocationAssignment.StorageDeviceEid}   
                                                                             , {null}  
                                                                             , {command.Eid}
                                                                             ,IIF({command.DeviceType == (int)DeviceType.AutomatedColumn} or {command.DeviceType == (int)DeviceType.HanddrawnColumn}, case when {itemLocationAssignment.Quantity} >= {location.Quantity} then null else {itemLocationAssignment.Quantity} end,{itemLocationAssignment.Quantity})
                                                                             , {location.Quantity}
                                                                             , {$@"{command.Firstname[0]}. {command.Lastname}"}
                                                                             , {command.QuantityChangeAction.ToString()}
                                                                             , NULL
                                                                             , 1
                                                                             , {"Sending Updated Quantities Request to AdminPortal"}
                                                                             , {itemLocationAssignment.LocationName}
                                                                             , NEWID()
                                                                             , SYSDATETIMEOFFSET()
                                                                             , NULL
                                                                             , 0
                                                                             , NULL)".TrimInterpolationParams());
                    }
                }

                // Column devices of non-synthetic items update serial assignments, and every other
                // case sets the location quantity. Only the first entry of command.Sns is used.
                if ((command.DeviceType == (int) DeviceType.AutomatedColumn
                     || command.DeviceType == (int) DeviceType.HanddrawnColumn)
                    && !command.Synthetic)
                {
                    var serialNumber = command.Sns.FirstOrDefault();
                    if(serialNumber != null)
                    {                    
                        //If restocking less than the previous value, save the S/N assignments
                        if (itemLocationAssignment == null || itemLocationAssignment.Quantity > location.Quantity)
                        {
                            // UpdateAssignedSerialNumberToItem replaces PreviousNumber with
                            // NewNumber for this item and location. It runs when there is no
                            // current row or the quantity decreases.
                            const string updateAssignment = @"EXECUTE [Stock].[UpdateAssignedSerialNumberToItem] @serialNumberToBeReplaced, @newSerialNumber, @sku, @locationid";

                            _ = Query.Database.ExecuteSqlRawAsync(updateAssignment,
                                new
                                {
                                    serialNumberToBeReplaced = serialNumber.PreviousNumber,
                                    newSerialNumber = serialNumber.NewNumber,
                                    sku = command.ItemId,
                                    locationId = location.LocationId
                                });
                        }
                    }
                }
                else
                {
                    // SetItemLocationAssignmentQuantities takes the location id, the item id and
                    // the new quantity, in that order.
                    const string updateLocationAssignment = @"EXECUTE [Stock].[SetItemLocationAssignmentQuantities] @locationid, @sku, @quantity";

                    _ = Query.Database.ExecuteSqlRawAsync(updateLocationAssignment,
                        new
                        {
                            locationid = location.LocationId,
                            sku = command.ItemId,
                            quantity = location.Quantity
                        });
                }
            });

            // The check builds a fresh query for Active and Inactive statuses and just this item.
            // HasReturnableItemsAsync sets that query's PageSize to 1 regardless of
            // DefaultOdataQueryPageSize.
            if (command.DeviceType == (int) DeviceType.ReturnModule)
            {
                if (await SdSlotService.GetIsSerializedByIdAsync(command.ItemId) == false
                    && await HasReturnableItemsAsync(new ViewModeQuery
                    {
                        ItemStatus = new[]
                        {
                            ItemStatus.Active,
                            ItemStatus.Inactive
                        },
                        ItemIds = new[]
                        {
                            command.ItemId
                        },
                        PageSize = GlobalConstants.DefaultOdataQueryPageSize
                    }) == false)
                {
                    _ = Query.Database.ExecuteSqlInterpolatedAsync(
                        $@"UPDATE [Stock].[Items] SET UpdateOrRestockAction = NULL WHERE Id = {command.ItemId}");
                }
            }
        }

        /// <summary>
        /// ids holds the given item's assignments at non-deleted locations. The second query drops
        /// those ids afterwards and excludes devices with StorageType Receiving or Delivery. One
        /// row per (device Eid, location Eid) pair is returned, each with LocationExists false and
        /// LocationName equal to the trimmed location Eid.
        /// </summary>
        public async Task<IEnumerable<LocationOverview>> GetAllStockLocationsThatHasSpecifiedItemAsync(string itemEid)
        {
            List<string> ids = await Query
                                    .FromSqlInterpolated($@"SELECT
                                                            A.Id 
                                                        FROM [Stock].[ItemLocationAssignments] A
                                                        INNER JOIN [Stock].[Items] IL ON
                                                            IL.Id = A.ItemId AND
                                                            IL.IsDeleted = 0
                                                        INNER JOIN [Stock].[StockLocations] ST ON
	                                                        ST.Id = A.LocationId AND
	                                                        ST.IsDeleted = 0
                                                        WHERE
                                                            IL.Eid = {itemEid}".TrimInterpolationParams())
                                                         .Select(x => x.Id)
                                                         .ToListAsync();

            return await Query
                .FromSqlInterpolated($@"SELECT
                    A.Id AssignmentId
					, SL.Eid LocationId
					, SL.Id LocationInternalId
					, TRIM(SL.Eid) LocationNumber
					, A.LastItemChange
					, SD.Eid StorageDeviceEid
					, A.StorageDeviceId
					, CF.DefinitionValue Responsibility
					, CF1.DefinitionValue Scheduler
					, CF2.DefinitionValue RestockerName
					, CF3.DefinitionValue PickerName
					, A.Quantity LastQuantity
                    , IL.Eid AssignedItemId
				FROM [Stock].[ItemLocationAssignments] A
				INNER JOIN [Stock].[Items] IL ON
					IL.Id = A.ItemId AND
					IL.IsDeleted = 0
				INNER JOIN [Stock].[StorageDevices] SD ON
					SD.Id = A.StorageDeviceId AND
					SD.IsDeleted = 0
				LEFT JOIN
				[Stock].[ItemCustomFieldValues] CF ON IL.Id = CF.ItemId
			            AND CF.[Level] = 'LEVEL-7'
			            AND CF.IsDeleted = 0
			            LEFT JOIN [Stock].[ItemCustomFieldValues] CF1 ON
			            IL.Id = CF1.ItemId
			            AND CF1.[Level] = 'LEVEL-8'
			            AND CF1.IsDeleted = 0
			            LEFT JOIN [Stock].[ItemCustomFieldValues] CF2 on
			            IL.Id = CF2.ItemId
			            AND CF2.[Level] = 'LEVEL-9'
			            AND CF2.IsDeleted = 0
                        LEFT JOIN [Stock].[ItemCustomFieldValues] CF3 on
			            IL.Id = CF3.ItemId
				        AND CF3.[Level] = 'LEVEL-12'
				        AND CF3.IsDeleted = 0
			            Left Join [Stock].[StockLocations] SL
			            ON SL.Id = A.LocationId 
			            And SL.IsDeleted = 0
			            LEFT JOIN [Stock].[StorageModules] SM
			            ON SL.StorageModuleId = SM.Id AND
			            SM.IsDeleted = 0
	        WHERE SL.Id
				and SD.StorageType != {StorageType.Receiving} and SD.StorageType != {StorageType.Delivery}
                GROUP BY A.Id
					, SD.Eid 
					, SD.Name 
					, A.LastItemChange
                    , A.StorageDeviceId
                    , SD.Eid
                    , CF.DefinitionValue 
                    , CF1.DefinitionValue 
                    , CF2.DefinitionValue
                    , CF3.DefinitionValue
                    , SL.Eid 
                    , SL.Id
                ORDER By MIN(SM.[Order])")
                .Select(x => new LocationOverview
                {
                    AssignmentId = x.AssignmentId,
                    LocationId = x.LocationId,
                    LocationNumber = x.LocationNumber,
                    LocationName = x.LocationNumber,
                    StorageDeviceEid = x.StorageDeviceEid,
                    StorageDeviceId = x.StorageDeviceId,
                    Responsibility = x.Responsibility,
                    Scheduler = x.Scheduler,
                    RestockerName = x.RestockerName,
                    PickerName = x.PickerName,
                    LastItemChange = x.LastItemChange,
                    LastQuantity = x.LastQuantity,
                    LocationExists = false,
                    StockLocationId = x.LocationInternalId,
                    AssignedItemId = x.AssignedItemId
                })
                .Where(x => ids.Contains(x.AssignmentId) == false)
                .GroupBy(x => new {x.StorageDeviceEid, x.LocationId})
                .Select(x => x.First())
                .ToListAsync();
        }

        /// <summary>
        /// Summarizes restock data for non-serialized, non-stored items among itemIds: total
        /// quantity, sets of storage types, location statuses and serial numbers, and derived
        /// serialized counts. The SQL reads all such items and filters them by id in memory.
        /// READPAST skips rows locked by other transactions.
        /// </summary>
        public async Task<IEnumerable<DailyUseLocationRestockWaitCount>> CountWaitRestocksAsync(
            IEnumerable<string> itemIds)
        {
            // Duplicate ids are removed. An id with no qualifying rows produces no entry, so the
            // output can be shorter than the input.
            var checkList = itemIds.Distinct().ToList();

            var collection = await Query
                .FromSqlInterpolated($@"SELECT
	                I.Id ItemId
					, I.PackageQuantity 
                    , SD.StorageType 
					, SL.Status
					, IA.Quantity Quantity
					, IA.SerialNumber
				from [Stock].items I (READPAST)
				INNER JOIN [Stock].ItemLocationAssignments IA (READPAST) 
					ON IA.ItemId = I.Id
                INNER JOIN [Stock].StockLocations SL (READPAST) 
					ON SL.Id = IA.LocationId 
					AND SL.IsDeleted = 0
                INNER JOIN [Stock].StorageModules SM ON SM.Id = SL.StorageModuleId AND SM.IsDeleted = 0
                INNER JOIN [Stock].StorageDevices SD (READPAST) 
					ON SD.Id = SL.StorageDeviceId 
					AND SD.IsDeleted = 0
					AND SD.{StorageDeviceProvisioningStatusCriteria.GetWhereClauseSqlCodePart()}
				LEFT JOIN [Stock].ItemDevicePinCodes IDPC ON
					IDPC.ItemEid = I.Eid
					AND IDPC.SDEid = SD.Eid
					AND IDPC.IsDeleted = 0
				WHERE I.Eid = I.Eid
					AND I.IsDeleted = 0
                    AND I.IsSerialized != 1
					AND I.IsStored != 1"
                    .TrimInterpolationParams())
                .Select(x => new
                {
                    x.ItemId,
                    x.PackageQuantity,
                    x.StorageType,
                    x.Status,
                    x.Quantity,
                    x.SerialNumber
                })
                .ToListAsync();
            
            // RestockedSerializedItems sums quantities on StorageType values other than 5.
            // StockedSerializedItems sums the quantities and lists the serials on StorageType 2.
            // TotalSerializedItemCount is the floor of that StorageType 2 quantity divided by
            // PackageQuantity, or 0 when PackageQuantity is not positive. Example: 11 units with
            // PackageQuantity 4 give floor(2.75) = 2. The serial set can hold one null entry.
            return collection
                .Where(x => checkList.Contains(x.ItemId))
                .GroupBy(x => x.ItemId)
                .Select(x => new
                {
                    ItemId = x.Key,
                    x.First().PackageQuantity,
                    StorageType = new HashSet<short>(x.Select(y => (short) y.StorageType)),
                    Statuses = new HashSet<byte>(x.Select(y => (byte) y.Status)),
                    Quantity = x.Sum(y => y.Quantity),
                    SerialNumbers = new HashSet<string>(x
                        .Select(y => y.SerialNumber)
                        .ToArray()),
                    RestockedSerializedItems = (int?) x.Sum(y => y.StorageType != 5 ? y.Quantity : 0),
                    StockedSerializedItems = (Quantity: (int?) x.Sum(y => y.StorageType == 2 ? y.Quantity : 0),
                        SerialNumbers: x.
                            Where(y => y.StorageType == 2)
                            .Select(y => y.SerialNumber)
                            .ToArray())
                })
                .Select(x => new DailyUseLocationRestockWaitCount
                {
                    Item = new DailyUseOverview
                    {
                        Id = x.ItemId,
                        Quantity = x.Quantity
                    },
                    StorageType = x.StorageType.ToArray(),
                    Statuses = x.Statuses.ToArray(),
                    PackageQuantity = x.PackageQuantity,
                    SerialNumbers = x.SerialNumbers,
                    PreviousRestockedSerialNumbers = x.StockedSerializedItems.SerialNumbers,
                    RestockedSerializedItems = x.RestockedSerializedItems ?? 0,
                    TotalSerializedItemCount = x.PackageQuantity > 0
                        ? (int) Math.Floor(
                            Convert.ToDecimal(x.StockedSerializedItems.Quantity) / x.PackageQuantity)
                        : 0
                })
                .ToList();
        }

        /// <summary>
        /// Sums the returnable quantity of the serialized item with the given Eid across the rows
        /// from GetNotDeletedQueryStatement for Active | Inactive. ReturnModule devices add 0, and
        /// modules in ReadyForAction, ReadyForInstallation or Uninstallation are excluded. A null
        /// sum becomes 0 for each row, and no rows give 0.
        /// </summary>
        public async Task<int> CountRequestedReturnAsync(string itemEid)
        {
            return (await Query.FromSqlRaw(GetNotDeletedQueryStatement(
                    ItemStatus.Active | ItemStatus.Inactive,
                    new PagedQueryOptions
                    {
                        Eid = itemEid,
                        IsSerialized = true,
                        SerialNumber = null
                    }))
                .Select(x => new
                {
                    Quantity = Query.FromSqlInterpolated($@"SELECT 
                            ISNULL(SUM(CASE WHEN SD.DeviceType = {DeviceType.ReturnModule} THEN 0 ELSE A.Quantity END),0)
                        FROM [Stock].[ItemLocationAssignments] A WITH (READPAST)
                        INNER JOIN [Stock].[StockLocations] S ON
	                        S.Id = A.LocationId AND
	                        S.IsDeleted = 0
                        INNER JOIN [Stock].[StorageModules] a2 on
	                        a2.Id = s.StorageModuleId AND
                            a2.IsDeleted = 0
                        INNER JOIN [Stock].[StorageDevices] SD (READPAST) ON
	                        SD.Id = S.StorageDeviceId AND
	                        SD.IsDeleted = 0
                        WHERE
	                        S.Status = 0 AND
	                        A.ItemId = {x.ItemInfo.Id} AND
	                        SD.State = 10 And
	                        a2.State != {StorageModuleStates.ReadyForAction} AND
	                        a2.State != {StorageModuleStates.ReadyForInstallation} AND
                            a2.State != {StorageModuleStates.Uninstallation}")
                        .Sum(a => (int?)a.Quantity) ?? 0
                })
                .ToListAsync())
                .Sum(x => x.Quantity);
        }

        /// <summary>
        /// Returns consumption tasks for active items whose Eid starts with ItemNameOrNumber,
        /// narrowed by optional Responsibility, Scheduler and device-name patterns. Only items with
        /// an assignment due today for the given screen location are kept.
        /// </summary>
        public async Task<IEnumerable<DailyUseConsumptionTodo>> GetConsumptionTodosAsync(
            DailyUseConsumptionTodoQuery consumptionTodoQuery)
        {
            // A null ItemNameOrNumber concatenates to "%" and matches every Eid. Each optional
            // filter is bypassed through its "= ''" alternative when the value is null or empty;
            // otherwise the value is a LIKE pattern from the caller. Items without a device show
            // as Synthetic. A non-empty device-name filter drops them, because SD.Name is NULL
            // there.
            IEnumerable<DailyUseConsumptionTodo> items = (await Query
                .FromSqlInterpolated($@"SELECT
					I.Name as ItemName
                    , I.Id AS ItemId
                    , I.Eid AS ItemEid
					, I.DefaultBarcode as DefaultItemBarcode
					, CF.DefinitionValue AS Scheduler
					, CF1.DefinitionValue AS Responsibility
					, ISNULL(SD.Name, 'Synthetic') AS StorageDeviceName
					, SD.Eid AS StorageDeviceEId
					, SD.Id AS StorageDeviceId
					, SL.Eid AS LocationNumber
					, SL.Id as StockLocationId
				FROM [Stock].[Items] I
				LEFT JOIN [Stock].[ItemCustomFieldValues] CF ON I.Id = CF.ItemId
	                AND CF.[Level] = 'LEVEL-8'
	                AND CF.IsDeleted = 0
	                LEFT JOIN [Stock].[ItemCustomFieldValues] CF1 ON
	                I.Id = CF1.ItemId
                    AND CF1.[Level] = 'LEVEL-7'
	                AND CF1.IsDeleted = 0
                LEFT JOIN [Stock].[ItemLocationAssignments] A ON A.ItemId = I.Id
                LEFT JOIN [Stock].[StockLocations] SL ON
	                SL.Id = A.LocationId
                    AND SL.IsDeleted = 0
                LEFT JOIN [Stock].[StorageModules] SM ON SL.StorageModuleId = SM.Id
                    AND SM.IsDeleted = 0
                LEFT JOIN [Stock].[StorageDevices] SD ON
	                SD.Id = A.StorageDeviceId
	                AND SD.IsDeleted = 0
                WHERE
	                I.Eid LIKE {consumptionTodoQuery.ItemNameOrNumber + "%"}
                    AND
	                I.IsDeleted = 0
                    AND I.IsActive = 1
                    AND (CF1.DefinitionValue LIKE {consumptionTodoQuery.Responsibility ?? string.Empty} or {consumptionTodoQuery.Responsibility ?? string.Empty} = '')
	                AND (CF.DefinitionValue LIKE {consumptionTodoQuery.Scheduler ?? string.Empty} or {consumptionTodoQuery.Scheduler ?? string.Empty} = '')
                    AND (SD.Name LIKE {consumptionTodoQuery.StorageDeviceName ?? string.Empty} or {consumptionTodoQuery.StorageDeviceName ?? string.Empty} = '')")
                .Select(x => new DailyUseConsumptionTodo
                {
                    ItemId = x.ItemId,
                    ItemEid = x.ItemEid,
                    ItemBarcode = x.DefaultItemBarcode,
                    ItemName = x.ItemName,
                    LocationNumber = x.LocationNumber,
                    Responsibility = x.Responsibility,
                    Scheduler = x.Scheduler,
                    StorageDeviceDeviceName = x.StorageDeviceName,
                    StorageDeviceEid = x.StorageDeviceEId,
                    StorageDeviceId = x.StorageDeviceId,
                    LocationId = x.StockLocationId
                })
                .ToListAsync())
                .OrderBy(x => x.LocationNumber)
                .ToList();

            // An empty list is returned before the assignment lookup runs.
            if (items.Any() == false)
            {
                return items;
            }

            IDictionary<string, IList<DailyUseConsumptionTodoAssignment>> itemAssignments =
                await GetUserItemAssignments(consumptionTodoQuery.Responsibility, consumptionTodoQuery.Scheduler);

            // The Where is lazy, so it runs, and reads DateTime.UtcNow, each time the returned
            // sequence is enumerated. An item stays when one of its Eid's assignments meets three
            // conditions. Its consumption pattern's ByLocalWeekday result equals today's weekday.
            // Its ScreenLocation matches or is null. Its slot equals the item's LocationNumber,
            // unless that number is null. Items without assignments are dropped.
            return items.Where(item =>
            {
                if (itemAssignments.TryGetValue(item.ItemEid, out var availableAssignments))
                {
                    return availableAssignments.Any(a =>
                        a.SlotConsumptionPattern != null &&
                        a.SlotConsumptionPattern.ByLocalWeekday(DateTime.UtcNow, true) == DateTime.UtcNow.GetWeekday() &&
                        (a.ScreenLocation == consumptionTodoQuery.ScreenLocation || a.ScreenLocation == null) &&
                        (item.LocationNumber == null || a.SlotEid == item.LocationNumber));
                }

                return false;
            });
        }

        /// <summary>
        /// Counts the picks that GetUserItemPicks returns for the item at the given time.
        /// </summary>
        public async Task<int> GetUserPickCountAsync(DateTime commonDateTime, string itemId) => 
            (await GetUserItemPicks(commonDateTime, itemId)).Count();

        /// <summary>
        /// True when any of the item's counting assignments has a ReportPattern whose
        /// ByLocalWeekday result equals the weekday of localDateTime. The time is used as given,
        /// without UTC conversion.
        /// </summary>
        public async Task<bool> IsUserResponsibleForCountingInDateAsync(DateTime localDateTime, string itemId)
        {
            IList<DailyUseConsumptionReportTodoAssignment> itemAssignments =
                await GetUserItemCountingAssignments(itemId);

            return itemAssignments.Any(a =>
                a.ReportPattern != null &&
                a.ReportPattern.ByLocalWeekday(localDateTime, true) == localDateTime.GetWeekday());
        }

        /// <summary>
        /// Returns a SQL fragment that starts with AND, so it must follow an existing WHERE clause,
        /// as in GetUserPicksAsync. It keeps rows in State 10 that either have no CustomerId or
        /// belong to a non-deleted customer. That customer needs either VMIState 10, VMISuspended
        /// null or 0 and a StartDate before GETDATE(), or GMIState 10, GMISuspended null or 0 and
        /// no EndDate.
        /// </summary>
        private string GetActiveCustomersForGlc()
        {
            return @" AND ([State] = 10)
	  AND ((CustomerId in (
						Select eid from [Company].[Customers]
						WHERE 1 = 1
						AND IsDeleted = 0
						AND (VMIState = 10 OR GMIState = 10)
						AND (ISNULL(VMISuspended, 0) = 0 OR ISNULL(GMISuspended, 0) = 0)
						AND (
							(StartDate < GETDATE()
								AND VMIState = 10
								AND (ISNULL(VMISuspended, 0) = 0))
						OR
						(EndDate is null
								AND GMIState = 10
								AND (ISNULL(GMISuspended, 0) = 0)))
	 ) OR (CustomerId is NULL))";
        }

        /// <summary>
        /// This utility method helps us to do the sorting of ListSerializedItems and assigning
        /// to results variable
        /// </summary>
        /// <param name="query"> Containing sorting, pagination related information </param>
        /// <param name="results"> The filtered or sorted list present in the results is assigned to output variable </param>
        private bool ListSerializedItemInstancesSortExpression(ViewModeQuery query, List<SerializedItemInstanceView> results)
        {
            // Returns false, leaving results untouched, when AllValues is set and
            // DoesItemIncludeFillKpi rejects the query. Otherwise each recognized key, first in
            // OrderBy and then in Sorting, sorts the original results again, so the last
            // recognized key decides the final order. Unknown keys change nothing.
            if (query.AllValues != null && !DoesItemIncludeFillKpi(query))
            {
                return false;
            }
            // When no key matches, output stays a copy of results in the original order.
            SerializedItemInstanceView[] output = results.ToArray();

            if (query.OrderBy != null)
                foreach (var key in query.OrderBy)
                    if (key.Key == "ProductGroup")
                        output = results.OrderBy(item => item.KeyAttributes.ProductGroup).ToArray();
                    else if (key.Key == "ProductCategory")
                        output = results.OrderBy(item => item.KeyAttributes.ProductCategory).ToArray();
                    else if (key.Key == "ProductSubCategory")
                        output = results.OrderBy(item => item.KeyAttributes.ProductSubCategory).ToArray();
                    else if (key.Key == "SerialNumber")
                        output = results.OrderBy(item => item.SerialNumber).ToArray();
                    else if (key.Key == "LocationNumber")
                        output = results.OrderBy(item => item.KeyAttributes.DefaultLocation.Location.Eid).ToArray();
                    else if (key.Key == "DueDate")
                        output = results.OrderBy(item => item.DueDate).ToArray();
                    else if (key.Key == "QuantityShort")
                        output = results.OrderBy(item => item.KeyAttributes.DefaultLocation.Quantity).ToArray();
                    else if (key.Key == "ConsumptionTime")
                        output = results.OrderBy(item => item.KeyAttributes.DefaultLocation.Location.StorageModule.ConsumptionTime).ToArray();


            // SortOrder null or "ASC" sorts the Sorting keys ascending and "DESC" sorts them
            // descending; any other value leaves the Sorting keys without effect.
            if (query.SortOrder == null || query.SortOrder == "ASC")
                foreach (var key in query.Sorting)
                    if (key.Key == "ProductGroup")
                        output = results.OrderBy(item => item.KeyAttributes.ProductGroup).ToArray();
                    else if (key.Key == "ProductCategory")
                        output = results.OrderBy(item => item.KeyAttributes.ProductCategory).ToArray();
                    else if (key.Key == "ProductSubCategory")
                        output = results.OrderBy(item => item.KeyAttributes.ProductSubCategory).ToArray();
                    else if (key.Key == "SerialNumber")
                        output = results.OrderBy(item => item.SerialNumber).ToArray();
                    else if (key.Key == "LocationNumber")
                        output = results.OrderBy(item => item.KeyAttributes.DefaultLocation.Location.Eid).ToArray();
                    else if (key.Key == "DueDate")
                        output = results.OrderBy(item => item.DueDate).ToArray();
                    else if (key.Key == "QuantityShort")
                        output = results.OrderBy(item => item.KeyAttributes.DefaultLocation.Quantity).ToArray();
                    else if (key.Key == "ConsumptionTime")
                        output = results.OrderBy(item => item.KeyAttributes.DefaultLocation.Location.StorageModule.ConsumptionTime).ToArray();


            if (query.SortOrder != null && query.SortOrder == "DESC")
                foreach (var key in query.Sorting)
                    if (key.Key == "ProductGroup")
                        output = results.OrderByDescending(item => item.KeyAttributes.ProductGroup).ToArray();
                    else if (key.Key == "ProductCategory")
                        output = results.OrderByDescending(item => item.KeyAttributes.ProductCategory).ToArray();
                    else if (key.Key == "ProductSubCategory")
                        output = results.OrderByDescending(item => item.KeyAttributes.ProductSubCategory).ToArray();
                    else if (key.Key == "SerialNumber")
                        output = results.OrderByDescending(item => item.SerialNumber).ToArray();
                    else if (key.Key == "LocationNumber")
                        output = results.OrderByDescending(item => item.KeyAttributes.DefaultLocation.Location.Eid)
                            .ToArray();
                    else if (key.Key == "DueDate")
                        output = results.OrderByDescending(item => item.DueDate).ToArray();
                    else if (key.Key == "QuantityShort")
                        output = results.OrderByDescending(item => item.KeyAttributes.DefaultLocation.Quantity).ToArray();
                    else if (key.Key == "ConsumptionTime")
                        output = results.OrderByDescending(item => item.KeyAttributes.DefaultLocation.Location.StorageModule.ConsumptionTime).ToArray();

            // results is refilled in place because the caller keeps using the same list instance.
            results.Clear();
            results.AddRange(output);

            return true;
        }
    }
}
