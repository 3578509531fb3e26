/*
 * Base for the event repositories: it stamps audit fields on each event before handing it to
 * CustomerMongoRepository for storage.
 */
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using System;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Events.Data.MongoDb
{
    class CustomerMongoEventRepository<TEvent> : CustomerMongoRepository<TEvent> where TEvent : Event, new()
    {
        public CustomerMongoEventRepository(IMongoClient mongoDbClient) : base(mongoDbClient)
        {
        }

        public override void Add(TEvent item)
        {
            // Both fields get the same UtcNow instant, which overwrites any value the caller set.
            item.CreatedOn = item.LastUpdatedOn = DateTimeOffset.UtcNow;

            // Only a null value is replaced by Settings.EnvironmentVariablesPrefix, so a
            // caller-supplied value, even an empty string, is kept.
            if(item.CreatedByEnvironment == null)
            item.CreatedByEnvironment = Settings.EnvironmentVariablesPrefix;

            base.Add(item);
        }

        public override bool Update(TEvent item, string id)
        {
            // Update touches only LastUpdatedOn, and CreatedOn is stored as it arrives in item.
            item.LastUpdatedOn = DateTimeOffset.UtcNow;
            return base.Update(item, id);
        }
    }
}
