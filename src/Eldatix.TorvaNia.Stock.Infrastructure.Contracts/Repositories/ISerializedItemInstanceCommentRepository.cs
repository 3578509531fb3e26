using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by SerializedItemInstanceCommentDbRepository.
    /// </summary>
    public interface ISerializedItemInstanceCommentRepository : IEntityRepository<SerializedItemInstanceComment>, IFindSupportRepository<SerializedItemInstanceComment>, ICustomerDeletable
    {
    }
}
