/*
 * Records when a synchronization last happened, with an optional deleted flag, application version
 * and latest-version synchronization time.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse
{
    public class LastSynchronizedInfo
    {
        public DateTimeOffset LastSynchronizedOn { get; set; }

        public bool? IsDeleted { get; set; }
        public string ApplicationVersion { get; set; }
        public DateTimeOffset? LatestVersionLastSynchronizedOn { get; set; }
    }
}
