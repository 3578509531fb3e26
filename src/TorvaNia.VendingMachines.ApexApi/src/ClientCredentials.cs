/*
 * Holds the Apex client id and secret read from claim tuples.
 */
namespace TorvaNia.VendingMachines.ApexApi
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ClientCredentials
    {
        public string ID { get; set; }

        public string Secret { get; set; }

        /// <summary>
        /// Returns null for null or empty claims. Otherwise it takes the first value of the
        /// apex_client_id and apex_client_secret claims and throws when either is missing or
        /// whitespace.
        /// </summary>
        public static ClientCredentials GetApexCredentials(IReadOnlyCollection<Tuple<string, string>> claims)
        {
            if (claims == null || !claims.Any())
            {
                return null;
            }

            var clientId = claims.Where(x => x.Item1 == "apex_client_id").Select(x => x.Item2).FirstOrDefault();
            var clientSecret = claims.Where(x => x.Item1 == "apex_client_secret").Select(x => x.Item2).FirstOrDefault();

            if (string.IsNullOrWhiteSpace(clientId) || string.IsNullOrWhiteSpace(clientSecret))
            {
                throw new Exception("Client claims are not available");
            }

            return new ClientCredentials
            {
                ID = clientId,
                Secret = clientSecret
            };
        }
    }
}
