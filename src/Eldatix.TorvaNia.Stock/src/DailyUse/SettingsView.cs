/*
 * Carries the settings the daily-use client reads, as one flat entity of flags, formats, limits
 * and texts. Four lists (customizable fields, scrap and recycle reason codes, inventory receivers)
 * are each stored as one pipe-joined string and exposed as a string array through Split and Join;
 * the array is rebuilt from the string on every read. CurrentTimeZoneInfo derives a time zone view
 * from TimeZoneInfo, TimeZone and TimeZoneDaylightAdjust each time it is read.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Conversion;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class SettingsView : Entity
    {
        public bool IsTransferAllowed { get; set; }
        public bool AreDurableItemsAllowed { get; set; }
        public bool AreCustomOrdersAllowed { get; set; }
        public bool AreItemNotificationsEnabled { get; set; }
        public bool IsServiceEnabled { get; set; }
        public bool AreAssembliesAllowed { get; set; }
        public bool IsToolLifeEnabled { get; set; }
        public string Currency { get; set; }
        public string CurrencyPosition { get; set; }
        public string DateTimeFormat { get; set; }
        public string DecimalSeparator { get; set; }
        public string DigitGroupingSeparator { get; set; }
        public string TimeZone { get; set; }
        public string TimeZoneInfo { get; set; }
        public bool TimeZoneDaylightAdjust { get; set; }
        public string Language { get; set; }
        public string NewsFeedAddress { get; set; }
        public bool IsNewsFeedShowOnAdminPortal { get; set; }
        public bool AreConsignmentsAllowed { get; set; }
        public string CompanyName { get; set; }
        public bool CloudDeviceShowNewsfeed { get; set; }
        public bool CloudDeviceAutoLogout { get; set; }
        public int CloudDeviceInactivityLogoutTime { get; set; }
        public bool IsItemMoveAllowed { get; set; }
        public string ItemIdentification { get; set; }
        public int TimePeriodForMostRecentPicks { get; set; }
        public int TimePeriodForReturnConsumableItems { get; set; }
        public bool ShouldCommentAfterPick { get; set; }
        public bool ShouldCommentsAfterReturn { get; set; }
        public bool ShouldCommentAfterRestock { get; set; }
        public bool IsRecycleActivated { get; set; }
        public decimal WeightToTriggerANotification { get; set; }
        public string MailAddressesToSendNotification { get; set; }
        public bool UseCostAllocation { get; set; }
        public bool SelectAllItemsInPickList { get; set; }
        public bool CheckIfDurableItemIsAlreadyPicked { get; set; }
        public string DailyUseItemIdentificationField1 { get; set; }
        public bool DailyUseItemIdentificationField1ShowLabel { get; set; }
        public string DailyUseItemIdentificationField2 { get; set; }
        public bool DailyUseItemIdentificationField2ShowLabel { get; set; }
        public string DailyUseItemIdentificationField3 { get; set; }
        public bool DailyUseItemIdentificationField3ShowLabel { get; set; }
        public bool ShowCustomFieldsOnItemDetail { get; set; }
        public bool EnablePredefinedPickLists { get; set; }
        public bool ShowCartSummary { get; set; }
        public int ClientLogsPostInterval { get; set; }
        /// <summary>
        /// Backing store for CustomizableFields, skipped by serializers that honor IgnoreDataMember
        /// so only the array form is exposed; the reason-code and inventory-receiver lists below
        /// use the same pairing.
        /// </summary>
        [IgnoreDataMember]
        public string CustomizableFieldsInternal { get; set; }
        /// <summary>
        /// Every get splits the stored string anew and every set replaces it, so changing an
        /// element of a returned array does not change the setting; the whole array has to be
        /// assigned again.
        /// </summary>
        public string[] CustomizableFields
        {
            get => Split(CustomizableFieldsInternal);
            set => CustomizableFieldsInternal = Join(value);
        }
        public bool IsReasonCodeForScrapMandatory { get; set; }
        [IgnoreDataMember]
        public string ReasonCodeForScrapInternal { get; set; }
        public string[] ReasonCodeForScrap
        {
            get => Split(ReasonCodeForScrapInternal);
            set => ReasonCodeForScrapInternal = Join(value);
        }
        public bool IsReasonCodeForRecycleMandatory { get; set; }
        [IgnoreDataMember]
        public string ReasonCodeForRecycleInternal { get; set; }
        public string[] ReasonCodeForRecycle
        {
            get => Split(ReasonCodeForRecycleInternal);
            set => ReasonCodeForRecycleInternal = Join(value);
        }
        public bool IsWithPriceMandatory { get; set; }
        public bool ShouldConfirmQuantityAfterRestock { get; set; }
        public bool ShouldConfirmQuantityAfterPick { get; set; }
        public bool ShouldConfirmQuantityAfterReturn { get; set; }
        public bool IsInventorySendAutomaticallyWhenFinished { get; set; }
        public bool IsMandatoryReasonCodeForDiscrepancy { get; set; }
        [IgnoreDataMember]
        public string InventoryReceiversInternal { get; set; }
        public string[] InventoryReceivers
        {
            get => Split(InventoryReceiversInternal);
            set => InventoryReceiversInternal = Join(value);
        }
        /// <summary>
        /// Splits on '|' and drops empty pieces: "a||b|" gives ["a", "b"], and null or "" gives an
        /// empty array, so the array getters never return null.
        /// </summary>
        private static string[] Split(string value)
        {
            return value?.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
        }

        /// <summary>
        /// Joins with '|' and keeps null as null. An element that is empty or contains '|' does not
        /// come back as it was: ["a", "", "b|c"] is stored as "a||b|c" and read back as ["a", "b",
        /// "c"].
        /// </summary>
        private static string Join(string[] value)
        {
            return value == null ? null : string.Join("|", value);
        }

        /// <summary>
        /// Built fresh on every read. Id prefers TimeZoneInfo and falls back to TimeZone. When
        /// TimeZoneInfo passes IsTimeZoneIdValid and daylight adjustment is on, the moment info
        /// comes from the zone FindConversionZone returns; otherwise it comes from the current UTC
        /// time shifted by GetDateTimeOffset with the same fallback id and the daylight flag.
        /// </summary>
        public TimeZoneInfoView CurrentTimeZoneInfo => new TimeZoneInfoView
        {
            Id = TimeZoneInfo ?? TimeZone,
            SupportDaylightSaving = TimeZoneDaylightAdjust,
            MomentInfo =
                TimeZoneInfoHelper.IsTimeZoneIdValid(TimeZoneInfo) && TimeZoneDaylightAdjust
                    ? new TimeZoneConverter().GetMomentInfo(TimeZoneInfoHelper.FindConversionZone(TimeZoneInfo))
                    : new TimeZoneConverter()
                        .GetMomentInfo(DateTimeOffset.UtcNow.GetDateTimeOffset(TimeZoneInfo ?? TimeZone,
                            TimeZoneDaylightAdjust))
        };
    }
}
