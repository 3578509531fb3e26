/*
 * Gives a display name for a LocationAssignmentRule: NotUsed becomes "New", null stays null, and
 * other members return their enum name; the plain overload delegates to the nullable one.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Extensions
{
    public static class LocationAssignmentRuleExtensions
    {
        public static string GetName(this LocationAssignmentRule rule)
        {
            return GetName((LocationAssignmentRule?)rule);
        }

        public static string GetName(this LocationAssignmentRule? rule)
        {
            return rule == LocationAssignmentRule.NotUsed
                ? "New"
                : rule?.ToString();
        }
    }
}
