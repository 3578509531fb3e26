/*
 * Turns the customer settings group's semicolon-separated FeatureFlags text into an array of flag
 * names.
 */
using System;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Services
{
    public class CustomerFeatureFlagsService : ICustomerFeatureFlagsService
    {
        private readonly IGeneralSettingsService _generalSettingsService;

        public CustomerFeatureFlagsService(IGeneralSettingsService generalSettingsService)
        {
            _generalSettingsService = generalSettingsService;
        }

        public virtual string[] GetFeatures()
        {
            // Empty entries are dropped, so "a;;b;" yields ["a", "b"], and a null FeatureFlags
            // yields an empty array rather than null. Each call reloads both general setting
            // groups through GetGeneralSettingGroup.
            return _generalSettingsService.GetGeneralSettingGroup().CustomerSettings.FeatureFlags?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
        }
    }
}
