/*
 * Decides whether a location assignment may be used for a given lot number, for taking stock out
 * and for returning it. Both IsLocationValid overloads differ only in the element type of the
 * taken quantities. They hand CheckLocationValidity a lambda that runs only when the last check
 * needs it. IsLocationForReturnValid repeats the same first checks but treats an empty location
 * differently: it refuses it only when a different lot is already taken there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    internal class LotNumberFilterHelper
    {
        public static bool IsLocationValid(
            string lotNumber,
            ItemLocationAssignmentView locationAssignment,
            DeviceType storageDeviceType,
            IEnumerable<ItemAvailableQuantity> takenQuantities)
        {
            // The lambda is true when nothing is taken yet for the same item, location and rule. A
            // null list counts as nothing taken.
            return CheckLocationValidity(lotNumber, storageDeviceType, locationAssignment, () => takenQuantities?.Any(x => x.Id == locationAssignment.ItemId && x.LocationId == locationAssignment.LocationId && x.Rule == locationAssignment.Rule) != true);
        }

        public static bool IsLocationValid(
            string lotNumber,
            ItemLocationAssignmentView locationAssignment,
            DeviceType storageDeviceType,
            IEnumerable<ItemLocationView> takenQuantities)
        {
            return CheckLocationValidity(lotNumber, storageDeviceType, locationAssignment, () => takenQuantities?.Any(x => x.ItemId == locationAssignment.ItemId && x.LocationId == locationAssignment.LocationId && x.LocationRule == locationAssignment.Rule) != true);
        }

        private static bool CheckLocationValidity(
            string lotNumber,
            DeviceType storageDeviceType,
            ItemLocationAssignmentView locationAssignment,
            Func<bool> takenQuantitiesAction)
        {
            // Items without lot tracking are accepted at any location before any other check runs.
            if (!locationAssignment.Item.HasLotNumbersTracking)
            {
                return true;
            }
            
            // Special-handling items are accepted only in an open storage device.
            if (locationAssignment.Item.HasSpecialHandling && (storageDeviceType != DeviceType.OpenStorageDevice))
            {
                return false;
            }

            // A location passes this gate when the item is serialized or special-handling, when
            // the location is empty (quantity zero or below), or when it already holds the
            // requested lot.
            if (locationAssignment.Item.IsSerialized || locationAssignment.Item.HasSpecialHandling || locationAssignment.Quantity <= 0 || locationAssignment.LotNumber == lotNumber)
            {
                // Example: lot "L2" at a location holding "L1" with quantity 5 fails the gate. The
                // same location at quantity 0 passes, and it is accepted when the lot is blank or
                // when nothing is taken there yet.
                return locationAssignment.Item.IsSerialized || string.IsNullOrWhiteSpace(lotNumber) || (locationAssignment.Quantity > 0 || takenQuantitiesAction.Invoke());
            }

            return false;
        }

        public static bool IsLocationForReturnValid(
            string lotNumber,
            ItemLocationAssignmentView locationAssignment,
            DeviceType storageDeviceType,
            IEnumerable<ItemLocationView> takenQuantities)
        {
            if (!locationAssignment.Item.HasLotNumbersTracking)
            {
                return true;
            }

            if (locationAssignment.Item.HasSpecialHandling && (storageDeviceType != DeviceType.OpenStorageDevice))
            {
                return false;
            }

            if (locationAssignment.Item.IsSerialized || locationAssignment.Item.HasSpecialHandling || locationAssignment.Quantity <= 0 || locationAssignment.LotNumber == lotNumber)
            {
                // Serialized items and locations that still hold stock are accepted without
                // looking at taken quantities.
                if (locationAssignment.Item.IsSerialized || locationAssignment.Quantity > 0)
                {
                    return true;
                }

                // An empty location is refused for a return only when the taken list holds another
                // lot for the same item, location and rule. A null list accepts it.
                return takenQuantities == null || !takenQuantities.Any(
                           x => x.LotNumber != lotNumber &&
                           x.ItemId == locationAssignment.ItemId && x.LocationId == locationAssignment.LocationId && x.LocationRule == locationAssignment.Rule);
            }

            return false;
        }
    }
}
