using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The relations between an assembly and its items.
    /// </summary>
    public interface IAssemblyItemRelationService : IEntityService<AssemblyItemRelation>, IManyEntitiesService<AssemblyItemRelation>
    {
    }
}
