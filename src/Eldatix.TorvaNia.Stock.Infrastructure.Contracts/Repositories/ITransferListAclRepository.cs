using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by TransferListAclDbRepository.
    /// </summary>
    public interface ITransferListAclRepository : IEntityRepository<TransferListAcl>, IFindSupportRepository<TransferListAcl>, ICustomerDeletable
    {
    }
}
