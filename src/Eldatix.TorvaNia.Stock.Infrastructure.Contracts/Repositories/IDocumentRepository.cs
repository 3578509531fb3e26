using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by DocumentDbRepository.
    /// </summary>
    public interface IDocumentRepository : IEntityRepository<Document>, IFindSupportRepository<Document>, ICustomerDeletable
    {
    }
}
