/*
 * Saves CommentEvent documents in the transaction-events collection, which it shares with the
 * other event repositories here. Its timestamps come from the base class.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class CommentEventRepository : CustomerDocumentDbEventRepository<CommentEvent>, ICommentEventRepository
    {
        public CommentEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
