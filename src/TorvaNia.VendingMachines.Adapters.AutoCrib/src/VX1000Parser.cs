using System;
using System.Collections.Generic;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    /// <summary>
    /// Turns location addresses and module, position and width values into FET parameters. The
    /// adapter also uses LocationHeight for platter steps.
    /// </summary>
    public class VX1000Parser
    {
        // Location height parameter must match requested value returned in ROS command.
        public const int LocationHeight = 105;
        // Location width parameter must match requested value returned in ROS command.
        public const int B1Width = 70;
        // Location width parameter must match requested value returned in ROS command.
        public const int B2Width = 140;
        // Location width parameter must match requested value returned in ROS command.
        public const int B3Width = 190;
        // Location width parameter must match requested value returned in ROS command.
        public const int B4Width = 210;
        // Location width parameter must match requested value returned in ROS command.
        public const int B5Width = 270;

        /// <summary>
        /// Used for width B1 only. Positions 1 to 12 map to A to L.
        /// </summary>
        private static Dictionary<int, string> _positionToBin = new Dictionary<int, string>
        {
            { 1, "A" },
            { 2, "B" },
            { 3, "C" },
            { 4, "D" },
            { 5, "E" },
            { 6, "F" },
            { 7, "G" },
            { 8, "H" },
            { 9, "I" },
            { 10, "J" },
            { 11, "K" },
            { 12, "L" }
        };

        /// <summary>
        /// Exact module,position,width combinations for modules 101 to 105. They are checked before
        /// the general width rules, so "102,2,140" gives "D".
        /// </summary>
        private static Dictionary<string, string> _fillerToBin = new Dictionary<string, string>
        {
            { $"101,1,{B4Width}", "1" },
            { $"101,1,{B2Width}", "A" },
            { $"101,2,{B2Width}", "B" },
            { $"102,1,{B4Width}", "2" },
            { $"102,1,{B2Width}", "C" },
            { $"102,2,{B2Width}", "D" },
            { $"103,1,{B4Width}", "3" },
            { $"103,1,{B2Width}", "E" },
            { $"103,2,{B2Width}", "F" },
            { $"104,1,{B4Width}", "4" },
            { $"104,1,{B2Width}", "G" },
            { $"104,2,{B2Width}", "H" },
            { $"105,1,{B4Width}", "5" },
            { $"105,1,{B2Width}", "I" },
            { $"105,2,{B2Width}", "J" }
        };

        /// <summary>
        /// The stack number corresponds to the platter number as listed in VX1000 User Manual, section 2.6.
        /// <listheader>
        /// <item>Stack 1 = Platter 1 = Module 11</item>
        /// <item>Stack 2 = Platter 2 = Module 12</item>
        /// <item>Stack 3 = Platter 3 = Module 13</item>
        /// <item>Stack 4 = Platter 4 = Module 14</item>
        /// <item>Stack 5 = Platter 5 = Module 15</item>
        /// </listheader>
        /// </summary>
        /// <param name="module">Module number, platter id.</param>
        /// <returns>Stack number.</returns>
        public static int ModuleToStack(int module)
        {
            // Modules 101 to 105 give stack 0, and any value not listed throws.
            switch (module)
            {
                // Module numbers case matches Platter ID parameter
                case 11:
                    return 1;
                case 12:
                    return 2;
                case 13:
                    return 3;
                case 14:
                    return 4;
                case 15:
                    return 5;
                case 101:
                case 102:
                case 103:
                case 104:
                case 105:
                    return 0;
                default:
                    break;
            }

            throw new Exception($"Invalid module number '{module}'.");
        }

        /// <summary>
        /// The baffle number from the opening width parameter ‘W’. Values below 70 are treated as 70 and values above 270 as 270;
        /// the result must be a member of the set {70,140,190,210,270}. Any other values are rejected.
        /// <listheader>
        /// <item>W=70 is B1,</item>
        /// <item>W=140 is B2,</item>
        /// <item>W=190 is B3,</item>
        /// <item>W=210 is B4,</item>
        /// <item>W=270 is B5.</item>
        /// </listheader>
        /// </summary>
        /// <param name="width">Location width parameter matching width parameter returned in ROS command.</param>
        /// <returns>Baffle number.</returns>
        public static int WidthToBaffle(int width)
        {
            // Width 50 becomes 70 and gives baffle 1, and 300 becomes 270 and gives 5. Width 100
            // is not clamped and throws.
            if (width < B1Width)
            {
                width = B1Width;
            }
            else if (width > B5Width)
            {
                width = B5Width;
            }
            if (width == B1Width)
            {
                return 1;
            }
            if (width == B2Width)
            {
                return 2;
            }
            if (width == B3Width)
            {
                return 3;
            }
            if (width == B4Width)
            {
                return 4;
            }
            if (width == B5Width)
            {
                return 5;
            }

            throw new Exception($"Invalid location width '{width}'");
        }

        /// <summary>
        /// The "nominal position, N", which defines the target bin to fetch. ‘N’ is a member of the set
        /// {A,B,C,D,E,F,G,H,I,J,K,L,1,2,3,4,5}. The target bin must match all three of parameters, ‘M’, ‘N’ and ‘W’.
        /// </summary>
        /// <param name="module">Module number matching module parameter returned in RDS and ROS commands.</param>
        /// <param name="position">Nominal location position, B1 or B2.</param>
        /// <param name="width">Location width parameter matching width parameter returned in ROS command.</param>
        /// <returns>The target bin to fetch.</returns>
        public static string PositionToBin(int module, int position, int width)
        {
            var filler = $"{module},{position},{width}";
            // The key uses the raw width, so "101,2,300" misses the table even though 300 clamps
            // to 270 below.
            if (_fillerToBin.ContainsKey(filler))
            {
                return _fillerToBin[filler];
            }

            if (width < B1Width)
            {
                width = B1Width;
            }
            else if (width > B5Width)
            {
                width = B5Width;
            }

            // Checked only after the table lookup. It also keeps the _positionToBin lookup below
            // from throwing.
            if (position < 1 || position > 12)
            {
                throw new Exception($"Invalid position '{position}'.");
            }

            if (width == B1Width)
            {
                return _positionToBin[position];
            }
            if (width == B2Width)
            {
                // Width B2 returns the position as digits, so 3 gives "3".
                return position.ToString();
            }
            if (width == B3Width)
            {
                // Positions 1, 2 and 3 give C, F and I. Any other valid position gives L.
                switch (position)
                {
                    case 3:
                        return "I";
                    case 2:
                        return "F";
                    case 1:
                        return "C";
                }

                return "L";
            }
            if (width == B4Width)
            {
                // Position 1 gives "1" and position 2 gives "3". Any other position gives "5".
                switch (position)
                {
                    case 2:
                        return "3";
                    case 1:
                        return "1";
                    default:
                        return "5";
                }
            }
            if (width == B5Width)
            {
                // Position 1 gives "1" and any other position gives "4".
                if (position == 1)
                {
                    return "1";
                }
                return "4";
            }

            // Reached by a width between 70 and 270 that is none of the five values, for example
            // 100.
            return null;
        }

        /// <summary>
        /// Parse address like 101:1:2-75:105 to (module, position, width, level, height).
        /// </summary>
        /// <param name="address">Address format- Pm:Ll:Bb-Www:Hh, where p is platter, l is level, b is bay, w is width, h is height.</param>
        /// <returns>(module, position, width, level, height).</returns>
        public static (int module, int position, int width, int level, int height) ParseLocationAddress(string address)
        {
            string[] parts = address.Split(new[] { '-' });
            // The address must contain exactly one '-'.
            if (parts.Length != 2)
            {
                throw new Exception($"AutoCrib: invalid address '{address}'");
            }

            string[] cll = parts[0].Split(new[] { ':' });
            if (cll.Length != 3)
            {
                throw new Exception($"AutoCrib: invalid location formatting '{parts[0]}'");
            }
            if (!int.TryParse(cll[0], out int module))
            {
                throw new Exception($"AutoCrib: invalid module '{cll[0]}'");
            }
            if (!int.TryParse(cll[1], out int level))
            {
                throw new Exception($"AutoCrib: invalid level '{cll[1]}'");
            }
            if (!int.TryParse(cll[2], out int bay))
            {
                throw new Exception($"AutoCrib: invalid position '{cll[2]}'");
            }

            string[] dim = parts[1].Split(new[] { ':' });
            if (dim.Length != 2)
            {
                throw new Exception($"AutoCrib: invalid dimension formatting '{parts[1]}'");
            }
            if (!int.TryParse(dim[0], out int width))
            {
                throw new Exception($"AutoCrib: invalid width '{dim[0]}'");
            }
            if (!int.TryParse(dim[1], out int height))
            {
                throw new Exception($"AutoCrib: invalid height '{dim[1]}'");
            }

            // The tuple order differs from the address. The third field is returned as position,
            // and the level (second field) comes fourth.
            return (module, bay, width, level, height);
        }
    }
}
