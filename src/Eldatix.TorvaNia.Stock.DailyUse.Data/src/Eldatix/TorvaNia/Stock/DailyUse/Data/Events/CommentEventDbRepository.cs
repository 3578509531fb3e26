/*
 * Repository for CommentEvent records that adds no members of its own and passes its DbContext
 * unchanged to the EventDbRepository base.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class CommentEventDbRepository : EventDbRepository<CommentEvent>, ICommentEventRepository
    {
        public CommentEventDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }
    }
}
