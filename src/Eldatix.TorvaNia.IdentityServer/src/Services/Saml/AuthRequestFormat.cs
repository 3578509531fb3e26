/*
 * SAML authentication request encodings. Base64 is 1, so default 0 is undefined.
 */
namespace Eldatix.TorvaNia.IdentityServer.Services.Saml
{
    public enum AuthRequestFormat
    {
        Base64 = 1
    }
}
