using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by SerializedItemInstanceDbRepository.
    /// </summary>
    public interface ISerializedItemInstanceRepository : IEntityRepository<SerializedItemInstance>, IFindSupportRepository<SerializedItemInstance>, ICustomerDeletable
    {
    }
}
