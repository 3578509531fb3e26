/*
 * Flat form of an item action list header, with vendor, stock and device names and ids but no
 * actions or ACL entries; it reports authorization data through GetAuthorizedViewInfo.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class DailyUseItemActionList : DailyUseEntity, IAuthorizedViewEntity {
        public string ItemActionListId { get; set; }
        public ItemActionType Type { get; set; }
        public bool IsActive { get; set; }
        public string VendorName { get; set; }
        public string StockName { get; set; }
        public string DeviceName { get; set; }
        public string VendorId { get; set; }
        public string StockId { get; set; }
        public string DeviceId { get; set; }
        public string Reference { get; set; }

        /// <summary>
        /// Yields one entry pairing this record's inherited Id, not ItemActionListId, with the
        /// ItemActionList type; as an iterator it runs only when enumerated.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo() {
            yield return new AuthorizedViewInfo(Id, typeof(ItemActionList));
        }

        public override string ToString() {
            return $"DailyUseItemActionList(Type={Type},Id={ItemActionListId},Vendor={VendorName},Device={DeviceName})";
        }
    }
}
