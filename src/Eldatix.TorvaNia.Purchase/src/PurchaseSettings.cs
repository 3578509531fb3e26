using Eldatix.TorvaNia.Purchase.Lookups;
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Purchase settings is a purchase wide settings section
	/// </summary>
	public class PurchaseSettings : SettingGroup
	{
		#region SettingGroupId

		/// <summary>
		/// Constant for "PurchaseSettings" - string used for settings group id
		/// </summary>
		public static string SettingGroupId = "PurchaseSettings";

		#endregion // SettingGroupId

		#region constructor

		/// <summary>
		/// default constructor
		/// </summary>
		public PurchaseSettings() { }

		/// <summary>
		/// Gets or sets id.
		/// </summary>
		public override string Id { get { return SettingGroupId; } set { } }

		/// <summary>
		/// Creates a new instance from a SettingGroup.
		/// </summary>
		/// <param name="settingGroup">The SettingGroup to copy from.</param>
		/// <param name="settingValues">The setting values</param>
		public PurchaseSettings(SettingGroup settingGroup, IEnumerable<SettingValue> settingValues)
			: base(settingGroup, settingValues)
		{
		}

		#endregion // constructor

		#region Default Setting Values

		/// <summary>
		/// Default value for free text order setting
		/// </summary>
		private static readonly SettingValue FreeTextOrderDefaultValue = new SettingValue()
		{
			Id = "FreeTextOrders",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(true),
			DataType = "Boolean"
		};

		/// <summary>
		/// Default value for own classification A 
		/// </summary>
		private static readonly SettingValue OwnClassificationADefaultValue = new SettingValue()
		{
			Id = "OwnClassificationA",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(70),
			DataType = "Decimal"
		};

		/// <summary>
		/// Default value for own classification B
		/// </summary>
		private static readonly SettingValue OwnClassificationBDefaultValue = new SettingValue()
		{
			Id = "OwnClassificationB",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(20),
			DataType = "Decimal"
		};

		/// <summary>
		/// Default value for own classification C
		/// </summary>
		private static readonly SettingValue OwnClassificationCDefaultValue = new SettingValue()
		{
			Id = "OwnClassificationC",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(10),
			DataType = "Decimal"
		};

		/// <summary>
		/// Default value for allow consignment
		/// </summary>
		private static readonly SettingValue AllowConsignmentDefaultValue = new SettingValue()
		{
			Id = "AllowConsignment",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(true),
			DataType = "Boolean"
		};

		/// <summary>
		/// Default value for standard cost recalculation
		/// </summary>
		private static readonly SettingValue StandardCostRecalculationDefaultValue = new SettingValue()
		{
			Id = "StandardCostRecalculation",
			SettingGroupId = SettingGroupId,
			Value = string.Format("{0}", StandardCostRecalculationRepeatType.Never),
			DataType = "String",
			AllowedValues = string.Format("{0}|{1}|{2}|{3}|{4}",
				StandardCostRecalculationRepeatType.Never,
				StandardCostRecalculationRepeatType.Daily,
				StandardCostRecalculationRepeatType.Weekly,
				StandardCostRecalculationRepeatType.Monthly,
				StandardCostRecalculationRepeatType.Yearly)
		};

		/// <summary>
		/// Default value for standard cost recalculation based on
		/// </summary>
		private static readonly SettingValue StandardCostRecalculationTypeDefaultValue = new SettingValue()
		{
			Id = "StandardCostRecalculationType",
			SettingGroupId = SettingGroupId,
			Value = string.Format("{0}", StandardCostRecalculationBy.AverageAcqusitionCost),
			DataType = "String",
			AllowedValues = string.Format("{0}|{1}", StandardCostRecalculationBy.AverageAcqusitionCost, StandardCostRecalculationBy.PurchaseCost)
		};

		/// <summary>
		/// Default value for notification emails
		/// </summary>
		private static readonly SettingValue NotificationEmailsDefaultValue = new SettingValue()
		{
			Id = "NotificationEmails",
			SettingGroupId = SettingGroupId,
			Value = string.Empty,
			DataType = "String"
		};

		/// <summary>
		/// Default value for notification types
		/// </summary>
		private static readonly SettingValue NotificationTypesDefaultValue = new SettingValue()
		{
			Id = "NotificationTypes",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(0),
			DataType = "Int32"
		};

		/// <summary>
		/// Default value for HasCustomOrderId
		/// </summary>
		private static readonly SettingValue HasCustomOrderIdDefaultValue = new SettingValue()
		{
			Id = "HasCustomOrderId",
			SettingGroupId = SettingGroupId,
			Value = Convert.ToString(false),
			DataType = "Boolean"
		};

		/// <summary>
		/// Default value for CustomOrderIdRangeFrom
		/// </summary>
		private static readonly SettingValue CustomOrderIdRangeFromDefaultValue = new SettingValue()
		{
			Id = "CustomOrderIdRangeFrom",
			SettingGroupId = SettingGroupId,
			Value = null,
			DataType = "String"
		};
		
		/// <summary>
		/// Default value for CustomOrderIdRangeTo
		/// </summary>
		private static readonly SettingValue CustomOrderIdRangeToDefaultValue = new SettingValue()
		{
			Id = "CustomOrderIdRangeTo",
			SettingGroupId = SettingGroupId,
			Value = null,
			DataType = "String"
		};
		
		/// <summary>
		/// Default value for CustomOrderIdCurrentValue
		/// </summary>
		private static readonly SettingValue CustomOrderIdCurrentValueDefaultValue = new SettingValue()
		{
			Id = "CustomOrderIdCurrentValue",
			SettingGroupId = SettingGroupId,
			Value = null,
			DataType = "String"
		};

		#endregion // Default Setting Values

		#region Setting Values
		
		/// <summary>
		/// Get or set free text orders
		/// </summary>
		public bool? FreeTextOrders
		{
			// The defaults above read SettingGroupId during static initialization, which runs in
			// declaration order. If SettingGroupId moved below them, their SettingGroupId would be
			// null. The key passed here must equal the default's Id, which is "FreeTextOrders"
			// even though the field name lacks the s.
			get { return GetBooleanSetting("FreeTextOrders", FreeTextOrderDefaultValue); }
			// The getter and setter must name the same key and the same default object. A pair
			// copied from another property with only one string changed would read one setting and
			// write another.
			set { SetSetting("FreeTextOrders", value, FreeTextOrderDefaultValue); }
		}

		/// <summary>
		/// Gets or sets own cassification A
		/// </summary>
		public decimal? OwnClassificationA
		{
			// The three classification defaults are 70, 20 and 10, which add up to 100.
			get { return GetDecimalSetting("OwnClassificationA", OwnClassificationADefaultValue); }
			set { SetSetting("OwnClassificationA", value, OwnClassificationADefaultValue); }
		}

		/// <summary>
		/// Gets or sets own cassification B
		/// </summary>
		public decimal? OwnClassificationB
		{
			get { return GetDecimalSetting("OwnClassificationB", OwnClassificationBDefaultValue); }
			set { SetSetting("OwnClassificationB", value, OwnClassificationBDefaultValue); }
		}

		/// <summary>
		/// Gets or sets own cassification C
		/// </summary>
		public decimal? OwnClassificationC
		{
			get { return GetDecimalSetting("OwnClassificationC", OwnClassificationCDefaultValue); }
			set { SetSetting("OwnClassificationC", value, OwnClassificationCDefaultValue); }
		}

		/// <summary>
		/// Gets or sets allow consignment
		/// </summary>
		public bool? AllowConsignment
		{
			get { return GetBooleanSetting("AllowConsignment", AllowConsignmentDefaultValue); }
			set { SetSetting("AllowConsignment", value, AllowConsignmentDefaultValue); }
		}

		/// <summary>
		/// Gets or sets standard cost recalculation
		/// </summary>
		public string StandardCostRecalculation
		{
			// The default's AllowedValues joins the enum names with '|', giving
			// "Never|Daily|Weekly|Monthly|Yearly". A member added to
			// StandardCostRecalculationRepeatType is not in that list until it is added to the
			// format call.
			get { return GetStringSetting("StandardCostRecalculation", StandardCostRecalculationDefaultValue); }
			set { SetSetting("StandardCostRecalculation", value, StandardCostRecalculationDefaultValue); }
		}

		/// <summary>
		/// Gets or sets standard cost recalculationo based on
		/// </summary>
		public string StandardCostRecalculationType
		{
			// Values are the enum member names as text, so "AverageAcqusitionCost" is the stored
			// string. Renaming that member changes the default and the allowed list, but not
			// values already saved.
			get { return GetStringSetting("StandardCostRecalculationType", StandardCostRecalculationTypeDefaultValue); }
			set { SetSetting("StandardCostRecalculationType", value, StandardCostRecalculationTypeDefaultValue); }
		}

		/// <summary>
		/// Gets or sets notification emails
		/// </summary>
		public string[] NotificationEmails
		{
			// The whole array lives in one setting whose DataType is String; GetArraySetting turns
			// that single value into the array.
			get { return GetArraySetting("NotificationEmails", NotificationEmailsDefaultValue); }
			set { SetSetting("NotificationEmails", value, NotificationEmailsDefaultValue); }
		}

		/// <summary>
		/// Gets or sets notification types
		/// </summary>
		public int? NotificationTypes
		{
			get { return GetIntSetting("NotificationTypes", NotificationTypesDefaultValue); }
			set { SetSetting("NotificationTypes", value, NotificationTypesDefaultValue); }
		}

		/// <summary>
		/// Gets or sets information about having external or internal order ids
		/// </summary>
		public bool? HasCustomOrderId
		{
			// False by default, so custom order ids stay off until this is switched on.
			get { return GetBooleanSetting("HasCustomOrderId", HasCustomOrderIdDefaultValue); }
			set { SetSetting("HasCustomOrderId", value, HasCustomOrderIdDefaultValue); }
		}

		/// <summary>
		/// Gets or sets custom order id range from
		/// </summary>
		public string CustomOrderIdRangeFrom
		{
			// The range bounds and current value are strings with a null default, so all three
			// read as unset until configured.
			get { return GetStringSetting("CustomOrderIdRangeFrom", CustomOrderIdRangeFromDefaultValue); }
			set { SetSetting("CustomOrderIdRangeFrom", value, CustomOrderIdRangeFromDefaultValue); }
		}

		/// <summary>
		/// Gets or sets custom order id range to
		/// </summary>
		public string CustomOrderIdRangeTo
		{
			get { return GetStringSetting("CustomOrderIdRangeTo", CustomOrderIdRangeToDefaultValue); }
			set { SetSetting("CustomOrderIdRangeTo", value, CustomOrderIdRangeToDefaultValue); }
		}

		/// <summary>
		/// Gets or sets custom order id range current value
		/// </summary>
		public string CustomOrderIdCurrentValue
		{
			get { return GetStringSetting("CustomOrderIdCurrentValue", CustomOrderIdCurrentValueDefaultValue); }
			set { SetSetting("CustomOrderIdCurrentValue", value, CustomOrderIdCurrentValueDefaultValue); }
		}

		#endregion // Setting Values
	}
}
