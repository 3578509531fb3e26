/*
 * PickForTransferEvent repository on the shared transaction-events collection. Each create is
 * stamped with the current UTC time before the base class writes it.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class PickForTransferEventRepository : CustomerDocumentDbEventRepository<PickForTransferEvent>, IPickForTransferEventRepository
    {
        public PickForTransferEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
