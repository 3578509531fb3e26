namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class VendingMachineEventRepository : CustomerDocumentDbEventRepository<VendingMachineEvent>, IVendingMachineEventRepository
    {
        public VendingMachineEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, CosmosCollections.TransactionEvents)
        {
        }
    }
}
