using System;
using System.Linq;
using System.Threading;
using Autofac;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Events.Data;
using Eldatix.TorvaNia.Events.Data.MongoDb;
using Eldatix.TorvaNia.Events.Services;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Xunit;

namespace TorvaNia.Services.Tests
{
    public class EventsTests
    {
        [Fact]
        public void Pick_events_are_stored_per_customer_and_repeated_ids_are_ignored()
        {
            // One store for the whole test: the factory hands out one client per collection name,
            // so every resolved repository sees the same documents.
            var store = new InMemoryDocumentDbClientFactory();
            var builder = new ContainerBuilder();
            builder.RegisterModule(new EventsDocumentDbRepositoriesModule { IsPerRequest = false });
            builder.RegisterModule(new DailyEventsServicesModule { IsPerRequest = false });
            builder.RegisterInstance(store).As<IDocumentDbClientFactory>();

            using (var container = builder.Build())
            {
                // The event is inserted without a CustomerId; the stored copy carries 7, the
                // customer of this Principal.
                using (new Principal(7))
                {
                    var events = container.Resolve<IPickEventService>();
                    events.Insert(new PickEvent { Id = "p1", TimeStamp = DateTimeOffset.UtcNow });

                    var stored = events.Get("p1");
                    Assert.Equal(7, stored.CustomerId);
                    Assert.NotNull(stored.CreatedOn);
                    // A first insert gives both time stamps the same value.
                    Assert.Equal(stored.CreatedOn, stored.LastUpdatedOn);

                    // p1 already exists, so it is ignored and only p2 is created.
                    var result = events.CreateOrIgnoreAsync(new[] { new PickEvent { Id = "p1" }, new PickEvent { Id = "p2" } }, CancellationToken.None).Result;
                    Assert.Equal(1, result.Created);
                    Assert.Equal(1, result.Ignored);
                    Assert.Equal(new[] { "p1", "p2" }, events.Get().Select(x => x.Id).OrderBy(x => x).ToArray());
                    // The pick events land in the collection named "transaction-events".
                    Assert.Single(store.Collections.Keys, "transaction-events");
                }

                // Customer 8 sees none of customer 7's events, not even by id.
                using (new Principal(8))
                {
                    Assert.Empty(container.Resolve<IPickEventService>().Get());
                    Assert.Null(container.Resolve<IPickEventService>().Get("p1"));
                }
            }
        }

        [Fact]
        public void Mongo_event_maps_ignore_unknown_fields_of_derived_events()
        {
            // Must run before PickEvent is first serialized.
            MongoStorageMapsEvents.RegisterMaps();

            var document = new PickEvent { Id = ObjectId.GenerateNewId().ToString(), CustomerId = 3, TimeStamp = new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero) }.ToBsonDocument();
            // A field PickEvent has no member for; reading must skip it.
            document.Add("RemovedLongAgo", "x");

            var read = BsonSerializer.Deserialize<PickEvent>(document);
            Assert.Equal(3, read.CustomerId);
            Assert.Equal(new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero), read.TimeStamp);
        }
    }
}
