/*
 * Holds the claim type names in one place, so code that writes claims and code that reads them use
 * the same keys. Most are short snake_case strings. One nested class holds a key kept apart from
 * the main set.
 */
namespace Eldatix.TorvaNia.IdentityServer.Configuration
{
    internal static class TorvaNiaClaims
    {
        public const string CustomerId = "cust_id";
        public const string UserId = "user_id";
        public const string CustomerShortName = "cust_name";
        public const string BrandId = "brand_id";
        public const string Locale = "locale";
        public const string FullName = "full_name";
        public const string UserType = "user_type";
        public const string LoginMethod = "login_method";
        public const string Theme = "theme";
        public const string BaseUrl = "base_url";
        public const string Scope = "scope";
        public const string Version = "version";
        /// <summary>
        /// Email is a single-address key. Emails is a separate plural key, so the two must not be
        /// mixed up.
        /// </summary>
        public const string Email = "email";
        public const string Emails = "emails";
        /// <summary>
        /// UserName maps to the plain "name" claim type, not to a "user_name" string.
        /// </summary>
        public const string UserName = "name";
        public const string ApexClientId = "apex_client_id";
        public const string ApexClientSecret = "apex_client_secret";
        public const string Idp = "idp";
        /// <summary>
        /// These six keys share the extension_ prefix and have mixed-case suffixes. They must be
        /// matched exactly as written, including letter case, wherever they are read.
        /// </summary>
        public const string ChargebeeCustomerIds = "extension_CustomerID";
        public const string SelvovelAcceptTerms = "extension_Accepttermsdate";
        public const string AccessForAll = "extension_Accessforall";
        public const string AccessForDistributors = "extension_Accessfordistributors";
        public const string AccessForBrands = "extension_Accessforbrands";
        public const string AccessForCountries = "extension_Accessforcountries";
        public const string DemoMode = "demo_mode";
        public const string ReturnUrl = "return_url";
        /// <summary>
        /// The licence keys use abbreviated strings, so lookups must use these constants rather
        /// than the property names.
        /// </summary>
        public const string LicenseStatus = "lic_sts";
        public const string LicenseExpireDate = "lic_exp";

        /// <summary>
        /// Nested static class, so this key is reached as
        /// TorvaNiaClaims.Temporary.UserAllowedAccess.
        /// </summary>
        public static class Temporary
        {
            public const string UserAllowedAccess = "user_allowed_access";
        }
    }
}
