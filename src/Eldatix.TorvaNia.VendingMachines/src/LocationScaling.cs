/*
 * Rounds halves away from zero: 2.5 gives 3 and -2.5 gives -3.
 */
using System;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class LocationScaling
    {
        public static int Round(double value) => (int)Math.Round(value, MidpointRounding.AwayFromZero);
    }
}
