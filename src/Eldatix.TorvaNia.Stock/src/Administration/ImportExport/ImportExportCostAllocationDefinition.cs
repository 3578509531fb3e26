/*
 * Cost allocation definition for import and export, adding its level type name and set external
 * id.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportCostAllocationDefinition : CostAllocationDefinition
    {
        public string LevelTypeName { get; set; }
        public string SetExternalId { get; set; }
    }
}
