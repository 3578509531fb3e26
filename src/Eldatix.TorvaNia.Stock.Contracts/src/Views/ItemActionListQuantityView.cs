/*
 * Quantity summary of an item action list with type, vendor name and reference. Like the other
 * list views, it passes Id, not ItemActionListId, as the ItemActionList to check.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemActionListQuantityView : IAuthorizedViewEntity
    {
        public string Id { get; set; }
        public string ItemActionListId { get; set; }
        public ItemActionType Type { get; set; }
        public string VendorName { get; set; }
        public string Reference { get; set; }
        public int Quantity { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(Id, typeof(ItemActionList)) };
        }
    }
}
