/*
 * Thumbnail of a cost allocation definition for import and export, carrying its level type name,
 * definition value and set external id.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportCostAllocationDefinitionThumbnail : EntityThumbnail
    {
        public string LevelTypeName { get; set; }
        public string DefinitionValue { get; set; }
        public string SetExternalId { get; set; }
    }
}
