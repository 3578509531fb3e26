using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Controllers.Account;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Services;

/// <summary>
/// Subclasses share the dependencies below and may replace the device, retry, user and customer
/// checks.
/// </summary>
internal abstract class IdentityAuthenticationService
{
    /// <summary>
    /// Private, so only this class patches users, reads retry settings, sends locked-account emails
    /// and records login events.
    /// </summary>
    private readonly IApplicationApiService _applicationApiService;
    protected readonly IIdentityDatabaseService DatabaseService;
    protected readonly IIdentityServerModuleSettings Settings;
    protected readonly ILogger<IdentityAuthenticationService> Logger;

    protected IdentityAuthenticationService(IIdentityDatabaseService databaseService, IApplicationApiService applicationApiService, IIdentityServerModuleSettings settings, ILogger<IdentityAuthenticationService> logger)
    {
        DatabaseService = databaseService;
        _applicationApiService = applicationApiService;
        Settings = settings;
        Logger = logger;
    }

    public async Task<AuthenticateResult> AuthenticateLocalAsync(LoginInputModel loginInputModel, IdentityServer4.Models.AuthorizationRequest authorizationRequest, CancellationToken cancellationToken)
    {
        var shortName = authorizationRequest.Tenant?.ToLower();
        Logger.LogDebug("Trying to perform authentication of user '{UserName}' for customer '{Customer}'", loginInputModel.Username, shortName);

        IIdentityCustomerProfile? customer = null;
        IIdentityUserProfile? user = null;
        IIdentityUserProfile? oneTimeAccessUserProfile = null;
        AuthenticateResult? result = null;

        try
        {
            customer = DatabaseService.GetCustomerProfile(shortName);
            if (customer == null)
            {
                Logger.LogWarning("Unable to authenticate user '{UserName}' because customer '{ShortName}' does not exist", loginInputModel.Username, shortName);

                // Assigning to result before returning lets the finally block see the failure and
                // record a login event for it.
                return result = AuthenticateResult.Fail("CustomerNotAvailable");
            }

            // The customer check returns null when the customer passes. Any non-null result is a
            // rejection and is returned unchanged.
            var customerAuthenticateResult = await AuthenticateCustomerAsync(new AuthenticateCustomerOptions
            {
                Profile = customer,
                AuthorizationRequest = authorizationRequest
            });
            if (customerAuthenticateResult != null)
            {
                return result = customerAuthenticateResult;
            }

            Logger.LogDebug("Looking for one time access '{OneTimeAccessId}' to authenticate for customer '{ShortName}'", loginInputModel.Username, shortName);
            // The typed user name and password are passed as the one-time access credentials. A
            // non-null profile means they matched.
            oneTimeAccessUserProfile = DatabaseService.ConsumeOneTimeAccess(loginInputModel.Username, loginInputModel.Password, shortName);
            if (oneTimeAccessUserProfile != null)
            {
                result = AuthenticateResult.Success(GetAuthenticationTicket(oneTimeAccessUserProfile, customer));
                user = oneTimeAccessUserProfile;
                // The device check's result replaces the plain success set just above. The base
                // implementation returns an equivalent success ticket.
                result = await VerifyDevicesAsync(oneTimeAccessUserProfile, customer);
            }

            IIdentityUserProfile? serviceUser = null;
            // The bare-name lookup runs only when no one-time access matched.
            if (result?.Succeeded != true && oneTimeAccessUserProfile == null)
            {
                Logger.LogDebug("Looking for super user '{UserName}' to authenticate for customer '{ShortName}'", loginInputModel.Username, shortName);
                serviceUser = DatabaseService.GetUserProfile(loginInputModel.Username, shortName);
                // result is assigned inside the condition, so it holds the failure even when the
                // check fails. user is set only on success.
                if (serviceUser != null && (result = await AuthenticateUserAsync(authorizationRequest, serviceUser, customer, loginInputModel)).Succeeded)
                {
                    user = serviceUser;
                }
            }

            // Standard users are tried only when the bare-name lookup found nothing. For tenant
            // "abc" and user name "jdoe", the lookup name is "abc\jdoe".
            if (result?.Succeeded != true && oneTimeAccessUserProfile == null && serviceUser == null)
            {
                Logger.LogDebug("Looking for standard user '{UserName}' to authenticate for customer '{ShortName}'", shortName + "\\" + loginInputModel.Username, shortName);
                var classicUser = DatabaseService.GetUserProfile(shortName + "\\" + loginInputModel.Username, shortName);
                if (classicUser != null)
                {
                    result = await AuthenticateUserAsync(authorizationRequest, classicUser, customer, loginInputModel);
                    // user is set even when authentication failed, so the retry policy below
                    // counts the failed attempt against this profile.
                    user = classicUser;
                }
            }

            if (user != null)
            {
                Logger.LogDebug("Checking of the retry policy for user '{UserName}' (customer '{ShortName}')", user.Name, shortName);
                // A false return means the account is or has just become locked. That overrides
                // any success, including a correct password.
                var retryPolicyResult = await UpdateRetryPolicyAsync(authorizationRequest, user, customer, result, cancellationToken);
                if (retryPolicyResult == false)
                {
                    result = AuthenticateResult.Fail("AccountLocked");
                }
            }

            // This runs whenever the bare-name lookup found a profile, whether or not it
            // authenticated.
            if (serviceUser != null)
            {
                Logger.LogDebug("Checking of the retry policy for user '{UserName}' (customer '{ShortName}')", serviceUser.Name, shortName);
                var retryPolicyResult = await UpdateRetryPolicyAsync(authorizationRequest, serviceUser, customer, result, cancellationToken);
                if (retryPolicyResult == false)
                {
                    result = AuthenticateResult.Fail("AccountLocked");
                }
            }
            else if (result == null)
            {
                result = AuthenticateResult.Fail("UserDoesntExist");
            }

            return result;
        }
        catch (Exception e)
        {
            Logger.LogWarning(e, "Authentication of user '{UserName}' for customer '{Customer}' failed", loginInputModel.Username, shortName);
            // result is not assigned here, so the finally block records whatever result the try
            // block last set.
            return AuthenticateResult.Fail(e);
        }
        finally
        {
            // A login event is written only when the customer exists and a result was set. A
            // successful one-time access login is not recorded.
            if (customer != null && result != null)
            {
                if (result.Succeeded == false || oneTimeAccessUserProfile == null)
                {
                    // The stored name is the matched profile's name, or the typed user name when
                    // no profile matched.
                    await _applicationApiService.CreateLoginEventAsync(customer, user?.Name ?? loginInputModel.Username, GetFullName(user, loginInputModel.Username), result, cancellationToken);
                }
            }
        }
    }

