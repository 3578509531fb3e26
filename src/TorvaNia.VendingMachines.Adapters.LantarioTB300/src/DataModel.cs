/*
 * Holds plain data for positions and shelves. It also has helpers that normalize location names by
 * removing hyphens and total pick quantities per normalized name.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    class Location
    {
        public string Name { get; set; }
        public string PositionCode { get; set; }
        public double AxisX { get; set; }
        public double AxisY { get; set; }
        public double PositionWidth { get; set; }
        public double PositionDepth { get; set; }
    }

    class Shelf
    {
        public string Name { get; set; }
    }

    class LocationParser
    {
        /// <summary>
        /// Removes every hyphen, so "01-05" becomes "0105".
        /// </summary>
        public static string ParseLocationName(string location)
        {
            return location.Replace("-", "");
        }

        /// <summary>
        /// Keys are normalized names, so entries that differ only in hyphens merge: "01-05" with 2
        /// and "0105" with 3 give {"0105": 5}. An empty input gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, int> LocationsToDictionary(IEnumerable<PickItemLocation> pickItemLocations)
        {
            var dictionary = new Dictionary<string, int>();
            foreach (var pickItemLocation in pickItemLocations)
            {
                string parsedLocation = ParseLocationName(pickItemLocation.Location);
                if (dictionary.ContainsKey(parsedLocation))
                {
                    dictionary[parsedLocation] += pickItemLocation.Quantity;
                }
                else
                {
                    dictionary.Add(parsedLocation, pickItemLocation.Quantity);
                }
            }
            return dictionary;
        }
    }
}
