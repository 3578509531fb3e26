using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by SparePartRelationDbRepository.
    /// </summary>
    public interface ISparePartRelationRepository : IEntityRepository<SparePartRelation>, IFindSupportRepository<SparePartRelation>, ICustomerDeletable
    {
    }
}
