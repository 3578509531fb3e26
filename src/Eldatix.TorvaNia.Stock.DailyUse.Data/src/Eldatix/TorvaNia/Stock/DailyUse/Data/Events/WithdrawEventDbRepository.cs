/*
 * Implements IWithdrawEventRepository with the shared EventDbRepository logic, over the DbEvent
 * rows whose Type is WithdrawEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class WithdrawEventDbRepository : EventDbRepository<WithdrawEvent>, IWithdrawEventRepository
    {
        public WithdrawEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
