using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Reporting.Client.Proxies;

namespace Eldatix.TorvaNia.Reporting.Client
{
    public interface IOrdersDataSourceClient
    {
        /// <summary>
        /// Gets the ordered items (total price and quantity per item) of the active and closed orders since <paramref name="from"/>.
        /// </summary>
        Task<IEnumerable<OrderedItemProxy>> GetOrderedItemsAsync(DateTimeOffset from);
    }
}
