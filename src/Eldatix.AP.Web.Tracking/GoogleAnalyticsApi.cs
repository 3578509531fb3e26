using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eldatix.AP.Web.Tracking.GoogleAnalytics
{
    /// <summary>
    /// Sends events to a Google Analytics property through the Measurement Protocol, with the session id
    /// as the client id.
    /// </summary>
    public class GoogleAnalyticsApi
    {
        private static readonly Uri CollectUri = new Uri("https://www.google-analytics.com/collect");
        /// <summary>
        /// One HttpClient is shared by all instances instead of one per call.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly string _account;
        private readonly string _clientId;

        public GoogleAnalyticsApi(string account, string sessionId)
        {
            _account = account ?? throw new ArgumentNullException(nameof(account));
            // Without a session id a random GUID is used, so separate instances are not linked as
            // one client.
            _clientId = string.IsNullOrEmpty(sessionId) ? Guid.NewGuid().ToString() : sessionId;
        }

        public async Task TrackEvent(string category, string action, string label)
        {
            var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["v"] = "1",
                ["tid"] = _account,
                ["cid"] = _clientId,
                ["t"] = "event",
                ["ec"] = category,
                ["ea"] = action,
                ["el"] = label,
            });

            using (var response = await HttpClient.PostAsync(CollectUri, content).ConfigureAwait(false))
            {
                // A non-success status throws HttpRequestException to the caller.
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
