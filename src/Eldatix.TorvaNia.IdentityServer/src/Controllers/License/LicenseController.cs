/*
 * Shows the license documents to a user signed in under the interim ids.usermanagement scheme and
 * handles the user's answer. The GET action loads the authorization context for the return_url
 * claim and renders the license view. On acceptance, the POST action stores the legal documents or
 * the use policy, ends the interim session, signs a clone of the principal in again and renders
 * the Loading view, which forwards to the return URL. On decline, it signs the user out and sends
 * a SAML user to the customer's logout URL when one is set. Otherwise it redirects to a URL that
 * IsAllowedRedirectUrl has checked.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.Account;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using Eldatix.TorvaNia.IdentityServer.Services;
using Eldatix.TorvaNia.IdentityServer.Services.Saml;
using IdentityServerExtensions = IdentityServer4.Extensions.PrincipalExtensions;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.License;

[Authorize(AuthenticationSchemes = "ids.usermanagement")]
public sealed class LicenseController : Controller
{
    private readonly IdentityServer4.Services.IIdentityServerInteractionService _interactionService;
    private readonly IIdentityDatabaseService _databaseService;
    private readonly IUserProfileService _profileService;
    private readonly IIdentityViewModelBuilder _viewModelBuilder;
    private readonly IApplicationApiService _applicationApiService;

    private readonly IdentityServer4.Services.ICache<string> _cache;
    private readonly IIdentityServerModuleSettings _identityServerModuleSettings;
    private readonly ILogger<LicenseController> _logger;

    public LicenseController(
        IdentityServer4.Services.IIdentityServerInteractionService interactionService,
        IIdentityDatabaseService databaseService,
        IUserProfileService profileService,
        IIdentityViewModelBuilder viewModelBuilder,
        IApplicationApiService administrationApplicationApiService,
        IdentityServer4.Services.ICache<string> cache,
        IIdentityServerModuleSettings identityServerModuleSettings,
        ILogger<LicenseController> logger)
    {
        _interactionService = interactionService;
        _databaseService = databaseService;
        _profileService = profileService;
        _viewModelBuilder = viewModelBuilder;
        _applicationApiService = administrationApplicationApiService;
        _cache = cache;
        _identityServerModuleSettings = identityServerModuleSettings;
        _logger = logger;
    }

    [HttpGet]
    public async Task<IActionResult> Index(CancellationToken cancellationToken = default)
    {
        // Single throws if the return_url claim is missing or appears more than once, so the
        // interim sign-in must set exactly one.
        var returnUrl = User.Claims.Single(x => x.Type == "return_url").Value;

        var context = await _interactionService.GetAuthorizationContextAsync(returnUrl);
        var vm = await _viewModelBuilder.GetLicenseViewModelAsync(User.Claims, context, IdentityServerExtensions.GetSubjectId(User), cancellationToken);
        vm.ReturnUrl = returnUrl;
        // ViewBag gets the customer image alongside the model, as in each view this controller
        // renders.
        ViewBag.CustomerImage = vm.CustomerImage;

        return View(vm);
    }

    [HttpPost]
    public async Task<IActionResult> Index(LicenseInputModel model, CancellationToken cancellationToken = default)
    {
        var userName = IdentityServerExtensions.GetSubjectId(User);
        // These claims are read before the try, so a missing or duplicated cust_name claim is not
        // turned into the error view.
        var shortName = User.Claims.Single(x => x.Type == "cust_name").Value;

        if (model.AcceptedDocuments?.Length > 0)
        {
            _logger.LogInformation("User '{UserName}' accepted license documents", userName);

            // The principal is cloned before the sign-out so that its claims can be signed in
            // again under the default scheme afterwards.
            var principal = User.Clone();

            try
            {
                var idsCustomerProfile = _databaseService.GetCustomerProfile(shortName);
                // Legal documents go through the application API only when the check is enabled
                // and the customer has no acceptance recorded yet. Otherwise only the user's use
                // policy acceptance is stored in the database.
                if (!IdentityServerSettings.Instance.Global.DisableLegalDocumentsCheck && !idsCustomerProfile.LegalDocumentsAccepted.HasValue)
                {
                    // Off premise, the customer id claim must pass ExternalAccessValidator. If it
                    // does not, nothing is sent and the flow goes on without an error.
                    if (_identityServerModuleSettings.Connectivity.IsOnPremise || new ExternalAccessValidator(_logger).IsAccessAllowedForCustomerByCustomerIdClaim(idsCustomerProfile, User.Claims.ToArray()))
                    {
                        await _applicationApiService.AcceptLegalDocumentsAsync(idsCustomerProfile, userName, model.AcceptedDocuments, cancellationToken);
                    }
                    // On premise, a non-service user whose use policy is still unaccepted is sent
                    // back to the GET action, so the license page is shown again instead of
                    // signing in.
                    if (_identityServerModuleSettings.Connectivity.IsOnPremise)
                    {
                        var idsApplicationProfile = _databaseService.GetUserProfile(userName, shortName);
                        if (idsApplicationProfile.UserType != UserType.Service && !idsApplicationProfile.IsUsePolicyAccepted)
                        {
                            return RedirectToAction("Index");
                        }
                    }
                }
                else if (!_databaseService.AcceptUsePolicy(userName, shortName))
                {
                    // This throw sits inside the try, so a failed save ends in the UnexpectedError
                    // view like any other failure.
                    throw new InvalidOperationException("Persisting of use policy for user " + userName + " failed");
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Documents acceptance saving failed.");

                var errorViewResult = await GetErrorViewAsync(model.ReturnUrl, "UnexpectedError", cancellationToken);
                return errorViewResult;
            }

            // Ends the interim ids.usermanagement session before the cloned principal is signed in
            // under the default scheme.
            await HttpContext.SignOutAsync("ids.usermanagement");

            var authorizationRequest = await _interactionService.GetAuthorizationContextAsync(model.ReturnUrl);

            // The return_url claim is taken from the current User and its value is kept for the
            // Loading redirect. RemoveClaim is called on the clone before the clone is signed in.
            var returnUrlClaim = User.Claims.Single(x => x.Type == "return_url");
            (principal.Identity as ClaimsIdentity).RemoveClaim(returnUrlClaim);

            await HttpContext.SignInAsync(principal);

            // No second argument is passed to the builder. RedirectUrl is then set from the kept
            // claim value.
            var vm = await _viewModelBuilder.GetLoadingViewModelAsync(authorizationRequest, null, cancellationToken);
            vm.RedirectUrl = returnUrlClaim.Value;
            ViewBag.CustomerImage = vm.CustomerImage;

            return View("Loading", vm);
        }
        else
        {
            // Reached when AcceptedDocuments is null or empty, which counts as declining.
            _logger.LogInformation("User '{UserName}' declined use policy, signing out and redirecting to {Url}.", userName, model.Url);

            // The idp claim is read before the sign-out and may be absent, in which case the SAML
            // branch is skipped.
            var idp = User?.Claims.FirstOrDefault(x => x.Type == "idp")?.Value;

            await HttpContext.SignOutAsync("ids.usermanagement");

            if (idp == "saml")
            {
                // A SAML user is logged out at the customer's identity provider only when a logout
                // URL is configured. Otherwise the user falls through to the normal redirect.
                var samlSettings = await _profileService.GetSamlSettingsAsync(shortName, cancellationToken);
                if (!string.IsNullOrWhiteSpace(samlSettings.LogoutUrl))
                {
                    _logger.LogInformation("Signing out SAML user {UserName} from customer {ShortName}.", userName, shortName);
                    var customerUserProfile = _databaseService.GetUserProfile(userName, shortName);
                    var returnUrlClaim = User.Claims.Single(x => x.Type == "return_url");
                    var request = new Saml2LogoutRequest(samlSettings.EntityId, customerUserProfile.Email);
                    // The return URL is encoded into the relay state through the cache and is sent
                    // with the logout request.
                    var relayState = await Saml2RelayState.EncodeAsync(_cache, returnUrlClaim.Value);
                    return Redirect(request.GetRedirectUrl(samlSettings.LogoutUrl, relayState));
                }
            }

            // An empty or disallowed model.Url falls back to the application root.
            var redirectUrl = IsAllowedRedirectUrl(model.Url) ? model.Url : Url.Content("~/");

            // Contains is case-sensitive, so only subject ids with "Okta" in exactly that casing
            // take this path. It signs out of the scheme named by the customer's lowercased policy
            // id and then goes to redirectUrl.
            if (userName.Contains("Okta"))
            {
                var signInViewModel = _viewModelBuilder.GetSignInPolicyId(shortName);
                return SignOut(new AuthenticationProperties
                {
                    RedirectUri = redirectUrl
                }, signInViewModel.PolicyId.ToLower());
            }

            return Redirect(redirectUrl);
        }
    }

    /// <summary>
    /// Returns false for null or empty input, and true for local URLs or URLs IdentityServer
    /// accepts as return URLs. Any other URL must be absolute http or https, and its host must
    /// equal, ignoring case, the host of IdentityBaseUri or of one of IdentityAlternativeBaseUris.
    /// Ports, paths and queries are not compared, so a different port on a configured host still
    /// passes, while a mailto URL fails.
    /// </summary>
    private bool IsAllowedRedirectUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }

        if (Url.IsLocalUrl(url) || _interactionService.IsValidReturnUrl(url))
        {
            return true;
        }

        if (!Uri.TryCreate(url, UriKind.Absolute, out var target)
            || (target.Scheme != Uri.UriSchemeHttps && target.Scheme != Uri.UriSchemeHttp))
        {
            return false;
        }

        // A null list of alternative URIs is treated as empty, which leaves only the base URI to
        // match.
        return new[] { new UriBuilder(_identityServerModuleSettings.IdentityBaseUri) }
            .Concat(_identityServerModuleSettings.IdentityAlternativeBaseUris?.Select(x => new UriBuilder(x)) ?? Enumerable.Empty<UriBuilder>())
            .Any(x => Uri.Compare(x.Uri, target, UriComponents.Host, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0);
    }

    /// <summary>
    /// Builds the Error view for a return URL. The token is stored as ErrorMessageToken, and the
    /// return URL is copied onto the model.
    /// </summary>
    private async Task<ViewResult> GetErrorViewAsync(string returnUrl, string errorToken, CancellationToken cancellationToken)
    {
        var context = await _interactionService.GetAuthorizationContextAsync(returnUrl);
        var vm = await _viewModelBuilder.GetErrorViewModelAsync(context, cancellationToken);
        vm.ErrorMessageToken = errorToken;
        vm.ReturnUrl = returnUrl;

        return View("Error", vm);
    }
}
