/*
 * Prepares item location views for picking and returning. Pick views on item-handling devices are
 * split into package-sized pieces, and pick quantities can be adjusted for negative corrections.
 * For returns, picks are grouped by item, lot and assignment rule, and locations are gathered per
 * group. Return locations that already have picks are relinked to them. In both return paths,
 * group IDs are computed before the locations are ordered by the iterator service.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using Eldatix.TorvaNia.Domain.Model.Queries;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemService : IDailyUseItemService, IReadOnlyService<Item>
    {
        private IEnumerable<ItemLocationForPickView> SplitToSingleDispenseViews(ItemLocationForPickView view)
        {
            // Devices without ItemHandling get the view back unchanged as a single element.
            if (((StorageDeviceCapability)view.Capabilities).HasFlag(StorageDeviceCapability.ItemHandling))
            {
                var splittedViews = new List<ItemLocationForPickView>();
                while(view.Quantity > 0)
                {
                    var splittedView = new ItemLocationForPickView();
                    _objectCopier.CopyProperties(view, splittedView);
                    // PackageQuantity must have a value here. Example: Quantity 25 and
                    // PackageQuantity 10 give pieces of 10, 10 and 5.
                    splittedView.Quantity = Math.Min(view.Quantity, view.PackageQuantity.Value);

                    view.Quantity -= view.PackageQuantity.Value;
                    // The input view is changed as it is split. Only the first copy keeps the
                    // original ManipulationGroupId, because later copies are taken after it is
                    // cleared. The input's Quantity ends at zero or below.
                    view.ManipulationGroupId = null;
                    splittedViews.Add(splittedView);
                }
                return splittedViews;
            }
            return new[] { view };
        }

        private static int CalculateQuantityForPick(int totalQuantity, int quantity, int packageQuantity, bool isCoilStorageDevice)
        {
            // A non-negative quantity leaves the total as it is. A negative one is taken off the
            // total.
            if (quantity >= 0)
            {
                return totalQuantity;
            }
            if (!isCoilStorageDevice)
            {
                return totalQuantity + quantity;
            }

            // Coil devices round the reduced total up to a whole package. Example: total 25,
            // quantity -7 and package 10 give 18, which rounds up to 20.
            if ((totalQuantity + quantity) % packageQuantity == 0)
                return totalQuantity + quantity;

            return totalQuantity + quantity + (packageQuantity - (totalQuantity + quantity) % packageQuantity);
        }


        public IQueryable<ItemLocationForReturnView> UpdateItemLocationsForReturn(IEnumerable<ItemLocationForReturnView> locations)
        {
            var locationsWithPreviouslyCreatedPicks = locations.Where(x => x.Source?.HandlingGroupId != null);
            
            var groups = locationsWithPreviouslyCreatedPicks.GroupBy(
                x => x.Source.HandlingGroupId);

            if (groups.Any())
            {
                foreach (var group in groups)
                {
                    // Each handling group uses the first location's source picks, summed per pick
                    // and serial number.
                    LinkPicksToLocations(group.First().Source.Picks.GroupBy(x => new {x.PickId, x.SerialNumber})
                                .Select(x => (x.Key.PickId, x.Key.SerialNumber, x.Sum(y => y.Quantity))).ToArray(), group.ToArray());
                }
            }

            _locationIteratorService.CalculateGroupIDs(locations);
            return _locationIteratorService.OrderLocations(locations);
        }

        public IQueryable<ItemLocationForReturnView> GetItemLocationsForReturnCreateList(string deviceId, LocationAssignmentRule typeOfReturn, IReadOnlyCollection<PickForReturnView> returnedQuantities)
        {
            // ToDictionary throws if two returned quantities share a PickId.
            var returnedQuantitiesByPickId = returnedQuantities.ToDictionary(x => x.PickId);
            var query = _pickRepository.Get().Where(x => returnedQuantitiesByPickId.Keys.Contains(x.Id));

            // Serial-numbered picks always use ReusableSerial and drop the lot. A Source return
            // uses the pick's ItemState, or Source when that is null. Any other return type
            // applies to every non-serial pick.
            var pickGroups = query.Select(x => new { x.Id, x.ItemId, x.ItemState, x.SerialNumber, x.LotNumber }).ToArray()
                .GroupBy(x => new { x.ItemId, LotNumber = string.IsNullOrEmpty(x.SerialNumber) ? x.LotNumber : null, Rule = !string.IsNullOrEmpty(x.SerialNumber) ? LocationAssignmentRule.ReusableSerial : typeOfReturn == LocationAssignmentRule.Source ? (x.ItemState ?? LocationAssignmentRule.Source) : typeOfReturn }).ToArray();


            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            var allLocations = new List<ItemLocationForReturnView>();
            foreach (var group in pickGroups)
            {
                // Locations from earlier groups are passed in with each call.
                var locations = GetItemLocationsForReturn(deviceId, group.Key.ItemId, group.Key.Rule, group.Key.LotNumber, group.Select(y => (y.Id, y.SerialNumber, returnedQuantitiesByPickId[y.Id].Quantity)).ToArray(), true, allLocations, legacyCustomFields).ToArray();
                allLocations.AddRange(locations);
            }


            _locationIteratorService.CalculateGroupIDs(allLocations);
            return _locationIteratorService.OrderLocations(allLocations);
        }


    }
}
