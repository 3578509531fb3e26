/*
 * Carries what the password-change page shows: site, theme and customer branding, app version,
 * URLs, an error message token, and string dictionaries of placeholders and translations.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account;

public sealed class ChangePasswordViewModel
{
  public string SiteName { get; set; }
  public string Theme { get; set; }
  public string CustomerShortName { get; set; }
  public string CustomerImage { get; set; }
  public string AppVersion { get; set; }
  public string Url { get; set; }
  public string ReturnUrl { get; set; }
  public string ErrorMessageToken { get; set; }
  public Dictionary<string, string> PlaceHolders { get; set; }
  public Dictionary<string, string> Translations { get; set; }
}
