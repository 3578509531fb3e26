/*
 * Checks with the admin portal that a customer and device may be installed, and returns the
 * customer's short name. Validate delegates to ValidateCustomer, which gets a token with the
 * "synchronization_api" scope through TokenClientCustom and then calls the device verification
 * endpoint with the device id, customer id, a local MAC address and allowCloud=False. The reply
 * body is taken as the short name. GetSmtpSettings shares the same token step. Calls block on
 * their tasks, and failures are logged and returned as false.
 */
using IdentityModel.Client;
using TorvaNia.Installer.Common;
using TorvaNia.Installer.Common.Proxy;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Threading.Tasks;
using System.Web;

namespace TorvaNia.Installer
{
    internal class RemoteCustomerValidation
    {
        /// <summary>
        /// This initial value is always replaced, since the constructor either throws or assigns
        /// the updated URI.
        /// </summary>
        private string _adminPortalUrl = "https://adminportal.example";
        private ProxySettings _proxySettings;

        public RemoteCustomerValidation(string adminPortalUri, ProxySettings proxySettings)
        {
            if (string.IsNullOrWhiteSpace(adminPortalUri))
                throw new Exception("Customer validation: AdminPortal url is not set.");

            _adminPortalUrl = CommonHelper.UpdateUri(adminPortalUri);
            _proxySettings = proxySettings;
        }

        /// <summary>
        /// customerShortName is passed by ref and is overwritten only when the verification call
        /// returns a success status.
        /// </summary>
        public bool Validate(string secret, string deviceId, string customerId, string brandId, ref string customerShortName)
        {
            return ValidateCustomer(secret, deviceId, customerId, brandId, ref customerShortName);
        }

        /// <summary>
        /// Reports only whether an access token could be obtained for the customer; it reads no
        /// settings and returns none.
        /// </summary>
        public bool GetSmtpSettings(string secret, string customerId, string brandId)
        {
            TempLogger.Instance.Write("Getting SMTP settings from AP for customer " + customerId + ".", LogRecType.Info);
            using (HttpClient client = HttpClientProxyFactory.Create(_proxySettings))
            {
                var result = GetCustomerTokenAsync(secret, customerId, brandId);
                var customerToken = result.Result;
                if (customerToken.AccessToken == null)
                {
                    TempLogger.Instance.Write("Access token is empty.", LogRecType.Error);
                    return false;
                }

                client.SetBearerToken(customerToken.AccessToken);

                client.BaseAddress = new Uri(_adminPortalUrl);
            }
            return true;
        }

        private bool ValidateCustomer(string secret, string deviceId, string customerId, string brandId, ref string customerShortName)
        {
            TempLogger.Instance.Write("Customer validation starts for customer " + customerId + ".", LogRecType.Info);
            using (HttpClient client = HttpClientProxyFactory.Create(_proxySettings))
            {
                var result = GetCustomerTokenAsync(secret, customerId, brandId);
                var customerToken = result.Result;
                // A token response without an access token ends validation before the portal is
                // contacted.
                if (customerToken.AccessToken == null)
                {
                    TempLogger.Instance.Write("Access token is empty (customer=" + customerId + ", brand=" + brandId + ").", LogRecType.Error);
                    return false;
                }

                client.SetBearerToken(customerToken.AccessToken);

                client.BaseAddress = new Uri(_adminPortalUrl);
                // The portal receives the device id, customer id, this machine's MAC address and
                // allowCloud=False as query parameters.
                var response = client.GetAsync("Synchronization/Synchronization/VerifyDeviceForInstaller?deviceId=" + deviceId + "&customerId=" + customerId + "&macaddress=" + GetMacAddress() + "&allowCloud=False").Result;
                if (response.IsSuccessStatusCode)
                {
                    // The body may arrive as a quoted JSON string, so the surrounding quotes are
                    // trimmed; a body of "Abc" including its quotes becomes Abc, while "" becomes
                    // an empty name and fails the check below.
                    customerShortName = response.Content.ReadAsStringAsync().Result;
                    customerShortName = customerShortName.Trim('"');
                    if (!string.IsNullOrWhiteSpace(customerShortName))
                    {
                        TempLogger.Instance.Write("Customer validation has successfully passed.", LogRecType.Info);
                        return true;
                    }
                    else
                    {
                        TempLogger.Instance.Write("Customer short name is empty.", LogRecType.Error);
                    }
                }
                // Reached both after a failed status and after a successful reply with a blank
                // name; either way validation returns false.
                TempLogger.Instance.Write("Status code is not correct (reason: " + response.ReasonPhrase + ").", LogRecType.Error);
                return false;
            }
        }

        private Task<TokenResponse> GetCustomerTokenAsync(string secret, string customerId, string brandId)
        {
            var tokenEndpoint = _adminPortalUrl + "/adminportalidentity/connect/token";
            var url = tokenEndpoint + "?customerSecret=" + HttpUtility.UrlEncode(secret, System.Text.Encoding.UTF8) + "&customerId=" + customerId + "&brandId=" + brandId;
            var client = new TokenClientCustom(url, "synchronization_client", secret, _proxySettings);
            // Same token request as in RemoteCustomerData, but scoped to "synchronization_api"
            // rather than "admin_portal_api".
            return client.RequestClientCredentialsAsync("synchronization_api");
        }

        /// <summary>
        /// Takes the first interface reported as Up, in the order GetAllNetworkInterfaces returns
        /// them; PhysicalAddress.ToString gives hex digits without separators, such as
        /// 001A2B3C4D5E. Returns an empty string when no interface is up, which leaves the
        /// macaddress parameter empty.
        /// </summary>
        private static string GetMacAddress()
        {
            var nic = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up);
            if (nic != null)
                return nic.GetPhysicalAddress().ToString();
            return "";
        }
    }
}
