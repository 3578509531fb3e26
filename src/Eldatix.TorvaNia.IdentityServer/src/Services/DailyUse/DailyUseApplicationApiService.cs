/*
 * Calls a remote HTTP API on behalf of one customer per call, to lock-mail, patch and change
 * passwords of users, record login events, and read retry, service-access, accessory, general and
 * device settings. Most public methods get a bearer token for one fixed scope through
 * GetRequiredAccessTokenAsync, build a request under Connectivity.BaseUri, send it through the
 * shared HttpClient and map the JSON reply through an anonymous-type template. The write methods
 * also add a DeviceId header when the connection is on-premise. Failures are handled per method:
 * some rethrow, some return false, null or a default object, and some only log. The class keeps no
 * state between calls beyond its injected dependencies.
 */
using System.Net;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Eldatix.TorvaNia.IdentityServer.Configuration.Clients;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Models;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using Microsoft.AspNetCore.Authentication;
using System.Threading.Tasks;
using Eldatix.TorvaNia.IdentityServer.Services;
using System.Linq;
using System;
using System.Net.Http;
using System.Threading;

namespace Eldatix.TorvaNia.IdentityServer.Services.DailyUse
{
    /// <summary>
    /// Serves both service interfaces with one implementation. Every method takes the customer (or
    /// its id) as an argument and nothing is cached, so a single instance can handle calls for
    /// different customers.
    /// </summary>
    internal sealed class DailyUseApplicationApiService : IApplicationApiService, IDailyUseApplicationApiService
    {
        /// <summary>
        /// Shared client for all requests. Headers are set on each HttpRequestMessage rather than
        /// on the client, so one customer's token never stays behind for the next request.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Issues the per-customer access tokens; GetRequiredAccessTokenAsync is its only caller.
        /// </summary>
        private readonly IApplicationApiTokenClient _tokenClient;
        /// <summary>
        /// Connectivity.BaseUri prefixes every URL. IsOnPremise decides whether the DeviceId header
        /// is sent and which news-feed flag GetSettingsAsync reports.
        /// </summary>
        private readonly IIdentityServerModuleSettings _settings;
        private readonly ILogger<DailyUseApplicationApiService> _logger;

        /// <summary>
        /// Stores the injected dependencies as given, without any null checks.
        /// </summary>
        public DailyUseApplicationApiService(
            HttpClient httpClient,
            IApplicationApiTokenClient tokenClient,
            IIdentityServerModuleSettings settings,
            ILogger<DailyUseApplicationApiService> logger)
        {
            _httpClient = httpClient;
            _tokenClient = tokenClient;
            _settings = settings;
            _logger = logger;
        }

        /// <summary>
        /// Turns a null token into an InvalidOperationException that names the scope and the
        /// customer's short name, so callers can rely on a non-null string. What happens next
        /// depends on the caller's catch block: SendUserLockedEmailAsync rethrows it,
        /// PatchUserAsync returns false, and the two settings methods without a try block let it
        /// propagate.
        /// </summary>
        private async Task<string> GetRequiredAccessTokenAsync(IIdentityCustomer customer, string scope, CancellationToken cancellationToken)
        {
            // Every token request uses the same IdsClient.ClientId; only the scope argument
            // varies.
            string? token = await _tokenClient.GetAccessTokenAsync(customer, IdsClient.ClientId, scope, cancellationToken);
            if (token is null)
            {
                throw new InvalidOperationException($"Failed to obtain access token (scope = '{scope}') for customer '{customer.ShortName}'.");
            }

            return token;
        }

