/*
 * Listing view of an item action list: active flag, version, and the vendor, stock and device,
 * each as id and name. Access checks use Id as the ItemActionList.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemActionListView : IAuthorizedViewEntity
    {
        public string Id { get; set; }
        public int? Version { get; set; }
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

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(Id, typeof(ItemActionList)) };
        }
        /// <summary>
        /// For ItemActionListId L7 this yields ItemActionListView(Type=…,Id=L7), with the enum name
        /// after Type=. A null ItemActionListId leaves Id= empty.
        /// </summary>
        public override string ToString()
        {
            return $"ItemActionListView(Type={Type},Id={ItemActionListId})";
        }
    }
}
