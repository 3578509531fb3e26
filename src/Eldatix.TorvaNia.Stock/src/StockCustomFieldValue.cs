/*
 * Custom field value owned by one stock through an integer id, a string id and a navigation
 * property; ToString shows the inherited Id and StockId.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public sealed class StockCustomFieldValue : CustomFieldValue
    {
        public int StockInternalId { get; set; }

        public string StockId { get; set; }

        public Stock Stock { get; set; }

        public override string ToString()
        {
            return $"StockCFValue(id={this.Id},stockId={this.StockId})";
        }
    }
}
