/*
 * Spare part relation for import and export, naming both the item and the spare part by external
 * id.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportSparePartRelation : SparePartRelation
        , IIdentifyableType, IRemovableType
    {
        public string ItemExternalId { get; set; }
        public string SparePartExternalId { get; set; }
    }
}
