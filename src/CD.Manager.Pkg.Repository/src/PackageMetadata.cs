/*
 * Identifies a package by id and version and carries its declared dependency ranges. Equality and
 * hashing use only id, version and the exact runtime type, so the dependency set never affects
 * membership in a set or dictionary. The nested dependency type instead compares its id and both
 * version bounds.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Eldatix.CD.Manager.Pkg.Repository
{
    using System;

    [DebuggerDisplay("{GetType().Name}: {Id} {Version}")]
    public class PackageMetadata
    {
        /// <summary>
        /// Public construction starts with an empty, mutable HashSet.
        /// </summary>
        public PackageMetadata(string id, Version version)
            : this(id, version, new HashSet<DeclaredDependency>())
        {
        }

        /// <summary>
        /// The set is stored by reference, so a caller that passes an existing set shares it with
        /// this instance.
        /// </summary>
        internal PackageMetadata(string id, Version version, ISet<DeclaredDependency> declaredDependencies)
        {
            Id = id;
            Version = version;
            DeclaredDependencies = declaredDependencies;
        }

        public string Id { get; }

        public Version Version { get; }

        /// <summary>
        /// Example: id "Tools" with version 1.2.0 gives "Tools.1.2.0". A null Version gives
        /// "Tools.".
        /// </summary>
        public string IdWithVersion => $"{Id}.{Version}";

        public ISet<DeclaredDependency> DeclaredDependencies { get; }

        protected bool Equals(PackageMetadata other)
        {
            return string.Equals(Id, other.Id) && Equals(Version, other.Version);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requiring the exact type means an AdvancedPackageMetadata never equals a plain
            // PackageMetadata that has the same id and version.
            if (obj.GetType() != GetType())
                return false;

            return Equals((PackageMetadata)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null parts contribute 0. The unchecked block lets the multiply by 397 wrap
                // around instead of throwing when the build checks for overflow.
                return ((Id?.GetHashCode() ?? 0) * 397) ^ (Version?.GetHashCode() ?? 0);
            }
        }

        public sealed class DeclaredDependency
        {
            public DeclaredDependency(string id, Version minVersion, Version maxVersion)
            {
                Id = id;
                MinVersion = minVersion;
                MaxVersion = maxVersion;
            }

            public string Id { get; }

            public Version MinVersion { get; }

            public Version MaxVersion { get; }

            private bool Equals(DeclaredDependency other)
            {
                return string.Equals(Id, other.Id) && Equals(MinVersion, other.MinVersion) && Equals(MaxVersion, other.MaxVersion);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                    return false;

                if (ReferenceEquals(this, obj))
                    return true;

                // The class is sealed, so the is test is enough to ensure the exact type.
                return obj is DeclaredDependency && Equals((DeclaredDependency)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    var hashCode = Id?.GetHashCode() ?? 0;
                    hashCode = (hashCode * 397) ^ (MinVersion?.GetHashCode() ?? 0);
                    hashCode = (hashCode * 397) ^ (MaxVersion?.GetHashCode() ?? 0);
                    return hashCode;
                }
            }
        }
    }
}
