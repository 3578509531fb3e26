using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Infrastructure.Comparison
{
    /// <summary>
    /// Compares strings as a unique index of the database does: ignoring case, with the invariant culture, and
    /// with null equal only to null.
    /// </summary>
    public sealed class UniqueIndexStringComparer : IEqualityComparer<string>
    {
        public static readonly UniqueIndexStringComparer InvariantCultureIgnoreCase = new UniqueIndexStringComparer();

        private UniqueIndexStringComparer()
        {
        }

        public bool Equals(string x, string y) => StringComparer.InvariantCultureIgnoreCase.Equals(x, y);

        public int GetHashCode(string obj) => obj == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj);
    }
}
