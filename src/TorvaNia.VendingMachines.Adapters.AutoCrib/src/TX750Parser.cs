/*
 * Converts TX750 storage addresses and pulse ranges into device values. Tambour positions and
 * heights become motor pulse counts, pulse ranges become LED numbers, and comma-separated LED
 * numbers become a 120-bit mask written as hexadecimal. TX750PulsesConverter holds the fixed
 * lookup tables and the inch/millimetre conversions. TX750Parser validates "bin-position-height"
 * addresses, combines them and does the LED conversions. Bad input is reported by throwing
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class TX750PulsesConverter
    {
        /// <summary>
        /// Pulse count for each tambour position from 0 to 60, rising by about 28 per position.
        /// Lookups match PositionCount exactly.
        /// </summary>
        public static readonly List<(int PositionCount, int Pulses)> PositionToPulses = new List<(int PositionCount, int Pulses)>
        {
            (0, 44), (1, 72), (2, 100), (3, 126), (4, 154), (5, 182), (6, 210), (7, 238), (8, 266), (9, 294),
            (10, 321), (11, 349), (12, 377), (13, 405), (14, 433), (15, 461), (16, 490), (17, 518), (18, 546), (19, 574),
            (20, 602), (21, 630), (22, 658), (23, 686), (24, 714), (25, 742), (26, 770), (27, 798), (28, 826), (29, 854),
            (30, 882), (31, 910), (32, 938), (33, 966), (34, 994), (35, 1022), (36, 1050), (37, 1078), (38, 1106), (39, 1134),
            (40, 1162), (41, 1190), (42, 1218), (43, 1246), (44, 1274), (45, 1302), (46, 1330), (47, 1358), (48, 1386), (49, 1414),
            (50, 1444), (51, 1472), (52, 1500), (53, 1528), (54, 1556), (55, 1584), (56, 1612), (57, 1640), (58, 1667), (59, 1696), (60, 1723)
        };

        /// <summary>
        /// Pulse count per height in whole millimetres, one entry per inch from 2 to 60 inches. The
        /// keys match the rounded output of ConvertPositionsToMM (3 positions → 76.2 → 76 → 84
        /// pulses), so lookups only find heights produced that way.
        /// </summary>
        public static readonly List<(int HeightInMM, int Pulses)> HeightToPulses = new List<(int HeightInMM, int Pulses)>
        {
            (51, 56), (76, 84), (102, 112), (127, 140), (152, 168), (178, 196), (203, 224), (229, 252), (254, 280), (279, 308),
            (305, 336), (330, 364), (356, 392), (381, 420), (406, 448), (432, 476), (457, 504), (483, 532), (508, 560), (533, 588),
            (559, 616), (584, 644), (610, 672), (635, 700), (660, 728), (686, 756), (711, 784), (737, 812), (762, 840), (787, 868),
            (813, 896), (838, 924), (864, 952), (889, 980), (914, 1008), (940, 1036), (965, 1064), (991, 1092), (1016, 1120), (1041, 1148),
            (1067, 1176), (1092, 1204), (1118, 1232), (1143, 1260), (1168, 1288), (1194, 1316), (1219, 1344), (1245, 1372), (1270, 1400), (1295, 1428),
            (1321, 1456), (1346, 1484), (1372, 1512), (1397, 1540), (1422, 1568), (1448, 1596), (1473, 1624), (1499, 1652), (1524, 1680)
        };

        /// <summary>
        /// Bin numbers accepted as the first part of an address; membership is an exact,
        /// case-sensitive string match.
        /// </summary>
        public static readonly List<string> BinNumbers = new List<string>
        {
            "10A", "10B", "10C", "10D", "10E", "10F", "101", "102", "103",
            "111", "112", "113", "114", "115", "116", "117", "118", "121",
            "122", "123", "124", "125", "126", "127", "128", "131", "132",
            "133", "134", "135", "136", "137", "138"
        };

        /// <summary>
        /// One position is one inch.
        /// </summary>
        public const decimal PositionHeightMM = 25.4M;

        /// <summary>
        /// Decimal Math.Round uses round-half-to-even by default, and 2 positions → 50.8 → 51 mm.
        /// </summary>
        public static int ConvertPositionsToMM(int positionCount)
        {
            return (int)Math.Round(positionCount * PositionHeightMM, 0);
        }

        /// <summary>
        /// Converts millimetres to whole positions: 100 mm → 3.937 → 4 positions, and 12 mm → 0.47
        /// → 0.
        /// </summary>
        public static int ConvertMMToPositions(int heightMM)
        {
            return (int)Math.Round(heightMM / PositionHeightMM, 0);
        }
    }

    public class TX750Parser
    {
        /// <summary>
        /// Clamp limits used by TambourPulsesToLEDs; PulsesMax equals the pulses of the last
        /// position (60 → 1723).
        /// </summary>
        public const int PulsesMin = 20;
        public const int PulsesMax = 1723;
        public const char LocationSeparator = '-';

        /// <summary>
        /// "111-5-76" yields location "111", position 5 → 182 pulses and height 76 mm → 84 pulses,
        /// so the result is ("111", 266, 182). With several addresses, the lowest position and the
        /// combined height are used.
        /// </summary>
        public static (string location, int height, int position) ParseLocationAddress(string[] addresses)
        {            
            ValidateAndParseAddresses(addresses, out string location, out int position, out int height);
            
            // First throws when nothing matches. An empty address list leaves the position at
            // int.MaxValue, and a combined height under 2 or over 60 positions has no
            // HeightToPulses key.
            var positionPulse = TX750PulsesConverter.PositionToPulses.First(x => x.PositionCount == position).Pulses;
            var heightPulses = TX750PulsesConverter.HeightToPulses.First(x => x.HeightInMM == height).Pulses;
            // The height result includes the position pulses, so it is computed before the
            // position is zeroed below. For position 0 or 1 the returned position is 0, while the
            // height still counts those pulses.
            int height_pulses = positionPulse + heightPulses;

            //move one inch (end stop) to close the bin
            if (position <= 1)
            {
                positionPulse = 0;
            }

            return (location, height_pulses, positionPulse);
        }

        /// <summary>
        /// Returns the lowest position over all addresses and the bin number of the last address.
        /// The height is the sum of each address height rounded to whole positions, converted back
        /// to millimetres: 76 mm and 100 mm give 3 + 4 = 7 positions → 177.8 → 178 mm.
        /// </summary>
        private static void ValidateAndParseAddresses(string[] addresses, out string location, out int lowestPosition, out int overallHeight)
        {
            location = null;
            lowestPosition = int.MaxValue;
            overallHeight = 0;
            int overallHeightPositions = 0;

            foreach (var address in addresses)
            {
                string[] parts = address.Split(LocationSeparator);

                if (parts.Length != 3)
                {
                    throw new Exception($"AutoCrib: invalid address '{address}'");
                }

                // Both bin checks throw the same message; a 3-character string not in BinNumbers
                // fails the second one.
                if (parts[0].Length != 3)
                {
                    throw new Exception($"AutoCrib: invalid bin number '{parts[0]}'");
                }

                if (!TX750PulsesConverter.BinNumbers.Contains(parts[0]))
                {
                    throw new Exception($"AutoCrib: invalid bin number '{parts[0]}'");
                }

                if (!int.TryParse(parts[1], out var positionCount))
                {
                    throw new Exception($"AutoCrib: tambour position has to be numeric value");
                }

                if (positionCount < 0 || positionCount > 60)
                {
                    throw new Exception($"AutoCrib: invalid location number '{positionCount}'");
                }

                if (!int.TryParse(parts[2], out var heightMM))
                {
                    throw new Exception($"AutoCrib: location height has to be numeric value");
                }

                // Height is only required to be numeric, with no range check here, so totals
                // outside the table fail later in the pulse lookup.
                lowestPosition = positionCount < lowestPosition ? positionCount : lowestPosition;
                location = parts[0];
                overallHeightPositions += TX750PulsesConverter.ConvertMMToPositions(heightMM);
            }

            overallHeight = TX750PulsesConverter.ConvertPositionsToMM(overallHeightPositions);
        }

        /// <summary>
        /// LED n sets character 120 - n, so LED 120 is the leftmost, most significant bit and LED 1
        /// the rightmost. Each 4-bit group becomes one hex digit, giving 30 digits: "1,2" gives 29
        /// zeros followed by "3".
        /// </summary>
        public static string LedPositionsToHex(string positions)
        {
            var ledPositions = ParseLedPositions(positions);

            // Create 120 bit representation
            var sb = new StringBuilder("".PadLeft(120, '0'));
            foreach (var position in ledPositions)
            {
                sb[120 - position] = '1';
            }
            var bits = sb.ToString();

            // Convert 120 bit to hexadecimal representation            
            var hexBuilder = new StringBuilder();
            while (!string.IsNullOrEmpty(bits))
            {
                // Since 120 is a multiple of 4, every group taken here has 4 bits.
                var bit_block = bits.Substring(0, (bits.Length < 4) ? bits.Length : 4);
                bits = bits.Remove(0, (bits.Length < 4) ? bits.Length : 4);
                hexBuilder.Append(Convert.ToUInt32(bit_block, 2).ToString("X"));
            }

            return hexBuilder.ToString();
        }

        /// <summary>
        /// Clamps to PulsesMin..PulsesMax and maps the lower bound to a position: an exact match,
        /// else the first position whose pulses are at least tLower - 28. So tLower 130 lands
        /// within 28 of 126 and gives position 3, and tLower 20 gives position 0. The upper bound
        /// becomes one position below the one it reaches, then both are expanded to LEDs.
        /// </summary>
        public static IEnumerable<int> TambourPulsesToLEDs(int tLower, int tUpper)
        {
            // Check ranges (unofficial)
            if (tLower < PulsesMin)
                tLower = PulsesMin;
            if (tUpper > PulsesMax)
                tUpper = PulsesMax;

            // If Lower is equal or greater than upper, nothing will be shown.
            if (tLower >= tUpper)
            {
                return Enumerable.Empty<int>();
            }

            // Convert Pulses to PositionCount
            // Special cases:
            //     - if lower exactly 0
            //     - if lower close to limit, in range of ~one inch, take next position as true
            var lower = TX750PulsesConverter.PositionToPulses.Any(x => x.Pulses == tLower) ?
                TX750PulsesConverter.PositionToPulses.First(x => x.Pulses == tLower).PositionCount :
                TX750PulsesConverter.PositionToPulses.First(x => (tLower - x.Pulses) <= 28).PositionCount;

            // The upper bound takes an exact match, else the highest position strictly below
            // tUpper, then subtracts one: 266 → position 8 → 7, and 300 → position 9 (294 pulses)
            // → 8. Max throws when no entry is below tUpper, which happens for tUpper below 44.
            var upper = TX750PulsesConverter.PositionToPulses.Any(x => x.Pulses == tUpper) ?
                TX750PulsesConverter.PositionToPulses.First(x => x.Pulses == tUpper).PositionCount - 1 :
                TX750PulsesConverter.PositionToPulses.Where(x => x.Pulses < tUpper).Max(x => x.PositionCount) - 1;                 

            return PositionsToLEDs(lower, upper);
        }

        /// <summary>
        /// Each position covers two LEDs. From position 0, LEDs run from 1 to 2*upper+1, so 0..3
        /// gives LEDs 1–7. Otherwise they run from 2*lower to 2*upper, plus 2*upper+1 when the
        /// positions differ: 2..8 gives LEDs 4–17, and 3..3 gives LED 6 only.
        /// </summary>
        public static IEnumerable<int> PositionsToLEDs(int lowerPosition, int upperPostion)
        {
            var l = 1;
            var u = 1;

            if (lowerPosition == 0)
            {
                l = 1;
                u = (upperPostion * 2) + 1;
            }
            else
            {
                l = (lowerPosition * 2);
                u = (upperPostion * 2);
            }

            var result = new List<int>();
            var i = l;
            for (; i <= u;)
            {
                result.Add(i++);
            }

            // After the loop i is one past u, so the LED added here is 2*upper+1.
            if (lowerPosition != 0 && Math.Abs(upperPostion - lowerPosition) > 0)
            {
                result.Add(i);
            }

            return result;
        }

        /// <summary>
        /// Null, empty or whitespace input throws. Otherwise the input is split on commas with
        /// empty entries dropped, and non-numeric entries are skipped. Signs are removed, values
        /// are clamped to 1..120, duplicates are ignored, and the result is sorted ascending. For
        /// example, "5,-5,0,200,x" gives 1, 5, 120.
        /// </summary>
        private static IEnumerable<int> ParseLedPositions(string positions)
        {
            if (string.IsNullOrWhiteSpace(positions))
            {
                throw new Exception("LED positions are not valid");
            }

            var result = new List<int>();

            // Empty lists are allowed, example: -3,
            foreach (var position in positions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (int.TryParse(position, out var pos))
                {
                    var actualPos = Math.Abs(pos);
                    if (actualPos < 1)
                    {
                        actualPos = 1;
                    }
                    else if (actualPos > 120)
                    {
                        actualPos = 120;
                    }

                    if (!result.Contains(actualPos))
                    {
                        result.Add(actualPos);
                    }
                }
            }
            return result.OrderBy(x => x).Select(x => x);
        }
    }
}
