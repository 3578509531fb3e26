/*
 * Exposes code entities through the generic change-tracking repository with no added behaviour.
 * All querying and saving comes from the base class over the given DbContext.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class CodeEntityDbRepository : ChangeTrackingEntityDbRepository<CodeEntity>, ICodeEntityRepository
    {
        public CodeEntityDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
