/*
 * Runs policy-based external sign-in. Login and ResetPassword first check the return URL and pick
 * a policy id. They then issue a challenge on the scheme named by that id in lower case. The
 * return URL goes into the authentication properties, and the callback URL carries the same
 * scheme. Callback authenticates against that scheme and maps the external claims to a local user
 * through the authentication service. It then hands the user to the licence flow, signs them in
 * and shows the Loading view, or returns them to the Account login page with the failure message.
 */
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.License;
using Eldatix.TorvaNia.IdentityServer.Services;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account;

public sealed class ExternalController : Controller
{
  private readonly IdentityServer4.Services.IIdentityServerInteractionService _interactionService;
  private readonly IIdentityAuthenticationService _authenticationService;
  private readonly IIdentityViewModelBuilder _viewModelBuilder;
  private readonly IIdentityServerModuleSettings _identityServerSettings;
  private readonly IApplicationApiService _applicationApiService;
  private readonly ILogger<ExternalController> _logger;

  public ExternalController(
    IdentityServer4.Services.IIdentityServerInteractionService interactionService,
    IIdentityAuthenticationService authenticationService,
    IIdentityViewModelBuilder viewModelBuilder,
    IIdentityServerModuleSettings identityServerSettings,
    IApplicationApiService applicationApiService,
    ILogger<ExternalController> logger)
  {
    _interactionService = interactionService;
    _authenticationService = authenticationService;
    _viewModelBuilder = viewModelBuilder;
    _identityServerSettings = identityServerSettings;
    _applicationApiService = applicationApiService;
    _logger = logger;
  }

  [HttpPost]
  public async Task<IActionResult> Login(ExternalSignInInputModel data, CancellationToken cancellationToken = default)
  {
    // Null data yields a null return URL here; every failure path below redirects to Account login
    // with the ExternalAuthenticationFailed token.
    if (!_interactionService.IsValidReturnUrl(data?.ReturnUrl))
    {
      return RedirectToAction(nameof(AccountController.Login), "Account", new { returnUrl = data?.ReturnUrl, errorMessageToken = "ExternalAuthenticationFailed" });
    }

    IdentityServer4.Models.AuthorizationRequest authorizationContext = await _interactionService.GetAuthorizationContextAsync(data.ReturnUrl);

    // The policy id is chosen per tenant of the authorization request; a missing or empty id is
    // treated as a failure.
    var viewModel = _viewModelBuilder.GetSignInPolicyId(authorizationContext?.Tenant, authorizationContext);
    if (string.IsNullOrEmpty(viewModel?.PolicyId))
    {
      return RedirectToAction(nameof(AccountController.Login), "Account", new { returnUrl = data?.ReturnUrl, errorMessageToken = "ExternalAuthenticationFailed" });
    }

    // Even with a policy, a tenant whose service access is disabled gets the Error view with the
    // ServiceAccessDisabled token instead of a challenge.
    var serviceAccess = await _viewModelBuilder.GetServiceAccessUntilAsync(authorizationContext?.Tenant, cancellationToken);
    if (serviceAccess.IsDisabled)
    {
      ErrorViewModel errorViewModel = await _viewModelBuilder.GetErrorViewModelAsync(authorizationContext, cancellationToken);
      errorViewModel.ErrorMessageToken = "ServiceAccessDisabled";
      return View("Error", errorViewModel);
    }

    // Policy B2C_1_SignIn gives scheme b2c_1_signin and a redirect to
    // …/Callback?scheme=b2c_1_signin, so Callback authenticates with the same handler and reads
    // the return URL back from Items.
    string scheme = viewModel.PolicyId.ToLower();
    return Challenge(new AuthenticationProperties()
    {
      RedirectUri = Url.Action(nameof(Callback)) + "?scheme=" + scheme,
      Items = { ["returnUrl"] = data.ReturnUrl }
    }, scheme);
  }

  [HttpGet]
  public IActionResult ResetPassword(string returnUrl)
  {
    // Throws before any URL check when no reset policy id is configured, rather than redirecting.
    if (string.IsNullOrEmpty(_identityServerSettings.AzureB2C.PasswordResetPolicyId))
    {
      throw new InvalidOperationException("Password policy is not set. Unable to start password reset flow directly.");
    }

    if (!_interactionService.IsValidReturnUrl(returnUrl))
    {
      return RedirectToAction(nameof(AccountController.Login), "Account", new { returnUrl, errorMessageToken = "ExternalAuthenticationFailed" });
    }

    string scheme = _identityServerSettings.AzureB2C.PasswordResetPolicyId.ToLower();
    return Challenge(new AuthenticationProperties()
    {
      RedirectUri = Url.Action(nameof(Callback)) + "?scheme=" + scheme,
      Items = { ["returnUrl"] = returnUrl }
    }, scheme);
  }

