/*
 * Repository for AssemblyCreatedEvent records that adds no members of its own and hands its
 * DbContext straight to the generic EventDbRepository base.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class AssemblyCreatedEventDbRepository : EventDbRepository<AssemblyCreatedEvent>, IAssemblyCreatedEventRepository
    {
        public AssemblyCreatedEventDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }
    }
}
