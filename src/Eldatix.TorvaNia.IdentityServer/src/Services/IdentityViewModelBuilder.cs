/*
 * Builds the view models for the identity server's loading, error, license, change-password and
 * logged-out pages, and looks up a customer's B2C sign-in policy and service access. Most page
 * builders resolve a theme through a fallback chain and ask the subclass's GetSiteName for the
 * site name. They then look up the customer profile by tenant or short name and fill translations
 * for the culture chosen for that customer. GetAllTranslations merges three resource managers into
 * one case-insensitive dictionary that every page model receives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using IdentityServer4.Models;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers;
using Eldatix.TorvaNia.IdentityServer.Controllers.Account;
using Eldatix.TorvaNia.IdentityServer.Controllers.License;
using Eldatix.TorvaNia.IdentityServer.Resources;
using Eldatix.TorvaNia.IdentityServer.Services;

// ReSharper disable once CheckNamespace
namespace Eldatix.TorvaNia.IdentityServer.Services;

/// <summary>
/// Base for the concrete builders: a subclass must supply the site name for a theme, and each page
/// builder here calls it after resolving the theme.
/// </summary>
abstract class IdentityViewModelBuilder
{
    /// <summary>
    /// The services and settings are protected so derived builders work with the same instances as
    /// the shared methods.
    /// </summary>
    protected readonly IApplicationApiService ApplicationApiService;
    protected readonly IEnvironmentService EnvironmentService;
    protected readonly IIdentityDatabaseService DatabaseService;
    protected readonly IIdentityContextService ContextService;
    protected readonly ILicenseService LicenseService;
    protected readonly ILegalDocumentService LegalDocumentService;
    protected readonly IIdentityServerModuleSettings Settings;
        
    protected readonly ILogger Logger;

    /// <summary>
    /// Each page builder passes the theme it has just resolved, so the site name always follows the
    /// theme stored in the same view model.
    /// </summary>
    protected abstract string GetSiteName(TorvaNiaTheme theme);

    #region Constructor

    protected IdentityViewModelBuilder(IApplicationApiService applicationApiService, IEnvironmentService environmentService,
        IIdentityDatabaseService databaseService, IIdentityContextService contextService, ILicenseService licenseService,
        ILegalDocumentService legalDocumentService, IIdentityServerModuleSettings settings, ILogger logger)
    {
        ApplicationApiService = applicationApiService;
        EnvironmentService = environmentService;
        DatabaseService = databaseService;
        ContextService = contextService;
        LicenseService = licenseService;
        LegalDocumentService = legalDocumentService;
        Settings = settings;
        Logger = logger;
    }

    #endregion

    #region Shared

    /// <summary>
    /// The Azure AD B2C sign-in policy of the customer's brand; none without complete B2C settings
    /// or without the customer.
    /// </summary>
    public ExternalSignInViewModel GetSignInPolicyId(string shortName, AuthorizationRequest? authorizationRequest = null)
    {
        // The short name is lower-cased before the lookup; a null or empty short name skips the
        // database and yields no policy.
        var customer = string.IsNullOrEmpty(shortName) ? null : DatabaseService.GetCustomerProfile(shortName.ToLower());
        // The null-conditional check returns no model both when the B2C settings are absent and
        // when IsValid reports false, so the next call can use AzureB2C without a null check.
        if (customer == null || Settings.AzureB2C?.IsValid() != true)
        {
            return null;
        }

        // The policy ID depends only on the customer's brand.
        return new ExternalSignInViewModel { PolicyId = Settings.AzureB2C.GetSignInPolicyId(customer.Brand) };
    }

    public async Task<IServiceAccess> GetServiceAccessUntilAsync(string shortName, CancellationToken cancellationToken)
    {
        Logger.LogInformation("Processing administrator login for customer {ShortName}.", shortName);

        // The short name is lower-cased as in GetSignInPolicyId; a missing customer is logged and
        // returns null without calling the application API.
        var customer = DatabaseService.GetCustomerProfile(shortName.ToLower());

        if (customer == null)
        {
            Logger.LogWarning("Customer {ShortName} not found in database", shortName);
            return null;
        }

        var access = await GetServiceAccessUntilAsync(customer, cancellationToken);
        return access;
    }

    /// <summary>
    /// Overload for callers that already hold the profile; it passes straight through to the
    /// application API service.
    /// </summary>
    public async Task<IServiceAccess> GetServiceAccessUntilAsync(IIdentityCustomerProfile customer, CancellationToken cancellationToken)
    {
        var access = await ApplicationApiService.GetServiceAccessUntilAsync(customer, cancellationToken);
        return access;
    }

    public async Task<LoadingViewModel> GetLoadingViewModelAsync(AuthorizationRequest authorizationRequest, IIdentityCustomerProfile customer = null, CancellationToken cancellationToken = default)
    {
        var viewModel = new LoadingViewModel
        {
            AppVersion = ApplicationConfiguration.GetApplicationVersion()
        };

        // Theme precedence: the request's ACR values, then a theme taken from the redirect URI,
        // then the configured theme, and finally the enum's default value when all three return
        // null.
        var theme = ContextService.GetThemeFromAcrValues(authorizationRequest.AcrValues) ??
                    ContextService.GetThemeFromUrl(authorizationRequest.RedirectUri) ??
                    ContextService.GetThemeFromSettings() ??
                    default;

        viewModel.Theme = theme.ToString();
        viewModel.SiteName = GetSiteName(theme);
        viewModel.CustomerShortName = authorizationRequest.Tenant;

        // The caller's profile is used when given; otherwise the profile is looked up by the
        // request's tenant.
        customer ??= DatabaseService.GetCustomerProfile(authorizationRequest.Tenant);
        viewModel.CustomerImage = customer.ImageWebData;

        // No user name is passed, so the culture is chosen for the customer alone.
        var cultureInfo = await EnvironmentService.GetCultureInfoAsync(customer.ShortName, null, cancellationToken);
        viewModel.Translations = GetAllTranslations(cultureInfo);
            
        return viewModel;
    }

    public async Task<ErrorViewModel> GetErrorViewModelAsync(AuthorizationRequest authorizationRequest, CancellationToken cancellationToken)
    {
        var viewModel = new ErrorViewModel
        {
            AppVersion = ApplicationConfiguration.GetApplicationVersion()
        };

        var theme = ContextService.GetThemeFromAcrValues(authorizationRequest.AcrValues) ??
                    ContextService.GetThemeFromUrl(authorizationRequest.RedirectUri) ??
                    ContextService.GetThemeFromSettings() ??
                    default;

        viewModel.Theme = theme.ToString();
        viewModel.SiteName = GetSiteName(theme);
        viewModel.CustomerShortName = authorizationRequest.Tenant;

        // This builder accepts a missing customer: the image and return URL stay null and the
        // translations fall back to the default culture.
        var customer = DatabaseService.GetCustomerProfile(authorizationRequest.Tenant);
        viewModel.CustomerImage = customer?.ImageWebData;
        // The return URL combines the configured application path, the customer's short name and
        // the resolved theme string.
        viewModel.ReturnUrl = customer == null ? null : ContextService.GetApplicationUrl(Settings.ApplicationUrlPath, customer.ShortName, viewModel.Theme);

        var cultureInfo = customer == null ? Constants.DefaultCultureInfo : await EnvironmentService.GetCultureInfoAsync(customer.ShortName, null, cancellationToken);
        viewModel.Translations = GetAllTranslations(cultureInfo);

        return viewModel;
    }

    public ErrorViewModel GetErrorViewModel(string errorMessageToken)
    {
        var viewModel = new ErrorViewModel
        {
            AppVersion = ApplicationConfiguration.GetApplicationVersion()
        };

        // Without an authorization request there are no ACR values or redirect URI, so only the
        // configured theme or the enum default applies, and translations use the current thread's
        // culture.
        var theme = ContextService.GetThemeFromSettings() ?? default;
            
        viewModel.Theme = theme.ToString();
        viewModel.SiteName = GetSiteName(theme);
        viewModel.ErrorMessageToken = errorMessageToken;
        viewModel.Translations = GetAllTranslations(CultureInfo.CurrentCulture);

        return viewModel;
    }

    #endregion

    #region License

    public async Task<LicenseViewModel> GetLicenseViewModelAsync(IEnumerable<Claim> claims, AuthorizationRequest authorizationRequest, string userName, CancellationToken cancellationToken)
    {
        var viewModel = new LicenseViewModel
        {
            AppVersion = ApplicationConfiguration.GetApplicationVersion()
        };

        var theme = ContextService.GetThemeFromAcrValues(authorizationRequest.AcrValues) ??
                    ContextService.GetThemeFromUrl(authorizationRequest.RedirectUri) ??
                    ContextService.GetThemeFromSettings() ??
                    default;

        viewModel.Theme = theme.ToString();
        viewModel.SiteName = GetSiteName(theme);
        viewModel.CustomerShortName = authorizationRequest.Tenant;

        var customer = DatabaseService.GetCustomerProfile(authorizationRequest.Tenant);
        viewModel.Url = ContextService.GetApplicationUrl(Settings.ApplicationUrlPath, customer.ShortName, viewModel.Theme);
        viewModel.CustomerImage = customer.ImageWebData;

        // Unlike the other builders, this one also passes the user name, so the culture may follow
        // the signed-in user and not only the customer.
        var cultureInfo = await EnvironmentService.GetCultureInfoAsync(customer.ShortName, userName, cancellationToken);

        // Full legal documents are shown only when the global check is enabled, the customer has
        // no acceptance recorded, and either the deployment is on-premise or the claims grant
        // access to this customer; short-circuit evaluation means the validator runs only
        // off-premise.
        if (!IdentityServerSettings.Instance.Global.DisableLegalDocumentsCheck &&
            !customer.LegalDocumentsAccepted.HasValue &&
            (Settings.Connectivity.IsOnPremise || new ExternalAccessValidator(Logger).IsAccessAllowedForCustomerByCustomerIdClaim(customer, claims.ToArray())))
        {
            viewModel.Documents = (await GetLegalDocumentsAsync(customer, cultureInfo, cancellationToken)).ToArray();
        }
        else
        {
            // Otherwise the page gets exactly one document: the acceptable use policy for the
            // culture name and the customer's brand.
            viewModel.Documents = new[] { await LicenseService.GetAcceptableUsePolicyAsync(cultureInfo.Name, customer.Brand, cancellationToken) };
        }

        viewModel.Translations = GetAllTranslations(cultureInfo);

        return viewModel;
    }

    private Task<LicenseDocument[]> GetLegalDocumentsAsync(IIdentityCustomerProfile customer, CultureInfo cultureInfo, CancellationToken cancellationToken)
    {
        // The region is derived from the customer's country, so documents are chosen by brand,
        // region, country and culture.
        return LegalDocumentService.GetLegalDocumentsAsync(customer.Brand, GetRegionFromCountry(customer.Country), customer.Country, cultureInfo, cancellationToken);
    }

    #endregion

    #region Account

    public async Task<ChangePasswordViewModel> GetChangePasswordViewModelAsync(AuthorizationRequest authorizationRequest, CancellationToken cancellationToken)
    {
        var viewModel = new ChangePasswordViewModel
        {
            AppVersion = ApplicationConfiguration.GetApplicationVersion()
        };

        var theme = ContextService.GetThemeFromAcrValues(authorizationRequest.AcrValues) ??
                    ContextService.GetThemeFromUrl(authorizationRequest.RedirectUri) ??
                    ContextService.GetThemeFromSettings() ??
                    default;

        viewModel.Theme = theme.ToString();
        viewModel.SiteName = GetSiteName(theme);
        viewModel.CustomerShortName = authorizationRequest.Tenant;

        var customer = DatabaseService.GetCustomerProfile(authorizationRequest.Tenant);
        viewModel.Url = ContextService.GetApplicationUrl(Settings.ApplicationUrlPath, customer.ShortName, viewModel.Theme);
        viewModel.CustomerImage = customer.ImageWebData;

        var cultureInfo = await EnvironmentService.GetCultureInfoAsync(customer.ShortName, null, cancellationToken);
        viewModel.Translations = GetAllTranslations(cultureInfo);
        
        return viewModel;
    }

    public async Task<LoggedOutViewModel> GetLoggedOutViewModelAsync(string shortName, LogoutRequest logoutRequest, CancellationToken cancellationToken)
    {
        // get the default culture info as logged out view is not logged in to service
        var cultureInfo = Constants.DefaultCultureInfo;

        // The redirect URL, iframe URL and client name start as given by the logout request; later
        // steps may extend or fill them.
        var viewModel = new LoggedOutViewModel
        {   
            RedirectUrl = logoutRequest.PostLogoutRedirectUri,
            SignOutIFrameUrl = logoutRequest.SignOutIFrameUrl,
            ClientName = logoutRequest.ClientName,
            AppVersion = ApplicationConfiguration.GetApplicationVersion()
        };

        if (!string.IsNullOrEmpty(viewModel.RedirectUrl))
        {
            // When a selvovel_redirect_path parameter is present, it is appended to the path of
            // the redirect URL; for example, path "/app" with parameter "/done" becomes
            // "/app/done".
            var selvovelRedirectPath = logoutRequest.Parameters["selvovel_redirect_path"];
            if (!string.IsNullOrEmpty(selvovelRedirectPath))
            {
                var uriBuilder = new UriBuilder(viewModel.RedirectUrl);
                uriBuilder.Path += selvovelRedirectPath;
                viewModel.RedirectUrl = uriBuilder.ToString();
            }
        }

        // There are no ACR values at logout, so the theme comes from the post-logout redirect URI,
        // then the base URI of the current request, then the settings, then the enum default.
        var theme = ContextService.GetThemeFromUrl(logoutRequest.PostLogoutRedirectUri) ??
                    ContextService.GetThemeFromUrl(ContextService.GetBaseUriFromRequest()?.ToString()) ??
                    ContextService.GetThemeFromSettings() ??
                    default;

        viewModel.Theme = theme.ToString();
        viewModel.SiteName = GetSiteName(theme);
        viewModel.CustomerShortName = shortName;
            
        var customer = DatabaseService.GetCustomerProfile(shortName);
        // For a known customer, client name and redirect URL are filled only where the logout
        // request left them null; without a customer they stay as received and the default culture
        // is kept.
        if (customer != null)
        {
            viewModel.ClientName ??= viewModel.SiteName;
            viewModel.RedirectUrl ??= ContextService.GetApplicationUrl(Settings.ApplicationUrlPath, customer.ShortName, viewModel.Theme);
            viewModel.CustomerImage = customer.ImageWebData;
            viewModel.MessageToCustomer = customer.MessageToCustomer;

            cultureInfo = await EnvironmentService.GetCultureInfoAsync(customer.ShortName, null, cancellationToken);
        }

        viewModel.Translations = GetAllTranslations(cultureInfo);

        // "error" takes precedence over "error_description" when both are present.
        viewModel.ErrorMessageToken = logoutRequest.Parameters["error"] ?? logoutRequest.Parameters["error_description"];

        return viewModel;
    }

    #endregion

    #region Shared

    /// <summary>
    /// Returns null for a null country and "eu" when the configured EU country codes contain the
    /// country, ignoring case (a configured "DE" matches "de"); any other country gives "noneu".
    /// </summary>
    protected static string GetRegionFromCountry(string country)
    {
        if (country == null)
        {
            return null;
        }

        if (IdentityServerSettings.Instance.Global.EUCountryCodes.Select(x => x.ToUpper()).Contains(country.ToUpper()))
        {
            return "eu";
        }

        return "noneu";
    }

    /// <summary>
    /// For each key in the default-culture resource set, the value is looked up in the requested
    /// culture, where ResourceManager falls back through parent cultures; the default-culture value
    /// is used when that lookup returns null.
    /// </summary>
    protected static Dictionary<string, string> GetAllTranslations(CultureInfo cultureInfo)
    {
        // Keys compare case-insensitively and TryAdd keeps the first value, so on a duplicate key
        // GlobalResources wins over AuthenticationResult, which wins over Messages.
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        foreach (DictionaryEntry entry in GlobalResources.ResourceManager.GetResourceSet(Constants.DefaultCultureInfo, true, true))
        {
            var globalValue = GlobalResources.ResourceManager.GetString(entry.Key?.ToString(), cultureInfo);
            var value = globalValue ?? entry.Value?.ToString();
            result.TryAdd(entry.Key?.ToString(), value);
        }

        // Authentication result texts are merged the same way; keys already present are not
        // overwritten.
        foreach (DictionaryEntry entry in AuthenticationResult.ResourceManager.GetResourceSet(Constants.DefaultCultureInfo, true, true))
        {
            var globalValue = AuthenticationResult.ResourceManager.GetString(entry.Key?.ToString(), cultureInfo);
            var value = globalValue ?? entry.Value?.ToString();
            result.TryAdd(entry.Key?.ToString(), value);
        }

        // Messages are merged last, so they only add keys that the other two sets lack.
        foreach (DictionaryEntry entry in Messages.ResourceManager.GetResourceSet(Constants.DefaultCultureInfo, true, true))
        {
            var globalValue = Messages.ResourceManager.GetString(entry.Key?.ToString(), cultureInfo);
            var value = globalValue ?? entry.Value?.ToString();
            result.TryAdd(entry.Key?.ToString(), value);
        }

        return result;
    }

    #endregion
}
