using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Module (drawer, tray, coil …) of a storage device, holding stock locations.
    /// </summary>
    public class StorageModule : Entity, IStorageModule, IAuthorizedViewEntity
    {
        public override string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public int? Order { get; set; }
        public Range FirstDimension { get; set; }
        public Range SecondDimension { get; set; }
        public Dimension DefaultStockLocationDimension { get; set; }
        public bool IsControlled { get; set; }
        public string StorageDeviceId { get; set; }
        public virtual StorageDevice StorageDevice { get; set; }
        [IgnoreDataMember]
        public int StorageDeviceInternalId { get; set; }
        public virtual ICollection<StockLocation> StockLocations { get; set; }
        public string ConnectedModuleId { get; set; }
        [IgnoreDataMember]
        public int? ConnectedModuleInternalId { get; set; }
        public virtual StorageModule ConnectedModule { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            yield return new AuthorizedViewInfo(StorageDeviceId, typeof(StorageDevice));
        }

        public override string ToString()
        {
            return $"StorageModule(Name={Name})";
        }
    }
}
