/*
 * Maps the settings record to Stock.SettingsView as a sync entity. Most settings are flags or
 * numbers mapped by convention, and the free-text ones get explicit maximum lengths. List-like
 * settings are stored through string properties named Internal, while their counterparts are
 * excluded from the model, so only the string forms reach the database.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    using System.Data.Entity.ModelConfiguration;

    using Eldatix.TorvaNia.Infrastructure.EntityFramework;

    public class SettingsViewMap : EntityTypeConfiguration<SettingsView>
    {
        public SettingsViewMap()
        {
            // Shared sync-entity configuration from the infrastructure extensions is applied
            // before the settings columns are declared.
            this.ConfigureAsSyncEntity();

            // Properties listed without options keep EF conventions: value types give non-nullable
            // columns and nullable types give nullable ones, so naming them here only records that
            // they are mapped.
            Property(x => x.IsItemMoveAllowed);
            Property(x => x.ItemIdentification)
                .HasMaxLength(100);
            Property(x => x.TimePeriodForMostRecentPicks);
            Property(x => x.ShouldCommentAfterPick);
            Property(x => x.ShouldCommentsAfterReturn);
            Property(x => x.ShouldCommentAfterRestock);
            Property(x => x.IsRecycleActivated);
            Property(x => x.WeightToTriggerANotification);
            Property(x => x.UseCostAllocation);
            Property(x => x.SelectAllItemsInPickList);
            Property(x => x.CheckIfDurableItemIsAlreadyPicked);
            Property(x => x.ShowCartSummary);
            Property(x => x.DailyUseItemIdentificationField1)
                .HasMaxLength(100);
            Property(x => x.DailyUseItemIdentificationField1ShowLabel);
            Property(x => x.DailyUseItemIdentificationField2)
                .HasMaxLength(100);
            Property(x => x.DailyUseItemIdentificationField2ShowLabel);
            Property(x => x.DailyUseItemIdentificationField3)
                .HasMaxLength(100);
            Property(x => x.DailyUseItemIdentificationField3ShowLabel);
            Property(x => x.ShowCustomFieldsOnItemDetail);
            // The 4000-character limit applies to the mail addresses and to each Internal list
            // field, the largest of any column here; longer content fails EF validation on save.
            Property(x => x.MailAddressesToSendNotification)
                .HasMaxLength(4000);
            Property(x => x.CustomizableFieldsInternal)
                .HasMaxLength(4000);
            Property(x => x.ReasonCodeForScrapInternal)
                .HasMaxLength(4000);
            Property(x => x.ReasonCodeForRecycleInternal)
                .HasMaxLength(4000);
            Property(x => x.Currency)
                .HasMaxLength(50);
            Property(x => x.CurrencyPosition)
                .HasMaxLength(100);
            Property(x => x.DateTimeFormat)
                .HasMaxLength(100);
            Property(x => x.DecimalSeparator)
                .HasMaxLength(50);
            Property(x => x.DigitGroupingSeparator)
                .HasMaxLength(50);
            // TimeZone, TimeZoneInfo and TimeZoneDaylightAdjust are stored, but
            // CurrentTimeZoneInfo is ignored below and so is never read from or written to the
            // table.
            Property(x => x.TimeZone)
                .HasMaxLength(50);
            Property(x => x.TimeZoneInfo)
                .HasMaxLength(100);
            Property(x => x.TimeZoneDaylightAdjust);
            Property(x => x.Language)
                .HasMaxLength(50);
            Property(x => x.NewsFeedAddress).HasMaxLength(400);
            Property(x => x.IsNewsFeedShowOnAdminPortal);
            Property(x => x.AreConsignmentsAllowed);
            Property(x => x.CompanyName).HasMaxLength(100);
            Property(x => x.InventoryReceiversInternal).HasMaxLength(4000);
            Property(x => x.IsInventorySendAutomaticallyWhenFinished);
            Property(x => x.ShouldConfirmQuantityAfterPick);
            Property(x => x.ShouldConfirmQuantityAfterRestock);
            Property(x => x.ShouldConfirmQuantityAfterReturn);
            Property(x => x.IsMandatoryReasonCodeForDiscrepancy);
            Property(x => x.IsTransferAllowed);
            Property(x => x.AreDurableItemsAllowed);
            Property(x => x.AreCustomOrdersAllowed);
            Property(x => x.AreItemNotificationsEnabled);
            Property(x => x.IsServiceEnabled);
            Property(x => x.AreAssembliesAllowed);
            Property(x => x.IsToolLifeEnabled);
            Property(x => x.EnablePredefinedPickLists);
            Property(x => x.CloudDeviceShowNewsfeed);
            Property(x => x.CloudDeviceAutoLogout);
            Property(x => x.CloudDeviceInactivityLogoutTime);
            Property(x => x.TimePeriodForReturnConsumableItems);

            // These five properties get no columns; EF skips them on load and save, leaving them
            // at whatever the class itself gives them.
            Ignore(x => x.CustomizableFields);
            Ignore(x => x.ReasonCodeForScrap);
            Ignore(x => x.ReasonCodeForRecycle);
            Ignore(x => x.InventoryReceivers);
            Ignore(x => x.CurrentTimeZoneInfo);

            ToTable("SettingsView", "Stock");
        }
    }
}
