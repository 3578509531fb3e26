using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Contains information about physical devices used by users.
    /// </summary>
    public class Device : Entity, IAuthorizedEntity<DeviceAcl>
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string PhysicalLocation { get; set; }
        public string ContactPerson { get; set; }
        public string DeviceAdministrator { get; set; }
        public virtual DeviceSettings DeviceSettings { get; set; }
        public virtual DeviceInformation DeviceInformation { get; set; }
        public bool IsCloud { get; set; }

        public string StockId { get; set; }
        public virtual Stock Stock { get; set; }

        /// <summary>
        /// This internal stock key is a non-nullable int, unlike the cost allocation set key, and
        /// it is kept out of data contract serialization.
        /// </summary>
        [IgnoreDataMember]
        public int StockInternalId { get; set; }

        public virtual ICollection<StorageDevice> StorageDevices { get; set; }
        public virtual ICollection<ItemDeviceAssignment> CatalogItemQuantityPreferenceses { get; set; }

        /// <summary>
        /// The cost allocation set to use for this device
        /// </summary>
        [IgnoreDataMember]
        public int? CostAllocationSetInternalId { get; set; }
        /// <summary>
        /// The set is optional. Assigning it leaves OverrideStockCostAllocationSet unchanged,
        /// because that is kept as a separate flag.
        /// </summary>
        public string CostAllocationSetId { get; set; }
        public CostAllocationSet CostAllocationSet { get; set; }

        /// <summary>
        /// If the set shall be overridden instead of inherited
        /// </summary>
        public bool OverrideStockCostAllocationSet { get; set; }

        /// <summary>
        /// Access control for this device.
        /// </summary>
        public virtual ICollection<DeviceAcl> Acl { get; set; }

        public override string ToString()
        {
            // ToString prints Id and Name only and reads no navigation property.
            return "Device(id=" + Id + ",name=" + Name + ")";
        }
    }
}