        /// <summary>
        /// Posts a JSON body of the form {"userName": ...}. Any failure is logged as a warning and
        /// rethrown, so the caller always learns the mail was not sent.
        /// </summary>
        public async Task SendUserLockedEmailAsync(
            IIdentityCustomer customer,
            IIdentityUser user,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // The scope is specific for Shop Floor Interface or Group Stock. Hence even if only one interface is used, 2 tokens need to be acquired.
                const string userScope = "shop_floor_interface_api";

                string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

                using var message = new HttpRequestMessage(
                    HttpMethod.Post,
                    $"{_settings.Connectivity.BaseUri}/AccessControlDailyUse/UserViews/SendLockedEmail")
                {
                    Content = new StringContent(
                        JsonConvert.SerializeObject(new { userName = user.Name }),
                        Encoding.UTF8,
                        "application/json")
                };
                // The token is attached per message as a Bearer Authorization header.
                message.Headers.Add("Authorization", $"Bearer {userToken}");

                // On-premise connections also send the configured DeviceId header; cloud
                // connections send none.
                if (_settings.Connectivity.IsOnPremise)
                {
                    message.Headers.Add("DeviceId", _settings.Connectivity.DeviceId);
                }

                _logger.LogInformation("{CustomerID}: Sending user locked email for '{UserName}'", customer.Id, user.Name);

                // Both the message and the response are disposed when the method leaves.
                // EnsureSuccessStatusCode throws an HttpRequestException for any non-2xx status,
                // and that exception lands in the catch below.
                using var response = await _httpClient.SendAsync(message, cancellationToken);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(
                    ex,
                    "{CustomerID}: Unable to send notification email about '{UserName}' being locked",
                    customer.Id,
                    user.Name);

                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Sends patchData as the JSON body of a PATCH, as is; a null dictionary serializes to the
        /// literal null. Returns true only after a 2xx reply. Every exception, including
        /// cancellation and token failure, is logged and turned into false, so callers must check
        /// the result instead of catching.
        /// </summary>
        public async Task<bool> PatchUserAsync(
            IIdentityCustomer customer,
            IIdentityUser user,
            IDictionary<string, object>? patchData,
            CancellationToken cancellationToken)
        {
            try
            {
                const string userScope = "shop_floor_interface_api";

                string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

                // The user id is placed in quotes inside the path, e.g. id 42 gives
                // UserViews('42').
                using var message = new HttpRequestMessage(HttpMethod.Patch, $"{_settings.Connectivity.BaseUri}/AccessControlDailyUse/UserViews('{user.Id}')")
                {
                    Content = new StringContent(JsonConvert.SerializeObject(patchData), Encoding.UTF8, "application/json")
                };

                message.Headers.Add("Authorization", "Bearer " + userToken);
                if (_settings.Connectivity.IsOnPremise)
                {
                    message.Headers.Add("DeviceId", _settings.Connectivity.DeviceId);
                }

                _logger.LogInformation("{CustomerID}: Patching user '{UserName}'", customer.Id, user.Name);

                using var response = await _httpClient.SendAsync(message, cancellationToken);
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "{CustomerID}: Patching user '{UserName}' failed", customer.Id, user.Name);
                return false;
            }
        }

