/*
 * A set of imported entities plus a same-version flag.
 */
namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ImportedEntitiesResult
    {
        public bool IsSameVersion { get; set; }
        public ImportedEntity[] ImportedEntities { get; set; }
    }
}
