/*
 * Binds the username, password and return URL of a login post; LoginViewModel derives from it, and
 * Password keeps empty input as an empty string.
 */
namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account;

public class LoginInputModel
{
  public string Username { get; set; }

  [System.Diagnostics.CodeAnalysis.SuppressMessage("Security", "CA5363:Do Not Disable Request Validation")]
  [System.ComponentModel.DataAnnotations.DisplayFormat(ConvertEmptyStringToNull = false)]
  public string Password { get; set; }

  public string ReturnUrl { get; set; }
}
