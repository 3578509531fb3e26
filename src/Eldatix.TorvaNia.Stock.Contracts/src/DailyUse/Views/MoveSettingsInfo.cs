/*
 * Carries the data for moving one item: the assignment, location and item ids, the location rule,
 * the quantity, the lot number and the serial numbers. SerialNumbers accepts any enumerable
 * sequence.
 */
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class MoveSettingsInfo
    {
        public string Id { get; set; }
        public string AssignmentId { get; set; }
        public string LocationId { get; set; }
        public string ItemId { get; set; }
        public LocationAssignmentRule LocationRule { get; set; }
        public int Quantity { get; set; }
        public string LotNumber { get; set; }
        public IEnumerable<string> SerialNumbers { get; set; }
    }
}
