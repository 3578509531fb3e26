/*
 * Holds serialized-item overview criteria for export. Compared with SerializedItemOverviewFilter,
 * it drops ItemTypes and makes ItemStatuses, InstanceStatuses and ItemClassifications string
 * arrays, so those need converting when values are copied across. LoanTimeEnds stays a nullable
 * DateTimeOffset.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class SerializedItemOverviewExportFilter
    {
        public String[] Stocks { get; set; }
        public String[] Devices { get; set; }
        public String[] Vendors { get; set; }
        public String[] Manufacturers { get; set; }
        public String[] ItemStatuses { get; set; }
        public String[] InstanceStatuses { get; set; }
        public String[] Categories { get; set; }
        public String[] ItemClassifications { get; set; }
        public Boolean? IsQuoted { get; set; }
        public Boolean? IsServiced { get; set; }
        public Boolean? IsAssembly { get; set; }
        public String[] GtcClassifications { get; set; }
        public DateTimeOffset? LoanTimeEnds { get; set; }
        public Boolean? IsFromExternalSource { get; set; }
    }
}
