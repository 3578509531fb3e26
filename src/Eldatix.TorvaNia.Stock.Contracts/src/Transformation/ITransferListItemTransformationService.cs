using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.Transformation
{
    /// <summary>
    /// Converts transfer-list items between the client form and the stored form.
    /// </summary>
    public interface ITransferListItemTransformationService
    {
        TransferListItem Transform(ClientTransferListItem clientEntity);

        IQueryable<ClientTransferListItem> Transform(IQueryable<TransferListItem> entities);
    }
}
