/*
 * Setting group holding defaults for new items: type, status and three Boolean flags. Each is read
 * and written through the SettingGroup helpers keyed by property name, with a static SettingValue
 * giving its default text, data type and allowed values.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
	public class ItemDefaultValues : SettingGroup
	{
		// ReSharper disable InconsistentNaming
		public static string SettingGroupId = "ItemDefaultValues";
		// ReSharper restore InconsistentNaming

		private static readonly SettingValue TypeDefaultValue = new SettingValue
		{
			Id = "Type",
			SettingGroupId = SettingGroupId,
			Value = $"{ItemType.Consumable}",
			DataType = "String",
			AllowedValues = $"{ItemType.Consumable}|{ItemType.Durable}"
		};

		/// <summary>
		/// Status allows the five ItemStatus names joined by '|' and starts at Defined. Type
		/// similarly allows Consumable or Durable and starts at Consumable.
		/// </summary>
		private static readonly SettingValue StatusDefaultValue = new SettingValue
		{
			Id = "Status",
			SettingGroupId = SettingGroupId,
			Value = $"{ItemStatus.Defined}",
			DataType = "String",
			AllowedValues = $"{ItemStatus.Defined}|{ItemStatus.Released}|{ItemStatus.Obsolete}|{ItemStatus.PhaseOut}|{ItemStatus.PhaseIn}"
		};

		/// <summary>
		/// Boolean defaults are stored as the text "False" produced by Convert.ToString.
		/// </summary>
		private static readonly SettingValue ReturnableDefaultValue = new SettingValue
		{
			Id = "Returnable",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(false),
			DataType = "Boolean"
		};

		private static readonly SettingValue QuotedItemDefaultValue = new SettingValue
		{
			Id = "QuotedItem",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(false),
			DataType = "Boolean"
		};

		private static readonly SettingValue HasReturnDuringPickDefaultValue = new SettingValue
		{
			Id = "HasReturnDuringPick",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(false),
			DataType = "Boolean"
		};

		public ItemDefaultValues()
		{
		}

		public ItemDefaultValues(SettingGroup settingGroup, IEnumerable<SettingValue> settingValues) 
			: base(settingGroup, settingValues)
		{
		}

		/// <summary>
		/// Fixed to the static SettingGroupId; assigning Id does nothing.
		/// </summary>
		public override string Id
		{
			get { return SettingGroupId; }
			set { }
		}

		/// <summary>
		/// Returned as string text rather than the ItemType enum; the allowed names are those
		/// listed in TypeDefaultValue.
		/// </summary>
		public string Type
		{
			get { return GetStringSetting(nameof(Type), TypeDefaultValue); }
			set { SetSetting(nameof(Type), value, TypeDefaultValue); }
		}

		public string Status
		{
			get { return GetStringSetting(nameof(Status), StatusDefaultValue); }
			set { SetSetting(nameof(Status), value, StatusDefaultValue); }
		}

		public bool? Returnable
		{
			get { return GetBooleanSetting(nameof(Returnable), ReturnableDefaultValue); }
			set { SetSetting(nameof(Returnable), value, ReturnableDefaultValue); }
		}

		public bool? QuotedItem
		{
			get { return GetBooleanSetting(nameof(QuotedItem), QuotedItemDefaultValue); }
			set { SetSetting(nameof(QuotedItem), value, QuotedItemDefaultValue); }
		}

		public bool? HasReturnDuringPick
		{
			get { return GetBooleanSetting(nameof(HasReturnDuringPick), HasReturnDuringPickDefaultValue); }
			set { SetSetting(nameof(HasReturnDuringPick), value, HasReturnDuringPickDefaultValue); }
		}
	}
}
