/*
 * Brand row with an integer internal id and a string id.
 */
namespace Eldatix.TorvaNia.IdentityServer.Data.Management
{
    internal sealed class BrandEntity
    {
        public int InternalId { get; set; }

        public string Id { get; set; }
    }
}
