/*
 * Holds the criteria for the picked-items overview. Devices, vendors, manufacturers, categories
 * and GTC classifications are string arrays, while item types, statuses and classifications are
 * lookup enum arrays, and the critical level is an OperatorFilterValue. The nullable booleans can
 * be null as well as true or false. Unlike ItemOverviewFilter, it has no Stocks or
 * HasLotNumbersTracking.
 */
using System;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class PickedItemsOverviewFilter
    {
        public String[] Devices { get; set; }
        public String[] Vendors { get; set; }
        public String[] Manufacturers { get; set; }
        public ItemType[] ItemTypes { get; set; }
        public ItemStatus[] ItemStatuses { get; set; }
        public String[] Categories { get; set; }
        public ItemClassification[] ItemClassifications { get; set; }
        public OperatorFilterValue ItemCriticalLevel { get; set; }
        public Boolean? IsQuoted { get; set; }
        public Boolean? IsServiced { get; set; }
        public Boolean? IsAssembly { get; set; }
        public Boolean? IsSerialized { get; set; }
        public String[] GtcClassifications { get; set; }
        public Boolean? IsFromExternalSource { get; set; }
    }
}
