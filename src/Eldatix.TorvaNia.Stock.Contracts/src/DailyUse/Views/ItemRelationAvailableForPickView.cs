/*
 * Pick availability view for an item reached through a relation, holding the related item, its
 * positions and an optional required quantity; it reports no authorization entries.
 */
using Eldatix.TorvaNia.Domain.Model;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemRelationAvailableForPickView : AvailableForPickView
    {
        public override IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
            => new AuthorizedViewInfo[0];

        public string Positions { get; set; }
        public int? RequiredQuantity { get; set; }
        public ItemIdentificationView RelationItem { get; set; }
    }
}
