using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ShiftQuantityRestrictionDbRepository.
    /// </summary>
    public interface IShiftQuantityRestrictionRepository : IEntityRepository<ShiftQuantityRestriction>, IFindSupportRepository<ShiftQuantityRestriction>, ICustomerDeletable
    {
    }
}
