/*
 * Writes customer switches, a feature-flags string and default setting values through an injected
 * value service, after finding their target groups through an injected group repository. Each
 * public method first looks up the groups it needs by Id, then builds one SettingValue per setting
 * and hands each to the value service in its own call, with no transaction in this code around the
 * sequence. UpdateCustomerSettings and UpdateFeatureFlags both target the customer settings group
 * and use AddOrUpdate, while InitializeSettings spans eleven groups and uses Add. Every value is
 * stored as text, with DataType holding a .NET type name and, for choice settings, AllowedValues
 * holding the accepted names joined by "|".
 */
using System;
using System.Linq;

using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;
using Enum = Eldatix.TorvaNia.Domain.Model.Lookups.Enum;

namespace Eldatix.TorvaNia.Settings.Services
{
	/// <summary>
	/// Writes setting values into setting groups that must already exist. Each value carries both
	/// the group's Id and its InternalId, copied from the group found by Id.
	/// </summary>
	public class SettingsService : ISettingsService
	{
		/// <summary>
		/// Used only through Get, which each lookup calls afresh and then filters with
		/// SingleOrDefault on the group Id, so InitializeSettings calls it eleven times.
		/// </summary>
		private readonly ISettingGroupRepository _settingGroupRepository;
		/// <summary>
		/// Receives every SettingValue built in this class: AddOrUpdate for the customer group
		/// values and Add for the seeded defaults.
		/// </summary>
		private readonly ISettingValueService _settingValueService;

		/// <summary>
		/// Both dependencies are stored as passed, with no null check, so a null argument only
		/// surfaces as a NullReferenceException when a method first uses that field.
		/// </summary>
		public SettingsService(ISettingGroupRepository settingGroupRepository,
			                    ISettingValueService settingValueService)
		{
			_settingGroupRepository = settingGroupRepository;
			_settingValueService = settingValueService;
		}

