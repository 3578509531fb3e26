/*
 * Ties one item to a pick list with a requested quantity and a nullable picked quantity. It
 * reports that item as its view-authorization target.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class PickListItemRelation : PickListRelation, IAuthorizedViewEntity
    {
        public int QuantityForPick { get; set; }
        public int? PickedQuantity { get; set; }
        public string ItemId { get; set; }

        /// <summary>
        /// Returns a one-element array that pairs this row's ItemId with the Item type; the id is
        /// passed as it is, even if null.
        /// </summary>
        public System.Collections.Generic.IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new AuthorizedViewInfo[]{
                new AuthorizedViewInfo(
                    this.ItemId,
                    typeof(Item)
                )
            };
        }
    }
}
