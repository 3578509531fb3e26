/*
 * Holds stock optimization overview criteria for export. Compared with
 * StockOptimizationOverviewFilter, it lacks Stocks, ItemTypes and the assembly, serialized and
 * serviced flags, and it keeps statuses and classifications as strings.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class StockOptimizationOverviewExportFilter
    {
        public String ItemFilter { get; set; }
        public String[] Devices { get; set; }
        public String[] Vendors { get; set; }
        public String[] Manufacturers { get; set; }
        public String[] ItemStatuses { get; set; }
        public String[] Categories { get; set; }
        public String[] ItemClassifications { get; set; }
        public String GtcClassification { get; set; }
        public Boolean? IsQuoted { get; set; }
        public Boolean? IsFromExternalSource { get; set; }
    }
}
