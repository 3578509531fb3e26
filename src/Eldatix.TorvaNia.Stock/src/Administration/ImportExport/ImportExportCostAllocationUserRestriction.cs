/*
 * Cost allocation restriction tied to a user by UserId, alongside the inherited id, set, deletion
 * flag and hierarchy path.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportCostAllocationUserRestriction
        : ImportExportCostAllocationHierarchy, IIdentifyableType, IRemovableType
    {
        public string UserId { get; set; }
    }
}
