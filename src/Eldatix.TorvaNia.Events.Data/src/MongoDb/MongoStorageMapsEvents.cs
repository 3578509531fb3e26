/*
 * Sets up BSON mapping for the Event base class once, with the shared serializers registered
 * first. Unknown stored fields are ignored for Event and every derived class.
 */
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.IdGenerators;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Infrastructure.MongoDB;

namespace Eldatix.TorvaNia.Events.Data.MongoDb
{
    public static class MongoStorageMapsEvents
    {
        public static void RegisterMaps()
        {
            MongoSerializationConfig.RegisterSerializers();
            BsonClassMap.RegisterClassMap<Event>(cm =>
            {
                cm.AutoMap();
                cm.SetIgnoreExtraElements(true);
                cm.SetIgnoreExtraElementsIsInherited(true);
                // StringObjectIdGenerator gives an event with an empty string Id a new ObjectId
                // string on insert.
                cm.MapIdMember(c => c.Id).SetIdGenerator(StringObjectIdGenerator.Instance);
            });
        }
    }
}
