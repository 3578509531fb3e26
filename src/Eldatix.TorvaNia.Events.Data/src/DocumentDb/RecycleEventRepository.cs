/*
 * RecycleEvent repository that inherits its behaviour unchanged. If the timestamp correction after
 * a slow create fails, it is retried rather than failing the write.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class RecycleEventRepository : CustomerDocumentDbEventRepository<RecycleEvent>, IRecycleEventRepository
    {
        public RecycleEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
