/*
 * Persists AssemblyCreatedEvent documents. Creates go through the base class, which sets
 * CreatedOn, LastUpdatedOn and a default CreatedByEnvironment before writing.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class AssemblyCreatedEventRepository : CustomerDocumentDbEventRepository<AssemblyCreatedEvent>, IAssemblyCreatedEventRepository
    {
        public AssemblyCreatedEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
