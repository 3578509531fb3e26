/*
 * Builds the login page model for the shop-floor sign-in from an IdentityServer authorization
 * request. GetLoginViewModelAsync takes the tenant from the request, resolves a theme and looks up
 * the customer profile. When the profile exists, it fills in culture, branding, settings and
 * news-feed data from the application API. On-premise installs also load accessory sign-in
 * options, an access token, the configured device and its synchronization status. GetSiteName maps
 * the theme to a display name, and translations are resolved last with the customer's culture or
 * the default one.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IdentityServer4.Models;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.Account;
using Eldatix.TorvaNia.IdentityServer.Models;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Services.DailyUse
{
    /// <summary>
    /// Keeps the application API service under its daily-use interface as well as passing it to the
    /// base class, so device and synchronization calls can be made on the same instance.
    /// </summary>
    internal sealed class IdentityDailyUseViewModelBuilder : IdentityViewModelBuilder, IIdentityViewModelBuilder
    {
        private readonly IApplicationApiTokenClient _applicationApiTokenClient;
        private readonly IDailyUseApplicationApiService _dailyUseApplicationApiService;

        public IdentityDailyUseViewModelBuilder(IDailyUseApplicationApiService applicationApiService, IApplicationApiTokenClient applicationApiTokenClient, IEnvironmentService environmentService, IIdentityDatabaseService databaseService, IIdentityContextService contextService, ILicenseService licenseService, ILegalDocumentService legalDocumentService, IIdentityServerModuleSettings settings, ILogger<IdentityDailyUseViewModelBuilder> logger) : base(applicationApiService, environmentService, databaseService, contextService, licenseService, legalDocumentService, settings, logger)
        {
            _applicationApiTokenClient = applicationApiTokenClient;
            _dailyUseApplicationApiService = applicationApiService;
        }

        public async Task<LoginViewModel> GetLoginViewModelAsync(AuthorizationRequest authorizationRequest, CancellationToken cancellationToken)
        {
            // Stays at the default unless a customer profile is found, so translations at the end
            // are always produced, even for requests with no tenant.
            var cultureInfo = Constants.DefaultCultureInfo;
            var viewModel = new LoginViewModel
            {
                AppVersion = ApplicationConfiguration.GetApplicationVersion(),
                IsPasswordResetVisible = false
            };

            if (!string.IsNullOrEmpty(authorizationRequest?.Tenant))
            {
                // Theme precedence is acr values, then the redirect URI, then settings;
                // GetValueOrDefault falls back to the enum's default value when settings supply
                // none.
                var theme = ContextService.GetThemeFromAcrValues(authorizationRequest.AcrValues) ?? ContextService.GetThemeFromUrl(authorizationRequest.RedirectUri) ?? ContextService.GetThemeFromSettings().GetValueOrDefault();
                viewModel.Theme = theme.ToString();
                viewModel.CustomerShortName = authorizationRequest.Tenant;
                viewModel.SiteName = GetSiteName(theme);
                // The request's base URI is kept and only its path is replaced, so the login form
                // posts back to the same host under the configured identity path.
                viewModel.LoginUrl = (new UriBuilder(ContextService.GetBaseUriFromRequest())
                {
                    Path = $"{Settings.IdentityUrlPath}/account/login"
                }).ToString();
                viewModel.IsSupportContactVisible = true;
                // These are defaults: a matching on-premise device can change the authentication
                // type, and a found customer replaces the disabled service access.
                viewModel.AuthenticationType = AuthenticationType.UsernamePassword;
                viewModel.ServiceAccess = new ServiceAccess { IsDisabled = true };
                // "error" takes priority over "error_description"; the token stays null when
                // neither parameter is present.
                viewModel.ErrorMessageToken = authorizationRequest.Parameters["error"] ?? authorizationRequest.Parameters["error_description"];
                var customer = DatabaseService.GetCustomerProfile(authorizationRequest.Tenant);

                if (customer != null)
                {
                    cultureInfo = await EnvironmentService.GetCultureInfoAsync(customer.ShortName);
                    var settings = await ApplicationApiService.GetSettingsAsync(customer, cancellationToken);
                    viewModel.Url = ContextService.GetApplicationUrl(Settings.ApplicationUrlPath, customer.ShortName, viewModel.Theme);
                    viewModel.Brand = customer.Brand.ToString();
                    viewModel.CustomerId = customer.Id;
                    viewModel.CustomerImage = customer.ImageWebData;
                    viewModel.MessageToCustomer = customer.MessageToCustomer;
                    // On-premise this is always false at first, because the device's own flag may
                    // replace it below.
                    viewModel.IsNewsFeedShown = !Settings.Connectivity.IsOnPremise && (settings?.IsNewsFeedEnabled ?? false);
                    viewModel.DateTimeFormat = settings?.DateTimeFormat;
                    viewModel.MomentAbbreviations = settings?.MomentAbbreviations;
                    viewModel.MomentOffsets = settings?.MomentOffsets;
                    viewModel.MomentUntils = settings?.MomentUntils;
                    var devices = await _dailyUseApplicationApiService.GetDevicesAsync(customer, cancellationToken);

                    if (Settings.Connectivity.IsOnPremise)
                    {
                        var externalAccessoryAuthenticationMethods = await _dailyUseApplicationApiService.GetAvailableExternalAccessoryAuthenticationMethodsAsync(customer, cancellationToken);
                        viewModel.IsCogesAvailable = externalAccessoryAuthenticationMethods.IsCogesAvailable;
                        viewModel.IsFingerprintAvailable = externalAccessoryAuthenticationMethods.IsFingerprintAvailable;
                        viewModel.AccessToken = await _applicationApiTokenClient.GetAccessTokenAsync(customer, "ids_client", "accessories_api notification_api shop_floor_interface_api", cancellationToken);
                        // SingleOrDefault throws if more than one device has the configured id; a
                        // null device list gives no device.
                        var device = devices?.SingleOrDefault(x => x.Id == Settings.Connectivity.DeviceId);

                        if (device != null)
                        {
                            viewModel.LastSyncOn = device.LastSynchronizedOn;
                            viewModel.DeviceId = device.Id;
                            viewModel.DeviceName = device.Name;
                            viewModel.TeamViewerId = device.RemoteControlInformation;
                            // ExternalProvider is turned into UsernamePassword, so this page never
                            // offers external-provider sign-in even when the device is set up for
                            // it.
                            viewModel.AuthenticationType = device.AuthenticationType == AuthenticationType.ExternalProvider ? AuthenticationType.UsernamePassword : device.AuthenticationType;
                            viewModel.IsNewsFeedShown = device.IsNewsFeedShown;
                        }
                    }

                    if (viewModel.IsNewsFeedShown && !string.IsNullOrEmpty(settings?.NewsFeedAddress))
                    {
                        var query = HttpUtility.ParseQueryString(string.Empty);
                        query["IsEnabled"] = viewModel.IsNewsFeedShown.ToString();
                        query["DateTimeFormat"] = settings?.DateTimeFormat;
                        query["Address"] = settings?.NewsFeedAddress;
                        var uriBuilder = new UriBuilder($"{viewModel.Url}/NewsFeed") { Query = query.ToString() };
                        viewModel.NewsFeedAddress = uriBuilder.Uri.ToString();
                    }

                    viewModel.TrialExpireDate = customer.TrialExpireDate;
                    // Replaces the disabled placeholder set earlier, so service access is only
                    // computed for a known customer.
                    viewModel.ServiceAccess = await GetServiceAccessUntilAsync(customer, cancellationToken);
                }

                if (Settings.Connectivity.IsOnPremise)
                {
                    // Uses the customer and device ids from configuration, not the tenant's
                    // profile, so this check also runs when no customer profile was found.
                    var deviceSynchronizationStatus = await _dailyUseApplicationApiService.GetDeviceSynchronizationStatusAsync(Settings.Security.CustomerId, Settings.Connectivity.DeviceId, cancellationToken);

                    // The status may be null; a null status, like a finished synchronization,
                    // leaves Messages untouched.
                    if (deviceSynchronizationStatus?.isSynchronizationInProgress ?? false)
                    {
                        // Only the last synchronization message is shown while a synchronization
                        // is still running.
                        viewModel.Messages = new List<string> { deviceSynchronizationStatus?.lastSynchronizedMessage };
                    }
                }
            }
            else
            {
                // Without a tenant no theme, customer data or login URL is set; the page only gets
                // this error token and default-culture translations.
                viewModel.ErrorMessageToken = "UnableToDetectCustomer";
            }

            viewModel.Translations = GetAllTranslations(cultureInfo);

            return viewModel;
        }

        /// <summary>
        /// Any theme not listed, including the enum default reached from empty settings, gets the
        /// generic name without a brand prefix.
        /// </summary>
        protected override string GetSiteName(TorvaNiaTheme theme)
        {
            switch (theme)
            {
                case TorvaNiaTheme.ToolStation:
                    return "ToolStation Shop Floor Interface";

                case TorvaNiaTheme.EldatixMitedorToolLogistics:
                    return "Eldatix Mitedor ToolLogistics Shop Floor Interface";

                case TorvaNiaTheme.ValviliaPoint:
                    return "ValviliaPoint Shop Floor Interface";

                case TorvaNiaTheme.ProLog:
                    return "ProLog Shop Floor Interface";

                case TorvaNiaTheme.SelvoVel:
                    return "SELVOVEL Shop Floor Interface";

                default:
                    return $"Shop Floor Interface";
            }
        }
    }
}
