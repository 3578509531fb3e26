using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure.Comparison
{
    /// <summary>
    /// Orders a sequence by a text key with the alphanumeric comparer, so "Unit 2" comes before "Unit 10".
    /// </summary>
    public static class AlphaNumericOrderingExtensions
    {
        public static IOrderedEnumerable<T> OrderByAlphaNumeric<T>(this IEnumerable<T> source, Func<T, string> keySelector, StringComparer comparer)
        {
            return source.OrderBy(keySelector, new AlphaNumericComparer(comparer, true));
        }
    }
}
