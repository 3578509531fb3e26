/*
 * Sealed filter for an item overview export. String arrays select stocks, devices, vendors,
 * categories and similar values, an operator filter value covers the critical level, and nullable
 * flags narrow by yes or no.
 */
using System;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class ItemOverviewExportFilter
    {
        public String[] Stocks { get; set; }

        public String[] Devices { get; set; }

		public String[] Vendors { get; set; }

		public String[] Manufacturers { get; set; }

		public String[] ItemTypes { get; set; }

		public String[] ItemStatuses { get; set; }

		public String[] Categories { get; set; }

		public String[] ItemClassifications { get; set; }

		public OperatorFilterValue ItemCriticalLevel { get; set; }

		/// <summary>
		/// Each nullable flag has three states: null, true or false.
		/// </summary>
		public bool? IsQuoted { get; set; }

		public bool? IsAssembly { get; set; }

		public bool? IsSerialized { get; set; }

		public bool? IsServiced { get; set; }

		public String[] GtcClassifications { get; set; }

        public bool? IsFromExternalSource { get; set; }
        
        public bool? HasLotNumbersTracking { get; set; }

    }
}
