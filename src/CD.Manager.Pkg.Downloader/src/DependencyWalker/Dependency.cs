/*
 * Represents a package dependency as an id with minimum and maximum versions, built directly or
 * copied from declared package metadata, with value equality so matching dependencies collide in
 * hashed collections.
 */
using System;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public class Dependency
    {

        public Dependency(string id, Version minVersion, Version maxVersion)
        {
            Id = id;
            MinVersion = minVersion;
            MaxVersion = maxVersion;
        }

        public Dependency(PackageMetadata.DeclaredDependency dependency)
            : this(dependency.Id, dependency.MinVersion, dependency.MaxVersion)
        {

        }

        public string Id { get; }

        public Version MinVersion { get; }

        public Version MaxVersion { get; }

        /// <summary>
        /// Uses ordinal string equality on Id and object.Equals on the bounds, so two null bounds
        /// count as equal; reached only after the type check below.
        /// </summary>
        private bool Equals(Dependency other)
        {
            return string.Equals(Id, other.Id) &&
                   Equals(MinVersion, other.MinVersion) &&
                   Equals(MaxVersion, other.MaxVersion);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Dependency && Equals((Dependency) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null members contribute 0; multiplying by 397 before each XOR keeps field order
                // significant, and unchecked lets the product wrap instead of throwing.
                var hashCode = Id?.GetHashCode() ?? 0;
                hashCode = (hashCode*397) ^ (MinVersion?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (MaxVersion?.GetHashCode() ?? 0);
                return hashCode;
            }
        }
    }
}