        /// <summary>
        /// Posts {"userName": ..., "userEmail": ...}. The anonymous type's member names become the
        /// JSON property names, so renaming the parameters changes the payload.
        /// </summary>
        public async Task ResetUserPasswordAsync(
            IIdentityCustomer customer,
            string userName,
            string userEmail,
            CancellationToken cancellationToken = default)
        {
            // Declared outside the try so the catch block can still read the body of a reply that
            // failed EnsureSuccessStatusCode.
            HttpResponseMessage? response = null;
            try
            {
                // The scope is specific for Shop Floor Interface or Group Stock. Hence even if only one interface is used, 2 tokens need to be acquired.
                const string userScope = "shop_floor_interface_api";

                string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

                using var message = new HttpRequestMessage(
                    HttpMethod.Post,
                    $"{_settings.Connectivity.BaseUri}/AccessControlDailyUse/UserViews/ResetPassword")
                {
                    Content = new StringContent(
                        JsonConvert.SerializeObject(new { userName, userEmail }),
                        Encoding.UTF8,
                        "application/json")
                };
                message.Headers.Add("Authorization", $"Bearer {userToken}");

                if (_settings.Connectivity.IsOnPremise)
                {
                    message.Headers.Add("DeviceId", _settings.Connectivity.DeviceId);
                }

                _logger.LogInformation(
                    "{CustomerID}: Resetting password for user '{UserName}'",
                    customer.Id,
                    userName);

                response = await _httpClient.SendAsync(message, cancellationToken);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                // A response is only set once the server has answered, so this branch runs for
                // non-2xx replies. The server's body text then replaces the exception as an
                // InvalidOperationException message, without the original as inner exception.
                // Failures before a reply (token, network, cancellation) keep their original
                // exception.
                if (response is not null)
                {
                    // Reads the error body without the cancellation token, so reading the error
                    // text cannot itself be cancelled.
                    string errorMessage = await response.Content.ReadAsStringAsync();
                    ex = new InvalidOperationException(errorMessage);
                }

                _logger.LogWarning(
                    ex,
                    "Unable to reset password for user '{UserName}' with email '{Email}' for customer '{ShortName}'",
                    userName,
                    userEmail,
                    customer.ShortName);

                // Rethrows whichever exception ex now holds; with throw ex the stack trace starts
                // at this line.
                throw ex;
            }
        }

        /// <summary>
        /// Same flow as ResetUserPasswordAsync, posting {"userId": ..., "userPassword": ...}. The
        /// log calls record only the user name, never the password.
        /// </summary>
        public async Task ChangeUserPasswordAsync(
            IIdentityCustomer customer,
            IIdentityUser user,
            string password,
            CancellationToken cancellationToken = default)
        {
            HttpResponseMessage? response = null;
            try
            {
                // The scope is specific for Shop Floor Interface or Group Stock. Hence even if only one interface is used, 2 tokens need to be acquired.
                const string userScope = "shop_floor_interface_api";

                string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

                using var message = new HttpRequestMessage(
                    HttpMethod.Post,
                    $"{_settings.Connectivity.BaseUri}/AccessControlDailyUse/UserViews/ChangePassword")
                {
                    Content = new StringContent(
                        JsonConvert.SerializeObject(new { userId = user.Id, userPassword = password }),
                        Encoding.UTF8,
                        "application/json")
                };
                message.Headers.Add("Authorization", $"Bearer {userToken}");

                if (_settings.Connectivity.IsOnPremise)
                {
                    message.Headers.Add("DeviceId", _settings.Connectivity.DeviceId);
                }

                _logger.LogInformation(
                    "{CustomerID}: Changing password for user '{UserName}'",
                    customer.Id,
                    user.Name);

                response = await _httpClient.SendAsync(message, cancellationToken);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                // As in ResetUserPasswordAsync, a non-2xx reply's body becomes the message of the
                // exception that is thrown.
                if (response is not null)
                {
                    string errorMessage = await response.Content.ReadAsStringAsync();
                    ex = new InvalidOperationException(errorMessage);
                }

                _logger.LogWarning(
                    ex,
                    "Unable to change password for user '{UserName}' for customer '{ShortName}'",
                    user.Name,
                    customer.ShortName);

                throw ex;
            }
        }

