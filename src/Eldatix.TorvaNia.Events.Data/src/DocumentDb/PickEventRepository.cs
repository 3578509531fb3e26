/*
 * Stores PickEvent documents. When an event arrives without a CreatedByEnvironment, the base class
 * fills it from the environment prefix setting.
 */
namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class PickEventRepository : CustomerDocumentDbEventRepository<PickEvent>, IPickEventRepository
    {
        public PickEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, "transaction-events")
        {
        }
    }
}
