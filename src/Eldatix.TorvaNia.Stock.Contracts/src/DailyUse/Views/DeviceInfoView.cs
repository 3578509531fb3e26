using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    /// <summary>
    /// Device settings sent to the client, together with the user lists and storage devices the
    /// client needs.
    /// </summary>
    public class DeviceInfoView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        // Allowed users must be included in device info because users may see/use only objects that - by business rules - is visible for them
        // This can not be calculated client (mobile) side but must be calculated server side
        // Mobile uses this info to calculated names of objects that is given by guid
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
            => new[] { new AuthorizedViewInfo(Id, typeof(Device)) };

        public string Name { get; set; }
        public string StockName { get; set; }
        public bool IsItemFirst { get; set; }
        public bool AllowEditPickQuantity { get; set; }
        public bool IsPackageQuantityPicking { get; set; }
        public int DefaultPickQuantity { get; set; }
        public int TimeForLogout { get; set; }
        public bool ShouldAutoLogout { get; set; }
        public bool IsLocked { get; set; }
        public bool ShowPrices { get; set; }
        public bool ShowOccupiedLocations { get; set; }
        public DateTimeOffset? LastSynchronizedOn { get; set; }
        public bool IsNewsFeedEnabled { get; set; }
        public string TeamviewerID { get; set; }
        public bool IsCloud { get; set; }
        /// <summary>
        /// IsOutdated is carried as its own value and is not worked out here from OutdatedAfterDays
        /// and LastSynchronizedOn.
        /// </summary>
        public bool IsOutdated { get; set; }
        public bool HasCostAllocationsEnabled { get; set; }
        public int OutdatedAfterDays { get; set; }
        public bool ShouldAutoUpdate { get; set; }
        public bool ShowCategoryFilter { get; set; }
        /// <summary>
        /// The auto-update hour and minute are kept apart, and each may be null on its own.
        /// </summary>
        public int? AutoUpdateAtMinutes { get; set; }
        public int? AutoUpdateAtHours { get; set; }
        public AuthenticationType AuthenticationType { get; set; }
        public StockType StockType { get; set; }
        /// <summary>
        /// ShowPriceAs may be null and is a separate setting from the ShowPrices flag.
        /// </summary>
        public PriceType? ShowPriceAs { get; set; }
        public string Language { get; set; }
        public ICollection<string> AllowedUsers { get; set; }
        public ICollection<string> DisallowedUsers { get; set; }
        /// <summary>
        /// There is no list of allowed user groups here. Groups can only be listed as disallowed.
        /// </summary>
        public ICollection<string> DisallowedUserGroups { get; set; }
        public ICollection<StorageDeviceInfoView> StorageDevices { get; set; }
        public ItemViewType DefaultItemView { get; set; }
    }
}
