/*
 * Outcome of an export: the produced Excel and documents file names and the per-module results.
 */
namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ExportResult
    {
        public string ExcelFileName { get; set; }
        public string DocumentsFileName { get; set; }
        public ModuleExportResult[] Results { get; set; }
    }
}
