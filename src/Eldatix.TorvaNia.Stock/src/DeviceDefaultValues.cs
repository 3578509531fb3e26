/*
 * Defines the default device settings group. A static constructor builds one SettingValue
 * descriptor per setting, each carrying its key, its group id, a default value stored as a string,
 * a data type name and, for some, a pipe-separated list of allowed values. Each public property
 * reads or writes its setting through the base SettingGroup helpers, passing its key together with
 * the matching descriptor. The descriptors are static and shared by every instance; any
 * per-instance values are handled by the base class methods the properties call. Because the
 * static constructor sets SettingGroupId before creating any descriptor, every descriptor records
 * the same group id.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class DeviceDefaultValues : SettingGroup
    {
        /// <summary>
        /// Public, static and not readonly, so any code can reassign it. The Id property reads it
        /// on every call, but the descriptors copy it only once, inside the static constructor, so
        /// a later reassignment changes Id without changing the descriptors.
        /// </summary>
        public static string SettingGroupId;

        /// <summary>
        /// One static descriptor per setting, created once by the static constructor and passed to
        /// both accessors of the matching property.
        /// </summary>
        private static readonly SettingValue LogInOptionsDefaultValue;
        private static readonly SettingValue UseMouseDefaultValue;
        /// <summary>
        /// Its Id is "DefaultPickingFlow" and it backs the DefaultPickingFlow property, despite the
        /// field's own spelling.
        /// </summary>
        private static readonly SettingValue DefaultFickingFlowDefaultValue;

        private static readonly SettingValue UseOwnKeyboardDefaultValue;

        private static readonly SettingValue HideUsernameDefaultValue;

        private static readonly SettingValue UserAllowedToEditQuantityForPickDefaultValue;
        private static readonly SettingValue VerifyQuantityBeforeTakeDefaultValue;
        private static readonly SettingValue ShowPicturesDefaultValue;
        private static readonly SettingValue ShowLoanItemsDefaultValue;
        private static readonly SettingValue AllowEmptyPasswordDefaultValue;
        private static readonly SettingValue ShowPricesDefaultValue;
        private static readonly SettingValue AutoLogOutDefaultValue;
        private static readonly SettingValue TimeForAutoLogOutDefaultValue;
        private static readonly SettingValue AutoUpdateDefaultValue;
        private static readonly SettingValue AutoUpdateAtHoursDefaultValue;
        private static readonly SettingValue AutoUpdateAtMinutesDefaultValue;
        private static readonly SettingValue NewsFeedDefaultValue;
        private static readonly SettingValue SynchronizationPeriodDefaultValue;

        private static readonly SettingValue DeviceLanguageDefaultValue;
        private static readonly SettingValue DeviceAdministratorDefaultValue;
        private static readonly SettingValue OverrideStockCostAllocationSetDefaultValue;
        private static readonly SettingValue CostAllocationSetIdDefaultValue;
        private static readonly SettingValue RestockSortTypeDefaultValue;

        private static readonly SettingValue ShowOccupiedLocationsDefaultValue;

        private static readonly SettingValue DefaultItemViewDefaultValue;
        private static readonly SettingValue ShowPriceAsDefaultValue;
        private static readonly SettingValue ShowCategoryFilterDefaultValue;

        private static readonly SettingValue AllowReturnForOtherDevicesDefaultValue;

        /// <summary>
        /// Parameterless form that leaves all setup to the base constructor.
        /// </summary>
        public DeviceDefaultValues() : base()
        {
        }

        /// <summary>
        /// Passes an existing group and its stored values straight to the base constructor; nothing
        /// here checks that those values belong to this group or use the descriptors' keys.
        /// </summary>
        public DeviceDefaultValues(
            SettingGroup settingGroup
            , IEnumerable<SettingValue> settingValues)
            : base(settingGroup, settingValues)
        {
        }

        /// <summary>
        /// Always returns the static SettingGroupId; the setter discards whatever is assigned, so
        /// assigning any other id leaves what this instance reports unchanged.
        /// </summary>
        public override string Id { get => SettingGroupId; set { } }

        /// <summary>
        /// Runs once, before the type is first used. SettingGroupId must be assigned first, because
        /// each descriptor copies its value as it is created; moving that assignment further down
        /// would leave the earlier descriptors with a null group id.
        /// </summary>
        static DeviceDefaultValues()
        {
            SettingGroupId = "DeviceDefaultValues";

            // Unlike the enum-based lists below, these allowed values are written as literals, so
            // they do not follow renames of any enum; the default "UsernamePassword" is one of
            // them.
            LogInOptionsDefaultValue = new SettingValue
            {
                Id = "LogInOptions",
                SettingGroupId = SettingGroupId,
                Value = "UsernamePassword",
                DataType = nameof(String),
                AllowedValues = "Undefined|UsernamePassword|CardOrCoges",
            };

            // Boolean defaults are stored as text: Convert.ToString(false) gives "False", recorded
            // with the data type name "Boolean" that nameof produces.
            UseMouseDefaultValue = new SettingValue
            {
                Id = "UseMouse",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(false),
                DataType = nameof(Boolean),
            };

            // Enum values become their member names, so the default is "ItemFirst" and the allowed
            // list is "ItemFirst|CostAllocationFirst"; renaming either enum member changes these
            // stored strings.
            DefaultFickingFlowDefaultValue = new SettingValue
            {
                Id = "DefaultPickingFlow",
                SettingGroupId = SettingGroupId,
                Value = PickingFlow.ItemFirst.ToString(),
                DataType = nameof(String),
                AllowedValues = $"{PickingFlow.ItemFirst}|{PickingFlow.CostAllocationFirst}",
            };

            UseOwnKeyboardDefaultValue = new SettingValue
            {
                Id = "UseOwnKeyboard",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(false),
                DataType = nameof(Boolean),
            };

            HideUsernameDefaultValue = new SettingValue
            {
                Id = "HideUsername",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(false),
                DataType = nameof(Boolean),
            };

            UserAllowedToEditQuantityForPickDefaultValue = new SettingValue
            {
                Id = "UserAllowedToEditQuantityForPick",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(true),
                DataType = nameof(Boolean),
            };

            VerifyQuantityBeforeTakeDefaultValue = new SettingValue
            {
                Id = "VerifyQuantityBeforeTake",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(false),
                DataType = nameof(Boolean),
            };

            ShowPicturesDefaultValue = new SettingValue
            {
                Id = "ShowPictures",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(true),
                DataType = nameof(Boolean),
            };

            ShowLoanItemsDefaultValue = new SettingValue
            {
                Id = "ShowLoanItems",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(true),
                DataType = nameof(Boolean),
            };

            AllowEmptyPasswordDefaultValue = new SettingValue
            {
                Id = "AllowEmptyPassword",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(false),
                DataType = nameof(Boolean),
            };

            ShowPricesDefaultValue = new SettingValue
            {
                Id = "ShowPrices",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(true),
                DataType = nameof(Boolean),
            };

            AutoLogOutDefaultValue = new SettingValue
            {
                Id = "AutoLogOut",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(false),
                DataType = nameof(Boolean),
            };

            // Integer defaults are text as well: Convert.ToString(10) yields "10", typed as
            // "Int32", and no allowed values or range are recorded.
            TimeForAutoLogOutDefaultValue = new SettingValue
            {
                Id = "TimeForAutoLogOut",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(10),
                DataType = nameof(Int32),
            };

            // The key here is "SFIAutoUpdate", not the property name AutoUpdate, so the property's
            // accessors pass this literal instead of nameof; both places must change together.
            AutoUpdateDefaultValue = new SettingValue
            {
                Id = "SFIAutoUpdate",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(true),
                DataType = nameof(Boolean),
            };

            // Hours and minutes both default to 0, and neither descriptor sets AllowedValues, so
            // no range travels with them.
            AutoUpdateAtHoursDefaultValue = new SettingValue
            {
                Id = "AutoUpdateAtHours",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(0),
                DataType = nameof(Int32),
            };

            AutoUpdateAtMinutesDefaultValue = new SettingValue
            {
                Id = "AutoUpdateAtMinutes",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(0),
                DataType = nameof(Int32),
            };

            NewsFeedDefaultValue = new SettingValue
            {
                Id = "NewsFeed",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(true),
                DataType = nameof(Boolean),
            };

            // The key comes from nameof(SynchronizationPeriod), so it follows a rename of the
            // property. The default is read from SynchronizationSettings.Instance once, while this
            // type initializes, and is kept as a string: a period of 60000 becomes "60000", and
            // later changes to that instance never reach it. An exception thrown there fails the
            // type initializer, which makes the whole class unusable.
            SynchronizationPeriodDefaultValue = new SettingValue
            {
                Id = nameof(SynchronizationPeriod),
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(SynchronizationSettings.Instance.DefaultSynchronizationPeriodInMilliseconds),
                DataType = nameof(Int32),
            };

            // Default culture name "en-US", kept as a plain string with no allowed list recorded.
            DeviceLanguageDefaultValue = new SettingValue
            {
                Id = "DeviceLanguage",
                SettingGroupId = SettingGroupId,
                Value = "en-US",
                DataType = nameof(String),
            };

            DeviceAdministratorDefaultValue = new SettingValue
            {
                Id = "DeviceAdministrator",
                SettingGroupId = SettingGroupId,
                Value = string.Empty,
                DataType = nameof(String),
            };

            OverrideStockCostAllocationSetDefaultValue = new SettingValue
            {
                Id = "OverrideStockCostAllocationSet",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(false),
                DataType = nameof(Boolean),
            };

            // The only descriptor whose default Value is null rather than text.
            CostAllocationSetIdDefaultValue = new SettingValue
            {
                Id = "CostAllocationSetId",
                SettingGroupId = SettingGroupId,
                Value = null,
                DataType = nameof(String),
            };

            // Its Id comes from nameof(RestockSortType), the property below, so it is
            // "RestockSortType"; the default "Location" is the second entry of "Item|Location".
            RestockSortTypeDefaultValue = new SettingValue
            {
                Id = nameof(RestockSortType),
                SettingGroupId = SettingGroupId,
                Value = ManipulationSortType.Location.ToString(),
                DataType = nameof(String),
                AllowedValues = $"{ManipulationSortType.Item}|{ManipulationSortType.Location}",
            };

            ShowOccupiedLocationsDefaultValue = new SettingValue
            {
                Id = "ShowOccupiedLocations",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(true),
                DataType = nameof(Boolean),
            };

            // The allowed values come out as "Image|Drawing|ItemInformation", with "Image" as the
            // default.
            DefaultItemViewDefaultValue = new SettingValue
            {
                Id = "DefaultItemView",
                SettingGroupId = SettingGroupId,
                Value = ItemViewType.Image.ToString(),
                DataType = nameof(String),
                AllowedValues = $"{ItemViewType.Image}|{ItemViewType.Drawing}|{ItemViewType.ItemInformation}",
            };

            // The allowed values are "NetPrice|GrossPrice", and the default is "NetPrice".
            ShowPriceAsDefaultValue = new SettingValue
            {
                Id = "ShowPriceAs",
                SettingGroupId = SettingGroupId,
                Value = PriceType.NetPrice.ToString(),
                DataType = nameof(String),
                AllowedValues = $"{PriceType.NetPrice}|{PriceType.GrossPrice}",
            };

            ShowCategoryFilterDefaultValue = new SettingValue
            {
                Id = "ShowCategoryFilter",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(false),
                DataType = nameof(Boolean),
            };

            AllowReturnForOtherDevicesDefaultValue = new SettingValue
            {
                Id = "AllowReturnForOtherDevices",
                SettingGroupId = SettingGroupId,
                Value = Convert.ToString(false),
                DataType = nameof(Boolean),
            };
        }

        /// <summary>
        /// Each accessor pair from here on passes one key and one descriptor. The key is the nameof
        /// of the property, which matches the literal Id given in the static constructor
        /// ("LogInOptions" here), so renaming the property without changing that literal makes the
        /// key and the descriptor's Id differ.
        /// </summary>
        public string LogInOptions
        {
            get => this.GetStringSetting(nameof(this.LogInOptions), LogInOptionsDefaultValue);
            set => this.SetSetting(nameof(this.LogInOptions), value, LogInOptionsDefaultValue);
        }

        /// <summary>
        /// Boolean settings are exposed as bool?, so a caller can assign null; what a null does is
        /// decided by the base SetSetting.
        /// </summary>
        public bool? UseMouse
        {
            get => this.GetBooleanSetting(nameof(this.UseMouse), UseMouseDefaultValue);
            set => this.SetSetting(nameof(this.UseMouse), value, UseMouseDefaultValue);
        }

        public string DefaultPickingFlow
        {
            // Passes DefaultFickingFlowDefaultValue, whose Id "DefaultPickingFlow" matches this
            // key.
            get => this.GetStringSetting(nameof(this.DefaultPickingFlow), DefaultFickingFlowDefaultValue);
            set => this.SetSetting(nameof(this.DefaultPickingFlow), value, DefaultFickingFlowDefaultValue);
        }

        public bool? UseOwnKeyboard
        {
            get => this.GetBooleanSetting(nameof(this.UseOwnKeyboard), UseOwnKeyboardDefaultValue);
            set => this.SetSetting(nameof(this.UseOwnKeyboard), value, UseOwnKeyboardDefaultValue);
        }

        public bool? HideUsername
        {
            get => this.GetBooleanSetting(nameof(this.HideUsername), HideUsernameDefaultValue);
            set => this.SetSetting(nameof(this.HideUsername), value, HideUsernameDefaultValue);
        }

        public bool? UserAllowedToEditQuantityForPick
        {
            get => this.GetBooleanSetting(nameof(this.UserAllowedToEditQuantityForPick), UserAllowedToEditQuantityForPickDefaultValue);
            set => this.SetSetting(nameof(this.UserAllowedToEditQuantityForPick), value, UserAllowedToEditQuantityForPickDefaultValue);
        }

        public bool? VerifyQuantityBeforeTake
        {
            get => this.GetBooleanSetting(nameof(this.VerifyQuantityBeforeTake), VerifyQuantityBeforeTakeDefaultValue);
            set => this.SetSetting(nameof(this.VerifyQuantityBeforeTake), value, VerifyQuantityBeforeTakeDefaultValue);
        }

        public bool? ShowPictures
        {
            get => this.GetBooleanSetting(nameof(this.ShowPictures), ShowPicturesDefaultValue);
            set => this.SetSetting(nameof(this.ShowPictures), value, ShowPicturesDefaultValue);
        }

        public bool? ShowLoanItems
        {
            get => this.GetBooleanSetting(nameof(this.ShowLoanItems), ShowLoanItemsDefaultValue);
            set => this.SetSetting(nameof(this.ShowLoanItems), value, ShowLoanItemsDefaultValue);
        }

        public bool? AllowEmptyPassword
        {
            get => this.GetBooleanSetting(nameof(this.AllowEmptyPassword), AllowEmptyPasswordDefaultValue);
            set => this.SetSetting(nameof(this.AllowEmptyPassword), value, AllowEmptyPasswordDefaultValue);
        }

        public bool? ShowPrices
        {
            get => this.GetBooleanSetting(nameof(this.ShowPrices), ShowPricesDefaultValue);
            set => this.SetSetting(nameof(this.ShowPrices), value, ShowPricesDefaultValue);
        }

        public bool? AutoLogOut
        {
            get => this.GetBooleanSetting(nameof(this.AutoLogOut), AutoLogOutDefaultValue);
            set => this.SetSetting(nameof(this.AutoLogOut), value, AutoLogOutDefaultValue);
        }

        /// <summary>
        /// Typed int? and read through GetIntSetting, matching the "Int32" data type of its
        /// descriptor.
        /// </summary>
        public int? TimeForAutoLogOut
        {
            get => this.GetIntSetting(nameof(this.TimeForAutoLogOut), TimeForAutoLogOutDefaultValue);
            set => this.SetSetting(nameof(this.TimeForAutoLogOut), value, TimeForAutoLogOutDefaultValue);
        }

        public bool? AutoUpdate
        {
            // Both accessors use the literal key "SFIAutoUpdate" to match the descriptor's Id,
            // because that Id differs from the property name.
            get => this.GetBooleanSetting("SFIAutoUpdate", AutoUpdateDefaultValue);
            set => this.SetSetting("SFIAutoUpdate", value, AutoUpdateDefaultValue);
        }

        public int? AutoUpdateAtHours
        {
            get => this.GetIntSetting(nameof(this.AutoUpdateAtHours), AutoUpdateAtHoursDefaultValue);
            set => this.SetSetting(nameof(this.AutoUpdateAtHours), value, AutoUpdateAtHoursDefaultValue);
        }

        public int? AutoUpdateAtMinutes
        {
            get => this.GetIntSetting(nameof(this.AutoUpdateAtMinutes), AutoUpdateAtMinutesDefaultValue);
            set => this.SetSetting(nameof(this.AutoUpdateAtMinutes), value, AutoUpdateAtMinutesDefaultValue);
        }

        public bool? NewsFeed
        {
            get => this.GetBooleanSetting(nameof(this.NewsFeed), NewsFeedDefaultValue);
            set => this.SetSetting(nameof(this.NewsFeed), value, NewsFeedDefaultValue);
        }

        /// <summary>
        /// Read and written as int?, through the same key the nameof-based descriptor Id produced.
        /// </summary>
        public int? SynchronizationPeriod
        {
            get => this.GetIntSetting(nameof(this.SynchronizationPeriod), SynchronizationPeriodDefaultValue);
            set => this.SetSetting(nameof(this.SynchronizationPeriod), value, SynchronizationPeriodDefaultValue);
        }

        public string DeviceLanguage
        {
            get => this.GetStringSetting(nameof(this.DeviceLanguage), DeviceLanguageDefaultValue);
            set => this.SetSetting(nameof(this.DeviceLanguage), value, DeviceLanguageDefaultValue);
        }

        public string DeviceAdministrator
        {
            get => this.GetStringSetting(nameof(this.DeviceAdministrator), DeviceAdministratorDefaultValue);
            set => this.SetSetting(nameof(this.DeviceAdministrator), value, DeviceAdministratorDefaultValue);
        }

        public bool? OverrideStockCostAllocationSet
        {
            get => this.GetBooleanSetting(nameof(this.OverrideStockCostAllocationSet), OverrideStockCostAllocationSetDefaultValue);
            set => this.SetSetting(nameof(this.OverrideStockCostAllocationSet), value, OverrideStockCostAllocationSetDefaultValue);
        }

        /// <summary>
        /// Returns whatever GetStringSetting gives for a descriptor whose default Value is null.
        /// </summary>
        public string CostAllocationSetId
        {
            get => this.GetStringSetting(nameof(this.CostAllocationSetId), CostAllocationSetIdDefaultValue);
            set => this.SetSetting(nameof(this.CostAllocationSetId), value, CostAllocationSetIdDefaultValue);
        }

        /// <summary>
        /// Exposed as a string, while DeviceSettings holds its RestockSortType as an enum.
        /// </summary>
        public string RestockSortType
        {
            get => this.GetStringSetting(nameof(this.RestockSortType), RestockSortTypeDefaultValue);
            set => this.SetSetting(nameof(this.RestockSortType), value, RestockSortTypeDefaultValue);
        }

        public bool? ShowOccupiedLocations
        {
            get => this.GetBooleanSetting(nameof(this.ShowOccupiedLocations), ShowOccupiedLocationsDefaultValue);
            set => this.SetSetting(nameof(this.ShowOccupiedLocations), value, ShowOccupiedLocationsDefaultValue);
        }

        public string DefaultItemView
        {
            get => this.GetStringSetting(nameof(this.DefaultItemView), DefaultItemViewDefaultValue);
            set => this.SetSetting(nameof(this.DefaultItemView), value, DefaultItemViewDefaultValue);
        }

        public string ShowPriceAs
        {
            get => this.GetStringSetting(nameof(this.ShowPriceAs), ShowPriceAsDefaultValue);
            set => this.SetSetting(nameof(this.ShowPriceAs), value, ShowPriceAsDefaultValue);
        }

        public bool? ShowCategoryFilter
        {
            get => this.GetBooleanSetting(nameof(this.ShowCategoryFilter), ShowCategoryFilterDefaultValue);
            set => this.SetSetting(nameof(this.ShowCategoryFilter), value, ShowCategoryFilterDefaultValue);
        }

        public bool? AllowReturnForOtherDevices
        {
            // This is the last setting. Adding another one takes a static field, its
            // initialization in the static constructor after SettingGroupId, and a property whose
            // key equals that descriptor's Id.
            get => this.GetBooleanSetting(nameof(this.AllowReturnForOtherDevices), AllowReturnForOtherDevicesDefaultValue);
            set => this.SetSetting(nameof(this.AllowReturnForOtherDevices), value, AllowReturnForOtherDevicesDefaultValue);
        }
    }
}
