/*
 * Holds PickForServiceEvent documents with no overrides, so Add and CreateAsync time the write and
 * patch CreatedOn when it took too long.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class PickForServiceEventRepository : CustomerDocumentDbEventRepository<PickForServiceEvent>, IPickForServiceEventRepository
    {
        public PickForServiceEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
