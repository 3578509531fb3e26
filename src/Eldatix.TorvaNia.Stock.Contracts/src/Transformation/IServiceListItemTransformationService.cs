using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Transformation
{
    /// <summary>
    /// Converts service-list items between the client form and the stored form.
    /// </summary>
    public interface IServiceListItemTransformationService
    {
        ServiceListItem Transform(ClientServiceListItem clientEntity);

        IQueryable<ClientServiceListItem> Transform(IQueryable<ServiceListItem> entities);
    }
}
