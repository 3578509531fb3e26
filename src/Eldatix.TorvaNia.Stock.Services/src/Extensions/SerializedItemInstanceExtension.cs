/*
 * Decides whether a serialized instance must be locked because its service calibration limits are
 * used up. Every check returns false unless the item is serialized, flagged for service
 * calibration and has calibration data. The pick check uses only the usage count. The return check
 * and the entity check apply the same three tests in the same order (picked time, usage count,
 * then tool life for assemblies), one to a view and one to a stored instance, so a rule change
 * must be made in both.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Services.Extensions
{
    public static class SerializedItemInstanceExtension
    {
        public static bool ShouldLockSerializedItemInstanceForPick(
            this SerializedItemInstanceView view,
            Item item)
        {
            if (!item.IsSerialized
                || !item.HasServiceCalibration
                || item.ServiceCalibration == null)
            {
                return false;
            }

            // A calibration limit of zero or less disables the count check; otherwise reaching the
            // limit exactly already locks, e.g. 5 uses against a limit of 5.
            var hasConsumedNumberOfTimes = view.NumberOfTimesUsed != null
                                           &&
                                           item.ServiceCalibration.NumberOfTimesUsed > 0;

            return hasConsumedNumberOfTimes
                   &&
                   view.NumberOfTimesUsed >= item.ServiceCalibration.NumberOfTimesUsed;
        }

        public static bool ShouldLockSerializedItemInstanceForReturn(
            this SerializedItemInstanceView view,
            Item item)
        {
            if (!item.IsSerialized
                || !item.HasServiceCalibration
                || item.ServiceCalibration == null)
            {
                return false;
            }

            // The time test only runs when the instance has picked seconds and at least one of
            // weeks, days or hours is set; unset parts then count as zero.
            var hasConsumedTimePeriod = view.PickedSeconds != null
                                           &&
                                           item.ServiceCalibration.TimePicked != null
                                           &&
                                           (item.ServiceCalibration.TimePicked.Weeks
                                            ?? item.ServiceCalibration.TimePicked.Days
                                            ?? item.ServiceCalibration.TimePicked.Hours)
                                           !=
                                           null;

            if (hasConsumedTimePeriod)
            {
                // Converts the limit to seconds: 1 week, 2 days and 3 hours give 604800 + 172800 +
                // 10800 = 788400.
                var serviceCalibrationTimePickedSeconds =
                    (item.ServiceCalibration.TimePicked.Weeks
                     ?? 0)
                    * 7
                    * 24
                    * 60
                    * 60
                    +
                    (item.ServiceCalibration.TimePicked.Days
                     ?? 0)
                    * 24
                    * 60
                    * 60
                    +
                    (item.ServiceCalibration.TimePicked.Hours
                     ?? 0)
                    * 60
                    * 60;

                // Strictly greater: picked time equal to the limit does not lock, unlike the count
                // and tool life tests, which lock on reaching the limit.
                if (view.PickedSeconds > serviceCalibrationTimePickedSeconds)
                {
                    return true;
                }
            }

            // Same count rule as the pick check, so a returned instance that reached its use limit
            // locks even without a time limit.
            var hasConsumedNumberOfTimes = view.NumberOfTimesUsed != null
                                           &&
                                           item.ServiceCalibration.NumberOfTimesUsed > 0;

            if (hasConsumedNumberOfTimes
                &&
                view.NumberOfTimesUsed >= item.ServiceCalibration.NumberOfTimesUsed)
            {
                return true;
            }

            // Tool life is only checked for assemblies whose calibration has a tool life value.
            if (item.IsAssembly &&
                item.ServiceCalibration.ToolLife?.Value != null &&
                view.ToolLifeConsumed >= item.ServiceCalibration.ToolLife.Value)
            {
                return true;
            }

            return false;
        }

        public static bool ShouldLockSerializedItemInstance(this SerializedItemInstance instance, Item item)
        {
            if (!item.IsSerialized
                || !item.HasServiceCalibration
                || item.ServiceCalibration == null)
            {
                return false;
            }

            var hasConsumedTimePeriod = instance.PickedSeconds != null
                                           &&
                                           item.ServiceCalibration.TimePicked != null
                                           &&
                                           (item.ServiceCalibration.TimePicked.Weeks
                                            ?? item.ServiceCalibration.TimePicked.Days
                                            ?? item.ServiceCalibration.TimePicked.Hours)
                                           !=
                                           null;

            if (hasConsumedTimePeriod)
            {
                var serviceCalibrationTimePickedSeconds =
                    (item.ServiceCalibration.TimePicked.Weeks
                     ?? 0)
                    * 7
                    * 24
                    * 60
                    * 60
                    +
                    (item.ServiceCalibration.TimePicked.Days
                     ?? 0)
                    * 24
                    * 60
                    * 60
                    +
                    (item.ServiceCalibration.TimePicked.Hours
                     ?? 0)
                    * 60
                    * 60;

                // Same strict comparison as the view-based check, so an instance at exactly its
                // time limit stays unlocked.
                if (instance.PickedSeconds > serviceCalibrationTimePickedSeconds)
                {
                    return true;
                }
            }

            var hasConsumedNumberOfTimes = instance.NumberOfTimesUsed != null
                                           &&
                                           item.ServiceCalibration.NumberOfTimesUsed > 0;

            if (hasConsumedNumberOfTimes
                &&
                instance.NumberOfTimesUsed >= item.ServiceCalibration.NumberOfTimesUsed)
            {
                return true;
            }

            if (item.IsAssembly &&
                item.ServiceCalibration.ToolLife?.Value != null &&
                instance.ToolLifeConsumed >= item.ServiceCalibration.ToolLife.Value)
            {
                return true;
            }

            return false;
        }
    }
}
