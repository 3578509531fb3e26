/*
 * Holds the min, max and order point settings for an item on a device, plus consignment and
 * satellite ordering flags, keyed by ItemId and DeviceId.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class DailyUseItemDeviceAssignment : DailyUseChangeSensitiveEntity, IAuthorizedViewEntity {
        /// <summary>
        /// Only MinQuantity is nullable; MaxQuantity and OrderPoint default to 0 when unset.
        /// </summary>
        public int? MinQuantity { get; set; }
        public int MaxQuantity { get; set; }
        public int OrderPoint { get; set; }
        public bool IsConsignment { get; set; }
        public bool OrderDirectlyToSatellite { get; set; }
        public string ServiceAddonInformation { get; set; }

        public string ItemId { get; set; }
        public string DeviceId { get; set; }

        /// <summary>
        /// Yields two entries in order: ItemId with the Item type, then DeviceId with the Device
        /// type.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo() {
            yield return new AuthorizedViewInfo(ItemId, typeof(Item));
            yield return new AuthorizedViewInfo(DeviceId, typeof(Device));
        }

        public override string ToString() {
            return $"DailyUseItemDeviceAssignment(DeviceId={DeviceId},ItemId={ItemId})";
        }
    }
}
