/*
 * Compares packages by runtime type, id, version and application set regardless of order; the hash
 * adds up application hashes so order cannot change it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public sealed class PackageComparer : IEqualityComparer<IPackage>
    {
        public bool Equals(IPackage x, IPackage y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            // Two different IPackage implementations never match, even when they have the same id
            // and version.
            if (x.GetType() != y.GetType()) return false;
            if (!string.Equals(x.Id, y.Id)) return false;
            if (!Equals(x.Version, y.Version)) return false;
            if (x.Applications.Count != y.Applications.Count) return false;            
            // Each application of x must appear in y by ordinal, case-sensitive comparison, so
            // ["a","b"] matches ["b","a"].
            if (!x.Applications.All(a => y.Applications.Any(b => string.Equals(a, b))))
                return false;

            return true;
        }

        public int GetHashCode(IPackage obj)
        {
            // Overflow in the multiplications and the sum wraps instead of throwing.
            unchecked
            {
                var hashCode = (obj.Id != null ? obj.Id.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (obj.Version != null ? obj.Version.GetHashCode() : 0);                
                var applicationsHash = 0;
                foreach (var application in obj.Applications)
                {
                    applicationsHash += (application != null ? application.GetHashCode() : 0);
                }
                hashCode = (hashCode * 397) ^ applicationsHash;

                return hashCode;
            }
        }
    }
}
