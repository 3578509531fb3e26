/*
 * Holds the criteria for the item overview as settable arrays, a comparison value and nullable
 * flags, with no behaviour of its own. Stocks, devices, vendors, manufacturers, categories and GTC
 * classifications are string arrays, while item types, statuses and classifications use their
 * lookup enums. Compared with PickedItemsOverviewFilter, it adds Stocks and HasLotNumbersTracking.
 */
using System;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class ItemOverviewFilter
    {
        public String[] Stocks { get; set; }
        public String[] Devices { get; set; }
        public String[] Vendors { get; set; }
        public String[] Manufacturers { get; set; }
        public ItemType[] ItemTypes { get; set; }
        public ItemStatus[] ItemStatuses { get; set; }
        public String[] Categories { get; set; }
        public ItemClassification[] ItemClassifications { get; set; }
        public OperatorFilterValue ItemCriticalLevel { get; set; }
        public Boolean? IsQuoted { get; set; }
        public Boolean? IsAssembly { get; set; }
        public Boolean? IsSerialized { get; set; }
        public Boolean? IsServiced { get; set; }
        public String[] GtcClassifications { get; set; }
        public Boolean? IsFromExternalSource { get; set; }
        public Boolean? HasLotNumbersTracking { get; set; }
    }
}
