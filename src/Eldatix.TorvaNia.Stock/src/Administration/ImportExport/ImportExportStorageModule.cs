/*
 * Storage module for import and export, placed by device and storage device names.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportStorageModule : StorageModule
    {
        public string DeviceName { get; set; }
        public string StorageDeviceName { get; set; }
    }
}
