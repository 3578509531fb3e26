/*
 * Item device assignment for import and export, with the item external id and device name.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportItemDeviceAssignment : ItemDeviceAssignment
    {
        public string ItemExternalId { get; set; }
        public string DeviceName { get; set; }
    }
}
