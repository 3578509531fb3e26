/*
 * Extends AvailableView with the available quantity, assignment count, lot data, location id and a
 * special handling flag. AvailableQuantity and AssignmentsCount read 0 when unset.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemAvailableQuantity : AvailableView
    {
        public Int32 AvailableQuantity { get; set; }
        public Int32 AssignmentsCount { get; set; }
        public String LotNumber { get; set; }
        public bool HasLotNumbersTracking { get; set; }
        public String LocationId { get; set; }
        public Boolean HasSpecialHandling { get; set; }
    }
}
