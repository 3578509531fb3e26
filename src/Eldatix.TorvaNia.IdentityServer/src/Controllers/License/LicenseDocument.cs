/*
 * A plain holder for a license document: its Id and its Content text.
 */
namespace Eldatix.TorvaNia.IdentityServer.Controllers.License;

public sealed class LicenseDocument
{
    public string Id { get; set; }

    public string Content { get; set; }
}
