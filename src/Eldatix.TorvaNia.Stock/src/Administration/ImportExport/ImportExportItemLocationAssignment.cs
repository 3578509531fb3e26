/*
 * Item location assignment for import and export, naming the location by its device, storage
 * device, storage module and stock location names, with the item external id and the assignment
 * rule as text.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportItemLocationAssignment : ItemLocationAssignment,
        IIdentifyableType, IRemovableType
    {
        public string ItemExternalId { get; set; }
        public string DeviceName { get; set; }
        public string StorageDeviceName { get; set; }
        public string StorageModuleName { get; set; }
        public string StockLocationName { get; set; }
        public string AssignmentRule { get; set; }
    }
}
