/*
 * Builds the login page view model for the administration portal from an IdentityServer
 * authorization request. The tenant in the request picks the path: without one, only an error
 * token and default-culture translations are set. With one, the theme, URLs, authentication type
 * and license state are filled in. Customer-specific data is added only when a customer profile
 * matches the tenant short name. The culture found there also decides the translations.
 * GetSiteName supplies the admin-specific titles that the theme maps to.
 */
namespace Eldatix.TorvaNia.IdentityServer.Services.Administration
{
    using global::IdentityServer4.Models;
    using Microsoft.Extensions.Logging;
    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.IdentityServer.Configuration;
    using Eldatix.TorvaNia.IdentityServer.Contracts;
    using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
    using Eldatix.TorvaNia.IdentityServer.Controllers.Account;
    using Eldatix.TorvaNia.IdentityServer.Models;
    using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
    using Eldatix.TorvaNia.IdentityServer.Services.Licensing;
    using Eldatix.TorvaNia.Licensing.Data;
    using Eldatix.TorvaNia.Licensing.Extensions;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Reuses the base builder's services and only adds the optional license provider and admin
    /// portal site names.
    /// </summary>
    internal sealed class IdentityAdministrationViewModelBuilder : IdentityViewModelBuilder, IIdentityViewModelBuilder
    {
        /// <summary>
        /// May be null because the constructor parameter defaults to null; in that case no license
        /// status or expiry date is set on the view model.
        /// </summary>
        private readonly ICustomerLicenseProvider _customerLicenseProvider;

        public IdentityAdministrationViewModelBuilder(
            IApplicationApiService applicationApiService,
            IEnvironmentService environmentService,
            IIdentityDatabaseService databaseService,
            IIdentityContextService contextService,
            ILicenseService licenseService,
            ILegalDocumentService legalDocumentService,
            IIdentityServerModuleSettings settings,
            ILogger<IdentityAdministrationViewModelBuilder> logger,
            ICustomerLicenseProvider customerLicenseProvider = null)
            : base(
                  applicationApiService: applicationApiService,
                  environmentService: environmentService,
                  databaseService: databaseService,
                  contextService: contextService,
                  licenseService: licenseService,
                  legalDocumentService: legalDocumentService,
                  settings: settings,
                  logger: logger)
        {
            _customerLicenseProvider = customerLicenseProvider;
        }