    /// <summary>
    /// Returns "First Last" when both are present, otherwise the last name alone, otherwise the
    /// fallback. For example, first "Ann" with an empty last name returns the fallback.
    /// </summary>
    private string GetFullName(IIdentityUserProfile? user, string fallback)
    {
        if (!string.IsNullOrEmpty(user?.FirstName) && !string.IsNullOrEmpty(user.LastName))
        {
            return $"{user.FirstName} {user.LastName}";
        }

        if (!string.IsNullOrEmpty(user?.LastName))
        {
            return user.LastName;
        }

        return fallback;
    }

    /// <summary>
    /// The base implementation performs no device check and always succeeds with the ticket.
    /// </summary>
    protected virtual Task<AuthenticateResult> VerifyDevicesAsync(IIdentityUserProfile? userProfile, IIdentityCustomerProfile? customerProfile)
    {
        return Task.FromResult(AuthenticateResult.Success(GetAuthenticationTicket(userProfile, customerProfile)));
    }

    /// <summary>
    /// Returns false when the account is locked, whether it already was or has just been locked.
    /// Returns true otherwise. Every branch patches the user through the application API and throws
    /// when the patch fails, which AuthenticateLocalAsync turns into a failed result.
    /// </summary>
    protected virtual async Task<bool> UpdateRetryPolicyAsync(IdentityServer4.Models.AuthorizationRequest authorizationRequest, IIdentityUserProfile userProfile, IIdentityCustomerProfile customerProfile, AuthenticateResult authenticateResult, CancellationToken cancellationToken)
    {
        // The lock is checked first, so a locked account stays locked even after a correct
        // password. Only the last attempt time is updated.
        if (userProfile.IsLocked)
        {
            Logger.LogWarning("Unable to authenticate user '{UserName}' from customer '{ShortName}' because user is locked", userProfile.Name, customerProfile.ShortName);

            var patched = await _applicationApiService.PatchUserAsync(customerProfile, userProfile, new Dictionary<string, object?>
            {
                ["LastLoginAttempt"] = DateTimeOffset.UtcNow
            }, cancellationToken).ConfigureAwait(false);
            if (patched == false)
            {
                throw new InvalidOperationException($"Updating login retry policy failed for user '{userProfile.Name}' (customer '{customerProfile.ShortName}')");
            }

            return false;
        }

        // A success, or any failure other than a wrong password (for example
        // "UserValidityExpired"), resets the counters and the lock.
        if (authenticateResult.Succeeded || authenticateResult.Failure?.Message != "WrongUserNameOrPassword")
        {
            Logger.LogInformation("Clearing user '{UserName}' from customer '{ShortName}' retry policy and setting last login attempt because user successfully authenticated", userProfile.Name, customerProfile.ShortName);

            var patched = await _applicationApiService.PatchUserAsync(customerProfile, userProfile, new Dictionary<string, object?>
            {
                ["IsLocked"] = false,
                ["InvalidLoginAttempts"] = 0,
                ["LockedUntil"] = null,
                ["LastLoginAttempt"] = DateTimeOffset.UtcNow
            }, cancellationToken).ConfigureAwait(false);
            if (patched == false)
            {
                throw new InvalidOperationException($"Updating login retry policy failed for user '{userProfile.Name}' (customer '{customerProfile.ShortName}')");
            }

            return true;
        }

        var retryPolicySettings = await _applicationApiService.GetRetryPolicySettingsAsync(customerProfile, cancellationToken);
        // Missing settings, or a flag that is not explicitly true, count as a disabled policy, and
        // the counters are cleared.
        if (retryPolicySettings?.RetryPolicyForLogin != true)
        {
            Logger.LogInformation("Clearing user '{UserName}' from customer '{ShortName}' retry policy because login retry policy is disabled in the settings", userProfile.Name, customerProfile.ShortName);

            var patched = await _applicationApiService.PatchUserAsync(customerProfile, userProfile, new Dictionary<string, object?>
            {
                ["IsLocked"] = false,
                ["InvalidLoginAttempts"] = 0,
                ["LockedUntil"] = null,
                ["LastLoginAttempt"] = DateTimeOffset.UtcNow
            }, cancellationToken).ConfigureAwait(false);
            if (patched == false)
            {
                throw new InvalidOperationException($"Updating login retry policy failed for user '{userProfile.Name}' (customer '{customerProfile.ShortName}')");
            }

            return true;
        }

        // For example, with 2 stored failures and a maximum of 3 attempts, this attempt makes 3.
        // Since 3 >= 3, the account is locked.
        var numberOfInvalidAttempts = userProfile.InvalidLoginAttempts + 1;
        if (numberOfInvalidAttempts >= retryPolicySettings.MaxNumberOfLoginAttempts)
        {
            // ResetPeriod is in minutes. Without one, LockedUntil stays null.
            DateTimeOffset? lockedUntil = retryPolicySettings.ResetPeriod.HasValue?DateTimeOffset.UtcNow.AddMinutes(retryPolicySettings.ResetPeriod.Value): null;
            Logger.LogWarning("Unable to authenticate user '{UserName}' from customer '{ShortName}' because the maximum number of login attempts ('{NumberOfInvalidAttempts}') has been reached. Locking user till '{LockedUntil}'", userProfile.Name, customerProfile.ShortName, numberOfInvalidAttempts, lockedUntil);

            var patched = await _applicationApiService.PatchUserAsync(customerProfile, userProfile, new Dictionary<string, object?>
            {
                ["IsLocked"] = true,
                ["InvalidLoginAttempts"] = numberOfInvalidAttempts,
                ["LockedUntil"] = lockedUntil,
                ["LastLoginAttempt"] = DateTimeOffset.UtcNow
            }, cancellationToken).ConfigureAwait(false);
            if (patched == false)
            {
                throw new InvalidOperationException($"Updating login retry policy failed for user '{userProfile.Name}' (customer '{customerProfile.ShortName}')");
            }

            Logger.LogInformation("Sending email about user '{UserName}' from customer '{ShortName}' being locked", userProfile.Name, customerProfile.ShortName);
            // The email is sent only after the lock has been stored.
            await _applicationApiService.SendUserLockedEmailAsync(customerProfile, userProfile, cancellationToken);

            return false;
        }
        else
        {
            Logger.LogWarning("Increasing number of invalid login attempts to '{NumberOfInvalidAttempts}' for user '{UserName}' from customer '{ShortName}'", numberOfInvalidAttempts, userProfile.Name, customerProfile.ShortName);

            // Below the maximum, only the counter and the last attempt time change, and the login
            // result is left as it was.
            var patched = await _applicationApiService.PatchUserAsync(customerProfile, userProfile, new Dictionary<string, object?>
            {
                ["InvalidLoginAttempts"] = numberOfInvalidAttempts,
                ["LastLoginAttempt"] = DateTimeOffset.UtcNow
            }, cancellationToken).ConfigureAwait(false);
            if (patched == false)
            {
                throw new InvalidOperationException($"Updating login retry policy failed for user '{userProfile.Name}' (customer '{customerProfile.ShortName}')");
            }

            return true;
        }
    }

