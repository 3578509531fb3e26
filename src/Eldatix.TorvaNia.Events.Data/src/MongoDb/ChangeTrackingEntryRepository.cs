/*
 * Removes every change-tracking entry of one customer from MongoDB as part of the named bulk set.
 * It returns the number of delete calls issued.
 */
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using Eldatix.TorvaNia.Infrastructure.NonSql;
using System.Linq;

namespace Eldatix.TorvaNia.Events.Data.MongoDb
{
    class ChangeTrackingEntryRepository : ICustomerBulkRepository
    {
        private readonly IMongoClient _mongoClient;

        public ChangeTrackingEntryRepository(IMongoClient mongoDbClient)
        {
            _mongoClient = mongoDbClient;
        }

        public int BulkDeleteCustomerData(int customerId)
        {
            int c = 0;
            var ids = _mongoClient.Get<ChangeTrackingEntry>().Where(t => t.CustomerId == customerId).Select(x => x.Id);
            foreach (var id in ids)
            {
                _mongoClient.DeleteOne<ChangeTrackingEntry>(t => t.Id == id && t.CustomerId == customerId);
                // The count is of delete calls issued, because the DeleteOne result is ignored. A
                // customer with 3 entries returns 3, and one with none returns 0.
                c++;
            }
            return c;
        }
    }
}
