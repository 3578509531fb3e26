using System.Collections.Generic;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    public interface IProductsApiClient
    {
        Task<string> CreateProductAsync(string siteId, string productGroup, string itemId, string description);
        Task AssignItemsToLocationsAsync(string deviceSerialNumber, IReadOnlyCollection<ItemPositionAssignment> assignments);
    }
}
