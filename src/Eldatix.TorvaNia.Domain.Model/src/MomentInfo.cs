/*
 * Holds three arrays for a time zone: Abbreviations as strings, Untils as 64-bit numbers and
 * Offsets as ints.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public sealed class MomentInfo
	{
        #region Properties

        public string[] Abbreviations { get; set; }

        public long[] Untils { get; set; }

        public int[] Offsets { get; set; }

        #endregion Properties
    }
}
