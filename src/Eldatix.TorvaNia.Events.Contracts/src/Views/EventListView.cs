/*
 * Compact list row for an event: id, type, severity, timestamp, optional category, vending event
 * type and user name.
 */
using System;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;

namespace Eldatix.TorvaNia.Events.Contracts.Views
{
    public class EventListView
    {
        public string Id { get; set; }
        public EventType Type { get; set; }
        public EventSeverity Severity { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
        /// <summary>
        /// Nullable, so rows without a category leave it empty.
        /// </summary>
        public EventCategory? Category { get; set; }
        public VendingMachineEventType VendingEventType { get; set; }
        public string UserName { get; set; }
    }
}
