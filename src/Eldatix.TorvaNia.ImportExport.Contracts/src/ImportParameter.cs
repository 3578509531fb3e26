/*
 * Stored import settings: display and blob names of the workbook and documents, metadata text and
 * an optional version.
 */
namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ImportParameter
    {
        public string DisplayFilename { get; set; }
        public string BlobName { get; set; }
        public string DocumentBlobName { get; set; }
        public string Metadata { get; set; }
        public int? Version { get; set; }
    }
}
