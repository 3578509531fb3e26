/*
 * Stock location for import and export, placed by device, storage device and storage module names.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportStockLocation : StockLocation
    {
        public string DeviceName { get; set; }
        public string StorageDeviceName { get; set; }
        public string StorageModuleName { get; set; }
    }
}
