/*
 * Case-sensitive ordinal string comparer; the base handles nulls, so the lambdas never receive
 * null.
 */
namespace Eldatix.AP.Common.Comparers
{
    using System.Collections.Generic;

    public class StringEqualityComparer : BaseEqualityComparer<string>, IEqualityComparer<string>
    {
        public StringEqualityComparer()
            : base((x, y) => x.Equals(y), obj => obj.GetHashCode())
        {
        }
    }
}
