/*
 * Specializes CustomerMongoEventRepository for SystemEvent and replaces how the customer id is
 * found, reading it from the current thread's principal.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;
    using Security;

    internal class SystemEventRepository : CustomerMongoEventRepository<SystemEvent>, ISystemEventRepository
    {
        public SystemEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }

        protected override int GetCustomerId()
        {
            var customerId = default(int);

            // If TryGetCustomerId reports no customer id on the principal, 0 is returned instead
            // of failing.
            return System.Threading.Thread.CurrentPrincipal.TryGetCustomerId(out customerId)
                ? customerId
                : default(int);
        }
    }
}
