/*
 * Exposes the stock settings group as typed properties over stored setting values: one string
 * array of customizable fields and three identification field slots, each with a show-label flag.
 * Each property passes its key together with a static default SettingValue to the base helpers, so
 * the key string and the default's Id must match. The group id is fixed through SettingGroupId,
 * which every default also carries.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class StockSettings : SettingGroup
    {
        /// <summary>
        /// Static initializers run in textual order, so this must stay above the defaults below,
        /// which copy its value when the type initializes; reassigning it later does not update
        /// them.
        /// </summary>
        public static string SettingGroupId = "StockSettings";

        public StockSettings()
        {
        }

        /// <summary>
        /// Always reports SettingGroupId and drops assignments, so every instance has the same Id.
        /// </summary>
        public override string Id
        {
            get { return SettingGroupId; }
            set { }
        }

        /// <summary>
        /// Builds the group from a stored group and its values through the base constructor.
        /// </summary>
        public StockSettings(SettingGroup settingGroup, IEnumerable<SettingValue> settingValues) : base(settingGroup, settingValues) { }

        /// <summary>
        /// Default for the customizable field list: an empty string, typed String.
        /// </summary>
        private static readonly SettingValue CustomizableFieldsDefaultValue = new SettingValue() { Id = "StockCustomizableFields", SettingGroupId = SettingGroupId, Value = string.Empty, DataType = "String" };

        /// <summary>
        /// Value is the enum member name "ItemExternalId"; AllowedValues joins all member names
        /// with "|", ordered by underlying value as Enum.GetNames returns them.
        /// </summary>
        private static readonly SettingValue AdministrationItemIdentificationField1DefaultValue = new SettingValue() { Id = "AdministrationItemIdentificationField1", SettingGroupId = SettingGroupId, Value = string.Format("{0}", AdministrationItemIdentification.ItemExternalId), DataType = "String", AllowedValues = string.Join("|", Enum.GetNames(typeof(AdministrationItemIdentification))) };
        /// <summary>
        /// Convert.ToString(true) stores "True", while Field3's flag below stores "False".
        /// </summary>
        private static readonly SettingValue AdministrationItemIdentificationField1ShowLabelDefaultValue = new SettingValue() { Id = "AdministrationItemIdentificationField1ShowLabel", SettingGroupId = SettingGroupId, Value = Convert.ToString(true), DataType = "Boolean" };

        /// <summary>
        /// Same allowed list as Field1, defaulting to "ItemDescription".
        /// </summary>
        private static readonly SettingValue AdministrationItemIdentificationField2DefaultValue = new SettingValue() { Id = "AdministrationItemIdentificationField2", SettingGroupId = SettingGroupId, Value = string.Format("{0}", AdministrationItemIdentification.ItemDescription), DataType = "String", AllowedValues = string.Join("|", Enum.GetNames(typeof(AdministrationItemIdentification))) };
        private static readonly SettingValue AdministrationItemIdentificationField2ShowLabelDefaultValue = new SettingValue() { Id = "AdministrationItemIdentificationField2ShowLabel", SettingGroupId = SettingGroupId, Value = Convert.ToString(true), DataType = "Boolean" };

        /// <summary>
        /// Defaults to "None", with its label flag off, unlike the first two slots.
        /// </summary>
        private static readonly SettingValue AdministrationItemIdentificationField3DefaultValue = new SettingValue() { Id = "AdministrationItemIdentificationField3", SettingGroupId = SettingGroupId, Value = string.Format("{0}", AdministrationItemIdentification.None), DataType = "String", AllowedValues = string.Join("|", Enum.GetNames(typeof(AdministrationItemIdentification))) };
        private static readonly SettingValue AdministrationItemIdentificationField3ShowLabelDefaultValue = new SettingValue() { Id = "AdministrationItemIdentificationField3ShowLabel", SettingGroupId = SettingGroupId, Value = Convert.ToString(false), DataType = "Boolean" };

        /// <summary>
        /// Read as an array through GetArraySetting, although the default stores a plain string.
        /// </summary>
        public string[] CustomizableFields
        {
            get
            {
                return this.GetArraySetting("StockCustomizableFields", CustomizableFieldsDefaultValue);
            }

            set
            {
                this.SetSetting("StockCustomizableFields", value, CustomizableFieldsDefaultValue);
            }
        }

        /// <summary>
        /// The setter hands the raw string to SetSetting without consulting AllowedValues.
        /// </summary>
        public string AdministrationItemIdentificationField1
        {
            get
            {
                return this.GetStringSetting("AdministrationItemIdentificationField1", AdministrationItemIdentificationField1DefaultValue);
            }

            set
            {
                this.SetSetting("AdministrationItemIdentificationField1", value, AdministrationItemIdentificationField1DefaultValue);
            }
        }

        /// <summary>
        /// bool? lets the getter return and the setter pass null as well as true or false.
        /// </summary>
        public bool? AdministrationItemIdentificationField1ShowLabel
        {
            get
            {
                return this.GetBooleanSetting("AdministrationItemIdentificationField1ShowLabel", AdministrationItemIdentificationField1ShowLabelDefaultValue);
            }

            set
            {
                this.SetSetting("AdministrationItemIdentificationField1ShowLabel", value, AdministrationItemIdentificationField1ShowLabelDefaultValue);
            }
        }

        /// <summary>
        /// Mirrors Field1 with its own key and default.
        /// </summary>
        public string AdministrationItemIdentificationField2
        {
            get
            {
                return this.GetStringSetting("AdministrationItemIdentificationField2", AdministrationItemIdentificationField2DefaultValue);
            }

            set
            {
                this.SetSetting("AdministrationItemIdentificationField2", value, AdministrationItemIdentificationField2DefaultValue);
            }
        }

        /// <summary>
        /// Mirrors Field1ShowLabel; its default is "True".
        /// </summary>
        public bool? AdministrationItemIdentificationField2ShowLabel
        {
            get
            {
                return this.GetBooleanSetting("AdministrationItemIdentificationField2ShowLabel", AdministrationItemIdentificationField2ShowLabelDefaultValue);
            }

            set
            {
                this.SetSetting("AdministrationItemIdentificationField2ShowLabel", value, AdministrationItemIdentificationField2ShowLabelDefaultValue);
            }
        }

        /// <summary>
        /// Third slot, whose default is None.
        /// </summary>
        public string AdministrationItemIdentificationField3
        {
            get
            {
                return this.GetStringSetting("AdministrationItemIdentificationField3", AdministrationItemIdentificationField3DefaultValue);
            }

            set
            {
                this.SetSetting("AdministrationItemIdentificationField3", value, AdministrationItemIdentificationField3DefaultValue);
            }
        }

        /// <summary>
        /// Default "False", so the third label flag starts off.
        /// </summary>
        public bool? AdministrationItemIdentificationField3ShowLabel
        {
            get
            {
                return this.GetBooleanSetting("AdministrationItemIdentificationField3ShowLabel", AdministrationItemIdentificationField3ShowLabelDefaultValue);
            }

            set
            {
                this.SetSetting("AdministrationItemIdentificationField3ShowLabel", value, AdministrationItemIdentificationField3ShowLabelDefaultValue);
            }
        }
    }
}
