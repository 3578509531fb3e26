/*
 * Stores PriceUpdateEvent documents. Update sets LastUpdatedOn to the current UTC time before the
 * base update runs.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class PriceUpdateEventRepository : CustomerDocumentDbEventRepository<PriceUpdateEvent>, IPriceUpdateEventRepository
    {
        public PriceUpdateEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
