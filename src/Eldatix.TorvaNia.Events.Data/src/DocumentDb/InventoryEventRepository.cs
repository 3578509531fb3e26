/*
 * Backs IInventoryEventRepository with the generic customer event repository for InventoryEvent.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class InventoryEventRepository : CustomerDocumentDbEventRepository<InventoryEvent>, IInventoryEventRepository
    {
        /// <summary>
        /// Passes the client factory and a fixed collection name up to the base class.
        /// </summary>
        public InventoryEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
