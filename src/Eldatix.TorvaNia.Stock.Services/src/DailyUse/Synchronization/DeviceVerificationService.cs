/*
 * Verifies a device against the administration portal over HTTP and caches the outcome per
 * customer and device. VerifyDeviceAsync reads the customer id from the current thread principal,
 * builds a query string, gets a bearer token and sends a GET. Inside its try block, each HTTP
 * result or caught exception becomes a DeviceSynchronizationResult, which is stored through
 * AddOrUpdate and then returned. TryGet and TryGetSynchronizationResult read the same static
 * dictionary, so every instance and thread shares one cache.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Synchronization
{
    public sealed class DeviceVerificationService : IDeviceVerificationService
    {
        /// <summary>
        /// Process-wide cache keyed by (customerId, deviceId). Nothing in this class removes an
        /// entry, so the latest result for a key stays until the process ends. The second tuple
        /// element is matched by position, so the methods below see it as TimeoutInMinutes.
        /// </summary>
        private static readonly ConcurrentDictionary<(int customerId, string deviceId), (DeviceSynchronizationResult synchronizationResult, int totalItemsToReceive)> _deviceSynchronizationData =
            new ConcurrentDictionary<(int customerId, string deviceId), (DeviceSynchronizationResult synchronizationResult, int totalItemsToReceive)>();

        /// <summary>
        /// Returns the result it was given, because both the add value and the update factory store
        /// that same result; the returned tuple's first element is therefore the argument.
        /// </summary>
        public DeviceSynchronizationResult AddOrUpdate(int customerId, string deviceId, DeviceSynchronizationResult deviceSynchronizationResult)
        {
            // A new entry starts with a timeout of zero. An existing entry keeps its timeout and
            // only the result is replaced.
            return
                AddOrUpdate(
                    customerId,
                    deviceId,
                    (deviceSynchronizationResult, TimeoutInMinutes: 0),
                    (key, value) => (synchronizationResult: deviceSynchronizationResult, value.TimeoutInMinutes)).Item1;
        }

        /// <summary>
        /// Passes straight through to ConcurrentDictionary.AddOrUpdate. Under contention the update
        /// factory can run more than once, so a factory passed here should compute only from its
        /// arguments and have no side effects.
        /// </summary>
        public (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes) AddOrUpdate(
            int customerId,
            string deviceId,
            (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes) addValue,
            Func<(int Id, string DeviceId), (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes), (DeviceSynchronizationResult synchronizationResult, int TimeoutInMinutes)> updateValueFactory)
        {
            return _deviceSynchronizationData.AddOrUpdate(key: (customerId, deviceId), addValue: addValue, updateValueFactory);
        }

        public bool TryGet(int customerId, string deviceId, out (DeviceSynchronizationResult SynchronizationResult, int TimeoutInMinutes) synchronizationData)
        {
            // On a miss the out value is (null, 0).
            synchronizationData = default((DeviceSynchronizationResult synchronizationResult, int totalItemsToReceive));

            if (_deviceSynchronizationData.TryGetValue((customerId, deviceId), out var result))
            {
                synchronizationData = result;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false both when no entry exists and when an entry exists whose result is null,
        /// e.g. one added through the tuple overload with a null result.
        /// </summary>
        public bool TryGetSynchronizationResult(int customerId, string deviceId, out DeviceSynchronizationResult synchronizationResult)
        {
            synchronizationResult = null;

            if (_deviceSynchronizationData.TryGetValue((customerId, deviceId), out var result) &&
                result.synchronizationResult != null)
            {
                synchronizationResult = result.synchronizationResult;
                return true;
            }

            return false;
        }

        public async Task<DeviceSynchronizationResult> VerifyDeviceAsync(string deviceId)
        {
            // Read before the try block, so a failure here propagates to the caller and nothing is
            // cached.
            int customerId = System.Threading.Thread.CurrentPrincipal.GetCustomerId();

            try
            {
                using (var client = HttpClientProxyFactory.Create())
                {
                    // Relative address resolved against BaseAddress. bool.ToString gives "True" or
                    // "False", lowered to "true" or "false", so allowCloud is "true" only when not
                    // on premise. deviceTimeUtc is sent as Unix milliseconds.
                    string address =
                        string.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            "Synchronization/VerifyDevice?deviceId={0}&macaddress={1}&allowCloud={2}&applicationVersion={3}&deviceTimeUtc={4}",
                            new object[]
                            {
                                deviceId,
                                Networking.GetMacAddress(),
                                (!ConnectivitySettings.Instance.IsOnPremise).ToString().ToLower(),
                                ApplicationConfiguration.GetApplicationVersion(),
                                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                            });

                    // Token failures raise TokenProviderException, which the first two catch
                    // clauses map to "NotFound" or "AuthenticationFailure".
                    string token = await TokenProviderFactory.AdminPortalInstance
                        .GetAccessTokenAsync("synchronization_client", "synchronization_api");
                    client.SetBearerToken(token);
                    // Must be set before GetAsync because the request uses a relative address.
                    client.BaseAddress = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri + "/Synchronization/");

                    var response = await client.GetAsync(address);

                    if (!response.IsSuccessStatusCode)
                    {
                        // A 400 may carry a JSON body with a Message, which is preferred over the
                        // reason phrase.
                        if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            // Can throw FormatException for an unparsable body, which becomes
                            // "MessageFormatException" below.
                            var verificationResponse = ReadAsJson(response.Content);

                            if (verificationResponse?.Message != null)
                            {
                                LogDeviceVerificationFailure(customerId, deviceId, verificationResponse.Message);
                                return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure(verificationResponse));
                            }

                            // Used when the body is empty, deserializes to null, or has no
                            // Message; the request address is logged with the reason phrase.
                            LogDeviceVerificationFailure(customerId, deviceId, string.Concat(address, ":", response.ReasonPhrase));
                            return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure(response.ReasonPhrase));
                        }
                        else if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.ServiceUnavailable)
                        {
                            // 404 and 503 are both treated as the portal being unreachable and
                            // stored under the same "NotFound" failure key.
                            StockEventSource.DailyUseInstanceLog.ConnectionToTheAdminPortalIsNotAvailableForTheSynchronization(deviceId);
                            return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure("NotFound"));
                        }
                        else
                        {
                            LogDeviceVerificationFailure(customerId, deviceId, string.Concat(address, ":", response.ReasonPhrase));
                            return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure(response.ReasonPhrase));
                        }
                    }

                    // An empty success body yields a new, empty response message rather than null.
                    var jsonResponse = ReadAsJson(response.Content);

                    return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateSuccess(jsonResponse));
                }
            }
            catch (TokenProviderException ex) when (ex.HttpStatusCode == HttpStatusCode.NotFound || ex.HttpStatusCode == HttpStatusCode.ServiceUnavailable)
            {
                StockEventSource.DailyUseInstanceLog.ConnectionToTheAdminPortalIsNotAvailableForTheSynchronization(deviceId);
                return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure("NotFound"));
            }
            catch (TokenProviderException ex)
            {
                StockEventSource.DailyUseInstanceLog.Failure(ex);
                return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure("AuthenticationFailure"));
            }
            catch (HttpRequestException ex) when ((ex.InnerException as WebException).Status == WebExceptionStatus.NameResolutionFailure)
            {
                StockEventSource.DailyUseInstanceLog.AdminPortalAddressForTheSynchronizationCannotBeResolved(deviceId);
                return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure("AddressCannotBeResolved"));
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is TaskCanceledException)
            {
                StockEventSource.DailyUseInstanceLog.ConnectionToTheAdminPortalCancelledForTheSynchronization(deviceId);
                return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure("Cancelled"));
            }
            catch (FormatException ex)
            {
                StockEventSource.DailyUseInstanceLog.Warning(ex);
                return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure("MessageFormatException"));
            }
            catch (Exception ex)
            {
                StockEventSource.DailyUseInstanceLog.Failure(ex);
                return AddOrUpdate(customerId, deviceId, DeviceSynchronizationResult.CreateFailure("Exception"));
            }
        }

        /// <summary>
        /// Blocks on the content read. An empty or null body yields a new instance, and JSON errors
        /// are rethrown as FormatException so VerifyDeviceAsync can map them. Errors from reading
        /// the content are not wrapped.
        /// </summary>
        private DeviceVerificationResponseMessage ReadAsJson(HttpContent content)
        {
            string message = content.ReadAsStringAsync().Result;

            try
            {
                if (!string.IsNullOrEmpty(message))
                {
                    return JsonConvert.DeserializeObject<DeviceVerificationResponseMessage>(message);
                }
            }
            catch (Exception ex)
            {
                throw new FormatException("Unable to parse device verification response.", ex);
            }

            return new DeviceVerificationResponseMessage();
        }

        /// <summary>
        /// Prefixes the message with customer and device, e.g. "12/dev-1: Device verification
        /// failed with message: ...".
        /// </summary>
        private void LogDeviceVerificationFailure(int customerId, string deviceId, string message)
        {
            StockEventSource.DailyUseInstanceLog.Warning($"{customerId}/{deviceId}: Device verification failed with message: {message}");
        }
    }
}
