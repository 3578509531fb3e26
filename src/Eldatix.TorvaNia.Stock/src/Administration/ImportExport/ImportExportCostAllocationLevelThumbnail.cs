/*
 * Thumbnail of a cost allocation level, carrying its level type name and set external id.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportCostAllocationLevelThumbnail : EntityThumbnail
    {
        public string LevelTypeName { get; set; }
        public string SetExternalId { get; set; }
    }
}
