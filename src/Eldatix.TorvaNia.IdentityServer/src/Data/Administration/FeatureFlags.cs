/*
 * Groups the API scope names as string constants and exposes two arrays: ApiScopes.All lists every
 * scope, while FeatureFlags.All holds only the full-access scope.
 */
namespace Eldatix.TorvaNia.IdentityServer.Data.Administration
{
    public static class FeatureFlags
    {
        /// <summary>
        /// Contains only FullAccess. Because FullAccess is a const, this initializer does not
        /// depend on the order in which the static fields of ApiScopes are initialized.
        /// </summary>
        public static string[] All = new[]
        {
            ApiScopes.FullAccess
        };

        public static class ApiScopes
        {
            public const string CostAllocation = "api-cost_allocation";
            public const string MasterData = "api-master_data";
            public const string Items = "api-items";
            public const string Purchasing = "api-purchasing";
            public const string Stock = "api-stock";
            public const string Assignments = "api-assignments";
            public const string AccessControl = "api-access_control";
            public const string System = "api-system";
            public const string Reporting = "api-reporting";
            public const string PickLists = "api-pick_lists";
            public const string FullAccess = "api-full_access";

            /// <summary>
            /// Lists all eleven constants above in declaration order. A new scope constant appears
            /// here only if it is also added to this array.
            /// </summary>
            public static readonly string[] All = new[] { CostAllocation, MasterData, Items, Purchasing, Stock, Assignments, AccessControl, System, Reporting, PickLists, FullAccess };
        }
    }
}
