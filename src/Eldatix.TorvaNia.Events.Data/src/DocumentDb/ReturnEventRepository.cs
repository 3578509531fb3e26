/*
 * ReturnEvent storage with no logic of its own. The constructor only forwards the client factory
 * and the fixed transaction-events collection name.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class ReturnEventRepository : CustomerDocumentDbEventRepository<ReturnEvent>, IReturnEventRepository
    {
        public ReturnEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