    /// <summary>
    /// The checks run in this order: profile exists, password (unless SAML already authenticated
    /// the user), temporary password expiry, account validity, then ACL generation for non-service
    /// users. The first failing check decides the failure message.
    /// </summary>
    protected virtual Task<AuthenticateResult> AuthenticateUserAsync(IdentityServer4.Models.AuthorizationRequest? authorizationRequest, IIdentityUserProfile? userProfile, IIdentityCustomerProfile? customerProfile, LoginInputModel inputModel)
    {
        if (userProfile == null)
        {
            // User doesn't exist
            Logger.LogWarning("Unable to authenticate user '{UserName}' because user does not exist", inputModel.Username);
            return Task.FromResult(AuthenticateResult.Fail("UserDoesntExist"));
        }
        
        // Only the exact value "1" skips the password check. A null request, or a missing
        // parameter, still requires the password.
        if (authorizationRequest?.Parameters["SAMLUserAuthenticated"] != "1")
        {
            var passwordComparison = userProfile.IsPasswordMatching(inputModel.Password);
            
            if (passwordComparison == PasswordMatchingType.NotMatching)
            {
                // Password is not matching
                Logger.LogWarning("Unable to authenticate user '{UserName}' because of wrong password provided", inputModel.Username);
                return Task.FromResult(AuthenticateResult.Fail("WrongUserNameOrPassword"));
            }
            else if (passwordComparison == PasswordMatchingType.MatchingTemporary)
            {
                // Temporary password is matching
                Logger.LogInformation("User '{UserName}' successfully authenticated using temporary password.", inputModel.Username);
                
                // Compared as a lifted nullable, a null expiry is never before now, so the
                // temporary password is accepted.
                if (userProfile.TemporaryPasswordUntil < DateTimeOffset.UtcNow)
                {
                    Logger.LogWarning("Unable to authenticate user '{UserName}' because used temporary password already expired at '{ExpirationDate}'.", inputModel.Username, userProfile.TemporaryPasswordUntil);
                    return Task.FromResult(AuthenticateResult.Fail("TemporaryPasswordExpired"));
                }
            }
        }
        
        // A null ValidUntil likewise never counts as expired.
        if (userProfile.ValidUntil < DateTimeOffset.UtcNow)
        {
            // User is expired
            Logger.LogWarning("Unable to authenticate user '{UserName}' because user validity is expired (expired at '{ExpirationDate}').", inputModel.Username, userProfile.ValidUntil);
            return Task.FromResult(AuthenticateResult.Fail("UserValidityExpired"));
        }

        // Service users skip the ACL check below.
        if (userProfile.UserType == UserType.Service)
        {
            Logger.LogInformation("Service user '{UserName}' successfully authenticated.", inputModel.Username);
            
            // Service user doesn't need ACL so it can sign in right away
            return Task.FromResult(AuthenticateResult.Success(GetAuthenticationTicket(userProfile, customerProfile)));
        }

        // Only an explicit false blocks the login.
        if (userProfile.AreAclGenerated == false)
        {
            Logger.LogWarning("Unable to authenticate user '{UserName}' because ACL are not generated yet.", inputModel.Username);
            return Task.FromResult(AuthenticateResult.Fail("UserDoesNotHaveACLGenerated"));
        }

        return Task.FromResult(AuthenticateResult.Success(GetAuthenticationTicket(userProfile, customerProfile)));
    }
    
