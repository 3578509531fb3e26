/*
 * Decides which rectangular storage locations contain others on the same Z plane, for several
 * location view types. A location's X and Y give a corner, and the rectangle extends right by its
 * width and toward smaller Y by its height. The private IsLocationImmersed tests whether one
 * rectangle lies wholly inside another, edges included. The public methods use it to drop
 * contained locations from a list, to ask whether a location contains another and to find a
 * containing one. All of them except GetBaseLocations and the public IsLocationImmersed also
 * require the same StorageModuleId.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    public class TrayStockLocationHelper
    {
        /// <summary>
        /// Returns the locations that no other location on the same Z contains, without looking at
        /// StorageModuleId. Other locations are excluded by Id, so two locations with different Ids
        /// and the same rectangle each contain the other, and both are dropped.
        /// </summary>
        public static StockLocationView[] GetBaseLocations(IEnumerable<StockLocationView> locationViews)
        {
            var childLocations = new List<StockLocationView>();

            for (int i = 0; i < locationViews.Count(); i++)
            {
                StockLocationView current = locationViews.ElementAt(i);
                if (locationViews.Any(x =>x.Id != current.Id && x.Z == current.Z &&
                    IsLocationImmersed(x.X.Value, x.Y.Value, x.Dimension.X.Value, x.Dimension.Y.Value,
                        current.X.Value, current.Y.Value, current.Dimension.X.Value, current.Dimension.Y.Value)))
                {
                    childLocations.Add(current);
                }
            }

            return locationViews.Where(x => !childLocations.Contains(x)).ToArray();
        }

        /// <summary>
        /// True when another location in the same storage module and on the same Z lies inside
        /// current. Candidates are excluded through IsSame, which compares geometry rather than Id,
        /// so a location with exactly the same rectangle is not counted as a child. Null or empty
        /// input gives false.
        /// </summary>
        public static bool HasChildLocations(TrayStockLocationView current, IEnumerable<TrayStockLocationView> locations)
        {
            if (current == null || locations == null || !locations.Any())
            {
                return false;
            }

            foreach (TrayStockLocationView location in locations.Where(x=>!IsSame(x, current) && x.StorageModuleId == current.StorageModuleId && x.Z == current.Z))
            {
                if (IsLocationImmersed(
                    current.X.Value, current.Y.Value, current.Dimension.X.Value, current.Dimension.Y.Value,
                    location.X.Value, location.Y.Value, location.Dimension.X.Value, location.Dimension.Y.Value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as the TrayStockLocationView overload, applied to StockLocationView.
        /// </summary>
        public static bool HasChildLocations(StockLocationView current, IEnumerable<StockLocationView> locationViews)
        {
            if (current == null || locationViews == null || !locationViews.Any())
            {
                return false;
            }

            foreach (StockLocationView location in locationViews.Where(x => !IsSame(x, current) && x.StorageModuleId == current.StorageModuleId && x.Z == current.Z))
            {
                if (IsLocationImmersed(
                    current.X.Value, current.Y.Value, current.Dimension.X.Value, current.Dimension.Y.Value,
                    location.X.Value, location.Y.Value, location.Dimension.X.Value, location.Dimension.Y.Value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test again, applied to StockLocation.
        /// </summary>
        public static bool HasChildLocations(StockLocation current, IEnumerable<StockLocation> locationViews)
        {
            if (current == null || locationViews == null || !locationViews.Any())
            {
                return false;
            }

            foreach (StockLocation location in locationViews.Where(x => !IsSame(x, current) && x.StorageModuleId == current.StorageModuleId && x.Z == current.Z))
            {
                if (IsLocationImmersed(
                    current.X.Value, current.Y.Value, current.Dimension.X.Value, current.Dimension.Y.Value,
                    location.X.Value, location.Y.Value, location.Dimension.X.Value, location.Dimension.Y.Value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the Id of the first location, in array order, that contains current within the
        /// same storage module and Z, or null if none does. When containers are nested, the first
        /// match wins, and it need not be the innermost one.
        /// </summary>
        public static string FindBaseLocation(ItemAssignmentStockLocationView current, ItemAssignmentStockLocationView[] locationViews)
        {
            if (current == null || locationViews == null || !locationViews.Any())
            {
                return null;
            }

            // The arguments are in the opposite order from HasChildLocations: here the candidate
            // is the parent and current is the child.
            foreach (var location in locationViews.Where(x => !IsSame(x, current) && x.StorageModuleId == current.StorageModuleId && x.Z == current.Z))
            {
                if (IsLocationImmersed(
                    location.X.Value, location.Y.Value, location.Dimensions.X.Value, location.Dimensions.Y.Value,
                    current.X.Value, current.Y.Value, current.Dimensions.X.Value, current.Dimensions.Y.Value))
                {
                    return location.Id;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as above, but it returns the containing view itself.
        /// </summary>
        public static TrayStockLocationView FindBaseLocation(TrayStockLocationView current, TrayStockLocationView[] locations)
        {
            if (current == null || locations == null || !locations.Any())
            {
                return null;
            }

            foreach (var location in locations.Where(x => !IsSame(x, current) && x.StorageModuleId == current.StorageModuleId && x.Z == current.Z))
            {
                if (IsLocationImmersed(
                    location.X.Value, location.Y.Value, location.Dimension.X.Value, location.Dimension.Y.Value,
                    current.X.Value, current.Y.Value, current.Dimension.X.Value, current.Dimension.Y.Value))
                {
                    return location;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares geometry only; neither storage module nor Z is checked here.
        /// </summary>
        public static bool IsLocationImmersed(TrayStockLocationView parent, TrayStockLocationView child)
        {
            return IsLocationImmersed(
                parent.X.Value, parent.Y.Value, parent.Dimension.X.Value, parent.Dimension.Y.Value,
                child.X.Value, child.Y.Value, child.Dimension.X.Value, child.Dimension.Y.Value);
        }

        /// <summary>
        /// Example: a parent at (0, 10) sized 10 x 10 covers X 0 to 10 and Y 0 to 10. A child at
        /// (2, 8) sized 3 x 3 covers X 2 to 5 and Y 5 to 8, so all four checks pass and the result
        /// is true. Equal rectangles also return true.
        /// </summary>
        private static bool IsLocationImmersed(int parentPosX, int parentPosY, int parentWidth, int parentHeight,
                                               int childPosX, int childPosY, int childWidth, int childHeight)
        {
            if (parentPosX <= childPosX && parentPosY >= childPosY &&
                parentPosX + parentWidth >= childPosX + childWidth && parentPosY - parentHeight <= childPosY - childHeight)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Two locations count as the same when position, Z and both dimensions are equal; Id is
        /// not compared. X, Y and the dimensions are nullable, so two nulls compare as equal.
        /// </summary>
        private static bool IsSame(TrayStockLocationView parent, TrayStockLocationView child)
        {
            return parent.X == child.X && parent.Y == child.Y && parent.Z == child.Z &&
                parent.Dimension.X == child.Dimension.X && parent.Dimension.Y == child.Dimension.Y;
        }

        private static bool IsSame(ItemAssignmentStockLocationView parent, ItemAssignmentStockLocationView child)
        {
            return parent.X == child.X && parent.Y == child.Y && parent.Z == child.Z &&
                parent.Dimensions.X == child.Dimensions.X && parent.Dimensions.Y == child.Dimensions.Y;
        }

        private static bool IsSame(StockLocationView parent, StockLocationView child)
        {
            return parent.X == child.X && parent.Y == child.Y && parent.Z == child.Z &&
                parent.Dimension.X == child.Dimension.X && parent.Dimension.Y == child.Dimension.Y;
        }

        private static bool IsSame(StockLocation parent, StockLocation child)
        {
            return parent.X == child.X && parent.Y == child.Y && parent.Z == child.Z &&
                parent.Dimension.X == child.Dimension.X && parent.Dimension.Y == child.Dimension.Y;
        }
    }
}
