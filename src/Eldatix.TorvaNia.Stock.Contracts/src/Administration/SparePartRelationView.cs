/*
 * Extends ItemRelationsView with the linked ItemId and SparePartId, an integer Quantity and
 * Positions held as one string.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public class SparePartRelationView : ItemRelationsView
    {
        public String ItemId { get; set; }
        public String SparePartId { get; set; }
        public Int32 Quantity { get; set; }
        public String Positions { get; set; }
    }
}
