/*
 * Serialized item instance for import and export, placed by item external id and by device,
 * storage device, storage module and stock location names, with custom field values.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportSerializedItemInstance : SerializedItemInstance
    {
        public string ItemExternalId { get; set; }
        public string DeviceName { get; set; }
        public string StorageDeviceName { get; set; }
        public string StorageModuleName { get; set; }
        public string StockLocationName { get; set; }

        public Dictionary<string, object> CustomFields { get; set; }
    }
}
