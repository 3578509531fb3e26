/*
 * Generic From/To pair with a readable ToString, plus Range for strings and RangeInt for nullable
 * ints.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Eldatix.TorvaNia.Domain.Model
{
    public class Range<T>
    {

        #region Properties

        public T From { get; set; }

        public T To { get; set; }

        #endregion Properties

        #region Overrides

        public override string ToString()
        {
            // A RangeInt from 1 to 5 gives "Range(from=1,to=5)". Null bounds print as nothing.
            return string.Format("Range(from={0},to={1})", From, To);
        }

        #endregion Overrides
    }

    public class Range
        : Range<string>
    { }

    public class RangeInt
        : Range<int?>
	{ }
}
