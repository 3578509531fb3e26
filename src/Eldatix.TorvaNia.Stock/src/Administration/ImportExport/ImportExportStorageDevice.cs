/*
 * Storage device for import and export, placed by its device name.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportStorageDevice : StorageDevice
    {
        public string DeviceName { get; set; }
    }
}
