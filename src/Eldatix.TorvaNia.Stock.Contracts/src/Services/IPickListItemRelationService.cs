using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The items of a pick list.
    /// </summary>
    public interface IPickListItemRelationService : IEntityService<PickListItemRelation>
    {
    }
}
