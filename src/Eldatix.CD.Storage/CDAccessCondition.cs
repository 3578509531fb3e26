using System;

namespace Eldatix.CD.Storage
{
    /// <summary>
    /// Conditions for a blob operation, as in the HTTP If-Match, If-None-Match, If-Modified-Since and
    /// If-Unmodified-Since headers. A null or empty value sets no condition.
    /// </summary>
    public sealed class CDAccessCondition
    {
        public string IfMatchETag { get; set; }

        public string IfNoneMatchETag { get; set; }

        public DateTimeOffset? IfModifiedSinceTime { get; set; }

        public DateTimeOffset? IfNotModifiedSinceTime { get; set; }

        /// <summary>
        /// Returns a condition with nothing set.
        /// </summary>
        public static CDAccessCondition GenerateEmptyCondition()
        {
            return new CDAccessCondition();
        }
    }
}
