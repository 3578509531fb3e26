/*
 * Holds the criteria for the stock optimization overview. ItemFilter and GtcClassification are
 * single strings, unlike the GtcClassifications arrays of the other overview filters. Devices,
 * vendors, manufacturers, stocks and categories are string arrays, and types, statuses and
 * classifications use lookup enums. The nullable booleans allow null alongside true and false.
 */
using System;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class StockOptimizationOverviewFilter
    {
        public String ItemFilter { get; set; }
        public String[] Devices { get; set; }
        public String[] Vendors { get; set; }
        public String[] Manufacturers { get; set; }
        public String[] Stocks { get; set; }
        public ItemType[] ItemTypes { get; set; }
        public ItemStatus[] ItemStatuses { get; set; }
        public String[] Categories { get; set; }
        public ItemClassification[] ItemClassifications { get; set; }
        public String GtcClassification { get; set; }
        public Boolean? IsQuoted { get; set; }
        public Boolean? IsFromExternalSource { get; set; }
        public Boolean? IsAssembly { get; set; }
        public Boolean? IsSerialized { get; set; }
        public Boolean? IsServiced { get; set; }
    }
}
