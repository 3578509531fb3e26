/*
 * Configures the SettingsView entity for synchronization by registering fifty-seven of its
 * properties with the base class. These cover regional formats, the news feed, comment and
 * confirmation prompts, reason codes, inventory, feature switches and cloud device behaviour. The
 * storage and validator arrive by injection and pass through unchanged with the type's simple
 * name. None of the properties is marked required, and only IsToolLifeEnabled carries a version.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Settings
{
    public class StockSettingsViewEntityConfiguration : SynchronizationEntityConfiguration<SettingsView>
    {
        /// <summary>
        /// The name passed is "SettingsView", taken from the entity type rather than from this
        /// class's name.
        /// </summary>
        public StockSettingsViewEntityConfiguration(IDataTransferStorage<SettingsView> service, IEntityValidationService<SettingsView> validator) : base(service, validator, typeof (SettingsView).Name)
        {
            // Currency and CurrencyPosition are also registered per vendor in
            // VendorSettingsEntityConfiguration.
            HasProperty(x => x.Currency);
            HasProperty(x => x.Language);
            HasProperty(x => x.CurrencyPosition);
            HasProperty(x => x.DateTimeFormat);
            HasProperty(x => x.DecimalSeparator);
            HasProperty(x => x.DigitGroupingSeparator);
            HasProperty(x => x.TimeZoneInfo);
            HasProperty(x => x.TimeZoneDaylightAdjust);
            HasProperty(x => x.NewsFeedAddress);
            HasProperty(x => x.IsNewsFeedShowOnAdminPortal);
            HasProperty(x => x.AreConsignmentsAllowed);
            HasProperty(x => x.CompanyName);
            HasProperty(x => x.IsItemMoveAllowed);
            HasProperty(x => x.ItemIdentification);
            HasProperty(x => x.TimePeriodForMostRecentPicks);
            HasProperty(x => x.TimePeriodForReturnConsumableItems);
            HasProperty(x => x.ShouldCommentAfterPick);
            HasProperty(x => x.ShouldCommentsAfterReturn);
            HasProperty(x => x.ShouldCommentAfterRestock);
            HasProperty(x => x.IsRecycleActivated);
            HasProperty(x => x.WeightToTriggerANotification);
            HasProperty(x => x.MailAddressesToSendNotification);
            HasProperty(x => x.UseCostAllocation);
            // Each of the three daily-use identification fields is paired with a ShowLabel
            // property, and each pair is registered together.
            HasProperty(x => x.DailyUseItemIdentificationField1);
            HasProperty(x => x.DailyUseItemIdentificationField1ShowLabel);
            HasProperty(x => x.DailyUseItemIdentificationField2);
            HasProperty(x => x.DailyUseItemIdentificationField2ShowLabel);
            HasProperty(x => x.DailyUseItemIdentificationField3);
            HasProperty(x => x.DailyUseItemIdentificationField3ShowLabel);
            HasProperty(x => x.ShowCustomFieldsOnItemDetail);
            HasProperty(x => x.ClientLogsPostInterval);
            // The properties with the Internal suffix, here and below, are registered under those
            // exact names.
            HasProperty(x => x.CustomizableFieldsInternal);
            HasProperty(x => x.IsReasonCodeForScrapMandatory);
            HasProperty(x => x.ReasonCodeForScrapInternal);
            HasProperty(x => x.IsReasonCodeForRecycleMandatory);
            HasProperty(x => x.ReasonCodeForRecycleInternal);
            HasProperty(x => x.IsWithPriceMandatory);
            // The three quantity-confirmation switches cover restock, pick and return, matching
            // the three comment prompts registered above.
            HasProperty(x => x.ShouldConfirmQuantityAfterRestock);
            HasProperty(x => x.ShouldConfirmQuantityAfterPick);
            HasProperty(x => x.ShouldConfirmQuantityAfterReturn);
            HasProperty(x => x.InventoryReceiversInternal);
            HasProperty(x => x.IsInventorySendAutomaticallyWhenFinished);
            HasProperty(x => x.IsMandatoryReasonCodeForDiscrepancy);
            HasProperty(x => x.SelectAllItemsInPickList);
            HasProperty(x => x.CheckIfDurableItemIsAlreadyPicked);
            HasProperty(x => x.ShowCartSummary);
            HasProperty(x => x.IsTransferAllowed);
            HasProperty(x => x.AreDurableItemsAllowed);
            HasProperty(x => x.AreCustomOrdersAllowed);
            HasProperty(x => x.AreItemNotificationsEnabled);
            HasProperty(x => x.IsServiceEnabled);
            HasProperty(x => x.AreAssembliesAllowed);
            // new Version(1, 46, 0, 4312) has major 1, minor 46, build 0 and revision 4312, so
            // unlike the access-permission versions its last component is not zero.
            HasProperty(x => x.IsToolLifeEnabled).AddedFromVersion(new Version(1, 46, 0, 4312));
            HasProperty(x => x.EnablePredefinedPickLists);
            HasProperty(x => x.CloudDeviceShowNewsfeed);
            HasProperty(x => x.CloudDeviceAutoLogout);
            // The three cloud device settings close the list; like every entry apart from
            // IsToolLifeEnabled, they carry no version marking.
            HasProperty(x => x.CloudDeviceInactivityLogoutTime);
        }
    }
}
