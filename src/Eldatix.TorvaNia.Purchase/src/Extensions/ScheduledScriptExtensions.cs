using Eldatix.TorvaNia.Purchase.Lookups;

namespace Eldatix.TorvaNia.Purchase.Extensions
{
    /// <summary>
    /// Contains various extensions for the <see cref="ScheduledScript"/>.
    /// </summary>
    public static class ScheduledScriptExtensions
    {
        /// <summary>
        /// Gets the name of the filter rule of the script.
        /// </summary>
        /// <returns>Returns null if <see cref="ScheduledScript"/> does not contain any filter rule.</returns>
        public static string ActiveRuleName(this ScheduledScript script)
        {
            // Only service scripts have a filter rule. Every other type returns null.
            if (script.Type == ScheduledScriptTypes.Service)
                return "QuantityForService";

            return null;
        }

        /// <summary>
        /// Same rule as for ScheduledScript, so the two overloads must be changed together.
        /// </summary>
        public static string ActiveRuleName(this ScheduledCustomScript script)
        {
            if (script.Type == ScheduledScriptTypes.Service)
                return "QuantityForService";

            return null;
        }
    }
}
