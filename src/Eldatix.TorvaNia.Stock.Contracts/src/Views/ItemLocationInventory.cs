/*
 * One location count from an inventory: which item and location, the expected and counted
 * quantities, serials, lot, reason, version and transaction id.
 */
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemLocationInventory
    {
        public String Id { get; set; }
        public String ItemId { get; set; }
        public IEnumerable<String> SerialNumbers { get; set; }
        public String StockLocationId { get; set; }
        public LocationAssignmentRule LocationRule { get; set; }
        /// <summary>
        /// Nullable, so an uncounted location differs from one counted as 0.
        /// </summary>
        public Nullable<Int32> RealQuantity { get; set; }
        public string Reason { get; set; }
        public Int32 ExpectedQuantity { get; set; }
        public Nullable<Int32> Version { get; set; }
        public string TransactionId { get; set; }
        public string LotNumber { get; set; }
    }
}
