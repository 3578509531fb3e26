/*
 * Links returned picks to the locations they go back to, and builds restock quantity and location
 * lists for a device from an array of item restock requests. Each restock method folds the
 * requests with Aggregate and passes the sequence built so far into the per-item overload. It then
 * materialises the result before grouping. Legacy custom fields are fetched once per call and
 * shared by every request in it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService :
        IDailyUseItemService, IReadOnlyService<Item>
    {
        /// <summary>
        /// Fills Source and SerialNumbers on each location in place and returns the same array.
        /// Picks are consumed greedily in collection order. For example, picks A=3 and B=2 with
        /// locations of 4 and 1 give the first location A 3 plus B 1, and the second location B 1.
        /// </summary>
        private static ItemLocationForReturnView[] LinkPicksToLocations(IReadOnlyCollection<(string PickId, string SerialNumber, int Quantity)> returnedPicks, ItemLocationForReturnView[] locationsForReturn)
        {
            // The key is the whole tuple, so two identical tuples make ToDictionary throw an
            // ArgumentException.
            var remainingQuantities = returnedPicks.ToDictionary(x => x, x => x.Quantity);
            foreach (var locationForReturn in locationsForReturn)
            {
                var sourcePicks = new List<ReturnSourcePick>();
                // A set, so a serial number shared by several picks is listed once.
                var serialNumbers = new HashSet<string>();
                var remainingQuantity = locationForReturn.Quantity;
                while (remainingQuantity > 0)
                {
                    // Throws InvalidOperationException if location quantities exceed the total
                    // pick quantity, because no pick will have any quantity left.
                    var currentPick = returnedPicks.First(x => remainingQuantities[x] > 0);
                    // Takes as much as both the location and the pick still allow.
                    var currentQuantity = Math.Min(remainingQuantity, remainingQuantities[currentPick]);
                    sourcePicks.Add(new ReturnSourcePick
                    {
                        PickId = currentPick.PickId,
                        Quantity = currentQuantity,
                        SerialNumber = currentPick.SerialNumber
                    });

                    if (currentPick.SerialNumber != null)
                    {
                        serialNumbers.Add(currentPick.SerialNumber);
                    }

                    remainingQuantity -= currentQuantity;
                    remainingQuantities[currentPick] -= currentQuantity;
                }

                locationForReturn.Source = new ReturnSource
                {
                    Picks = sourcePicks
                };
                // Null rather than an empty array when no pick carried a serial number.
                locationForReturn.SerialNumbers = serialNumbers.Any() ? serialNumbers.ToArray() : null;
            }

            return locationsForReturn;
        }

        public IQueryable<ItemAvailableQuantity> GetItemQuantitiesForRestock(
            string deviceId, ItemRestockQuantity[] itemActions)
        {
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            // Each request's results are appended to the sequence, which is also handed to the
            // next request.
            return itemActions
                .Aggregate(Enumerable.Empty<ItemAvailableQuantity>(),
                    (sequence, item) => sequence.Concat(GetItemQuantitiesForRestock(deviceId, item, sequence, legacyCustomFields)))
                .ToArray()
                .GroupBy(g => new {g.Id, g.Rule, g.LotNumber})
                .Select(g => new ItemAvailableQuantity
                {
                    Id = g.First().Id,
                    ItemExternalId = g.First().ItemExternalId,
                    ItemName = g.First().ItemName,
                    Description = g.First().Description,
                    OwnCategory = g.First().OwnCategory,
                    ItemType = g.First().ItemType,
                    CustomFieldValues = g.First().CustomFieldValues,
                    PackageQuantity = g.First().PackageQuantity,
                    Vendor = g.First().Vendor,
                    Manufacturer = g.First().Manufacturer,
                    OrderCode = g.First().OrderCode,
                    ServiceCode = g.First().ServiceCode,
                    BarCode = g.First().BarCode,
                    IsSerialized = g.First().IsSerialized,
                    IsAssembly = g.First().IsAssembly,
                    Rule = g.First().Rule,
                    SerialNumbers = g.First().SerialNumbers,
                    Quantity = g.First().Quantity,
                    AvailableQuantity = Math.Min(OverflowCheckOperation.Sum(g.Select(y => y.AvailableQuantity)), g.First().Quantity),
                    UnitOfMeasure = g.First().UnitOfMeasure,
                    HasLotNumbersTracking = g.First().HasLotNumbersTracking,
                    HasSpecialHandling = g.First().HasSpecialHandling,
                    LotNumber = g.Key.LotNumber,
                    AssignmentsCount = g.First().AssignmentsCount
                })
                .AsQueryable();

        }

        /// <summary>
        /// Same as GetItemLocationsForRestock except that true is passed to the per-item overload.
        /// </summary>
        public IQueryable<ItemLocationForRestockView> GetItemLocationsForRestockCreateList(string deviceId, ItemRestockQuantity[] views)
        {
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var locations = views
                .Aggregate(Enumerable.Empty<ItemLocationForRestockView>(),
                    (sequence, item) => sequence.Concat(GetItemLocationsForRestock(deviceId, item, true, sequence, legacyCustomFields)))
                .ToArray();
            // Grouping and ordering use the device id as well as the collected locations.
            return GroupAndOrderItemLocationsForRestock(deviceId, locations);
        }

        /// <summary>
        /// Passes false to the per-item overload. Otherwise it matches the create-list variant.
        /// </summary>
        public IQueryable<ItemLocationForRestockView> GetItemLocationsForRestock(string deviceId, ItemRestockQuantity[] views)
        {
                var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
                var locations = views
                    .Aggregate(Enumerable.Empty<ItemLocationForRestockView>(),
                        (sequence, item) => sequence.Concat(GetItemLocationsForRestock(deviceId, item, false, sequence, legacyCustomFields)))
                    .ToArray();
                return GroupAndOrderItemLocationsForRestock(deviceId, locations);
        }
    }
}
