/*
 * An item's physical quantity at one location, with the location given both by its name path and
 * by LocationId, plus item ids, the rule as text and a lot number.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportItemLocationQuantity : Entity
    {
        public string ItemExternalId { get; set; }
        public string DeviceName { get; set; }
        public string StorageDeviceName { get; set; }
        public string StorageModuleName { get; set; }
        public string StockLocationName { get; set; }
        public int PhysicalQuantity { get; set; }
        public string ItemId { get; set; }
        public string LocationId { get; set; }
        public string AssignmentRule { get; set; }
        public string LotNumber { get; set; }

        /// <summary>
        /// Shows location id, item id and rule, e.g.
        /// "ItemLocationQuantity(LocationId=L1,ItemId=I1,Rule=R)"; null values print as empty text.
        /// </summary>
        public override string ToString()
            => $"ItemLocationQuantity(LocationId={LocationId},ItemId={ItemId},Rule={AssignmentRule})";
    }
}
