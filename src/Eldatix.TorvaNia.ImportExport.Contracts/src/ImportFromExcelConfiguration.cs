/*
 * Import request: the Excel workbook and an optional documents file, each given as a name and
 * bytes, plus the modules and entity metadata to import.
 */
namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ImportFromExcelConfiguration
    {
        public string ExcelFileName { get; set; }
        public byte[] ExcelBytes { get; set; }

        public string DocumentsFileName { get; set; }
        public byte[] DocumentsBytes { get; set; }

        public string[] Modules { get; set; }

        public EntityMetadata[] EntityMetadata { get; set; }
    }
}
