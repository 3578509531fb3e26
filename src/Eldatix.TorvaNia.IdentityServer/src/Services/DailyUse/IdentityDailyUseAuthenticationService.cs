/*
 * Adds daily-use rules on top of the base identity authentication for users and customers. For a
 * user, the base check runs first and then the access flags are tested. Next, devices from the
 * application API are checked for staleness (on-premise only) and for per-user access, and a
 * ticket is built from the profiles on success. For a customer, the base check runs first, with
 * null meaning no objection. Then legal documents, the presence of devices and, on-premise, the
 * device count, lock and synchronization state are checked. External sign-in is rejected with
 * NotSupportedException.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;

using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;


using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.Account;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using System.Security.Claims;
using Eldatix.TorvaNia.IdentityServer.Services.DailyUse;
using Eldatix.TorvaNia.IdentityServer.Models;

namespace Eldatix.TorvaNia.IdentityServer.Services.DailyUse
{
    /// <summary>
    /// The authentication service or daily use.
    /// </summary>
    internal sealed class IdentityDailyUseAuthenticationService : IdentityAuthenticationService, IIdentityAuthenticationService
    {
        /// <summary>
        /// Daily-use API client kept by this class for its own device lookups.
        /// </summary>
        private readonly IDailyUseApplicationApiService _applicationApiService;

        public IdentityDailyUseAuthenticationService(
            IDailyUseApplicationApiService applicationApiService,
            IIdentityDatabaseService databaseService,
            IIdentityServerModuleSettings settings,
            ILogger<IdentityDailyUseAuthenticationService> logger)
            : base(databaseService, applicationApiService, settings, logger)
        {
            _applicationApiService = applicationApiService;
        }

        /// <summary>
        /// Authenticates user by the specified input.
        /// </summary>
        /// <param name="authorizationRequest">Initial authorization request.</param>
        /// <param name="userProfile">Obtained user information from the API.</param>
        /// <param name="customerProfile">Obtained customer information from the API.</param>
        /// <param name="inputModel">Login input.</param>
        /// <returns>Task with authentication result.</returns>
        protected override async Task<AuthenticateResult> AuthenticateUserAsync(
            AuthorizationRequest authorizationRequest,
            IIdentityUserProfile userProfile,
            IIdentityCustomerProfile customerProfile,
            LoginInputModel inputModel)
        {
            var result = await base.AuthenticateUserAsync(authorizationRequest, userProfile, customerProfile, inputModel);
            // A failed base result is returned unchanged so that its failure reason reaches the
            // caller.
            if (!result.Succeeded)
            {
                return result;
            }

            // The user needs at least one of the Administrator or ShopFloorInterface flags; either
            // one alone is enough.
            if (!userProfile.AllowedAccess.HasFlag(AllowedAccess.Administrator) &&
                !userProfile.AllowedAccess.HasFlag(AllowedAccess.ShopFloorInterface))
            {
                Logger.LogWarning("Unable to authenticate user '{UserName}' because insufficient access to the application.", inputModel.Username);
                return AuthenticateResult.Fail("UserDoesNotHaveAccess");
            }

            // Device checks run only after both the base authentication and the access flags
            // succeed; their result, success or failure, becomes the final result.
            var deviceResult = await VerifyDevicesAsync(userProfile, customerProfile);
            return deviceResult;
        }

        /// <summary>
        /// Verifies devices that the user is allowed to access.
        /// </summary>
        /// <param name="userProfile">Obtained user information from the API.</param>
        /// <param name="customerProfile">Obtained customer information from the API.</param>
        /// <returns>Task with verification result.</returns>
        protected override async Task<AuthenticateResult> VerifyDevicesAsync(
            IIdentityUserProfile userProfile,
            IIdentityCustomerProfile customerProfile)
        {
            // Devices are fetched with CancellationToken.None, so this call is not cancelled
            // together with the request.
            var devices = await _applicationApiService.GetDevicesAsync(customerProfile, CancellationToken.None);

            // Check if the device is not too old.
            if (Settings.Connectivity.IsOnPremise)
            {
                // On-premise installations expect at most one device, and SingleOrDefault throws
                // if there are more; AuthenticateCustomerAsync already rejects customers with more
                // than one.
                var device = devices.SingleOrDefault();
                if (device != null)
                {
                    if (device.LastSynchronizedOn.HasValue)
                    {
                        // Example: a last synchronization 31 days ago exceeds 30 days, so the user
                        // is rejected unless CanUpdateApplication returns true. A device that was
                        // never synchronized (no value) skips this check.
                        if (DateTimeOffset.UtcNow - device.LastSynchronizedOn.Value > TimeSpan.FromDays(30))
                        {
                            // A null CanUpdateApplication delegate counts as having no permission
                            // to update.
                            if (!(userProfile.CanUpdateApplication?.Invoke() ?? false))
                            {
                                Logger.LogWarning("Unable to authenticate user '{UserName}' because device has not been synchronized for 30 days and user does not have a permission to update it", userProfile.Name);
                                return AuthenticateResult.Fail("DeviceNotSynchronizedFor30Days");
                            }
                        }
                    }
                }
            }

            // Check if the user has access to available devices.
            if (devices.All(d => (d.DisallowedUsers?.Contains(userProfile.Name) ?? false) ||
                                 (
                                     (d.DisallowedUserGroups?.Contains(userProfile.Role) ?? false) &&
                                     (!d.DisallowedUsers?.Contains(userProfile.Name) ?? true) &&
                                     (!d.AllowedUsers?.Contains(userProfile.Name) ?? true)
                                 )))
            {
                // A device blocks the user if the name is in DisallowedUsers. It also blocks if
                // the role is in DisallowedUserGroups and the name is in neither DisallowedUsers
                // nor AllowedUsers, so AllowedUsers only overrides a group block. The user is
                // rejected only when every device blocks. Because All is true for an empty list,
                // having no devices also fails. Example: the role is disallowed on the only device
                // but the name is in AllowedUsers, so the device does not block and login
                // continues.
                Logger.LogWarning("Unable to authenticate user '{UserName}' because user does not have permission to access any available device", userProfile.Name);
                return AuthenticateResult.Fail("UserDoesNotHaveAccessRightToDevice");
            }

            // The ticket is built by the base class from the user and customer profiles.
            var principal = GetAuthenticationTicket(userProfile, customerProfile);
            return AuthenticateResult.Success(principal);
        }

        /// <summary>
        /// Tries to authenticate customer by the specified options.
        /// </summary>
        /// <param name="options">Options for authentication.</param>
        /// <returns>Task with authentication result.</returns>
        protected override async Task<AuthenticateResult> AuthenticateCustomerAsync(AuthenticateCustomerOptions options)
        {
            // The base customer check returns a result on failure and null on pass; only null lets
            // the daily-use checks below run.
            var result = await base.AuthenticateCustomerAsync(options);
            if (result != null)
            {
                return result;
            }

            // The legal-documents check can be switched off globally; otherwise a customer with no
            // acceptance recorded (null) is rejected.
            if (!IdentityServerSettings.Instance.Global.DisableLegalDocumentsCheck && !options.Profile.LegalDocumentsAccepted.HasValue)
            {
                Logger.LogWarning("Unable to authenticate customer '{ShortName}' because legal documents were not accepted", options.Profile.ShortName);
                return AuthenticateResult.Fail("CustomerLegalDocumentsNotAccepted");
            }

            var devices = await _applicationApiService.GetDevicesAsync(options.Profile, CancellationToken.None);
            // A null device list and an empty one both fail here, so the code below can use
            // devices without a null check.
            if (devices?.Any() != true)
            {
                Logger.LogWarning("Unable to authenticate customer '{ShortName}' because there is no device synchronized in the database", options.Profile.ShortName);
                return AuthenticateResult.Fail("NoDeviceSynchronized");
            }

            if (Settings.Connectivity.IsOnPremise)
            {
                // On-premise installations require exactly one device; two or more fail here,
                // before Single is called.
                if (devices.Count > 1)
                {
                    Logger.LogWarning("Unable to authenticate customer '{ShortName}' because there are more devices synchronized in the database", options.Profile.ShortName);
                    return AuthenticateResult.Fail("MultipleDevicesSynchronized");
                }

                var device = devices.Single();
                if (device.IsLocked)
                {
                    Logger.LogWarning("Unable to authenticate customer '{ShortName}' because the device '{DeviceId}' is locked.", options.Profile.ShortName, device.Id);
                    return AuthenticateResult.Fail("DeviceIsLocked");
                }

                var databasePath = Settings.Connectivity.GetDatabasePath();
                // The creation time of the local database file, in UTC, is the reference point for
                // judging synchronization.
                var databaseCreationTime = File.GetCreationTimeUtc(databasePath);
                // The device counts as synchronized only if its last synchronization is not
                // earlier than the database file's creation. Example: a database created after the
                // last sync means no complete sync has happened since, so login fails with
                // DeviceNotSynchronizedYet.
                if (device == null ||
                    device.LastSynchronizedOn == null || device.LastSynchronizedOn < databaseCreationTime)
                {
                    Logger.LogWarning("Unable to authenticate customer '{ShortName}' because no device has been completely synchronized yet.", options.Profile.ShortName);
                    return AuthenticateResult.Fail("DeviceNotSynchronizedYet");
                }
            }

            // Null means the customer passed every check, the same convention this method applies
            // to the base result above.
            return null;
        }

        /// <summary>
        /// Tries to authenticate the external user by the specified options.
        /// </summary>
        /// <param name="externalIdentityClaims">The claims from the provider.</param>
        /// <param name="authorizationRequest">Initial authorization request.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task with authentication result.</returns>
#pragma warning disable IDE0060 // Remove unused parameter
        public Task<AuthenticateResult> AuthenticateExternalAsync(IReadOnlyCollection<Claim> externalIdentityClaims, AuthorizationRequest authorizationRequest, CancellationToken cancellationToken)
#pragma warning restore IDE0060 // Remove unused parameter
        {
            // Always throws, whatever the arguments; none of the parameters are read.
            throw new NotSupportedException("External authentication is not supported yet.");
        }
    }
}
