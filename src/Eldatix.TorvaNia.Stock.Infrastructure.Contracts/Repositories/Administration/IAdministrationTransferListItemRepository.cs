using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by TransferListItemDbRepository.
    /// </summary>
    public interface IAdministrationTransferListItemRepository : IEntityRepository<TransferListItem>, IFindSupportRepository<TransferListItem>, ICustomerDeletable
    {
    }
}