        /// <summary>
        /// Records one login attempt. The outcome, text and user data all go in the query string of
        /// a POST with no body. Every failure is logged and swallowed, so the caller's login flow
        /// never sees an exception from this method.
        /// </summary>
        public async Task CreateLoginEventAsync(
            IIdentityCustomer customer,
            string userName,
            string userFullName,
            AuthenticateResult authenticateResult,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // Only the exact failure message "WrongUserNameOrPassword" maps to "authentication
                // failed". Any other message, e.g. "UserLocked", gives "authorization failed ", a
                // newline, then "Reason: UserLocked". A null Failure also lands in the second
                // branch with an empty reason, but the text is used only when the result did not
                // succeed.
                string failReason = authenticateResult.Failure?.Message == "WrongUserNameOrPassword" ?
                    "authentication failed" :
                    "authorization failed " + Environment.NewLine + "Reason: " + authenticateResult.Failure?.Message;

                // A successful result ignores failReason and sends a fixed success text.
                var eventMessage = authenticateResult.Succeeded ? "User logged in using username/password" : $"Login attempt failed - {failReason}";

                // The scope is specific for Shop Floor Interface or Group Stock. Hence even if only one interface is used, 2 tokens need to be acquired.
                const string userScope = "shop_floor_interface_api";

                string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

                // Every query value is percent-escaped, e.g. a space becomes %20 and the newline
                // from failReason becomes %0A. A null user name or full name is sent as an empty
                // value.
                string escapedMessage = Uri.EscapeDataString(eventMessage);
                string escapedUserName = Uri.EscapeDataString(userName ?? string.Empty);
                string escapedUserFullName = Uri.EscapeDataString(userFullName ?? string.Empty);

                using var message = new HttpRequestMessage(
                        HttpMethod.Post,
                        $"{_settings.Connectivity.BaseUri}/StockDailyUse/Logs/CreateLoginEvent?isError={!authenticateResult.Succeeded}&message={escapedMessage}&username={escapedUserName}&userFullName={escapedUserFullName}");
                message.Headers.Add("Authorization", $"Bearer {userToken}");

                if (_settings.Connectivity.IsOnPremise)
                {
                    message.Headers.Add("DeviceId", _settings.Connectivity.DeviceId);
                }

                _logger.LogInformation(
                        "{CustomerID}: Storing login event for '{UserName}'",
                        customer.Id,
                        userName);

                using var response = await _httpClient.SendAsync(message, cancellationToken);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(
                        ex,
                        "{CustomerID}: Storing login event failed for '{UserName}'",
                        customer.Id,
                        userName);
            }
        }

        /// <summary>
        /// Has no try block, so token failures, non-2xx replies, cancellation and JSON errors all
        /// reach the caller. Reads the same settings endpoint as GetServiceAccessUntilAsync, but
        /// only the three retry fields.
        /// </summary>
        public async Task<IRetryPolicySettings> GetRetryPolicySettingsAsync(
            IIdentityCustomer customer,
            CancellationToken cancellationToken)
        {
            const string userScope = "shop_floor_interface_api";

            string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

            using var message = new HttpRequestMessage(
                    HttpMethod.Get,
                    $"{_settings.Connectivity.BaseUri}/AccessControlDailyUse/AccessControlDailyUseSettingsView/Get");
            message.Headers.Add("Authorization", $"Bearer {userToken}");

            using var response = await _httpClient.SendAsync(message, cancellationToken);
            response.EnsureSuccessStatusCode();

            // Logged only after the status check, so a failed request produces no log line here.
            _logger.LogInformation(
                    "{CustomerID}: Obtaining retry policy settings",
                    customer.Id);

            string settingValue = await response.Content.ReadAsStringAsync();
            // The template values only fix the property types for deserialization. Properties
            // absent from the JSON get their type defaults: false for the flag and null for the
            // two counts.
            var retryPolicySettings = new
            {
                RetryPolicyForLogin = false,
                MaxNumberOfLoginAttempts = default(int?),
                ResetPeriod = default(int?)
            };
            // Json.NET matches property names case-insensitively, so camel-case JSON fills these
            // PascalCase members.
            var result = JsonConvert.DeserializeAnonymousType(settingValue, retryPolicySettings);

            // Copies the anonymous result into the concrete settings type; null counts are passed
            // through unchanged.
            return new RetryPolicySettings
            {
                RetryPolicyForLogin = result!.RetryPolicyForLogin,
                MaxNumberOfLoginAttempts = result.MaxNumberOfLoginAttempts,
                ResetPeriod = result.ResetPeriod
            };
        }

