/*
 * Gives CommentEvent documents the shared event repository behaviour, which stamps creation and
 * update times, and exposes it as ICommentEventRepository.
 */
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure.MongoDB;

namespace Eldatix.TorvaNia.Events.Data.MongoDb
{
    class CommentEventRepository : CustomerMongoEventRepository<CommentEvent>, ICommentEventRepository
    {
        public CommentEventRepository(IMongoClient mongoDbClient) : base(mongoDbClient)
        {
        }
    }
}
