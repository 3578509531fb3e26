/*
 * Own category path for import and export: an id, a deletion flag and up to ten levels in
 * CategoryTreeItem through CategoryTreeItem10. Unlike most import and export types here it derives
 * from no domain class, only from the two interfaces.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportItemOwnCategory : IIdentifyableType, IRemovableType
    {
        public string Id { get; set; }
        public bool IsDeleted { get; set; }
        public string CategoryTreeItem { get; set; }
        public string CategoryTreeItem2 { get; set; }
        public string CategoryTreeItem3 { get; set; }
        public string CategoryTreeItem4 { get; set; }
        public string CategoryTreeItem5 { get; set; }
        public string CategoryTreeItem6 { get; set; }
        public string CategoryTreeItem7 { get; set; }
        public string CategoryTreeItem8 { get; set; }
        public string CategoryTreeItem9 { get; set; }
        public string CategoryTreeItem10 { get; set; }
    }
}
