/*
 * Cost allocation restriction tied to an item by ItemId, alongside the inherited id, set, deletion
 * flag and hierarchy path.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportCostAllocationItemRestriction
        : ImportExportCostAllocationHierarchy, IIdentifyableType, IRemovableType
    {
        public string ItemId { get; set; }
    }
}
