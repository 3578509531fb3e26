/*
 * Gathers everything the login page renders on top of the login fields it inherits. This covers
 * site and customer branding, device details, the news feed, the date format and the three Moment
 * arrays. It also holds the authentication type, tokens and URLs, on-premise licence state, the
 * Azure B2C domain, language, external login URL, service access and translations.
 */
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using Eldatix.TorvaNia.Licensing.Data;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account;

public sealed class LoginViewModel : LoginInputModel
{
  public string SiteName { get; set; }
  public string AppLogoImage { get; set; }
  public bool IsSupportContactVisible { get; set; }
  public bool IsPasswordResetVisible { get; set; }

  /// <summary>
  /// Nullable, so a page without a customer id leaves it unset.
  /// </summary>
  public int? CustomerId { get; set; }
  public string CustomerShortName { get; set; }
  public string CustomerImage { get; set; }

  public string Url { get; set; }
  public string Theme { get; set; }
  public string Brand { get; set; }

  public string DeviceId { get; set; }
  public string DeviceName { get; set; }
  public string TeamViewerId { get; set; }

  public DateTimeOffset? LastSyncOn { get; set; }

  public string AppVersion { get; set; }
  public ICollection<string> Messages { get; set; }
  public string ErrorMessageToken { get; set; }
  public string MessageToCustomer { get; set; }
  public DateTimeOffset? TrialExpireDate { get; set; }

  public bool IsNewsFeedShown { get; set; }
  public string NewsFeedAddress { get; set; }

  public string DateTimeFormat { get; set; }
  public string[] MomentAbbreviations { get; set; }
  public long[] MomentUntils { get; set; }
  public int[] MomentOffsets { get; set; }

  public string ForcedUserName { get; set; }

  /// <summary>
  /// AuthenticationType comes from the lookups types; LicenseStatus below comes from the licensing
  /// data types.
  /// </summary>
  public AuthenticationType AuthenticationType { get; set; }

  public string AccessToken { get; set; }
  public string AntiForgeryToken { get; set; }
  public string LoginUrl { get; set; }

  public bool IsCogesAvailable { get; set; }
  public bool IsFingerprintAvailable { get; set; }

  /// <summary>
  /// Both licence fields below are nullable, so either can stay unset when no licence data applies.
  /// </summary>
  public bool IsOnPremise { get; set; }
  public DateTimeOffset? LicenseExpireDate { get; set; }
  public LicenseStatus? LicenseStatus { get; set; }

  public string Azureb2cDomain { get; set; }
  public string ShortLanguageId { get; set; }
  public string ExternalLoginUrl { get; set; }

  public Contracts.IServiceAccess ServiceAccess { get; set; }
  public Dictionary<string, string> Translations { get; set; }
}
