using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Core.Services;

/// <summary>
/// A class for handling HTTP calls.
/// </summary>
public class BackendHttpClient
{
    /// <summary>
    /// Header name for the device id. It is added only when a non-empty id is passed.
    /// </summary>
    private const string DeviceIdFieldName = "DeviceId";
    /// <summary>
    /// Prepended verbatim, so "items/1" becomes the relative URI "/items/1". Being root-relative,
    /// it replaces any path part of the configured base address when resolved.
    /// </summary>
    public const string BackendRootUri = "/";

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly string _bearerToken;

    /// <summary>
    /// Initializes an instance of the <see cref="BackendHttpClient"/> class with HTTP client factory.
    /// </summary>
    /// <param name="httpClientFactory">HTTP client factory instance.</param>
    /// <param name="bearerToken">Bearer token.</param>
    public BackendHttpClient(IHttpClientFactory httpClientFactory, string bearerToken)
    {
        _httpClientFactory = httpClientFactory;
        _bearerToken = bearerToken;
    }

    /// <summary>
    /// Gets data over <see cref="HttpClient"/> from service with url.
    /// </summary>
    /// <typeparam name="T">Type of objects.</typeparam>
    /// <param name="resourceUri">Resource uri for a controller and action.</param>
    /// <param name="processResponse">Method to call when the response has been received.</param>
    /// <param name="deviceId">Device id.</param>
    /// <returns>A task to wait for a data.</returns>
    /// <exception cref="UnauthorizedAccessException">
    /// Unauthorized call to the '{apiUri}'. Invalidated user?
    /// </exception>
    public async Task<T> GetDataAsync<T>(string resourceUri, Func<Uri, HttpResponseMessage, Task<T>> processResponse, string deviceId = null)
    {
        // A new client per call. Disposing it is fine with IHttpClientFactory, because the factory
        // pools the underlying handlers.
        using var client = CreateClient(deviceId);
        var apiUri = new Uri($"{BackendRootUri}{resourceUri}", UriKind.Relative);
        var response = await client.GetAsync(apiUri)
                                   .ConfigureAwait(false);
        // A 401 is turned into an exception before processResponse runs, so no callback ever sees
        // an unauthorized response. Every other status is left to the callback.
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized)
            throw new UnauthorizedAccessException($"Unauthorized call to the '{apiUri}'. Invalidated user?");
        return await processResponse.Invoke(apiUri, response)
                                    .ConfigureAwait(false);
    }

    /// <summary>
    /// Tries to get data over <see cref="HttpClient"/> from service with url.
    /// If the response is not success just returns <see cref="string.Empty"/> replacing the exception.
    /// </summary>
    /// <param name="resourceUri">Resource uri for a controller and action.</param>
    /// <param name="deviceId">Device id.</param>
    /// <returns>A task to wait for a data.</returns>
    /// <exception cref="UnauthorizedAccessException">
    /// Unauthorized call to the '{apiUri}'. Invalidated user?
    /// </exception>
    public async Task<string> TryGetDataAsync(string resourceUri, string deviceId = null)
    {
        // Non-success statuses other than 401 yield an empty string, so callers cannot tell an
        // empty body from a failure.
        return await GetDataAsync<string>(resourceUri, async (_, response) =>
        {
            if (response.IsSuccessStatusCode)
                return await response.Content.ReadAsStringAsync()
                                     .ConfigureAwait(false);
            return string.Empty;
        }, deviceId);
    }

    /// <summary>
    /// Gets data over <see cref="HttpClient"/> from service with url.
    /// </summary>
    /// <param name="resourceUri">Resource uri for a controller and action.</param>
    /// <param name="deviceId">Device id.</param>
    /// <returns>A task to wait for a data.</returns>
    /// <exception cref="UnauthorizedAccessException">Unauthorized call to the '{apiUri}'. Invalidated user?</exception>
    public async Task<string> GetDataAsync(string resourceUri, string deviceId = null)
    {
        return await GetDataAsync<string>(resourceUri, async (_, response) =>
                                                       {
                                                           // Throws HttpRequestException for any other non-2xx
                                                           // status; 401 was already handled by the caller of
                                                           // this callback.
                                                           response.EnsureSuccessStatusCode();
                                                           return await response.Content.ReadAsStringAsync()
                                                                                .ConfigureAwait(false);
                                                       }, deviceId);
    }

    /// <summary>
    /// Gets JSON data over <see cref="HttpClient"/> from service with url.
    /// </summary>
    /// <param name="resourceUri">Resource uri for a controller and action.</param>
    /// <returns>A task to wait for a data.</returns>
    /// <exception cref="ApplicationException">Invalid status code, see the exception text.</exception>
    /// <exception cref="UnauthorizedAccessException">Unauthorized call to the '{apiUri}'. Invalidated user?</exception>
    public async Task<string> GetJsonDataAsync(string resourceUri)
    {
        return await GetDataAsync<string>(resourceUri, async (requestUri, response) =>
        {
            // The body is read before the status check so the exception text can carry the
            // server's message.
            var result = await response.Content.ReadAsStringAsync()
                                       .ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
                return result;
            throw new ApplicationException($"Invalid status code '{response.StatusCode}' calling '{requestUri}' with message {result}");
        }, null);
    }

    /// <summary>
    /// Posts data over <see cref="HttpClient"/> to service with url.
    /// </summary>
    /// <param name="resourceUri">Resource uri for a controller and action.</param>
    /// <param name="deviceId">Device id.</param>
    /// <returns>A task that does the job and wait for a response at the background.</returns>
    /// <exception cref="ApplicationException">Invalid status code, see the exception text.</exception>
    /// <exception cref="HttpRequestException">The request failed due to an underlying issue such as network connectivity, DNS failure, server certificate validation or timeout.</exception>
    /// <exception cref="InvalidOperationException">
    /// The request message was already sent by the <see cref="HttpClient"/> instance.
    /// </exception>
    /// <exception cref="UnauthorizedAccessException">
    /// Unauthorized call to the '{apiUri}'. Invalidated user?
    /// </exception>
    public async Task<string> PostDataAsync(string resourceUri, string deviceId = null)
    {
        // Unlike the GET path there is no separate 401 branch: any non-success status, 401
        // included, yields an empty string.
        using var client = CreateClient(deviceId);
        var apiUri = new Uri($"{BackendRootUri}{resourceUri}", UriKind.Relative);
        // Posts with no request body; only the URI and headers carry information.
        var response = await client.PostAsync(apiUri, content: null)
                                   .ConfigureAwait(false);
        if (response.IsSuccessStatusCode)
            return await response.Content.ReadAsStringAsync()
                                 .ConfigureAwait(false);
        return string.Empty;
    }

    private HttpClient CreateClient(string deviceId = null)
    {
        // Each client is configured from scratch. BaseUri is read from configuration on every
        // call, so a changed value applies to the next request.
        var client = _httpClientFactory.CreateClient();
        client.BaseAddress = new Uri(FrontEndApplicationConfiguration.Instance.BaseUri);
        // Cleared first so only JSON is advertised, whatever the factory's client already carried.
        client.DefaultRequestHeaders.Accept.Clear();
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _bearerToken);

        // A null or empty id sends no header at all.
        if (!string.IsNullOrEmpty(deviceId))
            client.DefaultRequestHeaders.Add(DeviceIdFieldName, deviceId);

        return client;
    }
}
