/*
 * Implements IVendingMachineEventRepository with the shared EventDbRepository logic, over the
 * DbEvent rows whose Type is VendingMachineEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class VendingMachineEventDbRepository : EventDbRepository<VendingMachineEvent>, IVendingMachineEventRepository
    {
        public VendingMachineEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
