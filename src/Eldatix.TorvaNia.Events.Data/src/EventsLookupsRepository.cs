/*
 * Supplies the event-related lookup lists. Three come from the EventType, EventSeverity and
 * EventCategory enums through the base class FromEnum, and one fixed list names a chosen subset of
 * event categories for diagnostics.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Events.Data
{
    public class EventsLookupsRepository : LookupRepository
    {
        /// <summary>
        /// Builds a new array on each call and wraps it with AsQueryable, so callers can filter it
        /// with LINQ. Entries come back in the order written here.
        /// </summary>
        public override IQueryable<Lookup> Get()
        {
            return new[]
            {
                FromEnum<EventType>(),
                FromEnum<EventSeverity>(),
                FromEnum<EventCategory>(),
                EventCategoryDiagnostics
            }.AsQueryable();
        }

        /// <summary>
        /// Each interpolated value is the enum member's name, for example "Reloaded". A category
        /// added to EventCategory later appears here only if it is listed. The field is static
        /// readonly, so it is built once and shared by every call to Get.
        /// </summary>
        private static readonly Lookup EventCategoryDiagnostics = new Lookup
        {
            Id = "EventCategoryDiagnostics",
            Values = new[]
            {
                $"{EventCategory.Reloaded}", $"{EventCategory.Picked}", $"{EventCategory.Returned}",
                $"{EventCategory.Scrapped}", $"{EventCategory.ReceivedPurchase}",
                $"{EventCategory.PickedForService}", $"{EventCategory.ServiceReturned}",
                $"{EventCategory.VMInventorySet}", $"{EventCategory.VMInventoryAdjusted}",
                $"{EventCategory.VMInventoryOut}", $"{EventCategory.VMInventoryIn}", $"{EventCategory.VMReloaded}",
                $"{EventCategory.VMWithdrawn}", $"{EventCategory.VMPicked}", $"{EventCategory.Analysis}",
                $"{EventCategory.Scheduled}", $"{EventCategory.PickedForTransfer}",
                $"{EventCategory.IncomingTransfer}", $"{EventCategory.Manual}", $"{EventCategory.CostUpdated}",
                $"{EventCategory.Recycled}", $"{EventCategory.GoodsReceived}", $"{EventCategory.AssemblyCreated}",
                $"{EventCategory.MachineScrapped}"
            }
        };
    }
}
