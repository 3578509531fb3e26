/*
 * Repository for CancelOrderQuantityEvent that adds no behaviour of its own. Update refreshes
 * LastUpdatedOn, and a slow create gets its timestamps patched by the base class.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class CancelOrderQuantityEventRepository : CustomerDocumentDbEventRepository<CancelOrderQuantityEvent>, ICancelOrderQuantityEventRepository
    {
        public CancelOrderQuantityEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
