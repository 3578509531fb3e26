/*
 * Handles the browser side of SAML 2 sign-in against a tenant's external identity provider.
 * LoginCallback finds the tenant through the IdentityServer authorization context of returnUrl and
 * loads that customer's SAML settings. It checks the posted response against the configured
 * certificate thumbprint, maps it to a local user, and then either signs the user in locally or
 * redirects to the provider's logout. On that logout path, returnUrl and a true flag are encoded
 * through the relay-state cache. LogoutCallback decodes that entry to show an error, restart login
 * or continue the local logout. A separate action serves a signing certificate embedded in the
 * assembly.
 */
using IdentityServer4.Extensions;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Services.Saml;
using System;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account
{
	/// <summary>
	/// All actions accept anonymous requests, because the callbacks arrive from the external
	/// provider before any local session exists.
	/// </summary>
	[AllowAnonymous]
	public sealed class SamlController : Controller
	{
		private readonly IUserProfileService _profileService;
		private readonly IIdentityServerInteractionService _interactionService;
		private readonly IIdentityAuthenticationService _authenticationService;
		private readonly IIdentityDatabaseService _databaseService;
		private readonly IIdentityViewModelBuilder _viewModelBuilder;
		/// <summary>
		/// Backs Saml2RelayState, which encodes relay-state data through this cache on the way out
		/// and decodes it when the provider calls back.
		/// </summary>
		private readonly ICache<string> _cache;
		private readonly ILogger<AccountController> _logger;

		public SamlController(
			IUserProfileService profileService,
			IIdentityAuthenticationService authenticationService,
			IIdentityServerInteractionService interactionService,
			IIdentityDatabaseService databaseService,
			IIdentityViewModelBuilder viewModelBuilder,
			ICache<string> cache,
			ILogger<AccountController> logger)
		{
			_profileService = profileService;
			_authenticationService = authenticationService;
			_databaseService = databaseService;
			_interactionService = interactionService;
			_viewModelBuilder = viewModelBuilder;
			_cache = cache;
			_logger = logger;
		}

		/// <summary>
		/// Callback that is called by the external IDP server after successfull local logout. 
		/// Reads the Saml2 response and the relay state. Shows an error if the user validation failed,
		/// otherwise redirects to the local login or logout.
		/// </summary>
		/// <param name="SAMLResponse">The response content sent from the external IDP server.</param>
		/// <param name="RelayState">The ID in the relay state cache identifying the logout shortname/tenant.</param>
		public async Task<IActionResult> LogoutCallback(string SAMLResponse, string RelayState, string Signature, string SigAlg, CancellationToken cancellationToken = default)
		{
			var samlResponse = new Saml2LogoutResponse(SAMLResponse);

			// The decoded entry may be null, as the null-conditional checks show; then neither
			// branch matches, and the final redirect gets a null logoutId.
			var relayStateCacheData = await Saml2RelayState.DecodeAsync(_cache, RelayState);

			// Comparing with true makes a missing entry or an unset flag fall through to the
			// redirects. A set flag shows the NonExistingLocalUser error and keeps the stored
			// return URL.
			if (relayStateCacheData?.UserValidationFailure == true)
			{
				var context = await _interactionService.GetAuthorizationContextAsync(relayStateCacheData?.ReturnUrl);
				var viewModel = await _viewModelBuilder.GetErrorViewModelAsync(context, cancellationToken);
				viewModel.ErrorMessageToken = "NonExistingLocalUser";
				viewModel.ReturnUrl = relayStateCacheData.ReturnUrl;
				return View("Error", viewModel);
			}

			// A stored return URL without the failure flag restarts the login at Account/Login.
			// Otherwise Account/Logout continues with the stored logoutId and
			// triggerExternalSignout set to false.
			if (!string.IsNullOrEmpty(relayStateCacheData?.ReturnUrl))
			{
				return RedirectToAction("Login", "Account", new { relayStateCacheData.ReturnUrl });
			}

			return RedirectToAction("Logout", "Account", new { logoutId = relayStateCacheData?.LogoutId, triggerExternalSignout = false });
		}

		/// <summary>
		/// Callback that is called by the external IDP server after successfull authentication. 
		/// Reads the Saml2 response, extracts a user identifier and validates the certificate thumbprint of the tenant.
		/// If a matching local user exists, a user session is created in the SS auth service.
		/// </summary>
		public async Task<IActionResult> LoginCallback(string returnUrl = null, string relayState = null, CancellationToken cancellationToken = default)
		{
			// The tenant is known only through the authorization context of returnUrl, so without
			// it no SAML settings can be chosen.
			if (string.IsNullOrWhiteSpace(returnUrl))
			{
				_logger.LogWarning("Authentication failed due to missing returnUrl necessary to identify tenant.");
				var v = _viewModelBuilder.GetErrorViewModel("ExternalLoginFailed");
                return View("Error", v);
            }

			var ssAuthorizationContext = await _interactionService.GetAuthorizationContextAsync(returnUrl);

			// A null context gives a null tenant. Both that case and an unknown tenant end with
			// the ExternalLoginFailed error.
			var customer = _databaseService.GetCustomerProfile(ssAuthorizationContext?.Tenant);
			if (customer == null)
			{
				_logger.LogWarning("Customer {ShortName} not found in database", ssAuthorizationContext?.Tenant);
				return View("Error", _viewModelBuilder.GetErrorViewModel("ExternalLoginFailed"));
			}

			var samlSettings = await _profileService.GetSamlSettingsAsync(customer.ShortName, cancellationToken);

			// The response is read from the posted form body, so this callback expects the
			// provider to POST it.
			var samlResponse = new Saml2Response(Request.Form["SAMLResponse"]);

			// NameID is treated as the user's email and ObjectID as an external ID; both feed the
			// user lookup and the logout request.
			var userEmail = samlResponse.GetNameID();
			var samlObjectId = samlResponse.GetObjectID();

			// Only responses that pass the check against the tenant's certificate thumbprint reach
			// local sign-in. All others fall through to the provider logout at the end.
			if (samlResponse.IsValid(samlSettings.CertificateThumbprint))
			{
				// Adds SAMLUserAuthenticated=1 to the context that goes to AuthenticateLocalAsync,
				// whose input carries no password. The null-forgiving operator assumes returnUrl
				// still resolves to a context.
				var samlAuthorizationRequest = await _interactionService.GetAuthorizationContextAsync(returnUrl);
				samlAuthorizationRequest!.Parameters.Add("SAMLUserAuthenticated", "1");

                // The lookup receives the external ID first, then the email, and is scoped to this
                // customer's short name.
                var userProfile = _profileService.GetUserForEmailOrExternalId(samlObjectId, userEmail, customer.ShortName);

				if (userProfile == null)
				{
					_logger.LogInformation("User '{UserEmail}' does not exitst. Redirecting to external IDP logout.", userEmail);
                  
					// An unknown user is also signed out at the provider, and the relay state
					// carries returnUrl back to LogoutCallback.
					var logoutRequest = new Saml2LogoutRequest(samlSettings.EntityId, userEmail);
					var encodedRelayState = await Saml2RelayState.EncodeAsync(_cache, returnUrl, null, true);
					return Redirect(logoutRequest.GetRedirectUrl(samlSettings.LogoutUrl, encodedRelayState));
				}

				var input = new LoginInputModel()
				{
					ReturnUrl = returnUrl,
					Username = userProfile.Name,
					Password = null
				};

				var authenticateResult = await _authenticationService.AuthenticateLocalAsync(input, samlAuthorizationRequest, cancellationToken);
				
				((ClaimsIdentity)authenticateResult.Principal?.Identity)?.AddClaim(new Claim("idp", "saml"));
				
				// The idp=saml claim is added before this check, so every sign-in below carries
				// it.
				if (authenticateResult.Succeeded)
				{
					_logger.LogInformation("User '{UserName}' successfully signed in based on external identity '{ExternalIdentity}'", authenticateResult.Principal.GetDisplayName(), userEmail);
					
					// Users who have not accepted the use policy skip the default sign-in. Their
					// principal is signed into ids.usermanagement with a return_url claim, and
					// they are sent to License/Index.
					if (!userProfile.IsUsePolicyAccepted)
					{
						await StoreReturnUrlInContextAsync(returnUrl, authenticateResult);
						_logger.LogInformation("User '{UserName}' successfully authenticated. Redirecting to license page for acceptable use policy.", userProfile.Name);
						return RedirectToAction("Index", "License");
					}

					// Signs in with the default scheme, then reads the customer profile that
					// authentication placed in its properties under the IIdentityCustomerProfile
					// key.
					await HttpContext.SignInAsync(authenticateResult.Principal);
					var customerProfile = authenticateResult.Properties.GetParameter<IIdentityCustomerProfile>("IIdentityCustomerProfile");

					var viewModel = await _viewModelBuilder.GetLoadingViewModelAsync(samlAuthorizationRequest, customerProfile, cancellationToken);
                    // The loading view is given returnUrl as its redirect target.
                    viewModel.RedirectUrl = returnUrl;
					return View("Loading", viewModel);
				}
				else
				{
					// Local authentication failed even though the assertion was valid and a
					// profile was found; the same NonExistingLocalUser error as LogoutCallback is
					// shown.
					_logger.LogWarning(authenticateResult.Failure, "Authentication of '{User}' failed.", userEmail);
                    
					var viewModel = await _viewModelBuilder.GetErrorViewModelAsync(samlAuthorizationRequest, cancellationToken);
					viewModel.ErrorMessageToken = "NonExistingLocalUser";
					viewModel.ReturnUrl = returnUrl;
					return View("Error", viewModel);
				}
			}

			// Reached only after a failed thumbprint check. The logged value is the tenant and
			// email joined by a colon, followed by the same provider-logout redirect as the
			// unknown-user path.
			_logger.LogInformation("Thumbprint validation failed for user '{UserEmail}'.", ssAuthorizationContext?.Tenant + ":" + userEmail);
			var logout = new Saml2LogoutRequest(samlSettings.EntityId, userEmail);
			var logoutRelayState = await Saml2RelayState.EncodeAsync(_cache, returnUrl, null, true);
			return Redirect(logout.GetRedirectUrl(samlSettings.LogoutUrl, logoutRelayState));
		}

		/// <summary>
		/// Endpoint to download SAML signing certificate 
		/// </summary>
		public IActionResult DownloadSamlSigningCertificate()
		{
			// The resource name is the Saml2Signature namespace plus .SamlSigning.crt, looked up
			// in this controller's assembly; a missing resource returns 404.
			var resource = GetType().Assembly.GetManifestResourceStream(typeof(Saml2Signature).Namespace + ".SamlSigning.crt");
			if (resource == null)
			{
				return NotFound();
			}

			// File takes ownership of the stream and disposes it after writing the download.
			return File(resource, "application/octet-stream", "SamlSigning.crt");
		}

		/// <summary>
		/// Adds returnUrl as a return_url claim to the principal's identity in place, then signs
		/// that principal into the ids.usermanagement scheme rather than the default one.
		/// </summary>
		private async Task StoreReturnUrlInContextAsync(string returnUrl, AuthenticateResult authenticateResult)
		{
			var claimsPrincipal = authenticateResult.Principal;
			var claimsIdentity = (ClaimsIdentity)claimsPrincipal.Identity;
			claimsIdentity.AddClaim(new Claim("return_url", returnUrl));
			await HttpContext.SignInAsync("ids.usermanagement", claimsPrincipal);
		}
	}
}
