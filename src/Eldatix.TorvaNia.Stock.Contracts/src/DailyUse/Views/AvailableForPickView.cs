/*
 * Extends AvailableView with alternative item and quantity data and a frequently-picked rank, and
 * reports itself for authorization as an Item keyed by its Id.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class AvailableForPickView : AvailableView, IAuthorizedViewEntity
    {
        /// <summary>
        /// Virtual so a subclass can report a different authorization target; here the single entry
        /// pairs the view's Id with the Item type.
        /// </summary>
        public virtual IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(Id, typeof(Item)) };
        }

        public string AlternativeItemId { get; set; }
        public int? TotalQuantity { get; set; }
        public int? AlternativeQuantity { get; set; }
        public int FrequentlyPickedOrder { get; set; }
    }
}
