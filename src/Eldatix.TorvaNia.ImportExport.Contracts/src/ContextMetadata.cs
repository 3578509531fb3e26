/*
 * Wraps the entity metadata array that GetMetadata builds, one entry per registered configuration.
 */
namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ContextMetadata
    {
        public EntityMetadata[] Entities { get; set; }
    }
}
