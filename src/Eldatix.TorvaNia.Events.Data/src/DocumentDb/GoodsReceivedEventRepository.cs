/*
 * Stores GoodsReceivedEvent documents entirely through the base class, so a create that exceeds
 * the allowed write lag is followed by a timestamp patch.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class GoodsReceivedEventRepository : CustomerDocumentDbEventRepository<GoodsReceivedEvent>, IGoodsReceivedEventRepository
    {
        public GoodsReceivedEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
