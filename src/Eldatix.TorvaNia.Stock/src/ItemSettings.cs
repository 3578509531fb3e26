/*
 * Exposes the item settings group as typed properties over the settings base class. Each property
 * passes a string key and a static SettingValue to a base getter or to SetSetting. That
 * SettingValue holds the key's default text, its data type and the group id. The key in each
 * accessor equals the Id of its default object, so a rename has to change both. Two properties
 * return nullable booleans and three return string arrays.
 */
using System;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Stock
{
    public class ItemSettings : SettingGroup
    {
        /// <summary>
        /// A const, so every default below can use it in its initializer whatever the declaration
        /// order, and the Id property always returns this text.
        /// </summary>
        public const string SettingGroupId = "ItemSettings";
        /// <summary>
        /// There is one default object per key, shared by all instances; this one starts as an
        /// empty string and is read back through GetArraySetting.
        /// </summary>
        private static readonly Settings.SettingValue CustomizableFieldsDefaultValue = new Settings.SettingValue{
            Id = "ItemCustomizableFields",
            SettingGroupId = SettingGroupId,
            Value = string.Empty,
            DataType = "String"
        };
        /// <summary>
        /// The default text is "True", which Convert.ToString(true) produces, and the type is
        /// tagged Boolean.
        /// </summary>
        private static readonly Settings.SettingValue MandatoryReasonCodeForScrapDefaultValue = new Settings.SettingValue{
            Id = "MandatoryReasonCodeForScrap",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = "Boolean"
        };
        /// <summary>
        /// The default text is the single word "Scrap", though the property below reads it as a
        /// string array.
        /// </summary>
        private static readonly Settings.SettingValue ReasonCodeForScrapDefaultValue = new Settings.SettingValue{
            Id = "ReasonCodeForScrap",
            SettingGroupId = SettingGroupId,
            Value = "Scrap",
            DataType = "String"
        };

        private static readonly Settings.SettingValue ReasonCodeForRecycleDefaultValue = new Settings.SettingValue{
            Id = "ReasonCodeForRecycle",
            SettingGroupId = SettingGroupId,
            Value = string.Empty,
            DataType = "String"
        };
        private static readonly Settings.SettingValue MandatoryWithPriceDefaultValue = new Settings.SettingValue{
            Id = "MandatoryWithPrice",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = "Boolean"
        };

        /// <summary>
        /// The parameterless constructor does nothing here and leaves all state to the base type.
        /// </summary>
        public ItemSettings()
        {

        }

        /// <summary>
        /// Hands the stored group and its values to the base constructor unchanged, and adds
        /// nothing of its own.
        /// </summary>
        public ItemSettings(SettingGroup settingGroup, System.Collections.Generic.IEnumerable<Settings.SettingValue> settingValues) : base(settingGroup, settingValues)
        {

        }

        /// <summary>
        /// The setter discards its value, so assigning Id never changes the group id that is
        /// reported.
        /// </summary>
        public override string Id { get => SettingGroupId; set {} }

        /// <summary>
        /// Reads and writes under the key "ItemCustomizableFields", not the property's own name.
        /// </summary>
        public string[] CustomizableFields {
            get => GetArraySetting("ItemCustomizableFields", CustomizableFieldsDefaultValue);
            set => SetSetting("ItemCustomizableFields", value, CustomizableFieldsDefaultValue);
        }

        public bool? MandatoryReasonCodeForScrap {
            get { return GetBooleanSetting("MandatoryReasonCodeForScrap", MandatoryReasonCodeForScrapDefaultValue); }
            set { SetSetting("MandatoryReasonCodeForScrap", value, MandatoryReasonCodeForScrapDefaultValue); }
        }

        /// <summary>
        /// An array property whose default is the single text "Scrap", not a list.
        /// </summary>
        public string[] ReasonCodeForScrap {
            get { return GetArraySetting("ReasonCodeForScrap", ReasonCodeForScrapDefaultValue); }
            set { SetSetting("ReasonCodeForScrap", value, ReasonCodeForScrapDefaultValue); }
        }

        public string[] ReasonCodeForRecycle {
            get { return GetArraySetting("ReasonCodeForRecycle", ReasonCodeForRecycleDefaultValue); }
            set { SetSetting("ReasonCodeForRecycle", value, ReasonCodeForRecycleDefaultValue); }
        }

        /// <summary>
        /// A nullable flag whose default text is "True", stored with the Boolean tag.
        /// </summary>
        public bool? MandatoryWithPrice {
            get { return GetBooleanSetting("MandatoryWithPrice", MandatoryWithPriceDefaultValue); }
            set { SetSetting("MandatoryWithPrice", value, MandatoryWithPriceDefaultValue); }
        }
    }
}