		/// <summary>
		/// Sets the customer feature switches for the given installation type. Every switch is
		/// written on each call, so no switch keeps a value from an earlier type.
		/// </summary>
		public void UpdateCustomerSettings(InstallationType installationType)
		{
			// The customer settings group must already exist exactly once. Otherwise
			// SingleOrDefault returns null and the first AddOrUpdate fails, or it throws on a
			// duplicate, before any value is written.
			var customerSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.CustomerSettingsGroup);
			// Every value here goes through AddOrUpdate, so the method can run again after the
			// installation type changes and overwrite the earlier choices. Residential alone
			// switches on CustomerAllowMoveItem, AllowIntegrations, EnableTransfers,
			// AllowAssemblies and EnablePickLists. Every type except NotDefined switches on the
			// rest of the booleans.
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.CustomerAllowMoveItem,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = (installationType == InstallationType.Residential).ToString()
			});
			// For InstallationType.Residential the comparison is true and bool.ToString writes
			// "True". For any other value, NotDefined included, it writes "False". The same test
			// drives CustomerAllowMoveItem above and three switches below.
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.AllowIntegrations,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = (installationType == InstallationType.Residential).ToString()
			});
			// Casting both sides to int compares the underlying numbers, which gives the same
			// result as comparing the enum values directly. NotDefined writes "False", and any
			// other value, such as Residential or InternalSupplyChain, writes "True".
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.ShowDashboard,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = ((int)installationType != (int)InstallationType.NotDefined).ToString()
			});
			// Second of the nine switches that follow the NotDefined test. The five
			// Residential-only switches use the equality test instead, so for NotDefined all
			// fourteen Boolean values in this method end up "False".
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.EnableItemNotifications,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = ((int)installationType != (int)InstallationType.NotDefined).ToString()
			});
			// EnableErp follows the NotDefined test, so unlike AllowIntegrations above it is on
			// for InternalSupplyChain. Trace for InternalSupplyChain: AllowIntegrations gets
			// "False", EnableErp gets "True".
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.EnableErp,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = ((int)installationType != (int)InstallationType.NotDefined).ToString()
			});
			// EnableTransfers is Residential-only. Calling with InternalSupplyChain after a call
			// with Residential turns it from "True" back to "False" through AddOrUpdate.
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.EnableTransfers,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = (installationType == InstallationType.Residential).ToString()
			});
			// EnableService uses the NotDefined test, so Residential and InternalSupplyChain both
			// get "True".
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.EnableService,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = ((int)installationType != (int)InstallationType.NotDefined).ToString()
			});
			// This is the customer-level switch. The picking group's ActivateRecycle, seeded by
			// InitializeSettings, is a separate Id that this method never writes.
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.EnableRecycle,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = ((int)installationType != (int)InstallationType.NotDefined).ToString()
			});
			// AllowDurableItems follows the NotDefined test. The item default Type seeded in
			// InitializeSettings starts as Consumable whatever this switch holds.
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.AllowDurableItems,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = ((int)installationType != (int)InstallationType.NotDefined).ToString()
			});
			// AllowCustomOrders, EnableItemsLifecycle and AllowPickingRestrictions below all use
			// the NotDefined test, like ShowDashboard.
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.AllowCustomOrders,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = ((int)installationType != (int)InstallationType.NotDefined).ToString()
			});
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.EnableItemsLifecycle,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = ((int)installationType != (int)InstallationType.NotDefined).ToString()
			});
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.AllowPickingRestrictions,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = ((int)installationType != (int)InstallationType.NotDefined).ToString()
			});
			// Only InternalSupplyChain gets the text "Item|User", in the same "|"-joined form that
			// AllowedValues uses. Every other type, Residential included, overwrites it with
			// string.Empty, so switching away from InternalSupplyChain clears the list. This is
			// the one String value in this method; the other fourteen are Boolean.
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.AllowedImportExportEntities,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(String),
				Value = installationType == InstallationType.InternalSupplyChain ? "Item|User" : string.Empty
			});
			// AllowAssemblies is Residential-only, like AllowIntegrations and EnableTransfers.
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.AllowAssemblies,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = (installationType == InstallationType.Residential).ToString()
			});
			// This is the method's last write. Each AddOrUpdate here is a separate call, so if one
			// throws partway, the values before it have been written and the values after it are
			// not touched by this call.
			_settingValueService.AddOrUpdate(new SettingValue()
			{
				Id = Prefab.EnablePickLists,
				SettingGroupId = customerSettingsGroup.Id,
				SettingGroupInternalId = customerSettingsGroup.InternalId,
				DataType = nameof(Boolean),
				Value = (installationType == InstallationType.Residential).ToString()
			});
		}

    /// <summary>
    /// Stores the feature flags string as one text value in the customer settings group, replacing
    /// any value stored before.
    /// </summary>
    public void UpdateFeatureFlags(string featureFlags)
    {
      // Same precondition as in UpdateCustomerSettings: the customer settings group must exist
      // exactly once.
      var customerSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.CustomerSettingsGroup);
      // The flags string is stored exactly as passed, with no format check. Passing null stores a
      // null Value.
      _settingValueService.AddOrUpdate(new SettingValue()
      {
        Id = Prefab.FeatureFlags,
        SettingGroupId = customerSettingsGroup.Id,
        SettingGroupInternalId = customerSettingsGroup.InternalId,
        DataType = nameof(String),
        Value = featureFlags
      });
    }

    /// <summary>
    /// Seeds the default value of every general, item, device, stock, inventory, picking, access,
    /// purchase, diagnostics and cloud device setting. Every group looked up here must already
    /// exist.
    /// </summary>
    public void InitializeSettings()
		{
			// Each group lookup returns null when no group has that Id, and throws when more than
			// one does. A null group only fails at its first use below. By then the Add calls
			// before it have already been made. For example, a missing cloud device group fails at
			// CloudDeviceShowNewsfeed, after the diagnostics, general, item, item default and
			// stock values.
			var generalSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.GeneralSettings);
			// Every lookup runs before any value is built. A duplicate group Id therefore throws
			// here, before the first Add, while a missing group only fails later.
			var itemSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.ItemSettings);
			// The item default group is first used at Type, after the general and item values.
			var itemDefaultValuesGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.ItemDefaultValues);
			// The device default group holds twenty-three of the seeded values, more than any
			// other group here. It is first used at LogInOptions, after the cloud device values.
			var deviceDefaultValuesGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.DeviceDefaultValues);
			// The stock group is used by a single value, StockCustomizableFields.
			var stockSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.StockSettings);
			// The inventory group is first used at Reminder, after every device default value has
			// been added.
			var inventorySettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.InventorySettings);
			// The picking group is first used at AllowMoveItem, right after the inventory values.
			var pickingSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.PickingSettings);
			// The purchase group is used last, from FreeTextOrders to NotificationTypes. A missing
			// purchase group therefore fails only after every other group's values have been
			// added.
			var purchaseSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.PurchaseSettings);
			// The access control group holds a single value, MinPasswordLength. If this group is
			// missing, the Add calls through the end of the picking values have already run.
			var accessControlSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == Prefab.AccessControlSettings);
			// These two group Ids are literal strings rather than Prefab members. They must match
			// the stored group Ids exactly, or the lookup returns null.
			var diagnosticsSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == "DiagnosticsSettings");
			// This group is used only by the three CloudDevice values, which are added between the
			// stock and device default values.
			var cloudDeviceSettingsGroup = _settingGroupRepository.Get().SingleOrDefault(x => x.Id == "CloudDeviceSettings");

			// These are Add calls, unlike the AddOrUpdate calls in the two methods above. What a
			// second run does with an Id that already exists depends on how Add treats it, so this
			// method seeds a fresh settings table rather than reconciling one.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.EventNotificationCategories,
				SettingGroupId = diagnosticsSettingsGroup.Id,
				SettingGroupInternalId = diagnosticsSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});
			// The diagnostics values are built first. A missing diagnostics group therefore throws
			// while the first SettingValue is being built, before any Add call runs. Both
			// diagnostics values start empty.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.EventNotificationReceivers,
				SettingGroupId = diagnosticsSettingsGroup.Id,
				SettingGroupInternalId = diagnosticsSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			// The general values run from here to FirstDayOfWeek. The eight contact and SMS fields
			// start as empty strings rather than null.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CompanyName,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Address,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ContactPerson,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Phone,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Email,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			// The three Sms values are separate Ids from Phone and Email above, and they also
			// start empty.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.SmsName,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.SmsPhone,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.SmsEmail,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			// "en-US" is a .NET culture name. DeviceLanguage below is seeded with the same name.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Language,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = "en-US",
				DataType = nameof(String)
			});

			// "EUR" is the ISO 4217 currency code. CurrencyPosition below decides whether the
			// symbol goes before or after the amount, with After as the default.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Currency,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = "EUR",
				DataType = nameof(String)
			});

			// nameof stores the enum member's name as text, here "After", and AllowedValues lists
			// the accepted names joined by "|". Renaming an enum member changes the text written
			// for new installs. Rows already stored keep the old name.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CurrencyPosition,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = nameof(CurrencyPositionType.After),
				DataType = nameof(String),
				AllowedValues = $"{nameof(CurrencyPositionType.Before)}|{nameof(CurrencyPositionType.After)}"
			});

			// This is a .NET custom format string. MM is the month and mm the minutes, HH is the
			// 24-hour clock, and the parts are joined by dots, with a space before the time.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.DateTimeFormat,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = "dd.MM.yyyy HH:mm",
				DataType = nameof(String)
			});

			// The defaults pair a comma decimal separator with space digit grouping, so one
			// thousand two hundred thirty-four and a half reads as 1 234,5.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.DecimalSeparator,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = nameof(SeparatorType.Comma),
				DataType = nameof(String),
				AllowedValues = $"{nameof(SeparatorType.Comma)}|{nameof(SeparatorType.Dot)}"
			});

			// Space is the default and comes first in AllowedValues. The list also admits Comma
			// and Dot, the two names that DecimalSeparator accepts.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.DigitGroupingSeparator,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = nameof(SeparatorType.Space),
				DataType = nameof(String),
				AllowedValues = $"{nameof(SeparatorType.Space)}|{nameof(SeparatorType.Comma)}|{nameof(SeparatorType.Dot)}"
			});

			// TimeZoneInfoHelper.DefaultZoneId is read when the seed runs, and whatever Id it
			// returns at that moment is stored as text.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.TimeZoneInfo,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = TimeZoneInfoHelper.DefaultZoneId,
				DataType = nameof(String)
			});

			// Convert.ToString(false) yields "False", the same spelling that bool.ToString writes
			// in UpdateCustomerSettings, so every Boolean setting in this class is stored as
			// "True" or "False".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.TimeZoneDaylightAdjust,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});

			// AutoUpdate starts "True". The device default group seeds SFIAutoUpdate separately,
			// also as "True".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.AutoUpdate,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.NewsFeedForAP,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});

			// NewsFeedAddress starts as an empty string, even though NewsFeedForAP above starts
			// "True".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.NewsFeedAddress,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			// DayOfWeek.Monday.ToString() gives "Monday", the System.DayOfWeek member name. No
			// AllowedValues list is stored with it.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.FirstDayOfWeek,
				SettingGroupId = generalSettingsGroup.Id,
				SettingGroupInternalId = generalSettingsGroup.InternalId,
				Value = DayOfWeek.Monday.ToString(),
				DataType = nameof(String)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ItemCustomizableFields,
				SettingGroupId = itemSettingsGroup.Id,
				SettingGroupInternalId = itemSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			// MandatoryReasonCodeForScrap starts "True" and ReasonCodeForScrap below starts as
			// "Scrap", so both scrap values start filled. ReasonCodeForRecycle starts empty.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.MandatoryReasonCodeForScrap,
				SettingGroupId = itemSettingsGroup.Id,
				SettingGroupInternalId = itemSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ReasonCodeForScrap,
				SettingGroupId = itemSettingsGroup.Id,
				SettingGroupInternalId = itemSettingsGroup.InternalId,
				Value = "Scrap",
				DataType = nameof(String)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ReasonCodeForRecycle,
				SettingGroupId = itemSettingsGroup.Id,
				SettingGroupInternalId = itemSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			// MandatoryWithPrice starts "True" and is the last value in the item settings group.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.MandatoryWithPrice,
				SettingGroupId = itemSettingsGroup.Id,
				SettingGroupInternalId = itemSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});

			// Consumable is the default item type. AllowedValues is built with "+" here, which
			// gives the same "|"-joined text as the string.Join calls elsewhere.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Type,
				SettingGroupId = itemDefaultValuesGroup.Id,
				SettingGroupInternalId = itemDefaultValuesGroup.InternalId,
				Value = nameof(ItemType.Consumable),
				DataType = nameof(String),
				AllowedValues = nameof(ItemType.Consumable) + "|" + nameof(ItemType.Durable)
			});

			// ToString on an enum member returns its name, so the list reads
			// Defined|Released|Obsolete|Outgoing, with Defined as the default.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Status,
				SettingGroupId = itemDefaultValuesGroup.Id,
				SettingGroupInternalId = itemDefaultValuesGroup.InternalId,
				Value = nameof(ItemStatus.Defined),
				DataType = nameof(String),
				AllowedValues = string.Join("|", ItemStatus.Defined.ToString(), ItemStatus.Released.ToString(), ItemStatus.Obsolete.ToString(), ItemStatus.Outgoing.ToString())
			});

			// The three item default Boolean values, Returnable, QuotedItem and
			// HasReturnDuringPick, all start "False".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Returnable,
				SettingGroupId = itemDefaultValuesGroup.Id,
				SettingGroupInternalId = itemDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.QuotedItem,
				SettingGroupId = itemDefaultValuesGroup.Id,
				SettingGroupInternalId = itemDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.HasReturnDuringPick,
				SettingGroupId = itemDefaultValuesGroup.Id,
				SettingGroupInternalId = itemDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});

			// The stock group's only value starts empty, like ItemCustomizableFields.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.StockCustomizableFields,
				SettingGroupId = stockSettingsGroup.Id,
				SettingGroupInternalId = stockSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			// Both cloud device Boolean values, CloudDeviceShowNewsfeed and CloudDeviceAutoLogout,
			// start "True".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CloudDeviceShowNewsfeed,
				SettingGroupId = cloudDeviceSettingsGroup.Id,
				SettingGroupInternalId = cloudDeviceSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CloudDeviceAutoLogout,
				SettingGroupId = cloudDeviceSettingsGroup.Id,
				SettingGroupInternalId = cloudDeviceSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});

			// This is stored as the text "120000" typed Int32. 2 × 60 × 1000 = 120000, which
			// matches the 2min note beside it when the value is read as milliseconds.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CloudDeviceInactivityLogoutTime,
				SettingGroupId = cloudDeviceSettingsGroup.Id,
				SettingGroupInternalId = cloudDeviceSettingsGroup.InternalId,
				Value = Convert.ToString(120000), //2min
				DataType = nameof(Int32)
			});

			// typeof(string).Name is "String", the same text that nameof(String) gives elsewhere,
			// so both spellings produce one DataType. The default UsernamePassword is the second
			// of the three allowed names.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.LogInOptions,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = nameof(LogInOptionType.UsernamePassword),
				DataType = typeof(string).Name,
				AllowedValues = string.Join("|", nameof(LogInOptionType.Undefined),
				                                 nameof(LogInOptionType.UsernamePassword),
				                                 nameof(LogInOptionType.CardOrCoges))
			});
			// ItemFirst is both the default and the first of the two allowed names.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.DefaultPickingFlow,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = nameof(PickingFlowType.ItemFirst),
				DataType = typeof(string).Name,
				AllowedValues = string.Join("|", nameof(PickingFlowType.ItemFirst),
				                                 nameof(PickingFlowType.CostAllocationFirst))
			});
			// From here to AutoLogOut the device defaults are plain Boolean values. UseMouse,
			// UseOwnKeyboard, HideUsername, VerifyQuantityBeforeTake, AllowEmptyPassword and
			// AutoLogOut start "False". UserAllowedToEditQuantityForPick, ShowLoanItems,
			// ShowPictures and ShowPrices start "True".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.UseMouse,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.UseOwnKeyboard,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.HideUsername,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.UserAllowedToEditQuantityForPick,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.VerifyQuantityBeforeTake,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			// AllowEmptyPassword starts "False". MinPasswordLength is seeded separately, at 6, in
			// the access control group.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.AllowEmptyPassword,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ShowLoanItems,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ShowPictures,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ShowPrices,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.AutoLogOut,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			// The value is stored as the text "10" typed Int32. AutoLogOut above starts as
			// "False".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.TimeForAutoLogOut,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(10),
				DataType = nameof(Int32)
			});
			// SFIAutoUpdate and NewsFeed both start "True", like AutoUpdate and NewsFeedForAP in
			// the general group, but they are separate Ids in the device default group.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.SFIAutoUpdate,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.NewsFeed,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			// The period is read from SynchronizationSettings once, when the seed runs, and stored
			// as text. A later change to that default does not alter the value already stored.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.SynchronizationPeriod,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(SynchronizationSettings.Instance.DefaultSynchronizationPeriodInMilliseconds),
				DataType = nameof(Int32)
			});
			// DeviceLanguage is a separate Id in the device default group. This method writes it
			// independently of the general Language value.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.DeviceLanguage,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = "en-US",
				DataType = nameof(String)
			});
			// DeviceAdministrator starts as an empty string, unlike CostAllocationSetId below,
			// which starts as null.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.DeviceAdministrator,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});
			// OverrideStockCostAllocationSet starts "False", and CostAllocationSetId below starts
			// null. The two are seeded together in the device default group.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.OverrideStockCostAllocationSet,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			// The Value starts as null, not as an empty string like the other text settings.
			// Readers of CostAllocationSetId must handle null.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CostAllocationSetId,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = null,
				DataType = nameof(String)
			});
			// ShowOccupiedLocations starts "True".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ShowOccupiedLocations,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			// Image is the default and the first of the three names. ToString on each member gives
			// its name, as nameof would.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.DefaultItemView,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = nameof(ItemView.Image),
				DataType = nameof(String),
				AllowedValues = string.Join("|", ItemView.Image.ToString(),
				                                 ItemView.Drawing.ToString(),
				                                 ItemView.ItemInformation.ToString())
			});
			// NetPrice is stored by name. Unlike DefaultItemView above, no AllowedValues list is
			// set here.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ShowPriceAs,
				SettingGroupId = deviceDefaultValuesGroup.Id,
				SettingGroupInternalId = deviceDefaultValuesGroup.InternalId,
				Value = nameof(ShowPriceAsType.NetPrice),
				DataType = nameof(String)
			});
			// Reminder starts as Undefined. The interval and per-year values after it are seeded
			// anyway, so a later change of reminder type finds them already present.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Reminder,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = nameof(ReminderType.Undefined),
				DataType = nameof(String),
				AllowedValues = string.Join("|", nameof(ReminderType.Undefined), nameof(ReminderType.TimeInterval), nameof(ReminderType.PerYear))
			});
			// The interval pair starts as 1 with TimeIntervalUnit Months below.
			// NumberOfInventoriesPerYear is seeded alongside it at 10.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.TimeIntervalValue,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = Convert.ToString(1),
				DataType = nameof(Int32)
			});
			// Months is the default although it is the fourth of the five allowed names, which run
			// Undefined, Hours, Days, Months, Weeks. The order of AllowedValues is not tied to the
			// default.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.TimeIntervalUnit,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = nameof(TimeUnitType.Months),
				DataType = nameof(String),
				AllowedValues = string.Join("|", nameof(TimeUnitType.Undefined), nameof(TimeUnitType.Hours), nameof(TimeUnitType.Days), nameof(TimeUnitType.Months), nameof(TimeUnitType.Weeks))
			});
			// This is stored as the text "10" typed Int32, the same text that TimeForAutoLogOut
			// starts with. The two are separate settings in different groups.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.NumberOfInventoriesPerYear,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = Convert.ToString(10),
				DataType = nameof(Int32)
			});
			// ForcedRestock, ForcedPick, ForcedReturn and SendAutomaticallyWhenFinished all start
			// "False".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ForcedRestock,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ForcedPick,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ForcedReturn,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.SendAutomaticallyWhenFinished,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			// MandatoryReasonCodeForDiscrepancy starts "True", and Receivers below starts empty.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.MandatoryReasonCodeForDiscrepancy,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.Receivers,
				SettingGroupId = inventorySettingsGroup.Id,
				SettingGroupInternalId = inventorySettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			// AllowMoveItem in the picking group starts "True" for every installation. It is a
			// different Id from CustomerAllowMoveItem, which UpdateCustomerSettings sets from the
			// installation type.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.AllowMoveItem,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});

			// ItemId is the default and the second of the three allowed names, after Undefined.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ItemIdentification,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = nameof(PickingItemIdentificationType.ItemId),
				DataType = nameof(String),
				AllowedValues = string.Join("|", nameof(PickingItemIdentificationType.Undefined),
				                                 nameof(PickingItemIdentificationType.ItemId),
				                                 nameof(PickingItemIdentificationType.ItemName))
			});
			// This is stored as "30" typed Int32. TimePeriodForReturnConsumableItems below is
			// seeded as "90" the same way.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.TimePeriodForMostRecentPicks,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(30),
				DataType = nameof(Int32)
			});
			// CommentsAfterPick, CommentsAfterReturn and CommentsAfterRestock all start "False".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CommentsAfterPick,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CommentsAfterReturn,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CommentsAfterRestock,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			// ActivateRecycle starts "False" even when UpdateCustomerSettings has set the customer
			// EnableRecycle switch to "True". This method does not read the customer switches.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ActivateRecycle,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			// Convert.ToString(6) formats an int, so the text is "6" with no decimal part, and it
			// still parses as the Decimal 6.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.WeightToTriggerANotification,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(6),
				DataType = nameof(Decimal)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.MailAddressesToSendNotification,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = string.Empty
			});
			// UseCostAllocation, SelectAllItemsInPickList, CheckIfDurableItemIsAlreadyPicked and
			// ShowCartSummary all start "True".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.UseCostAllocation,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.SelectAllItemsInPickList,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.CheckIfDurableItemIsAlreadyPicked,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.ShowCartSummary,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});
			// EnablePredefinedPickLists starts "False". It is a separate Id from EnablePickLists,
			// which UpdateCustomerSettings writes in the customer group.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.EnablePredefinedPickLists,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(false),
				DataType = nameof(Boolean)
			});
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.TimePeriodForReturnConsumableItems,
				SettingGroupId = pickingSettingsGroup.Id,
				SettingGroupInternalId = pickingSettingsGroup.InternalId,
				Value = Convert.ToString(90),
				DataType = nameof(Int32)
			});
			// Stored as the text "6" typed Int32, so readers must parse it before comparing it
			// with a password's length.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.MinPasswordLength,
				SettingGroupId = accessControlSettingsGroup.Id,
				SettingGroupInternalId = accessControlSettingsGroup.InternalId,
				Value = Convert.ToString(6),
				DataType = nameof(Int32)
			});

			// The purchase values run from here to the end of the method, and FreeTextOrders
			// starts "True".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.FreeTextOrders,
				SettingGroupId = purchaseSettingsGroup.Id,
				SettingGroupInternalId = purchaseSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});

			// The three classification defaults add up to 100 (70 + 20 + 10). Changing one of them
			// alone changes that total.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.OwnClassificationA,
				SettingGroupId = purchaseSettingsGroup.Id,
				SettingGroupInternalId = purchaseSettingsGroup.InternalId,
				Value = Convert.ToString((decimal)70),
				DataType = nameof(Decimal)
			});

			// (decimal)20 formats as "20", with no decimal separator, so the stored text is the
			// same whatever separator the current culture uses. The same holds for 70 and 10.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.OwnClassificationB,
				SettingGroupId = purchaseSettingsGroup.Id,
				SettingGroupInternalId = purchaseSettingsGroup.InternalId,
				Value = Convert.ToString((decimal)20),
				DataType = nameof(Decimal)
			});

			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.OwnClassificationC,
				SettingGroupId = purchaseSettingsGroup.Id,
				SettingGroupInternalId = purchaseSettingsGroup.InternalId,
				Value = Convert.ToString((decimal)10),
				DataType = nameof(Decimal)
			});

			// AllowConsignment starts "True".
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.AllowConsignment,
				SettingGroupId = purchaseSettingsGroup.Id,
				SettingGroupInternalId = purchaseSettingsGroup.InternalId,
				Value = Convert.ToString(true),
				DataType = nameof(Boolean)
			});

			// The Id comes from Prefab.StandardCostRecalculation, while the names come from the
			// StandardCostRecalculation enum. Daily is the default and the second of the five
			// names, after Never.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.StandardCostRecalculation,
				SettingGroupId = purchaseSettingsGroup.Id,
				SettingGroupInternalId = purchaseSettingsGroup.InternalId,
				Value = nameof(StandardCostRecalculation.Daily),
				DataType = nameof(String),
				AllowedValues = string.Join("|", nameof(StandardCostRecalculation.Never),
				                                 nameof(StandardCostRecalculation.Daily),
				                                 nameof(StandardCostRecalculation.Weekly),
				                                 nameof(StandardCostRecalculation.Monthly),
				                                 nameof(StandardCostRecalculation.Yearly))
			});

			// NotificationEmails starts empty. NotificationTypes below holds its setting as a
			// number.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.NotificationEmails,
				SettingGroupId = purchaseSettingsGroup.Id,
				SettingGroupInternalId = purchaseSettingsGroup.InternalId,
				Value = string.Empty,
				DataType = nameof(String)
			});

			// Enum here is the alias from the using directives for the Lookups Enum type, not
			// System.Enum. The member is cast to int and the number is stored typed Int32, while
			// the other enum-based settings store member names. Renaming None therefore leaves
			// this text unchanged, but changing its number changes it.
			_settingValueService.Add(new SettingValue()
			{
				Id = Prefab.NotificationTypes,
				SettingGroupId = purchaseSettingsGroup.Id,
				SettingGroupInternalId = purchaseSettingsGroup.InternalId,
				Value = Convert.ToString((int)Enum.NotificationType.None),
				DataType = nameof(Int32)
			});
		}
	}
}
