using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The cost-allocation values of a pick list.
    /// </summary>
    public interface IPickListCARelationService : IEntityService<PickListCARelation>
    {
    }
}