        /// <summary>
        /// Reads the same endpoint as GetRetryPolicySettingsAsync, keeping only ServiceAccessUntil,
        /// and likewise lets every failure propagate.
        /// </summary>
        public async Task<IServiceAccess> GetServiceAccessUntilAsync(
            IIdentityCustomer customer,
            CancellationToken cancellationToken)
        {
            const string userScope = "shop_floor_interface_api";

            string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

            using var message = new HttpRequestMessage(
                    HttpMethod.Get,
                    $"{_settings.Connectivity.BaseUri}/AccessControlDailyUse/AccessControlDailyUseSettingsView/Get");
            message.Headers.Add("Authorization", $"Bearer {userToken}");

            using var response = await _httpClient.SendAsync(message, cancellationToken);
            response.EnsureSuccessStatusCode();

            string settingValue = await response.Content.ReadAsStringAsync();
            var serviceAccess = new { ServiceAccessUntil = default(DateTimeOffset?) };
            var result = JsonConvert.DeserializeAnonymousType(settingValue, serviceAccess);

            // A missing property or a JSON null body both pass null to
            // ServiceUserAccessValidator.Create.
            return ServiceUserAccessValidator.Create(result?.ServiceAccessUntil);
        }

        /// <summary>
        /// Reports which external accessory login types the server lists. Any failure, including a
        /// token or network error, is logged and answered with a default-constructed object instead
        /// of an exception.
        /// </summary>
        public async Task<IExternalAccessoryAuthenticationMethods> GetAvailableExternalAccessoryAuthenticationMethodsAsync(
            IIdentityCustomer customer,
            CancellationToken cancellationToken)
        {
            try
            {
                // The scope is specific for Shop Floor Interface or Group Stock. Hence even if only one interface is used, 2 tokens need to be acquired.
                const string userScope = "shop_floor_interface_api";

                string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

                using var message = new HttpRequestMessage(
                        HttpMethod.Get,
                        $"{_settings.Connectivity.BaseUri}/AccessControlDailyUse/UserKeys/AuthenticationMethods");
                message.Headers.Add("Authorization", $"Bearer {userToken}");

                using var response = await _httpClient.SendAsync(message, cancellationToken);
                response.EnsureSuccessStatusCode();

                _logger.LogInformation(
                        "{CustomerID}: Obtaining available external accessory authentication methods",
                        customer.Id);

                string externalAccessoryLoginMethodsValue = await response.Content.ReadAsStringAsync(cancellationToken);
                var authenticationMethods = new { Type = string.Empty };
                // Wrapping the template in an array tells Json.NET to parse a JSON array of {Type}
                // objects; the template element itself is not part of the result.
                var availableLoginMethods = JsonConvert.DeserializeAnonymousType(
                        externalAccessoryLoginMethodsValue,
                        new[] { authenticationMethods });

                // Type names compare case-insensitively, e.g. [{"type":"fingerprint"}] sets
                // IsFingerprintAvailable and leaves the other flag false. A JSON null body makes
                // Select throw, which the catch turns into the default object.
                var externalLoginMethods = availableLoginMethods.Select(o => o.Type).ToHashSet(StringComparer.OrdinalIgnoreCase);

                return new ExternalAccessoryAuthenticationMethods
                {
                    IsCogesAvailable = externalLoginMethods.Contains("Coges"),
                    IsFingerprintAvailable = externalLoginMethods.Contains("Fingerprint"),
                };
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to retrieve external accessory login methods.");
            }

            return new ExternalAccessoryAuthenticationMethods();
        }

        /// <summary>
        /// Answers at once with SamlSettings.Disabled. It makes no network call and requests no
        /// token, so it cannot fail on connectivity.
        /// </summary>
        public Task<SamlSettings> GetSamlSettingsAsync(
            IIdentityCustomer customer,
            CancellationToken cancellationToken)
        {
            // There is no concept of SAML login as Shop Floor Interface is deprecated in favor of Shop Floor Interface Service.
            // Existing Shop Floor Interface deployment should have the SAML support disabled.
            return Task.FromResult(SamlSettings.Disabled);
        }

