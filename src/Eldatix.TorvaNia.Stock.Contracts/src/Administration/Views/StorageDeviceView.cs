/*
 * Storage device row: name, device type, status, editability, owning DeviceId, optional cabinet
 * type, manufacturer and capabilities.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;
using Type = Eldatix.TorvaNia.Stock.StorageDevice;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class StorageDeviceView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        /// <summary>
        /// Keyed by this device's own Id; typeof(Type) names the StorageDevice alias, not the Type
        /// property, because typeof looks up types only.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new AuthorizedViewInfo[]
            {
                new AuthorizedViewInfo(this.Id, typeof (Type))
            };
        }

        public string Name { get; set; }

        public DeviceType Type { get; set; }

        public StorageDeviceStatus Status { get; set; }

        public bool IsEditable { get; set; }

        public string DeviceId { get; set; }

        /// <summary>
        /// Nullable, so a device may have no cabinet type.
        /// </summary>
        public CabinetType? CabinetType { get; set; }
        
        public string Manufacturer { get; set; }

        public StorageDeviceCapability Capabilities { get; set; }
    }
}
