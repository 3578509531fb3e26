/*
 * Claim type names used to read and write claims on a principal. UserExtensions compares claim
 * types with these strings, some exactly and some after lowercasing the claim type, so changing a
 * value changes which claims are found.
 */
namespace Eldatix.TorvaNia.Security
{
    public class Claims
    {
        public const string CustomerId = "cust_id";
        public const string UserId = "user_id";
        public const string CustomerShortName = "cust_name";
        /// <summary>
        /// One principal can carry several brand_id claims, one per brand.
        /// </summary>
        public const string BrandId = "brand_id";
        public const string Locale = "locale";
        public const string FullName = "full_name";
        public const string UserName = "name";
        public const string UserType = "user_type";
        public const string LoginMethod = "login_method";
        public const string Theme = "theme";
        public const string BaseUrl = "base_url";
        public const string Scope = "scope";
        public const string Version = "version";
        public const string Email = "email";
        public const string ApexClientId = "apex_client_id";
        public const string ApexClientSecret = "apex_client_secret";
        public const string ChargebeeCustomerIds = "chargebee_customer_id";
        public const string SelvovelAcceptTerms = "accept_terms";
        public const string PreferredLocale = "preferredLanguage";
        public const string DemoMode = "demo_mode";
        public const string ClientId = "client_id";
    }
}
