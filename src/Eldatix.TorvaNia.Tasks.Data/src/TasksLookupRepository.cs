/*
 * Supplies lookup data for tasks: Get returns one Lookup built from the RunnableTasks enum as an
 * in-memory queryable that is rebuilt on each call.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using System.Linq;

namespace Eldatix.TorvaNia.Tasks.Data
{
    public class TasksLookupRepository : LookupRepository
    {
        public override IQueryable<Lookup> Get()
        {
            return new Lookup[] { FromEnum<RunnableTasks>() }.AsQueryable();
        }
    }
}
