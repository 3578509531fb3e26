using MongoDB.Bson;

namespace Eldatix.TorvaNia.Infrastructure.NonSql
{
    /// <summary>
    /// Outcome of a replace in the document store.
    /// </summary>
    public class ReplaceResult
    {
        public ReplaceResult(bool isAcknowledged, bool isModifiedCountAvailable, long matchedCount, long modifiedCount, BsonValue upsertedId)
        {
            IsAcknowledged = isAcknowledged;
            IsModifiedCountAvailable = isModifiedCountAvailable;
            MatchedCount = matchedCount;
            ModifiedCount = modifiedCount;
            UpsertedId = upsertedId;
        }

        public bool IsAcknowledged { get; }

        public bool IsModifiedCountAvailable { get; }

        public long MatchedCount { get; }

        public long ModifiedCount { get; }

        public BsonValue UpsertedId { get; }
    }

    /// <summary>
    /// Replaced is false when the item was inserted.
    /// </summary>
    public class InsertOrReplaceResult : ReplaceResult
    {
        public InsertOrReplaceResult(bool replaced, bool isAcknowledged = true, bool isModifiedCountAvailable = false, long matchedCount = 0, long modifiedCount = 0, BsonValue upsertedId = null)
            : base(isAcknowledged, isModifiedCountAvailable, matchedCount, modifiedCount, upsertedId)
        {
            Replaced = replaced;
        }

        public bool Replaced { get; }
    }
}
