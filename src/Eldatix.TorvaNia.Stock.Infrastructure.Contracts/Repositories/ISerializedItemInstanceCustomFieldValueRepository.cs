using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by SerializedItemInstanceCustomFieldValueDbRepository.
    /// </summary>
    public interface ISerializedItemInstanceCustomFieldValueRepository : IEntityRepository<SerializedItemInstanceCustomFieldValue>, IFindSupportRepository<SerializedItemInstanceCustomFieldValue>, ICustomerDeletable
    {
    }
}
