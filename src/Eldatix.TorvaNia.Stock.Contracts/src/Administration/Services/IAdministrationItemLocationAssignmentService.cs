using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    /// <summary>
    /// The assignments of items to stock locations, written in batches.
    /// </summary>
    public interface IAdministrationItemLocationAssignmentService : IItemLocationAssignmentService, IManyEntitiesService<ItemLocationAssignment>
    {
    }
}
