using System;
using System.Collections.Generic;

namespace Eldatix.CD.Storage
{
    /// <summary>
    /// One page of a listing and the token for the next page (null on the last page).
    /// </summary>
    public sealed class CDResultSegment<T>
    {
        public CDResultSegment(IEnumerable<T> results, CDStorageContinuationToken continuationToken)
        {
            if (results == null) throw new ArgumentNullException(nameof(results));

            Results = results;
            ContinuationToken = continuationToken;
        }

        public IEnumerable<T> Results { get; }

        public CDStorageContinuationToken ContinuationToken { get; }
    }
}