  [HttpGet]
  public async Task<IActionResult> Callback(string scheme, CancellationToken cancellationToken = default)
  {
    // Uses Principal and Properties directly, so the handler must have succeeded; Single throws
    // unless exactly one emails claim exists, and its value is used only in log messages.
    AuthenticateResult externalAuthenticateResult = await HttpContext.AuthenticateAsync(scheme);
    string externalSubjectId = externalAuthenticateResult.Principal.Claims.Single(x => x.Type == "emails").Value;

    string returnUrl = externalAuthenticateResult.Properties.Items["returnUrl"];
    IdentityServer4.Models.AuthorizationRequest authorizationRequest = await _interactionService.GetAuthorizationContextAsync(returnUrl);

    ImmutableArray<Claim> externalUserClaims = [.. externalAuthenticateResult.Principal.Claims];

    AuthenticateResult authenticateResult = await _authenticationService.AuthenticateExternalAsync(externalUserClaims, authorizationRequest, cancellationToken);
    if (authenticateResult.Succeeded)
    {
      // The customer profile comes back as a parameter on the returned properties, keyed by the
      // interface name.
      var customerProfile = authenticateResult.Properties.GetParameter<IIdentityCustomerProfile>(nameof(IIdentityCustomerProfile));

      // With the legal-document check disabled, a profile with no acceptance gets one recorded
      // with an empty document list; the next branch then fails on the same switch.
      if (IdentityServerSettings.Instance.Global.DisableLegalDocumentsCheck)
      {
        if (customerProfile.LegalDocumentsAccepted == null)
        {
          await _applicationApiService.AcceptLegalDocumentsAsync(
            customerProfile,
            authenticateResult.Principal.GetSubjectId(),
            [],
            cancellationToken);
        }
      }

      // The licence flow runs only when the check is on, nothing is accepted yet and the validator
      // allows the customer id claim. Otherwise control falls through to a default-scheme sign-in
      // and the Loading view, whose RedirectUrl is the return URL.
      if (!IdentityServerSettings.Instance.Global.DisableLegalDocumentsCheck &&
        customerProfile.LegalDocumentsAccepted == null &&
        new ExternalAccessValidator(_logger).IsAccessAllowedForCustomerByCustomerIdClaim(customerProfile, externalUserClaims))
      {
        await DoExternalLoginAsync(authenticateResult, returnUrl, externalUserClaims);

        _logger.LogInformation("User '{UserName}' successfully authenticated. Redirecting to license agreement flow.", authenticateResult.Principal.GetDisplayName());

        return RedirectToAction(nameof(LicenseController.Index), "License");
      }

      await HttpContext.SignInAsync(authenticateResult.Principal);

      _logger.LogInformation("User '{UserName}' successfully signed in based on external identity '{ExternalIdentity}'", authenticateResult.Principal.GetDisplayName(), externalSubjectId);

      LoadingViewModel viewModel = await _viewModelBuilder.GetLoadingViewModelAsync(authorizationRequest, customerProfile, cancellationToken);
      viewModel.RedirectUrl = returnUrl;
      return View("Loading", viewModel);
    }

    _logger.LogWarning(authenticateResult.Failure, "External authentication of '{User}' failed. Redirecting to login page...", externalSubjectId);

    // On failure the policy is looked up by tenant alone. If one exists, the user is signed out of
    // its scheme and sent to the login page with the failure message as the token; otherwise they
    // are redirected there directly.
    var signInPolicy = _viewModelBuilder.GetSignInPolicyId(authorizationRequest.Tenant, authorizationRequest: null);
    if (!string.IsNullOrEmpty(signInPolicy?.PolicyId))
    {
      return SignOut(new AuthenticationProperties()
      {
        RedirectUri = Url.Action(nameof(AccountController.Login), "Account", new { returnUrl, errorMessageToken = authenticateResult.Failure.Message })
      }, signInPolicy.PolicyId.ToLower());
    }

    return RedirectToAction(nameof(AccountController.Login), "Account", new { returnUrl, errorMessageToken = authenticateResult.Failure.Message });
  }

  #region helpers
  /// <summary>
  /// Adds a return_url claim and all external claims to the primary identity, then signs the
  /// principal into the ids.usermanagement scheme instead of the default one.
  /// </summary>
  private Task DoExternalLoginAsync(AuthenticateResult authenticateResult, string returnUrl, ImmutableArray<Claim> externalUserClaims)
  {
    ClaimsPrincipal principal = authenticateResult.Principal;
    var identity = (ClaimsIdentity)principal.Identity;

    identity.AddClaim(new Claim("return_url", returnUrl));
    identity.AddClaims(externalUserClaims);

    return HttpContext.SignInAsync("ids.usermanagement", principal);
  }
  #endregion
}
