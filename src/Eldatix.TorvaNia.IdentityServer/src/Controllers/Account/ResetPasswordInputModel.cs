/*
 * Binds a password-reset request by short name, user name and email.
 */
namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account;

public sealed class ResetPasswordInputModel
{
  public string ShortName { get; set; }
  public string UserName { get; set; }
  public string Email { get; set; }
}
