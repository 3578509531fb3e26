/*
 * Orders strings so that embedded numbers compare by value. Every digit run in both strings is
 * left-padded with zeros to the length of the longest digit run found in either string. The padded
 * strings then go to the inner comparer, or to the default string comparer when none was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Infrastructure.Comparison
{
    public sealed class AlphaNumericComparer : IComparer<string>
    {
        public static AlphaNumericComparer Default { get; } = new AlphaNumericComparer();

        public static AlphaNumericComparer InvariantCultureIgnoreCase { get; } = 
            new AlphaNumericComparer(StringComparer.InvariantCultureIgnoreCase, true);

        internal static readonly Regex NumbersRegex = new Regex(@"\d+", RegexOptions.Compiled);

        private readonly IComparer<string> _comparer;
        private readonly bool _shouldTrim;

        public AlphaNumericComparer() : this(null, true)
        {
        }

        public AlphaNumericComparer(IComparer<string> comparer, bool trim)
        {
            _comparer = comparer;
            _shouldTrim = trim;
        }

        public int Compare(string x, string y)
        {
            // Equal strings, including two nulls, compare as 0, and a single null sorts before any
            // string.
            if (x == y)
                return 0;
            if (x == null || y == null)
                return x == null ? -1 : 1;

            if (_shouldTrim)
            {
                x = x.Trim();
                y = y.Trim();
            }

            // Example: "item2" and "item10" give a max of 2, so "item02" is compared with "item10"
            // and sorts first. When neither string has digits, max is 0 and nothing is padded.
            var max = new string[] { x, y }
                .SelectMany(i => NumbersRegex.Matches(i).Cast<Match>().Select(m => (int?)m.Value.Length)).Max() ?? 0;

            return (_comparer ?? Comparer<string>.Default).Compare(NumbersRegex.Replace(x, m => m.Value.PadLeft(max, '0')), NumbersRegex.Replace(y, m => m.Value.PadLeft(max, '0')));
        }
    }
}
