namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    /// <summary>
    /// Export result of one module.
    /// </summary>
    public class ModuleExportResult
    {
    }
}
