/*
 * Works out the culture to use for a customer, and optionally a user, during sign-in. The customer
 * profile comes from the identity database. The application API then supplies the customer
 * settings, and on on-premise installations also the single device. The user profile is read from
 * the database. Service users get the default culture; everyone else gets the first language found
 * on the user, then the device, then the settings, else "en-US".
 */
using System.Globalization;

using Microsoft.Extensions.Logging;

using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
namespace Eldatix.TorvaNia.IdentityServer.Services.DailyUse
{
    internal sealed class DailyUseEnvironmentService : IEnvironmentService
    {
        private readonly IDailyUseApplicationApiService _applicationApiService;
        private readonly IIdentityDatabaseService _databaseService;
        private readonly IIdentityServerModuleSettings _settings;
        private readonly ILogger<DailyUseEnvironmentService> _logger;

        public DailyUseEnvironmentService(
            IDailyUseApplicationApiService applicationApiService,
            IIdentityDatabaseService databaseService,
            IIdentityServerModuleSettings settings,
            ILogger<DailyUseEnvironmentService> logger)
        {
            _applicationApiService = applicationApiService;
            _databaseService = databaseService;
            _settings = settings;
            _logger = logger;
        }

        public async Task<CultureInfo> GetCultureInfoAsync(string shortName, string? userName = null, CancellationToken cancellationToken = default)
        {
            // NOTE: We are obtaining culture info in the authentication process, so we will use a database instead of the API.
            var customer = _databaseService.GetCustomerProfile(shortName);
            // An unknown customer short name ends the lookup early with the default culture,
            // before any API call is made.
            if (customer == null)
            {
                _logger.LogWarning("Obtaining of current culture info failed: customer '{ShortName}' does not exist. Fallbacking to the default culture.", shortName);
                return Constants.DefaultCultureInfo;
            }

            var settings = await _applicationApiService.GetSettingsAsync(customer, cancellationToken);
            // Missing settings are only logged; settings stays null and simply drops out of the
            // language chain below.
            if (settings == null)
            {
                _logger.LogWarning("Obtaining of settings to get current culture info for customer '{ShortName}' failed.", shortName);
            }

            IIdentityUserProfile? user = null;
            if (userName != null)
            {
                user = _databaseService.GetUserProfile(userName, shortName);
                if (user == null)
                {
                    _logger.LogWarning("Obtaining of user '{UserName}' to get current culture info for customer '{ShortName}' failed.", userName, shortName);
                }
            }

            // NOTE: User might be null if obtaining failed. In that case fallback to settings/device/fallback.
            if (user?.UserType == UserType.Service)
            {
                // Service accounts ignore every language preference and always use the default
                // culture, even when their own profile has a language.
                return Constants.DefaultCultureInfo;
            }

            IIdentityDeviceProfile? device = null;
            // Only on-premise installations read a device; elsewhere device stays null and the
            // chain goes from user straight to settings.
            if (_settings.Connectivity.IsOnPremise)
            {
                var devices = await _applicationApiService.GetDevicesAsync(customer, cancellationToken);
                // SingleOrDefault throws if the API returns more than one device; a null or empty
                // list leaves device null.
                device = devices?.SingleOrDefault();
                if (device == null)
                {
                    _logger.LogWarning("Obtaining of device '{DeviceId}' to get current culture info for customer '{ShortName}' failed.", _settings.Connectivity.DeviceId, shortName);
                }
            }

            // NOTE: Method does not fail if no language is found.
            var language = user?.Language ?? device?.Language ?? settings?.Language ?? "en-US";

            // Example: a user with no language, a device with "de-DE" and settings with "fr-FR"
            // give de-DE, because the user's null value falls through to the device.
            return new CultureInfo(language);
        }
    }
}
