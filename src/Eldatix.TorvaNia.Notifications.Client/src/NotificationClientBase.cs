using System;
using System.Net.Http;
using IdentityModel.Client;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Security.Contracts;
using Eldatix.TorvaNia.Security.Proxy;

namespace Eldatix.TorvaNia.Notifications.Client
{
    /// <summary>
    /// Notification client abstract base class.
    /// </summary>
    public abstract class NotificationClientBase
    {
        #region Fields

        /// <summary>
        /// Null when baseAddress is null or empty. Request URLs must then be absolute, or
        /// HttpClient throws.
        /// </summary>
        protected readonly Uri BaseUri;
        private readonly string[] NotificationApis;
        protected readonly ITokenProvider TokenProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationClientBase"/> with parameters.
        /// </summary>
        /// <param name="baseAddress">Base address of Notification API hub.</param>
        /// <param name="tokenProvider">Authentication token provider.</param>
        /// <param name="notificationApis">A list of notification APIs to be posted when send a notification.</param>
        protected NotificationClientBase(string baseAddress, ITokenProvider tokenProvider, params string[] notificationApis)
        {
            if (!string.IsNullOrEmpty(baseAddress))
                BaseUri           = new Uri(baseAddress);

            TokenProvider         = tokenProvider;
            // A null list becomes empty. The send methods then fetch a token but send nothing.
            NotificationApis      = notificationApis ?? new string[0];
        }

        #endregion

        #region Methods

        /// <summary>
        /// Blocks on the token request. A failure surfaces as an AggregateException.
        /// </summary>
        protected void AddBearerToken(HttpClient client)
        {
            // Add received authentication header
            string accessToken = TokenProvider.GetAccessTokenAsync("notification_client", "notification_api").Result;
            client.SetBearerToken(accessToken);
        }

        protected async Task AddBearerTokenAsync(HttpClient client, CancellationToken cancellationToken)
        {
            // Add received authentication header
            string accessToken = await TokenProvider.GetAccessTokenAsync("notification_client", "notification_api", cancellationToken).ConfigureAwait(false);
            client.SetBearerToken(accessToken);
        }

        /// <summary>
        /// One token serves every API in the list. The first non-success status throws
        /// HttpRequestException, and the remaining APIs are not posted to. The response body is
        /// read and discarded.
        /// </summary>
        protected void PostNotification<T>(string url, T data)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                AddBearerToken(client);

                client.BaseAddress = BaseUri;

                // Send notification messages to all notification APIs in the list.
                foreach (var notificationApi in NotificationApis)
                {
                    // NOTE: Post notifications sequentially to avoid having concurrent request to NotificationsAPI leading to token collision. 

                    // NOTE: The upstream API do not await for the response before proceeding so there is no guarantee that
                    // the message ends up where its supposed to. Thus the need to verify if a response indeeds says 200 OK.
                    _ = client.PostAsJsonAsync($"{notificationApi}{url}", data).Result.
                        EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
                }
            }
        }

        /// <summary>
        /// Same order and failure rule as PostNotification. Each response is disposed before the
        /// next post.
        /// </summary>
        protected async Task PostNotificationAsync<T>(string url, T data, CancellationToken cancellationToken)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                await AddBearerTokenAsync(client, cancellationToken).ConfigureAwait(false);

                client.BaseAddress = BaseUri;

                // Send notification messages to all notification APIs in the list.
                foreach (var notificationApi in NotificationApis)
                {
                    // NOTE: Post notifications sequentially to avoid having concurrent request to NotificationsAPI leading to token collision. 

                    // NOTE: The upstream API do not await for the response before proceeding so there is no guarantee that
                    // the message ends up where its supposed to. Thus the need to verify if a response indeeds says 200 OK.
                    using (var result = await client.PostAsJsonAsync($"{notificationApi}{url}", data, cancellationToken).
                                                            ConfigureAwait(false))
                    {
                        result.EnsureSuccessStatusCode();
                    }
                }
            }
        }

        /// <summary>
        /// Same order and failure rule as the posts. The body is read and discarded.
        /// </summary>
        protected async Task GetNotificationAsync(string url, CancellationToken cancellationToken = default)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                await AddBearerTokenAsync(client, cancellationToken).ConfigureAwait(false);

                client.BaseAddress = BaseUri;

                // Send requests to all notification APIs in the list.
                foreach (var notificationApi in NotificationApis)
                {
                    using (var result = await client.GetAsync($"{notificationApi}{url}", cancellationToken).ConfigureAwait(false))
                    {
                        result.EnsureSuccessStatusCode();
                        await result.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }
        }

        #endregion
    }
}
