/*
 * Document for import and export, carrying its bytes, a remote path and an item external id.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportDocument : Document
    {
        public byte[] Data { get; set; }
        public string RemotePath { get; set; }
        public string ItemExternalId { get; set; }
    }
}
