using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace Eldatix.TorvaNia.Infrastructure.MongoDB
{
    /// <summary>
    /// Serializers shared by every Mongo class map; registered once per process (the event and
    /// stock history maps both call it).
    /// </summary>
    public static class MongoSerializationConfig
    {
        private static readonly object Lock = new object();
        private static bool _registered;

        public static void RegisterSerializers()
        {
            lock (Lock)
            {
                if (_registered)
                {
                    return;
                }

                BsonSerializer.RegisterSerializer(new DateTimeOffsetSerializer(BsonType.Document));
                BsonSerializer.RegisterSerializer(new DecimalSerializer(BsonType.Decimal128));
                _registered = true;
            }
        }
    }
}
