/*
 * Keyless row of the __MigrationHistory table, which both identity contexts map.
 */
namespace Eldatix.TorvaNia.IdentityServer.Data
{
    internal sealed class MigrationHistory
    {
        public string MigrationId { get; set; }
        public string ContextKey { get; set; }
    }
}
