/*
 * Tallies the upload of one entity kind: counts of successes, failures and skips, plus the ids
 * that succeeded.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Model.Synchronization
{
    public class UploadEntityResult
    {
        public int SuccessfullCount { get; set; }
        public int FailedCount { get; set; }
        public int SkippedCount { get; set; }
        /// <summary>
        /// Starts empty, not null; nothing ties its length to SuccessfullCount, and ToString leaves
        /// it out.
        /// </summary>
        public List<string> SuccessfulIds { get; set; } = new List<string>();

        public override string ToString()
        {
            return $"Successfull: {SuccessfullCount}, Failed: {FailedCount}, Skipped: {SkippedCount}";
        }
    }
}
