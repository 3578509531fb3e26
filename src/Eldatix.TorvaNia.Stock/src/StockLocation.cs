/*
 * Models one slot in a storage device, optionally inside a storage module, with X/Y/Z coordinates,
 * dimension, status, scale, offset, and the item assignments and serialized instances held there.
 * GetAuthorizedViewInfo returns a single entry naming the owning storage device by id and type
 * rather than the location itself. CompareKey and DisplayName are derived strings recomputed on
 * each read.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class StockLocation : Entity, IStockLocation, IAuthorizedViewEntity
    {
        public override string Id { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[]
            {
                new AuthorizedViewInfo(this.StorageDeviceId, typeof(StorageDevice))
            };
        }

        public string Name { get; set; }

        public bool HandlingRecycle { get; set; }

        public int? X { get; set; }

        public int? Y { get; set; }

        public int? Z { get; set; }

        public virtual Dimension Dimension { get; set; }

        public string StorageDeviceId { get; set; }

        public virtual StorageDevice StorageDevice { get; set; }

        [IgnoreDataMember]
        public int StorageDeviceInternalId { get; set; }

        public virtual ICollection<ItemLocationAssignment> ItemQuantitySettings { get; set; }

        public virtual ICollection<SerializedItemInstance> SerializedItems { get; set; }

        public virtual StorageModule StorageModule { get; set; }

        public string StorageModuleId { get; set; }

        public StockLocationStatus Status { get; set; }

        public bool IsThrough { get; set; }

        public LocationCreationType? CreationType { get; set; }

        public StockLocationScale Scale { get; set; }

        public StockLocationOffset Offset { get; set; }

        /// <summary>
        /// Nullable, unlike StorageDeviceInternalId, matching the optional module.
        /// </summary>
        [IgnoreDataMember]
        public int? StorageModuleInternalId { get; set; }

        public override string ToString()
        {
            return $"{nameof(StockLocation)}(id={this.Name})";
        }

        /// <summary>
        /// Joins the coordinates with dashes, and null coordinates become empty, so X=1, Y=null,
        /// Z=3 yields "1--3".
        /// </summary>
        [IgnoreDataMember]
        public string CompareKey => $"{this.X}-{this.Y}-{this.Z}";

        /// <summary>
        /// Built on each read from the device, module and own names: device "C1", module "M2" and
        /// name "A5" give "C1-M2-A5"; with no module the result is "C1-A5"; with no device it
        /// starts with "-". Assigned values are discarded.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return (this.StorageDevice != null ? this.StorageDevice.Name : "")
                    + (this.StorageModule != null ? "-" + this.StorageModule.Name : "")
                    + "-" + this.Name;
            }

            set
            {

            }
        }
    }
}
