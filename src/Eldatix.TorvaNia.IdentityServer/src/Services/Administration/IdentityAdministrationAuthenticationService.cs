/*
 * Authenticates administration users who arrive through an external identity provider and tightens
 * the shared base authentication rules for this audience. AuthenticateExternalAsync resolves the
 * customer from the request's tenant and runs the customer checks. It then checks customer access
 * from the claims, finds or creates the matching user, authenticates that user and applies the
 * retry policy. The overridden AuthenticateCustomerAsync, AuthenticateUserAsync and
 * UpdateRetryPolicyAsync hook into that sequence. Every attempt that gets past the customer lookup
 * is recorded as a login event, whatever its outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using IdentityServer4.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Configuration.Clients;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.Account;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Services.Administration
{
    /// <summary>
    /// Used both through its own external entry point and through the base class's hooks, which
    /// this class overrides.
    /// </summary>
    internal sealed class IdentityAdministrationAuthenticationService : IdentityAuthenticationService, IIdentityAuthenticationService
    {
        /// <summary>
        /// Kept under its administration-specific type for service user creation and login event
        /// recording; the same instance also goes to the base constructor.
        /// </summary>
        private readonly IAdministrationApplicationApiService _applicationApiService;

        public IdentityAdministrationAuthenticationService(IIdentityDatabaseService databaseService, IAdministrationApplicationApiService applicationApiService, IIdentityServerModuleSettings settings, ILogger<IdentityAuthenticationService> logger) : base(databaseService, applicationApiService, settings, logger)
        {
            _applicationApiService = applicationApiService;
        }

        /// <summary>
        /// The four locals are declared outside the try so the finally block can still report
        /// whichever customer, user and result were reached before a return or an exception.
        /// </summary>
        public async Task<AuthenticateResult> AuthenticateExternalAsync(IReadOnlyCollection<Claim> externalIdentityClaims, AuthorizationRequest authorizationRequest, CancellationToken cancellationToken)
        {
            AuthenticateResult authenticateResult = null;
            IIdentityCustomerProfile customer = null;
            IIdentityUserProfile user = null;

            // A null tenant gives a null short name, and the customer lookup below then decides
            // the outcome.
            var shortName = authorizationRequest.Tenant?.ToLower();
            // These lookups sit outside the try, so when two claims share a type, SingleOrDefault
            // throws straight to the caller and no login event is written.
            var userEmail = externalIdentityClaims.SingleOrDefault(x => x.Type == "emails")?.Value;
            var givenName = externalIdentityClaims.SingleOrDefault(x => x.Type == ClaimTypes.GivenName)?.Value;
            var familyName = externalIdentityClaims.SingleOrDefault(x => x.Type == ClaimTypes.Surname)?.Value;

            try
            {
                var preferredLocale = externalIdentityClaims.SingleOrDefault(x => x.Type == ClaimTypes.Country)?.Value;

                // Everything from here on is inside the try, so a failing lookup or API call
                // becomes AuthenticateResult.Fail(ex) rather than an exception for the caller.
                customer = DatabaseService.GetCustomerProfile(shortName);
                if (customer == null)
                {
                    Logger.LogWarning("Unable to externaly authenticate user '{UserName}' because customer '{ShortName}' does not exist", userEmail, shortName);
                    return authenticateResult = AuthenticateResult.Fail("CustomerNotAvailable");
                }

                // The administration options type carries the external claims, which sends the
                // override below down its claim-based legal documents branch; a non-null result
                // means a customer check rejected the login.
                var authenticationResult = await AuthenticateCustomerAsync(new AdministrationAuthenticateCustomerOptions
                {
                    Profile = customer,
                    AuthorizationRequest = authorizationRequest,
                    ExternalIdentityClaims = externalIdentityClaims
                });
                if (authenticationResult is not null)
                {
                    return authenticateResult = authenticationResult;
                }

                // This claim-based access check runs only after the customer-level checks have
                // passed.
                if (!new ExternalAccessValidator(Logger).IsAccessAllowedForCustomer(customer, externalIdentityClaims))
                {
                    Logger.LogWarning("Unable to externaly authenticate user '{UserName}' because the user does not have access to this customer '{ShotName}'", userEmail, shortName);
                    return authenticateResult = AuthenticateResult.Fail("UserHasNoAccessToThisInstallation");
                }

                // A missing user is provisioned once through the application API and then read
                // again, so user data always comes from the database.
                user = DatabaseService.GetExternalUserProfile(userEmail, shortName);
                if (user == null)
                {
                    Logger.LogInformation("User for external identity '{Email}' does not exist yet. Creating...", userEmail);

                    // The service user name is a fixed prefix plus a new GUID, so each created
                    // user gets a distinct name while the email stays the lookup key.
                    await _applicationApiService.CreateServiceUserAsync($"Okta.{Guid.NewGuid()}", userEmail, givenName, familyName, preferredLocale, customer, cancellationToken);
                    user = DatabaseService.GetExternalUserProfile(userEmail, shortName);
                }

                // The override below requires a successful base result and an administrator or
                // admin portal flag.
                authenticateResult = await AuthenticateUserAsync(authorizationRequest, user, customer, new LoginInputModel { Username = user.Name, Password = "secret" });

                if (user is not null)
                {
                    Logger.LogDebug("Checking of the retry policy for user '{UserName}' (customer '{ShortName}')", user?.Name, shortName);

                    // A false answer replaces even a successful result with AccountLocked, so the
                    // retry policy has the final word.
                    var shallBeEnabled = await UpdateRetryPolicyAsync(authorizationRequest, user, customer, authenticateResult, cancellationToken);
                    if(!shallBeEnabled)
                    {
                        authenticateResult = AuthenticateResult.Fail("AccountLocked");
                    }
                }

                return authenticateResult;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, "External authentication of user '{UserName}' for customer '{Customer} failed'", userEmail, shortName);

                return authenticateResult = AuthenticateResult.Fail(ex);
            }
            finally
            {
                // The event is skipped only when no customer was resolved. Name fields fall back
                // to the claim values when no user was loaded.
                if (customer is not null)
                {
                    await _applicationApiService.CreateLoginEventAsync(customer, user?.Name ?? userEmail, GetFullName(user?.FirstName ?? givenName, user?.LastName ?? familyName, userEmail), authenticateResult, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Example: ("X", "Y", email) gives "X Y"; (null, "Y", email) gives "Y"; ("X", null, email)
        /// gives the email, because a first name alone is never used.
        /// </summary>
        private string GetFullName(string firstName, string surName, string fallback)
        {
            if (!String.IsNullOrEmpty(firstName) && !String.IsNullOrEmpty(surName))
            {
                return firstName + " " + surName;
            }

            if (!String.IsNullOrEmpty(surName))
                return surName;

            return fallback;
        }

        /// <summary>
        /// A null return means no objection. The base checks run first, and any result they give
        /// wins.
        /// </summary>
        protected override async Task<AuthenticateResult> AuthenticateCustomerAsync(AuthenticateCustomerOptions options)
        {
            var authenticationResult = await base.AuthenticateCustomerAsync(options);
            if(authenticationResult is not null)
            {
                return authenticationResult;
            }

            // In the external flow, a customer without accepted legal documents is still allowed
            // when the claims pass the customer-id check. Both branches are skipped when the
            // global setting disables the check.
            if (options is AdministrationAuthenticateCustomerOptions administrationOptions)
            {
                //force external authentication flow to validate if the user has specified the customer in the "customer" claim.
                if (!IdentityServerSettings.Instance.Global.DisableLegalDocumentsCheck)
                {
                    if (!options.Profile.LegalDocumentsAccepted.HasValue
                            && !new ExternalAccessValidator(Logger).IsAccessAllowedForCustomerByCustomerIdClaim(options.Profile, administrationOptions.ExternalIdentityClaims)
                    )
                    {
                        Logger.LogWarning("Unable to authenticate customer user because legal documents were not accepted by the customer '{ShotName}'", options.Profile.ShortName);

                        return AuthenticateResult.Fail("CustomerLegalDocumentsNotAccepted");
                    }
                }
            }
            else
            {
                if (!IdentityServerSettings.Instance.Global.DisableLegalDocumentsCheck)
                {
                    // For other callers, missing acceptance blocks the login only when the
                    // installation is not on-premise.
                    if (!options.Profile.LegalDocumentsAccepted.HasValue && !Settings.Connectivity.IsOnPremise)
                    {
                        Logger.LogWarning("Unable to authenticate customer user because legal documents were not accepted by the customer '{ShortName}'", options.Profile.ShortName);

                        return AuthenticateResult.Fail("CustomerLegalDocumentsNotAccepted");
                    }
                }
            }
            
            return null;
        }

        protected override async Task<AuthenticateResult> AuthenticateUserAsync(AuthorizationRequest authorizationRequest, IIdentityUserProfile userProfile, IIdentityCustomerProfile customerProfile, LoginInputModel inputModel)
        {
            // The base result is returned unchanged on failure. On success it is replaced by a
            // fresh ticket once the access flags are checked.
            var baseResult = await base.AuthenticateUserAsync(authorizationRequest, userProfile, customerProfile, inputModel);
            if (!baseResult.Succeeded)
            {
                return baseResult;
            }

            // Either flag is enough. A user with neither is rejected even though the base checks
            // passed.
            if (!userProfile.AllowedAccess.HasFlag(AllowedAccess.Administrator) && !userProfile.AllowedAccess.HasFlag(AllowedAccess.AdminPortal))
            {
                Logger.LogWarning("Unable to authenticate user '{UserName}' because insufficient access to the application.", inputModel.Username);

                return AuthenticateResult.Fail("UserDoesNotHaveAccess");
            }

            return AuthenticateResult.Success(GetAuthenticationTicket(userProfile, customerProfile));
        }

        protected override Task<bool> UpdateRetryPolicyAsync(AuthorizationRequest authorizationRequest, IIdentityUserProfile userProfile, IIdentityCustomerProfile customerProfile, AuthenticateResult authenticateResult, CancellationToken cancellationToken)
        {
            // Logins from these two clients bypass the retry policy and always count as enabled,
            // so AuthenticateExternalAsync never marks them AccountLocked.
            if (authorizationRequest.ClientId == ErpClient.ClientId || authorizationRequest.ClientId == TestClient.ClientId)
            {
                Logger.LogInformation("No retry policy has been checked for user '{UserName}' (customer '{ShortName}') because of exception for client '{ClientId}'", userProfile.Name, customerProfile.ShortName, authorizationRequest.ClientId);

                return Task.FromResult(true);
            }

            return base.UpdateRetryPolicyAsync(authorizationRequest, userProfile, customerProfile, authenticateResult, cancellationToken);
        }

        /// <summary>
        /// Carries the external claims into AuthenticateCustomerAsync; its runtime type is what
        /// selects the external branch there.
        /// </summary>
        private class AdministrationAuthenticateCustomerOptions : AuthenticateCustomerOptions
        {
            public IReadOnlyCollection<Claim> ExternalIdentityClaims { get; set; }
        }
    }
}
