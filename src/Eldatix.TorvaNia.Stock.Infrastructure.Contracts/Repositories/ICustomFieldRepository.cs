using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CustomFieldDbRepository.
    /// </summary>
    public interface ICustomFieldRepository : IEntityRepository<CustomField>, IFindSupportRepository<CustomField>, ICustomerDeletable
    {
    }
}
