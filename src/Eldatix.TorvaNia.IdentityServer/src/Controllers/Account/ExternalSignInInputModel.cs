/*
 * Binds the return URL posted to start an external sign-in.
 */
namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account;

public sealed class ExternalSignInInputModel
{
  public string ReturnUrl { get; set; }
}
