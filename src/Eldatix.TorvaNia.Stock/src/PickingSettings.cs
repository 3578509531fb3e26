/*
 * Exposes the picking settings group as typed nullable properties: booleans, strings, integers, a
 * decimal and a string array. Each accessor passes a string key and a static SettingValue to a
 * base getter or to SetSetting. That SettingValue holds the default text, the data type tag and,
 * for the identification keys, a pipe-joined list of allowed values. The key in each accessor
 * equals its default's Id, so both must change together. All defaults are built once during type
 * initialization and shared by every instance.
 */
using System;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class PickingSettings : SettingGroup
    {
        /// <summary>
        /// Unlike ItemSettings this is a static field, not a const, and static initializers run in
        /// textual order. It must therefore stay above the defaults that read it, or they would
        /// capture null as their group id. Each default copies the value once, so a later
        /// assignment here changes what Id returns but not the defaults' SettingGroupId.
        /// </summary>
        public static string SettingGroupId = "PickingSettings";
        /// <summary>
        /// The default text is "True", produced by Convert.ToString(true), and the type is tagged
        /// Boolean.
        /// </summary>
        private static readonly Settings.SettingValue AllowMoveItemDefaultValue = new Settings.SettingValue{
            Id = "AllowMoveItem",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = "Boolean"
        };

        /// <summary>
        /// The default is the text form of Lookups.ItemIdentification.ItemId. AllowedValues lists
        /// two entries, ItemId and ItemName, separated by "|".
        /// </summary>
        private static readonly Settings.SettingValue ItemIdentificationDefaultValue = new Settings.SettingValue {
            Id = "ItemIdentification",
            SettingGroupId = SettingGroupId,
            Value = string.Format("{0}",Lookups.ItemIdentification.ItemId),
            DataType = "String",
            AllowedValues = string.Format("{0}|{1}",Lookups.ItemIdentification.ItemId,Lookups.ItemIdentification.ItemName)
        };

        /// <summary>
        /// AllowedValues joins every member name of the DailyUseItemIdentification enum with "|"
        /// when the type is initialized, so an added enum member appears in the list without
        /// editing this field. The default is ItemExternalId.
        /// </summary>
        private static readonly Settings.SettingValue DailyUseItemIdentificationField1DefaultValue = new Settings.SettingValue{
            Id = "DailyUseItemIdentificationField1",
            SettingGroupId = SettingGroupId,
            Value = string.Format("{0}",DailyUseItemIdentification.ItemExternalId),
            DataType = "String",
            AllowedValues = string.Join("|", Enum.GetNames(typeof(DailyUseItemIdentification)))
        };

        /// <summary>
        /// Each identification field has a matching ShowLabel flag, and all three flags default to
        /// "False".
        /// </summary>
        private static readonly Settings.SettingValue DailyUseItemIdentificationField1ShowLabelDefaultValue = new Settings.SettingValue
        {
            Id = "DailyUseItemIdentificationField1ShowLabel",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = "Boolean"
        };

        /// <summary>
        /// Uses the same pipe-joined list of enum names as field 1, and defaults to the Description
        /// member.
        /// </summary>
        private static readonly Settings.SettingValue DailyUseItemIdentificationField2DefaultValue = new Settings.SettingValue
        {
            Id = "DailyUseItemIdentificationField2",
            SettingGroupId = SettingGroupId,
            Value = string.Format("{0}", DailyUseItemIdentification.Description),
            DataType = "String",
            AllowedValues = string.Join("|", Enum.GetNames(typeof(DailyUseItemIdentification)))
        };

        private static readonly Settings.SettingValue DailyUseItemIdentificationField2ShowLabelDefaultValue = new Settings.SettingValue
        {
            Id = "DailyUseItemIdentificationField2ShowLabel",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = "Boolean"
        };

        /// <summary>
        /// Defaults to the None member, so of the three fields only the first two name an
        /// identification by default.
        /// </summary>
        private static readonly Settings.SettingValue DailyUseItemIdentificationField3DefaultValue = new Settings.SettingValue
        {
            Id = "DailyUseItemIdentificationField3",
            SettingGroupId = SettingGroupId,
            Value = string.Format("{0}", DailyUseItemIdentification.None),
            DataType = "String",
            AllowedValues = string.Join("|", Enum.GetNames(typeof(DailyUseItemIdentification)))
        };

        private static readonly Settings.SettingValue DailyUseItemIdentificationField3ShowLabelDefaultValue = new Settings.SettingValue
        {
            Id = "DailyUseItemIdentificationField3ShowLabel",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = "Boolean"
        };

        private static readonly Settings.SettingValue ShowCustomFieldsOnItemDetailDefaultValue = new Settings.SettingValue{
            Id = "ShowCustomFieldsOnItemDetail",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = "Boolean"
        };

        /// <summary>
        /// The default is the text "30" tagged Int32, read back through GetIntSetting as a nullable
        /// int.
        /// </summary>
        private static readonly Settings.SettingValue TimePeriodForMostRecentPicksDefaultValue = new Settings.SettingValue{
            Id = "TimePeriodForMostRecentPicks",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(30),
            DataType = "Int32"
        };
        private static readonly Settings.SettingValue CommentsAfterPickDefaultValue = new Settings.SettingValue{
            Id = "CommentsAfterPick",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = "Boolean"
        };
        private static readonly Settings.SettingValue CommentsAfterReturnDefaultValue = new Settings.SettingValue{
            Id = "CommentsAfterReturn",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = "Boolean"
        };

        private static readonly Settings.SettingValue CommentsAfterRestockDefaultValue = new Settings.SettingValue{
            Id = "CommentsAfterRestock",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = "Boolean"
        };
        private static readonly Settings.SettingValue ActivateRecycleDefaultValue = new Settings.SettingValue{
            Id = "ActivateRecycle",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = "Boolean"
        };
        /// <summary>
        /// The default comes from the integer 6 formatted as "6", but is tagged Decimal and read
        /// through GetDecimalSetting.
        /// </summary>
        private static readonly Settings.SettingValue WeightToTriggerANotificationDefaultValue = new Settings.SettingValue{
            Id = "WeightToTriggerANotification",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(6),
            DataType = "Decimal"
        };
        /// <summary>
        /// The default is an empty string even though the property reads this key as a string
        /// array.
        /// </summary>
        private static readonly Settings.SettingValue MailAddressesToSendNotificationDefaultValue = new Settings.SettingValue{
            Id = "MailAddressesToSendNotification",
            SettingGroupId = SettingGroupId,
            Value = string.Empty,
            DataType = "String"
        };

        private static readonly Settings.SettingValue UseCostAllocationDefaultValue = new Settings.SettingValue{
            Id = "UseCostAllocation",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = "Boolean"
        };

        private static readonly Settings.SettingValue SelectAllItemsInPickListDefaultValue = new Settings.SettingValue{
            Id = "SelectAllItemsInPickList",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = "Boolean"
        };

        private static readonly Settings.SettingValue CheckIfDurableItemIsAlreadyPickedDefaultValue = new Settings.SettingValue{
            Id = "CheckIfDurableItemIsAlreadyPicked",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = "Boolean"
        };

        private static readonly Settings.SettingValue EnablePredefinedPickListsDefaultValue = new Settings.SettingValue{
            Id = "EnablePredefinedPickLists",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = "Boolean"
        };

        private static readonly Settings.SettingValue ShowCartSummaryDefaultValue = new Settings.SettingValue{
            Id = "ShowCartSummary",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = "Boolean"
        };

        /// <summary>
        /// The default is the text "90" tagged Int32, read back as a nullable int.
        /// </summary>
        private static readonly Settings.SettingValue TimePeriodForReturnConsumableItemsDefaultValue = new Settings.SettingValue{
            Id = "TimePeriodForReturnConsumableItems",
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(90),
            DataType = "Int32"
        };


        /// <summary>
        /// The parameterless constructor does nothing here and leaves all state to the base type.
        /// </summary>
        public PickingSettings()
        {

        }

        /// <summary>
        /// Hands the stored group and its values to the base constructor unchanged, and adds
        /// nothing of its own.
        /// </summary>
        public PickingSettings(SettingGroup settingGroup, System.Collections.Generic.IEnumerable<Settings.SettingValue> settingValues) : base(settingGroup, settingValues)
        {

        }

        /// <summary>
        /// Returns the static SettingGroupId; the setter discards its value, so an instance cannot
        /// change its group id.
        /// </summary>
        public override string Id { get => SettingGroupId; set {} }

        public bool? AllowMoveItem {
            get => GetBooleanSetting("AllowMoveItem", AllowMoveItemDefaultValue);
            set => SetSetting("AllowMoveItem", value, AllowMoveItemDefaultValue);
        }

        /// <summary>
        /// The setter passes any text through, and this class does not check it against
        /// AllowedValues in the default.
        /// </summary>
        public string ItemIdentification {
            get => GetStringSetting("ItemIdentification",ItemIdentificationDefaultValue);
            set => SetSetting("ItemIdentification",value,ItemIdentificationDefaultValue);
        }

        /// <summary>
        /// Holds an enum member name as plain text, not as a DailyUseItemIdentification value, so
        /// callers parse it themselves.
        /// </summary>
        public string DailyUseItemIdentificationField1 {
            get => GetStringSetting("DailyUseItemIdentificationField1", DailyUseItemIdentificationField1DefaultValue);
            set => SetSetting("DailyUseItemIdentificationField1", value, DailyUseItemIdentificationField1DefaultValue);
        }

        /// <summary>
        /// Pairs with DailyUseItemIdentificationField1 and uses its own key with the suffix
        /// ShowLabel.
        /// </summary>
        public bool? DailyUseItemIdentificationField1ShowLabel
        {
            get => GetBooleanSetting("DailyUseItemIdentificationField1ShowLabel", DailyUseItemIdentificationField1ShowLabelDefaultValue);
            set => SetSetting("DailyUseItemIdentificationField1ShowLabel", value, DailyUseItemIdentificationField1ShowLabelDefaultValue);
        }

        public string DailyUseItemIdentificationField2
        {
            get => GetStringSetting("DailyUseItemIdentificationField2", DailyUseItemIdentificationField2DefaultValue);
            set => SetSetting("DailyUseItemIdentificationField2", value, DailyUseItemIdentificationField2DefaultValue);
        }

        public bool? DailyUseItemIdentificationField2ShowLabel
        {
            get => GetBooleanSetting("DailyUseItemIdentificationField2ShowLabel", DailyUseItemIdentificationField2ShowLabelDefaultValue);
            set => SetSetting("DailyUseItemIdentificationField2ShowLabel", value, DailyUseItemIdentificationField2ShowLabelDefaultValue);
        }

        /// <summary>
        /// Like the first two fields it is a string; its default is the None member name.
        /// </summary>
        public string DailyUseItemIdentificationField3
        {
            get => GetStringSetting("DailyUseItemIdentificationField3", DailyUseItemIdentificationField3DefaultValue);
            set => SetSetting("DailyUseItemIdentificationField3", value, DailyUseItemIdentificationField3DefaultValue);
        }

        public bool? DailyUseItemIdentificationField3ShowLabel
        {
            get => GetBooleanSetting("DailyUseItemIdentificationField3ShowLabel", DailyUseItemIdentificationField3ShowLabelDefaultValue);
            set => SetSetting("DailyUseItemIdentificationField3ShowLabel", value, DailyUseItemIdentificationField3ShowLabelDefaultValue);
        }

        public bool? ShowCustomFieldsOnItemDetail {
            get => GetBooleanSetting("ShowCustomFieldsOnItemDetail",ShowCustomFieldsOnItemDetailDefaultValue);
            set => SetSetting("ShowCustomFieldsOnItemDetail",value,ShowCustomFieldsOnItemDetailDefaultValue);
        }

        /// <summary>
        /// Returns int? through GetIntSetting; its default object carries "30".
        /// </summary>
        public int? TimePeriodForMostRecentPicks {
            get => GetIntSetting("TimePeriodForMostRecentPicks",TimePeriodForMostRecentPicksDefaultValue);
            set => SetSetting("TimePeriodForMostRecentPicks",value,TimePeriodForMostRecentPicksDefaultValue);
        }
        public bool? CommentsAfterPick {
            get => GetBooleanSetting("CommentsAfterPick",CommentsAfterPickDefaultValue);
            set => SetSetting("CommentsAfterPick",value,CommentsAfterPickDefaultValue);
        }
        public bool? CommentsAfterReturn {
            get => GetBooleanSetting("CommentsAfterReturn",CommentsAfterReturnDefaultValue);
            set => SetSetting("CommentsAfterReturn",value,CommentsAfterReturnDefaultValue);
        }

        public bool? CommentsAfterRestock {
            get => GetBooleanSetting("CommentsAfterRestock",CommentsAfterRestockDefaultValue);
            set => SetSetting("CommentsAfterRestock",value,CommentsAfterRestockDefaultValue);
        }

        public bool? ActivateRecycle {
            get => GetBooleanSetting("ActivateRecycle",ActivateRecycleDefaultValue);
            set => SetSetting("ActivateRecycle",value,ActivateRecycleDefaultValue);
        }
        /// <summary>
        /// The only decimal setting here, written through the same SetSetting call as every other
        /// type.
        /// </summary>
        public decimal? WeightToTriggerANotification {
            get => GetDecimalSetting("WeightToTriggerANotification",WeightToTriggerANotificationDefaultValue);
            set => SetSetting("WeightToTriggerANotification", value, WeightToTriggerANotificationDefaultValue);
        }
        /// <summary>
        /// Returns a string array from a key whose default is an empty string.
        /// </summary>
        public string[] MailAddressesToSendNotification {
            get => GetArraySetting("MailAddressesToSendNotification",MailAddressesToSendNotificationDefaultValue);
            set => SetSetting("MailAddressesToSendNotification",value,MailAddressesToSendNotificationDefaultValue);
        }

        public bool? UseCostAllocation {
            get => GetBooleanSetting("UseCostAllocation", UseCostAllocationDefaultValue);
            set => SetSetting("UseCostAllocation", value, UseCostAllocationDefaultValue);
        }

        public bool? SelectAllItemsInPickList {
            get => GetBooleanSetting("SelectAllItemsInPickList",SelectAllItemsInPickListDefaultValue);
            set => SetSetting("SelectAllItemsInPickList",value,SelectAllItemsInPickListDefaultValue);
        }
        public bool? CheckIfDurableItemIsAlreadyPicked {
            get => GetBooleanSetting("CheckIfDurableItemIsAlreadyPicked",CheckIfDurableItemIsAlreadyPickedDefaultValue);
            set => SetSetting("CheckIfDurableItemIsAlreadyPicked",value,CheckIfDurableItemIsAlreadyPickedDefaultValue);
        }

        public bool? EnablePredefinedPickLists {
            get => GetBooleanSetting("EnablePredefinedPickLists",EnablePredefinedPickListsDefaultValue);
            set => SetSetting("EnablePredefinedPickLists", value, EnablePredefinedPickListsDefaultValue);
        }

        public bool? ShowCartSummary {
            get => GetBooleanSetting("ShowCartSummary",ShowCartSummaryDefaultValue);
            set => SetSetting("ShowCartSummary",value,ShowCartSummaryDefaultValue);
        }

        /// <summary>
        /// Uses GetIntSetting with a default of "90", in the same way as
        /// TimePeriodForMostRecentPicks.
        /// </summary>
        public int? TimePeriodForReturnConsumableItems {
            get => GetIntSetting("TimePeriodForReturnConsumableItems",TimePeriodForReturnConsumableItemsDefaultValue);
            set => SetSetting("TimePeriodForReturnConsumableItems",value,TimePeriodForReturnConsumableItemsDefaultValue);
        }
    }
}
