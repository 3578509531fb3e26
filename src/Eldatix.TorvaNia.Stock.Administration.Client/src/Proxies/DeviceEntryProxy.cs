/*
 * Describes a device's settings as one flat object: identity and status, synchronization state,
 * auto-update and auto-logout schedule, display and picking options, and timestamps.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System;

    public class DeviceEntryProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsCloud { get; set; }
        public string Status { get; set; }
        public bool IsSynchronizationDelayed { get; set; }
        public bool OverrideStockCASet { get; set; }
        public string CASetId { get; set; }
        public string OperatingSystem { get; set; }
        public string HardwareInfo { get; set; }
        public string ApplicationVersion { get; set; }
        public bool ShouldAutoUpdate { get; set; }
        /// <summary>
        /// AutoUpdateAtHours and AutoUpdateAtMinutes are nullable ints with no range check here, so
        /// values such as 25 or 90 are accepted as they are.
        /// </summary>
        public int? AutoUpdateAtHours { get; set; }
        public int? AutoUpdateAtMinutes { get; set; }
        public string AuthenticationType { get; set; }
        /// <summary>
        /// Several flags here are bool? rather than bool, so they can be null as well as true or
        /// false, while the non-nullable flags default to false.
        /// </summary>
        public bool? ShouldAutoLogout { get; set; }
        public int? TimeForLogout { get; set; }
        public string Language { get; set; }
        public string PickingFlow { get; set; }
        public bool AreLoanItemsShown { get; set; }
        public bool ArePricesShown { get; set;}
        public bool? IsNewsFeedShown { get; set; }
        public bool IsQuantityChangeAllowed { get; set; }
        public string DefaultQuantityType { get; set; }
        public int? DefaultPickQuantity { get; set; }
        public string RestockSortType { get; set; }
        public bool? ShowOccupiedLocations { get; set; }
        public string DefaultItemView { get; set; }
        /// <summary>
        /// Both timestamps are DateTimeOffset, which keeps the UTC offset, and stay null when
        /// unset.
        /// </summary>
        public DateTimeOffset? LastSynchronized { get; set; }
        public DateTimeOffset? CreatedOn { get; set; }
        public string ShowPriceAs { get; set; }
        public bool? ShowCategoryFilter { get; set; }
    }
}
