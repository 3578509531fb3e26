/*
 * Shared shape of the cost allocation restrictions for import and export: an id, a deletion flag
 * and a set external id, plus a path of up to eight levels in CAHierarchy through CAHierarchy8.
 * The group, item and user restrictions each add one key to it.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public class ImportExportCostAllocationHierarchy : IIdentifyableType, IRemovableType
    {
        public string Id { get; set; }
        public string SetExternalId { get; set; }
        public bool IsDeleted { get; set; }
        public string CAHierarchy { get; set; }
        public string CAHierarchy2 { get; set; }
        public string CAHierarchy3 { get; set; }
        public string CAHierarchy4 { get; set; }
        public string CAHierarchy5 { get; set; }
        public string CAHierarchy6 { get; set; }
        public string CAHierarchy7 { get; set; }
        public string CAHierarchy8 { get; set; }
    }
}
