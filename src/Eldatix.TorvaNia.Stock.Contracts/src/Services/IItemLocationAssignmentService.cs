using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The assignments of items to stock locations.
    /// </summary>
    public interface IItemLocationAssignmentService : IEntityService<ItemLocationAssignment>
    {
    }
}
