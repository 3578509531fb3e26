/*
 * Serves IPlacementEventRepository for PlacementEvent by reusing the customer event base class
 * unchanged.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class PlacementEventRepository : CustomerDocumentDbEventRepository<PlacementEvent>, IPlacementEventRepository
    {
        /// <summary>
        /// Uses the same collection name as the sibling event repositories.
        /// </summary>
        public PlacementEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
