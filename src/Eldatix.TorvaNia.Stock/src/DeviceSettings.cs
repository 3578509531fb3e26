/*
 * Holds one device's settings as typed values: enums for authentication, picking flow, sort order,
 * item view, price display and synchronization type, and plain booleans and integers elsewhere,
 * linked to its Device through DeviceId. Several members parallel settings that
 * DeviceDefaultValues stores as strings, such as AuthenticationType beside LogInOptions and
 * PickingFlow beside DefaultPickingFlow.
 */
using System.Runtime.Serialization;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class DeviceSettings : Entity
    {
        /// <summary>
        /// Overridden only to add IgnoreDataMember, which keeps Id out of data contract
        /// serialization.
        /// </summary>
        [IgnoreDataMember]
        public override string Id { get; set; }

        public string DeviceId { get; set; }

        public virtual Device Device { get; set; }

        public int SynchronizationPeriodInMilliseconds { get; set; }

        public bool ShouldAutoUpdate { get; set;  }

        public int? AutoUpdateAtHours { get; set; }

        public int? AutoUpdateAtMinutes { get; set; }

        public bool CanUseMouse { get; set; }

        public bool CanUseKeyboard { get; set; }

        public AuthenticationType AuthenticationType { get; set; }

        public bool IsUserNameHidden { get; set; }

        public bool IsEmptyPasswordAllowed { get; set; }

        /// <summary>
        /// This member is nullable, as are TimeForLogout, IsNewsFeedShown, PickQuantityType,
        /// DefaultPickQuantity, ShowPriceAs and the auto-update hour and minute, so they can stay
        /// unset where the others always hold a value.
        /// </summary>
        public bool? ShouldAutoLogout { get; set; }

        public int? TimeForLogout { get; set; }

        public string Language { get; set; }

        public PickingFlow PickingFlow { get; set; }

        public bool AreLoanItemsShown { get; set; }

        public bool ArePricesShown { get; set; }

        public bool ArePicturesShown { get; set; }

        public bool? IsNewsFeedShown { get; set; }

        public bool IsQuantityChangeAllowed { get; set; }

        public bool ShouldQuantityBeVerified { get; set; }

        public bool ShowOccupiedLocationsDuringAssign { get; set; }

        public QuantityType? PickQuantityType { get; set; }

        public int? DefaultPickQuantity { get; set; }

        public ManipulationSortType RestockSortType { get; set; }

        public ItemViewType DefaultItemView { get; set; }

        public PriceType? ShowPriceAs { get; set; }

        public bool ShouldShowCategoryFilter { get; set; }

        public SynchronizationType SynchronizationType { get; set; }

        public bool AllowReturnForOtherDevices { get; set; }
    }
}
