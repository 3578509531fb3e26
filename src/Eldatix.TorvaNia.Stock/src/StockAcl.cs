/*
 * Access control entry for one stock; EntityId returns StockId, so the integer InternalStockId
 * plays no part in it.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock
{
    public class StockAcl : Acl
    {
        public string StockId { get; set; }

        public int InternalStockId { get; set; }

        public virtual Stock Stock { get; set; }

        public override string EntityId
        {
            get
            {
                return this.StockId;
            }
        }
    }
}
