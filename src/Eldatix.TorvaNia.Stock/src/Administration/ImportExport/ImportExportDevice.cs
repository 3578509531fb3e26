/*
 * Device for import and export with its stock name and cost allocation set external id, plus a
 * fixed StockDefaultSet name.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportDevice : Device
    {
        public const string StockDefaultSet = "Stock default";

        public string StockName { get; set; }
        public string CostAllocationSetExternalId { get; set; }
    }
}
