/*
 * Maps a nullable RestockFromService value to a location assignment rule and to a serialized
 * instance status. The two switches pair Condemn with Rule10 and Disposed, and
 * AssignAndFailOnLevelBelow with Rule30 and NonRestockable.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    internal class RuleHelper
    {
        public static LocationAssignmentRule GetRuleFromServiceRestockType(RestockFromService? restockFromServiceAs)
        {
            switch (restockFromServiceAs)
            {
                case RestockFromService.Condemn:
                    return LocationAssignmentRule.Rule10;
                case RestockFromService.AssignAndFailOnLevelBelow:
                    return LocationAssignmentRule.Rule30;
                // Null and any value without its own case fall back to Rule20, matching
                // Restockable in the method below.
                default:
                    return LocationAssignmentRule.Rule20;
            }
        }

        public static SerializedInstanceStatus GetInstanceStatusFromServiceRestockType(RestockFromService? restockFromServiceAs)
        {
            switch (restockFromServiceAs)
            {
                case RestockFromService.Condemn:
                    return SerializedInstanceStatus.Disposed;
                case RestockFromService.AssignAndFailOnLevelBelow:
                    return SerializedInstanceStatus.NonRestockable;
                // A new restock type needs a case in both methods to keep the rule and the status
                // paired.
                default:
                    return SerializedInstanceStatus.Restockable;
            }
        }
    }
}
