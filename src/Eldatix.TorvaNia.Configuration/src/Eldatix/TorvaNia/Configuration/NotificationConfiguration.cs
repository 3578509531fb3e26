/*
 * Builds pipe-separated keys from pairs of ids and holds the names of query-string keys.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public static class NotificationConfiguration
    {
        /// <summary>
        /// Example: GetKey(12, 7) gives 12|7; a null argument formats as empty text, so
        /// GetKey(null, 7) gives |7.
        /// </summary>
        public static string GetKey(object customerId, object deviceId)
        {
            return $"{customerId}|{deviceId}";
        }

        public static string GetBrandCustomerKey(object brandId, object customerId)
        {
            return $"{brandId}|{customerId}";
        }

        /// <summary>
        /// Constant names only; the values travel as query-string parameter names.
        /// </summary>
        public const string DeviceIdQueryStringKey = "deviceId";
        public const string CustomerIdQueryStringKey = "customerId";
        public const string BrandIdQueryStringKey = "brandId";
        public const string IsCloudStringKey = "isCloud";
        public const string InstanceNameStringKey = "instanceName";
    }
}
