/*
 * Flat form of a storage module in a storage device: name, address, order, the ranges of its two
 * dimensions, the default location size and whether it is controlled.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class DailyUseStorageModule : DailyUseEntity, IStorageModule, IIdentifyableType, IAuthorizedViewEntity {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Nullable, so a module may have no position in the order.
        /// </summary>
        public int? Order { get; set; }
        public Range FirstDimension { get; set; }
        public Range SecondDimension { get; set; }
        public Dimension DefaultStockLocationDimension { get; set; }
        public bool IsControlled { get; set; }
        public string StorageDeviceId { get; set; }
        public string ConnectedModuleId { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo() {
            // Yields one entry, the storage device; the module's own id is not reported.
            yield return new AuthorizedViewInfo(StorageDeviceId, typeof(StorageDevice));
        }

        public override string ToString() {
            return $"DailyUseStorageModule(Name={Name})";
        }
    }
}
