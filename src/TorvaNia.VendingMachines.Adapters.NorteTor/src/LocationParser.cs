/*
 * Normalises location names by removing hyphens, and sums pick quantities per normalised name.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class LocationParser
    {
        /// <summary>
        /// Removes -
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static string ParseLocationName(string location)
        {
            return location.Replace("-", "");
        }

        /// <summary>
        /// Names that differ only in hyphens merge: "A-1" with quantity 2 and "A1" with quantity 3
        /// give {"A1": 5}.
        /// </summary>
        public static Dictionary<string, int> LocationsToDictionary(IEnumerable<PickItemLocation> pickItemLocations)
        {
            var result = new Dictionary<string, int>();
            foreach (var pl in pickItemLocations)
            {
                //parse locations
                var locationId = ParseLocationName(pl.Location);
                if (result.ContainsKey(locationId))
                {
                    result[locationId] += pl.Quantity;
                }
                else
                {
                    result.Add(locationId, pl.Quantity);
                }
            }
            return result;
        }
    }
}
