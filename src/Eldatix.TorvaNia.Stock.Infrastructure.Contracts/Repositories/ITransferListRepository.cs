using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by TransferListDbRepository.
    /// </summary>
    public interface ITransferListRepository : IEntityRepository<TransferList>, IFindSupportRepository<TransferList>, ICustomerDeletable
    {
    }
}
