/*
 * Pick list relation for import and export, adding a cost allocation step and set external id.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportPickListCARelation : PickListCARelation
    {
        public string CostAllocationStep { get; set; }
        public string CostAllocationSetExternalId { get; set; }
    }
}
