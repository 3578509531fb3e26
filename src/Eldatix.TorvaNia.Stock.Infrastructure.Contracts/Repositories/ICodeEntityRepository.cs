using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CodeEntityDbRepository.
    /// </summary>
    public interface ICodeEntityRepository : IEntityRepository<CodeEntity>, IFindSupportRepository<CodeEntity>, ICustomerDeletable
    {
    }
}
