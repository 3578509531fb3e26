/*
 * Binds a password-change form post; Password binds an empty field as an empty string instead of
 * null, unlike the other strings.
 */
namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account;

public sealed class ChangePasswordInputModel
{
  public string Result { get; set; }

  [System.Diagnostics.CodeAnalysis.SuppressMessage("Security", "CA5363:Do Not Disable Request Validation")]
  [System.ComponentModel.DataAnnotations.DisplayFormat(ConvertEmptyStringToNull = false)]
  public string Password { get; set; }

  public string ReturnUrl { get; set; }
  public string Url { get; set; }
}
