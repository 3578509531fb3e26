/*
 * Checks general customer settings before they are saved. It stops at the first rule that fails
 * and returns a critical result keyed by a validation resource name. Only when every rule passes
 * does it hand over to the base group validation. The rules run in this order: news feed address,
 * time zone id, daylight adjustment against that zone, then currency name.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Xml.Classes;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.Validation;
using Eldatix.TorvaNia.Settings.Crosscutting;

namespace Eldatix.TorvaNia.Settings.Services.Validation
{
  public class GeneralSettingGroupValidationService : SettingGroupValidationService, IGeneralSettingGroupValidationService
  {
    private readonly RssFeedValidator _feedValidator;
    private readonly IMasterDataClientFactory _masterDataClientFactory;

    public GeneralSettingGroupValidationService(ISettingValueValidationService settingValueValidationService, ISettingGroupService settingGroupService, IMasterDataClientFactory masterDataClientFactory, RssFeedValidator feedValidator)
        : base(settingValueValidationService, settingGroupService)
    {
      _masterDataClientFactory = masterDataClientFactory;
      _feedValidator = feedValidator;
    }
    
    /// <summary>
    /// Settings of the plain group type get only the base validation, none of the general-setting
    /// rules below.
    /// </summary>
    public EntityValidationResult ValidateBeforeUpdate(string id, CustomerSettingsGroup settings)
    {
      return base.ValidateBeforeUpdate(id, settings);
    }

    public EntityValidationResult ValidateBeforeUpdate(string id, GeneralSettings settings)
    {
      // A null or empty feed address is allowed and skips the feed check.
      if(!string.IsNullOrEmpty(settings.NewsFeedAddress))
      {
        var result = _feedValidator.GetValidityResult(settings.NewsFeedAddress);
        if (result != RssFeedValidityResult.Ok)
        {
          // Each invalid address is logged with its validity result before the result is mapped to
          // a resource name below.
          SettingsEventSource.Log.NewsFeedAddressIsInvalid(settings.NewsFeedAddress, result.ToString());

          switch (result)
          {
            case RssFeedValidityResult.NotAvailable:
              return Critical(nameof(ResourceSettingsValidation.NewsFeedNotAvailable));
            case RssFeedValidityResult.UnknownProtocol:
            // An unknown protocol and an undefined or empty address share the same message.
            case RssFeedValidityResult.IsUndefinedOrEmpty:
              return Critical(nameof(ResourceSettingsValidation.InvalidNewsFeedAddress));
            case RssFeedValidityResult.InvalidFormat:
              return Critical(nameof(ResourceSettingsValidation.NewsFeedDataFormatIsInvalid));
          }
        }
      }

      if (!string.IsNullOrEmpty(settings.TimeZoneInfo) && !TimeZoneInfoHelper.IsTimeZoneIdValid(settings.TimeZoneInfo))
      {
        return Critical(nameof(ResourceSettingsValidation.TimeZoneIsInvalid));
      }
      // Daylight adjustment is checked only when a zone is given and the flag is true. For
      // example, true with a zone that has no daylight saving gives DaylightAdjustNotAllowed,
      // while false always passes this step.
      if (settings.TimeZoneDaylightAdjust.HasValue && !string.IsNullOrEmpty(settings.TimeZoneInfo))
      {
        if (settings.TimeZoneDaylightAdjust.Value && !TimeZoneInfoHelper.IsDaylightSavingSupported(settings.TimeZoneInfo))
        {
          return Critical(nameof(ResourceSettingsValidation.DaylightAdjustNotAllowed));
        }
      }

      // A currency name that master data already returns is rejected. The lookup blocks on the
      // async call and runs only for a non-empty name.
      if (!string.IsNullOrEmpty(settings.Currency) && _masterDataClientFactory.Create().GetCurrencyByNameAsync(settings.Currency).Result != null)
      {
        return Critical(nameof(ResourceSettingsValidation.CurrencyWithTheSameNameAlreadyExists));
      }

      return base.ValidateBeforeUpdate(id, settings);
    }  
  }
}
