using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by TransferListItemDbRepository.
    /// </summary>
    public interface ITransferListItemRepository : IEntityRepository<TransferListItem>, IFindSupportRepository<TransferListItem>, ICustomerDeletable
    {
    }
}