        public async Task<LoginViewModel> GetLoginViewModelAsync(AuthorizationRequest authorizationRequest, CancellationToken cancellationToken)
        {
            // Stays the default culture when the tenant is missing or no customer profile matches,
            // so translations still resolve in those cases.
            var cultureInfo = Constants.DefaultCultureInfo;
            var viewModel = new LoginViewModel
            {
                AppVersion = ApplicationConfiguration.GetApplicationVersion(),
                IsPasswordResetVisible = true,
            };

            if (!string.IsNullOrEmpty(authorizationRequest?.Tenant))
            {
                // Theme sources are tried in order: acr values, then redirect URI, then settings,
                // and the first non-null result wins. If all three return null, the enum's default
                // value is used, so theme.ToString() below never sees null.
                var theme = ContextService.GetThemeFromAcrValues(acrValues: authorizationRequest.AcrValues) ??
                            ContextService.GetThemeFromUrl(url: authorizationRequest.RedirectUri) ??
                            ContextService.GetThemeFromSettings() ?? default;

                viewModel.CustomerShortName = authorizationRequest.Tenant;
                viewModel.Theme = theme.ToString();
                viewModel.SiteName = GetSiteName(theme);
                // Both the login and external login URLs keep the scheme and host of the incoming
                // request and replace only the path under the configured identity URL path.
                viewModel.LoginUrl = new UriBuilder(ContextService.GetBaseUriFromRequest())
                {
                    Path = $"{Settings.IdentityUrlPath}/account/login"
                }.ToString();
                // An empty login hint is normalised to null, so the view treats it the same as no
                // forced user name.
                viewModel.ForcedUserName = !string.IsNullOrEmpty(authorizationRequest.LoginHint) ?
                                           authorizationRequest.LoginHint :
                                           null;

                viewModel.Azureb2cDomain = Settings.AzureB2C?.Authority;
                viewModel.ExternalLoginUrl = new UriBuilder(ContextService.GetBaseUriFromRequest())
                {
                    Path = $"{Settings.IdentityUrlPath}/external/login"
                }.ToString();

                // The external provider is chosen only when both conditions hold. For example, an
                // Azure B2C authority is configured and the acr values include
                // "LoginMethod:ExternalProvider" (matched case-insensitively). Without a
                // configured authority, username and password login is used even if that acr value
                // is present.
                viewModel.AuthenticationType = !string.IsNullOrEmpty(Settings.AzureB2C?.Authority) &&
                                                (authorizationRequest.AcrValues?.Contains("loginmethod:externalprovider", StringComparer.OrdinalIgnoreCase) ?? false) ?
                                                AuthenticationType.ExternalProvider :
                                                AuthenticationType.UsernamePassword;

                // These are locked-down defaults; ServiceAccess is replaced further down only when
                // a customer profile is found.
                viewModel.IsSupportContactVisible = false;
                viewModel.ServiceAccess = new ServiceAccess
                {
                    IsDisabled = true
                };
                // The Parameters indexer returns null for a missing key, so "error" takes
                // precedence and "error_description" is used only as a fallback.
                viewModel.ErrorMessageToken = authorizationRequest.Parameters["error"] ?? authorizationRequest.Parameters["error_description"];

                if (_customerLicenseProvider != null)
                {
                    var customerLicense = await _customerLicenseProvider.GetLicenseAsync();
                    // A provider that returns no license yields an Invalid status and a null
                    // expiry date instead of an exception.
                    viewModel.LicenseStatus = customerLicense?.GetStatus() ?? LicenseStatus.Invalid;
                    viewModel.LicenseExpireDate = customerLicense?.GetExpireDate();
                }

                var customer = DatabaseService.GetCustomerProfile(shortName: authorizationRequest.Tenant);
                if (customer != null)
                {
                    // The theme string computed above is passed on, so the application URL
                    // reflects the same theme source precedence.
                    viewModel.Url = ContextService.GetApplicationUrl(application: Settings.ApplicationUrlPath, shortName: customer.ShortName, theme: viewModel.Theme);
                    viewModel.Brand = customer.Brand.ToString();
                    viewModel.CustomerImage = customer.ImageWebData;

                    // The culture is resolved per customer. It replaces the default and drives
                    // both ShortLanguageId and the final translations.
                    cultureInfo = await EnvironmentService.GetCultureInfoAsync(shortName: customer.ShortName);
                    viewModel.ShortLanguageId = cultureInfo.TwoLetterISOLanguageName;
                    viewModel.MessageToCustomer = customer.MessageToCustomer;
                    viewModel.TrialExpireDate = customer.TrialExpireDate;

                    // The settings result may be null; each date and moment field then stays null
                    // instead of failing.
                    var customerSettings = await ApplicationApiService.GetSettingsAsync(customer: customer, cancellationToken: cancellationToken);
                    viewModel.DateTimeFormat = customerSettings?.DateTimeFormat;
                    viewModel.MomentAbbreviations = customerSettings?.MomentAbbreviations;
                    viewModel.MomentOffsets = customerSettings?.MomentOffsets;
                    viewModel.MomentUntils = customerSettings?.MomentUntils;

                    viewModel.ServiceAccess = await GetServiceAccessUntilAsync(customer: customer, cancellationToken: cancellationToken);
                }
            }
            else
            {
                // Without a tenant none of the branding, URLs or license data is filled in; only
                // this error token and the translations are set.
                viewModel.ErrorMessageToken = "UnableToDetectCustomer";
            }

            viewModel.Translations = GetAllTranslations(cultureInfo: cultureInfo);

            return viewModel;
        }

        protected override string GetSiteName(TorvaNiaTheme theme)
        {
            // Any theme not listed, including the default value used when no theme was found,
            // falls back to the generic "Admin Portal" title.
            return theme switch
            {
                TorvaNiaTheme.ToolStation => "ToolStation Admin Portal",
                TorvaNiaTheme.EldatixMitedorToolLogistics => "Eldatix Mitedor ToolLogistics Admin Portal",
                TorvaNiaTheme.ValviliaPoint => "ValviliaPoint Admin Portal",
                TorvaNiaTheme.ProLog => "ProLog Admin Portal",
                TorvaNiaTheme.SelvoVel => "SELVOVEL Admin Portal",
                _ => "Admin Portal",
            };
        }
    }
}
