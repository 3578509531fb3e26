/*
 * Holds the criteria for the serialized-item overview. Besides the item-level arrays, it carries
 * SerializedInstanceStatus values and a nullable LoanTimeEnds timestamp. It has no critical-level
 * or lot-tracking criterion, and its nullable booleans can be true, false or null.
 */
using System;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class SerializedItemOverviewFilter
    {
        public String[] Stocks { get; set; }
        public String[] Devices { get; set; }
        public String[] Vendors { get; set; }
        public String[] Manufacturers { get; set; }
        public ItemType[] ItemTypes { get; set; }
        public ItemStatus[] ItemStatuses { get; set; }
        public SerializedInstanceStatus[] InstanceStatuses { get; set; }
        public String[] Categories { get; set; }
        public ItemClassification[] ItemClassifications { get; set; }
        public Boolean? IsQuoted { get; set; }
        public Boolean? IsServiced { get; set; }
        public Boolean? IsAssembly { get; set; }
        public String[] GtcClassifications { get; set; }
        public DateTimeOffset? LoanTimeEnds { get; set; }
        public Boolean? IsFromExternalSource { get; set; }
    }
}
