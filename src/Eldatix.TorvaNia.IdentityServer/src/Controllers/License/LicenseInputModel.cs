/*
 * Carries a submitted license form: the accepted document identifiers plus two URL strings.
 */
namespace Eldatix.TorvaNia.IdentityServer.Controllers.License;

public sealed class LicenseInputModel
{
    public string[] AcceptedDocuments { get; set; }

    public string ReturnUrl { get; set; }

    public string Url { get; set; }
}