    /// <summary>
    /// Returns a failure for the first customer rule that is broken, or null when all pass, which
    /// tells the caller to continue with the user checks.
    /// </summary>
    protected virtual Task<AuthenticateResult?> AuthenticateCustomerAsync(AuthenticateCustomerOptions options)
    {
        // Theme
        var acrValues = options.AuthorizationRequest.AcrValues?.FirstOrDefault(a => a.StartsWith("theme:"));
        Logger.LogDebug("Comparing customer brand id '{0}' with acr theme '{1}' for customer '{2}'", options.Profile.Brand, acrValues, options.Profile.ShortName);
        // The text after the last colon is parsed. Enum.TryParse also accepts numeric text, so
        // "theme:2" parses to the member with value 2. A missing or unparsable value falls back to
        // Default.
        if (!Enum.TryParse(acrValues?.Split(':').Last(), out TorvaNiaTheme theme))
        {
            theme = TorvaNiaTheme.Default;
        }
        // The customer's Brand is cast to the theme enum, so the two must share the same numeric
        // values.
        if (theme != (TorvaNiaTheme)options.Profile.Brand)
        {
            Logger.LogWarning("Unable to authenticate customer '{ShortName}' requesting theme {Theme} which is not suitable for brand {Brand}", options.Profile.ShortName, theme, options.Profile.Brand);
            return Task.FromResult<AuthenticateResult?>(AuthenticateResult.Fail("InvalidBrandForCustomer"));
        }

        // Validate if customer is disabled
        if (options.Profile.IsDisabled==true)
        {
            Logger.LogWarning("Unable to authenticate customer '{ShortName}' because it is disabled.", options.Profile.ShortName);
            return Task.FromResult<AuthenticateResult?>(AuthenticateResult.Fail("CustomerIsDisabled"));
        }

        // Validate if customer is in transition phase
        if (options.Profile.State == CustomerState.Transitioning)
        {
            Logger.LogWarning("Unable to authenticate customer '{ShortName}' because it is in transition phase.", options.Profile.ShortName);
            return Task.FromResult<AuthenticateResult?>(AuthenticateResult.Fail("CustomerIsInTransition"));
        }

        // Maximum offline time is enforced only for on-premise connectivity.
        if (Settings.Connectivity.IsOnPremise && options.Profile.IsMaxOfflineTimeReached == true)
        {
            Logger.LogWarning("Unable to authenticate customer '{ShortName}' because it reached maximal offline time", options.Profile.ShortName);
            return Task.FromResult<AuthenticateResult?>(AuthenticateResult.Fail("CustomerLicenseCannotBeVerified"));
        }
        
        if (options.Profile.IsTrialPeriodExpired == true)
        {
            Logger.LogWarning("Unable to authenticate customer '{ShortName}' because it has the trial period expired", options.Profile.ShortName);
            return Task.FromResult<AuthenticateResult?>(AuthenticateResult.Fail("CustomerTrialPeriodHasExpired"));
        }
        
        return Task.FromResult<AuthenticateResult?>(null);
    }
    
