/*
 * Counts of items created and ignored by a create-or-ignore operation.
 */
namespace Eldatix.TorvaNia.Events.Contracts.Services
{
    public sealed class CreateOrIgnoreResult
    {
        public int Created { get; set; }
        public int Ignored { get; set; }
    }
}
