using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Domain.Model.EventSource;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    /// <summary>
    /// The entity forms that the administration validation services call; each forwards the entity's text to the
    /// string event of the same name.
    /// </summary>
    public partial class StockEventSource
    {
        [NonEvent]
        public void CannotProcessItemWithNonExistentCategoryId(Item item, Operation operation)
        {
            CannotProcessItemWithNonExistentCategoryId(operation.ToString(), item.ToString(), item.CategoryId);
        }

        [NonEvent]
        public void CountryCodeDoesNotExist(Stock stock, Operation operation)
        {
            CountryCodeDoesNotExist(operation.ToString(), stock.CountryCode);
        }
    }
}
