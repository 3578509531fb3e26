/*
 * Cost allocation restriction tied to a user group by GroupId, alongside the inherited id, set,
 * deletion flag and hierarchy path.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportCostAllocationGroupRestriction
        : ImportExportCostAllocationHierarchy, IIdentifyableType, IRemovableType
    {
        public string GroupId { get; set; }
    }
}
