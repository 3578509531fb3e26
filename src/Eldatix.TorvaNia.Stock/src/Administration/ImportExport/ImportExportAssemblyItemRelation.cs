/*
 * Assembly item relation for import and export, adding the external ids of the assembly and its
 * item.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportAssemblyItemRelation : AssemblyItemRelation
    {
        public string AssemblyExternalId { get; set; }
        public string AssemblyItemExternalId { get; set; }
    }
}
