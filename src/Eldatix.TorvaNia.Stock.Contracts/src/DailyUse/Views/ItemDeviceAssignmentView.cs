/*
 * Holds an item's assignment settings on a device: minimum, maximum and order point quantities,
 * consignment and satellite ordering flags, and service add-on text. It carries both ItemId and
 * DeviceId keys, along with optional loaded Item and Device objects. Authorization is keyed on
 * ItemId.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    /// <remarks>
    /// If you add any properties, update ItemAssignmentViewResolver
    /// </remarks>
    public class ItemDeviceAssignmentView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        /// <summary>
        /// The result depends only on ItemId, not on the Item object.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
            => new[] { new AuthorizedViewInfo(ItemId, typeof(Item)) };

        public int? Version { get; set; }
        public int? MinQuantity { get; set; }
        public int MaxQuantity { get; set; }
        public int OrderPoint { get; set; }
        public bool IsConsignment { get; set; }
        public bool OrderDirectlyToSatellite { get; set; }
        public string ServiceAddonInformation { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string Description { get; set; }
        public string OrderCode { get; set; }
        public string BarCode { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public Item Item { get; set; }
        public string DeviceId { get; set; }
        public Device Device { get; set; }
    }
}
