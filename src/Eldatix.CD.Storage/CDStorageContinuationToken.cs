namespace Eldatix.CD.Storage
{
    /// <summary>
    /// Marks where the next page of a listing starts. A null token means the first page when passed
    /// in, and the last page when returned.
    /// </summary>
    public sealed class CDStorageContinuationToken
    {
        public CDStorageContinuationToken(string nextMarker)
        {
            NextMarker = nextMarker;
        }

        public string NextMarker { get; set; }
    }
}
