/*
 * Fetches a customer's SMTP email settings from the admin portal for the installer. The
 * constructor fixes the portal URL and proxy settings. GetSmtpSettings first obtains a
 * client-credentials access token through TokenClientCustom with the "admin_portal_api" scope,
 * then calls the portal's email settings endpoint with that bearer token and deserializes the JSON
 * reply into AdminSmtpSettings. Each step blocks on its task, and each failure is logged and
 * reported as false rather than thrown.
 */
using IdentityModel.Client;
using Newtonsoft.Json;
using TorvaNia.Installer.Common;
using TorvaNia.Installer.Common.Proxy;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Threading.Tasks;
using System.Web;

namespace TorvaNia.Installer
{
    internal class RemoteCustomerData
    {
        private string _adminPortalUrl;
        private ProxySettings _proxySettings;

        /// <summary>
        /// Rejects a null, empty or whitespace URL with a plain Exception, so every instance holds
        /// a portal URL; proxySettings may be null, which TokenClientCustom treats as a direct
        /// connection for the token request.
        /// </summary>
        public RemoteCustomerData(string adminPortalUri, ProxySettings proxySettings)
		{
            if (string.IsNullOrWhiteSpace(adminPortalUri))
                throw new Exception("Customer data: AdminPortal url is not set.");

            _adminPortalUrl = CommonHelper.UpdateUri(adminPortalUri);
            _proxySettings = proxySettings;
        }

        /// <summary>
        /// Returns true only when a token was issued, the call succeeded and the deserialized
        /// settings pass IsValid; if the reply deserializes but fails IsValid, adminSettings still
        /// holds that object while false is returned.
        /// </summary>
        public bool GetSmtpSettings(string secret, string customerId, string brandId, out AdminSmtpSettings adminSettings)
        {
            adminSettings = null;
            TempLogger.Instance.Write("Getting SMTP settings from AP for customer " + customerId + ".", LogRecType.Info);
            using (HttpClient client = HttpClientProxyFactory.Create(_proxySettings))
            {
                var result = GetCustomerTokenAsync(secret, customerId, brandId);
                var customerToken = result.Result;
                // A token response without an access token stops here, before any portal request
                // is made.
                if (customerToken.AccessToken == null)
                {
                    TempLogger.Instance.Write("Access token is empty (customer=" + customerId + ", brand=" + brandId + ").", LogRecType.Error);
                    return false;
                }

                client.SetBearerToken(customerToken.AccessToken);

                client.BaseAddress = new Uri(_adminPortalUrl);
                var response = client.GetAsync("Administration/System/EmailSettings").Result;
                if (response.IsSuccessStatusCode)
                {
                    var json = response.Content.ReadAsStringAsync().Result;
                    // A reply body of JSON null deserializes to null, which the check below treats
                    // as invalid settings.
                    adminSettings = JsonConvert.DeserializeObject<AdminSmtpSettings>(json);
                    if (adminSettings != null && adminSettings.IsValid())
                    {
                        TempLogger.Instance.Write("SMTP settings for installer has successfully passed.", LogRecType.Info);
                        return true;
                    }
                    else
                    {
                        TempLogger.Instance.Write("SMTP settings from AP are not valid.", LogRecType.Info);
                        return false;
                    }
                }
                else
                {
                    TempLogger.Instance.Write("Status code is not correct (reason: " + response.ReasonPhrase + ").", LogRecType.Error);
                    return false;
                }
            }
        }

        private Task<TokenResponse> GetCustomerTokenAsync(string secret, string customerId, string brandId)
        {
            var tokenEndpoint = _adminPortalUrl + "/adminportalidentity/connect/token";
            // The secret is URL-encoded into the query string, and TokenClientCustom also posts it
            // in the request body as the client secret for client id "synchronization_client".
            var url = tokenEndpoint + "?customerSecret=" + HttpUtility.UrlEncode(secret, System.Text.Encoding.UTF8) + "&customerId=" + customerId + "&brandId=" + brandId;
            var client = new TokenClientCustom(url, "synchronization_client", secret, _proxySettings);
            return client.RequestClientCredentialsAsync("admin_portal_api");
        }

    }
}