        /// <summary>
        /// Returns null on any failure. Cancellation, which HttpClient also uses for timeouts,
        /// yields null without a log line, while every other exception is logged first.
        /// </summary>
        public async Task<IIdentitySettings?> GetSettingsAsync(IIdentityCustomer customer, CancellationToken cancellationToken)
        {
            try
            {
                // The scope is specific for Shop Floor Interface or Group Stock. Hence even if only one interface is used, 2 tokens need to be acquired.
                const string userScope = "shop_floor_interface_api";

                string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

                using var message = new HttpRequestMessage(
                        HttpMethod.Get,
                        $"{_settings.Connectivity.BaseUri}/StockDailyUse/Settings/Get");
                message.Headers.Add("Authorization", $"Bearer {userToken}");

                using var response = await _httpClient.SendAsync(message, cancellationToken);
                response.EnsureSuccessStatusCode();

                _logger.LogInformation(
                    "{CustomerID}: Obtaining settings for customer '{ShortName}'",
                    customer.Id,
                    customer.ShortName);

                string settingValue = await response.Content.ReadAsStringAsync();
                // The nested template mirrors the reply's time-zone object. If CurrentTimeZoneInfo
                // or MomentInfo is missing from the JSON, the member access below throws and the
                // catch returns null.
                var settings = new
                {
                    CurrentTimeZoneInfo = new
                    {
                        MomentInfo = new
                        {
                            Abbreviations = new string[0],
                            Offsets = new int[0],
                            Untils = new long[0]
                        }
                    },
                    Language = string.Empty,
                    DateTimeFormat = string.Empty,
                    NewsFeedAddress = string.Empty,
                    IsNewsFeedShowOnAdminPortal = false,
                    CloudDeviceShowNewsfeed = false
                };
                var result = JsonConvert.DeserializeAnonymousType(settingValue, settings);
                // A JSON null body gives null rather than an empty settings object.
                return result is null ?
                    null : new IdentitySettings
                    {
                        Language = result.Language,
                        DateTimeFormat = result.DateTimeFormat,
                        MomentAbbreviations = result.CurrentTimeZoneInfo.MomentInfo.Abbreviations,
                        MomentOffsets = result.CurrentTimeZoneInfo.MomentInfo.Offsets,
                        MomentUntils = result.CurrentTimeZoneInfo.MomentInfo.Untils,
                        NewsFeedAddress = result.NewsFeedAddress,
                        IsNewsFeedEnabled = _settings.Connectivity.IsOnPremise ?
                            result.IsNewsFeedShowOnAdminPortal : result.CloudDeviceShowNewsfeed
                    };
            }
            catch (TaskCanceledException)
            {
                // Ignore
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Obtaining settings for customer '{ShortName}' failed", customer.ShortName);
            }

            return null;
        }

