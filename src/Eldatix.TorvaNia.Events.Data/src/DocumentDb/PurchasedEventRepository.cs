/*
 * Persists PurchasedEvent documents in transaction-events. If a create is slower than the
 * configured safety buffer minus one second, with a floor of one second, its timestamps are
 * patched.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.Administration;
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class PurchasedEventRepository : CustomerDocumentDbEventRepository<PurchasedEvent>, IPurchasedEventRepository
    {
        public PurchasedEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
