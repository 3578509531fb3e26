/*
 * Flat form of a stock location inside a storage device and module, with grid coordinates, size,
 * scale, offset and status. CompareKey turns its coordinates into a text key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class DailyUseStockLocation : DailyUseEntity, IStockLocation, IIdentifyableType, IAuthorizedViewEntity {
        public string Name { get; set; }
        public bool HandlingRecycle { get; set; }
        public bool IsThrough { get; set; }
        public StockLocationStatus Status { get; set; }
        public int? X { get; set; }
        public int? Y { get; set; }
        public int? Z { get; set; }
        public virtual Dimension Dimension { get; set; }
        public string StorageDeviceId { get; set; }
        public string StorageModuleId { get; set; }
        public LocationCreationType? CreationType { get; set; }
        public virtual StockLocationScale Scale { get; set; }
        public virtual StockLocationOffset Offset { get; set; }

        [IgnoreDataMember]
        public string CompareKey {
            // Joins X, Y and Z with dashes, and a null coordinate becomes empty text, so X=1,
            // Y=null, Z=3 gives "1--3". The serializer skips this derived value.
            get { return $"{X}-{Y}-{Z}"; }
        }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo() {
            // Yields only the storage device; StorageModuleId is not reported.
            yield return new AuthorizedViewInfo(StorageDeviceId, typeof(StorageDevice));
        }

        public override string ToString() {
            return $"DailyUseStockLocation(Name={Name})";
        }
    }
}
