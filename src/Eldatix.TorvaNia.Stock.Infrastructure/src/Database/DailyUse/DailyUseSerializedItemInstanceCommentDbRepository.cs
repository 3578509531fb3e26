/*
 * Repository for serialized item instance comments with no behavior of its own: storage, querying
 * and delete handling all come from DailyUseDeletableEntityDbRepository.
 */
using System.Linq.Expressions;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    /// <summary>
    /// Sealed, so no further type can override the inherited hooks for this entity.
    /// </summary>
    public sealed class DailyUseSerializedItemInstanceCommentDbRepository :
        DailyUseDeletableEntityDbRepository<DailyUseSerializedItemInstanceComment>,
        IDailyUseSerializedItemInstanceCommentRepository
    {
        public DailyUseSerializedItemInstanceCommentDbRepository(System.Data.Entity.DbContext dbContext)
            : base(dbContext) { }
    }
}