    /// <summary>
    /// Bundles the customer profile and the authorization request for AuthenticateCustomerAsync, so
    /// an override can read both from one object.
    /// </summary>
    protected class AuthenticateCustomerOptions
    {
        public IIdentityCustomerProfile? Profile { get; set; }
        public IdentityServer4.Models.AuthorizationRequest AuthorizationRequest { get; set; }
    }

    /// <summary>
    /// The null-forgiving operators assume both profiles are non-null. Every caller in this class
    /// passes profiles that were already checked.
    /// </summary>
    protected AuthenticationTicket GetAuthenticationTicket(IIdentityUserProfile? userProfile, IIdentityCustomerProfile? customerProfile)
    {
        // The user's Name becomes the principal's subject.
        var identityUser = new IdentityServer4.IdentityServerUser(userProfile!.Name);
        identityUser.AdditionalClaims = new List<Claim>
        {
            new Claim("cust_name", customerProfile!.ShortName!),
            new Claim("login_method", userProfile.AuthenticationMethod?.ToString() ?? AuthenticationMethod.UserNameAndPassword.ToString())
        };

        // Both profiles are stored in the properties' Items under their interface names, so later
        // steps can read them from the ticket. The ticket uses the "idsrv" scheme.
        var userAuthenticationTicket = new AuthenticationTicket(
            identityUser.CreatePrincipal(),
            new AuthenticationProperties(
                null,
                new Dictionary<string, object?>()
                {
                    [nameof(IIdentityUserProfile)] = userProfile,
                    [nameof(IIdentityCustomerProfile)] = customerProfile
                }),
            "idsrv");
        
        return userAuthenticationTicket;
    }
}
