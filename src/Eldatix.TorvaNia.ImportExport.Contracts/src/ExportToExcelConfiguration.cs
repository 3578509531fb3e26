/*
 * Export request: target blob name and the entities to export.
 */
namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ExportToExcelConfiguration
    {
        public string BlobName { get; set; }

        public EntityMetadata[] EntitiesToExport { get; set; }
    }
}
