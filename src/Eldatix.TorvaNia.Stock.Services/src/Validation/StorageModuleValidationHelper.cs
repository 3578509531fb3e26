/*
 * Static helpers that identify storage device kinds by exact, case-sensitive manufacturer string
 * comparison and check that a stock location range is well formed. IsRangeValid accepts a numeric
 * range from 1 to MaxRange or a single-letter range within one case, and reports through its out
 * parameter how many positions the range spans.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class StorageModuleValidationHelper
    {
	    public const int MaximumNumberOfStockLocations = 10000;
	    /// <summary>
	    /// Upper bound for both ends of a numeric range.
	    /// </summary>
	    private const int MaxRange = 128;

		public static bool IsAutoCrib(string manufacturer)
        {
            return manufacturer == "AutoCribTX750"
                || manufacturer == "AutoCribVX500"
                || manufacturer == "AutoCribVX1000"
                || manufacturer == "AutoCribLX2000"
                || manufacturer == "AutoCribAutoLockerFX";
        }

        public static bool IsGenericDrawer(string manufacturer)
        {
            return manufacturer == "GenericDrawer";
        }

        public static bool IsNorteTor(string manufacturer)
        {
            return manufacturer == "NorteTor";
        }

        public static bool IsLantarioTB300(string manufacturer)
        {
            return manufacturer == "LantarioTB300";
        }
        public static bool IsLantarioFamily(string manufacturer)
        {
            // Family membership is decided by StorageDeviceType rather than by a local string
            // comparison.
            return StorageDeviceType.IsLantarioFamily(manufacturer);
        }

        public static bool IsLista2023(string manufacturer)
        {
            return manufacturer == "Lista2023";
        }

        public static bool IsFMBL05(string manufacturer)
        {
            return manufacturer == "NORBETRA-L-05";
        }

		public static bool IsFMBL05_2(string manufacturer)
		{
			return manufacturer == "NORBETRA-L-05-2";
		}
		public static bool IsMphAvc100(string manufacturer)
        {
            return manufacturer == "MphAvc100";
        }

        public static bool IsSignifiToolbox(string manufacturer)
        {
            return manufacturer == "SignifiToolbox";
        }

        public static bool IsGalrito(string manufacturer)
        {
            return manufacturer == "GalritoCompact";
        }

        public static bool IsRangeValid(Range range, out int total)
        {
            total = 0;
            int from = 0, to = 0;
            char charFrom = '\0', charTo = '\0';
            if (range == null)
            {
                return false;
            }

            // The numeric form is tried first: both ends must parse as integers, lie in 1 to 128
            // and be ascending; any failure falls through to the letter forms.
            if (!int.TryParse(range.From, out from) ||
                !int.TryParse(range.To, out to) ||
                  from <= 0 ||
                  to <= 0 ||
                  from > to ||
                  from > MaxRange ||
                  to > MaxRange)
            {
                // char.TryParse succeeds only on exactly one character, so multi-character text
                // such as "200" is rejected here and in the lowercase check.
                if (!char.TryParse(range.From, out charFrom) ||
                    !char.TryParse(range.To, out charTo) ||
                    charFrom < 'A' ||
                    charTo < 'A' ||
                    charFrom > 'Z' ||
                    charTo > 'Z' ||
                    charFrom > charTo)
                {
                    // Lowercase is tried only after uppercase fails, so mixed-case pairs such as
                    // "a" and "Z" match neither form and return false.
                    if (!char.TryParse(range.From, out charFrom) ||
                     !char.TryParse(range.To, out charTo) ||
                     charFrom < 'a' ||
                     charTo < 'a' ||
                     charFrom > 'z' ||
                     charTo > 'z')
                    {
                        return false;
                    }
                    else if (charFrom > charTo)
                    {
                        return false;
                    }
                }
            }

            // When a letter range matched, the integer parse of From failed and left from at zero,
            // and To was never parsed, so only the letter span counts: "B" to "E" gives 0 - 0 + 69
            // - 66 + 1 = 4. A numeric "3" to "7" takes the else branch and gives 7 - 3 + 1 = 5.
            if (charFrom > '\0' && charTo > '\0')
            {
                total = to - from + charTo - charFrom + 1;
            }
            else
            {
                total = to - from + 1;
            }
            return true;
        }
    }
}
