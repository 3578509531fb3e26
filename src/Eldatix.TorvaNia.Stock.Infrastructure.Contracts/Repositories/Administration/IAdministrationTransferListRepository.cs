using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by TransferListDbRepository.
    /// </summary>
    public interface IAdministrationTransferListRepository : IEntityRepository<TransferList>, IFindSupportRepository<TransferList>, ICustomerDeletable
    {
    }
}
