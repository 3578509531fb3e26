/*
 * Runs interactive sign-in and sign-out for the identity server. The GET Login either redirects to
 * a SAML provider or shows the local form. The POST Login authenticates the user, then sends them
 * to a forced password change, legal documents, the use policy or a service-access check before
 * the final default-scheme sign-in. Interrupted flows sign in under ChangePasswordScheme with a
 * return_url claim, which ChangePassword reads back and later swaps for a full sign-in. Logout may
 * leave for SAML or an external sign-out and return with signOutExternal false. ResetPassword and
 * Invalidated are JSON endpoints that delegate to the profile service.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.License;
using Eldatix.TorvaNia.IdentityServer.Models;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using Eldatix.TorvaNia.IdentityServer.Services.Saml;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Account
{
	/// <summary> The account-controller. This contains all the login/logout-functions. </summary>
	[AllowAnonymous]
	public sealed class AccountController : Controller
	{
		/// <summary>
		/// Separate authentication scheme for the partial sign-in that only the ChangePassword
		/// actions accept. POST Login also uses it before redirecting to the license page.
		/// </summary>
		private const string ChangePasswordScheme = "ids.usermanagement";

		private readonly IIdentityServerInteractionService _interactionService;
		private readonly IIdentityAuthenticationService _authenticationService;
		private readonly IUserProfileService _profileService;
		private readonly IIdentityDatabaseService _databaseService;
		private readonly IIdentityViewModelBuilder _viewModelBuilder;
		/// <summary>
		/// Passed to Saml2RelayState.EncodeAsync, which stores the relay state for the SAML round
		/// trip in it.
		/// </summary>
		private readonly ICache<string> _cache;
		private readonly IIdentityServerModuleSettings _identityServerSettings;
		private readonly IApplicationApiService _applicationApiService;
		private readonly ILogger<AccountController> _logger;

		/// <summary> Initializes a new instance of the <see cref="AccountController"/> class. </summary>
		/// <param name="interactionService"> The interaction-service. </param>
		/// <param name="authenticationService"> The identity-authentication-service. </param>
		/// <param name="profileService"> The profile-service. </param>
		/// <param name="databaseService"> The database-service. </param>
		/// <param name="viewModelBuilder"> The view-model builder. </param>
		/// <param name="cache"> The cache. </param>
		/// <param name="identityServerSettings"> The identity-server settings. </param>
		/// <param name="applicationApiService"> The application-API-service. </param>
		/// <param name="logger"> The logger. </param>
		public AccountController(
			IIdentityServerInteractionService interactionService,
			IIdentityAuthenticationService authenticationService,
			IUserProfileService profileService,
			IIdentityDatabaseService databaseService,
			IIdentityViewModelBuilder viewModelBuilder,
			ICache<string> cache,
			IIdentityServerModuleSettings identityServerSettings,
			IApplicationApiService applicationApiService,
			ILogger<AccountController> logger)
		{
			_interactionService = interactionService;
			_authenticationService = authenticationService;
			_profileService = profileService;
			_databaseService = databaseService;
			_viewModelBuilder = viewModelBuilder;
			_cache = cache;
			_identityServerSettings = identityServerSettings;
			_applicationApiService = applicationApiService;
			_logger = logger;
		}

		/// <summary> Shows the login view. </summary>
		[HttpGet]
		public async Task<IActionResult> Login(string returnUrl, string errorMessageToken = null, CancellationToken cancellationToken = default)
		{
			// Check if authentication context exists
			AuthorizationRequest authorizationRequest = await _interactionService.GetAuthorizationContextAsync(returnUrl);

			// Create local login view model
			LoginViewModel viewModel = await _viewModelBuilder.GetLoginViewModelAsync(authorizationRequest, cancellationToken);

			// Check if we are in the context of an authorization request and have to use identity-provider, otherwise show login view if it not already was chosen via return url
			if (viewModel.AuthenticationType != AuthenticationType.ExternalProvider)
			{
				// Check IS profile settings
				ISamlSettings samlSettings = await _profileService.GetSamlSettingsAsync(authorizationRequest?.Tenant, cancellationToken);
				// A null settings object counts as SAML disabled. This branch is only reached when
				// the view model has not already chosen an external provider.
				if (samlSettings?.IsSamlEnabled ?? false)
				{
					// The consumer URL is built from the configured consumer URL plus returnUrl,
					// so the assertion handler can resume the pending authorization request.
					var request = new Saml2AuthRequest(samlSettings.EntityId, Saml2AuthRequest.BuildConsumeUrl(samlSettings.LoginConsumerUrl, returnUrl));
					// The relay state is encoded through the cache from returnUrl and sent
					// alongside the request to the provider's login URL.
					string relayState = await Saml2RelayState.EncodeAsync(_cache, returnUrl);

					return Redirect(request.GetRedirectUrl(samlSettings.LoginUrl, relayState));
				}
			}

			viewModel.ReturnUrl = returnUrl;
			// A token passed in the query wins. Otherwise the token the builder set is kept.
			viewModel.ErrorMessageToken = errorMessageToken ?? viewModel.ErrorMessageToken;

			ViewBag.AppLogoImage = viewModel.AppLogoImage;
			ViewBag.CustomerImage = viewModel.CustomerImage;

			return View(viewModel);
		}

		/// <summary> Handles postback by login view. </summary>
		/// <param name="model"> The local login input model. </param>
		[ValidateAntiForgeryToken]
		[HttpPost]
		public async Task<IActionResult> Login(LoginInputModel model, CancellationToken cancellationToken = default)
		{
			AuthenticateResult authenticateResult;
			AuthorizationRequest authorizationRequest = await _interactionService.GetAuthorizationContextAsync(model.ReturnUrl);

			// On success, the user and customer profiles come back inside the result's Properties
			// and are read below by interface name.
			authenticateResult = await _authenticationService.AuthenticateLocalAsync(model, authorizationRequest, cancellationToken);

			if (authenticateResult.Succeeded)
			{
				// Both profiles are dereferenced below without null checks, so a succeeded result
				// must carry both.
				IIdentityUserProfile userProfile = authenticateResult.Properties.GetParameter<IIdentityUserProfile>(nameof(IIdentityUserProfile));
				IIdentityCustomerProfile customerProfile = authenticateResult.Properties.GetParameter<IIdentityCustomerProfile>(nameof(IIdentityCustomerProfile));

				// Special handling for customers that have signed in before disabling legal document acceptance
				if (IdentityServerSettings.Instance.Global.DisableLegalDocumentsCheck)
				{
					// With the legal check disabled globally, a customer with no recorded
					// acceptance gets an acceptance stored with an empty document list.
					if (customerProfile.LegalDocumentsAccepted == null)
					{
						// Give backwards compatibility as if legal documents already have been accepted
						await _applicationApiService.AcceptLegalDocumentsAsync(customerProfile, authenticateResult.Principal.GetSubjectId(), Array.Empty<string>(), cancellationToken);
					}
				}

				// Check if it is necessary to reset password, because of blocking or reset _during next login_
				if (userProfile.UserType != UserType.Service && (userProfile.ResetPasswordDuringNextLogin || userProfile.IsPasswordMatching(model.Password) == PasswordMatchingType.MatchingTemporary))
				{
					// Service users are never forced. Others are sent here when flagged for reset
					// or when the typed password matches a temporary one. The partial sign-in is
					// what authorizes the ChangePassword actions.
					await SignInForPasswordChangeAsync();

					_logger.LogInformation("User '{UserName}' successfully authenticated. Redirecting to change password page.", authenticateResult.Principal.GetDisplayName());
					return RedirectToAction(nameof(ChangePassword));
				}

				// Check if it is necessary to use the terms screen
				if (!IdentityServerSettings.Instance.Global.DisableLegalDocumentsCheck)
				{
					// Only on-premise customers with no recorded acceptance go to the license
					// page. Cloud customers pass straight through.
					if (customerProfile.LegalDocumentsAccepted == null && _identityServerSettings.Connectivity.IsOnPremise)
					{
						// The license detour reuses the same partial sign-in, so no full session
						// cookie exists yet.
						await SignInForPasswordChangeAsync();

						_logger.LogInformation("User '{UserName}' successfully authenticated. Redirecting to license page for legal documents.", authenticateResult.Principal.GetDisplayName());
						// The controller name is made by stripping "Controller", e.g.
						// "LicenseController" becomes "License".
						return RedirectToAction(nameof(LicenseController.Index), nameof(LicenseController).Replace("Controller", string.Empty));
					}
				}

				// Check if it is necessary to use the AUP screen
				if (userProfile.UserType != UserType.Service && !userProfile.IsUsePolicyAccepted)
				{
					// The checks run in order: password change, legal documents, use policy. Each
					// one returns, so a user meets only the first unmet requirement per attempt.
					await SignInForPasswordChangeAsync();

					_logger.LogInformation("User '{UserName}' successfully authenticated. Redirecting to license page for acceptable use policy.", authenticateResult.Principal.GetDisplayName());
					return RedirectToAction(nameof(LicenseController.Index), nameof(LicenseController).Replace("Controller", string.Empty));
				}

				// Check service user
				if (userProfile.UserType == UserType.Service)
				{
					// Allow service accounts support access when expired
					if (userProfile.Id != "AccessControl.User.Support" && await _profileService.IsServiceAccessDisabledAsync(customerProfile, cancellationToken))
					{
						// The support account id is exempt. Any other service user of a customer
						// with service access disabled gets the error view and is never signed in.
						_logger.LogInformation("User '{UserName}' successfully authenticated but is blocked.", authenticateResult.Principal.GetDisplayName());

						ErrorViewModel errorViewModel = await _viewModelBuilder.GetErrorViewModelAsync(authorizationRequest, cancellationToken);
						errorViewModel.ErrorMessageToken = "ServiceAccessDisabled";
						errorViewModel.ReturnUrl = model.ReturnUrl;

						return View("Error", errorViewModel);
					}
				}

				//Sign in user
				await HttpContext.SignInAsync(authenticateResult.Principal);

				// This default-scheme sign-in is the only point in POST Login that issues the full
				// session.
				_logger.LogInformation("User '{UserName}' successfully signed in", authenticateResult.Principal.GetDisplayName());

				// Create a login model which triggers the login request. For background and motivation see also the comment at the recirect-method/view.
				LoadingViewModel loadingViewModel = await _viewModelBuilder.GetLoadingViewModelAsync(authorizationRequest, customerProfile, cancellationToken);
				// The loading view navigates to the posted return URL to continue the
				// authorization request.
				loadingViewModel.RedirectUrl = model.ReturnUrl;

				ViewBag.CustomerImage = loadingViewModel.CustomerImage;

				return View("Loading", loadingViewModel);
			}
			else
			{
				// On failure the login form is rebuilt, and the failure message is used as the
				// error token.
				LoginViewModel viewModel = await _viewModelBuilder.GetLoginViewModelAsync(authorizationRequest, cancellationToken);

				// Create local login view model and set the error message
				viewModel.ErrorMessageToken = authenticateResult.Failure.Message;
				viewModel.ReturnUrl = model.ReturnUrl;

				ViewBag.AppLogoImage = viewModel.AppLogoImage;
				ViewBag.CustomerImage = viewModel.CustomerImage;

				return View(viewModel);
			}

			// Captures authenticateResult and model. It mutates the principal in place by adding a
			// return_url claim, then signs in under ChangePasswordScheme. ChangePassword later
			// reads this claim with Single, so exactly one must exist.
			Task SignInForPasswordChangeAsync()
			{
				ClaimsPrincipal principal = authenticateResult.Principal;
				((ClaimsIdentity)principal.Identity).AddClaim(new Claim("return_url", model.ReturnUrl));
				return HttpContext.SignInAsync(ChangePasswordScheme, principal);
			}
		}

		/// <summary> Show logout page. </summary>
		[Authorize]
		[HttpGet]
		public async Task<IActionResult> Logout(string logoutId, bool signOutExternal = true, CancellationToken cancellationToken = default)
		{
			LogoutRequest logoutRequest = await _interactionService.GetLogoutContextAsync(logoutId);
			// Both values are null for an anonymous user or when the claims are absent.
			string shortName = User?.Claims.FirstOrDefault(x => x.Type == "cust_name")?.Value;
			string idp = User?.Claims.FirstOrDefault(x => x.Type == "idp")?.Value;

			// Only SAML users with a configured logout URL leave here. The relay state carries
			// logoutId with a null return URL, and no local sign-out happens in this branch before
			// the redirect.
			if (signOutExternal && idp == "saml")
			{
				ISamlSettings samlSettings = await _profileService.GetSamlSettingsAsync(shortName, cancellationToken);
				if (!string.IsNullOrWhiteSpace(samlSettings.LogoutUrl))
				{
					_logger.LogInformation("Signing out SAML user {UserName} from customer {ShortName}.", logoutRequest.SubjectId, shortName);

					// The e-mail for the SAML logout request is looked up by subject id and
					// customer short name.
					IIdentityUserProfile user = _databaseService.GetUserProfile(logoutRequest.SubjectId, shortName);
					var request = new Saml2LogoutRequest(samlSettings.EntityId, user.Email);
					string relayState = await Saml2RelayState.EncodeAsync(_cache, null, logoutId);
					return Redirect(request.GetRedirectUrl(samlSettings.LogoutUrl, relayState));
				}
			}

			if (User?.Identity?.IsAuthenticated == true)
			{
				if (signOutExternal)
				{
					// for Okta users
					if (logoutRequest.SubjectId?.Contains("Okta") == true)
					{
						// Subjects whose id contains the checked marker are signed out of the
						// scheme named by the lower-cased policy id. RedirectUri returns to Logout
						// with signOutExternal false, so the second pass skips the external steps
						// and performs the local sign-out.
						_logger.LogInformation("Signing out external user {UserName} from customer {ShortName}.", logoutRequest.SubjectId, shortName);

						ExternalSignInViewModel user = _viewModelBuilder.GetSignInPolicyId(shortName, null);
						if (!string.IsNullOrEmpty(user?.PolicyId))
						{
							return SignOut(new AuthenticationProperties
							{
								RedirectUri = Url.Action(nameof(Logout), new { logoutId, signOutExternal = false })
							}, user.PolicyId.ToLower());
						} else
						{
							// Without a policy id the user falls through to the local sign-out
							// only.
							_logger.LogWarning("Signing out external user {UserName} failed because of missing signin policy for customer {ShortName}.", logoutRequest.SubjectId, shortName);
						}
					}
				}

				// Default-scheme sign-out, reached only for authenticated users.
				await HttpContext.SignOutAsync();
				_logger.LogInformation("User '{UserName}' sucessfully signed out", logoutRequest.SubjectId);
			}

			// The logged-out view is built even when nobody was signed in.
			LoggedOutViewModel viewModel = await _viewModelBuilder.GetLoggedOutViewModelAsync(shortName, logoutRequest, cancellationToken);
			ViewBag.CustomerImage = viewModel.CustomerImage;

			return View("LoggedOut", viewModel);
		}

		/// <summary> Resets the password. </summary>
		[HttpPost]
		public async Task<IActionResult> ResetPassword([FromBody] ResetPasswordInputModel model, CancellationToken cancellationToken = default)
		{
			// Check if model is valid
			if (!ModelState.IsValid)
			{
				return BadRequest(ModelState);
			}

			// Request reset of password
			try
			{
				// A 429 from the service is passed on as 429. Any other exception becomes a 400
				// carrying its message.
				await _profileService.ResetPasswordAsync(model.ShortName, model.UserName, model.Email, cancellationToken);
			} catch (Exception ex) when (ex is HttpRequestException { StatusCode: HttpStatusCode.TooManyRequests })
			{
				return StatusCode((int)HttpStatusCode.TooManyRequests, new { ex.Message });
			} catch (Exception ex)
			{
				return BadRequest(new { ex.Message });
			}

			return Ok();
		}

		/// <summary> Change Password. </summary>
		[Authorize(AuthenticationSchemes = ChangePasswordScheme)]
		[HttpGet]
		public async Task<IActionResult> ChangePassword(CancellationToken cancellationToken = default)
		{
			// Single throws if the claim is missing or duplicated. It exists only in the partial
			// sign-in created by POST Login.
			string returnUrl = User.Claims.Single(x => x.Type == "return_url").Value;

			AuthorizationRequest authorizationRequest = await _interactionService.GetAuthorizationContextAsync(returnUrl);
			ChangePasswordViewModel viewModel = await _viewModelBuilder.GetChangePasswordViewModelAsync(authorizationRequest, cancellationToken);
			viewModel.ReturnUrl = returnUrl;

			ViewBag.CustomerImage = viewModel.CustomerImage;

			return View(viewModel);
		}

		/// <summary> Change password. </summary>
		[Authorize(AuthenticationSchemes = ChangePasswordScheme)]
		[HttpPost]
		public async Task<IActionResult> ChangePassword(ChangePasswordInputModel model, CancellationToken cancellationToken = default)
		{
			if (!ModelState.IsValid)
			{
				return BadRequest(ModelState);
			}

			string userName = User.GetSubjectId();
			// Any result other than "confirmed" cancels the change.
			if (model.Result != "confirmed")
			{
				_logger.LogInformation("User '{UserName}' cancelled required password change, signing out and redirecting to {Url}.", userName, model.Url);

				// Read before signing out and used as the login target if the posted URL is
				// rejected.
				string pendingReturnUrl = User.Claims.FirstOrDefault(x => x.Type == "return_url")?.Value;

				// Sign out the user due to the stateful nature of identity server
				await HttpContext.SignOutAsync(ChangePasswordScheme);

				// The redirect goes to model.Url only if it is local or accepted by the
				// interaction service. Otherwise the user goes back to login with the pending
				// return URL.
				if (Url.IsLocalUrl(model.Url) || _interactionService.IsValidReturnUrl(model.Url))
				{
					return Redirect(model.Url);
				}

				_logger.LogWarning("Redirect URL {Url} is neither local nor a valid return URL, redirecting to the login page instead.", model.Url);
				return RedirectToAction(nameof(Login), new { returnUrl = pendingReturnUrl });
			}

			_logger.LogInformation("User '{UserName}' password is about to be changed", userName);

			// Clone the principal because change password is using signout internally, which removes the claims too
			ClaimsPrincipal principal = User.Clone();
			// The claim is kept so its value can still be used after the password change.
			Claim returnUrlClaim = User.Claims.Single(x => x.Type == "return_url");
			string shortName = User.Claims.Single(x => x.Type == "cust_name").Value;

			// Get authorization request here before password is changed, because password change must happen before the redirect and it would no longer be possible to parse the return URL
			AuthorizationRequest authorizationRequest = await _interactionService.GetAuthorizationContextAsync(returnUrlClaim.Value);

			// Change password
			IIdentityUser user = null;

			try
			{
				// On failure the exception message is parsed for an error token and placeholders,
				// and the form is shown again.
				user = await _profileService.ChangePasswordAsync(shortName, userName, model.Password, cancellationToken);
			} catch (Exception ex)
			{
				_logger.LogDebug("Changing of the password for user '{UserName} failed, returning back to the password change screen.'", userName);

				// A non-JSON message becomes the token itself; see
				// ParseChangePasswordErrorResponse.
				ValidationMessage validationResult = ParseChangePasswordErrorResponse(ex.Message);
				ChangePasswordViewModel viewModel = await _viewModelBuilder.GetChangePasswordViewModelAsync(authorizationRequest, cancellationToken);
				viewModel.ReturnUrl = returnUrlClaim.Value;
				viewModel.ErrorMessageToken = validationResult.Error.Message;
				viewModel.PlaceHolders = validationResult.Error.PlaceHolders;
				ViewBag.CustomerImage = viewModel.CustomerImage;

				return View(viewModel);
			}

			// Check service user
			if (user?.UserType != UserType.Service)
			{
				// Check if it is necessary to use the AUP screen
				if (user?.IsUsePolicyAccepted == false)
				{
					// A null user passes both checks: UserType compares unequal to Service, but
					// IsUsePolicyAccepted == false is false. Such a user therefore falls through
					// to sign-in. On this redirect the partial session is left in place for the
					// license page.
					_logger.LogInformation("User '{UserName}' successfully authenticated. Redirecting to license page for acceptable use policy.", user.Name);
					return RedirectToAction(nameof(LicenseController.Index), nameof(LicenseController).Replace("Controller", string.Empty));
				}
			}

			// Swaps the partial session for a full one. It signs out of the change-password
			// scheme, removes return_url from the cloned principal, then signs in under the
			// default scheme.
			await HttpContext.SignOutAsync(ChangePasswordScheme);
			var principalIdentity = (ClaimsIdentity)principal.Identity;
			principalIdentity.RemoveClaim(principalIdentity.FindFirst("return_url"));

			await HttpContext.SignInAsync(principal);

			// Create a login model which triggers the login request. For background and motivation see also the comment at the recirect-method/view.
			LoadingViewModel loadingViewModel = await _viewModelBuilder.GetLoadingViewModelAsync(authorizationRequest, null, cancellationToken);
			loadingViewModel.RedirectUrl = returnUrlClaim.Value;

			return View("Loading", loadingViewModel);
		}

		/// <summary> Gets the sign-ins that were invalidated since the given time. </summary>
		/// <param name="from"> From. </param>
		/// <returns> The invalidated sign-ins. </returns>
		[HttpGet]
		public async Task<IActionResult> Invalidated(DateTimeOffset from)
		{
			if (!ModelState.IsValid)
			{
				return BadRequest(ModelState);
			}

			var results = await _profileService.GetInvalidatedAsync(from, HttpContext.RequestAborted);
			// Item1 becomes SignoutId. LastLogin is Item3 when Item4 is false, otherwise Item2,
			// with the default DateTimeOffset when Item2 is null. For example, Item4 true and
			// Item2 null give the default value.
			var invalidated = results.Select(x => new { SignoutId = x.Item1, LastLogin = !x.Item4 ? x.Item3 : x.Item2.GetValueOrDefault() }).ToArray();
			return Ok(invalidated);
		}

		/// <summary>
		/// Parses the change password error response.
		/// </summary>
		/// <param name="response">The raw response string.</param>
		private ValidationMessage ParseChangePasswordErrorResponse(string response)
		{
			try
			{
				// Only text starting with "{" is tried as JSON. Parse errors, including those from
				// a null response, are swallowed by the catch.
				if (response.StartsWith("{"))
				{
					return JsonConvert.DeserializeObject<ValidationMessage>(response);
				}
			} catch
			{
				// Skip error if parsing failed
			}

			// The fallback wraps the raw text as the message, so the caller always gets a non-null
			// Error.
			return new ValidationMessage { Error = new() { Message = response } };
		}
	}
}
