/*
 * Data contract returned by an import preview: blob names of the workbook and documents, the
 * per-module results, and the preview's id.
 */
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    [DataContract]
    public class ImportPreviewResult
    {
        [DataMember]
        public string BlobName { get; set; }
        [DataMember]
        public string DocumentBlobName { get; set; }
        [DataMember]
        public ImportResult Results { get; set; }
        [DataMember]
        public string PreviewId { get; set; }
    }
}
