/*
 * Stock for import and export, adding its central stock name, cost allocation set external id and
 * custom field values.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportStock : Stock
    {
        public string CentralStockName { get; set; }
        public string CostAllocationSetExternalId { get; set; }

        public Dictionary<string, object> CustomFields { get; set; }
    }
}
