/*
 * Validates installer settings against a remote admin portal: one method confirms a customer
 * secret and fills in the customer short name, the other fetches SMTP settings for a customer and
 * brand. Both reject blank input before any network call and build a fresh remote client per call
 * from the portal address and proxy settings. Any exception is logged and turned into false, so
 * callers only see true or false.
 */
using System;
using TorvaNia.Installer.Common;
using TorvaNia.Installer.Common.Proxy;

namespace TorvaNia.Installer
{
    internal class MainSettingsValidation
    {
        public static bool IsValidCustomer(string secret, string deviceId, string customerId, string brandId, string adminPortalUrl, ProxySettings proxySettings, ref string customerShortName)
        {
            // Only the secret is checked here; blank device, customer, brand or portal values
            // still go on to the remote call.
            if (string.IsNullOrWhiteSpace(secret))
            {
                return false;
            }

            try
            {
                var validation = new RemoteCustomerValidation(adminPortalUrl, proxySettings);
                return validation.Validate(secret, deviceId, customerId, brandId, ref customerShortName);
            }
            catch (Exception ex)
            {
                TempLogger.Instance.Write(ex);
                return false;
            }
        }

        public static bool GetSmtpSettings(string secret, string customerId, string brandId, string adminPortalUrl, ProxySettings proxySettings, out AdminSmtpSettings smtpSettings)
        {
            // Set first because an out parameter must be assigned on every path, so each early
            // return leaves it null.
            smtpSettings = null;            
            if (string.IsNullOrWhiteSpace(secret) || string.IsNullOrWhiteSpace(customerId) || string.IsNullOrWhiteSpace(adminPortalUrl))
            {
                TempLogger.Instance.Write("Get SMTP settings call is omitted because of invalid input.", LogRecType.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(brandId))
            {
                TempLogger.Instance.Write("Get SMTP settings call is omitted because of invalid brand.", LogRecType.Warning);
                return false;
            }

            try
            {
                var validation = new RemoteCustomerData(adminPortalUrl, proxySettings);
                return validation.GetSmtpSettings(secret, customerId, brandId, out smtpSettings);
            }
            catch (Exception ex)
            {
                TempLogger.Instance.Write(ex);
                return false;
            }
        }
    }
}
