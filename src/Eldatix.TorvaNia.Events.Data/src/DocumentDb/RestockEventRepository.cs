/*
 * Keeps RestockEvent documents. After a slow create, the base class patches timestamps up to five
 * times and then logs that the lag persisted.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class RestockEventRepository : CustomerDocumentDbEventRepository<RestockEvent>, IRestockEventRepository
    {
        public RestockEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
