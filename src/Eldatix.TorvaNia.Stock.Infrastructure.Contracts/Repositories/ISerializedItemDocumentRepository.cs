using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by SerializedItemDocumentDbRepository.
    /// </summary>
    public interface ISerializedItemDocumentRepository : IEntityRepository<SerializedItemDocument>, IFindSupportRepository<SerializedItemDocument>, ICustomerDeletable
    {
    }
}
