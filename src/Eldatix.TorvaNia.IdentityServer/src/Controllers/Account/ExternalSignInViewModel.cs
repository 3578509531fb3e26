/*
 * Holds a policy id for the external sign-in flow.
 */
namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account;

public sealed class ExternalSignInViewModel
{
  public string PolicyId { get; set; }
}