        /// <summary>
        /// Expects a JSON object whose value array holds the devices, and maps each one to an
        /// IdentityDeviceProfile stamped with the customer's id. A reply with an empty array gives
        /// an empty list. Any failure, cancellation included, is logged and returns null, so
        /// callers can tell "no devices" from "unknown".
        /// </summary>
        public async Task<IReadOnlyCollection<IIdentityDeviceProfile>?> GetDevicesAsync(IIdentityCustomer customer, CancellationToken cancellationToken)
        {
            try
            {
                // The scope is specific for Shop Floor Interface or Group Stock. Hence even if only one interface is used, 2 tokens need to be acquired.
                const string userScope = "shop_floor_interface_api";

                string userToken = await GetRequiredAccessTokenAsync(customer, userScope, cancellationToken);

                using var message = new HttpRequestMessage(
                        HttpMethod.Get,
                        $"{_settings.Connectivity.BaseUri}/StockDailyUse/DeviceViews/IdentityProfiles");
                message.Headers.Add("Authorization", $"Bearer " + userToken);

                using var response = await _httpClient.SendAsync(message, cancellationToken);
                response.EnsureSuccessStatusCode();

                _logger.LogInformation(
                        "{CustomerID}: Obtaining devices for customer '{ShortName}'",
                        customer.Id,
                        customer.ShortName);

                string settingValue = await response.Content.ReadAsStringAsync(cancellationToken);

                var value = new
                {
                    value = new[]
                    {
                        new
                        {
                            Id = string.Empty,
                            Name = string.Empty,
                            LastSynchronizedOn = default(DateTimeOffset?),
                            IsLocked = false,
                            IsCloud = false,
                            AuthenticationType = AuthenticationType.UsernamePassword,
                            Language = string.Empty,
                            TeamviewerID = string.Empty,
                            IsNewsFeedEnabled = false,
                            AllowedUsers = default(string[]),
                            DisallowedUserGroups = default(string[]),
                            DisallowedUsers = default(string[])
                        }
                    }
                };
                var result = JsonConvert.DeserializeAnonymousType(settingValue, value);
                var devices = new List<IdentityDeviceProfile>();

                // If the reply has no value property, the loop throws and the catch returns null.
                foreach (var device in result!.value)
                {
                    devices.Add(new IdentityDeviceProfile
                    {
                        Id = device.Id,
                        Name = device.Name,
                        IsCloud = device.IsCloud,
                        CustomerId = customer.Id,
                        IsNewsFeedShown = device.IsNewsFeedEnabled,
                        AuthenticationType = device.AuthenticationType,
                        Language = device.Language,
                        RemoteControlInformation = device.TeamviewerID,
                        LastSynchronizedOn = device.LastSynchronizedOn,
                        IsLocked = device.IsLocked,
                        AllowedUsers = device.AllowedUsers,
                        DisallowedUserGroups = device.DisallowedUserGroups,
                        DisallowedUsers = device.DisallowedUsers
                    });
                }

                return devices;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Obtaining devices for customer '{ShortName}' failed", customer.ShortName);
                return null;
            }
        }

        /// <summary>
        /// Takes a plain customer id and device id instead of a customer object, and places both
        /// directly in the query string. Returns null when the call fails or the body is JSON null.
        /// </summary>
        public async Task<(bool isSynchronizationInProgress, string lastSynchronizedMessage)?> GetDeviceSynchronizationStatusAsync(int customerId, string deviceId, CancellationToken cancellationToken)
        {
            try
            {
                using var message = new HttpRequestMessage(
                        HttpMethod.Get,
                        $"{_settings.Connectivity.BaseUri}/StockDailyUse/DeviceStatus?customerId={customerId}&deviceId={deviceId}");

                using var response = await _httpClient.SendAsync(message, cancellationToken);
                response.EnsureSuccessStatusCode();

                _logger.LogInformation(
                        "Obtaining device synchronization status for device '{DeviceId}'",
                        deviceId);

                string statusValue = await response.Content.ReadAsStringAsync(cancellationToken);

                var status = new
                {
                    IsVerificationError = false,
                    Reason = string.Empty
                };
                var result = JsonConvert.DeserializeAnonymousType(statusValue, status);
                if (result is not null)
                {
                    // Tuple elements are positional: IsVerificationError fills the first element
                    // and Reason the second.
                    return (result.IsVerificationError, result.Reason);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Getting of the device synchronization messages failed for device '{DeviceId}'", deviceId);
            }

            return null;
        }

        /// <summary>
        /// Sends nothing, records nothing and always completes successfully; the only trace is a
        /// debug log line.
        /// </summary>
        public Task AcceptLegalDocumentsAsync(
            IIdentityCustomer customer,
            string userName,
            string[] documentNames,
            CancellationToken cancellationToken = default)
        {
            _logger.LogDebug("Accepting legal documents is not supported on the Shop Floor Interface");
            return Task.CompletedTask;
        }
    }
}
