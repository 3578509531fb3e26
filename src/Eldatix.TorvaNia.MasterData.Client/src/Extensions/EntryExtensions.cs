using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.MasterData.Client.Proxies;
using Eldatix.TorvaNia.MasterData.Lookups;

namespace Eldatix.TorvaNia.MasterData.Client.Extensions
{
    /// <summary>
    /// Reads typed values from an OData entry. A missing key or a null value gives null.
    /// </summary>
    internal static class EntryExtensions
    {
        public static string AsString(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) ? value?.ToString() : null;

        public static bool? AsBool(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) && value != null ? Convert.ToBoolean(value) : (bool?)null;

        public static int? AsInt(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) && value != null ? Convert.ToInt32(value) : (int?)null;

        public static decimal? AsDecimal(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) && value != null ? Convert.ToDecimal(value) : (decimal?)null;

        public static DateTimeOffset? AsDateTimeOffset(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) && value != null
                ? value is DateTimeOffset offset ? offset : value is DateTime date ? new DateTimeOffset(date) : DateTimeOffset.Parse(value.ToString())
                : (DateTimeOffset?)null;

        public static IDictionary<string, object> AsObject(this IDictionary<string, object> entry, string key)
            => entry != null && entry.TryGetValue(key, out var value) ? value as IDictionary<string, object> : null;

        /// <summary>
        /// The vendor's B2B/web-service integration (Integration) and its FTP and email integration (FtpAndEmailIntegration).
        /// </summary>
        public static VendorIntegrationProxy AsVendorIntegrationProxy(this IDictionary<string, object> entry)
        {
            var integration = entry.AsObject("Integration");
            var ftpAndEmail = entry.AsObject("FtpAndEmailIntegration");
            return new VendorIntegrationProxy
            {
                Id = entry.AsString("Id"),
                Name = entry.AsString("Name"),
                Target = Enum.TryParse(integration.AsString("Target"), out B2BTarget target) ? target : B2BTarget.None,
                Url = integration.AsString("Url"),
                Emails = ftpAndEmail != null && ftpAndEmail.TryGetValue("Emails", out var emails) && emails is IEnumerable<object> list
                    ? list.Select(x => x?.ToString()).ToArray()
                    : new string[0],
                FtpUrl = ftpAndEmail.AsString("FtpUrl")
            };
        }
    }
}
