/*
 * Base shape of every stored event: a string Id, an optional customer, type, severity and
 * timestamps, plus the environment that created it.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Events.Contracts
{
    using System;

    public abstract class Event : IEvent, ICustomerType, IIdentifyableType
    {
        public string Id { get; set; }
        public int? CustomerId { get; set; }
        public EventType Type { get; set; }
        public EventSeverity Severity { get; set; }

        /// <summary>
        /// The shown creators set this to the current UTC time.
        /// </summary>
        public DateTimeOffset TimeStamp { get; set; }
        public DateTimeOffset? CreatedOn { get; set; }
        public DateTimeOffset? LastUpdatedOn { get; set; }

        public string CreatedByEnvironment { get; set; }
    }
}
