/*
 * Defines feature flag keys as string constants and gathers them into collections. Top-level
 * flags, storage-device flags in StorageDevices and API scopes in ApiScopes each have their own
 * constants. FeatureFlags.All combines every storage-device flag with the top-level flags, but
 * includes only one API scope, FullAccess.
 */
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Domain.Model
{
    public static class FeatureFlags
    {
        public const string StockOptimization = "ap-stock_optimization";
        public const string ToolLife = "gen-item-tool_life";
        public const string SSOSettings = "ap-settings-sso";
        public const string ItemMaxCountUnlimited = "ap-item-max_count-unlimited";
        public const string IntegrationGlobalLine = "ap-integration-global_line";
        public const string LoginMethodFingerprint = "sfi-login_method-fingerprint";

        /// <summary>
        /// Reading StorageDevices.All triggers the nested class's own static initialisation, so
        /// that collection is filled before it is concatenated here. The result holds the 8 device
        /// flags followed by 7 others, 15 in all, in that order.
        /// </summary>
        public static IReadOnlyCollection<string> All = StorageDevices.All
            .Concat(new[]
            {
                StockOptimization,
                ToolLife,
                ApiScopes.FullAccess,
                SSOSettings,
                ItemMaxCountUnlimited,
                IntegrationGlobalLine,
                LoginMethodFingerprint
            })
            .ToArray();

        public static class StorageDevices
        {
            public const string KardexMegamatRS = "ap-storage_device-kardex_megamat_rs";
            public const string KardexShuttleXP = "ap-storage_device-kardex_shuttle_xp";
            public const string LantarioSu2020 = "ap-storage_device-lantario_su2020";
            public const string MphSpiralBox = "ap-storage_device-mph_spiral_box";
            public const string ModulaLift = "ap-storage_device-modula";
            public const string MphAvc100 = "ap-storage_device-mph_avc100";
            public const string GalritoCompact = "ap-storage_device_galrito";
            public const string HanelLeanLiftMultiSpace = "ap-storage_device-hanel_lean-lift_multi-space";

            /// <summary>
            /// Lists all eight device constants in declaration order. Exposing the array as
            /// IReadOnlyCollection gives callers only a count and enumeration.
            /// </summary>
            public static readonly IReadOnlyCollection<string> All = new[]
            {
                KardexMegamatRS,
                KardexShuttleXP,
                LantarioSu2020,
                MphSpiralBox,
                ModulaLift,
                MphAvc100,
                GalritoCompact,
                HanelLeanLiftMultiSpace
            };
        }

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
            /// Contains all eleven scope constants. Only FullAccess also appears in
            /// FeatureFlags.All, so the other ten are absent there.
            /// </summary>
            public static readonly string[] All = new[]
            {
                CostAllocation,
                MasterData,
                Items,
                Purchasing,
                Stock,
                Assignments,
                AccessControl,
                System,
                Reporting,
                PickLists,
                FullAccess
            };
        }
    }
}
