/*
 * Holds picked-items overview criteria for export. It matches PickedItemsOverviewFilter except
 * that it has no ItemTypes and keeps ItemStatuses and ItemClassifications as strings rather than
 * lookup enums. Copying values between the two types therefore needs a conversion for those
 * arrays.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class PickedItemsOverviewExportFilter
    {
        public String[] Devices { get; set; }
        public String[] Vendors { get; set; }
        public String[] Manufacturers { get; set; }
        public String[] ItemStatuses { get; set; }
        public String[] Categories { get; set; }
        public String[] ItemClassifications { get; set; }
        public OperatorFilterValue ItemCriticalLevel { get; set; }
        public Boolean? IsQuoted { get; set; }
        public Boolean? IsServiced { get; set; }
        public Boolean? IsAssembly { get; set; }
        public Boolean? IsSerialized { get; set; }
        public String[] GtcClassifications { get; set; }
        public Boolean? IsFromExternalSource { get; set; }
    }
}
