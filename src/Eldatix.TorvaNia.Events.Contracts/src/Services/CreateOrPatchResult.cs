/*
 * Counts returned from a create-or-patch call: created, patched and insert-or-update items.
 */
namespace Eldatix.TorvaNia.Events.Contracts.Services
{
    public sealed class CreateOrPatchResult
    {
        public int Created { get; set; }
        public int Patched { get; set; }
        public int InsertOrUpdate { get; set; }
    }
}
