/*
 * Exposes a customer's configuration as typed properties backed by string setting values held in
 * the SettingGroup base. Each stored property hands its key, taken with nameof, and a static
 * default SettingValue to the base helpers GetBooleanSetting, GetStringSetting, GetIntSetting or
 * GetArraySetting when read and SetSetting when written. FeatureFlags merges the customer's stored
 * flags with environment-wide features. A family of read-only booleans then tests that merged
 * string for individual flag names, and MaxItemsCount also depends on one of those flags. The
 * group identifier is fixed, so every instance reports the same Id.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Settings.Contracts
{
    using System;
    using System.Collections.Generic;

    public class CustomerSettingsGroup : SettingGroup
    {
        /// <summary>
        /// Used both by Id and by every default value below, so stored values and defaults carry
        /// the same group key.
        /// </summary>
        public const string SettingGroupId = "CustomerSettingsGroup";

        /// <summary>
        /// Computed once when the type's static fields initialize; static initializers run in
        /// textual order, so this runs before the default fields below are created.
        /// </summary>
        public static readonly HashSet<string> SettingIds = GetSettingGroupIds<CustomerSettingsGroup>();

        /// <summary>
        /// Defaults hold their values as strings: Convert.ToString(true) yields "True" and
        /// nameof(Boolean) yields "Boolean". Each literal Id here equals the nameof key its
        /// property passes alongside it, so renaming a property means changing its default Id by
        /// hand.
        /// </summary>
        private static readonly SettingValue AllowIntegrationDefaultValue = new SettingValue
        {
            Id = "AllowIntegrations",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue CustomerAllowMoveItemDefaultValue = new SettingValue
        {
            Id = "CustomerAllowMoveItem",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue ShowDashboardDefaultValue = new SettingValue
        {
            Id = "ShowDashboard",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue EnableItemNotificationsDefaultValue = new SettingValue
        {
            Id = "EnableItemNotifications",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue EnableErpDefaultValue = new SettingValue
        {
            Id = "EnableErp",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        /// <summary>
        /// One of only two boolean defaults in this class set to false, the other being
        /// AllowAssemblies.
        /// </summary>
        private static readonly SettingValue EnablePickListsDefaultValue = new SettingValue
        {
            Id = "EnablePickLists",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue EnableTransfersDefaultValue = new SettingValue
        {
            Id = "EnableTransfers",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue EnableServiceDefaultValue = new SettingValue
        {
            Id = "EnableService",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue EnableRecycleDefaultValue = new SettingValue
        {
            Id = "EnableRecycle",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue AllowDurableItemsDefaultValue = new SettingValue
        {
            Id = "AllowDurableItems",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue AllowCustomOrdersDefaultValue = new SettingValue
        {
            Id = "AllowCustomOrders",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue EnableItemsLifecycleDefaultValue = new SettingValue
        {
            Id = "EnableItemsLifecycle",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        private static readonly SettingValue AllowPickingRestrictionsDefaultValue = new SettingValue
        {
            Id = "AllowPickingRestrictions",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        /// <summary>
        /// An empty string is the default for a value that is read back as a string array through
        /// GetArraySetting.
        /// </summary>
        private static readonly SettingValue AllowedImportExportEntitiesDefaultValue = new SettingValue
        {
            Id = "AllowedImportExportEntities",
            SettingGroupId = SettingGroupId,
            Value = string.Empty,
            DataType = nameof(String)
        };

        private static readonly SettingValue AllowAssembliesDefaultValue = new SettingValue
        {
            Id = "AllowAssemblies",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = nameof(Boolean)
        };

        /// <summary>
        /// The URI is copied from ConnectivitySettings when the static fields initialize, so later
        /// changes to that instance do not reach this default. An exception thrown there surfaces
        /// as a TypeInitializationException on first use of the class.
        /// </summary>
        private static readonly SettingValue StockOptimizationUriDefaultValue = new SettingValue
        {
            Id = "StockOptimizationUri",
            SettingGroupId = SettingGroupId,
            Value = ConnectivitySettings.Instance.StockOptimizationUri,
            DataType = nameof(String)
        };

        private static readonly SettingValue StockOptimizationSimulationUriDefaultValue = new SettingValue
        {
            Id = "StockOptimizationSimulationUri",
            SettingGroupId = SettingGroupId,
            Value = ConnectivitySettings.Instance.StockOptimizationSimulationUri,
            DataType = nameof(String),
        };

        /// <summary>
        /// Stored as the string "20000" with data type Int32; MaxItemsCount bypasses it when the
        /// unlimited flag is present.
        /// </summary>
        private static readonly SettingValue MaxItemsCountDefaultValue = new SettingValue
        {
            Id = "MaxItemsCount",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(20000),
            DataType = nameof(Int32)
        };

        /// <summary>
        /// The default is null, and the FeatureFlags getter guards a null read with ?? string.Empty
        /// before concatenating.
        /// </summary>
        private static readonly SettingValue FeatureFlagsDefaultValue = new SettingValue
        {
            Id = "FeatureFlags",
            SettingGroupId = SettingGroupId,
            Value = null,
            DataType = nameof(String)
        };

        /// <summary>
        /// The setter discards its argument, so assignments from callers or deserializers leave Id
        /// at the constant.
        /// </summary>
        public override string Id
        {
            get => SettingGroupId;
            set { }
        }

        public CustomerSettingsGroup()
        {
        }

        /// <summary>
        /// Passes an existing group and its values straight to the base constructor; this class
        /// adds no instance state of its own.
        /// </summary>
        public CustomerSettingsGroup(
            SettingGroup settingGroup,
            IEnumerable<SettingValue> settingValues)
            : base(settingGroup, settingValues)
        {
        }

        /// <summary>
        /// Every stored property follows this shape: the getter passes its nameof key and default
        /// to a typed base reader, and the setter passes the same pair to SetSetting.
        /// </summary>
        public bool? AllowIntegrations
        {
            get => GetBooleanSetting(nameof(AllowIntegrations), AllowIntegrationDefaultValue);
            set => SetSetting(nameof(AllowIntegrations), value, AllowIntegrationDefaultValue);
        }

        public bool? CustomerAllowMoveItem
        {
            get => GetBooleanSetting(nameof(CustomerAllowMoveItem), CustomerAllowMoveItemDefaultValue);
            set => SetSetting(nameof(CustomerAllowMoveItem), value, CustomerAllowMoveItemDefaultValue);
        }

        public bool? ShowDashboard
        {
            get => GetBooleanSetting(nameof(ShowDashboard), ShowDashboardDefaultValue);
            set => SetSetting(nameof(ShowDashboard), value, ShowDashboardDefaultValue);
        }

        public bool? EnableItemNotifications
        {
            get => GetBooleanSetting(nameof(EnableItemNotifications), EnableItemNotificationsDefaultValue);
            set => SetSetting(nameof(EnableItemNotifications), value, EnableItemNotificationsDefaultValue);
        }

        public bool? EnableErp
        {
            get => GetBooleanSetting(nameof(EnableErp), EnableErpDefaultValue);
            set => SetSetting(nameof(EnableErp), value, EnableErpDefaultValue);
        }

        public bool? EnablePickLists
        {
            get => GetBooleanSetting(nameof(EnablePickLists), EnablePickListsDefaultValue);
            set => SetSetting(nameof(EnablePickLists), value, EnablePickListsDefaultValue);
        }

        public bool? EnableTransfers
        {
            get => GetBooleanSetting(nameof(EnableTransfers), EnableTransfersDefaultValue);
            set => SetSetting(nameof(EnableTransfers), value, EnableTransfersDefaultValue);
        }

        public bool? EnableService
        {
            get => GetBooleanSetting(nameof(EnableService), EnableServiceDefaultValue);
            set => SetSetting(nameof(EnableService), value, EnableServiceDefaultValue);
        }

        public bool? EnableRecycle
        {
            get => GetBooleanSetting(nameof(EnableRecycle), EnableRecycleDefaultValue);
            set => SetSetting(nameof(EnableRecycle), value, EnableRecycleDefaultValue);
        }

        public bool? AllowDurableItems
        {
            get => GetBooleanSetting(nameof(AllowDurableItems), AllowDurableItemsDefaultValue);
            set => SetSetting(nameof(AllowDurableItems), value, AllowDurableItemsDefaultValue);
        }

        public bool? AllowCustomOrders
        {
            get => GetBooleanSetting(nameof(AllowCustomOrders), AllowCustomOrdersDefaultValue);
            set => SetSetting(nameof(AllowCustomOrders), value, AllowCustomOrdersDefaultValue);
        }

        public bool? EnableItemsLifecycle
        {
            get => GetBooleanSetting(nameof(EnableItemsLifecycle), EnableItemsLifecycleDefaultValue);
            set => SetSetting(nameof(EnableItemsLifecycle), value, EnableItemsLifecycleDefaultValue);
        }

        public bool? AllowPickingRestrictions
        {
            get => GetBooleanSetting(nameof(AllowPickingRestrictions), AllowPickingRestrictionsDefaultValue);
            set => SetSetting(nameof(AllowPickingRestrictions), value, AllowPickingRestrictionsDefaultValue);
        }

        public string[] AllowedImportExportEntities
        {
            get => GetArraySetting(nameof(AllowedImportExportEntities), AllowedImportExportEntitiesDefaultValue);
            set => SetSetting(nameof(AllowedImportExportEntities), value, AllowedImportExportEntitiesDefaultValue);
        }

        public bool? AllowAssemblies
        {
            get => GetBooleanSetting(nameof(AllowAssemblies), AllowAssembliesDefaultValue);
            set => SetSetting(nameof(AllowAssemblies), value, AllowAssembliesDefaultValue);
        }

        /// <summary>
        /// The value is derived only from FeatureFlags, and the empty setter ignores assignments.
        /// Contains is an ordinal substring test on the joined string, so any flag whose text
        /// includes "ap-settings-sso" also turns this on; the same holds for the flag properties
        /// below.
        /// </summary>
        public bool? AllowSSO
        {
            get => FeatureFlags?.Contains("ap-settings-sso") ?? false;
            set { }
        }
        
        public bool? AllowStockOptimization
        {
            get => FeatureFlags?.Contains("ap-stock_optimization") ?? false;
            set { }
        }
      
        public string StockOptimizationUri
        {
            get => GetStringSetting(nameof(StockOptimizationUri), StockOptimizationUriDefaultValue);
            set => SetSetting(nameof(StockOptimizationUri), value, StockOptimizationUriDefaultValue);
        }

        public string StockOptimizationSimulationUri
        {
            get => GetStringSetting(nameof(StockOptimizationSimulationUri), StockOptimizationSimulationUriDefaultValue);
            set => SetSetting(nameof(StockOptimizationSimulationUri), value, StockOptimizationSimulationUriDefaultValue);
        }

        /// <summary>
        /// Returns null when FeatureFlags contains "ap-item-max_count-unlimited", and otherwise
        /// reads the stored value with the 20000 default. The setter still writes through
        /// SetSetting while that flag is present, but the getter hides the written value until the
        /// flag is gone.
        /// </summary>
        public int? MaxItemsCount
        {
            get => AllowItemMaxCountUnlimited ? (int?)null : GetIntSetting(nameof(MaxItemsCount), MaxItemsCountDefaultValue);
            set => SetSetting(nameof(MaxItemsCount), value, MaxItemsCountDefaultValue);
        }

        public string FeatureFlags
        {
            // When EnableAllFeatures is on, the stored value is ignored and every name in
            // FeatureFlags.All is joined. The type is fully qualified because inside this class
            // FeatureFlags names this property. Otherwise the stored and environment flags are
            // joined with ";" and the outer semicolons are trimmed. For example, stored "a;b" with
            // environment ["c"] gives "a;b;c", nothing stored with ["c"] gives ";c" and then "c",
            // and both empty gives "". Duplicates are kept.
            get => EnvironmentSettings.Instance.EnableAllFeatures ? string.Join(";", Domain.Model.FeatureFlags.All) :
                ((GetStringSetting(nameof(FeatureFlags), FeatureFlagsDefaultValue) ?? string.Empty) + ";" + string.Join(";", EnvironmentSettings.Instance.EnabledFeatures ?? System.Array.Empty<string>())).Trim(';');
            // Only the customer's own flags are stored here. Reading back adds the environment
            // features, so the value read can differ from the value written.
            set => SetSetting(nameof(FeatureFlags), value, FeatureFlagsDefaultValue);
        }
        
        public bool EnableFingerprintLoginMethod
        {
            get => FeatureFlags?.Contains("sfi-login_method-fingerprint") ?? false;
            set { }
        }

        public bool EnableToolLife
        {
            get => FeatureFlags?.Contains("gen-item-tool_life") ?? false;
            set { }
        }

        public bool HasApiFullAccess
        {
            get => FeatureFlags?.Contains("api-full_access") ?? false;
            set { }
        }

        public bool HasApiReportingAccess
        {
            get => FeatureFlags?.Contains("api-reporting") ?? false;
            set { }
        }

        public bool HasApiPickListsAccess
        {
            get => FeatureFlags?.Contains("api-pick_lists") ?? false;
            set { }
        }

        /// <summary>
        /// MaxItemsCount reads this flag to switch off the item limit.
        /// </summary>
        public bool AllowItemMaxCountUnlimited
        {
            get => FeatureFlags?.Contains("ap-item-max_count-unlimited") ?? false;
            set { }
        }

        public bool AllowGlobalLineIntegration
        {
            get => FeatureFlags?.Contains("ap-integration-global_line") ?? false;
            set { }
        }
    }
}
