namespace Eldatix.TorvaNia.Infrastructure.MongoDB
{
    /// <summary>
    /// Outcome of a delete in the document store.
    /// </summary>
    public class DeleteResult
    {
        public DeleteResult(bool isAcknowledged, long deletedCount)
        {
            IsAcknowledged = isAcknowledged;
            DeletedCount = deletedCount;
        }

        public bool IsAcknowledged { get; }

        public long DeletedCount { get; }
    }
}
