/*
 * Parses a discovery response into numbered boxes, each typed Latch or BtnBar. Lines are joined
 * with nothing between them before matching, so an entry split across lines still matches. For
 * example, <Latch 12 Present> yields Number 12 and Type Latch.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{    
    class LockerFXBox
    {
        public int Number { get; set; }
        public string Type { get; set; }

        internal static List<LockerFXBox> BoxesFromResponse(string[] responseLines)
        {
            // Null, empty or unmatched input yields null rather than an empty list.
            if(responseLines == null || responseLines.Length == 0)
            {
                return null;
            }

            var parseRegex = @"<(Latch|BtnBar) (\d{1,3}) Present>";
            var dscResponse = string.Join(string.Empty, responseLines);
            var regex = new Regex(parseRegex);
            if (regex.IsMatch(dscResponse))
            {
                var lockers = new List<LockerFXBox>();
                foreach (Match item in regex.Matches(dscResponse))
                {
                    lockers.Add(new LockerFXBox { Number = int.Parse(item.Groups[2].Value), Type = item.Groups[1].Value });
                }
                return lockers;
            }
            return null;
        }
    }
}
