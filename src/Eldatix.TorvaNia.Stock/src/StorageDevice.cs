/*
 * Describes a storage device: identity and connection settings (port, IP address, serial and box
 * numbers, opening address), cabinet and tray layout, three dimension ranges, a default dimension
 * for its locations, capabilities and a configuration file reference. It belongs to one Device by
 * string id, navigation and an unserialized integer id. It owns collections of stock locations,
 * storage modules and access control entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class StorageDevice : Entity, IAuthorizedEntity<StorageDeviceAcl>
    {
        public string Name { get; set; }

        public StorageDeviceStatus Status { get; set; }

        public int? CommunicationPort { get; set; }

        public string IPAddress { get; set; }

        public string SerialNumber { get; set; }

        public int? BoxNumber { get; set; }

        public CabinetType? CabinetType { get; set; }

        public string OpeningAddress { get; set; }

        public RangeInt TrayDimensions { get; set; }

        public int? NumberOfTrays { get; set; }

        public int? NumberOfLocations { get; set; }

        public DeviceType DeviceType { get; set; }

        public string Manufacturer { get; set; }

        public Range FirstDimension { get; set; }

        public Range SecondDimension { get; set; }

        public Range ThirdDimension { get; set; }

        public Dimension DefaultStockLocationDimension { get; set; }

        public string DeviceId { get; set; }

        public virtual Device Device { get; set; }

        /// <summary>
        /// Non-nullable int that defaults to 0 when unset; DeviceId is the serialized counterpart.
        /// </summary>
        [IgnoreDataMember]
        public int DeviceInternalId { get; set; }

        public virtual ICollection<StockLocation> StockLocations { get; set; }

        public virtual ICollection<StorageModule> StorageModules { get; set; }

        public virtual ICollection<StorageDeviceAcl> Acl { get; set; }

        public StorageDeviceCapability Capabilities { get; set; }

        public string ConfigurationFile { get; set; }

        public TrayGridSize? TrayGridSize { get; set; }

        /// <summary>
        /// Shows only the name, for example StorageDevice(name=C1).
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(StorageDevice)}(name={this.Name})";
        }
    }
}
