/*
 * Pick list item relation for import and export, naming the item by external id.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportPickListItemRelation : PickListItemRelation
        , IIdentifyableType, IRemovableType
    {
        public string ItemExternalId { get; set; }
    }
}
