namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;
    using Eldatix.TorvaNia.Security;

    /// <summary>
    /// System events may be written without a customer (customer 0), as in the Mongo store.
    /// </summary>
    internal class SystemEventRepository : CustomerDocumentDbEventRepository<SystemEvent>, ISystemEventRepository
    {
        public SystemEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, CosmosCollections.SystemEvents)
        {
        }

        protected override int GetCustomerId()
        {
            return System.Threading.Thread.CurrentPrincipal.TryGetCustomerId(out var customerId)
                ? customerId
                : default(int);
        }
    }
}
