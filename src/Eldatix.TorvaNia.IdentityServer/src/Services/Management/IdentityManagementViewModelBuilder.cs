using System.Threading;
using System.Threading.Tasks;
using IdentityServer4.Models;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.Account;

namespace Eldatix.TorvaNia.IdentityServer.Services.Management;

/// <inheritdoc/>
internal sealed class IdentityManagementViewModelBuilder : IdentityViewModelBuilder, IIdentityViewModelBuilder
{
    /// <summary>
    /// Creates a new instance of <see cref="IdentityManagementViewModelBuilder"/>.
    /// </summary>
    /// <param name="applicationApiService">The <see cref="IApplicationApiService"/>.</param>
    /// <param name="environmentService">The <see cref="IEnvironmentService"/>.</param>
    /// <param name="databaseService">The <see cref="IIdentityDatabaseService"/>.</param>
    /// <param name="contextService">The <see cref="IIdentityContextService"/>.</param>
    /// <param name="licenseService">The <see cref="ILicenseService"/>.</param>
    /// <param name="legalDocumentService">The <see cref="ILegalDocumentService"/>.</param>
    /// <param name="settings">The <see cref="IIdentityServerModuleSettings"/>.</param>
    /// <param name="logger">The <see cref="ILogger{T}"/>.</param>
    public IdentityManagementViewModelBuilder(
        IApplicationApiService applicationApiService,
        IEnvironmentService environmentService,
        IIdentityDatabaseService databaseService,
        IIdentityContextService contextService,
        ILicenseService licenseService,
        ILegalDocumentService legalDocumentService,
        IIdentityServerModuleSettings settings,
        ILogger<IdentityManagementViewModelBuilder> logger)
        : base(
            applicationApiService,
            environmentService,
            databaseService,
            contextService,
            licenseService,
            legalDocumentService,
            settings,
            logger)
    {
    }

    /// <inheritdoc/>
    public Task<LoginViewModel> GetLoginViewModelAsync(AuthorizationRequest authorizationRequest, CancellationToken cancellationToken)
    {
        // Theme and brand are fixed to Eldatix for every request, and authorizationRequest is not
        // read. The login URL keeps the request's scheme and host but replaces the path, so an
        // IdentityUrlPath of "/identity" gives "/identity/account/login".
        TorvaNiaTheme theme = TorvaNiaTheme.Default;

        // There is no support to detrrmine customised or authentic logo from management UI
        LoginViewModel model = new()
        {
            AppVersion = ApplicationConfiguration.GetApplicationVersion(),
            Theme = theme.ToString(),
            SiteName = GetSiteName(theme),
            LoginUrl = new System.UriBuilder(ContextService.GetBaseUriFromRequest()) { Path = $"{Settings.IdentityUrlPath}/account/login" }.ToString(),
            Brand = TorvaNiaBrand.Eldatix.ToString(),
            Url = ContextService.GetApplicationUrl(Settings.ApplicationUrlPath, null, theme.ToString()),
        };

        // Translations always use the default culture, which matches ManagementEnvironmentService:
        // it also returns only that culture.
        model.Translations = GetAllTranslations(Constants.DefaultCultureInfo);

        // Nothing here awaits, so the model is wrapped in a completed task and the cancellation
        // token is never checked.
        return Task.FromResult(model);
    }

    ///<inheritdoc/>
    protected override string GetSiteName(TorvaNiaTheme theme)
    {
        // The theme argument is ignored, so every theme gets the same site name.
        return "Management Portal";
    }
}
