/*
 * Wraps a customer-owned entity in a storage envelope. The envelope id combines the customer id,
 * the runtime type name and a sanitized entity id, so the same entity id can exist once per
 * customer and type.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model;
using System;
using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    internal class DocumentWrap<T> : IIdentifyableType, ICustomerType
    {
        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "Document")]
        public T Document { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "CustomerId")]
        public int? CustomerId { get; set; }
    }

    internal static class DocumentWrapExtensions
    {
        /// <summary>
        /// Matches each /, \, ? and # singly, and a trailing run of spaces or tabs, which becomes a
        /// single underscore.
        /// </summary>
        private static readonly Regex IdSanitizationRegex = new Regex(@"[\/\\\?\#]|[ \t]+$");

        public static DocumentWrap<T> Wrap<T>(this T entry)
            where T: IIdentifyableType, ICustomerType
        {
            if (entry == null)
                return null;

            var type = entry.GetType().Name;

            // Example: customer 7, type Order and id "A/1 " give "7|Order|A_1_". CustomerId must
            // have a value, or reading Value throws.
            return new DocumentWrap<T>()
            {
                Id = $"{entry.CustomerId}|{type}|{SanitizeId(entry.Id)}",
                Type = type,
                Document = entry,    
                CustomerId = entry.CustomerId.Value
            };
        }

        public static T Unwrap<T>(this DocumentWrap<T> wrap)
            where T : IIdentifyableType, ICustomerType
        {
            return wrap.Document;
        }


        internal static string SanitizeId(this string id) => IdSanitizationRegex.Replace(id, "_");
    }
}
