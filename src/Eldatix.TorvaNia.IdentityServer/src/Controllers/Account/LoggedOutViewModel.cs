/*
 * Carries what the logged-out page shows: redirect and sign-out iframe URLs, client and site
 * names, customer branding and message, app version, an error token and translations.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account;

public sealed class LoggedOutViewModel
{
  public string RedirectUrl { get; set; }
  public string SignOutIFrameUrl { get; set; }
  public string ClientName { get; set; }
  public string SiteName { get; set; }
  public string Theme { get; set; }
  public string MessageToCustomer { get; set; }
  public string CustomerShortName { get; set; }
  public string CustomerImage { get; set; }
  public string AppVersion { get; set; }
  public string ErrorMessageToken { get; set; }
  public Dictionary<string, string> Translations { get; set; }
}
