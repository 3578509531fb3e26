/*
 * Typed view over the inventory setting group. Each property reads or writes one named value
 * through the SettingGroup base helpers, passing a static SettingValue that carries the default,
 * data type and, for enumerations, the allowed values. The key passed is the property name via
 * nameof, and each default's Id is kept equal to it. Boolean and integer defaults are stored as
 * text produced by Convert.ToString, for example "False" and "10".
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
	public class InventorySettings : SettingGroup
	{
		// ReSharper disable InconsistentNaming
		public static string SettingGroupId = "InventorySettings";
		// ReSharper restore InconsistentNaming

		private static readonly SettingValue ReminderDefaultValue = new SettingValue
		{
			Id = "Reminder",
			SettingGroupId = SettingGroupId,
			Value = $"{ReminderType.Undefined}",
			DataType = "String",
			AllowedValues = $"{ReminderType.Undefined}|{ReminderType.TimeInterval}|{ReminderType.PerYear}"
		};

		/// <summary>
		/// Static initializers run in textual order, so these defaults copy SettingGroupId only
		/// because it is declared above them. Reassigning that static field later changes Id but
		/// not the SettingGroupId already stored in each default.
		/// </summary>
		private static readonly SettingValue TimeIntervalValueDefaultValue = new SettingValue
		{
			Id = "TimeIntervalValue",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(1),
			DataType = "Int32"
		};

		/// <summary>
		/// AllowedValues lists the TimeUnits names joined by '|', with Months as the default. The
		/// stored value is the enum name as text.
		/// </summary>
		private static readonly SettingValue TimeIntervalUnitDefaultValue = new SettingValue
		{
			Id = "TimeIntervalUnit",
			SettingGroupId = SettingGroupId,
			Value = $"{TimeUnits.Months}",
			DataType = "String",
			AllowedValues = $"{TimeUnits.Days}|{TimeUnits.Weeks}|{TimeUnits.Months}|{TimeUnits.Years}"
		};

		private static readonly SettingValue NumberOfInventoriesPerYearDefaultValue = new SettingValue
		{
			Id = "NumberOfInventoriesPerYear",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(10),
			DataType = "Int32"
		};

		private static readonly SettingValue ForcedRestockDefaultValue = new SettingValue
		{
			Id = "ForcedRestock",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(false),
			DataType = "Boolean"
		};

		private static readonly SettingValue ForcedPickDefaultValue = new SettingValue
		{
			Id = "ForcedPick",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(false),
			DataType = "Boolean"
		};

		private static readonly SettingValue ForcedReturnDefaultValue = new SettingValue
		{
			Id = "ForcedReturn",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(false),
			DataType = "Boolean"
		};

		private static readonly SettingValue SendAutomaticallyWhenFinishedDefaultValue = new SettingValue
		{
			Id = "SendAutomaticallyWhenFinished",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(false),
			DataType = "Boolean"
		};

	  /// <summary>
	  /// Unlike the other Boolean flags here, this one defaults to true, stored as "True".
	  /// </summary>
	  private static readonly SettingValue MandatoryReasonCodeForDiscrepancyDefaultValue = new SettingValue
	  {
	    Id = "MandatoryReasonCodeForDiscrepancy",
	    SettingGroupId = SettingGroupId,
	    Value = Convert.ToString(true),
	    DataType = "Boolean"
	  };

		/// <summary>
		/// Receivers defaults to an empty string, while its property exposes a string array built
		/// by GetArraySetting.
		/// </summary>
		private static readonly SettingValue ReceiversDefaultValue = new SettingValue
		{
			Id = "Receivers",
			SettingGroupId = SettingGroupId,
			Value = string.Empty,
			DataType = "String"
		};

		/// <summary>
		/// Creates the group without supplied values; the other constructor hands an existing group
		/// and its values to the base.
		/// </summary>
		public InventorySettings()
		{
		}

		public InventorySettings(SettingGroup settingGroup, IEnumerable<SettingValue> settingValues)
			: base(settingGroup, settingValues)
		{
		}

		/// <summary>
		/// Id always returns the static SettingGroupId. The setter discards any assigned value, so
		/// the group key cannot drift from it.
		/// </summary>
		public override string Id
		{
			get { return SettingGroupId; }
			set { }
		}

		public string Reminder
		{
			// Returns the stored text as is; this class does not check values against
			// AllowedValues.
			get { return GetStringSetting(nameof(Reminder), ReminderDefaultValue); }
			set { SetSetting(nameof(Reminder), value, ReminderDefaultValue); }
		}

		public int? TimeIntervalValue
		{
			get { return GetIntSetting(nameof(TimeIntervalValue), TimeIntervalValueDefaultValue); }
			set { SetSetting(nameof(TimeIntervalValue), value, TimeIntervalValueDefaultValue); }
		}

		public string TimeIntervalUnit
		{
			get { return GetStringSetting(nameof(TimeIntervalUnit), TimeIntervalUnitDefaultValue); }
			set { SetSetting(nameof(TimeIntervalUnit), value, TimeIntervalUnitDefaultValue); }
		}

		/// <summary>
		/// Defaults to "10". TimeIntervalValue defaults to "1" with unit Months.
		/// </summary>
		public int? NumberOfInventoriesPerYear
		{
			get { return GetIntSetting(nameof(NumberOfInventoriesPerYear), NumberOfInventoriesPerYearDefaultValue); }
			set { SetSetting(nameof(NumberOfInventoriesPerYear), value, NumberOfInventoriesPerYearDefaultValue); }
		}

		public bool? ForcedRestock
		{
			get { return GetBooleanSetting(nameof(ForcedRestock), ForcedRestockDefaultValue); }
			set { SetSetting(nameof(ForcedRestock), value, ForcedRestockDefaultValue); }
		}

		public bool? ForcedPick
		{
			get { return GetBooleanSetting(nameof(ForcedPick), ForcedPickDefaultValue); }
			set { SetSetting(nameof(ForcedPick), value, ForcedPickDefaultValue); }
		}

		public bool? ForcedReturn
		{
			get { return GetBooleanSetting(nameof(ForcedReturn), ForcedReturnDefaultValue); }
			set { SetSetting(nameof(ForcedReturn), value, ForcedReturnDefaultValue); }
		}

		public bool? SendAutomaticallyWhenFinished
		{
			get { return GetBooleanSetting(nameof(SendAutomaticallyWhenFinished), SendAutomaticallyWhenFinishedDefaultValue); }
			set { SetSetting(nameof(SendAutomaticallyWhenFinished), value, SendAutomaticallyWhenFinishedDefaultValue); }
		}

	  public bool? MandatoryReasonCodeForDiscrepancy
	  {
	    get { return GetBooleanSetting(nameof(MandatoryReasonCodeForDiscrepancy), MandatoryReasonCodeForDiscrepancyDefaultValue); }
	    set { SetSetting(nameof(MandatoryReasonCodeForDiscrepancy), value, MandatoryReasonCodeForDiscrepancyDefaultValue); }
	  }

		public string[] Receivers
		{
			get { return GetArraySetting(nameof(Receivers), ReceiversDefaultValue); }
			set { SetSetting(nameof(Receivers), value, ReceiversDefaultValue); }
		}
	}
}
