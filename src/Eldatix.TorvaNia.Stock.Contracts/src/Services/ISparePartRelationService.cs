using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The relations between an item and its spare parts.
    /// </summary>
    public interface ISparePartRelationService : IEntityService<SparePartRelation>, IManyEntitiesService<SparePartRelation>
    {
    }
}
